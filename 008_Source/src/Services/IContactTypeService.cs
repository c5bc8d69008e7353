using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The contact entry-type catalogue.
    /// </summary>
    public interface IContactTypeService : IBaseConnectionTypeService<ContactConnectionType, ContactTypeDescriptor>
    {
        new ContactTypeDescriptor[] Descriptors { get; }

        string GetTypeID(ContactConnectionType connectionType, string connectionSubType);
    }
}
