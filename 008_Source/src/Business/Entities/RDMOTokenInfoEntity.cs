namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What a session token keeps: its session key, encrypted with the data source's key and written as hex.
    /// </summary>
    public class RDMOTokenInfoEntity
    {
        public string SafeSessionKey { get; set; }
    }
}
