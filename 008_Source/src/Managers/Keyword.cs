namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// One keyword (tag) of an entry.
    /// </summary>
    public class Keyword
    {
        public Keyword(string value)
        {
            Value = value;
            Enabled = true;
        }

        public string Value { get; private set; }

        public bool Enabled { get; set; }
    }
}
