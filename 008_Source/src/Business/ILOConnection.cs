namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Integrated Lights-Out settings of an entry.
    /// </summary>
    public class ILOConnection
    {
        public ILOVersion Version { get; set; }
    }
}
