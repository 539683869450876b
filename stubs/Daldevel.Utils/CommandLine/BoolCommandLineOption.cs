// Stand-in for BoolCommandLineOption of the maker's Daldevel.Utils library: a switch that is present or not (/close).
using System;

namespace Daldevel.Utils.CommandLine
{
    public class BoolCommandLineOption : BaseCommandLineOption
    {
        #region Constructor
        public BoolCommandLineOption(params string[] switches)
            : base(switches)
        {
        }
        #endregion

        #region Methods
        public override int Match(string argument)
        {
            foreach (var name in this.Switches)
            {
                if (string.Equals(argument, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return name.Length;
                }
            }

            return -1;
        }

        public override bool Accept(string argument, int matchLength, string nextArgument)
        {
            this.Found = true;
            return false;
        }
        #endregion
    }
}
