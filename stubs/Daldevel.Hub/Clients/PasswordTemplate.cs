// Stand-in for the maker's Daldevel.Hub client library: a password template of the Hub.
using System;

namespace Daldevel.Hub.Clients
{
    public class PasswordTemplate
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int MinPasswordLength { get; set; }

        public bool LowercaseCharUsage { get; set; }

        public int? MinLowercaseLetterCount { get; set; }

        public bool UppercaseCharUsage { get; set; }

        public int? MinUppercaseLetterCount { get; set; }

        public bool DigitCharUsage { get; set; }

        public int? MinDigitCharCount { get; set; }

        public string CustomChars { get; set; }

        public int? MinCustomCharCount { get; set; }

        public string ExcludedChars { get; set; }

        public int? MinSymbolCharCount { get; set; }
    }
}
