/*
 * Keeps a process-wide registry of application tool add-ons. Each accepted add-on is wrapped and
 * tagged with whether it came in as an add-on.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ApplicationToolManager
    {
        /// <summary>
        /// Static and only ever appended to here, with no duplicate check, so registering the same
        /// add-on twice stores two wrappers.
        /// </summary>
        private static readonly List<ApplicationToolAddOn> _applicationToolAddOns = new List<ApplicationToolAddOn>();

        public static void AddDefaultApplicationTools()
        {
        }

        public static void RegisterAddOn(IApplicationToolAddOn applicationToolAddOn, bool isAddOn)
        {
            // An add-on with an empty ID is dropped silently, just like a null one.
            if (applicationToolAddOn == null || applicationToolAddOn.AddOnID == Guid.Empty)
            {
                return;
            }

            var addOnWrapper = new ApplicationToolAddOn(applicationToolAddOn);
            addOnWrapper.IsAddOn = isAddOn;

            _applicationToolAddOns.Add(addOnWrapper);
        }
    }
}
