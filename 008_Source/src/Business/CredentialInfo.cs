namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialInfo
    {
    }
}
