using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using WaykSharee;
using WaykView;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The Wayk screen of the console: the viewer of the entry's host, which renders into memory and writes its
    /// connection status and the regions it updates to the output.
    /// </summary>
    public sealed class ConsoleWaykScreen : global::WaykSharee.WaykSharee, IRenderer
    {
        private readonly TextWriter output;
        private string status;

        public ConsoleWaykScreen(WaykShareeSettings settings, TextWriter output)
            : base(settings)
        {
            this.output = output;
            Renderer = this;
            OnTerminated += (context, sharee) =>
            {
                status = Marshal.PtrToStringAnsi(GetText(GetStatus(sharee)));
                return 1;
            };
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public IntPtr Buffer { get; private set; }

        public int Stride => Width * 4;

        /// <summary>
        /// Initializes the viewer and connects it; once connected, starts the session. Writes the status, then closes it.
        /// </summary>
        public void Open()
        {
            bool connected = Initialize().Succeeded && Connect().Succeeded && Start().Succeeded;
            output.WriteLine("Wayk {0}: {1}", Settings.Hostname, status ?? (connected ? "connected" : "not connected"));
            if (connected)
            {
                Stop();
                Disconnect();
            }

            Uninitialize();
            FreeSharee();
            Marshal.FreeHGlobal(Buffer);
        }

        public void InitializeRender()
        {
            Buffer = Marshal.AllocHGlobal(Stride * Height);
        }

        public void Update(Rectangle rectangle)
        {
            output.WriteLine("Wayk update: {0}", rectangle);
        }
    }
}
