using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;

namespace LanbetecUpdate
{
    /// <summary>
    /// The client's update service: where the user's region is served from, whether a newer
    /// package exists, and its download. The services answer JSON objects of the form
    /// {"code":200,"data":{...}}; any other code is a refusal.
    /// </summary>
    public static class UpdateCheckHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UpdateCheckHelper));

        /// <summary>
        /// Bytes read from the download stream at a time; progress is reported after each.
        /// </summary>
        private const int DownloadBufferSize = 81920;

        /// <summary>
        /// Asks the region service at url for the user's region and its addresses. Null when the
        /// service cannot be reached or refuses.
        /// </summary>
        public static DomainDefine GetUrlByRegion(string url)
        {
            JToken data = ReadData(HttpRequestCommonF.HttpRequestGet(url, null, null), url);
            return data?.ToObject<DomainDefine>();
        }

        /// <summary>
        /// Asks the package service at url (with language as its langCode) for the newest package
        /// for the PC described by query. Returns it when its version is above currentVersion,
        /// else null (also when the service cannot be reached, refuses, or names no valid
        /// version). isAutoCheck tells a check the program started from one the user asked for;
        /// both are answered the same way.
        /// </summary>
        public static DetailData UpdateInfoExist(string url, Version currentVersion, string language, bool isAutoCheck, QueryPackageVO query)
        {
            string requestUrl = string.IsNullOrEmpty(language) ? url : url + (url.Contains("?") ? "&" : "?") + "langCode=" + Uri.EscapeDataString(language);
            log.Info((isAutoCheck ? "automatic" : "manual") + " update check at " + requestUrl + ", current version " + currentVersion);
            JToken data = ReadData(HttpRequestCommonF.PostJson(requestUrl, null, query), requestUrl);
            DetailData detail = data?.ToObject<DetailData>();
            Version offered;
            if (detail == null || string.IsNullOrEmpty(detail.downloadUrl) || !Version.TryParse(detail.version, out offered))
            {
                return null;
            }
            return offered > currentVersion ? detail : null;
        }

        /// <summary>
        /// Downloads url to path (replacing it). callback gets (0, bytes so far, total bytes, "")
        /// after every block, total being -1 when the server does not say; on failure it gets
        /// (-1, bytes so far, total, the error) and the partial file is removed. True when the
        /// whole file arrived.
        /// </summary>
        public static bool DownloadFile(string url, string path, Action<int, long, long, string> callback)
        {
            long downloaded = 0;
            long total = -1;
            try
            {
                using (HttpResponseMessage response = HttpRequestCommonF.Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    total = response.Content.Headers.ContentLength ?? -1;
                    using (Stream source = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    using (FileStream target = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        byte[] buffer = new byte[DownloadBufferSize];
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, read);
                            downloaded += read;
                            callback?.Invoke(0, downloaded, total, string.Empty);
                        }
                    }
                }
                if (total >= 0 && downloaded != total)
                {
                    throw new IOException("the download ended after " + downloaded + " of " + total + " bytes");
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("DownloadFile " + url + " failed: " + ex.Message);
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
                callback?.Invoke(-1, downloaded, total, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The "data" of a service answer with code 200, or null.
        /// </summary>
        private static JToken ReadData(string answer, string url)
        {
            try
            {
                JObject root = string.IsNullOrEmpty(answer) ? null : JObject.Parse(answer);
                if (root != null && "200".Equals(root["code"]?.ToString()) && root["data"] is JObject data)
                {
                    return data;
                }
                log.Info("no data from " + url + ": " + answer);
            }
            catch (Exception ex)
            {
                log.Error("unreadable answer from " + url + ": " + ex.Message);
            }
            return null;
        }
    }
}
