namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The text of one named SQL statement; it stands wherever a string is expected.
    /// </summary>
    public sealed class QueryText
    {
        public QueryText(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static implicit operator string(QueryText query)
        {
            return query?.Value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
