using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry type of one of the catalogues: its type value, sub-type and name.
    /// </summary>
    public abstract class BaseConnectionTypeDescriptor : IConnectionTypeDescriptor
    {
        public abstract object TypeValue { get; }

        public virtual string SubType => null;

        public virtual string[] ConnectionSubTypeValues => new[] { SubType ?? string.Empty };

        public abstract string Name { get; }

        public virtual bool IsOfType(object type, string subType)
        {
            return Equals(TypeValue, type) && string.Equals(SubType ?? string.Empty, subType ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public virtual string TypeName(Connection connection)
        {
            return Name;
        }

        public bool IsAddOn { get; set; }

        public virtual string TypeID => TypeValue + (SubType ?? string.Empty);

        public virtual bool IsSupported => Kernel.SupportService == null || Kernel.SupportService.IsSupported(this);

        /// <summary>
        /// The client applications this type opens its entries with: the installation paths of ClientInstallationPaths marked for this type.
        /// </summary>
        public virtual InstallationPathInfo[] InstallationPathInfos
        {
            get
            {
                var infos = new System.Collections.Generic.List<InstallationPathInfo>();

                foreach (var property in typeof(global::Client.ClientInstallationPaths).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    foreach (ClientForConnectionTypeAttribute attribute in property.GetCustomAttributes(typeof(ClientForConnectionTypeAttribute), false))
                    {
                        if (attribute.DescriptorType.IsInstanceOfType(this))
                        {
                            infos.Add((InstallationPathInfo)property.GetValue(null, null));
                        }
                    }
                }

                return infos.ToArray();
            }
        }

        /// <summary>
        /// The name of the type's images, without the "Large"/"Small" suffix.
        /// </summary>
        public virtual string ImageName => TypeID;

        public virtual Core.Graphics.IImage DefaultLargeImage => Core.Graphics.Image.ImageNamed(ImageName + "Large");

        public virtual Core.Graphics.IImage DefaultSmallImage => Core.Graphics.Image.ImageNamed(ImageName + "Small");

        public virtual Core.Graphics.IImage GetLargeImage(string connectionSubType)
        {
            return DefaultLargeImage;
        }

        public virtual Core.Graphics.IImage GetSmallImage(string connectionSubType)
        {
            return DefaultSmallImage;
        }
    }
}
