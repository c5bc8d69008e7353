/*
 * Supplies the installation path settings for the RDP client, built from fixed relative paths,
 * environment-variable placeholders, a localized label and session images.
 */
using System;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    public class ClientInstallationPaths
    {
        #region Variables

        private static readonly string MsRdpFileNameSystemDrive64Bits = "client\\64BitsApps\\mstSC.exe";
        private static readonly string ProgramFilesPathDropDown = "%ProgramFiles(x86)%";
        /// <summary>
        /// Resolved once, when the type is initialized, to the system folder rather than a Program
        /// Files folder.
        /// </summary>
        private static readonly string ProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
        private static readonly string SystemDrive = "%SYSTEMDRIVE%";
        #endregion

        #region MsRdp

        /// <summary>
        /// Links this property to the RDP connection type descriptor.
        /// </summary>
        [ClientForConnectionType(typeof(RDPConnectionTypeDescriptor))]
        public static InstallationPathInfo MSRDP
        {
            // Builds a new InstallationPathInfo on every access, so callers never share one
            // instance.
            get
            {
                return new InstallationPathInfo(string.Empty, MsRdpFileNameSystemDrive64Bits,
                    ConnectionType.RDP, @"AppPaths\mstsc.exe", ProgramFilesPath, ProgramFilesPathDropDown,
                    LocalizationManager.Resources.MstscInstallationPathLabel, string.Empty, SystemDrive,
                    Image.ImageNamed(Resources.SessionRDPSmall), Image.ImageNamed(Resources.SessionRDPLarge), false, false, false);
            }
        }
        #endregion
    }
}
