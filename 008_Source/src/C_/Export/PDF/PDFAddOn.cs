/*
 * Declares a PDF viewer session add-on in the document category, supplying its identity, name,
 * description, search keywords and resource images through overrides of the base class. None of
 * the getters hold state: each read builds a new Guid, array or image lookup. Embedded and
 * external display are both declared supported, and CreateEditor throws
 * PlatformNotSupportedException.
 */
using System;
using RemoteDesktopManager.AddOn;
using System.Web;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.PDFAddOn
{
    public class PDFAddOn : BaseSessionAddOn3
    {
        #region Constants

        public const string ADDON_ID = "{040D2392-51A1-4E9A-A1D7-C88C5A9AD0DD}";

        #endregion

        #region Constructors

        public PDFAddOn()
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
            get { return "Adobe PDF viewer."; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            // Parses ADDON_ID on every read, so changing the constant changes the identity that is
            // reported.
            get { return new Guid(PDFAddOn.ADDON_ID); }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.Document; }
        }

        public override String[] Keywords
        {
            // A new keyword array on every call, so callers can modify it freely.
            get { return new String[] { "PDF", "Portable Document Format" }; }
        }

        public override Core.Graphics.IImage LargeImage
        {
            // Loaded by resource name through Image.ImageNamed on each read.
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentPDFLarge); }
        }

        public override string Name
        {
            get { return "PDF Viewer"; }
        }

        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentPDFSmall); }
        }

        public override bool SupportEmbedded { get { return true; } }

        public override bool SupportExternal { get { return true; } }

        /// <summary>
        /// Fails at once with PlatformNotSupportedException instead of returning an editor.
        /// </summary>
        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion
    }
}
