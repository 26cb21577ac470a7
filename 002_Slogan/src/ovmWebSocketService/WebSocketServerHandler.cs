/*
 * Runs one sending transfer for a connected peer socket. RunAsync sends the offer, then loops over
 * JSON messages read by ReadJsonAsync: it streams the zip when the offer is accepted, and stops on
 * any other answer or on a result. The final status starts as the receiver-left code, and only a
 * terminal answer or result code replaces it. The static callback is shared by every handler and
 * set through RegisterIOFileCallback; while it is unset, no status reaches a view. A cancelled run
 * skips both the final report and the close.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ovmWebSocketService
{
    /// <summary>
    /// One sending transfer over the peer's WebSocket. Control messages are JSON text frames with
    /// a "type":
    ///   PC -> peer  {"type":"offer","taskId","senderName","fileCount","totalSize","fileName"}
    ///   peer -> PC  {"type":"answer","code"}: 300 the offer is shown and waits for the user,
    ///               1 accepted, 302 refused, 303 no space, 304 withdrawn without a choice
    ///   PC -> peer  the zip in binary frames, then {"type":"end","size"}
    ///   peer -> PC  {"type":"result","code"}: 100 when every file arrived, else an error code
    /// Each code is handed to the view as it comes (SetFileTransStatus); a socket that closes
    /// before the result gives 301 (the receiver left).
    /// </summary>
    public class WebSocketServerHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebSocketServerHandler));

        public const int STATUS_OK = 100;
        public const int STATUS_WAITING = 300;
        public const int STATUS_RECEIVER_EXIT = 301;
        public const int ANSWER_ACCEPT = 1;

        /// <summary>
        /// Static, so the last callback registered serves every handler; the null-conditional calls
        /// let a run proceed without one.
        /// </summary>
        private static IOShareIOFileCallback mIOFileCallback;

        private readonly WebSocketServer server;
        private readonly WebSocket socket;

        public static void RegisterIOFileCallback(IOShareIOFileCallback callback)
        {
            mIOFileCallback = callback;
        }

        internal WebSocketServerHandler(WebSocketServer server, WebSocket socket)
        {
            this.server = server;
            this.socket = socket;
        }

        internal async Task RunAsync(CancellationToken token)
        {
            // Stays 301 unless a terminal answer or result arrives, so a close frame or a caught
            // send or receive failure reports that the receiver left.
            int status = STATUS_RECEIVER_EXIT;
            try
            {
                await SendJsonAsync(socket, new JObject
                {
                    ["type"] = "offer",
                    ["taskId"] = server.TaskId,
                    ["senderName"] = server.PCName,
                    ["fileCount"] = server.FileNums,
                    ["totalSize"] = server.FileSize,
                    ["fileName"] = Path.GetFileName(server.ZipPath)
                }, token);
                while (true)
                {
                    JObject message = await ReadJsonAsync(socket, token);
                    if (message == null)
                    {
                        break;
                    }
                    string type = (string)message["type"];
                    // A missing or null code reads as 0, which is neither 300 nor 1, so such an
                    // answer or result ends the loop with status 0.
                    int code = (int?)message["code"] ?? 0;
                    // A message of any other type matches no branch, and the loop reads the next
                    // one.
                    if (type == "answer" && code == STATUS_WAITING)
                    {
                        mIOFileCallback?.SetFileTransStatus(STATUS_WAITING);
                    }
                    else if (type == "answer" && code == ANSWER_ACCEPT)
                    {
                        // The zip is built only after acceptance. After the end message the loop
                        // keeps reading for the peer's result. For example, answers 300 then 1,
                        // then result 100, give a final status of 100.
                        server.BuildZip();
                        mIOFileCallback?.BeginSend();
                        await server.SendZipAsync(socket, token);
                        await SendJsonAsync(socket, new JObject { ["type"] = "end", ["size"] = server.ZipLength() }, token);
                    }
                    else if (type == "answer" || type == "result")
                    {
                        status = code;
                        break;
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is IOException || e is JsonException || e is InvalidOperationException)
            {
                log.Error("sending task " + server.TaskId + " broke off: " + e.Message);
            }
            // A cancelled run neither reports a status nor closes the socket.
            if (token.IsCancellationRequested)
            {
                return;
            }
            log.Info("sending task " + server.TaskId + " ends with " + status);
            mIOFileCallback?.SetFileTransStatus(status);
            await CloseAsync(socket);
        }

        internal static Task SendJsonAsync(WebSocket socket, JObject message, CancellationToken token)
        {
            // Formatting.None gives compact JSON, sent as one complete text message.
            byte[] data = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            return socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, token);
        }

        /// <summary>
        /// The next text message as JSON, or null once the peer closes. Binary frames are
        /// skipped.
        /// </summary>
        internal static async Task<JObject> ReadJsonAsync(WebSocket socket, CancellationToken token)
        {
            // Each message gets a fresh stream that gathers its fragments, so JSON longer than
            // 8192 bytes still arrives whole; the buffer only bounds each receive.
            byte[] buffer = new byte[8192];
            while (true)
            {
                using (MemoryStream text = new MemoryStream())
                {
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                        // A close frame at any fragment ends reading with null, which RunAsync
                        // treats as the peer leaving.
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            return null;
                        }
                        text.Write(buffer, 0, result.Count);
                    }
                    while (!result.EndOfMessage);
                    // A complete binary message is dropped and the outer loop waits for the next
                    // one. Text that is not a JSON object makes JObject.Parse throw a
                    // JsonException, which RunAsync catches.
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        return JObject.Parse(Encoding.UTF8.GetString(text.ToArray()));
                    }
                }
            }
        }

        internal static async Task CloseAsync(WebSocket socket)
        {
            try
            {
                // A close is sent only in these two states; in any other state nothing is sent.
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                {
                    // Sends the close without waiting for the peer's answer.
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "done", CancellationToken.None);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
            {
                // Closing is best effort: a socket that has already failed or been disposed is
                // only logged at debug level.
                log.Debug("close socket: " + e.Message);
            }
        }
    }
}
