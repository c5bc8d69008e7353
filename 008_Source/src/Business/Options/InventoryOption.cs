using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The inventory settings of the options.
    /// </summary>
    [Serializable]
    public class InventoryOption
    {
        public bool isEmpty()
        {
            return true;
        }
    }
}
