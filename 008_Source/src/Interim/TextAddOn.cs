using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The text add-on entry (Plugins/TextAddOn.cs).
    /// </summary>
    public class TextAddOn
    {
        public static bool IsAddOn(Connection connection)
        {
            return false;
        }
    }
}
