using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Content;
using Android.OS;
using Android.Views;
using Com.Valsalin.Valsalincore.Application;
using Com.Valsalin.Valsalincore.Domain;
using Com.Valsalin.Valsalincore.Presentation;
using Com.Valsalin.Valsalincore.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Net.Daldevel.Ard.Presentation;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class RdpTests
    {
        sealed class TempContext : Context
        {
            readonly string dir = Path.Combine(Path.GetTempPath(), "rdm-rdp-" + Guid.NewGuid().ToString("N"));

            public override Java.IO.File FilesDir => new Java.IO.File(dir);
        }

        static BookmarkBase NewBookmark()
        {
            var b = new BookmarkBase { Hostname = "127.0.0.1", Port = 3390, Username = "alice", Password = "pw" };
            b.GetScreenSettings().Width = 1280;
            b.GetPerformanceFlags().Wallpaper = true;
            b.GetAdvancedSettings().ConsoleMode = true;
            b.GetAdvancedSettings().RemoteProgram = "notepad";
            return b;
        }

        static void AssertSame(BookmarkBase b)
        {
            Assert.Equal("127.0.0.1", b.Hostname);
            Assert.Equal(3390, b.Port);
            Assert.Equal("alice", b.Username);
            Assert.Equal(1280, b.GetScreenSettings().Width);
            Assert.True(b.GetPerformanceFlags().Wallpaper);
            Assert.True(b.GetAdvancedSettings().ConsoleMode);
            Assert.Equal("notepad", b.GetAdvancedSettings().RemoteProgram);
        }

        [Fact]
        public void BookmarkKeepsItsSettings()
        {
            var b = NewBookmark();
            AssertSame(b);
            Assert.Equal(768, b.GetScreenSettings().Height);
            Assert.Same(b.GetAdvancedSettings(), b.GetAdvancedSettings());
        }

        [Fact]
        public void CloneIsIndependent()
        {
            var b = NewBookmark();
            var copy = (BookmarkBase)b.Clone();
            copy.GetAdvancedSettings().ConsoleMode = false;
            copy.Hostname = "other";
            AssertSame(b);
            Assert.False(copy.GetAdvancedSettings().ConsoleMode);
        }

        [Fact]
        public void ParcelRoundTrip()
        {
            var parcel = Parcel.Obtain();
            NewBookmark().WriteToParcel(parcel, ParcelableWriteFlags.None);
            parcel.SetDataPosition(0);
            AssertSame((BookmarkBase)BookmarkBase.Creator.CreateFromParcel(parcel));
        }

        [Fact]
        public void SharedPreferencesRoundTripInNewInstance()
        {
            var ctx = new TempContext();
            NewBookmark().WriteToSharedPreferences(ctx.GetSharedPreferences("bookmark", FileCreationMode.Private));
            var loaded = new BookmarkBase();
            loaded.ReadFromSharedPreferences(ctx.GetSharedPreferences("bookmark", FileCreationMode.Private));
            AssertSame(loaded);
        }

        [Fact]
        public void GlobalSettingsAreKeptInPreferencesAfterInit()
        {
            var ctx = new TempContext();
            GlobalSettings.Init(ctx);
            GlobalSettings.SwapMouseButtons = true;
            GlobalSettings.DisconnectTimeout = 5;
            Assert.True(GlobalSettings.SwapMouseButtons);
            Assert.Equal(5, GlobalSettings.DisconnectTimeout);
            var stored = ctx.GetSharedPreferences("preferences", FileCreationMode.Private);
            Assert.True(stored.GetBoolean("swapMouseButtons", false));
            Assert.Equal(5, stored.GetInt("disconnectTimeout", 0));
        }

        [Theory]
        [InlineData("pw", false, new[] { "settings", "resize", "update" })]
        [InlineData("", false, new[] { "settings", "auth", "resize", "update" })]
        [InlineData("pw", true, new[] { "settings", "cert" })]
        public void SessionConnectReportsToListenerUntilDetached(string password, bool refuseCertificate, string[] expected)
        {
            GlobalSettings.AcceptAllCertificates = !refuseCertificate;
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var b = NewBookmark();
            b.Port = ((IPEndPoint)server.LocalEndpoint).Port;
            b.Password = password;
            var session = new SessionState(1, b);
            var seen = new List<string>();
            EventHandler<Com.Valsalin.Valsalincore.Services.LibValsaLin.SettingsChangedEventArgs> settings = (s, e) => seen.Add("settings");
            session.SettingsChanged += settings;
            session.Authenticate += (s, e) => seen.Add("auth");
            session.VerifiyCertificate += (s, e) => { seen.Add("cert"); e.Handled = false; };
            session.GraphicsResize += (s, e) => seen.Add(e.P0 == 1280 ? "resize" : "bad size");
            session.GraphicsUpdate += (s, e) => seen.Add("update");
            session.Connect();
            server.Stop();
            Assert.Equal(expected, seen);
            Assert.Same(b, session.Bookmark);
        }

        // Opening an RDP entry from the console start: the session reports its events when the port takes the
        // connection; a closed port is refused by the availability check, or, for an entry that skips the check,
        // reported by the session itself.
        [Fact]
        public void OpeningAnEntryStartsItsSessionThatReportsToTheConsole()
        {
            GlobalSettings.AcceptAllCertificates = false;
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            Func<PingConnectionMode, Connection> entry = check => new Connection { Name = "Desktop", ConnectionType = ConnectionType.RDPConfigured, Host = "127.0.0.1", HostPort = port, HostUserName = "alice", HostPassword = "pw", PingConnectionMode = check };
            string opened = StartTests.Open(entry(PingConnectionMode.ONLY_SELECTED_CONNECTION), "y\n");
            server.Stop();
            string refused = StartTests.Open(entry(PingConnectionMode.ONLY_SELECTED_CONNECTION), "");
            string failed = StartTests.Open(entry(PingConnectionMode.Disabled), "");

            Func<string, string[]> events = output => output.Split('\n').Select(l => l.TrimEnd()).Where(l => l.StartsWith("RDP ")).ToArray();
            Assert.Equal(new[] { "RDP settings: 1024x768, 16 bits", "RDP desktop: 1024x768, 16 bits", "RDP update: 0,0 1024x768" }, events(opened));
            Assert.Contains("Accept the certificate CN=127.0.0.1 (", opened);
            Assert.Contains("Error: ", refused);
            Assert.DoesNotContain("Open Desktop", refused);
            Assert.Empty(events(refused));
            Assert.Collection(events(failed), e => Assert.Equal("RDP settings: 1024x768, 16 bits", e), e => Assert.StartsWith("RDP connection failed: ", e));
        }

        [Fact]
        public void DetachedSessionReportsNothing()
        {
            var session = new SessionState(2, NewBookmark());
            int count = 0;
            EventHandler<Com.Valsalin.Valsalincore.Services.LibValsaLin.GraphicsUpdateEventArgs> h = (s, e) => count++;
            session.GraphicsUpdate += h;
            session.GraphicsUpdate -= h;
            session.Connect();
            Assert.Equal(0, count);
            Assert.Null(session.UIEventListener);
        }

        [Fact]
        public void SessionViewZoomLimitsAndTouches()
        {
            var view = new SessionView(new TempContext());
            view.Zoom = 10f;
            Assert.Equal(3f, view.Zoom);
            Assert.True(view.IsAtMaxZoom(0f));
            view.Zoom = 0.1f;
            Assert.True(view.IsAtMinZoom(0f));
            view.Zoom = 2f;
            var seen = new List<string>();
            view.SessionViewBeginTouch += (s, e) => seen.Add("begin");
            view.SessionViewLeftTouch += (s, e) => seen.Add($"left {e.P0},{e.P1},{e.P2}");
            view.SessionViewMove += (s, e) => seen.Add($"move {e.P0},{e.P1}");
            view.SessionViewEndTouch += (s, e) => seen.Add("end");
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 40, MetaKeyStates.None));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 1, MotionEventActions.Up, 100, 40, MetaKeyStates.None));
            view.DispatchTouchEvent(MotionEvent.Obtain(2, 2, MotionEventActions.Down, 100, 40, MetaKeyStates.None));
            view.DispatchTouchEvent(MotionEvent.Obtain(2, 3, MotionEventActions.Move, 160, 40, MetaKeyStates.None));
            view.DispatchTouchEvent(MotionEvent.Obtain(2, 4, MotionEventActions.Up, 160, 40, MetaKeyStates.None));
            Assert.Equal(new[] { "begin", "left 50,20,True", "left 50,20,False", "end", "begin", "move 80,20", "end" }, seen);
            Assert.NotNull(view.LockObj);
        }

        [Fact]
        public void ScrollView2DReportsScrollChanges()
        {
            var scroll = new ScrollView2D(new TempContext());
            var seen = new List<string>();
            scroll.ScrollView += (s, e) => seen.Add($"{e.P1},{e.P2},{e.P3},{e.P4}");
            scroll.SmoothScrollBy(30, 10);
            scroll.SmoothScrollTo(-5, 4);
            scroll.SetScrollEnabled(false);
            scroll.SmoothScrollBy(1, 1);
            Assert.Equal(new[] { "30,10,0,0", "0,4,30,10" }, seen);
            Assert.Equal(4, scroll.ScrollY);
        }

        [Fact]
        public void KeyboardMapperMapsKeysAndCyclesModifiers()
        {
            var mapper = new KeyboardMapper();
            mapper.Init(new TempContext());
            var keys = new List<string>();
            mapper.ProcessVirtualKey += (s, e) => keys.Add($"{e.P0:X}{(e.P1 ? "+" : "-")}");
            mapper.ProcessUnicodeKey += (s, e) => keys.Add("u" + (char)e.P0);
            Assert.True(mapper.ProcessAndroidKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.A)));
            Assert.Equal(new[] { "41+" }, keys);

            const int shift = 0xA0;
            Assert.Equal(KeyboardMapper.KeystateOff, mapper.GetModifierState(shift));
            mapper.ProcessCustomKeyEvent(shift);
            Assert.Equal(KeyboardMapper.KeystateOn, mapper.GetModifierState(shift));
            mapper.ProcessAndroidKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.A));
            Assert.Equal(KeyboardMapper.KeystateOff, mapper.GetModifierState(shift));
            mapper.ProcessCustomKeyEvent(shift);
            mapper.ProcessCustomKeyEvent(shift);
            Assert.Equal(KeyboardMapper.KeystateLocked, mapper.GetModifierState(shift));
            mapper.ProcessAndroidKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.A));
            Assert.Equal(KeyboardMapper.KeystateLocked, mapper.GetModifierState(shift));
            mapper.ProcessCustomKeyEvent(shift);
            Assert.Equal(KeyboardMapper.KeystateOff, mapper.GetModifierState(shift));

            keys.Clear();
            Assert.False(mapper.ProcessAndroidKeyEvent(new KeyEvent(KeyEventActions.Down, (Keycode)250)));
            Assert.True(mapper.ProcessAndroidKeyEvent(new KeyEvent(0, "é", 0, KeyEventFlags.None)));
            Assert.Equal(new[] { "ué" }, keys);
        }

        [Fact]
        public void IntListPreferenceKeepsAnInt()
        {
            var ctx = new TempContext();
            var pref = new IntListPreference(ctx) { Key = "colors" };
            pref.Value = "24";
            Assert.Equal("24", pref.Value);
            Assert.Equal(24, ctx.GetSharedPreferences("preferences", FileCreationMode.Private).GetInt("colors", 0));
        }
    }
}
