/*
 * Tests the update helper against an HTTP server that runs on a free loopback port inside the test
 * process. The constructor starts the listener and a background loop that answers each request
 * from the routes table. Each test registers its handlers in that table before calling the helper.
 * Any path without a handler gets a 404 with an empty body, which stands in for a missing
 * endpoint. Dispose closes the listener, which ends the serving loop.
 */
using LanbetecUpdate;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Slogan.Tests
{
    /// <summary>
    /// The About window's update check and the download window's download, against a local
    /// HTTP server.
    /// </summary>
    public class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// Each test instance owns one listener, and Dispose closes it.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        /// <summary>
        /// Keys are matched exactly against the request's absolute path, such as "/v2/region", so
        /// the query string plays no part. Each handler returns the status code and the body bytes.
        /// </summary>
        private readonly Dictionary<string, Func<HttpListenerRequest, (int, byte[])>> routes = new Dictionary<string, Func<HttpListenerRequest, (int, byte[])>>();

        public UpdateCheckTests()
        {
            // Binding port 0 makes the OS pick a free port. The probe is stopped so that the
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // The serving loop is not awaited, so the constructor returns while requests are being
            // answered in the background.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener this call throws, and the catch ends the
                    // loop instead of faulting the task.
                    context = await listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                Func<HttpListenerRequest, (int, byte[])> route;
                (int status, byte[] body) = routes.TryGetValue(context.Request.Url.AbsolutePath, out route) ? route(context.Request) : (404, new byte[0]);
                context.Response.StatusCode = status;
                // The length is set before writing, so the client receives a fixed-length body.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static byte[] Json(string json) => Encoding.UTF8.GetBytes(json);

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public void UpdateInfoExistOffersOnlyANewerPackage()
        {
            string sentBody = null;
            string sentLang = null;
            // The handler records the langCode query value and the raw request body, so the
            // asserts can check what the helper sent.
            routes["/v2/queryPackage"] = request =>
            {
                sentLang = request.QueryString["langCode"];
                sentBody = new StreamReader(request.InputStream).ReadToEnd();
                return (200, Json("{\"code\":200,\"data\":{\"version\":\"3.2.0\",\"downloadUrl\":\"http://host/setup.exe\"}}"));
            };
            QueryPackageVO query = new QueryPackageVO { currentVersion = "3.1.5", language = "en", pcBrand = "Brand" };

            DetailData newer = UpdateCheckHelper.UpdateInfoExist(baseUrl + "v2/queryPackage", new Version(3, 1, 5), "en", false, query);
            // The first call, with version 3.1.5, is lower than the served 3.2.0 and gets the
            // data. The second call has an equal version and gets null, so only a strictly newer
            // version is offered.
            DetailData same = UpdateCheckHelper.UpdateInfoExist(baseUrl + "v2/queryPackage", new Version(3, 2, 0), "en", false, query);

            Assert.Equal("http://host/setup.exe", newer.downloadUrl);
            Assert.Null(same);
            Assert.Equal("en", sentLang);
            // The request body is JSON carrying the currentVersion and pcBrand fields of the query
            // object.
            Assert.Equal("3.1.5", JObject.Parse(sentBody)["currentVersion"].ToString());
            Assert.Equal("Brand", JObject.Parse(sentBody)["pcBrand"].ToString());
        }

        [Fact]
        public void UpdateInfoExistIsNullWhenRefusedOrUnreachable()
        {
            // The HTTP status is 200 but the body's code is 500, so the result is null even though
            // 9.0.0 is newer than 1.0.0.
            routes["/refuse"] = request => (200, Json("{\"code\":500,\"data\":{\"version\":\"9.0.0\",\"downloadUrl\":\"x\"}}"));

            Assert.Null(UpdateCheckHelper.UpdateInfoExist(baseUrl + "refuse", new Version(1, 0, 0), "en", true, new QueryPackageVO()));
            // There is no route for this path, so the 404 answer also yields null.
            Assert.Null(UpdateCheckHelper.UpdateInfoExist(baseUrl + "missing", new Version(1, 0, 0), "en", true, new QueryPackageVO()));
        }

        [Fact]
        public void GetUrlByRegionReadsTheRegionsAddresses()
        {
            routes["/v2/region"] = request => (200, Json("{\"code\":200,\"data\":{\"region\":\"SG\",\"regionDomain\":\"https://sg.example\",\"qrCodeUrl\":\"https://qr.example\"}}"));

            DomainDefine domain = UpdateCheckHelper.GetUrlByRegion(baseUrl + "v2/region");

            Assert.Equal("SG", domain.region);
            Assert.Equal("https://sg.example", domain.regionDomain);
            Assert.Equal("https://qr.example", domain.qrCodeUrl);
            Assert.Null(UpdateCheckHelper.GetUrlByRegion(baseUrl + "missing"));
        }

        [Fact]
        public void DownloadFileWritesTheFileAndReportsProgress()
        {
            // The fixed seed makes the 200000 random bytes the same on every run.
            byte[] payload = new byte[200000];
            new Random(7).NextBytes(payload);
            routes["/setup.exe"] = request => (200, payload);
            // A GUID file name keeps test runs from colliding, and the finally block removes the
            // file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
            List<(int, long, long)> calls = new List<(int, long, long)>();
            try
            {
                bool ok = UpdateCheckHelper.DownloadFile(baseUrl + "setup.exe", path, (state, size, total, result) => calls.Add((state, size, total)));

                Assert.True(ok);
                Assert.Equal(payload, File.ReadAllBytes(path));
                // Every progress report on success has state 0. The last report gives a size and
                // total of 200000 each.
                Assert.All(calls, c => Assert.Equal(0, c.Item1));
                Assert.Equal((0, (long)payload.Length, (long)payload.Length), calls[calls.Count - 1]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DownloadFileFailureLeavesNoFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
            int lastState = 0;

            // The callback keeps only the latest state, so this checks that the 404 download ends
            // with state -1.
            bool ok = UpdateCheckHelper.DownloadFile(baseUrl + "missing.exe", path, (state, size, total, result) => lastState = state);

            Assert.False(ok);
            Assert.Equal(-1, lastState);
            Assert.False(File.Exists(path));
        }
    }
}
