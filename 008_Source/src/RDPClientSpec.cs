namespace Daldevel.RemoteDesktopManager
{
    public enum RDPClientSpec
    {
        IE11,
        UseMstsc,
        UseMstscSpan
    }
}
