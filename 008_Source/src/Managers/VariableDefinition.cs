namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A variable that entries may use in their values: its name (with the dollar signs) and what it stands for.
    /// </summary>
    public class VariableDefinition
    {
        public VariableDefinition(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
