using System;
using System.Collections.Generic;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The session tools that add-ons add.
    /// </summary>
    public static class SessionToolManager
    {
        private static readonly List<ISessionToolAddOn> addOns = new List<ISessionToolAddOn>();

        public static ISessionToolAddOn[] AddOns => addOns.ToArray();

        public static void RegisterAddOn(ISessionToolAddOn sessionToolAddOn)
        {
            if (sessionToolAddOn == null || sessionToolAddOn.AddOnID == Guid.Empty)
            {
                return;
            }

            addOns.Add(sessionToolAddOn);
        }
    }
}
