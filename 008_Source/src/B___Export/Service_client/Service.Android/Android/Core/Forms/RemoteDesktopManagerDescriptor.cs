/*
 * Supplies the concrete description of the RemoteDesktopManager application type: name, tag,
 * icons, option base name, update keys and web links. It keeps the base extension, filter, port,
 * licensing names and wait-progress members, so WaitProgressResourceName still throws here. It
 * accepts every connection type and can import three file extensions, including the vault
 * descriptor's own.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Core.Graphics;
    using Android.App;
    using Daldevel.RemoteDesktopManager.Properties;

    /// <summary>
    /// Reports ApplicationType.RemoteDesktopManager and ApplicationSource.RemoteDesktopManager for
    /// code that branches on either value.
    /// </summary>
    public class RemoteDesktopManagerDescriptor : ApplicationDescriptor
    {

        #region Constructors
        public RemoteDesktopManagerDescriptor()
        {
        }

        #endregion

        #region Constants

        private const string APPLICATION_NAME = "Remote Desktop Manager";
        private const string APPLICATION_TAG = "RemoteDesktopManager";
        private const string ApplicationLargeLightImage = "Daldevel.RemoteDesktopManager.RDMEnterprise.png";
        private const string ApplicationSmallLightImage = "Daldevel.RemoteDesktopManager.RDMStandard.png";

        private const string REGISTRY_INSTALL_PATH = @"SOFTWARE\RemoteDesktopManager";
        private const string UPDATE_PROGRAM_LOCAL_FILENAME = "RDMupdate.zip";
        /// <summary>
        /// These are composite format strings like the vault descriptor's: string.Format with
        /// "Beta" yields a key ending in "Beta.Url=" or "Beta.Version=".
        /// </summary>
        private const string UPDATE_PROGRAM_URL = "RDM{0}.Url=";
        private const string UPDATE_PROGRAM_VERSION = "RDM{0}.Version=";

        #endregion

        #region Properties

        /// <summary>
        /// Images load from the general application resources on every read, where the vault
        /// descriptor uses its vault resources.
        /// </summary>
        public override IImage Application48x48
        {
            get
            {
                return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.Application48x48);
            }
        }

        public override IImage ApplicationLarge
        {
            get
            {
                    return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationLarge);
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
                    return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationSmall);
            }
        }

        public override string ApplicationTag
        {
            get
            {
                return APPLICATION_TAG;
            }
        }

        public override ApplicationType ApplicationType
        {
            get
            {
                return ApplicationType.RemoteDesktopManager;
            }
        }

        public override string ChangeHistoryUpdateUri
        {
            get
            {
                return "update.aspx";
            }
        }

        public override ApplicationSource ClientApplication
        {
            get { return ApplicationSource.RemoteDesktopManager; }
        }

        public override string ExecutableName
        {
            get
            {
                return "RemoteDesktopManager.exe";
            }
        }

        /// <summary>
        /// Builds a new array on each read. It lists the base default extension plus two others,
        /// while DefaultFilter still comes from the base with just the one.
        /// </summary>
        public override string[] ImportFilter
        {
            get
            {
                return new string[] { ".pvm", ".rdm", ".zmx" };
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

        /// <summary>
        /// Same private files directory as the vault descriptor; OptionBaseFileName keeps their
        /// option files apart.
        /// </summary>
        public override string LocalApplicationSubDirectory
        {
            get 
            {
                return Android.App.Application.Context.FilesDir.AbsolutePath;
            }
        }

        public override string ManifestEnterpriseImage
        {
            get { return Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationLarge; }
        }

        public override string ManifestStandardImage
        {
            get { return Daldevel.RemoteDesktopManager.Properties.Resources.ApplicationSmall; }
        }

        /// <summary>
        /// Through the base properties this gives option files such as
        /// "RemoteDesktopManager.options.xml" and "RemoteDesktopManager.options.toolbars.xml".
        /// </summary>
        public override string OptionBaseFileName
        {
            get
            {
                return "RemoteDesktopManager.options";
            }
        }

        public override string RegistryInstallPath
        {
            get
            {
                return REGISTRY_INSTALL_PATH;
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

        /// <summary>
        /// This override and the Features, FollowUs, Forum and Help overrides replace the base
        /// nulls, so no WebSite property returns null on this descriptor.
        /// </summary>
        public override string WebSiteChangeHistory
        {
            get
            {
                return "https://remotedesktopmanager.com/en/rdm-version-history/";
            }
        }

        public override string WebSiteFeatures
        {
            get
            {
                return "https://remotedesktopmanager.com/en/";

            }
        }

        public override string WebSiteFollowUs
        {
            get
            {
                return "https://remotedesktopmanager.com/en/";
            }
        }

        public override string WebSiteForum
        {
            get
            {
                        return "https://forum.daldevel.net/categories/remote-desktop-manager";
            }
        }

        public override string WebSiteHelp
        {
            get
            {
                    return "https://forum.daldevel.net/knowledgebase/3-remote-desktop-manager/";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts any ConnectionType value, including every type the vault descriptor rejects
        /// (anything other than PasswordVault, PasswordBox or UtilPing).
        /// </summary>
        public override bool IsValidConnectionType(ConnectionType connectionType)
        {
            return true;
        }

        /// <summary>
        /// Replaces the base no-op with a throw of PlatformNotSupportedException.
        /// </summary>
        public override void SetFileAssociation()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion
    }
}
