// Stand-in for CommandLineManager of the maker's Daldevel.Utils library: parses the program's arguments against the registered switches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils.CommandLine
{
    public class CommandLineManager
    {
        #region Variables
        private readonly List<BaseCommandLineOption> options = new List<BaseCommandLineOption>();
        #endregion

        #region Properties
        /// <summary>
        /// Written to the console when the arguments hold an unknown switch.
        /// </summary>
        public string DefaultMessage { get; set; }

        public BaseCommandLineOption[] Options => this.options.ToArray();
        #endregion

        #region Methods
        public static bool IsSwitch(string argument)
        {
            return !string.IsNullOrEmpty(argument) && (argument[0] == '/' || argument[0] == '-');
        }

        public BaseCommandLineOption GetCommandLineOptionBySwitch(string name)
        {
            return this.options.FirstOrDefault(o => o.HasSwitch(name));
        }

        /// <summary>
        /// Reads the arguments; true when each one was a registered switch (or its value).
        /// </summary>
        public bool Process(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return false;
            }

            var valid = true;
            for (var i = 0; i < args.Length; i++)
            {
                var argument = (args[i] ?? string.Empty).TrimStart('/', '-');
                BaseCommandLineOption option = null;
                var length = -1;
                foreach (var candidate in this.options)
                {
                    var match = candidate.Match(argument);
                    if (match > length)
                    {
                        length = match;
                        option = candidate;
                    }
                }

                if (option == null)
                {
                    valid = false;
                    continue;
                }

                var next = i + 1 < args.Length ? args[i + 1] : null;
                if (option.Accept(argument, length, next))
                {
                    i++;
                }
            }

            if (!valid && !string.IsNullOrEmpty(this.DefaultMessage))
            {
                Console.WriteLine(this.DefaultMessage);
            }

            return valid;
        }

        public void RegisterCommandLineSwitch(BaseCommandLineOption option)
        {
            this.options.RemoveAll(o => o.Switches.Any(option.HasSwitch));
            this.options.Add(option);
        }

        /// <summary>
        /// Forgets the registered switches and what they read.
        /// </summary>
        public void Reset()
        {
            foreach (var option in this.options)
            {
                option.Reset();
            }

            this.options.Clear();
        }
        #endregion
    }
}
