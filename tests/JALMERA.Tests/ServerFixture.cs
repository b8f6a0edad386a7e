using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Xunit;

namespace JALMERA.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and points the clients at it before any
    /// client is made.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            Environment.SetEnvironmentVariable("JALMERA_SERVER_URL", url);
            Server = new JalmeraServer.Server(url, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            Server.Start();
        }

        public JalmeraServer.Server Server { get; }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
