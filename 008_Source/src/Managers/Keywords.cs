using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keywords the entry manager passes to the UI.
    /// </summary>
    public static class Keywords
    {
        public const string HandlerPrompt = "$PROMPT$";
    }
}
