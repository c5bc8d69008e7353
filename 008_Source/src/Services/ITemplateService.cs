using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITemplateService : IService
    {
        Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> LocalTemplates { get; }

        Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> SharedTemplates { get; }

        Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> Templates { get; }

        void AddLocalTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection);

        void AddSharedTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean addConnection = true);

        void ApplySpecificSettingsToTemplate(Daldevel.RemoteDesktopManager.Business.Connection destination, Daldevel.RemoteDesktopManager.Business.Connection source, System.Boolean applyHost = true, System.Boolean applyUsername = true, System.Boolean applyDomain = true, System.Boolean applyPassword = true, System.Boolean applyDescription = true, System.Boolean applyGroup = true, System.Boolean applyVPN = false, System.Boolean applyInformation = true, System.Boolean applyCustomImage = false);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(System.String defaultTemplateTypeId, System.Boolean allowNull, System.String currentGroup, System.Boolean reset = false);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId, System.Boolean allowNull, System.String currentGroup, System.Boolean reset = false);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.ConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.GroupConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.CredentialResolverConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup);

        Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.DocumentConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup);

        Daldevel.RemoteDesktopManager.Business.Connection CreateFromTemplate(System.String id);

        Daldevel.RemoteDesktopManager.Business.Connection CreateMyPersonalCredentials(System.Boolean allowNull = false);

        Daldevel.RemoteDesktopManager.Business.Connection CreateMyPersonalPrivateKey(System.Boolean allowNull = false);

        System.Boolean EditDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId = null);

        Daldevel.RemoteDesktopManager.Business.Connection FindTemplate(System.String id);

        Daldevel.RemoteDesktopManager.Business.Connection FindTemplateByName(System.String name);

        System.String GetTemplateName(Daldevel.RemoteDesktopManager.Business.Connection connection);

        System.Boolean HasDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId = null);

        void RemoveLocalTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection);

        void RemoveSharedTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection);

        void ResetDefaultTypeTemplate(System.String defaultTemplateTypeId);

        Daldevel.RemoteDesktopManager.Business.Connection SelectTemplate(System.Boolean keepId = false, Daldevel.RemoteDesktopManager.Business.Connection[] templates = null);

        void SetTemplateSourceID(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean resetID);
    }
}
