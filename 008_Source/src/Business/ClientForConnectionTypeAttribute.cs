using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a client application's installation path as the one that opens the entries of an entry type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ClientForConnectionTypeAttribute : Attribute
    {
        public ClientForConnectionTypeAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; private set; }
    }
}
