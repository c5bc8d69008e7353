using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Hands out the registered application services.
    /// </summary>
    public static class Kernel
    {
        public static ILogService LogService => ServiceContainer.Resolve<ILogService>();

        public static IEncryptionService EncryptionService => ServiceContainer.Resolve<IEncryptionService>();

        public static ISystemService SystemService => ServiceContainer.Resolve<ISystemService>();

        public static IUIService UIService => ServiceContainer.Resolve<IUIService>();

        public static IRegistrationService RegistrationService => ServiceContainer.Resolve<IRegistrationService>();

        public static IDataSourceService DataSourceService => ServiceContainer.Resolve<IDataSourceService>();

        public static IApplicationService ApplicationService => ServiceContainer.Resolve<IApplicationService>();

        public static IMRUService MRUService => ServiceContainer.Resolve<IMRUService>();

        public static IConnectionTypeService ConnectionTypeService => ServiceContainer.Resolve<IConnectionTypeService>();

        public static ISupportService SupportService => ServiceContainer.Resolve<ISupportService>();

        public static IPingService PingService => ServiceContainer.Resolve<IPingService>();

        public static IActionService ActionService => ServiceContainer.Resolve<IActionService>();

        public static IVPNService VPNService => ServiceContainer.Resolve<IVPNService>();

        public static ILockService LockService => ServiceContainer.Resolve<ILockService>();

        public static IOfflineService OfflineService => ServiceContainer.Resolve<IOfflineService>();

        public static IEmbeddedViewService EmbeddedViewService => ServiceContainer.Resolve<IEmbeddedViewService>();

        public static IProfileService ProfileService => ServiceContainer.Resolve<IProfileService>();

        public static IFormatService FormatService => ServiceContainer.Resolve<IFormatService>();

        public static ISecurityService SecurityService => ServiceContainer.Resolve<ISecurityService>();

        public static IConnectionService ConnectionService => ServiceContainer.Resolve<IConnectionService>();

        public static IDiagnosticService DiagnosticService => ServiceContainer.Resolve<IDiagnosticService>();

        public static IPrivateKeyService PrivateKeyService => ServiceContainer.Resolve<IPrivateKeyService>();

        public static ILastPassService LastPassService => ServiceContainer.Resolve<ILastPassService>();

        public static IZohoVaultService ZohoVaultService => ServiceContainer.Resolve<IZohoVaultService>();

        public static IStickyPasswordService StickyPasswordService => ServiceContainer.Resolve<IStickyPasswordService>();

        public static IPasswordBoxService PasswordBoxService => ServiceContainer.Resolve<IPasswordBoxService>();

        public static ITeamPassService TeamPassService => ServiceContainer.Resolve<ITeamPassService>();

        public static IRoleService RoleService => ServiceContainer.Resolve<IRoleService>();

        public static ISecurityRoleService SecurityRoleService => ServiceContainer.Resolve<ISecurityRoleService>();

        public static ISecurityGroupService SecurityGroupService => ServiceContainer.Resolve<ISecurityGroupService>();

        public static IUserNotificationService UserNotificationService => ServiceContainer.Resolve<IUserNotificationService>();

        public static IRtfHelperService RtfHelperService => ServiceContainer.Resolve<IRtfHelperService>();

        public static IReportService ReportService => ServiceContainer.Resolve<IReportService>();

        public static IInstallationPathService InstallationPathService => ServiceContainer.Resolve<IInstallationPathService>();

        public static IImportExportService ImportExportService => ServiceContainer.Resolve<IImportExportService>();

        public static IHtmlExportService HtmlExportService => ServiceContainer.Resolve<IHtmlExportService>();


        public static ISendKeyService SendKeyService => ServiceContainer.Resolve<ISendKeyService>();

        public static IAddOnService AddOnService => ServiceContainer.Resolve<IAddOnService>();

        public static IImageService ImageService => ServiceContainer.Resolve<IImageService>();

        public static IConnectionOverrideService ConnectionOverrideService => ServiceContainer.Resolve<IConnectionOverrideService>();
    }
}
