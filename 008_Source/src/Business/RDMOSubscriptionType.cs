namespace Daldevel.RemoteDesktopManager.Business
{
    public enum RDMOSubscriptionType
    {
        None,
        BaseBusiness,
        Cloud,
        Free,
        Internal,
        Personal,
        Pro,
        Server
    }
}
