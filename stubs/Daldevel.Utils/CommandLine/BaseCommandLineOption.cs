// Stand-in for BaseCommandLineOption of the maker's Daldevel.Utils library: a command-line switch, known by one or more names.
using System;
using System.Linq;

namespace Daldevel.Utils.CommandLine
{
    public abstract class BaseCommandLineOption
    {
        #region Constructor
        protected BaseCommandLineOption(params string[] switches)
        {
            this.Switches = switches ?? new string[0];
        }
        #endregion

        #region Properties
        public bool Found { get; protected set; }

        public string[] Switches { get; }
        #endregion

        #region Methods
        public bool HasSwitch(string name)
        {
            return this.Switches.Any(s => string.Equals(s, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The length of the switch name that the argument (without its leading / or -) starts with, or -1.
        /// </summary>
        public abstract int Match(string argument);

        /// <summary>
        /// Takes the argument; returns true when it also took the next one as its value.
        /// </summary>
        public abstract bool Accept(string argument, int matchLength, string nextArgument);

        public virtual void Reset()
        {
            this.Found = false;
        }
        #endregion
    }
}
