// Stand-in for ValueCommandLineOption of the maker's Daldevel.Utils library: a switch with a value (/host:server, /host server, /datasource:ID).
using System;
using System.Collections.Generic;

namespace Daldevel.Utils.CommandLine
{
    public class ValueCommandLineOption : BaseCommandLineOption
    {
        #region Variables
        private readonly List<string> values = new List<string>();
        #endregion

        #region Constructor
        public ValueCommandLineOption(params string[] switches)
            : base(switches)
        {
        }
        #endregion

        #region Properties
        public string[] Values => this.values.ToArray();
        #endregion

        #region Methods
        public override int Match(string argument)
        {
            var best = -1;
            foreach (var name in this.Switches)
            {
                if (!argument.StartsWith(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                var rest = argument.Substring(name.Length);
                if (rest.Length == 0 || name.EndsWith(":") || rest[0] == ':' || rest[0] == '=')
                {
                    best = Math.Max(best, name.Length);
                }
            }

            return best;
        }

        public override bool Accept(string argument, int matchLength, string nextArgument)
        {
            this.Found = true;
            var rest = argument.Substring(matchLength);
            if (rest.Length > 0)
            {
                if (rest[0] == ':' || rest[0] == '=')
                {
                    rest = rest.Substring(1);
                }

                this.values.Add(rest);
                return false;
            }

            if (nextArgument != null && !CommandLineManager.IsSwitch(nextArgument))
            {
                this.values.Add(nextArgument);
                return true;
            }

            return false;
        }

        public override void Reset()
        {
            base.Reset();
            this.values.Clear();
        }
        #endregion
    }
}
