namespace Daldevel.RemoteDesktopManager
{
    public enum CertificateKeySize
    {
        KEY2048
    }
}
