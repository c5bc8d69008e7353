/*
 * Exposes static facts about the running application. Most of them are read from the
 * ApplicationDescriptor of the client on top of Application's stack, so those members throw while
 * no client has been pushed. The static constructor records the start time that RunningSinceText
 * measures from, and it begins in design mode until Application.Initialise clears InDesign.
 * Platform checks use SystemUtils and Environment instead of the descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;
    using Business;
    using Daldevel.Utils;

    public static class ApplicationManager
    {
        private static bool inDesign;
        private static bool isClosing;
        private static bool isProfile;
        private static DateTime startDateTime;

        static ApplicationManager()
        {
            // This is captured once, on first use of the type, so the elapsed time counts from
            // then.
            StartDateTime = DateTime.Now;
            InDesign = true;
        }

        public static string ApplicationName
        {
            get { return Descriptor.ApplicationName; }
        }

        public static IConnectionTypeDescriptor[] ConnectionTypeDescriptors
        {
            get
            {
                // A new array is built on each read: service descriptors first, then session tool
                // types, then core descriptors, with no de-duplication.
                System.Collections.Generic.List<IConnectionTypeDescriptor> connectionTypeDescriptors = new System.Collections.Generic.List<IConnectionTypeDescriptor>();
                connectionTypeDescriptors.AddRange(ServiceMediator.ConnectionTypeDescriptors);
                connectionTypeDescriptors.AddRange(Daldevel.RemoteDesktopManager.Managers.SessionToolTypeManager.Descriptors);
                connectionTypeDescriptors.AddRange(ServiceMediator.CoreDescriptors);

                return connectionTypeDescriptors.ToArray();
            }
        }

        public static ApplicationDescriptor Descriptor
        {
            get
            {
                // This peeks Application's client stack, so reading it with no client pushed
                // throws.
                return Application.ActiveClient.ApplicationDescriptor;
            }
        }

        public static bool InDesign
        {
            get { return inDesign; }
            internal set { inDesign = value; }
        }

        public static bool Is32Bit
        {
            get { return SystemUtils.RunningInX86; }
        }

        public static bool Is64Bit
        {
            // This is simply the inverse of RunningInX86, so any non-x86 process counts as 64-bit.
            get { return !SystemUtils.RunningInX86; }
        }

        public static bool IsAgent
        {
            get { return Descriptor.ApplicationType == ApplicationType.Agent; }
        }

        public static bool IsClosing
        {
            get { return isClosing; }
            set { isClosing = value; }
        }

        public static bool IsExtension
        {
            // The value is stored in isProfile and only changes through this setter.
            get { return isProfile; }
            set { isProfile = value; }
        }

        public static bool IsMac
        {
            get
            {
                System.PlatformID os = System.Environment.OSVersion.Platform;
                // PlatformID.Unix also counts, so a Unix host is reported here too, and the cast
                // compares one further raw platform value.
                return (os == System.PlatformID.MacOSX || os == System.PlatformID.Unix || (int)os == 128);
            }
        }

        public static bool IsRemoteDesktopManager
        {
            get { return Descriptor.ApplicationType == ApplicationType.RemoteDesktopManager; }
        }

        public static bool IsVault
        {
            get { return Descriptor.ApplicationType == ApplicationType.Vault; }
        }

        public static string MemoryUsageText
        {
            get { return string.Empty; }
        }

        public static string RunningSinceText
        {
            // The time since StartDateTime is formatted and inserted into the localized label; for
            // example, a start 90 minutes ago passes a 1:30:00 span to FormatTimeSpan.
            get { return string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.lblRunningSinceValue, Daldevel.RemoteDesktopManager.Managers.FormatManager.FormatTimeSpan(DateTime.Now - StartDateTime)); }
        }

        public static DateTime StartDateTime
        {
            get { return startDateTime; }
            private set { startDateTime = value; }
        }

        public static string Version
        {
            get { return Services.Managers.SystemManager.SystemManager.AssemblyVersion; }
        }

        /// <summary>
        /// This is created once with the type and shared by every caller.
        /// </summary>
        public static ApplicationAgent Agent { get; } = new ApplicationAgent();
    }
}
