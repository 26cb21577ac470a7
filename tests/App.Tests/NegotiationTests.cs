using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using App.Pipe.Protocol;
using Google.Protobuf;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Session-key negotiation between two services of one account, relayed through their pipes.
    /// </summary>
    public class NegotiationTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture _cloud;

        public NegotiationTests(CloudFixture cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// Relays the messages from the client's first one until both sides are done; returns the
        /// op codes that went over the wire and both session results.
        /// </summary>
        internal static (List<int> Ops, PipeResponse Client, PipeResponse Server) Negotiate(ServiceHost client, ServiceHost server, ByteString clientVersion = null)
        {
            string clientSession = Guid.NewGuid().ToString(), serverSession = Guid.NewGuid().ToString();
            // Without a forced opening message the client builds its own first message for its
            // session; a given one skips Build and goes straight to the server.
            var message = clientVersion ?? client.Call(TargetFunction.Build, new PipeRequest { SessionId = clientSession }).Data;
            var ops = new List<int>();
            var sides = new[] { (Host: server, Session: serverSession), (Host: client, Session: clientSession) };
            // Turn 0 hands the message to the server and turn 1 to the client, flipping by XOR
            // each round, and an empty reply ends the exchange. For 0,1,200,201,202,203,204 that
            // is server, client, server, client, server, client, server.
            for (int turn = 0; !message.IsEmpty; turn ^= 1)
            {
                ops.Add(JsonDocument.Parse(message.ToByteArray()).RootElement.GetProperty("op").GetInt32());
                // The longest expected run has 7 messages, so reaching 12 is treated as a loop.
                Assert.True(ops.Count < 12, "negotiation does not end");
                var reply = sides[turn].Host.Process(sides[turn].Session, message);
                Assert.True(reply.Status != (int)Account.NegotiateStatus.Failed, $"negotiation failed after ops {string.Join(",", ops)}: {reply.Data.ToStringUtf8()}");
                message = reply.Data;
            }
            return (ops, client.Call(TargetFunction.GetSessionResult, new PipeRequest { SessionId = clientSession }),
                server.Call(TargetFunction.GetSessionResult, new PipeRequest { SessionId = serverSession }));
        }

        private ServiceHost LoggedIn(string token)
        {
            var service = new ServiceHost(_cloud.Server.BaseUrl);
            Assert.True(JsonDocument.Parse(service.Login(token).Text).RootElement.GetProperty("valid").GetBoolean());
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
            return service;
        }

        private static void AssertSameKey((List<int> Ops, PipeResponse Client, PipeResponse Server) result)
        {
            Assert.True(result.Client.Ok && result.Server.Ok);
            Assert.Equal(32, result.Client.Data.Length);
            Assert.Equal(result.Client.Data, result.Server.Data);
            Assert.Equal((int)Account.PeerAccountType.SameAccount, result.Client.Value);
            Assert.Equal((int)Account.PeerAccountType.SameAccount, result.Server.Value);
        }

        [Fact]
        public void TwoServicesOfOneAccountAgreeOnASessionKeyOnlineOfflineAndAfterRestart()
        {
            string token = _cloud.NewAccount();
            using var a = LoggedIn(token);
            using var b = LoggedIn(token);

            // V0200 online: full key exchange, then the cached key is reused.
            var first = Negotiate(a, b);
            AssertSameKey(first);
            // A full V0200 exchange takes seven messages; once the key is cached, 202 and 203 are
            // skipped.
            Assert.Equal(new[] { 0, 1, 200, 201, 202, 203, 204 }, first.Ops);
            var cached = Negotiate(a, b);
            AssertSameKey(cached);
            Assert.Equal(new[] { 0, 1, 200, 201, 204 }, cached.Ops);

            // V0100 online, when the client offers only 0x0100.
            var v0100 = Negotiate(a, b, ByteString.CopyFromUtf8("{\"op\":0,\"ver\":[256]}"));
            AssertSameKey(v0100);
            Assert.Equal(new[] { 0, 1, 100, 101, 102, 103, 104 }, v0100.Ops);

            // After a restart both are offline: the account cache, the device key and the
            // session cache survive.
            a.Restart();
            b.Restart();
            // After the restart the account id is empty, yet IsReady succeeds from the caches, and
            // negotiation takes the short cached path again.
            Assert.Equal("", a.Call(TargetFunction.GetAccountId).Text);
            Assert.True(a.Call(TargetFunction.IsReady).Ok);
            var offline = Negotiate(a, b);
            AssertSameKey(offline);
            Assert.Equal(new[] { 0, 1, 200, 201, 204 }, offline.Ops);
            AssertSameKey(Negotiate(a, b, ByteString.CopyFromUtf8("{\"op\":0,\"ver\":[256]}")));
        }
    }
}
