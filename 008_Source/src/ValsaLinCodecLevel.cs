namespace Daldevel.RemoteDesktopManager
{
    public enum ValsaLinCodecLevel
    {
        HIGH
    }
}
