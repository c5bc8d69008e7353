namespace Daldevel.RemoteDesktopManager
{
    public enum DataEntryAction
    {
        INTERACTION_REQUIRED,
        DataEntry,
        FillForm,
        OpenLink,
        OpenLinkBackground,
        CopyAndOpenLink,
        CopyHostPasswordAndOpenLink,
        CopyHostAndPasswordAndOpenLinkBackground
    }
}
