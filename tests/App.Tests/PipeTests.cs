/*
 * Drives a running account service through its named pipe, one request per connection through
 * ServiceHost.Call unless a test holds a connection itself. Each test starts its own ServiceHost,
 * so pipe name, data folder and settings are new for every test. The CloudFixture instance is
 * shared by every test in the class and supplies a cloud server URL and sign-in tokens. The tests
 * cover hash data before and after sign-in, across a restart and after logout, the negotiation
 * messages of Process, several requests on one connection, callback pipes, and the exit codes the
 * process gives at start and stop.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading.Tasks;
using App.Pipe.Protocol;
using Google.Protobuf;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The pipe jobs through a started service, and the start's own rules.
    /// </summary>
    public class PipeTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// Shared by the class; only the sign-in test uses it, for the base URL seeded as region SG
        /// and for new accounts.
        /// </summary>
        private readonly CloudFixture _cloud;

        public PipeTests(CloudFixture cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void NoneAccountHashDataIsStableForTheInstallation()
        {
            using var service = new ServiceHost();
            // Both calls reach the same running process and data folder, so equal bytes show the
            // value is kept rather than drawn anew per call.
            var first = service.Call(TargetFunction.GetNoneAccountHashData, new PipeRequest { Length = 16 });
            var second = service.Call(TargetFunction.GetNoneAccountHashData, new PipeRequest { Length = 16 });

            Assert.True(first.Ok);
            Assert.Equal(16, first.Data.Length);
            Assert.Equal(first.Data, second.Data);
        }

        [Fact]
        public void AccountHashDataAndPeerTypeFollowTheSignedInAccount()
        {
            // Only this test seeds a cloud URL; the others run with empty BaseUrls.
            using var service = new ServiceHost(_cloud.Server.BaseUrl);
            // Before any sign-in, the account-bound calls report failure through Ok instead of
            // returning empty data.
            Assert.False(service.Call(TargetFunction.GetAccountHashData, new PipeRequest { Length = 16 }).Ok);
            Assert.False(service.Call(TargetFunction.IsReady).Ok);

            string userId = "user-" + Guid.NewGuid().ToString("N");
            // NewAccount sets up userId on the fixture's server, and its result is passed to Login
            // as the access token.
            service.Login(_cloud.NewAccount(userId));
            Assert.Equal(userId, service.Call(TargetFunction.GetAccountId).Text);
            var own = service.Call(TargetFunction.GetAccountHashData, new PipeRequest { Length = 16 }).Data;
            Assert.Equal(16, own.Length);

            // Asks the service how the given hash data compares with the current account, and
            // returns the enum value it answers with.
            int PeerType(ByteString data) => service.Call(TargetFunction.ParsePeerAccountTypeByData, new PipeRequest { Data = data }).Value;
            Assert.Equal((int)Account.PeerAccountType.SameAccount, PeerType(own));
            // Sixteen zero bytes have the right length but match no account, while empty data is
            // not accepted as a hash at all.
            Assert.Equal((int)Account.PeerAccountType.DifferentAccount, PeerType(ByteString.CopyFrom(new byte[16])));
            Assert.Equal((int)Account.PeerAccountType.InvalidAccount, PeerType(ByteString.Empty));

            // Logged out the cached account still answers, until Logout removes it.
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
            // Stop, then Start with the same settings and data folder, so only what the service
            // kept on disk reaches the new process.
            service.Restart();
            Assert.Equal(own, service.Call(TargetFunction.GetAccountHashData, new PipeRequest { Length = 16 }).Data);
            Assert.Equal((int)Account.PeerAccountType.SameAccount, PeerType(own));
            Assert.True(service.Call(TargetFunction.Logout).Ok);
            Assert.False(service.Call(TargetFunction.GetAccountHashData, new PipeRequest { Length = 16 }).Ok);
            Assert.False(service.Call(TargetFunction.IsReady).Ok);
            // After logout, the hash that was the account's own counts as another account's.
            Assert.Equal((int)Account.PeerAccountType.DifferentAccount, PeerType(own));
        }

        [Fact]
        public void BuildOffersBothVersionsAndUnknownSessionsHaveNoResult()
        {
            using var service = new ServiceHost();
            // The reply data is UTF-8 JSON; op 0 with both versions listed is what the service
            // sends to open session s.
            var version = JsonDocument.Parse(service.Call(TargetFunction.Build, new PipeRequest { SessionId = "s" }).Data.ToByteArray()).RootElement;
            Assert.Equal(0, version.GetProperty("op").GetInt32());
            Assert.Equal("[256,512]", version.GetProperty("ver").GetRawText());

            var result = service.Call(TargetFunction.GetSessionResult, new PipeRequest { SessionId = "unknown" });
            Assert.False(result.Ok);
            // Even a failed lookup carries a Value, here DifferentAccount.
            Assert.Equal((int)Account.PeerAccountType.DifferentAccount, result.Value);
        }

        [Fact]
        public void MalformedOrUnexpectedMessagesFail()
        {
            using var service = new ServiceHost();
            // None of these is a usable message: no op, not JSON, an op of the wrong type, and two
            // numeric ops that must fail.
            foreach (var message in new[] { "{\"ver\":[512]}", "not json", "{\"op\":\"x\"}", "{\"op\":999}", "{\"op\":200}" })
            {
                var reply = service.Process("s", ByteString.CopyFromUtf8(message));
                // Ok only says the pipe call was handled; the outcome of the negotiation is in
                // Status.
                Assert.True(reply.Ok, message);
                Assert.Equal((int)Account.NegotiateStatus.Failed, reply.Status);
            }
            // No common version: the failure carries a ServerAlert with ProtocolVersionMismatch.
            var alert = service.Process("s", ByteString.CopyFromUtf8("{\"op\":0,\"ver\":[768]}"));
            Assert.Equal((int)Account.NegotiateStatus.Failed, alert.Status);
            // Spaces are stripped so the comparison does not depend on how the service formats its
            // JSON.
            Assert.Equal("{\"op\":3,\"error\":2}", alert.Data.ToStringUtf8().Replace(" ", ""));
            // Not signed in and nothing cached: the client side fails instead of sending nothing.
            var noKey = service.Process("c", ByteString.CopyFromUtf8("{\"op\":1,\"ver\":512}"));
            Assert.Equal((int)Account.NegotiateStatus.Failed, noKey.Status);
        }

        [Fact]
        public void OneConnectionCarriesSeveralRequestsAndUnknownFunctionsAreAnswered()
        {
            using var service = new ServiceHost();
            // A connection held by the test itself, unlike Call, which opens a new one per
            // request.
            using var pipe = new NamedPipeClientStream(".", service.PipeName, PipeDirection.InOut);
            pipe.Connect(10000);
            // 42 is not a TargetFunction value, so the service answers with an error whose text
            // names the number.
            var unknown = ServiceHost.Exchange(pipe, new PipeRequest { Function = 42 });
            Assert.False(unknown.Ok);
            Assert.Contains("42", unknown.Error);
            // The same stream still works after the error reply, so the service goes on reading a
            // connection after an unknown function.
            Assert.True(ServiceHost.Exchange(pipe, new PipeRequest { Function = (int)TargetFunction.GetNoneAccountHashData, Length = 8 }).Ok);
        }

        [Fact]
        public void RegisteredCallbackPipeIsConnected()
        {
            using var service = new ServiceHost();
            string name = "dsf-callback-" + Guid.NewGuid().ToString("N");
            // The test owns the server end and starts waiting before registration, so the
            // service's connect finds a listener.
            using var callback = new NamedPipeServerStream(name, PipeDirection.InOut);
            var connected = callback.WaitForConnectionAsync();
            Assert.True(service.Call(TargetFunction.RegisterAccountCallback, new PipeRequest { PipeName = name }).Ok);
            Assert.True(connected.Wait(5000));
            // A name no server listens on makes registration fail rather than hang or succeed.
            Assert.False(service.Call(TargetFunction.RegisterAccountCallback, new PipeRequest { PipeName = name + "-missing" }).Ok);
        }

        [Fact]
        public void StartChecksArgumentsAndSingleInstanceAndStopsCleanly()
        {
            // An argument the service does not accept ends it at once.
            var bad = ServiceHost.Run("--verbose");
            Assert.True(bad.WaitForExit(20000));
            // On Unix an exit status arrives as 0–255, so casting through sbyte turns, for
            // example, 255 back into -1 before it is compared with ExitCode values.
            Assert.Equal((int)ExitCode.ErrorParams, (int)(sbyte)bad.ExitCode);

            using var service = new ServiceHost();
            // Same settings file as the running service, so the second process finds an instance
            // already running.
            var second = ServiceHost.Run("--config", service.ConfigPath);
            Assert.True(second.WaitForExit(20000));
            Assert.Equal((int)ExitCode.MultiProcesses, (int)(sbyte)second.ExitCode);
            // SIGTERM leads to a normal exit; Dispose then finds the process ended and only
            // removes the data folder.
            Assert.Equal((int)ExitCode.NormalExit, service.Stop());
        }
    }
}
