using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A stand-in server of stubs/ started for a test on a free port of 127.0.0.1, as the README says: the password-manager server
    /// over its items.json, or the Daldevel Server stand-in over a data file that the test writes first; disposing it stops the
    /// server and deletes that file.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public StandInServer()
            : this("PasswordManagerServer", null, null)
        {
        }

        public StandInServer(string mode, JObject data)
            : this("DaldevelServers", mode, WriteDataFile(data))
        {
        }

        private StandInServer(string folder, string mode, string dataFile)
        {
            this.DataFile = dataFile;
            var arguments = mode == null ? "0" : $"{mode} 0 \"{dataFile}\"";
            var script = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
            while (!File.Exists(Path.Combine(script, "stubs", folder, "server.py")))
            {
                script = Path.GetDirectoryName(script);
            }

            this.process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(script, "stubs", folder, "server.py")}\" {arguments}")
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
            if (!this.process.HasExited)
            {
                this.process.Kill();
            }

            this.process.WaitForExit();
            this.process.Dispose();
            if (this.DataFile != null)
            {
                File.Delete(this.DataFile);
            }
        }

        private static string WriteDataFile(JObject data)
        {
            var file = Path.Combine(Path.GetTempPath(), "rdm-standin-" + Guid.NewGuid() + ".json");
            File.WriteAllText(file, data.ToString());
            return file;
        }
    }
}
