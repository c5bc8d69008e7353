using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The connection log viewer's actions; the viewer belongs to the host's user interface.
    /// </summary>
    public static class LogActions
    {
        public static void EditLogEntryComment(ConnectionLogEntity connectionLog)
        {
            throw new NotSupportedException("The connection log viewer is part of the host's user interface.");
        }

        public static void FlagAsClosed(ConnectionLogEntity connectionLog)
        {
            throw new NotSupportedException("The connection log viewer is part of the host's user interface.");
        }

        public static void ViewLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            throw new NotSupportedException("The connection log viewer is part of the host's user interface.");
        }

        public static void ViewLogEntry(ConnectionLogEntity connectionLog)
        {
            throw new NotSupportedException("The connection log viewer is part of the host's user interface.");
        }

        public static void ViewLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            throw new NotSupportedException("The connection log viewer is part of the host's user interface.");
        }
    }
}
