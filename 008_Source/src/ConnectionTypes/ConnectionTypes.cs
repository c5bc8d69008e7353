namespace Daldevel.RemoteDesktopManager.ConnectionTypes
{
}
