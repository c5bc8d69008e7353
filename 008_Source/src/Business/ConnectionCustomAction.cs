using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An action on an entry that works on one of its values, enabled when the entry holds that value.
    /// </summary>
    public class ConnectionCustomAction
    {
        private readonly Func<Connection, string> _value;

        public ConnectionCustomAction(string name, Func<Connection, string> value)
        {
            Name = name;
            _value = value;
        }

        public string Name { get; private set; }

        public string GetValue(Connection connection)
        {
            return connection == null ? null : _value(connection);
        }

        public bool IsEnabled(Connection connection)
        {
            return !string.IsNullOrEmpty(GetValue(connection));
        }
    }
}
