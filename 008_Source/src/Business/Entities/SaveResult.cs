namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The outcome of a server call; the spellings after the first six are aliases of OK and Error.
    /// </summary>
    public enum SaveResult
    {
        OK,
        AccessDenied,
        Error,
        MaxAttachmentSizeReached,
        UserRepositoryLoginEmailDuplicate,
        AttachmentEntityMaximumQuota,
        Ok = OK,
        Success = OK,
        Successed = OK,
        Succeeded = OK,
        Saved = OK,
        Failed = Error,
        Failure = Error,
    }
}
