using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITwoFactorService : IService
    {
        BaseTwoFactorDescriptor[] Descriptors { get; }

        BaseTwoFactorDescriptor Find(Daldevel.RemoteDesktopManager.TwoFactorAuthenticationType authenticationType);

        BaseTwoFactorDescriptor FindByName(System.String name);

        System.Boolean ValidateDataSourceMode(Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource);
    }
}
