using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The actions on entries that the phone's screens carry out; on the console they run on the current data source
    /// and what would be typed into a session is written to the output.
    /// </summary>
    public sealed class ConsoleActionService : IActionService
    {
        private readonly TextWriter output;

        public ConsoleActionService(TextWriter output = null)
        {
            this.output = output ?? TextWriter.Null;
        }

        public string ServiceName => "Action Service";

        public void RefreshConnections(bool reload, bool keepSelection, bool forceRefresh = false, Connection selectedConnection = null)
        {
            if (reload)
            {
                ConnectionManager.RefreshConnections();
            }
        }

        public bool CanEdit(Connection connection)
        {
            return SecurityManager.EnableEdit(connection);
        }

        public void ExecuteMacroScript(Connection connection, Connection macroConnection, ExecuteMacroScriptMode mode)
        {
            if (macroConnection != null)
            {
                output.WriteLine("Macro {0} on {1}", macroConnection.Name, connection.Name);
            }
        }

        public void ExecuteTypingMacro(Connection macroConnection, ExecuteMacroScriptMode mode, Connection connection)
        {
            ExecuteMacroScript(connection, macroConnection, mode);
        }

        public void CheckOut(Connection connection)
        {
            ConnectionManager.DataSource.State.CheckOut(connection, null, null);
            ConnectionStateManager.RefreshConnectionStates();
        }

        public void CheckIn(Connection connection)
        {
            ConnectionManager.DataSource.State.CheckIn(connection.ID);
            ConnectionStateManager.RefreshConnectionStates();
        }

        /// <summary>
        /// The console's entry editor (the UI service's) shows the entry and asks whether it is kept.
        /// </summary>
        public System.Windows.Forms.DialogResult EditConnection(Connection connection, bool isNew, bool allowSave)
        {
            var result = Kernel.UIService.ShowConnectionEditor(new ConnectionEditorParameters { Connection = connection, IsNew = isNew });
            return result != null && result.Edited ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Makes the sub-entries entries of their own, in their parent's folder.
        /// </summary>
        public void UnParentSubConnections(Connection[] connections)
        {
            foreach (var connection in connections)
            {
                var parent = connection.Parent;
                if (parent != null)
                {
                    parent.RemoveChild(connection);
                    connection.Group = parent.Group;
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection);
                }
            }
        }
    }
}
