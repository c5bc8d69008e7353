namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A file sent with a support message.
    /// </summary>
    public class RDMOEmailAttachment
    {
        public string Name { get; set; }

        public byte[] Bytes { get; set; }
    }
}
