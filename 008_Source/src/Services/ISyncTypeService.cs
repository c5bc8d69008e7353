namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The kinds of synchronizers.
    /// </summary>
    public interface ISyncTypeService : IBaseConnectionTypeService<SyncConnectionType, Business.SyncTypeDescriptor>
    {
        new Business.SyncTypeDescriptor[] Descriptors { get; }

        string GetTypeID(SyncConnectionType connectionType, string connectionSubType);
    }
}
