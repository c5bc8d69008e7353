/*
 * Declares a VPN add-on for an IPsec client, overriding the base class's identity, name,
 * description and images. Its static helpers return fixed values. Every path property yields an
 * empty string, and GetConnections returns a new empty list whatever its arguments. Nothing here
 * reads the registry or the file system, and no instance state is kept.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Microsoft.Win32;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn
{
    /// <summary>
    /// Provides a TheGreenBow VPN Add-on.
    /// </summary>
    public class TheGreenBowVPNAddOn : BaseVPNAddOn3
    {
        #region Constants

        public const string ADDON_ID = "{8EF45E41-D957-43a9-9B12-07EB6C07665F}";
        private const String TGB_VPN_CLIENT_PROGID = "TheGreenBow IPSEC VPN Client";

        #endregion

        #region Properties
        /// <summary>
        /// Returns an empty string on every read; no installed client is looked up.
        /// </summary>
        public static String ApplicationPath
        {
            get
            {
                return "";
            }
        }

        public static String InstallationPath
        {
            get
            {
                return "";
            }
        }

        public static String TempConnectionPath
        {
            get
            {
                return "";
            }
        }

        public static String TempFileName
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region Constructors

        public TheGreenBowVPNAddOn()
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
            get
            {
                // The two line breaks set the trailing note apart from the first sentence with a
                // blank line.
                return "Allows TheGreenbow IPSec VPN.\n\nMore information: www.thegreenbow.com";
            }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            // A new Guid is parsed from the braced constant on each read.
            get { return new Guid(TheGreenBowVPNAddOn.ADDON_ID); }
        }
        
        /// <summary>
        /// This add-on large presentation image.
        /// </summary>
        public override Core.Graphics.IImage LargeImage
        {
            // Resolved by resource name through Image.ImageNamed on every read.
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.TheGreenBowVPNLarge); }
        }

        /// <summary>
        /// Provides this add-on name.
        /// </summary>
        public override String Name
        {
            get { return "TheGreenBow IPSEC VPN"; }
        }

        /// <summary>
        /// Provides this add-on small presentation image.
        /// </summary>
        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.TheGreenBowVPNSmall); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ignores both the encrypted password and forceRefresh. A fresh list is returned on each
        /// call, so callers can add to it without affecting other callers.
        /// </summary>
        public static List<String> GetConnections(String encryptedPassword, bool forceRefresh)
        {
            return new List<String>();
        }

        #endregion
    }
}
