using System;
using Android.Support.V4.App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils.Android;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class ClipboardTests : IDisposable
    {
        private readonly FragmentActivity previousActivity = ApplicationUtils.CurrentActivity;

        public ClipboardTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IClipboardService), new ClipboardService());
            ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
            ApplicationUtils.SetCurrentActivity(new FragmentActivity());
        }

        public void Dispose()
        {
            ApplicationUtils.SetCurrentActivity(previousActivity);
        }

        [Fact]
        public void AnEntrysUserNameAndPasswordGoToTheClipboardAndNothingReplacesThem()
        {
            var clipboard = ServiceContainer.Resolve<IClipboardService>();
            var types = ServiceContainer.Resolve<IConnectionTypeService>();
            var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
            types.SetHostUserName(entry, "admin");
            types.SetHostPassword(entry, "S3cret!");

            Assert.True(clipboard.Copy(types.GetHostUserName(entry)));
            Assert.True(clipboard.CanPaste);
            Assert.Equal("admin", clipboard.GetText());
            Assert.True(clipboard.Copy(types.GetHostPassword(entry)));
            Assert.Equal("S3cret!", clipboard.GetText());

            Assert.False(clipboard.Copy(string.Empty));
            Assert.Equal("S3cret!", clipboard.GetText());
        }
    }
}
