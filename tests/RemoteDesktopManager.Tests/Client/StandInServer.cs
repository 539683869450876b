using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The stand-in password-manager server of stubs/PasswordManagerServer, started as its README says on a free port of 127.0.0.1
    /// with its items.json; disposing it stops it.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "stubs", "PasswordManagerServer", "server.py")))
            {
                folder = folder.Parent;
            }

            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(folder.FullName, "stubs", "PasswordManagerServer", "server.py") + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            this.process = Process.Start(start);
            this.process.ErrorDataReceived += (sender, args) => { };
            this.process.BeginErrorReadLine();
            this.process.StandardOutput.ReadLine();
            this.Url = "http://127.0.0.1:" + port;
        }

        public string Url { get; }

        public void Dispose()
        {
            if (!this.process.HasExited)
            {
                this.process.Kill();
            }

            this.process.WaitForExit();
            this.process.Dispose();
        }
    }
}
