namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The names of the application's images.
    /// </summary>
    public static partial class Resources
    {
        public static string DashboardXmlLarge => "DashboardXmlLarge";

        public static string DataSourceXMLLarge => "DataSourceXMLLarge";

        public static string DashboardS3Large => "DashboardS3Large";

        public static string DataSourceS3Large => "DataSourceS3Large";

        public static string DataSourceS3Small => "DataSourceS3Small";

        public static string DashboardSFtpLarge => "DashboardSFtpLarge";

        public static string DataSourceSFtpLarge => "DataSourceSFtpLarge";

        public static string DataSourceSFtpSmall => "DataSourceSFtpSmall";

        public static string DataSourceXMLSmall => "DataSourceXMLSmall";

        public static string TYP_FORM_SESSION_SOURCE_UNKNOWN => "Unknown data source type";

        public static string Application48x48 => "Application48x48";

        public static string ApplicationLarge => "ApplicationLarge";

        public static string ApplicationSmall => "ApplicationSmall";

        public static string ApplicationVault48x48 => "ApplicationVault48x48";

        public static string ApplicationVaultLarge => "ApplicationVaultLarge";

        public static string ApplicationVaultSmall => "ApplicationVaultSmall";

        public static string Header => "Header";

        public static string AmmyyAdminLarge => "AmmyyAdminLarge";

        public static string AmmyyAdminSmall => "AmmyyAdminSmall";

        public static string SessionAzureStorageLarge => "SessionAzureStorageLarge";

        public static string SessionAzureStorageSmall => "SessionAzureStorageSmall";

        public static string AdsenseLarge => "AdsenseLarge";

        public static string AmazonLarge => "AmazonLarge";

        public static string AolLarge => "AolLarge";

        public static string AppleLarge => "AppleLarge";

        public static string BankofAmericaLarge => "BankofAmericaLarge";

        public static string BarclaysLarge => "BarclaysLarge";

        public static string BloggerLarge => "BloggerLarge";

        public static string CIBCLarge => "CIBCLarge";

        public static string ChaseLarge => "ChaseLarge";

        public static string CitigroupLarge => "CitigroupLarge";

        public static string CraigslistLarge => "CraigslistLarge";

        public static string DailyMotionLarge => "DailyMotionLarge";

        public static string DellLarge => "DellLarge";

        public static string DiggLarge => "DiggLarge";

        public static string DropBoxLarge => "DropBoxLarge";

        public static string EbayLarge => "EbayLarge";

        public static string EvernoteLarge => "EvernoteLarge";

        public static string FacebookLarge => "FacebookLarge";

        public static string FlickrLarge => "FlickrLarge";

        public static string GMailLarge => "GMailLarge";

        public static string GoDaddyLarge => "GoDaddyLarge";

        public static string GoldmanSachsLarge => "GoldmanSachsLarge";

        public static string GoogleAppsLarge => "GoogleAppsLarge";

        public static string HSBCLarge => "HSBCLarge";

        public static string ICloudLarge => "ICloudLarge";

        public static string INGLarge => "INGLarge";

        public static string ImdbLarge => "ImdbLarge";

        public static string ItuneLarge => "ItuneLarge";

        public static string LastFmLarge => "LastFmLarge";

        public static string LinkedInLarge => "LinkedInLarge";

        public static string LiveLarge => "LiveLarge";

        public static string LiveMailLarge => "LiveMailLarge";

        public static string LogMeInLarge => "LogMeInLarge";

        public static string MSDNLarge => "MSDNLarge";

        public static string MetlifeLarge => "MetlifeLarge";

        public static string MorganStanleyLarge => "MorganStanleyLarge";

        public static string MySpaceLarge => "MySpaceLarge";

        public static string NetflixLarge => "NetflixLarge";

        public static string Office365Large => "Office365Large";

        public static string PandoraLarge => "PandoraLarge";

        public static string PaypalLarge => "PaypalLarge";

        public static string PicasaLarge => "PicasaLarge";

        public static string RedditLarge => "RedditLarge";

        public static string RegnowLarge => "RegnowLarge";

        public static string RoyalBankLarge => "RoyalBankLarge";

        public static string SalesforceLarge => "SalesforceLarge";

        public static string ShareitLarge => "ShareitLarge";

        public static string SkypeLarge => "SkypeLarge";

        public static string SteamLarge => "SteamLarge";

        public static string StumbleUponLarge => "StumbleUponLarge";

        public static string TDBankLarge => "TDBankLarge";

        public static string TumblrLarge => "TumblrLarge";

        public static string TwitterLarge => "TwitterLarge";

        public static string VimeoLarge => "VimeoLarge";

        public static string WellsFargoLarge => "WellsFargoLarge";

        public static string YahooLarge => "YahooLarge";

        public static string DashboardRDMOLarge => "DashboardRDMOLarge";

        public static string DataSourceRDMOLarge => "DataSourceRDMOLarge";

        public static string DataSourceRDMOSmall => "DataSourceRDMOSmall";

        public static string DashboardDODLarge => "DashboardDODLarge";

        public static string DataSourceDODLarge => "DataSourceDODLarge";

        public static string DataSourceDODSmall => "DataSourceDODSmall";

        public static string sql_type_RDMOnline => "Remote Desktop Manager Online";

        public static string DashboardAzureLarge => "DashboardAzureLarge";

        public static string DashboardSQLServerLarge => "DashboardSQLServerLarge";

        public static string DataSourceSQLServerLarge => "DataSourceSQLServerLarge";

        public static string DataSourceSQLServerSmall => "DataSourceSQLServerSmall";

        public static class Strings
        {
            public static string CurrentApplication_Application => "Application";

            public static string CurrentApplication_Backup => "Backup";

            public static string DefaultRepositoryID => "00000000-0000-0000-0000-000000000000";
        }

        public static string DataSourceRDMSLarge => "DataSourceRDMSLarge";

        public static string DataSourceRDMSSmall => "DataSourceRDMSSmall";

        public static string DashboardRDMSLarge => "DashboardRDMSLarge";

        public static string DashboardMariaDBLarge => "DashboardMariaDBLarge";

        public static string DataSourceMariaDBLarge => "DataSourceMariaDBLarge";

        public static string DataSourceMariaDBSmall => "DataSourceMariaDBSmall";

        public static string ConnectedStateLarge => "ConnectedStateLarge";

        public static string ConnectedStateSmall => "ConnectedStateSmall";

        public static string ContactDefaultLarge => "ContactDefaultLarge";

        public static string ContactDefaultSmall => "ContactDefaultSmall";

        public static string CredentialDefaultLarge => "CredentialDefaultLarge";

        public static string CredentialDefaultSmall => "CredentialDefaultSmall";

        public static string DataEntryAccountLarge => "DataEntryAccountLarge";

        public static string DataEntryAccountSmall => "DataEntryAccountSmall";

        public static string DocumentDefaultLarge => "DocumentDefaultLarge";

        public static string DocumentDefaultSmall => "DocumentDefaultSmall";

        public static string DocumentOfficeLarge => "DocumentOfficeLarge";

        public static string DocumentOfficeSmall => "DocumentOfficeSmall";

        public static string DocumentPDFLarge => "DocumentPDFLarge";

        public static string DocumentPDFSmall => "DocumentPDFSmall";

        public static string DocumentVisioLarge => "DocumentVisioLarge";

        public static string DocumentVisioSmall => "DocumentVisioSmall";

        public static string GroupLarge => "GroupLarge";

        public static string GroupRootLarge => "GroupRootLarge";

        public static string GroupRootSmall => "GroupRootSmall";

        public static string GroupSmall => "GroupSmall";

        public static string InformationLarge => "InformationLarge";

        public static string RibbonImportLarge => "RibbonImportLarge";

        public static string RibbonPhoneLarge => "RibbonPhoneLarge";

        public static string SessionAddOnLarge => "SessionAddOnLarge";

        public static string SessionAddOnSmall => "SessionAddOnSmall";

        public static string SessionExplorerLarge => "SessionExplorerLarge";

        public static string SessionExplorerSmall => "SessionExplorerSmall";

        public static string SessionLarge => "SessionLarge";

        public static string SessionRDPLarge => "SessionRDPLarge";

        public static string SessionRDPSmall => "SessionRDPSmall";

        public static string SessionSmall => "SessionSmall";

        public static string SessionToolLarge => "SessionToolLarge";

        public static string SessionToolSmall => "SessionToolSmall";

        public static string SessionVMRCLarge => "SessionVMRCLarge";

        public static string SessionVMRCSmall => "SessionVMRCSmall";

        public static string TemplateGroupLarge => "TemplateGroupLarge";

        public static string TemplateGroupSmall => "TemplateGroupSmall";

        public static string TheGreenBowVPNLarge => "TheGreenBowVPNLarge";

        public static string TheGreenBowVPNSmall => "TheGreenBowVPNSmall";

        public static string VPNCustomLarge => "VPNCustomLarge";

        public static string VPNCustomSmall => "VPNCustomSmall";

        public static string DashboardFtpLarge => "DashboardFtpLarge";

        public static string DataSourceFtpLarge => "DataSourceFtpLarge";

        public static string DataSourceFtpSmall => "DataSourceFtpSmall";

        public static string DashboardDropBoxLarge => "DashboardDropBoxLarge";

        public static string DataSourceDropBoxLarge => "DataSourceDropBoxLarge";

        public static string DataSourceDropBoxSmall => "DataSourceDropBoxSmall";

        public static string RibbonKeyboardRedirectLarge => "RibbonKeyboardRedirectLarge";

        public static string RibbonPrinterLarge => "RibbonPrinterLarge";

        public static string RibbonShareLarge => "RibbonShareLarge";

        public static string SectionDesktopSizeLarge => "SectionDesktopSizeLarge";

        public static string SectionDriveLarge => "SectionDriveLarge";

        public static string SectionHardwareLarge => "SectionHardwareLarge";

        public static string SectionMemoryLarge => "SectionMemoryLarge";

        public static string SectionNetworkLarge => "SectionNetworkLarge";

        public static string SectionProcessorLarge => "SectionProcessorLarge";

        public static string SectionSerialLarge => "SectionSerialLarge";

        public static string SectionSoundLarge => "SectionSoundLarge";

        public static string SectionStartUpLarge => "SectionStartUpLarge";

        public static string SectionUserLarge => "SectionUserLarge";

        public static string SectionVideoLarge => "SectionVideoLarge";
    }
}
