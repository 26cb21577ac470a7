using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace ovmWebSocketService
{
    /// <summary>
    /// The sending side of OShare. Once the peer has joined the Wi-Fi Direct group, the native
    /// side names a port and a task; this listens there for the peer's WebSocket, offers the
    /// files and, when the peer accepts, sends them packed in one zip (see WebSocketServerHandler
    /// for the messages). One transfer per start: the listener stops when the transfer ends.
    /// </summary>
    public class WebSocketServer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebSocketServer));
        private const int ChunkSize = 64 * 1024;

        private static WebSocketServer mInstance;
        private static IOShareIOFileCallback mIOFileCallback;

        private readonly object locker = new object();
        private HttpListener listener;
        private CancellationTokenSource cts;

        internal string PCName { get; private set; }
        internal string TaskId { get; private set; }
        internal int FileNums { get; private set; }
        internal long FileSize { get; private set; }
        internal string ZipPath { get; private set; }
        internal ArrayList SendList { get; private set; } = new ArrayList();

        /// <summary>
        /// Bytes of the zip sent so far in the current transfer; the view reads it for its
        /// progress bar and sets it back to 0.
        /// </summary>
        public long mTempTotalSize;

        /// <summary>
        /// The WebSocket of the current transfer, null when none is open.
        /// </summary>
        public WebSocket mMessageChannel;

        public static WebSocketServer getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new WebSocketServer();
            }
            return mInstance;
        }

        public static void RegisterIOFileCallback(IOShareIOFileCallback callback)
        {
            mIOFileCallback = callback;
        }

        public void setPCName(string name) { PCName = name; }

        public void setTaskId(string taskId) { TaskId = taskId; }

        public void setFileNums(int num) { FileNums = num; }

        public void setFileSize(long size) { FileSize = size; }

        public void setZipPath(string path) { ZipPath = path; }

        public void setSendArrayList(ArrayList list) { SendList = list ?? new ArrayList(); }

        /// <summary>
        /// Listens on the port for the peer and runs one transfer with it. Returns when the
        /// transfer has ended, failed or been cancelled.
        /// </summary>
        public async Task startServerAsync(int port, string taskId)
        {
            HttpListener current;
            CancellationToken token;
            lock (locker)
            {
                StopListener();
                TaskId = taskId;
                mTempTotalSize = 0;
                cts = new CancellationTokenSource();
                token = cts.Token;
                current = new HttpListener();
                current.Prefixes.Add("http://+:" + port + "/");
                listener = current;
            }
            try
            {
                current.Start();
                log.Info("file server listens on port " + port + ", task " + taskId);
                mIOFileCallback?.noticeWifiConnected();
                while (!token.IsCancellationRequested)
                {
                    HttpListenerContext context = await current.GetContextAsync();
                    if (!context.Request.IsWebSocketRequest)
                    {
                        context.Response.StatusCode = 400;
                        context.Response.Close();
                        continue;
                    }
                    WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                    mMessageChannel = socket;
                    await new WebSocketServerHandler(this, socket).RunAsync(token);
                    break;
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is OperationCanceledException)
            {
                log.Debug("file server stopped: " + e.Message);
            }
            finally
            {
                lock (locker)
                {
                    if (listener == current)
                    {
                        StopListener();
                    }
                }
                DeleteZip();
            }
        }

        /// <summary>
        /// Stops the transfer that runs, if any: the peer's socket is aborted and the listener
        /// closed.
        /// </summary>
        public void onCancel()
        {
            log.Info("cancel sending task " + TaskId);
            lock (locker)
            {
                StopListener();
            }
        }

        /// <summary>
        /// Packs the files to send into the zip at ZipPath, each under its own name.
        /// </summary>
        internal void BuildZip()
        {
            string dir = Path.GetDirectoryName(ZipPath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            DeleteZip();
            using (ZipArchive zip = ZipFile.Open(ZipPath, ZipArchiveMode.Create))
            {
                foreach (object item in SendList)
                {
                    string path = item as string;
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        zip.CreateEntryFromFile(path, Path.GetFileName(path), CompressionLevel.NoCompression);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the zip in binary frames and counts the bytes in mTempTotalSize.
        /// </summary>
        internal async Task SendZipAsync(WebSocket socket, CancellationToken token)
        {
            byte[] buffer = new byte[ChunkSize];
            using (FileStream stream = File.OpenRead(ZipPath))
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    await socket.SendAsync(new ArraySegment<byte>(buffer, 0, read), WebSocketMessageType.Binary, true, token);
                    Interlocked.Add(ref mTempTotalSize, read);
                }
            }
        }

        internal long ZipLength()
        {
            return new FileInfo(ZipPath).Length;
        }

        private void StopListener()
        {
            cts?.Cancel();
            cts = null;
            try
            {
                mMessageChannel?.Abort();
            }
            catch (Exception e)
            {
                log.Debug("abort socket: " + e.Message);
            }
            mMessageChannel = null;
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch (Exception e)
                {
                    log.Debug("close listener: " + e.Message);
                }
                listener = null;
            }
        }

        private void DeleteZip()
        {
            try
            {
                if (!string.IsNullOrEmpty(ZipPath) && File.Exists(ZipPath))
                {
                    File.Delete(ZipPath);
                }
            }
            catch (IOException e)
            {
                log.Debug("delete zip: " + e.Message);
            }
        }
    }
}
