/*
 * Declares a virtual machine remote console session add-on on the BaseSessionAddOn4 base,
 * supplying identity, version, category, images and capability flags. The flags turn on
 * credentials, the credential repository and external launch, and turn off embedded display and
 * pre-connect. Every getter computes its value on each read and no state is held.
 */
using System;
using RemoteDesktopManager.AddOn;
using System.Reflection;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.VmrcAddon
{
    /// <summary>
    /// Provides a basic VMWare VMRC addon sample.
    /// </summary>
    public class VMwareVmrcAddOn : BaseSessionAddOn4
    {
        #region Constants

        /// <summary>
        /// Written in hyphenated form without braces; Guid's constructor accepts it as readily as
        /// the braced form used by the other add-ons.
        /// </summary>
        public const string ADDON_ID = "0a58565b-e319-44ad-96ae-eeaf851ded46";
        /// <summary>
        /// Kept as a shared constant so that Name and any outside reference return the same text.
        /// </summary>
        public const string ADDON_NAME = "VMWare Remote Console";

        #endregion

        #region Constructors

        public VMwareVmrcAddOn()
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
            get { return "VMware remote console connector is used to administrate a virtualized operating system (VMWare only)."; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            get { return new Guid(VMwareVmrcAddOn.ADDON_ID); }
        }

        public override string AddOnVersion
        {
            // Reports the version of the assembly that holds this class, in
            // major.minor.build.revision form, so it follows the build rather than a fixed string.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.VNC; }
        }

        public override Core.Graphics.IImage LargeImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionVMRCLarge); }
        }

        public override string Name
        {
            get { return VMwareVmrcAddOn.ADDON_NAME; }
        }

        public override Core.Graphics.IImage SmallImage
        {
            get { return Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionVMRCSmall); }
        }

        public override bool SupportCredentialRepository { get { return true; } }

        public override bool SupportCredentials { get { return true; } }

        /// <summary>
        /// Embedded display is declared unsupported while external launch is supported.
        /// </summary>
        public override bool SupportEmbedded { get { return false; } }

        public override bool SupportExternal { get { return true; } }

        public override bool SupportPreConnect { get { return false; } }

        #endregion
    }
}
