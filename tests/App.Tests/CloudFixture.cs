using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cloud;

namespace App.Tests
{
    /// <summary>
    /// The cloud stand-in on a free port of 127.0.0.1, shared by the tests of one class; each
    /// test makes its own accounts.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        public CloudServer Server { get; } = new();

        public CloudFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server.Start(port);
        }

        public string ConfigUrl => Server.BaseUrl + "/config/checkUpdate";

        /// <summary>
        /// A new account; returns its token.
        /// </summary>
        public string NewAccount(string userId = null, string avatar = "https://avatar.local/a.png")
        {
            string token = "token-" + Guid.NewGuid().ToString("N");
            Server.AddAccount(token, userId ?? "user-" + Guid.NewGuid().ToString("N"), "Test User", "DE", avatar);
            return token;
        }

        public int CountRequests(string request) => Server.Requests.Count(p => p == request);

        public void Dispose() => Server.Stop();
    }
}
