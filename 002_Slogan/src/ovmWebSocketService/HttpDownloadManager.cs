using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace ovmWebSocketService
{
    /// <summary>
    /// Downloads the file the sending peer offers (its URL over the Wi-Fi Direct link) into the
    /// save folder. bReceive tells the state of the download.
    /// </summary>
    public class HttpDownloadManager
    {
        public const int RECEIVE_IDLE = 0;
        public const int RECEIVE_CANCEL = 2;
        public const int RECEIVE_FAIL = 1;
        public const int RECEIVE_DONE = 100;
        public const int RECEIVE_ING = 321;

        private static readonly ILog log = LogManager.GetLogger(typeof(HttpDownloadManager));
        private static HttpDownloadManager mInstance;
        private static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private string saveFilePath = Path.GetTempPath();
        private CancellationTokenSource cts;

        /// <summary>
        /// RECEIVE_ING while a download runs, RECEIVE_DONE after it saved the file, RECEIVE_FAIL
        /// when it failed and RECEIVE_CANCEL when the user stopped it.
        /// </summary>
        public int bReceive = RECEIVE_IDLE;

        public static HttpDownloadManager getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new HttpDownloadManager();
            }
            return mInstance;
        }

        public void setSaveFilePath(string path)
        {
            saveFilePath = path;
        }

        /// <summary>
        /// Stops the download that runs; the partly written file is removed.
        /// </summary>
        public void killDownloadThread()
        {
            cts?.Cancel();
        }

        /// <summary>
        /// Saves url under fileName in the save folder, reporting the bytes written so far.
        /// True when the whole file was saved.
        /// </summary>
        internal async Task<bool> DownloadAsync(string url, string fileName, Action<long> progress)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            cts = source;
            bReceive = RECEIVE_ING;
            Directory.CreateDirectory(saveFilePath);
            string target = Path.Combine(saveFilePath, fileName);
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, source.Token))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream input = await response.Content.ReadAsStreamAsync())
                    using (FileStream output = File.Create(target))
                    {
                        byte[] buffer = new byte[64 * 1024];
                        long total = 0;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, source.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, source.Token);
                            total += read;
                            progress?.Invoke(total);
                        }
                    }
                }
                bReceive = RECEIVE_DONE;
                log.Info("saved " + target);
                return true;
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException
                || e is InvalidOperationException || e is UriFormatException || e is ArgumentException)
            {
                bReceive = source.IsCancellationRequested ? RECEIVE_CANCEL : RECEIVE_FAIL;
                log.Error("download of " + url + " failed: " + e.Message);
                try
                {
                    File.Delete(target);
                }
                catch (IOException)
                {
                }
                return false;
            }
        }
    }
}
