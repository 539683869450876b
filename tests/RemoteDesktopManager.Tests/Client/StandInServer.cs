using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A stand-in server of stubs/DaldevelServers/server.py started for a test on a free port of 127.0.0.1, over a data file
    /// that the test writes first; disposing it stops the server and deletes the file.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public StandInServer(string mode, JObject data)
        {
            this.DataFile = Path.Combine(Path.GetTempPath(), "rdm-standin-" + Guid.NewGuid() + ".json");
            File.WriteAllText(this.DataFile, data.ToString());
            var script = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
            while (!File.Exists(Path.Combine(script, "stubs", "DaldevelServers", "server.py")))
            {
                script = Path.GetDirectoryName(script);
            }

            this.process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(script, "stubs", "DaldevelServers", "server.py")}\" {mode} 0 \"{this.DataFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            this.Url = this.process.StandardOutput.ReadLine().Substring("listening on ".Length).TrimEnd('/');
            new System.Threading.Thread(() => this.process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public string DataFile { get; }

        public string Url { get; }

        /// <summary>
        /// The data file as the server now holds it.
        /// </summary>
        public JObject Data => JObject.Parse(File.ReadAllText(this.DataFile));

        public void Dispose()
        {
            this.process.Kill();
            this.process.WaitForExit();
            File.Delete(this.DataFile);
        }
    }
}
