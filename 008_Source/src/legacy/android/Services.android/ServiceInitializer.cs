/*
 * Fills the shared ServiceContainer at startup by pairing each service interface type with one
 * concrete object built on the spot. Other code can then resolve a service by its interface, and
 * every caller of that interface gets the same instance, so any state that object keeps is shared
 * across the application. Each object is constructed inside Initialize, so every constructor runs
 * here whether or not the service is ever used. Initialize has to run before anything resolves
 * these services. No entry reads another, so the order of the list matters only if a constructor
 * or ServiceContainer itself relies on it.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Static and stateless: all registrations land in ServiceContainer, so nothing here needs an
    /// instance or tracks whether Initialize already ran.
    /// </summary>
    public static class ServiceInitializer
    {
        /// <summary>
        /// Registers every pairing in one pass. Calling it again builds a fresh set of objects and
        /// hands them to Register, and ServiceContainer decides what that does to entries already
        /// present.
        /// </summary>
        public static void Initialize()
        {
            // Callers look services up by the typeof key, so it must name an interface that the
            // new object implements. The object itself becomes the single shared instance for that
            // key.
            ServiceContainer.Register(typeof(IApplicationService), new ApplicationService());
            ServiceContainer.Register(typeof(IClipboardService), new ClipboardService());
            ServiceContainer.Register(typeof(IConnectionOverrideService), new ConnectionOverrideService());
            ServiceContainer.Register(typeof(IConnectionService), new ConnectionService());
            ServiceContainer.Register(typeof(IConnectionStringService), new ConnectionStringService());
            ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
            ServiceContainer.Register(typeof(IContactTypeService), new ContactTypeService());
            ServiceContainer.Register(typeof(ICountryService), new CountryService());
            ServiceContainer.Register(typeof(ICredentialTypeService), new CredentialTypeService());
            ServiceContainer.Register(typeof(IDataEntryConnectionTypeService), new DataEntryConnectionTypeService());
            // DataSourceService has no fields of its own and reads the current data source from
            // DataSourceManager, so this instance only forwards calls.
            ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
            ServiceContainer.Register(typeof(IDataSourceTypeService), new DataSourceTypeService());
            // The IDocumentTypeService implementation comes from the ServiceStack namespace rather
            // than the enclosing namespace, so changes to it belong there.
            ServiceContainer.Register(typeof(IDocumentTypeService), new ServiceStack.DocumentTypeService());
            ServiceContainer.Register(typeof(IDomainService), new DomainService());
            ServiceContainer.Register(typeof(IDropBoxService), new DropBoxService());
            ServiceContainer.Register(typeof(IFavoriteService), new FavoriteService());
            ServiceContainer.Register(typeof(IFileService), new FileService());
            ServiceContainer.Register(typeof(IFormatService), new FormatService());
            ServiceContainer.Register(typeof(IGroupConnectionTypeService), new GroupConnectionTypeService());
            ServiceContainer.Register(typeof(IHtmlExportService), new HtmlExportService());
            ServiceContainer.Register(typeof(IImageService), new ImageService());
            ServiceContainer.Register(typeof(IInstallationPathService), new InstallationPathService());
            ServiceContainer.Register(typeof(ILastPassService), new LastPassService());
            ServiceContainer.Register(typeof(ILocalizationService), new LocalizationService());
            ServiceContainer.Register(typeof(ILockService), new LockService());
            ServiceContainer.Register(typeof(ILogService), new LogService());
            ServiceContainer.Register(typeof(IManifestService), new ManifestService());
            ServiceContainer.Register(typeof(IOfflineService), new OfflineService());
            ServiceContainer.Register(typeof(IOptionService), new OptionService());
            ServiceContainer.Register(typeof(IPasswordBoxService), new PasswordBoxService());
            ServiceContainer.Register(typeof(IPrivateConnectionService), new PrivateConnectionService());
            ServiceContainer.Register(typeof(IPrivateKeyService), new PrivateKeyService());
            ServiceContainer.Register(typeof(IRDMOService), new RDMOService());
            ServiceContainer.Register(typeof(IRDMSService), new RDMSService());
            ServiceContainer.Register(typeof(IRegistrationService), new RegistrationService());
            ServiceContainer.Register(typeof(IReportService), new ReportService());
            // RtfHelperService only forwards to Business.RtfHelper, so registering it here creates
            // no RTF state.
            ServiceContainer.Register(typeof(IRtfHelperService), new RtfHelperService());
            ServiceContainer.Register(typeof(ISecurityProviderService), new SecurityProviderService());
            ServiceContainer.Register(typeof(ISecurityService), new SecurityService());
            // The interface and class names differ here: ISessionToolTypeService is served by
            // SessionToolConnectionTypeService.
            ServiceContainer.Register(typeof(ISessionToolTypeService), new SessionToolConnectionTypeService());
            ServiceContainer.Register(typeof(ISystemService), new SystemService());
            ServiceContainer.Register(typeof(ITemplateService), new TemplateService());
            ServiceContainer.Register(typeof(ITrackingService), new TrackingService());
            ServiceContainer.Register(typeof(IUpdateService), new UpdateService());
            ServiceContainer.Register(typeof(IUserNotificationService), new UserNotificationService());
            ServiceContainer.Register(typeof(IVariableService), new VariableService());
            // VPNService also implements IBaseConnectionTypeService<VPNApplication,
            // VPNTypeDescriptor>, but this line registers it under IVPNService only.
            ServiceContainer.Register(typeof(IVPNService), new VPNService());
            ServiceContainer.Register(typeof(ITwoFactorService), new TwoFactorService());
            ServiceContainer.Register(typeof(IRemoteCommandService), new RemoteCommandService());
            ServiceContainer.Register(typeof(IPingService), new PingService());
            ServiceContainer.Register(typeof(ISecurityRoleService), new SecurityRoleService());
            ServiceContainer.Register(typeof(IImportExportService), new ImportExportService());
            ServiceContainer.Register(typeof(IBackupService), new BackupService());
            ServiceContainer.Register(typeof(ISecurityGroupService), new SecurityGroupService());
            ServiceContainer.Register(typeof(IRootConnectionService), new RootConnectionService());
            ServiceContainer.Register(typeof(IZohoVaultService), new ZohoVaultService());
            ServiceContainer.Register(typeof(IStickyPasswordService), new StickyPasswordService());
            ServiceContainer.Register(typeof(IConnectionDefinitionService), new ConnectionDefinitionService());
            ServiceContainer.Register(typeof(INameIDService), new NameIDService());
            // Inside Daldevel.RemoteDesktopManager.Services, the bare name Services would bind to
            // the enclosing Daldevel.RemoteDesktopManager.Services namespace. The global:: prefix
            // makes it resolve from the root instead, reaching the top-level
            // Services.Android.Support namespace and its FileSystemSupport class.
            ServiceContainer.Register(typeof(ISupportService), new global::Services.Android.Support.FileSystemSupport());
            // WebBrowserService holds only constant strings, so this shared instance carries no
            // per-call state.
            ServiceContainer.Register(typeof(IWebBrowserService), new WebBrowserService());
            ServiceContainer.Register(typeof(ITeamPassService), new TeamPassService());
            ServiceContainer.Register(typeof(IAddOnService), new AddOnService());
            ServiceContainer.Register(typeof(IErrorService), new ErrorService());
            ServiceContainer.Register(typeof(IPasswordStrengthService), new PasswordStrengthService());
            ServiceContainer.Register(typeof(IAutoOpenService), new AutoOpenService());
            ServiceContainer.Register(typeof(IConsoleService), new ConsoleService());
            ServiceContainer.Register(typeof(IDiagnosticService), new DiagnosticService());
            ServiceContainer.Register(typeof(ISyncTypeService), new SyncTypeService());
            ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
            ServiceContainer.Register(typeof(IRepositoryService), new RepositoryService());
            ServiceContainer.Register(typeof(IPasswordTemplateService), new PasswordTemplateService());
            ServiceContainer.Register(typeof(IPasswordComplexityService), new PasswordComplexityService());
            ServiceContainer.Register(typeof(IMRUService), new MRUService());
            ServiceContainer.Register(typeof(ILocalLogService), new LocalLogService());
            ServiceContainer.Register(typeof(IEncryptionService), new EncryptionService());
            ServiceContainer.Register(typeof(IGroupInfoService), new GroupInfoService());
            ServiceContainer.Register(typeof(IUserService), new UserService());
            ServiceContainer.Register(typeof(IRoleService), new RoleService());
            ServiceContainer.Register(typeof(IEmailNotificationService), new EmailNotificationService());
            ServiceContainer.Register(typeof(IOnePasswordService), new OnePasswordService());
            // To add a service, append one more interface-and-instance pairing to this method.
            ServiceContainer.Register(typeof(IThreadService), new ThreadService());
        }
    }
}
