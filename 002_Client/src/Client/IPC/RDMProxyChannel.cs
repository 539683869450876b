using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daldevel.RemoteDesktopManager.Kernel;
using Newtonsoft.Json;
using RemoteDesktopManager.RPC;

namespace Client.IPC
{
    /// <summary>
    /// The channel between instances of the program: the first instance listens on a loopback port, written to a file in the
    /// user's configuration folder; a later instance hands its command line over to it (<see cref="IRDMProxy.Open(string[])"/>)
    /// instead of starting a second main window.
    /// </summary>
    public static class RDMProxyChannel
    {
        #region Constants
        private const string PORT_FILE_NAME = "RemoteDesktopManager.ipc";
        #endregion

        #region Variables
        private static TcpListener listener;
        #endregion

        #region Properties
        private static string PortFileName => Path.Combine(FileService.ApplicationDirectory, PORT_FILE_NAME);
        #endregion

        #region Methods
        /// <summary>
        /// Listens for the command lines of later instances and hands each to the proxy.
        /// </summary>
        public static void Listen(IRDMProxy proxy)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            File.WriteAllText(PortFileName, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            var thread = new Thread(() => Accept(listener, proxy)) { IsBackground = true, Name = nameof(RDMProxyChannel) };
            thread.Start();
        }

        /// <summary>
        /// Hands the command line to the instance that listens; false when none does.
        /// </summary>
        public static bool Send(string[] parameters)
        {
            if (!File.Exists(PortFileName) || !int.TryParse(File.ReadAllText(PortFileName), out int port))
            {
                return false;
            }

            try
            {
                using (var client = new TcpClient { ReceiveTimeout = 10000 })
                {
                    client.Connect(IPAddress.Loopback, port);
                    using (var writer = new StreamWriter(client.GetStream()))
                    using (var reader = new StreamReader(client.GetStream()))
                    {
                        writer.WriteLine(JsonConvert.SerializeObject(parameters ?? new string[0]));
                        writer.Flush();
                        return reader.ReadLine() == "OK";
                    }
                }
            }
            catch (Exception exception) when (exception is SocketException || exception is IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops listening, when the program ends: later instances start on their own.
        /// </summary>
        public static void Stop()
        {
            listener?.Stop();
            listener = null;
            File.Delete(PortFileName);
        }

        private static void Accept(TcpListener server, IRDMProxy proxy)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = server.AcceptTcpClient();
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException || exception is InvalidOperationException)
                {
                    return;
                }

                using (client)
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()))
                {
                    try
                    {
                        var parameters = JsonConvert.DeserializeObject<string[]>(reader.ReadLine() ?? "null");
                        writer.WriteLine("OK");
                        writer.Flush();
                        if (parameters == null || parameters.Length == 0)
                        {
                            proxy.Open();
                        }
                        else
                        {
                            proxy.Open(parameters);
                        }
                    }
                    catch (Exception exception) when (exception is IOException || exception is JsonException)
                    {
                        LogService.LogError(exception);
                    }
                }
            }
        }
        #endregion
    }
}
