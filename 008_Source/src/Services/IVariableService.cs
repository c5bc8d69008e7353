using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IVariableService : IService
    {
        EnvironmentVariableDefinition[] EnvironmentVariables { get; }

        System.String HostParentVariable { get; }

        System.String HostVariable { get; }

        System.String HostWithoutDomainVariable { get; }

        VariableDefinition[] Variables { get; }

        Daldevel.RemoteDesktopManager.Business.Connection ApplyVariables(System.Boolean isUri, System.Boolean isAddhoc, Daldevel.RemoteDesktopManager.Business.Connection connection);

        System.String GetHostWithoutDomain(System.String host);

        System.String ExpandEnvironmentVariables(System.String value);

        System.String ExpandVariables(System.String value);

        System.String FormatAddhoc(System.String str, System.Boolean isUri, Daldevel.RemoteDesktopManager.Business.Connection connection);

        System.String FormatGlobal(System.String value);

        System.String FormatUri(System.String str, Daldevel.RemoteDesktopManager.Business.Connection connection);

        System.Collections.Generic.Dictionary<System.String, System.String> GetDefaultVariables();

        System.Collections.Generic.Dictionary<System.String, System.String> GetParentVariables();

        System.Boolean HasImportVariables(System.String value);

        System.String ReplaceImportVariables(System.String value, System.String computer);

        System.String ReplaceParentVariables(System.String value, Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean isAddhoc);

        System.String ReplaceVariables(System.String value, Daldevel.RemoteDesktopManager.Business.Connection connection);

        System.String ReplaceVariables(System.String value, System.Boolean isUri, System.Boolean isAddhoc, Daldevel.RemoteDesktopManager.Business.Connection connection);
    }
}
