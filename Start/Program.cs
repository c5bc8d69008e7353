using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// Starts the application on the console, reports what started and shuts it down at the end of the input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(Console.In, Console.Out);
        }

        public static int Run(TextReader input, TextWriter output)
        {
            var client = new ConsoleClient();
            // The host's screen, to whose UI thread the app hands work from its background threads.
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(new Android.Support.V4.App.FragmentActivity());
            Application.PushClient(client);
            RegisterServices(input, output);
            Application.Initialise();
            Application.Run();

            ApplicationDescriptor descriptor = client.ApplicationDescriptor;
            IRegistrationService registration = Kernel.RegistrationService;
            output.WriteLine("{0} {1} started", descriptor.ApplicationName, descriptor.LicenseProductVersion);
            output.WriteLine("Edition: {0}", registration.CurrentEditionLabel);
            output.WriteLine("{0} (started {1:yyyy-MM-dd HH:mm:ss})", registration.GetTrialRemainingDaysLabel(), Managers.RegistrationManager.TrialStartDate);
            output.WriteLine("Entry types: {0}", Kernel.ConnectionTypeService.Descriptors.Length);
            output.WriteLine("Options file: {0}", Path.Combine(descriptor.LocalApplicationSubDirectory, descriptor.OptionFileName));

            var ui = (ConsoleUIService)Kernel.UIService;
            while (ui.Ask("Command (end of input to quit):") != null)
            {
            }

            Application.Shutdown();
            output.WriteLine("{0} shut down", descriptor.ApplicationName);
            return 0;
        }

        // The app's services, as ServiceInitializer registers them, and the host's part: its user interface, and the
        // services that the phone's UI layer registers beside them.
        private static void RegisterServices(TextReader input, TextWriter output)
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(input, output));
            ServiceInitializer.Initialize();
            ServiceContainer.Register(typeof(IProfileService), new ProfileService());
            ServiceContainer.Register(typeof(IQuickConnectService), new QuickConnectService());
            ServiceContainer.Register(typeof(IActionService), new ConsoleActionService(output));
            ServiceContainer.Register(typeof(Core.Graphics.IBitmapWrapperFactory), new ConsoleBitmapWrapperFactory());
            Kernel.UserNotificationService.AddObserver(n => output.WriteLine(string.IsNullOrEmpty(n.Title) ? n.Message : n.Title + ": " + n.Message));
        }
    }
}
