namespace Daldevel.RemoteDesktopManager.Forms
{
    public interface IForm
    {
    }
}
