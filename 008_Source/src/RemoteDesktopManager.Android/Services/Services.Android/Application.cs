/*
 * Holds process-wide state for the Android build: a lock-guarded stack of clients whose top is the
 * active client, a one-second timer that raises Tick, and the shutdown sequence. Initialise takes
 * ApplicationManager out of design mode. Run starts the timer, installs the HTTPS certificate
 * callback, then loads localization, options and trial state before calling ServiceMediator.Run.
 * Shutdown first asks every ShutdownRequested subscriber. Only if none refuses does it dispose the
 * timer, shut down ServiceMediator, and then shut down the clients from the top of the stack down.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;

    public static class Application
    {
        private static bool isShuttingDown;
        private static Timer timer;
        /// <summary>
        /// The last pushed client is the active one, and the stack itself is the lock object for
        /// push, pop and peek.
        /// </summary>
        private static Stack<IBaseClient> clients = new Stack<IBaseClient>();
        public delegate bool ShutdownRequestHandler();

        public static event Action<IBaseClient> ClientAdded;

        /// <summary>
        /// Any subscriber can veto shutdown by returning false.
        /// </summary>
        public static event ShutdownRequestHandler ShutdownRequested;

        public static event Action Tick;

        public static bool HasClient
        {
            get { return clients.Count > 0; }
        }

        public static IBaseClient ActiveClient
        {
            get
            {
                lock (clients)
                {
                    // Stack.Peek throws InvalidOperationException on an empty stack, so check
                    // HasClient first; the client stays on the stack.
                    return clients.Peek();
                }
            }
        }

        public static bool ShuttingDown
        {
            get { return isShuttingDown; }
        }

        public static void Initialise()
        {
            ServiceMediator.DefaultInitialise();
            ApplicationManager.InDesign = false;
        }

        public static IBaseClient PopClient()
        {
            lock (clients)
            {
                return clients.Pop();
            }
        }

        public static void PushClient(IBaseClient client)
        {
            lock (clients)
            {
                clients.Push(client);
            }

            // Copying the handler to a local avoids a null call if the last subscriber leaves
            // between the check and the call; it runs outside the lock.
            var handler = ClientAdded;

            if (handler != null)
            {
                handler(client);
            }
        }

        public static void Run()
        {
            // A due time of 0 fires the first Tick at once, then every 1000 ms on a thread-pool
            // thread.
            timer = new Timer(timer_Callback, null, 0, 1000);

            RegisterForCertificateValidation();
            Daldevel.RemoteDesktopManager.Managers.LocalizationManager.Initialize();
            Daldevel.RemoteDesktopManager.Managers.OptionManager.LoadOptions();
            Daldevel.RemoteDesktopManager.Kernel.RegistrationService.CheckTrial();
            ServiceMediator.Run();
        }

        public static void Shutdown()
        {
            ApplicationShutdown();
        }

        private static void PerformShutdown()
        {
            // The timer is only assigned in Run, so this path expects Run to have been called.
            timer.Dispose();
            ServiceMediator.Shutdown();

            lock (clients)
            {
                // Each client is shut down before it is popped, top first, so later-pushed clients
                // end before the ones beneath them.
                while (clients.Count > 0)
                {
                    clients.Peek().Shutdown();
                    IBaseClient app = clients.Pop();
                }
            }
        }

        private static void RegisterForCertificateValidation()
        {
            // Important for HTTPS requests
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        private static void timer_Callback(object state)
        {
            var handler = Tick;

            if (handler != null)
            {
                handler();
            }
        }

        private static bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when no SSL policy error is reported; a name mismatch
            // or chain error rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private static bool EvaluateShutdownHandlers()
        {
            if (ShutdownRequested != null)
            {
                // Subscribers are asked in subscription order, and asking stops at the first
                // false, so later ones are never invoked.
                foreach (var handler in ShutdownRequested.GetInvocationList())
                {
                    if (!((ShutdownRequestHandler)handler)())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static void ApplicationShutdown()
        {
            // ShuttingDown reads true only while handlers are evaluated and shutdown runs, and it
            // is reset to false even when a handler vetoed.
            isShuttingDown = true;

            if (EvaluateShutdownHandlers())
            {
                PerformShutdown();
            }

            isShuttingDown = false;
        }
    }
}
