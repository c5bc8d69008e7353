using System;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn
{
    /// <summary>
    /// Provides an Azure storage explorer add-on.
    /// </summary>
    public class AzureStorageExplorerAddOn : BaseSessionAddOn3
    {
        #region Constants

        /// <summary>
        /// Parsed by the Guid constructor on every AddOnID read. The braced form is accepted; a
        /// malformed value would make each read throw FormatException.
        /// </summary>
        public const String ADDON_ID = "{45CF16EE-81AF-42fd-8585-BDCB69E390A8}";

        #endregion

        #region Constructors
        
        public AzureStorageExplorerAddOn() 
            : base()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// This add-on description.
        /// </summary>
        public override String AddOnDescription
        {
            get { return "Azure Storage"; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            get { return new Guid(AzureStorageExplorerAddOn.ADDON_ID); }
        }

        /// <summary>
        /// This add-on large presentation image.
        /// </summary>
        public override Core.Graphics.IImage LargeImage
        {
            // Looks the resource image up again on every read; nothing is cached here.
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionAzureStorageLarge); }
        }

        /// <summary>
        /// Provides this add-on name.
        /// </summary>
        public override String Name
        {
            get { return "Azure Storage"; }
        }

        /// <summary>
        /// Provides this add-on small presentation image.
        /// </summary>
        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionAzureStorageSmall); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Always throws, so callers can never obtain an editor for this add-on.
        /// </summary>
        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion
    }
}
