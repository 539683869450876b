using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A stand-in server of stubs/ started for a test on a free port of 127.0.0.1, as the README says: the password-manager server
    /// over its items.json, or the Daldevel Server stand-in over a data file that the test writes first; disposing it stops the
    /// server and deletes that file. The Hub stand-in creates its data file itself.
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
            : this(new ProcessStartInfo("python3", $"\"{Find(Path.Combine("stubs", folder, "server.py"))}\" " + (mode == null ? "0" : $"{mode} 0 \"{dataFile}\"")), dataFile)
        {
        }

        private StandInServer(ProcessStartInfo start, string dataFile)
        {
            this.DataFile = dataFile;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            this.process = Process.Start(start);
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

        /// <summary>
        /// The Hub and sign-in stand-in (stubs/DaldevelHubServer, built with the tests), over a new Hub that it creates in its data file.
        /// </summary>
        public static StandInServer Hub()
        {
            var dataFile = Path.Combine(Path.GetTempPath(), "rdm-standin-" + Guid.NewGuid() + ".json");
            return new StandInServer(new ProcessStartInfo("mono", $"\"{Find("stubs/DaldevelHubServer/bin/Release/net48/DaldevelHubServer.exe", "stubs/DaldevelHubServer/bin/Debug/net48/DaldevelHubServer.exe")}\" 0 \"{dataFile}\""), dataFile);
        }

        /// <summary>
        /// The first of the files (paths from the repository's root) found in a folder above the tests.
        /// </summary>
        private static string Find(params string[] files)
        {
            for (var folder = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location); folder != null; folder = Path.GetDirectoryName(folder))
            {
                foreach (var file in files)
                {
                    if (File.Exists(Path.Combine(folder, file)))
                    {
                        return Path.Combine(folder, file);
                    }
                }
            }

            throw new FileNotFoundException(files[0]);
        }

        private static string WriteDataFile(JObject data)
        {
            var file = Path.Combine(Path.GetTempPath(), "rdm-standin-" + Guid.NewGuid() + ".json");
            File.WriteAllText(file, data.ToString());
            return file;
        }
    }
}
