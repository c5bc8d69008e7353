namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The version of an HP Integrated Lights-Out board.
    /// </summary>
    public enum ILOVersion
    {
        ILO2,
        ILO3,
        ILO4
    }
}
