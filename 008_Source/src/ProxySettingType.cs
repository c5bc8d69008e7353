namespace Daldevel.RemoteDesktopManager
{
    public enum ProxySettingType
    {
        IE_PROXY,
        NoProxy,
        CustomProxy,
        System,
        IE = IE_PROXY,
        Custom = CustomProxy
    }
}
