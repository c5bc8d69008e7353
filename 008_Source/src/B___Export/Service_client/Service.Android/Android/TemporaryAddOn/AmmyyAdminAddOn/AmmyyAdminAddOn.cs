/*
 * Describes one session type to the host program: its identity, version, images and capability
 * flags, plus host lookup and update over the session's XML parameters. GetHost and SetHost both
 * parse the parameters with AmmyyAdminConfiguration.FromXml. Null or empty parameters therefore
 * yield an empty host, and SetHost then writes a complete XML document holding the defaults plus
 * the new host.
 */
namespace RemoteDesktopManager.AddOn.AmmyyAdminAddOn
{
    using System;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Properties;

    public class AmmyyAdminAddOn : BaseSessionAddOn3
    {
        /// <summary>
        /// AddOnID parses this on every read, so it must stay a valid GUID string; the Guid
        /// constructor accepts the braced form.
        /// </summary>
        public const string ADDON_ID = "{66F685DA-9EAB-47EA-9584-AB98BAA703B1}";

        public AmmyyAdminAddOn()
        {
        }

        public override string AddOnDescription
        {
            get
            {
                return "Ammyy Admin Add-on";
            }
        }

        public override Guid AddOnID
        {
            get
            {
                return new Guid(ADDON_ID);
            }
        }

        public override string AddOnVersion
        {
            get
            {
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get
            {
                return SessionAddOnConnectionCategory.General;
            }
        }

        public override Core.Graphics.IImage LargeImage
        {
            get
            {
                return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AmmyyAdminLarge);
            }
        }

        public override string Name
        {
            get
            {
                return "Ammyy Admin Add-On";
            }
        }

        public override Core.Graphics.IImage SmallImage
        {
            get
            {
                return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AmmyyAdminSmall);
            }
        }

        public override bool SupportCredentialRepository
        {
            get
            {
                return true;
            }
        }

        public override bool SupportCredentials
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// No editor exists on this platform; callers get PlatformNotSupportedException.
        /// </summary>
        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }

        public override string GetHost(string parameters)
        {
            AmmyyAdminConfiguration conf = AmmyyAdminConfiguration.FromXml(parameters);
            return conf.Host;
        }

        /// <summary>
        /// Returns new XML and leaves the input string unchanged; ClientMode and StartMinimized
        /// carry over from the parsed parameters.
        /// </summary>
        public override string SetHost(string parameters, string host)
        {
            AmmyyAdminConfiguration conf = AmmyyAdminConfiguration.FromXml(parameters);
            conf.Host = host;
            return conf.ToXml();
        }
    }
}
