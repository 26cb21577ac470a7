/*
 * Wraps an HttpClient bound to one region and turns JSON replies into a typed result plus an
 * HttpErrorCode. The GET and POST methods check connectivity, send a request built on the region's
 * base URL and pass the reply through ParseResponse. When ParseResponse reports
 * InvalidCertificate, they ask the certificate controller to upgrade the region's certificates. If
 * that succeeds, they send the same request once more and return whatever that second reply
 * yields. Each instance owns its handler and client and must be disposed.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using App.Utils;

namespace App.Cloud.Common
{
    internal class JsonCall : IDisposable
    {
        private readonly HttpClient _httpClient;
        private readonly HttpMessageHandler _interceptor;
        private readonly string _region;

        /// <summary>
        /// The reply is checked in stages, and the first stage that fails picks the code. A non-2xx
        /// status gives BadHttpStatus. A content type other than exactly application/json gives
        /// BadBodyFormat. A body that does not parse as the common Response envelope gives
        /// BadJsonFormat.
        /// </summary>
        private static async Task<(R, HttpErrorCode)> ParseResponse<R>(HttpResponseMessage response, Func<R, bool> verifier = null) where R : class
        {
            string responseText = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                Logger<JsonCall>.E($"server failed : status={response.StatusCode}", nameof(ParseResponse));
                return (null, HttpErrorCode.BadHttpStatus);
            }
            if (response.Content.Headers.ContentType?.MediaType?.Equals("application/json") != true)
            {
                Logger<JsonCall>.E("Response body is not JSON", nameof(ParseResponse));
                return (null, HttpErrorCode.BadBodyFormat);
            }
            if (Ref.Take(JSON.FromJson<Response>(responseText), out Response baseResponse) == null)
            {
                Logger<JsonCall>.E("server error : mal-formatted response", nameof(ParseResponse));
                return (null, HttpErrorCode.BadJsonFormat);
            }
            if (!string.IsNullOrEmpty(baseResponse.TraceId))
            {
                Logger<JsonCall>.D($"server traceId={baseResponse.TraceId}");
            }
            // The envelope counts as success when Success is true or Code is nonzero. Only then is
            // the same text parsed again as R and passed to the verifier, if there is one, and a
            // rejection by the verifier becomes InvalidCertificate.
            if (baseResponse.Success || baseResponse.Code != 0)
            {
                if (Ref.Take(JSON.FromJson<R>(responseText), out R content) == null)
                {
                    Logger<JsonCall>.E("server error : mal-formatted response", nameof(ParseResponse));
                    return (null, HttpErrorCode.BadJsonFormat);
                }
                if (verifier != null && !verifier(content))
                {
                    Logger<JsonCall>.E("signature verification error", nameof(ParseResponse));
                    return (null, HttpErrorCode.InvalidCertificate);
                }
                return (content, HttpErrorCode.Ok);
            }
            if (baseResponse.Error == null)
            {
                Logger<JsonCall>.E("server error : (no detail)", nameof(ParseResponse));
            }
            else
            {
                // Error code 812 maps to AuthLoginTokenInvalid, which the account controller
                // treats as a rejected token.
                if (baseResponse.Error.Code == 812)
                {
                    Logger<JsonCall>.E($"server error : code={baseResponse.Error.Code} message=\"{baseResponse.Error.Message}\"", nameof(ParseResponse));
                    return (null, HttpErrorCode.AuthLoginTokenInvalid);
                }
                // Positive codes are server errors and end as ErrorResponse. Zero or negative
                // codes are logged as interceptor errors and return InvalidCertificate, which
                // makes the callers try a certificate upgrade.
                if (baseResponse.Error.Code > 0)
                {
                    Logger<JsonCall>.E($"server error : code={baseResponse.Error.Code} message=\"{baseResponse.Error.Message}\"", nameof(ParseResponse));
                }
                else
                {
                    Logger<JsonCall>.E($"interceptor error : code={baseResponse.Error.Code} message=\"{baseResponse.Error.Message}\"", nameof(ParseResponse));
                    return (null, HttpErrorCode.InvalidCertificate);
                }
            }
            // Reached when the error object is missing or the error code is positive and not 812.
            return (null, HttpErrorCode.ErrorResponse);
        }

        private JsonCall(string region, HttpMessageHandler interceptor = null)
        {
            _region = region;
            _interceptor = interceptor;
            _httpClient = interceptor != null ? new HttpClient(interceptor) : new HttpClient();
        }

        public void Dispose()
        {
            _interceptor?.Dispose();
            _httpClient.Dispose();
        }

        internal async Task<(R, HttpErrorCode)> MakeGetCallAsync<R>(string path, Func<R, bool> verifier = null) where R : class
        {
            // No request is sent when the network check fails, and callers get InternetUnavailable
            // with null content.
            if (!NetworkUtil.IsConnected())
            {
                return (null, HttpErrorCode.InternetUnavailable);
            }
            Logger<JsonCall>.D($"Calling GET {path} on {_region}");
            (R content, HttpErrorCode error) = await ParseResponse(await HttpUtil.SendAsync(_httpClient, () => new HttpRequestMessage() { Method = HttpMethod.Get, RequestUri = new Uri(SolvonoConfig.GetBaseUrl(_region) + path) }), verifier);
            // Only InvalidCertificate leads to an upgrade and retry; every other result, including
            // Ok, is returned as is.
            if (error != HttpErrorCode.InvalidCertificate)
            {
                return (content, error);
            }
            // The retry below happens at most once, and its result is returned even if it is
            // InvalidCertificate again.
            if (!await ICertController.GetProvider().UpgradeCertificateAsync(_region))
            {
                Logger<JsonCall>.E("failed to upgrade certificate", nameof(MakeGetCallAsync));
                return (null, error);
            }
            Logger<JsonCall>.D($"Calling GET {path} on {_region} again");
            return await ParseResponse(await HttpUtil.SendAsync(_httpClient, () => new HttpRequestMessage() { Method = HttpMethod.Get, RequestUri = new Uri(SolvonoConfig.GetBaseUrl(_region) + path) }), verifier);
        }

        internal async Task<(R, HttpErrorCode)> MakePostCallAsync<R>(string path, string content, System.Collections.Generic.Dictionary<string, string> header = null, Func<R, bool> verifier = null) where R : class
        {
            if (!NetworkUtil.IsConnected())
            {
                return (null, HttpErrorCode.InternetUnavailable);
            }
            Logger<JsonCall>.D($"Calling POST {path} on {_region}");
            (R content2, HttpErrorCode error) = await ParseResponse(await HttpUtil.SendAsync(_httpClient, () =>
            {
                // The request is built inside a factory so that each send gets a fresh
                // HttpRequestMessage, since one message can be sent only once.
                var request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    Content = new StringContent(content, Encoding.UTF8, "application/json"),
                    RequestUri = new Uri(SolvonoConfig.GetBaseUrl(_region) + path),
                };
                header?.ForEach(p => { request.Headers.Add(p.Key, p.Value); });
                return request;
            }), verifier);
            // The upgrade call itself never upgrades again, or a bad reply would recurse forever.
            if (error != HttpErrorCode.InvalidCertificate || path == SolvonoConfig.GetApiConfig().Path.UpgradeCert)
            {
                return (content2, error);
            }
            // A failed upgrade returns null content with the original InvalidCertificate code.
            if (!await ICertController.GetProvider().UpgradeCertificateAsync(_region))
            {
                Logger<JsonCall>.E("failed to upgrade certificate", nameof(MakePostCallAsync));
                return (null, error);
            }
            Logger<JsonCall>.D($"Calling POST {path} on {_region} again");
            // The retry rebuilds the same request as the first attempt, with the same body, path
            // and headers.
            return await ParseResponse(await HttpUtil.SendAsync(_httpClient, () =>
            {
                var request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    Content = new StringContent(content, Encoding.UTF8, "application/json"),
                    RequestUri = new Uri(SolvonoConfig.GetBaseUrl(_region) + path),
                };
                header?.ForEach(p => { request.Headers.Add(p.Key, p.Value); });
                return request;
            }), verifier);
        }

        /// <summary>
        /// The encryption and verification path lists go only to the HttpInterceptor, and callers
        /// pass null for either.
        /// </summary>
        internal static JsonCall CreateInstance(string region, string[] pathForEncryption, string[] pathForVerification)
        {
            return new JsonCall(region, new HttpInterceptor(region, pathForEncryption, pathForVerification));
        }

        /// <summary>
        /// Lets callers compare the region this instance was built for with the current one.
        /// </summary>
        internal string GetRegion()
        {
            return _region;
        }
    }
}
