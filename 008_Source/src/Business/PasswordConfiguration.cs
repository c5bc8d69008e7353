using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password generator template.
    /// </summary>
    [Serializable]
    public class PasswordConfiguration
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public PasswordGeneratorMode Mode { get; set; }

        public int Length { get; set; }

        public bool IncludeLowerCase { get; set; }

        public int LowerCaseMin { get; set; }

        public bool IncludeUpperCase { get; set; }

        public int UpperCaseMin { get; set; }

        public bool IncludeDigits { get; set; }

        public int DigitsMin { get; set; }

        public bool IncludeSpecialChar { get; set; }

        public int SpecialCharMin { get; set; }

        /// <summary>
        /// The complexity rule that the passwords of this template meet.
        /// </summary>
        public PasswordComplexity ToComplexity()
        {
            return new PasswordComplexity
            {
                ID = ID,
                Name = Name,
                MinimumLengthCount = Length,
                MinimumLowerCaseCount = IncludeLowerCase ? LowerCaseMin : 0,
                MinimumUpperCaseCount = IncludeUpperCase ? UpperCaseMin : 0,
                MinimumNumericCount = IncludeDigits ? DigitsMin : 0,
                MinimumSymbolCount = IncludeSpecialChar ? SpecialCharMin : 0
            };
        }
    }
}
