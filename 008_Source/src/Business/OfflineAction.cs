namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What was done to an entry while offline; Added and Updated are other names of Add and Edit, Update the name the
    /// OpenMCDF v1 engine gives to Edit.
    /// </summary>
    public enum OfflineAction
    {
        None,
        Add,
        Added = Add,
        Delete,
        Edit,
        MissingGroupMethod,
        Update = Edit,
        Updated = Edit
    }
}
