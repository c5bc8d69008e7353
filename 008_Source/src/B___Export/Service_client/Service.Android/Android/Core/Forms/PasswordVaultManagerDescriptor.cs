/*
 * Supplies the concrete description of the PasswordVaultManager application type: its name, tag,
 * own file extension, icons, option base name, update keys, port, licensing names and web links.
 * Almost every member returns a constant or a resource name, and images are loaded by resource
 * name through Image.ImageNamed on each read. Unlike the base, it supplies a wait-progress
 * resource name and a non-null value for every web link. It narrows accepted connection types to a
 * short allow-list, and SetFileAssociation throws on this platform.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Core.Graphics;
    using Android.App;
    using Daldevel.RemoteDesktopManager.Properties;

    /// <summary>
    /// Reports ApplicationType.PasswordVaultManager and ApplicationSource.PasswordVaultManager, so
    /// code that branches on either value treats this descriptor as that edition.
    /// </summary>
    public class PasswordVaultManagerDescriptor : ApplicationDescriptor
    {

        #region Constructors

        public PasswordVaultManagerDescriptor()
        {
        }

        #endregion

        #region Constants

        private const string APPLICATION_NAME = "Password Vault Manager";
        private const string APPLICATION_TAG = "PasswordVaultManager";
        /// <summary>
        /// Hides the base constant of the same name; DefaultExtension, DefaultFilter, ImportFilter
        /// and TrackingCode here all read this value.
        /// </summary>
        private const string DEFAULT_EXTENSION = ".pvm";

        private const string APPLICATION_VERSION = "PVM:Password Vault Manager";
        private const string VERSION = "1.0";
        private const string ApplicationLargeLightImage = "Daldevel.RemoteDesktopManager.PVMPro.png";
        private const string ApplicationSmallLightImage = "Daldevel.RemoteDesktopManager.PVMStandard.png";
        private const string PACKAGE_TAG = "pvm";

        private const string REGISTRY_INSTALL_PATH = @"SOFTWARE\PasswordVaultManager";
        private const string UPDATE_PROGRAM_LOCAL_FILENAME = "PasswordVaultManagerUpdate.zip";
        /// <summary>
        /// UPDATE_PROGRAM_URL and UPDATE_PROGRAM_VERSION are composite format strings with one {0}
        /// slot, so they must go through string.Format before use. Formatting with "Beta" places
        /// Beta directly before ".Url=" or ".Version=".
        /// </summary>
        private const string UPDATE_PROGRAM_URL = "PasswordVaultManager{0}.Url=";
        private const string UPDATE_PROGRAM_VERSION = "PasswordVaultManager{0}.Version=";

        private const string WAIT_PROGRESS_EXECUTABLE = "WaitProgressPVM.exe";

        #endregion

        #region Properties

        /// <summary>
        /// The three image properties resolve resource names through Image.ImageNamed on each read;
        /// nothing here caches the result.
        /// </summary>
        public override IImage Application48x48
        {
            get
            {
                return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationVault48x48);
            }
        }

        public override IImage ApplicationLarge
        {
            get
            {
                    return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationVaultLarge);
            }
        }

        public override string ApplicationName
        {
            get
            {
                return APPLICATION_NAME;
            }
        }

        public override IImage ApplicationSmall
        {
            get
            {
                    return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationVaultSmall);
            }
        }

        public override string ApplicationTag
        {
            get { return APPLICATION_TAG; }
        }

        public override ApplicationType ApplicationType
        {
            get
            {
                return ApplicationType.PasswordVaultManager;
            }
        }

        public override string ChangeHistoryUpdateUri
        {
            get
            {
                return "pvmupdate.xml";
            }
        }

        public override ApplicationSource ClientApplication
        {
            get { return ApplicationSource.PasswordVaultManager; }
        }

        /// <summary>
        /// DefaultExtension, DefaultFilter and ImportFilter all return the same extension, so this
        /// descriptor opens and imports only its own file type; each array is new on every read.
        /// </summary>
        public override string DefaultExtension
        {
            get
            {
                return DEFAULT_EXTENSION;
            }
        }

        public override string[] DefaultFilter
        {
            get
            {
                return new string[] { DEFAULT_EXTENSION };
            }
        }

        public override string ExecutableName
        {
            get
            {
                return "PasswordVaultManager.exe";
            }
        }

        /// <summary>
        /// One above the base port, so this descriptor and one keeping the base value do not use
        /// the same port.
        /// </summary>
        public override int HttpBrowserLinkerPort
        {
            get
            {
                return 19444;
            }
        }

        public override string[] ImportFilter
        {
            get
            {
                return new string[] { DEFAULT_EXTENSION };
            }
        }

        /// <summary>
        /// Overrides the base value of true.
        /// </summary>
        public override bool JumpSupported
        {
            get
            {
                return false;
            }
        }

        public override string LicenseProductName
        {
            get { return "PVM"; }
        }

        public override string LicenseProductVersion
        {
            get { return "1.0"; }
        }

        /// <summary>
        /// Absolute path of the app's private files directory, taken from the Android context.
        /// RemoteDesktopManagerDescriptor returns the same directory, so OptionBaseFileName is what
        /// keeps their option files apart.
        /// </summary>
        public override string LocalApplicationSubDirectory
        {
            get
            {
                return Android.App.Application.Context.FilesDir.AbsolutePath;
            }
        }

        /// <summary>
        /// Returns a resource name string, not an image. It is the same resource that
        /// ApplicationLarge loads, and ManifestStandardImage likewise matches ApplicationSmall.
        /// </summary>
        public override string ManifestEnterpriseImage
        {
            get { return Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationVaultLarge; }
        }

        public override string ManifestStandardImage
        {
            get { return Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationVaultSmall; }
        }

        /// <summary>
        /// Base for the option file names built in ApplicationDescriptor, giving for example
        /// "PasswordVaultManager.options.xml" and "PasswordVaultManager.options.layouts.xml".
        /// </summary>
        public override string OptionBaseFileName
        {
            get
            {
                return "PasswordVaultManager.options";
            }
        }

        public override string RegistryInstallPath
        {
            get
            {
                return REGISTRY_INSTALL_PATH;
            }
        }

        public override string TrackingCode
        {
            get
            {
                return DEFAULT_EXTENSION;
            }
        }

        public override string TrackingWebSite
        {
            get
            {
                return "https://daldevel.net/password-vault-manager/";
            }
        }

        public override string UpdateProgramLocalFileName
        {
            get
            {
                return UPDATE_PROGRAM_LOCAL_FILENAME;
            }
        }

        public override string UpdateProgramUrl
        {
            get
            {
                return UPDATE_PROGRAM_URL;
            }
        }

        public override string UpdateProgramVersion
        {
            get
            {
                return UPDATE_PROGRAM_VERSION;
            }
        }

        public override string WaitProgressExecutable
        {
            get { return WAIT_PROGRESS_EXECUTABLE; }
        }

        /// <summary>
        /// Overrides the base member that throws, so reading it on this descriptor is allowed.
        /// </summary>
        public override string WaitProgressResourceName
        {
            get { return "RESOURCE_WAITPROGRESS_PVM"; }
        }

        public override string WebSiteBuy
        {
            get
            {
                return "https://daldevel.net/password-vault-manager/buy.php?Tracking=pvmpreferencesbutbuy";
            }
        }

        /// <summary>
        /// This override and the Features, FollowUs, Forum and Help overrides replace the base
        /// nulls, so every WebSite property on this descriptor returns a non-null string.
        /// </summary>
        public override string WebSiteChangeHistory
        {
            get
            {
                return "https://remotedesktopmanager.com/en/pvm-version-history/";
            }
        }

        public override string WebSiteDownload
        {
            get
            {
                    return "https://daldevel.net/download/";
            }
        }


        public override string WebSiteFeatures
        {
            get
            {
                return "https://daldevel.net/password-vault-manager/features.php";
            }
        }

        public override string WebSiteFollowUs
        {
            get
            {
                return "https://daldevel.net/suivez-pvm/";
            }
        }

        public override string WebSiteFollowUsBlog
        {
            get
            {
                return "https://blog.daldevel.net/category/pvm-en/";
            }
        }

        public override string WebSiteForum
        {
            get
            {
                    return "https://forum.daldevel.net/categories/password-vault-manager";
            }
        }

        public override string WebSiteHelp
        {
            get
            {
                return "http://wiki.daldevel.net/doku.php?id=password_vault_manager:public";
            }
        }

        public override string WebSiteHome
        {
            get
            {
                    return "https://daldevel.net/password-vault-manager/";
            }
        }

        public override string WebSiteTrial
        {
            get
            {
                    return "https://daldevel.net/password-vault-manager/download.php?Version=Enterprise";
            }
        }

        public override string WebSiteWhatsNew
        {
            get
            {
                return "https://daldevel.net/password-vault-manager/en/news/";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only PasswordVault, PasswordBox and UtilPing return true; every other value, including
        /// any value not listed here, falls to default and returns false.
        /// </summary>
        public override bool IsValidConnectionType(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.PasswordVault:
                case ConnectionType.PasswordBox:
                case ConnectionType.UtilPing:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Replaces the base no-op with a throw, so calling it on this descriptor raises
        /// PlatformNotSupportedException instead of doing nothing.
        /// </summary>
        public override void SetFileAssociation()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion


    }
}
