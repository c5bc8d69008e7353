using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using WaykSharee;
using WaykView;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class WaykTests
    {
        sealed class Viewer : WaykSharee.WaykSharee
        {
            public Viewer(WaykShareeSettings settings) : base(settings)
            {
                Renderer = new NullRenderer();
            }

            public Result RunInitialize() => Initialize();

            public Result RunConnect() => Connect();

            public Result RunStart() => Start();

            public void Release()
            {
                Uninitialize();
                FreeSharee();
            }

            // button: a System.Windows.Forms.MouseButtons value
            public int MouseFlags(int button, bool down)
            {
                var method = typeof(WaykSharee.WaykSharee).GetMethod("GetMouseFlags", BindingFlags.NonPublic | BindingFlags.Instance);
                var buttons = Enum.ToObject(method.GetParameters()[0].ParameterType, button);
                return (int)method.Invoke(this, new object[] { buttons, down });
            }

            // the native session the viewer drives (held in a private static field)
            public static object Session => typeof(WaykSharee.WaykSharee)
                .GetField("nowSharee", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        sealed class NullRenderer : IRenderer
        {
            public int Width { get; set; }

            public int Height { get; set; }

            public IntPtr Buffer => IntPtr.Zero;

            public int Stride => Width * 4;

            public void InitializeRender()
            {
            }

            public void Update(Rectangle rectangle)
            {
            }
        }

        static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);

        static object Call(object target, string method) => target.GetType().GetMethod(method).Invoke(target, null);

        static Viewer Open(string host = "127.0.0.1", string language = "en")
        {
            var viewer = new Viewer(new WaykShareeSettings { Hostname = host, QualityMode = 2, Language = language });
            Assert.True(viewer.RunInitialize().Succeeded);
            return viewer;
        }

        [Fact]
        public void SettingsReachTheNativeSession()
        {
            var viewer = Open("127.0.0.1:4490");
            var settings = Get(Viewer.Session, "NowShareeSettings");
            Assert.Equal("127.0.0.1", Call(settings, "GetTargetHostName"));
            Assert.Equal(4490, Call(settings, "GetTargetPort"));
            viewer.Release();
        }

        [Theory]
        [InlineData("fr", "Se connecter")]
        [InlineData("xx", "Connect")]
        public void StringsComeInTheSettingsLanguage(string language, string expected)
        {
            var viewer = Open(language: language);
            Assert.Equal(expected, viewer.T("Connect"));
            Assert.Equal("No such string", viewer.T("No such string"));
            viewer.Release();
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("bad host")]
        public void ConnectReturnsTheFailedResult(string host)
        {
            var viewer = Open(host);
            var result = viewer.RunConnect();
            Assert.False(result.Succeeded);
            Assert.NotNull(result.Error);
            var session = (IntPtr)Get(Viewer.Session, "NowPointer");
            Assert.Equal(host == "bad host" ? 0 : 2, viewer.GetStatus(session));
            viewer.Release();
        }

        // Opening a Wayk entry from the console start: the host's Wayk screen connects the viewer and writes the
        // status the failed attempt ends with.
        [Fact]
        public void OpeningAnEntryReportsTheConnectionStatus()
        {
            string output = StartTests.Open(new Connection { Name = "Remote", ConnectionType = ConnectionType.Wayk, Host = "127.0.0.1" }, "");

            Assert.Contains("Wayk 127.0.0.1: Connection failed", output);
        }

        [Theory]
        [InlineData(21, true, 0x10125)] // arrow left: extended
        [InlineData(29, false, 0x41)]   // A, key up
        public void KeysReachTheKeyboardOutput(int androidKeyCode, bool down, int expected)
        {
            var viewer = Open();
            var outputs = new List<int>();
            viewer.OnKeyboardOuput += (ctx, keyboard, output) => { outputs.Add(output); return 1; };
            var vk = viewer.GetVirtualKeyCodeFromKeyCode((uint)androidKeyCode, 0);
            if (down)
                viewer.HandleVirtualKeyCodeDown(vk);
            else
                viewer.HandleVirtualKeyCodeUp(vk);
            Assert.Equal(new[] { expected }, outputs);
            viewer.Release();
        }

        [Theory]
        [InlineData(0x100000, true, 0x8001)]  // Left
        [InlineData(0x200000, true, 0x8002)]  // Right
        [InlineData(0x400000, false, 0x4)]    // Middle, button up
        public void MouseButtonsMapToFlags(int button, bool down, int expected)
        {
            Assert.Equal(expected, new Viewer(new WaykShareeSettings()).MouseFlags(button, down));
        }

        [Fact]
        public void ChannelsOpenWorkAndReleaseSurvivingCollection()
        {
            var viewer = Open();
            Assert.False(viewer.RunConnect().Succeeded);
            var opened = new List<string>();
            var closed = new List<string>();
            IntPtr sharee = IntPtr.Zero, aborted = IntPtr.Zero;
            int reason = -1;
            viewer.OnChannelOpen += (channel, name, id, iface) => { sharee = channel; opened.Add(name); return 1; };
            viewer.OnChannelClose += (channel, name, id, iface) => { closed.Add(name); return 1; };
            viewer.OnExecAbort += (channel, session, status, param) => { aborted = session; return 1; };
            viewer.AccessControlFailure += (ctx, access, id, why) => { reason = why; return 1; };
            Assert.True(viewer.RunStart().Succeeded);
            Assert.Equal(new[] { "cliprdr", "filetransfer", "exec" }, opened);

            var command = viewer.SendCommand("uname");
            Assert.NotEqual(0L, (long)command);
            Assert.Equal((long)command, (long)aborted);

            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[5]);
            IntPtr transfer = IntPtr.Zero;
            viewer.SendFile(ref transfer, path);
            File.Delete(path);
            Assert.Equal(5, viewer.GetTransferSize(transfer));
            Assert.Equal((long)transfer, (long)viewer.GetSessionById(viewer.GetSessionId(transfer)));
            viewer.CancelFileTransfer(transfer);
            Assert.Equal(-1, viewer.GetTransferSize(transfer));

            viewer.SendRequest(3);
            Assert.Equal(1, reason);
            Assert.Equal("Not connected to a remote host", viewer.GetReasonText(3, reason));

            viewer.Close(sharee, 0);
            Assert.Equal(opened, closed);
            viewer.Release();
            viewer = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.Equal("Connect", Marshal.PtrToStringAnsi(Tie.Wayk.NativeNowI18n.NowT("Connect")));
        }
    }
}
