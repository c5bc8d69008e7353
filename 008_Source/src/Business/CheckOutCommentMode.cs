namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CheckOutCommentMode
    {
        Dynamic
    }
}
