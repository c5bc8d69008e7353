namespace Daldevel.RemoteDesktopManager
{
    public enum DataEntryTemplateGroup
    {
        Bank,
        Corporate,
        EmailAccount,
        Media,
        Misc,
        Shopping
    }
}
