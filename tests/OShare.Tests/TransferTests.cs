/*
 * Runs the file sharing code end to end on loopback, with the test playing the phone. For sending,
 * WebSocketServer offers files over a WebSocket, waits for the peer's answers and streams a zip of
 * the files as binary frames. For receiving, WebSocketClient takes offers from a peer socket, asks
 * the registered callback, and downloads accepted files over HTTP. Both sides are singletons with
 * statically registered callbacks, so the tests rely on xUnit not running tests of one class in
 * parallel. The view classes record each callback as text, and each test compares those events
 * with the expected order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ovmWebSocketService;
using Xunit;

namespace OShare.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// Port 0 makes the system pick a free port; the listener is stopped at once so the code
        /// under test can bind that number.
        /// </summary>
        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static Task Send(WebSocket ws, JObject o)
        {
            // Each JSON object goes out as one complete text message.
            return ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(o.ToString())), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        private class SendView : IOShareIOFileCallback
        {
            /// <summary>
            /// Locked, since callbacks may arrive from the server's own tasks.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public void noticeWifiConnected() { lock (Events) Events.Add("listening"); }
            public void BeginSend() { lock (Events) Events.Add("begin"); }
            public void SetFileTransStatus(int status) { lock (Events) Events.Add("status " + status); }
        }

        [Fact]
        public async Task Sending_offers_the_files_and_sends_them_zipped_once_the_peer_accepts()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "first file");
            File.WriteAllBytes(Path.Combine(dir, "b.bin"), new byte[100000]);
            SendView view = new SendView();
            WebSocketServer.RegisterIOFileCallback(view);
            WebSocketServerHandler.RegisterIOFileCallback(view);
            WebSocketServer server = WebSocketServer.getInstance();
            server.setPCName("PC");
            server.setFileNums(2);
            // The total of both files: 10 bytes of text plus 100000.
            server.setFileSize(100010);
            server.setZipPath(Path.Combine(dir, "cache", "1.zip"));
            server.setSendArrayList(new ArrayList { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.bin") });
            int port = FreePort();
            // Not awaited yet; it completes only after the exchange below has ended.
            Task serving = server.startServerAsync(port, "t1");

            ClientWebSocket phone = new ClientWebSocket();
            await phone.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/"), CancellationToken.None);
            JObject offer = await WebSocketServerHandler.ReadJsonAsync(phone, CancellationToken.None);
            Assert.Equal("offer", (string)offer["type"]);
            Assert.Equal("t1", (string)offer["taskId"]);
            Assert.Equal(2, (int)offer["fileCount"]);
            // Answer 300 reaches the view as a status, and only answer 1 makes the server begin
            // sending, as the events checked at the end show.
            await Send(phone, new JObject { ["type"] = "answer", ["code"] = 300 });
            await Send(phone, new JObject { ["type"] = "answer", ["code"] = 1 });

            MemoryStream zip = new MemoryStream();
            // Binary frames are appended in arrival order until a text message marks the end; that
            // message has to fit in one receive into this buffer.
            byte[] buffer = new byte[70000];
            while (true)
            {
                WebSocketReceiveResult r = await phone.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (r.MessageType == WebSocketMessageType.Text)
                {
                    Assert.Contains("\"end\"", Encoding.UTF8.GetString(buffer, 0, r.Count));
                    break;
                }
                zip.Write(buffer, 0, r.Count);
            }
            // Result 100 finishes the task, so serving can now be awaited.
            await Send(phone, new JObject { ["type"] = "result", ["code"] = 100 });
            await serving;

            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip.ToArray())))
            {
                Assert.Equal("first file", new StreamReader(archive.GetEntry("a.txt").Open()).ReadToEnd());
                Assert.Equal(100000, archive.GetEntry("b.bin").Length);
            }
            // The server's count of sent bytes equals the size of the zip the phone received.
            Assert.Equal(zip.Length, server.mTempTotalSize);
            Assert.Equal(new[] { "listening", "status 300", "begin", "status 100" }, view.Events);
            // The temporary zip is removed after sending.
            Assert.False(File.Exists(Path.Combine(dir, "cache", "1.zip")));
        }

        private class ReceiveView : WebSocketClientHandler.IOShareReceiveFileCallback2, WebSocketClient.IOShareReceiveFileCallback4
        {
            /// <summary>
            /// The decision this view gives, copied into the handler's static OperateRet when an
            /// offer arrives; the tests below see accept answered as code 1 and refuse as code 2.
            /// </summary>
            public int Answer;
            public readonly List<string> Events = new List<string>();
            public void onReceiveFile(string taskId, int fileCount, long size, string tumbnailPath, string senderName, string fileType, string deviceId, int msgid)
            {
                Events.Add("offer " + taskId + " " + senderName + " " + size);
                WebSocketClientHandler.OperateRet = Answer;
            }
            public void onReceiveFileSuccess() { Events.Add("saved"); }
            public void onReceiveFileError(int errCode, string message) { Events.Add("error " + errCode); }
            public void onReceiveFileFail(int status) { Events.Add("fail " + status); }
            public void ReceiveError() { Events.Add("broken"); }
        }

        /// <summary>
        /// A sending peer: offers one file over its WebSocket and serves it over HTTP; returns the
        /// answers and results it got.
        /// </summary>
        private static async Task<List<string>> Peer(HttpListener http, string url, byte[] file, int offers)
        {
            List<string> got = new List<string>();
            HttpListenerContext ctx = await http.GetContextAsync();
            // The receiver's connection is accepted as a WebSocket on the listener's first
            // request.
            WebSocket ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
            for (int i = 0; i < offers; i++)
            {
                await Send(ws, new JObject
                {
                    ["type"] = "offer", ["taskId"] = "t" + i, ["fileCount"] = 1, ["totalSize"] = file.Length,
                    ["senderName"] = "Phone", ["fileType"] = "text/plain", ["url"] = url, ["fileName"] = "note.txt"
                });
                JObject answer = await WebSocketServerHandler.ReadJsonAsync(ws, CancellationToken.None);
                got.Add("answer " + answer["code"]);
                // Only code 1 leads to a download; any other answer moves on to the next offer.
                if ((int)answer["code"] != 1)
                {
                    continue;
                }
                // The accepted file is fetched with a second request to the same listener, at the
                // offered url.
                HttpListenerContext get = await http.GetContextAsync();
                await get.Response.OutputStream.WriteAsync(file, 0, file.Length);
                get.Response.Close();
                JObject result = await WebSocketServerHandler.ReadJsonAsync(ws, CancellationToken.None);
                got.Add("result " + result["code"]);
            }
            // The tests await startServerAsync, which returns after this close.
            await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "done", CancellationToken.None);
            return got;
        }

        [Fact]
        public async Task Receiving_asks_the_user_and_saves_the_offered_file_when_accepted()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            // 20 bytes, the size the offer carries.
            byte[] file = Encoding.UTF8.GetBytes("hello from the phone");
            int port = FreePort();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            // Accept decision; the view is registered with both the handler and the client.
            ReceiveView view = new ReceiveView { Answer = WebSocketClientHandler.OPERATE_ACCEPT };
            WebSocketClientHandler.registerIOShareReceiveFileCallback(view);
            WebSocketClient.getInstance().registerIOShareReceiveFileCallback2(view);
            HttpDownloadManager.getInstance().setSaveFilePath(dir);

            // Started before the client connects, so the listener is already waiting for the
            // socket request.
            Task<List<string>> peer = Peer(http, "http://127.0.0.1:" + port + "/file", file, 1);
            // Returns once the peer has closed the socket; the listener is stopped only after
            // that.
            await WebSocketClient.getInstance().startServerAsync("127.0.0.1", port);
            http.Stop();

            Assert.Equal(new[] { "answer 1", "result 100" }, await peer);
            Assert.Equal(new[] { "offer t0 Phone " + file.Length, "saved" }, view.Events);
            Assert.Equal(file, File.ReadAllBytes(Path.Combine(dir, "note.txt")));
            // The client's byte count matches the downloaded file.
            Assert.Equal(file.Length, WebSocketClient.getInstance().mTempFileSize);
        }

        [Fact]
        public async Task Receiving_refuses_an_offer_the_user_declines()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            int port = FreePort();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            ReceiveView view = new ReceiveView { Answer = WebSocketClientHandler.OPERATE_REFUSE };
            WebSocketClientHandler.registerIOShareReceiveFileCallback(view);
            WebSocketClient.getInstance().registerIOShareReceiveFileCallback2(view);
            HttpDownloadManager.getInstance().setSaveFilePath(dir);

            Task<List<string>> peer = Peer(http, "http://127.0.0.1:" + port + "/file", new byte[1], 1);
            await WebSocketClient.getInstance().startServerAsync("127.0.0.1", port);
            http.Stop();

            // The refusal goes out as answer 2, so the peer never serves the file and no result
            // follows.
            Assert.Equal(new[] { "answer 2" }, await peer);
            Assert.False(File.Exists(Path.Combine(dir, "note.txt")));
            // After the refusal the only further event is ReceiveError, and nothing is saved.
            Assert.Equal(new[] { "offer t0 Phone 1", "broken" }, view.Events);
        }
    }
}
