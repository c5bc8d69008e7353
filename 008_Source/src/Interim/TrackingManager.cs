using System;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of TrackingManager (XML-Resources/XML-Resources-Temporary-Source-Code/1/Managers/TrackingManager.cs)
    /// that the tracking service calls: the campaign names and opening a page with the campaign in its address. The
    /// page is handed to the Android host as a view intent; this host has no activity that views web pages, so,
    /// as the real manager does when no activity resolves the intent, nothing is opened.
    /// </summary>
    public static class TrackingManager
    {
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

        public static void OpenUrl(string url, string campaign)
        {
            if (string.IsNullOrEmpty(url))
                return;

            url = CreateUrl(url, campaign);
            LogManager.LogDebug("No activity views " + url, DebugLevel.Debug, false);
        }
    }
}
