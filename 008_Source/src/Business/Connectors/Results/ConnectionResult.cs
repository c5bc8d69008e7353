using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// What opening an entry produced: the session's id, the entry it opened and, for an outside program, its process.
    /// </summary>
    public class ConnectionResult
    {
        public ConnectionResult()
        {
        }

        public ConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode mode, Process process)
        {
            ConnectionType = connectionType;
            Connection = connection;
            Mode = mode;
            Process = process;
        }

        public ConnectionType ConnectionType { get; set; }

        public OpenConnectionMode Mode { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public Connection Connection { get; set; }

        public Process Process { get; set; }

        public bool IsClosed { get; set; }

        public event EventHandler AfterConnected;

        public void AfterConnect()
        {
            AfterConnected?.Invoke(this, EventArgs.Empty);
        }

        public DateTime OpenedDate { get; } = DateTime.Now;

        public DateTime? ClosedDate { get; private set; }

        public string ConnectionSubType => Connection?.ConnectionSubType;

        public Guid DataSourceID => Connection == null ? Guid.Empty : Connection.DataSourceID;

        /// <summary>
        /// The seconds the session has been (or was) open.
        /// </summary>
        public double ActiveTime => ((ClosedDate ?? DateTime.Now) - OpenedDate).TotalSeconds;

        /// <summary>
        /// Ends the session: its outside program, if any, is closed.
        /// </summary>
        public virtual void Close()
        {
            if (Process != null)
            {
                Managers.OpenedConnectionManager.CloseProcess(Process);
            }

            ClosedDate = DateTime.Now;
            IsClosed = true;
        }

        /// <summary>
        /// Brings the session forward; the host's user interface does this for the sessions it shows.
        /// </summary>
        public virtual void Focus()
        {
        }
    }
}
