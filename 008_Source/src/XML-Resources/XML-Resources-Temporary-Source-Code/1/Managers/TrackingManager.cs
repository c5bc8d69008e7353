/*
 * Builds campaign-tagged links, opens links in an external app through an Android view intent, and
 * sends a one-time application usage ping. OpenUrl adds tracking query parameters through
 * CreateUrl and then passes the result to OpenUrlExternal. OpenUrlNoTracking passes the link
 * through unchanged, and both methods log failures and show an error message. TrackApplication
 * loads a tracking address in a lazily created WebView, at most once per process and only when
 * analytics is not disabled in the options.
 */
using System;
using Android.Net;
using Android.Webkit;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils.Android;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TrackingManager
    {
        #region Fields

        /// <summary>
        /// Set once TrackApplication gets past the analytics check, so later calls in the same
        /// process return early.
        /// </summary>
        private static bool _application;
        private static WebView _browser;

        #endregion

        #region Properties

        /// <summary>
        /// Created on first use against the activity current at that moment and reused afterwards;
        /// the plain WebViewClient keeps navigation inside the WebView instead of handing it to
        /// another app.
        /// </summary>
        private static WebView Browser
        {
            get
            {
                if (_browser == null)
                {
                    _browser = new WebView(ApplicationUtils.CurrentActivity);
                    _browser.SetWebViewClient(new WebViewClient());
                }
                return _browser;
            }
        }
        
        #endregion
        

        #region Campaign Constants

        /// <summary>
        /// Campaign values that CreateUrl writes into the utm_medium parameter; CampaignDefault is
        /// used when the caller gives none.
        /// </summary>
        public static readonly string CampaignAbout = "About";
        public static readonly string CampaignCheckUpdate = "Check_Update";
        public static readonly string CampaignDefault = "RDM_Misc";
        public static readonly string CampaignEnterpriseOnly = "Enterprise_Only";
        public static readonly string CampaignHelp = "Help";
        public static readonly string CampaignInfo = "Info";
        public static readonly string CampaignRDMO = "RDMO";
        public static readonly string CampaignRDMS = "RDMS";
        public static readonly string CampaignRegistration = "Registration";
        public static readonly string CampaignSessionAddOnManager = "Session_AddOn_Manager";
        public static readonly string CampaignSessionScriptToolManager = "Session_Script_Tool_Manager";
        public static readonly string CampaignTaskbar = "Taskbar";        

        #endregion

        #region Url

        public static string CreateUrl(string url)
        {
            return CreateUrl(url, CampaignDefault);
        }

        /// <summary>
        /// Splits off a fragment so the query goes before it. Example: url "site/page#faq" with
        /// campaign "Help" gives "site/page?utm_medium=Help&amp;utm_source=RDM&amp;utm_campaign="
        /// followed by the descriptor's TrackingCode and then "#faq".
        /// </summary>
        public static string CreateUrl(string url, string campaign)
        {
            if (campaign == null)
                campaign = CampaignDefault;

            var destinationUrl = url;
            var hash = string.Empty;
            if (url.Contains("#"))
            {
                var items = url.Split(new[] { "#" }, StringSplitOptions.None);
                destinationUrl = items[0];
                hash = "#" + items[1];
            }

            return string.Format("{0}?utm_medium={1}&utm_source=RDM&utm_campaign={2}{3}", destinationUrl, campaign,
                ApplicationManager.Descriptor.TrackingCode, hash);
        }

        public static void OpenUrl(string url)
        {
            OpenUrl(url, null);
        }

        /// <summary>
        /// A null campaign becomes CampaignDefault inside CreateUrl; an empty url returns before
        /// any tagging.
        /// </summary>
        public static void OpenUrl(string url, string campaign)
        {
            if (string.IsNullOrEmpty(url))
                return;

            url = CreateUrl(url, campaign);

            // Errors raised while opening are logged silently and reported to the user, with the
            // full tagged url appended to the message.
            try
            {
                OpenUrlExternal(url);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(MsgResources.UnableToOpenTheUrl + url, false);
            }
            
        }

        /// <summary>
        /// Same flow as OpenUrl without CreateUrl, for links that must stay exactly as given.
        /// </summary>
        public static void OpenUrlNoTracking(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                OpenUrlExternal(url);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(MsgResources.UnableToOpenTheUrl + url, false);
            }
            
        }

        #endregion

        #region Methods

        public static void TrackApplication()
        {
            // The analytics check comes before the flag is set, so if analytics is turned on later
            // in the same run, one ping is still allowed.
            if (OptionManager.Options.DisableAnalytics)
                return;

            if (_application)
                return;

            // Set before the request, so a failing Navigate is not retried on later calls.
            _application = true;

            try
            {         
                string url;
                // Enterprise installs use a separate endpoint; both carry the product version,
                // tracking code and tracking site from the application descriptor.
                if (RegistrationManager.IsEnterpriseEdition)
                {
                    url = string.Format("https://tracking.example/enterprise?version={0}&code={1}&site={2}", ApplicationManager.Descriptor.LicenseProductVersion, ApplicationManager.Descriptor.TrackingCode, ApplicationManager.Descriptor.TrackingWebSite);
                }
                else
                {
                    url = string.Format("https://tracking.example/application?version={0}&code={1}&site={2}", ApplicationManager.Descriptor.LicenseProductVersion, ApplicationManager.Descriptor.TrackingCode,
                        ApplicationManager.Descriptor.TrackingWebSite);
                }
                
                Browser.Navigate(url);
            }
            catch (Exception ex)
            {
                // Failures here are only logged at debug level and are never shown to the user.
                LogManager.LogDebug(ex);
            }
        }


        private static void OpenUrlExternal(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;

            var uri = Android.Net.Uri.Parse(!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url);

            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);

            var activity = ApplicationUtils.CurrentActivity;
            // With no current activity or no app able to handle the intent, nothing happens and no
            // exception is raised, so callers show no error in that case.
            if (activity != null)
                if (intent.ResolveActivity(activity.PackageManager) != null)
                    activity.StartActivity(intent);
        }
        #endregion
    }
}
