using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager.Kernel;
using Renci.SshNet;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Opens an SSH shell entry; in silent mode its command line is run on the host without a terminal.
    /// </summary>
    public class NativeSshShellConnector : Connector
    {
        #region Constants
        private const int DefaultPort = 22;
        #endregion

        #region Constructors
        public NativeSshShellConnector(ConnectionTypeDescriptor descriptor)
            : base(descriptor)
        {
        }
        #endregion

        #region Methods
        public override void Connect(Connection connection)
        {
            if (!connection.Terminal.SilentMode || string.IsNullOrWhiteSpace(connection.CommandLine))
            {
                base.Connect(connection);
                return;
            }

            var thread = new Thread(() => this.RunCommandLine(connection))
            {
                IsBackground = true,
                Name = "SSH " + connection.Name,
            };
            thread.Start();
        }

        /// <summary>
        /// Runs each line of the entry's command line on its host and logs what the commands answer.
        /// </summary>
        public void RunCommandLine(Connection connection)
        {
            var terminal = connection.Terminal;
            try
            {
                var port = terminal.HostPort > 0 ? terminal.HostPort : DefaultPort;
                var connectionInfo = new ConnectionInfo(terminal.Host, port, terminal.Username, this.GetAuthenticationMethods(connection).ToArray());
                using (var client = new SshClient(connectionInfo))
                {
                    client.Connect();
                    var output = new StringBuilder();
                    foreach (var line in connection.CommandLine.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        using (var command = client.RunCommand(line))
                        {
                            output.AppendLine(command.Result);
                            if (command.ExitStatus != 0)
                            {
                                output.AppendLine(command.Error);
                            }
                        }
                    }

                    client.Disconnect();
                    LogService.LogInfo(string.Format("{0} ({1}): {2}", connection.Name, terminal.Host, output));
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
            }
        }

        private List<AuthenticationMethod> GetAuthenticationMethods(Connection connection)
        {
            var terminal = connection.Terminal;
            var methods = new List<AuthenticationMethod>();
            PrivateKeyFile keyFile = null;
            if (!string.IsNullOrEmpty(terminal.PrivateKeyData))
            {
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(terminal.PrivateKeyData));
                keyFile = string.IsNullOrEmpty(terminal.PrivateKeyPassPhrase) ? new PrivateKeyFile(stream) : new PrivateKeyFile(stream, terminal.PrivateKeyPassPhrase);
            }
            else if (!string.IsNullOrEmpty(terminal.PrivateKeyFileName) && File.Exists(terminal.PrivateKeyFileName))
            {
                keyFile = string.IsNullOrEmpty(terminal.PrivateKeyPassPhrase) ? new PrivateKeyFile(terminal.PrivateKeyFileName) : new PrivateKeyFile(terminal.PrivateKeyFileName, terminal.PrivateKeyPassPhrase);
            }

            if (keyFile != null)
            {
                methods.Add(new PrivateKeyAuthenticationMethod(terminal.Username, keyFile));
            }

            if (!string.IsNullOrEmpty(terminal.Password))
            {
                methods.Add(new PasswordAuthenticationMethod(terminal.Username, terminal.Password));
            }

            if (methods.Count == 0)
            {
                methods.Add(new NoneAuthenticationMethod(terminal.Username));
            }

            return methods;
        }
        #endregion
    }
}
