namespace Daldevel.RemoteDesktopManager
{
    public enum CertificateKeySize
    {
        KEY2048,
        tiny,
        small,
        medium,
        large,
        veryLarge,
        huge
    }
}
