using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json.Linq;

namespace ovmWebSocketService
{
    /// <summary>
    /// The receiving side of OShare. Once this PC has joined the peer's Wi-Fi Direct group, the
    /// native side names the peer's address and port; this connects there and runs the offers
    /// the peer makes (see WebSocketClientHandler for the messages).
    /// </summary>
    public class WebSocketClient
    {
        /// <summary>
        /// The receiving view, told when the peer's side breaks off.
        /// </summary>
        public interface IOShareReceiveFileCallback4
        {
            void ReceiveError();
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(WebSocketClient));
        private static WebSocketClient mInstance;

        private ClientWebSocket socket;
        private CancellationTokenSource cts;

        internal IOShareReceiveFileCallback4 Callback { get; private set; }

        /// <summary>
        /// Bytes of the current file received so far.
        /// </summary>
        public long mTempFileSize;

        public static WebSocketClient getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new WebSocketClient();
            }
            return mInstance;
        }

        public void registerIOShareReceiveFileCallback2(IOShareReceiveFileCallback4 callback)
        {
            Callback = callback;
        }

        /// <summary>
        /// Connects to the peer at ws://ip:port/ and serves its offers until the socket closes.
        /// </summary>
        public async Task startServerAsync(string ip, int port)
        {
            CloseMessageCTX();
            ClientWebSocket current = new ClientWebSocket();
            CancellationTokenSource source = new CancellationTokenSource();
            socket = current;
            cts = source;
            mTempFileSize = 0;
            try
            {
                await current.ConnectAsync(new Uri("ws://" + ip + ":" + port + "/"), source.Token);
                log.Info("connected to the sender at " + ip + ":" + port);
                await new WebSocketClientHandler(this, current).RunAsync(source.Token);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
            {
                log.Error("receiving from " + ip + ":" + port + " broke off: " + e.Message);
                if (!source.IsCancellationRequested)
                {
                    Callback?.ReceiveError();
                }
            }
        }

        /// <summary>
        /// Tells the peer that the user stopped the task, and stops its download.
        /// </summary>
        public void onCancel(string taskId)
        {
            log.Info("cancel receiving task " + taskId);
            HttpDownloadManager.getInstance().bReceive = HttpDownloadManager.RECEIVE_CANCEL;
            HttpDownloadManager.getInstance().killDownloadThread();
            ClientWebSocket current = socket;
            if (current != null && current.State == WebSocketState.Open)
            {
                try
                {
                    WebSocketServerHandler.SendJsonAsync(current, new JObject { ["type"] = "cancel", ["taskId"] = taskId }, CancellationToken.None).Wait(2000);
                }
                catch (AggregateException e)
                {
                    log.Debug("send cancel: " + e.InnerException?.Message);
                }
            }
        }

        /// <summary>
        /// Closes the connection to the peer, if one is open.
        /// </summary>
        public void CloseMessageCTX()
        {
            cts?.Cancel();
            cts = null;
            ClientWebSocket current = socket;
            socket = null;
            if (current != null)
            {
                try
                {
                    current.Abort();
                    current.Dispose();
                }
                catch (Exception e)
                {
                    log.Debug("close socket: " + e.Message);
                }
            }
        }
    }
}
