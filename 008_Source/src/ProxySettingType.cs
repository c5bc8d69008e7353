namespace Daldevel.RemoteDesktopManager
{
    public enum ProxySettingType
    {
        IE_PROXY,
        NoProxy,
        CustomProxy
    }
}
