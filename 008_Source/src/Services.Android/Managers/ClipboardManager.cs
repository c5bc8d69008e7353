/*
 * Reads and writes the Android system clipboard without needing an activity. Each access fetches
 * the clipboard system service from the application context inside a lambda passed to
 * ApplicationUtils.RunOnUIThreadNoActivity, and the lambda hands its result back by assigning a
 * captured local. The read paths log exceptions at debug level and return a fallback value instead
 * of throwing.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ClipboardManager
    {
        /// <summary>
        /// Starts at -1; its private setter is not called in this class.
        /// </summary>
        public static int CurrentClearClipboardDelay { get; private set; } = -1;

        public static int DefaultClearClipboardDelay
        {
            // Read through to the current options on every access, so a changed
            // ClearClipboardDelay is picked up without caching.
            get { return OptionManager.Options.ClearClipboardDelay; }
        }

        public static bool CanPaste
        {
            get
            {
                try
                {
                    // Captured by the lambda; it stays false if the lambda has not set it by the
                    // time it is returned.
                    var canPaste = false;

                    bool bValue = Daldevel.Utils.Android.ApplicationUtils.RunOnUIThreadNoActivity(() =>
                    {
                        var uiClipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.ClipboardService);
                        canPaste = uiClipboard.HasPrimaryClip;
                    });

                    return canPaste;
                }
                catch (Exception ex)
                {
                    // Any failure, such as the service lookup or the cast, is logged and reported
                    // as false rather than raised.
                    LogService.LogDebug(ex);
                    return false;
                }
            }
        }

        public static bool Copy(string value, bool showEmptyMessage = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty strings show a long toast on the current activity and never reach
                // the clipboard.
                Daldevel.Utils.UIUtils.ShowToast(Daldevel.Utils.Android.ApplicationUtils.CurrentActivity, Daldevel.RemoteDesktopManager.Properties.MsgResources.NothingToCopyToTtheClipboard, ToastLength.Long);
                return false;
            }

            bool bValue = Daldevel.Utils.Android.ApplicationUtils.RunOnUIThreadNoActivity(() =>
            {
                var clipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.ClipboardService);
                // "RDM Clipboard" is only the clip's label; the copied value is its plain-text
                // content.
                var newValue = ClipData.NewPlainText("RDM Clipboard", value);
                clipboard.PrimaryClip = newValue;
            });

            // The result of RunOnUIThreadNoActivity is passed straight through as the success
            // flag.
            return bValue;
        }

        public static bool CopySecure(string value)
        {
            return false;
        }

        public static string GetText()
        {
            try
            {
                // Stays empty when there is no primary clip, so an empty result means nothing to
                // paste, while null means the read failed.
                var text = string.Empty;

                bool bValue = Daldevel.Utils.Android.ApplicationUtils.RunOnUIThreadNoActivity(() =>
                {
                    var uiClipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.ClipboardService);

                    // The primary data item in this clip.
                    if (uiClipboard.HasPrimaryClip)
                    {
                        // Only the first item is read, and any further items in a multi-item clip
                        // are ignored.
                        ClipData.Item item = uiClipboard.PrimaryClip.GetItemAt(0);

                        text = item.Text;
                    }

                });

                return text;
            }
            catch(Exception ex)
            {
                LogService.LogDebug(ex);

                return null;
            }


        }

        public static bool SetText(string text)
        {
            return false;
        }

    }
}
