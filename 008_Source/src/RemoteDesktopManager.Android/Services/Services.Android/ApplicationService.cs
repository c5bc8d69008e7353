/*
 * Implements IApplicationService for Android by forwarding nearly every member to
 * ApplicationManager, to the active client's ApplicationDescriptor, or to PingManager and
 * ProfileService. Members that read the descriptor, directly or through
 * ApplicationManager.ApplicationName and the Is* checks, need a client pushed onto Application
 * first. The rest work without a client. The start-up and instance hooks ignore their arguments
 * and return fixed values.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using Core.Graphics;
    using Daldevel.RemoteDesktopManager.Managers;

    public class ApplicationService : IApplicationService
    {
        public IImage ApplicationLarge
        {
            get { return ApplicationManager.Descriptor.ApplicationLarge; }
        }

        public string ApplicationName
        {
            // ApplicationManager.ApplicationName reads the descriptor itself, so this also needs
            // an active client.
            get { return ApplicationManager.ApplicationName; }
        }

        public string ApplicationNameNoSpace
        {
            get { return ApplicationManager.Descriptor.ApplicationNameNoSpace; }
        }

        public IImage ApplicationSmall
        {
            get { return ApplicationManager.Descriptor.ApplicationSmall; }
        }

        public string ApplicationTag
        {
            get { return ApplicationManager.Descriptor.ApplicationTag; }
        }

        public IImage ApplicationTrayIcon
        {
            get { return ApplicationManager.Descriptor.ApplicationTrayIcon; }
        }

        public ApplicationSource ClientApplication
        {
            get { return ApplicationManager.Descriptor.ClientApplication; }
        }

        public ApplicationPlatform ClientPlatform
        {
            get { return ApplicationManager.Descriptor.ClientPlatform; }
        }

        public int HttpBrowserLinkerPort
        {
            get { return ApplicationManager.Descriptor.HttpBrowserLinkerPort; }
        }

        public bool Is64Bit
        {
            get { return ApplicationManager.Is64Bit; }
        }

        public bool IsInternetConnected
        {
            // PingManager is read on each access, because this class keeps no state of its own.
            get { return PingManager.HasActiveInternetConnection; }
        }

        public bool IsProfileEnabled
        {
            get { return Kernel.ProfileService.IsEnabled; }
        }

        public bool IsRemoteDesktopManager
        {
            get { return ApplicationManager.IsRemoteDesktopManager; }
        }

        public bool IsVault
        {
            get { return ApplicationManager.IsVault; }
        }

        public bool JumpSupported
        {
            get { return ApplicationManager.Descriptor.JumpSupported; }
        }

        public string LocalApplicationSubDirectory
        {
            get { return ApplicationManager.Descriptor.LocalApplicationSubDirectory; }
        }

        public string MemoryUsageText
        {
            get { return string.Empty; }
        }

        public string RunningSinceText
        {
            get { return ApplicationManager.RunningSinceText; }
        }

        public string ServiceName
        {
            // This comes from resources and not from the descriptor, so it works before any client
            // exists.
            get { return Properties.Resources.Strings.CurrentApplication_Application; }
        }

        public bool SupportAppleScript
        {
            // The value is fixed at false on this platform.
            get { return false; }
        }

        public string Version
        {
            get { return ApplicationManager.Version; }
        }

        public string WebSiteBuy
        {
            get { return ApplicationManager.Descriptor.WebSiteBuy; }
        }

        public int? InitializePhaseOne(string[] args)
        {
            // The result is null for every input, and the argument array is not read.
            return null;
        }

        public void InitializePhaseTwo(string[] args)
        {
            // Nothing to do.
        }

        public bool IsProfileLevel(ProfilerLevel level)
        {
            // This passes the level to ProfileService, while IsProfileEnabled only reports
            // ProfileService.IsEnabled.
            return Kernel.ProfileService.IsProfilerLevel(level);
        }

        public int OpenOtherInstance(string[] args)
        {
            // The result is always -1, and args is ignored.
            return -1;
        }
    }
}
