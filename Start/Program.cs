using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// Starts the application on the console, reports what started and shuts it down at the end of the input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(Console.In, Console.Out);
        }

        public static int Run(TextReader input, TextWriter output)
        {
            var client = new ConsoleClient();
            Application.PushClient(client);
            RegisterServices(input, output);
            Application.Initialise();
            Application.Run();

            ApplicationDescriptor descriptor = client.ApplicationDescriptor;
            IRegistrationService registration = Kernel.RegistrationService;
            output.WriteLine("{0} {1} started", descriptor.ApplicationName, descriptor.LicenseProductVersion);
            output.WriteLine("Edition: {0}", registration.CurrentEditionLabel);
            output.WriteLine("{0} (started {1:yyyy-MM-dd HH:mm:ss})", registration.GetTrialRemainingDaysLabel(), Managers.RegistrationManager.TrialStartDate);
            output.WriteLine("Entry types: {0}", Kernel.ConnectionTypeService.Descriptors.Length);
            output.WriteLine("Options file: {0}", Path.Combine(descriptor.LocalApplicationSubDirectory, descriptor.OptionFileName));

            var ui = (ConsoleUIService)Kernel.UIService;
            while (ui.Ask("Command (end of input to quit):") != null)
            {
            }

            Application.Shutdown();
            output.WriteLine("{0} shut down", descriptor.ApplicationName);
            return 0;
        }

        // The services of the build, with the classes that ServiceInitializer names, and the host's user interface.
        private static void RegisterServices(TextReader input, TextWriter output)
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(input, output));
            ServiceContainer.Register(typeof(IPingService), new PingService());
            ServiceContainer.Register(typeof(IApplicationService), new ApplicationService());
            ServiceContainer.Register(typeof(IFormatService), new FormatService());
            ServiceContainer.Register(typeof(ILocalizationService), new LocalizationService());
            ServiceContainer.Register(typeof(IConnectionStringService), new ConnectionStringService());
            ServiceContainer.Register(typeof(ICountryService), new CountryService());
            ServiceContainer.Register(typeof(ILogService), new LogService());
            ServiceContainer.Register(typeof(IRegistrationService), new RegistrationService());
            ServiceContainer.Register(typeof(ILocalLogService), new LocalLogService());
            ServiceContainer.Register(typeof(IEncryptionService), new EncryptionService());
            ServiceContainer.Register(typeof(IOfflineService), new OfflineService());
            ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
            ServiceContainer.Register(typeof(IPrivateConnectionService), new PrivateConnectionService());
            ServiceContainer.Register(typeof(IRootConnectionService), new RootConnectionService());
            ServiceContainer.Register(typeof(IProfileService), new ProfileService());
            ServiceContainer.Register(typeof(INameIDService), new NameIDService());
            ServiceContainer.Register(typeof(IManifestService), new ManifestService());
            ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
            ServiceContainer.Register(typeof(IDocumentTypeService), new Services.ServiceStack.DocumentTypeService());
            ServiceContainer.Register(typeof(ISessionToolTypeService), new SessionToolConnectionTypeService());
            ServiceContainer.Register(typeof(IGroupConnectionTypeService), new GroupConnectionTypeService());
            ServiceContainer.Register(typeof(IContactTypeService), new ContactTypeService());
            ServiceContainer.Register(typeof(ICredentialTypeService), new CredentialTypeService());
            ServiceContainer.Register(typeof(IDataEntryConnectionTypeService), new DataEntryConnectionTypeService());
            ServiceContainer.Register(typeof(ISupportService), new global::Services.Android.Support.FileSystemSupport());
            ServiceContainer.Register(typeof(ISecurityService), new SecurityService());
            ServiceContainer.Register(typeof(ISecurityProviderService), new SecurityProviderService());
            ServiceContainer.Register(typeof(IPrivateKeyService), new PrivateKeyService());
            ServiceContainer.Register(typeof(ILockService), new LockService());
            ServiceContainer.Register(typeof(ILastPassService), new LastPassService());
            ServiceContainer.Register(typeof(IZohoVaultService), new ZohoVaultService());
            ServiceContainer.Register(typeof(IStickyPasswordService), new StickyPasswordService());
            ServiceContainer.Register(typeof(IPasswordBoxService), new PasswordBoxService());
            ServiceContainer.Register(typeof(ITeamPassService), new TeamPassService());
            ServiceContainer.Register(typeof(ITemplateService), new TemplateService());
            ServiceContainer.Register(typeof(IThreadService), new ThreadService());
            ServiceContainer.Register(typeof(ITrackingService), new TrackingService());
            ServiceContainer.Register(typeof(ITwoFactorService), new TwoFactorService());
            ServiceContainer.Register(typeof(IUpdateService), new UpdateService());
            ServiceContainer.Register(typeof(IUserService), new UserService());
            ServiceContainer.Register(typeof(IVariableService), new VariableService());
            ServiceContainer.Register(typeof(IRoleService), new RoleService());
            ServiceContainer.Register(typeof(ISecurityRoleService), new SecurityRoleService());
            ServiceContainer.Register(typeof(ISecurityGroupService), new SecurityGroupService());
            ServiceContainer.Register(typeof(IRDMOService), new RDMOService());
            ServiceContainer.Register(typeof(IBackupService), new BackupService());

            ServiceContainer.Register(typeof(IConnectionDefinitionService), new ConnectionDefinitionService());
            ServiceContainer.Register(typeof(IQuickConnectService), new QuickConnectService());
            ServiceContainer.Register(typeof(IFavoriteService), new FavoriteService());
            ServiceContainer.Register(typeof(IClipboardService), new ClipboardService());
            ServiceContainer.Register(typeof(IPasswordComplexityService), new PasswordComplexityService());
            ServiceContainer.Register(typeof(IPasswordTemplateService), new PasswordTemplateService());
            ServiceContainer.Register(typeof(IConnectionOverrideService), new ConnectionOverrideService());
            ServiceContainer.Register(typeof(IConnectionService), new ConnectionService());
            ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
            ServiceContainer.Register(typeof(IMRUService), new MRUService());
            ServiceContainer.Register(typeof(IGroupInfoService), new GroupInfoService());
            ServiceContainer.Register(typeof(IActionService), new ConsoleActionService(output));
            var notifications = new UserNotificationService();
            notifications.AddObserver(n => output.WriteLine(string.IsNullOrEmpty(n.Title) ? n.Message : n.Title + ": " + n.Message));
            ServiceContainer.Register(typeof(IUserNotificationService), notifications);
            ServiceContainer.Register(typeof(IOptionService), new OptionService());
            ServiceContainer.Register(typeof(ISystemService), new SystemService());
            ServiceContainer.Register(typeof(IDomainService), new DomainService());
            ServiceContainer.Register(typeof(IRDMSService), new RDMSService());
            ServiceContainer.Register(typeof(IRepositoryService), new RepositoryService());
            ServiceContainer.Register(typeof(IReportService), new ReportService());
            ServiceContainer.Register(typeof(IRtfHelperService), new RtfHelperService());
            ServiceContainer.Register(typeof(IInstallationPathService), new InstallationPathService());
            ServiceContainer.Register(typeof(IDataSourceTypeService), new DataSourceTypeService());
            ServiceContainer.Register(typeof(IDropBoxService), new DropBoxService());
            ServiceContainer.Register(typeof(IFileService), new FileService());
            ServiceContainer.Register(typeof(IImportExportService), new ImportExportService());
            ServiceContainer.Register(typeof(IHtmlExportService), new HtmlExportService());
            ServiceContainer.Register(typeof(IAddOnService), new AddOnService());
            ServiceContainer.Register(typeof(IImageService), new ImageService());
            ServiceContainer.Register(typeof(Core.Graphics.IBitmapWrapperFactory), new ConsoleBitmapWrapperFactory());
        }
    }
}
