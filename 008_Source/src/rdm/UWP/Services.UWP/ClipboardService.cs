/*
 * Exposes clipboard operations as a service by forwarding each member to the static
 * ClipboardManager, holding no state of its own.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ClipboardService : IClipboardService
    {
        #region Properties

        /// <summary>
        /// Asked of ClipboardManager on every read, so the value is never cached here.
        /// </summary>
        public bool CanPaste
		{
            get
            {
                return ClipboardManager.CanPaste;
            }
		}

        public string ServiceName
        {
            get { return "Clipboard Service"; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Uses the plain Copy path with false as its second argument, while CopySecure goes
        /// through a separate manager call.
        /// </summary>
        public bool Copy(string value)
		{
            return ClipboardManager.Copy(value, false);
		}

        public bool CopySecure(string value)
        {
            return ClipboardManager.CopySecure(value);
        }

        public string GetText()
        {
            return ClipboardManager.GetText();
        }

        public bool SetText(string text)
        {
            return ClipboardManager.SetText(text);
        }

		#endregion
	}
}
