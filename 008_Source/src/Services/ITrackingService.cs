namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITrackingService : IService
    {
        System.String CampaignAbout { get; }

        System.String CampaignCheckUpdate { get; }

        System.String CampaignDefault { get; }

        System.String CampaignEnterpriseOnly { get; }

        System.String CampaignHelp { get; }

        System.String CampaignInfo { get; }

        System.String CampaignRDMO { get; }

        System.String CampaignRDMS { get; }

        System.String CampaignRegistration { get; }

        System.String CampaignSessionAddOnManager { get; }

        System.String CampaignSessionScriptToolManager { get; }

        System.String CampaignTaskbar { get; }

        void OpenUrl(System.String url);

        void OpenUrl(System.String url, System.String campaign);
    }
}
