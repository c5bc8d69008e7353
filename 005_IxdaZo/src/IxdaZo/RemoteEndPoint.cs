namespace IxdaZo
{
    /// <summary>
    /// Which side a path added to a transfer lives on (the isRemote byte of the native AddItem calls).
    /// </summary>
    public enum RemoteEndPoint
    {
        LOCAL = 0,
        REMOTE = 1
    }
}
