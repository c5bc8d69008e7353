namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An environment variable of the process, as written in a value (%NAME%) and its current value.
    /// </summary>
    public class EnvironmentVariableDefinition
    {
        public EnvironmentVariableDefinition(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
