namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a data-source information value is shown.
    /// </summary>
    public enum DataSourceInfoUnitDisplayType
    {
        Unit,
        File,
        GB,
        Percent,
        PercentFile
    }
}
