/*
 * Forwards contact-type lookups to ContactTypeManager. Two explicit interface properties cast the
 * shared untyped Descriptors array so that both typed interfaces are served from one source.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.ConnectionTypes;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ContactTypeService : IBaseConnectionTypeService<ContactConnectionType, ContactTypeDescriptor>, IContactTypeService
    {
        public IConnectionTypeDescriptor[] Descriptors { get { return ContactTypeManager.Descriptors; } }

        public string ServiceName { get { return "Contact Type Service"; } }

        /// <summary>
        /// The cast only works if the manager's array really is a ContactTypeDescriptor array at
        /// run time, otherwise it throws InvalidCastException.
        /// </summary>
        ContactTypeDescriptor[] IBaseConnectionTypeService<ContactConnectionType, ContactTypeDescriptor>.Descriptors { get { return (ContactTypeDescriptor[])Descriptors; } }
        ContactTypeDescriptor[] IContactTypeService.Descriptors { get { return (ContactTypeDescriptor[])Descriptors; } }

        public ContactTypeDescriptor Find(ContactConnectionType connectionType, string connectionSubType)
        {
            return ContactTypeManager.Find(connectionType, connectionSubType);
        }

        /// <summary>
        /// The type ID is the manager's contact image-source string for the pair, not a separate ID
        /// lookup.
        /// </summary>
        public string GetTypeID(ContactConnectionType connectionType, string connectionSubType)
        {
            return ContactTypeManager.GetStringForContactImageSource(connectionType, connectionSubType);
        }
    }
}
