/*
 * Declares a document-viewer session add-on by overriding base metadata: a fixed ID, name,
 * description, search keywords, images and category, plus flags for embedded and external display.
 * Every getter builds its value on each read and keeps no state, so callers never share an
 * instance. CreateEditor throws PlatformNotSupportedException, so this add-on offers no session
 * editor.
 */
using System;
using RemoteDesktopManager.AddOn;
using System.Web;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.OfficeAddOn
{
    public class OfficeAddOn : BaseSessionAddOn3
    {
        #region Constants

        public const string ADDON_ID = "{1619150F-6EF6-4850-98F7-5E335B72DFB2}";

        #endregion

        #region Constructors

        public OfficeAddOn()
            : base()
        {
        }

        #endregion

        #region SessionAddOn

        /// <summary>
        /// This add-on description.
        /// </summary>
        public override string AddOnDescription
        {
            get { return "Microsoft Word, Excel and PowerPoint viewer."; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            // Parses the braced constant into a new Guid on each read. The results all compare
            // equal.
            get { return new Guid(OfficeAddOn.ADDON_ID); }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.Document; }
        }

        public override String[] Keywords
        {
            // Returns a new array on every call, so a caller that changes it does not affect later
            // reads.
            get { return new String[] { "Word", "Excel", "PowerPoint", "Microsoft Office", "Office" }; }
        }

        public override Core.Graphics.IImage LargeImage
        {
            // Looks the image up by resource name on each read; nothing is cached.
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentOfficeLarge); }
        }

        public override string Name
        {
            get { return "Office Viewer"; }
        }

        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentOfficeSmall); }
        }

        /// <summary>
        /// Both display modes are declared supported.
        /// </summary>
        public override bool SupportEmbedded { get { return true; } }

        public override bool SupportExternal { get { return true; } }

        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }


        #endregion
    }
}
