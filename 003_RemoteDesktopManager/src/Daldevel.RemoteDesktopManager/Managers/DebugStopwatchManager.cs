using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Times a block of code and writes its duration to the debug trace when the block ends.
    /// </summary>
    public static class DebugStopwatchManager
    {
        #region Fields
        [ThreadStatic]
        private static int depth;
        #endregion

        #region Methods
        public static DebugStopwatch Create(string name)
        {
            return new DebugStopwatch(name);
        }

        /// <summary>
        /// A stopwatch that times the block it is used for; none when not enabled.
        /// </summary>
        public static DebugStopwatch Create(string name, bool enabled)
        {
            return enabled ? new DebugStopwatch(name) : null;
        }

        /// <summary>
        /// A stopwatch that times the block it is used for, when enabled and the profiler records this level.
        /// </summary>
        public static DebugStopwatch Create(string name, bool enabled, ProfilerLevel level)
        {
            return enabled && ProfileService.IsProfilerLevel(level) ? new DebugStopwatch(name) : null;
        }

        public static string IndentMessage(string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            return new string(' ', depth * 2) + text;
        }
        #endregion

        #region Nested types
        public sealed class DebugStopwatch : IDisposable
        {
            private readonly string name;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public DebugStopwatch(string name)
            {
                this.name = name;
                depth++;
            }

            public int Count { get; set; }

            public void Dispose()
            {
                this.stopwatch.Stop();
                depth = Math.Max(0, depth - 1);
                Trace.WriteLine(this.Count > 0
                    ? string.Format("{0}: {1} ms ({2})", this.name, this.stopwatch.ElapsedMilliseconds, this.Count)
                    : string.Format("{0}: {1} ms", this.name, this.stopwatch.ElapsedMilliseconds));
            }
        }
        #endregion
    }
}
