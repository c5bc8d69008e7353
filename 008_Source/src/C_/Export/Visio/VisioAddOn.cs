/*
 * Declares a Visio viewer session add-on in the document category, giving its identity, name,
 * description, keywords and images through base-class overrides that keep no state. Embedded and
 * external display are both declared supported. Unlike the Office and PDF viewers, it does not
 * override CreateEditor.
 */
using System;
using RemoteDesktopManager.AddOn;
using System.Web;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.VisioAddOn
{
    public class VisioAddOn : BaseSessionAddOn3
    {
        #region Constants

        public const string ADDON_ID = "{AE5119B6-5752-44C0-8AB5-B1C13D3C9645}";

        #endregion

        #region Constructors

        public VisioAddOn()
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
            get { return "Microsoft Visio viewer."; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            // Each read parses ADDON_ID into a new, equal Guid.
            get { return new Guid(VisioAddOn.ADDON_ID); }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.Document; }
        }

        public override String[] Keywords
        {
            // A new array on each call, so changes made by one caller do not reach another.
            get { return new String[] { "Visio", "Microsoft Visio" }; }
        }

        public override Core.Graphics.IImage LargeImage
        {
            // Looked up by resource name each time; nothing is cached.
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentVisioLarge); }
        }

        public override string Name
        {
            get { return "Visio Viewer"; }
        }

        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DocumentVisioSmall); }
        }

        public override bool SupportEmbedded { get { return true; } }

        public override bool SupportExternal { get { return true; } }

        #endregion
    }
}
