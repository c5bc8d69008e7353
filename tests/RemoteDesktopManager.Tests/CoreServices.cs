using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests
{
    // Registers the app's services through ServiceInitializer, as the start does, with the app's folders under a
    // temporary home, and keeps a client pushed (as the phone does while its app runs) for the tests that go on after
    // Start shut down.
    public static class CoreServices
    {
        private static readonly object locker = new object();
        private static bool initialized;

        public static void Initialize()
        {
            lock (locker)
            {
                if (!Application.HasClient)
                {
                    Application.PushClient(new Daldevel.RemoteDesktopManager.Start.ConsoleClient());
                }

                if (initialized)
                {
                    return;
                }
                var home = Path.Combine(Path.GetTempPath(), "rdm-core-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("RDM_ANDROID_HOME", home);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(home, ".config")).FullName);
                Environment.SetEnvironmentVariable("RDM_WAKEONLAN_BROADCAST", "127.0.0.1");
                ServiceInitializer.Initialize();
                ServiceContainer.Register(typeof(IProfileService), new ProfileService());
                ServiceContainer.Register(typeof(IActionService), new Daldevel.RemoteDesktopManager.Start.ConsoleActionService());
                // the entry-type catalogues, as the start registers them (the icon cache reads them once)
                Application.Initialise();
                initialized = true;
            }

        }
    }
}
