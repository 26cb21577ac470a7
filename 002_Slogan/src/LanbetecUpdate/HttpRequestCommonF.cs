using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace LanbetecUpdate
{
    /// <summary>
    /// The plain HTTP calls of the client: a GET with query parameters and headers, a POST of a
    /// JSON body, and a file download.
    /// </summary>
    public static class HttpRequestCommonF
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HttpRequestCommonF));

        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// GETs url with parameters appended as its query (URL-encoded) and headers added to the
        /// request. Returns the response body whatever the status (the services answer errors
        /// with a JSON code), or "" when no answer arrives.
        /// </summary>
        public static string HttpRequestGet(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, AppendQuery(url, parameters)))
                {
                    AddHeaders(request, headers);
                    return Send(request);
                }
            }
            catch (Exception ex)
            {
                log.Error("HttpRequestGet " + url + " failed: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// POSTs parameters as a JSON object to url, with headers (may be null) added. Returns the
        /// response body whatever the status, or "" when no answer arrives.
        /// </summary>
        public static string HttpRequestPost(string url, Dictionary<string, string> headers, Dictionary<string, string> parameters)
        {
            return PostJson(url, headers, parameters ?? new Dictionary<string, string>());
        }

        internal static string PostJson(string url, Dictionary<string, string> headers, object body)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    AddHeaders(request, headers);
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    return Send(request);
                }
            }
            catch (Exception ex)
            {
                log.Error("HttpRequestPost " + url + " failed: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves the picture at url as savePath (replacing it). False when it cannot be fetched or
        /// written; no partial file is left then.
        /// </summary>
        public static bool DownloadPicture(string url, string savePath)
        {
            string tempPath = savePath + ".download";
            try
            {
                using (HttpResponseMessage response = Client.GetAsync(url).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    File.WriteAllBytes(tempPath, response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                }
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                File.Move(tempPath, savePath);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("DownloadPicture " + url + " failed: " + ex.Message);
                try
                {
                    File.Delete(tempPath);
                }
                catch
                {
                }
                return false;
            }
        }

        internal static string AppendQuery(string url, Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return url;
            }
            string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        private static void AddHeaders(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        private static string Send(HttpRequestMessage request)
        {
            using (HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult())
            {
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
