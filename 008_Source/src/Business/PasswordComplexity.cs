namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password complexity rule: the minimum length and the minimum count of each kind of character.
    /// </summary>
    public class PasswordComplexity
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public int MinimumLengthCount { get; set; }

        public int MinimumLowerCaseCount { get; set; }

        public int MinimumUpperCaseCount { get; set; }

        public int MinimumNumericCount { get; set; }

        public int MinimumSymbolCount { get; set; }

        public PasswordComplexity Clone()
        {
            return (PasswordComplexity)MemberwiseClone();
        }
    }
}
