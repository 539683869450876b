using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password template of the data source: the length and the least counts of characters of each kind of the passwords it asks for.
    /// </summary>
    [Serializable]
    public class PasswordConfiguration
    {
        #region Properties
        public string CustomCharacters { get; set; }

        public int CustomCharactersMin { get; set; }

        public int DigitsMin { get; set; }

        public string ExcludeCharacters { get; set; }

        public string ID { get; set; } = Guid.NewGuid().ToString();

        public bool IncludeDigits { get; set; }

        public bool IncludeLowerCase { get; set; }

        public bool IncludeSpecialChar { get; set; }

        public bool IncludeUpperCase { get; set; }

        public int Length { get; set; }

        public int LowerCaseMin { get; set; }

        public PasswordGeneratorMode Mode { get; set; }

        public string Name { get; set; }

        public int Symbols { get; set; }

        public int UpperCaseMin { get; set; }
        #endregion

        #region Methods
        public PasswordComplexity ToComplexity()
        {
            return new PasswordComplexity
            {
                MinimumLengthCount = this.Length,
                MinimumLowerCaseCount = this.LowerCaseMin,
                MinimumUpperCaseCount = this.UpperCaseMin,
                MinimumNumericCount = this.DigitsMin,
                MinimumSymbolCount = this.Symbols
            };
        }
        #endregion
    }
}
