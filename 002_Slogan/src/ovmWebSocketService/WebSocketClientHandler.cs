using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json.Linq;

namespace ovmWebSocketService
{
    /// <summary>
    /// The offers of the sending peer, each a JSON text frame with a "type":
    ///   peer -> PC  {"type":"offer","taskId","fileCount","totalSize","thumbnail","senderName",
    ///               "fileType","deviceId","msgId","url","fileName"}
    ///   PC -> peer  {"type":"answer","taskId","code"}: 1 accepted, 2 refused
    ///   PC          downloads url (HTTP) into the save folder
    ///   PC -> peer  {"type":"result","taskId","code"}: 100 when the file is saved, 1 when not
    ///   peer -> PC  {"type":"cancel"} when the sender stops, {"type":"error","code","message"}
    /// The user's answer is asked through onReceiveFile, which returns once the user chose and
    /// left the choice in OperateRet.
    /// </summary>
    public class WebSocketClientHandler
    {
        /// <summary>
        /// The receiving view: the offer to accept or refuse, then how the transfer ended.
        /// </summary>
        public interface IOShareReceiveFileCallback2
        {
            void onReceiveFile(string taskId, int fileCount, long size, string tumbnailPath, string senderName, string fileType, string deviceId, int msgid);

            void onReceiveFileSuccess();

            void onReceiveFileError(int errCode, string message);

            void onReceiveFileFail(int status);
        }

        public const int OPERATE_NONE = 0;
        public const int OPERATE_ACCEPT = 1;
        public const int OPERATE_REFUSE = 2;
        public const int RESULT_OK = 100;
        public const int RESULT_FAIL = 1;

        private static readonly ILog log = LogManager.GetLogger(typeof(WebSocketClientHandler));
        private static IOShareReceiveFileCallback2 mCallback;

        /// <summary>
        /// The user's answer to the current offer, set by the view: 1 accept, 2 refuse.
        /// </summary>
        public static int OperateRet = OPERATE_NONE;

        private readonly WebSocketClient client;
        private readonly WebSocket socket;

        public static void registerIOShareReceiveFileCallback(IOShareReceiveFileCallback2 callback)
        {
            mCallback = callback;
        }

        internal WebSocketClientHandler(WebSocketClient client, WebSocket socket)
        {
            this.client = client;
            this.socket = socket;
        }

        internal async Task RunAsync(CancellationToken token)
        {
            while (true)
            {
                JObject message = await WebSocketServerHandler.ReadJsonAsync(socket, token);
                if (message == null)
                {
                    if (HttpDownloadManager.getInstance().bReceive != HttpDownloadManager.RECEIVE_DONE)
                    {
                        client.Callback?.ReceiveError();
                    }
                    await WebSocketServerHandler.CloseAsync(socket);
                    return;
                }
                string type = (string)message["type"];
                if (type == "offer")
                {
                    await OnOfferAsync(message, token);
                }
                else if (type == "cancel")
                {
                    client.Callback?.ReceiveError();
                }
                else if (type == "error")
                {
                    mCallback?.onReceiveFileError((int?)message["code"] ?? RESULT_FAIL, (string)message["message"]);
                }
            }
        }

        private async Task OnOfferAsync(JObject offer, CancellationToken token)
        {
            string taskId = (string)offer["taskId"];
            OperateRet = OPERATE_NONE;
            HttpDownloadManager.getInstance().bReceive = HttpDownloadManager.RECEIVE_IDLE;
            mCallback?.onReceiveFile(taskId, (int?)offer["fileCount"] ?? 0, (long?)offer["totalSize"] ?? 0,
                (string)offer["thumbnail"], (string)offer["senderName"], (string)offer["fileType"],
                (string)offer["deviceId"], (int?)offer["msgId"] ?? -1);
            // The view may store the answer just after it lets onReceiveFile return.
            for (int i = 0; i < 20 && OperateRet == OPERATE_NONE; i++)
            {
                await Task.Delay(100, token);
            }
            bool accept = OperateRet == OPERATE_ACCEPT;
            await WebSocketServerHandler.SendJsonAsync(socket, new JObject
            {
                ["type"] = "answer",
                ["taskId"] = taskId,
                ["code"] = accept ? OPERATE_ACCEPT : OPERATE_REFUSE
            }, token);
            if (!accept)
            {
                return;
            }
            string fileName = Path.GetFileName((string)offer["fileName"] ?? taskId);
            bool saved = await HttpDownloadManager.getInstance().DownloadAsync((string)offer["url"], fileName,
                received => client.mTempFileSize = received);
            if (HttpDownloadManager.getInstance().bReceive == HttpDownloadManager.RECEIVE_CANCEL)
            {
                return;
            }
            await WebSocketServerHandler.SendJsonAsync(socket, new JObject
            {
                ["type"] = "result",
                ["taskId"] = taskId,
                ["code"] = saved ? RESULT_OK : RESULT_FAIL
            }, token);
            if (saved)
            {
                mCallback?.onReceiveFileSuccess();
            }
            else
            {
                mCallback?.onReceiveFileFail(RESULT_FAIL);
            }
        }
    }
}
