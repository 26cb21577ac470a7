/*
 * Fetches per-region base URLs from the config service and stores them. UpdateConfig builds a
 * CheckUpdateConfigRequest for one region, encodes it with the protobuf adapters and posts it to
 * Settings.Current.ConfigUrl through the shared HttpClient, blocking until the reply arrives. A
 * missing config address, a non-success status or a nonzero ErrorCode ends the call after a log
 * line, and no URL is stored. Otherwise each returned item that has both a code and a URL is added
 * through the IGlobalUrlDao provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using App.Cloud.Common;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// Asks the config service, in protobuf, for the base URL of a region. Each returned item
    /// names a region in ConfigCode and its base URL in Url; they are stored through
    /// IGlobalUrlDao.
    /// </summary>
    internal class Controller : IGlobalUrlController
    {
        /// <summary>
        /// One client serves every call, so connections are reused instead of being opened for each
        /// request.
        /// </summary>
        private static readonly HttpClient s_httpClient = new();

        internal override void UpdateConfig(string region)
        {
            if (string.IsNullOrEmpty(Settings.Current.ConfigUrl))
            {
                Logger<Controller>.E("No config service address");
                return;
            }
            var request = new CheckUpdateConfigRequest
            {
                ItemList = [new CheckUpdateConfigItem { ConfigCode = region, Version = 0 }],
                SystemCondition = new SystemCondition
                {
                    RegionCode = region,
                    PlatformOsVersion = Environment.OSVersion.VersionString,
                    Model = Environment.MachineName,
                },
            };
            var content = new ByteArrayContent(CheckUpdateConfigRequest.Adapter.Encode(request));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-protobuf");
            // The request is passed as a factory rather than an instance, and .Result blocks, so
            // UpdateConfig is synchronous for its caller.
            var reply = HttpUtil.SendAsync(s_httpClient,
                () => new HttpRequestMessage(HttpMethod.Post, Settings.Current.ConfigUrl) { Content = content }).Result;
            if (!reply.IsSuccessStatusCode)
            {
                Logger<Controller>.E($"Config service failed: status={reply.StatusCode}");
                return;
            }
            var response = CheckUpdateConfigResponse.Adapter.Decode(reply.Content.ReadAsByteArrayAsync().Result);
            if (response.ErrorCode != 0)
            {
                Logger<Controller>.E($"Config service error {response.ErrorCode}");
                return;
            }
            // Items missing either the region code or the URL are dropped, so a partial reply
            // stores only complete entries.
            foreach (var item in response.ItemList.Where(p => !string.IsNullOrEmpty(p.ConfigCode) && !string.IsNullOrEmpty(p.Url)))
            {
                IGlobalUrlDao.GetProvider()!.Add(new GlobalUrlInfo { RegionCode = item.ConfigCode, Url = item.Url, Version = item.Version });
                Logger<Controller>.D($"Base URL of {item.ConfigCode} updated to version {item.Version}");
            }
        }
    }
}
