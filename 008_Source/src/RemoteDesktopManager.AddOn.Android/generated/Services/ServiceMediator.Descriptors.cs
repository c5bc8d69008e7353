using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The entry types of the catalogues the mediator registers.
    /// </summary>
    public partial class ServiceMediator
    {
        /// <summary>
        /// The session entry types.
        /// </summary>
        public static IConnectionTypeDescriptor[] ConnectionTypeDescriptors
        {
            get { return DescriptorsOf<ConnectionType, ConnectionTypeDescriptor>(); }
        }

        /// <summary>
        /// The entry types of the other catalogues: documents, information entries, folders, credentials and contacts.
        /// </summary>
        public static IConnectionTypeDescriptor[] CoreDescriptors
        {
            get
            {
                var descriptors = new List<IConnectionTypeDescriptor>();
                descriptors.AddRange(DescriptorsOf<DocumentConnectionType, DocumentTypeDescriptor>());
                descriptors.AddRange(DescriptorsOf<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>());
                descriptors.AddRange(DescriptorsOf<GroupConnectionType, GroupConnectionTypeDescriptor>());
                descriptors.AddRange(DescriptorsOf<CredentialResolverConnectionType, CredentialResolverConnectionTypeDescriptor>());
                descriptors.AddRange(DescriptorsOf<ContactConnectionType, ContactTypeDescriptor>());
                return descriptors.ToArray();
            }
        }

        private static IConnectionTypeDescriptor[] DescriptorsOf<T, D>() where D : IConnectionTypeDescriptor
        {
            var service = ServiceContainer.Resolve<IBaseConnectionTypeService<T, D>>();
            return service != null ? ((IBaseConnectionTypeService)service).Descriptors : new IConnectionTypeDescriptor[0];
        }
    }
}
