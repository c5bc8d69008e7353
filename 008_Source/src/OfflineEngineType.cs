namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineEngineType
    {
        DALDEVEL,
        None,
        OpenMCDF,
        OpenMCDFv2,
        SQLite
    }
}
