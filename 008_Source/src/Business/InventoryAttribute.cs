using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an inventory property is shown: hidden, with a suffix, as the name of an enum value or in a format.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InventoryAttribute : Attribute
    {
        public bool Hide { get; set; }

        public string Sufix { get; set; }

        public Type EnumType { get; set; }

        public InventoryAttributeFormat Format { get; set; }
    }
}
