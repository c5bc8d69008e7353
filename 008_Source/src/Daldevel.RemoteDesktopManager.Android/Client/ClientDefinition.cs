/*
 * Converts connection settings between the application's enums and the numeric or text values used
 * for RDP settings, and supplies client defaults such as the default client path and version.
 * Nearly every member is a stateless static helper. The one piece of shared state is
 * ClearCredentialsDelay, which starts at -1 and becomes InternalOpenTimeout once
 * ResetClearCredentialDelay is called. FormatSealedWinPosition works differently from the
 * converters: it looks up another RDP connection by id, prepares it, and copies its gateway and
 * related settings onto the given connection.
 */
#region

using System.Globalization;
using System.IO;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Microsoft.Win32;
using AuthentificationLevel = Daldevel.RemoteDesktopManager.AuthentificationLevel;
using ClientSpec = Core.ClientSpec;
using CredentialResolveMode = Daldevel.RemoteDesktopManager.CredentialResolveMode;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;
using KeyboardHook = Daldevel.RemoteDesktopManager.KeyboardHook;
using RDPNetworkConnectionType = Daldevel.RemoteDesktopManager.RDPNetworkConnectionType;
using RDPGatewayCredentialsSource = Daldevel.RemoteDesktopManager.RDPGatewayCredentialsSource;
using RDPGatewayUsageMethod = Daldevel.RemoteDesktopManager.Business.RDPGatewayUsageMethod;
using RDPVideoPlaybackMode = Daldevel.RemoteDesktopManager.Business.RDPVideoPlaybackMode;
using RDPGatewayProfileUsageMethod = Daldevel.RemoteDesktopManager.Business.RDPGatewayProfileUsageMethod;
using ScreenColor = Daldevel.RemoteDesktopManager.ScreenColor;
using SoundHook = Daldevel.RemoteDesktopManager.SoundHook;

#endregion

namespace Client
{
    internal static class ClientDefinition
    {
        /// <summary>
        /// Holds a server name and a user name as plain settable properties, with no behaviour of
        /// its own.
        /// </summary>
        public class WINSTATIONINFORMATION
        {
            public string ServerName { get; set; }
            public string UserName { get; set; }
        }

        #region Plugin

        /// <summary>
        /// The value that ResetClearCredentialDelay assigns to ClearCredentialsDelay.
        /// </summary>
        public static readonly int InternalOpenTimeout = 120;
        /// <summary>
        /// Starts at -1. The setter is private, and within this class only
        /// ResetClearCredentialDelay changes the value.
        /// </summary>
        public static int ClearCredentialsDelay { get; private set; } = -1;

        /// <summary>
        /// Always reports false.
        /// </summary>
        public static bool HasResponseIdleTimeoutFixed
        {
            get { return false; }
        }

        /// <summary>
        /// Built from the MSRDP installation path returned by InstallationPathManager and the first
        /// entry of MSRDP's CheckFileNames. It is recomputed on every read.
        /// </summary>
        public static string DefaultClientLocation
        {
            get { return Path.Combine(InstallationPathManager.GetPath(ClientInstallationPaths.MSRDP.Name, true, true, false), ClientInstallationPaths.MSRDP.CheckFileNames[0]); }
        }

        /// <summary>
        /// Returns an empty string when no file exists at DefaultClientLocation. Otherwise it
        /// returns the file's ProductVersion. The location is computed twice on this path.
        /// </summary>
        public static string DefaultClientVersion
        {
            get
            {
                if (!File.Exists(DefaultClientLocation))
                    return string.Empty;

                return System.Diagnostics.FileVersionInfo.GetVersionInfo(DefaultClientLocation).ProductVersion;
            }
        }

        /// <summary>
        /// A null or empty entry is returned unchanged. Any other entry becomes the MstscSoft label
        /// followed by the result of BusinessHelper.TrimPort on that entry.
        /// </summary>
        public static string FormatEntryForValueMstscSoft(string entry)
        {
            return string.IsNullOrEmpty(entry) ? entry : ClientStringConst.MstscSoftLabel + BusinessHelper.TrimPort(entry);
        }

        public static void ResetClearCredentialDelay()
        {
            ClearCredentialsDelay = InternalOpenTimeout;
        }

        /// <summary>
        /// 1 maps to WarnOnFailure and 2 maps to Enforced. Every other value, including 0 and an
        /// out-of-range number such as 7, maps to DoNotEnforce.
        /// </summary>
        public static AuthentificationLevel ConvertAuthenticationLevel(uint value)
        {
            switch (value)
            {
                case 1:
                    return AuthentificationLevel.WarnOnFailure;
                case 2:
                    return AuthentificationLevel.Enforced;
                default:
                    return AuthentificationLevel.DoNotEnforce;
            }
        }

        /// <summary>
        /// Gives the numeric level as text, so Enforced becomes "2".
        /// </summary>
        public static string ConvertAuthenticationLevel(AuthentificationLevel value)
        {
            return ConvertAuthenticationLevelToValue(value).ToString();
        }

        /// <summary>
        /// An undefined enum value falls to 0, the same as DoNotEnforce. Passing that result back
        /// through the uint overload therefore gives DoNotEnforce.
        /// </summary>
        public static uint ConvertAuthenticationLevelToValue(AuthentificationLevel value)
        {
            switch (value)
            {
                case AuthentificationLevel.DoNotEnforce:
                    return 0;
                case AuthentificationLevel.WarnOnFailure:
                    return 1;
                case AuthentificationLevel.Enforced:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only DefaultBoolean.True gives STRTRUE. Every other member gives STRFALSE.
        /// </summary>
        public static string GetDefaultBooleanString(DefaultBoolean value)
        {
            return value == DefaultBoolean.True ? Core.ClientStringConst.STRTRUE : Core.ClientStringConst.STRFALSE;
        }

        public static string GetDefaultBooleanString(bool value)
        {
            return value ? Core.ClientStringConst.STRTRUE : Core.ClientStringConst.STRFALSE;
        }

        /// <summary>
        /// Gives the colour depth in bits, so Bit_16 gives 16. Any unlisted value gives 24.
        /// </summary>
        public static int ConvertScreenColor(ScreenColor color)
        {
            switch (color)
            {
                case ScreenColor.Bit_8:
                    return 8;
                case ScreenColor.Bit_15:
                    return 15;
                case ScreenColor.Bit_16:
                    return 16;
                case ScreenColor.Bit_24:
                    return 24;
                case ScreenColor.Bit_32:
                    return 32;
                default:
                    return 24;
            }
        }

        /// <summary>
        /// Gives the bit depth as text, so Bit_32 becomes "32".
        /// </summary>
        public static string ConvertScreenColorToString(ScreenColor value)
        {
            return ConvertScreenColor(value).ToString();
        }

        /// <summary>
        /// These are direct casts, so the output is the member's underlying number. Renumbering or
        /// reordering these enums changes the values produced.
        /// </summary>
        public static int ConvertEnum(RDPNetworkConnectionType value) { return (int)value; }
        public static int ConvertEnum(RDPGatewayCredentialsSource value) { return (int)value; }
        public static int ConvertEnum(RDPGatewayUsageMethod value) { return (int)value; }
        public static int ConvertEnum(RDPVideoPlaybackMode value) { return (int)value; }

        public static int ConvertEnum(RDPGatewayProfileUsageMethod value) { return (int)value; }


        /// <summary>
        /// LocalComputer maps to 0, RemoteSession to 1 and FullScreenClient to 2. Any other value
        /// also gives 2, the same as FullScreenClient.
        /// </summary>
        public static int ConvertEnum(KeyboardHook value)
        {
            switch (value)
            {
                case KeyboardHook.FullScreenClient:
                    return 2;
                case KeyboardHook.LocalComputer:
                    return 0;
                case KeyboardHook.RemoteSession:
                    return 1;
                default:
                    return 2;
            }
        }

        public static string ConvertEnumToString(KeyboardHook value)
        {
            return ConvertEnum(value).ToString();
        }

        #endregion

        #region Client Specific


        /// <summary>
        /// Returns null, so callers never receive a table from this method.
        /// </summary>
        public static DataTable RetrieveMstscSoftConfigFromRegistry()
        {
            return null;
        }

        /// <summary>
        /// Returns an empty string whatever key and path are passed.
        /// </summary>
        private static string GetMstscSoftIniPath(RegistryKey registry, string registryPath)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 for any culture name.
        /// </summary>
        public static int ConvertClientSpecToProtocolRemoteApp(string cultureName)
        {
            return 0;
        }

        /// <summary>
        /// GetCultureInfo returns null, so the null-conditional access gives null here instead of
        /// throwing.
        /// </summary>
        public static string ConvertRemoteAppClientToRemoteAppCultureName(string cultureName)
        {
            return GetCultureInfo(cultureName)?.DisplayName;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public static string RetrieveClientCultureName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null for every name. ConvertRemoteAppClientToRemoteAppCultureName relies on its
        /// null check to handle this.
        /// </summary>
        private static CultureInfo GetCultureInfo(string cultureName)
        {
            return null;
        }

        /// <summary>
        /// This is the inverse of ConvertEnum(SoundHook): 1 maps to SoundRoutedOnServer and 2 maps
        /// to SoundRoutedOnClient. Any other number, including 0 and negative numbers, maps to
        /// Alter.
        /// </summary>
        public static SoundHook ConvertToSoundHook(int value)
        {
            switch (value)
            {
                case 1: return SoundHook.SoundRoutedOnServer;
                case 2: return SoundHook.SoundRoutedOnClient;
                default: return SoundHook.Alter;
            }
        }

        /// <summary>
        /// An undefined member gives 0, as Alter does. Converting that back with ConvertToSoundHook
        /// therefore gives Alter.
        /// </summary>
        public static int ConvertEnum(SoundHook value)
        {
            switch (value)
            {
                case SoundHook.Alter: return 0;
                case SoundHook.SoundRoutedOnServer: return 1;
                case SoundHook.SoundRoutedOnClient: return 2;
                default: return 0;
            }
        }

        public static string ConvertEnumToString(SoundHook value)
        {
            return ConvertEnum(value).ToString();
        }

        /// <summary>
        /// Returns the stored RDP Winposstr without using openMode. The method dereferences
        /// connection.RDP unchecked, so connection and its RDP settings must not be null.
        /// </summary>
        public static string FormatPlainAsSealed(Connection connection, OpenConnectionMode openMode)
        {
            return connection.RDP.Winposstr;
        }

        /// <summary>
        /// Returns without changes when the id is null or empty, when the target has no RDP
        /// settings, or when the referenced connection is missing or is not a RemoteDesktop
        /// connection.
        /// </summary>
        public static void FormatSealedWinPosition(Connection connection, string dependentConnectionId)
        {
            if (string.IsNullOrEmpty(dependentConnectionId)) return;
            if (connection.RDP == null) return;

            var baseConnection = ConnectionManager.FindConnection(dependentConnectionId);
            if (baseConnection == null) return;
            if (baseConnection.ConnectionType != ConnectionType.RemoteDesktop) return;

            // The base connection is replaced by the prepared result with credentials resolved,
            // and the copy below reads from that result. Its RDP property is dereferenced without
            // a null check.
            baseConnection = ConnectionService.Prepare(baseConnection, true, false, false, true, true, CredentialResolveMode.Resolve);

            // These gateway fields are overwritten unconditionally, including with empty values,
            // so the target's own gateway settings do not survive.
            connection.RDP.GatewayCredentialConnectionID = baseConnection.RDP.GatewayCredentialConnectionID;
            connection.RDP.GatewayCredentialsSource = baseConnection.RDP.GatewayCredentialsSource;
            connection.RDP.GatewayDomain = baseConnection.RDP.GatewayDomain;
            connection.RDP.GatewayHostname = baseConnection.RDP.GatewayHostname;
            connection.RDP.GatewayPassword = baseConnection.RDP.GatewayPassword;
            connection.RDP.GatewayPersonalConnectionID = baseConnection.RDP.GatewayPersonalConnectionID;
            connection.RDP.GatewayProfileUsageMethod = baseConnection.RDP.GatewayProfileUsageMethod;
            connection.RDP.GatewayUsageMethod = baseConnection.RDP.GatewayUsageMethod;
            connection.RDP.GatewayUserName = baseConnection.RDP.GatewayUserName;
            connection.RDP.PingForGateway = baseConnection.RDP.PingForGateway;
            
            // This acts as a logical OR: a target set to true stays true, and a target set to
            // false takes the base connection's value.
            if (!connection.RDP.UseRedirectionServerName)
                connection.RDP.UseRedirectionServerName = baseConnection.RDP.UseRedirectionServerName;

            // LoadBalanceInfo, and WorkspaceId below, are taken from the base connection only when
            // the target's own value is null or empty.
            if (string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
                connection.RDP.LoadBalanceInfo = baseConnection.RDP.LoadBalanceInfo;

            if (string.IsNullOrEmpty(connection.RDP.WorkspaceId))
                connection.RDP.WorkspaceId = baseConnection.RDP.WorkspaceId;
        }

        /// <summary>
        /// UseMstsc maps to Mstsc and UseMstscSpan maps to MstscSpan. Every other value maps to
        /// RDM.
        /// </summary>
        public static ClientSpec ConvertClientSpecRDPToInternal(RDPClientSpec rdpClientSpec)
        {
            switch (rdpClientSpec)
            {
                case RDPClientSpec.UseMstsc:
                    return ClientSpec.Mstsc;
                case RDPClientSpec.UseMstscSpan:
                    return ClientSpec.MstscSpan;
                default:
                    return ClientSpec.RDM;
            }
        }

        #endregion
    }
}
