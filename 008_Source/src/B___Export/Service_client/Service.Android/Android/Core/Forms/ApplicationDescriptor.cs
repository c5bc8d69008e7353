/*
 * Describes the running application to the rest of the program: its name, tag, icons, file
 * extensions, option file names, update settings, licensing names and web links. Subclasses supply
 * the abstract members and may override the virtual ones. The non-virtual members either fix a
 * value for Android or derive it from abstract members, so ApplicationNameNoSpace, Tag and the
 * option file names follow whatever a subclass returns. DefaultLayoutFileName and SetRegistry
 * throw PlatformNotSupportedException and cannot be overridden, so Android callers must not use
 * them. PackageName reads the Android application context, which must exist before it is read.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Core.Graphics;
    using Daldevel.RemoteDesktopManager.Properties;
    using Android.Content.PM;
    using Android.App;

    public abstract class ApplicationDescriptor
    {

        #region Constants

        private const string DEFAULT_EXTENSION = ".rdm";
        private const string APPLICATION_NAME = "Remote Desktop Manager";
        private const string APPLICATION_VERSION = "5.0";
        private const string APPLICATION_TAG = "rdm";
        private const string WAIT_PROGRESS_EXECUTABLE = "WaitProgress.exe";

        #endregion

        #region Members
        /// <summary>
        /// Backing field for IsNewUI; it stays false unless a subclass assigns IsNewUI through its
        /// protected setter.
        /// </summary>
        private bool isNewUi;
        #endregion

        #region Properties

        public abstract IImage Application48x48 { get; }

        public abstract IImage ApplicationLarge { get; }

        public abstract string ApplicationName { get; }

        /// <summary>
        /// Strips only the space character, so tabs and other whitespace survive; a name of "My App
        /// Name" gives "MyAppName". If ApplicationName returns null this throws
        /// NullReferenceException.
        /// </summary>
        public string ApplicationNameNoSpace
        {
            get
            {
                return ApplicationName.Replace(" ", string.Empty);
            }
        }

        public abstract IImage ApplicationSmall { get; }

        /// <summary>
        /// Null by default, so callers must check for null before drawing a tray icon.
        /// </summary>
        public virtual Core.Graphics.IImage ApplicationTrayIcon
        {
            get
            { 
                return null;
            }
        }

        public abstract string ApplicationTag { get; }

        public abstract ApplicationType ApplicationType { get; }

        public abstract string ChangeHistoryUpdateUri { get; }

        /// <summary>
        /// Not virtual: every descriptor built on this base reports Android, whatever the subclass.
        /// </summary>
        public ApplicationPlatform ClientPlatform

        {
            get { return ApplicationPlatform.Android; }
        }

        public abstract ApplicationSource ClientApplication { get; }

        public virtual string DefaultExtension
        {
            get
            {
                return DEFAULT_EXTENSION;
            }
        }

        /// <summary>
        /// Builds a new array on every read, so a caller that changes it affects no one else. It
        /// spells out the extension instead of reading DefaultExtension, so a subclass that
        /// overrides one should override the other to keep them matching.
        /// </summary>
        public virtual string[] DefaultFilter
        {
            get
            {
                return new string[] { ".rdm" };
            }
        }

        /// <summary>
        /// Not virtual and always throws PlatformNotSupportedException, so no subclass can supply a
        /// value and callers must avoid reading it on Android.
        /// </summary>
        public string DefaultLayoutFileName
        {
            get
            {
                throw new PlatformNotSupportedException();
            }
        }

        /// <summary>
        /// Resolves the Header resource name through Image.ImageNamed on every read; subclasses may
        /// override it to show another image.
        /// </summary>
        public virtual Core.Graphics.IImage Header
        {
            get
            {
                return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.Header);

            }
        }

        public abstract string ExecutableName { get; }

        /// <summary>
        /// RDM TCP Port 
        /// </summary>
        public virtual int HttpBrowserLinkerPort
        {
            // Subclasses may override the port; the vault descriptor returns 19444, one above this
            // default.
            get { return 19443; }
        }

        /// <summary>
        /// Empty by default, so no extensions are offered for import unless a subclass lists some;
        /// a new array is built on every read.
        /// </summary>
        public virtual string[] ImportFilter
        {
            get
            {
                return new string[0];
            }
        }

        public bool IsNewUI
        {
            get { return isNewUi; }
            protected set
            {
                isNewUi = value;
            }
        }

        /// <summary>
        /// Each subclass decides which connection types it accepts; the two concrete descriptors
        /// range from a short allow-list to accepting everything.
        /// </summary>
        public abstract bool IsValidConnectionType(ConnectionType connectionType);

        public virtual bool JumpSupported
        {
            get
            {
                return true;
            }
        }

        public virtual string LicenseProductName
        {
            get { return "RDM"; }
        }

        public virtual string LicenseProductVersion
        {
            get { return "5.0"; }
        }

        public abstract string LocalApplicationSubDirectory { get; }

        public abstract string ManifestEnterpriseImage { get; }

        public abstract string ManifestStandardImage { get; }

        /// <summary>
        /// The four option file names each append a fixed suffix to OptionBaseFileName. With a base
        /// of "App.options" they are "App.options.ext.xml", "App.options.xml",
        /// "App.options.layouts.xml" and "App.options.toolbars.xml", so changing the base name in a
        /// subclass renames all four.
        /// </summary>
        public string OptionExtensionFileName
        {
            get
            {
                return this.OptionBaseFileName + ".ext.xml";
            }
        }

        public string OptionFileName
        {
            get
            {
                return this.OptionBaseFileName + ".xml";
            }
        }

        public string OptionLayoutFileName
        {
            get
            {
                return this.OptionBaseFileName + ".layouts.xml";
            }
        }

        public string OptionQuickToolbarFileName
        {
            get
            {
                return this.OptionBaseFileName + ".toolbars.xml";
            }
        }

        public abstract string OptionBaseFileName { get; }

        /// <summary>
        /// Gets the Android application package name 
        /// </summary>
        public string PackageName
        {
            // Reads the package name from Android.App.Application.Context on every call, so the
            // Android application must have been created first.
            get { return Android.App.Application.Context.ApplicationInfo.PackageName; }
        }

        public virtual string RegistryInstallPath
        {
            get { return null; }
        }

        public string Tag
        {
            get
            {
                return this.ApplicationTag;
            }
        }

        public virtual string TrackingCode
        {
            get
            {
                return DEFAULT_EXTENSION;
            }
        }

        public virtual string TrackingWebSite
        {
            get
            {
                return "daldevel.net";
            }
        }

        public abstract string UpdateProgramLocalFileName { get; }

        public abstract string UpdateProgramUrl { get; }

        public abstract string UpdateProgramVersion { get; }

        public virtual string WaitProgressExecutable
        {
            get
            {
                return WAIT_PROGRESS_EXECUTABLE;
            }
        }

        public virtual string WaitProgressResourceName
        {
            get
            {
                throw new PlatformNotSupportedException();
            }
        }

        public virtual string WebSiteBuy
        {
            get
            {
                return "https://remotedesktopmanager.com/";
            }
        }

        /// <summary>
        /// In this base the change history, features, follow-us, forum and help properties return
        /// null, so code that opens a link must check for null unless a subclass overrides them.
        /// PasswordVaultManagerDescriptor and RemoteDesktopManagerDescriptor override all five.
        /// </summary>
        public virtual string WebSiteChangeHistory
        {
            get
            {
                return null;
            }
        }

        public virtual string WebSiteDownload
        {
            get
            {
                return "https://remotedesktopmanager.com/";

            }
        }

        public virtual string WebSiteFeatures
        {
            get
            {
                return null;
            }
        }

        public virtual string WebSiteFollowUs
        {
            get
            {
                return null;
            }
        }

        public virtual string WebSiteFollowUsBlog
        {
            get
            {
                return "https://blog.daldevel.net/category/pvm-en/";
            }
        }

        public virtual string WebSiteFollowUsFacebook
        {
            get
            {
                return "https://social.example/facebook";
            }
        }

        public virtual string WebSiteFollowUsLinkedIn
        {
            get
            {
                return "https://social.example/linkedin";
            }
        }

        public virtual string WebSiteFollowUsTwitter
        {
            get
            {
                return "https://social.example/twitter";
            }
        }

        public virtual string WebSiteFollowUsYoutube
        {
            get
            {
                return "https://social.example/youtube";
            }
        }

        public virtual string WebSiteForum
        {
            get
            {
                return null;
            }
        }

        public virtual string WebSiteHelp
        {
            get
            {
                return null;
            }
        }

        public virtual string WebSiteHome
        {
            get
            {
                return "https://remotedesktopmanager.com/";
            }
        }

        public virtual string WebSiteTranslationContribute
        {
            get
            {
                return "https://crowdin.net/project/remote-desktop-manager";
            }
        }

        public virtual string WebSiteTranslationManager
        {
            get
            {
                return "https://crowdin.net/project/remote-desktop-manager";
            }
        }

        public virtual string WebSiteTrial
        {
            get
            {
                return "https://remotedesktopmanager.com/";
            }
        }

        public virtual string WebSiteWhatsNew
        {
            get
            {
                return "https://remotedesktopmanager.com/";
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// No-op in the base, so calling it does nothing unless a subclass overrides it; both
        /// concrete descriptors override it to throw PlatformNotSupportedException.
        /// </summary>
        public virtual void SetFileAssociation()
        {
        }

        /// <summary>
        /// Not virtual and always throws PlatformNotSupportedException, so no descriptor can write
        /// registry settings on this platform.
        /// </summary>
        public void SetRegistry()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion
    }
}
