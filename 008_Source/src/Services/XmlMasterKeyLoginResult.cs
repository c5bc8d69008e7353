namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The master key the user entered to open a protected export file, or that the user cancelled.
    /// </summary>
    public class XmlMasterKeyLoginResult
    {
        public bool Canceled { get; set; }

        public string MasterKey { get; set; }
    }
}
