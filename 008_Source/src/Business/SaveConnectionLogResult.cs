namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SaveConnectionLogResult
    {
        None,
        NoChange,
        Created,
        Updated,
        PasswordChanged,
        UpdatedAndPasswordChanged,
        SaveSucceed,
        SaveSucceedPasswordChanged,
        SaveFailed
    }
}
