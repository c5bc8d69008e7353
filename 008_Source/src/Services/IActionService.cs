using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user-interface actions on entries that business code asks for.
    /// </summary>
    public interface IActionService : IService
    {
        void RefreshConnections(bool reload, bool keepSelection, bool forceRefresh = false, Connection selectedConnection = null);

        bool CanEdit(Connection connection);

        void ExecuteMacroScript(Connection connection, Connection macroConnection, ExecuteMacroScriptMode mode);

        void ExecuteTypingMacro(Connection macroConnection, ExecuteMacroScriptMode mode, Connection connection);

        void CheckOut(Connection connection);

        void CheckIn(Connection connection);

        /// <summary>
        /// Shows the entry's editor; OK when the entry was changed and kept.
        /// </summary>
        System.Windows.Forms.DialogResult EditConnection(Connection connection, bool isNew, bool allowSave);

        void UnParentSubConnections(Connection[] connections);
    }
}
