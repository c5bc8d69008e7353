/*
 * Holds a fixed Guid for the serial data entry add-on.
 */
using System;

namespace Core.ConnectionTypeDescriptors.AddOns
{
    public class SerialDataEntryAddOn
    {
        public static readonly Guid ADDON_ID = new Guid("75ad1cc2-d688-4e02-9e10-961256f9ba4d");
    }
}
