using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The macro, script and tool entry-type catalogue.
    /// </summary>
    public interface ISessionToolTypeService : IBaseConnectionTypeService<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>
    {
        MacroScriptToolVisibility GetDefaultVisibility(Connection sessionToolConnection);

        string GetTypeID(SessionToolConnectionType connectionType, string connectionSubType);
    }
}
