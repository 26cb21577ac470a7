using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json;
using System.Threading;
using App.Pipe.Protocol;
using Google.Protobuf;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The cloud jobs through the pipe, against the stand-in.
    /// </summary>
    public class CloudTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture _cloud;

        public CloudTests(CloudFixture cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// Login replies carry the user info as JSON text; the tests read valid, ssoId, userName,
        /// country, avatar and errorMsg from its root object.
        /// </summary>
        private static JsonElement UserInfo(PipeResponse response) => JsonDocument.Parse(response.Text).RootElement;

        [Fact]
        public void LoginReturnsTheUserJoinsTheTrustRingAndASecondLoginKeepsIt()
        {
            using var service = new ServiceHost(_cloud.Server.BaseUrl);
            string userId = "user-" + Guid.NewGuid().ToString("N");
            string token = _cloud.NewAccount(userId);
            // The fixture is shared with the other tests of the class, so earlier trust-ring joins
            // are counted first and only the increase is asserted.
            int joins = _cloud.CountRequests("POST /publicKey/accessToken");

            var user = UserInfo(service.Login(token));
            Assert.True(user.GetProperty("valid").GetBoolean());
            Assert.Equal(userId, user.GetProperty("ssoId").GetString());
            Assert.Equal("Test User", user.GetProperty("userName").GetString());
            Assert.Equal("DE", user.GetProperty("country").GetString());
            Assert.Equal("https://avatar.local/a.png", user.GetProperty("avatar").GetString());
            Assert.True(service.Call(TargetFunction.IsReady).Ok);

            Assert.True(UserInfo(service.Login(token)).GetProperty("valid").GetBoolean());
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
            // Two logins with the same token add exactly one join, so the second login must not
            // post the access token again.
            Assert.Equal(joins + 1, _cloud.CountRequests("POST /publicKey/accessToken"));

            Assert.True(service.Call(TargetFunction.Logout).Ok);
            // After logout the account id comes back as an empty string, not as a failed call, and
            // IsReady fails.
            Assert.Equal("", service.Call(TargetFunction.GetAccountId).Text);
            Assert.False(service.Call(TargetFunction.IsReady).Ok);
        }

        [Fact]
        public void AnAccountWithoutAvatarLogsIn()
        {
            using var service = new ServiceHost(_cloud.Server.BaseUrl);
            var user = UserInfo(service.Login(_cloud.NewAccount(avatar: null)));
            Assert.True(user.GetProperty("valid").GetBoolean());
            // Assert.Equal with "" proves the property is an empty string: a JSON null would make
            // GetString return null and fail the check.
            Assert.Equal("", user.GetProperty("avatar").GetString());
        }

        [Fact]
        public void RejectedTokenLogsOutAndCallsTheRegisteredPipe()
        {
            using var service = new ServiceHost(_cloud.Server.BaseUrl);
            string token = _cloud.NewAccount();
            service.Login(token);
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
            string name = "dsf-callback-" + Guid.NewGuid().ToString("N");
            // The test is the pipe server here; the service connects to this name as a client once
            // RegisterAccountCallback runs, and the 5-second wait on connected checks that.
            using var callback = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var connected = callback.WaitForConnectionAsync();
            Assert.True(service.Call(TargetFunction.RegisterAccountCallback, new PipeRequest { PipeName = name }).Ok);
            Assert.True(connected.Wait(5000));

            // A new server-side negotiation checks the token in the background.
            _cloud.Server.RevokeToken(token);
            // An op 0 message offering ver 512 (0x0200) is a client's opening message, so on
            // session "s" this service acts as the negotiating server and checks the revoked token
            // in the background.
            service.Process("s", ByteString.CopyFromUtf8("{\"op\":0,\"ver\":[512]}"));
            var received = new byte[1];
            // The service reports the forced logout by writing a single byte of value 1 to the
            // registered pipe; the background check gets up to 10 seconds to do so.
            Assert.True(callback.ReadAsync(received).AsTask().Wait(10000));
            Assert.Equal(1, received[0]);
            Assert.Equal("", service.Call(TargetFunction.GetAccountId).Text);
            Assert.False(service.Call(TargetFunction.IsReady).Ok);

            // Logging in again with the rejected token reports it.
            var user = UserInfo(service.Login(token));
            Assert.False(user.GetProperty("valid").GetBoolean());
            Assert.Equal("AuthLoginTokenInvalid", user.GetProperty("errorMsg").GetString());
        }

        [Fact]
        public void FailedLoginsAnswerWithTheErrorOrTheCachedAccount()
        {
            using var service = new ServiceHost(_cloud.Server.BaseUrl);
            // An empty token is rejected before the cloud is asked, with this exact error text.
            Assert.Equal("access token or url is null or empty", UserInfo(service.Login("")).GetProperty("errorMsg").GetString());

            string userId = "user-" + Guid.NewGuid().ToString("N");
            service.Login(_cloud.NewAccount(userId));
            Assert.True(service.Call(TargetFunction.IsReady).Ok);

            // The cloud becomes unreachable: the cached account still answers for its own SsoId.
            File.WriteAllText(service.ConfigPath, File.ReadAllText(service.ConfigPath).Replace(_cloud.Server.BaseUrl, "http://127.0.0.1:1"));
            service.Restart();
            // The token is unknown, but the SsoId matches the cached account, so the login is
            // answered as valid with CacheHit; a different SsoId fails with some non-empty error.
            var cached = UserInfo(service.Login("other-token", userId));
            Assert.True(cached.GetProperty("valid").GetBoolean());
            Assert.Equal("CacheHit", cached.GetProperty("errorMsg").GetString());
            var unreachable = UserInfo(service.Login("other-token", "someone-else"));
            Assert.False(unreachable.GetProperty("valid").GetBoolean());
            Assert.False(string.IsNullOrEmpty(unreachable.GetProperty("errorMsg").GetString()));
            // Even after a cache hit the service is not ready.
            Assert.False(service.Call(TargetFunction.IsReady).Ok);
        }
    }

    /// <summary>
    /// Jobs that need a cloud of their own: the request order and the clock are checked.
    /// </summary>
    public class CloudStartTests
    {
        [Fact]
        public void StartUpgradesTheCertificateThenCalibratesTheClock()
        {
            using var cloud = new CloudFixture();
            cloud.Server.ClockOffset = TimeSpan.FromDays(1);
            using var service = new ServiceHost(cloud.Server.BaseUrl);
            Assert.True(SpinWait.SpinUntil(() => cloud.CountRequests("GET /timestamp") > 0, 10000));
            // The timestamp call has already happened, yet the first recorded request is the
            // certificate upgrade, so the upgrade comes before the clock calibration.
            Assert.Equal("POST /crypto/cert/upgrade", cloud.Server.Requests.First());

            string token = cloud.NewAccount();
            // Login repeats until the timestamp sent with a user-info request is more than 12
            // hours past local time; for example, local T and cloud T+24h give T+24h, which
            // exceeds T+12h only once the offset is applied.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                service.Login(token);
                return cloud.Server.LastUserInfoTimestamp > DateTimeOffset.UtcNow.AddHours(12).ToUnixTimeMilliseconds();
            }, 10000));
        }

        [Fact]
        public void AnUnreachableCloudDuringAHandshakeLeavesTheServiceRunning()
        {
            using var cloud = new CloudFixture();
            using var service = new ServiceHost(cloud.Server.BaseUrl);
            service.Login(cloud.NewAccount());
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
            // With the cloud stopped after login, the background token check of the next handshake
            // can only fail.
            cloud.Server.Stop();

            // The server side checks the token in the background; the failed call is logged.
            var reply = service.Process("s", ByteString.CopyFromUtf8("{\"op\":0,\"ver\":[512]}"));
            // The handshake answers Continuing without waiting on the cloud. A second later the
            // service is still ready, so an unreachable cloud does not log it out the way a
            // revoked token does.
            Assert.Equal((int)Account.NegotiateStatus.Continuing, reply.Status);
            Thread.Sleep(1000);
            Assert.True(service.Call(TargetFunction.IsReady).Ok);
        }

        [Fact]
        public void WithoutSeededUrlsLoginAsksTheConfigService()
        {
            using var cloud = new CloudFixture();
            // Only the config URL is given, so login must fetch the service URLs through exactly
            // one POST /config/checkUpdate.
            using var service = new ServiceHost(configUrl: cloud.ConfigUrl);
            Assert.True(JsonDocument.Parse(service.Login(cloud.NewAccount()).Text).RootElement.GetProperty("valid").GetBoolean());
            Assert.Equal(1, cloud.CountRequests("POST /config/checkUpdate"));

            // With neither a base URL nor a config URL, login reports invalid.
            using var unconfigured = new ServiceHost();
            Assert.False(JsonDocument.Parse(unconfigured.Login(cloud.NewAccount()).Text).RootElement.GetProperty("valid").GetBoolean());
        }
    }
}
