using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daldevel.NativeSessions;
using Xunit;

namespace RemoteDesktopManager.Tests.NativeSessions
{
    public class RDPSessionTests
    {
        [Fact]
        public void ConnectsRunsAndDisconnects()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var session = new RDPSession
                {
                    Configuration = new RDPConfiguration { Host = "127.0.0.1", Port = port },
                    Width = 1023,
                    Height = 768,
                };
                var completed = new ManualResetEventSlim();
                session.OnDisconnectionCompleted = completed.Set;

                var result = session.Connect();

                Assert.True(result.Succesful);
                Assert.Equal(1024, session.Width);
                Assert.NotNull(session.MemoryBuffer);

                session.StartUpdateProcess();
                Assert.True(session.IsRunning);
                session.Disconnect();

                Assert.True(completed.Wait(5000));
                Assert.False(session.IsRunning);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void UnreachableHostFailsWithItsErrorCode()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var session = new RDPSession
            {
                Configuration = new RDPConfiguration { Host = "127.0.0.1", Port = port },
                Width = 800,
                Height = 600,
            };

            var result = session.Connect();

            Assert.False(result.Succesful);
            Assert.NotEqual(0, result.ErrorCode);
            Assert.NotEqual(int.MaxValue, result.ErrorCode);
        }
    }
}
