namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How much of an entry is written when it is serialized.
    /// </summary>
    public enum SerializationMode
    {
        None
    }
}
