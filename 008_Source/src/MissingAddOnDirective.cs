namespace Daldevel.RemoteDesktopManager
{
    public enum MissingAddOnDirective
    {
        DONT_SAVE,
        DoNotTryToInstall
    }
}
