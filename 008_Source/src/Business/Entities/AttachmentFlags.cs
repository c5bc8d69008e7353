using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// How an attachment's stored bytes are kept.
    /// </summary>
    [Flags]
    public enum AttachmentFlags
    {
        None = 0,
        EncryptionMask = 1
    }
}
