using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the attachments (SharpRDM/Managers/AttachmentManager.cs) that the entry manager calls.
    /// </summary>
    public static class AttachmentManager
    {
        public static Daldevel.RemoteDesktopManager.Business.Entities.AttachmentItem GetEmbeddedAttachment(string connectionID, string privateSubType)
        {
            return null;
        }

        public static string ToPrivateAttachmentTypeString(Daldevel.RemoteDesktopManager.Business.Entities.PrivateAttachmentType privateSubType)
        {
            return privateSubType.ToString();
        }
    }
}
