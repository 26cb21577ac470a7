/*
 * Intercepts outgoing HTTP requests and routes each one by an exact match on its absolute path. A
 * matched request either gets a fresh ECDH key and salt, and its AES-GCM reply payload is
 * decrypted, or gets only the certificate version attached; any other request is forwarded
 * unchanged. Both special routes first load the region's server certificate, and without a usable
 * one nothing is sent and a synthetic 200 reply with code -1 comes back. A successful decryption
 * replaces the reply's "data" with the decrypted object, and a failed one yields a synthetic 200
 * reply with code -2.
 */
using App.Service.Pipe.Protocol;
using App.Utils;
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;


namespace App.Cloud.Common
{
    using App.Storage.Dao;
    using App.Storage.Entity;
    using System.Runtime.Versioning;

    class HttpInterceptor(
        string region,
        string[] pathForEncryption,
        string[] pathForVerification
    ) : DelegatingHandler(new HttpClientHandler())
    {
        public const int NO_CERTIFICATE = -1;
        public const int DECRYPT_FAILED = -2;

        const int ECIES_KEY_LEN = 32;
        const int DEVICE_ID_LEN = 8;

        /// <summary>
        /// These go out with HTTP 200, so callers must read success and error.code (NO_CERTIFICATE
        /// or DECRYPT_FAILED) rather than trust the status code.
        /// </summary>
        static readonly string s_JsonContentForNoCertificate = $$$"""{"success":false,"error":{"code":{{{NO_CERTIFICATE}}},"message":"no encryption certificate"}}""";
        static readonly string s_JsonContentForDecryptFailed = $$$"""{"success":false,"error":{"code":{{{DECRYPT_FAILED}}},"message":"failed to decrypt"}}""";

        private readonly string _region = region;
        /// <summary>
        /// Null path lists become empty, so Contains in SendAsync never sees null and such a
        /// handler forwards every request unchanged.
        /// </summary>
        private readonly string[] _pathForEncryption = pathForEncryption ?? [];
        private readonly string[] _pathForVerification = pathForVerification ?? [];

        #region Private

        private static CipherConfig CreateCipherConfig(byte[] pk, long version)
        {
            return new CipherConfig
            {
                Scene = new()
                {
                    CertVersion = version,
                    PublicKey = pk.ToBase64()
                }
            };
        }

        private static CertConfig CreateCertConfig(long version)
        {
            return new CertConfig
            {
                Scene = new() { CertVersion = version, }
            };
        }

        /// <summary>
        /// Parses the stored certificate bytes, then builds an ECDH public key from its EC public
        /// key's explicit curve parameters. It returns (null, 0) when nothing is stored for the
        /// region or parsing fails. That includes a certificate without an EC key:
        /// GetECDsaPublicKey yields null and the next call throws into the catch.
        /// </summary>
        private static (ECDiffieHellmanPublicKey? PublicKey, long Version) GetServerNegotiationPublicKeyAndVersion(string region)
        {
            if (ICertDao.GetProvider().Get(region) is CertInfo certInfo)
            {
                try
                {
                    using var serverRsaCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(certInfo.CertForEncryption));
                    using var ecdhNegotiationPublicKey = ECDiffieHellman.Create(serverRsaCert.GetECDsaPublicKey().ExportExplicitParameters(false));
                    return (ecdhNegotiationPublicKey.PublicKey, certInfo.Version);
                }
                catch (Exception exception)
                {
                    Logger<HttpInterceptor>.E($"Server's negotiation public key is invalid for {region}: {exception.ToLoggingString()}");
                }
            }
            else
            {
                Logger<HttpInterceptor>.D($"Server's negotiation public key is unavailable for {region}");
            }
            return (null, 0);
        }

        /// <summary>
        /// Returns a string-valued property of a JSON object. When R is JsonObject, that string is
        /// itself parsed as JSON, so {"data":"{\"iv\":\"x\"}"} yields the inner object. Any other
        /// failure, or any other R, gives null. Malformed inner text makes JsonNode.Parse throw
        /// JsonException, which the caller catches.
        /// </summary>
        private static R? GetChild<R>(JsonNode? node, string field)
            where R : class
        {
            if (node == null || string.IsNullOrEmpty(field))
            {
                Logger<HttpInterceptor>.E("Invalid parameter");
                return null;
            }
            if (node is not JsonObject)
            {
                Logger<HttpInterceptor>.E("Not a Json object");
                return null;
            }
            if (!node.AsObject().TryGetPropertyValue(field, out JsonNode? valueNode))
            {
                Logger<HttpInterceptor>.E($"No such property {field}");
                return null;
            }
            if (valueNode is not JsonValue || !valueNode.AsValue().TryGetValue(out string? childStr))
            {
                Logger<HttpInterceptor>.E($"Invalid content of property {field}");
                return null;
            }
            if (typeof(R) == typeof(JsonObject))
            {
                return JsonNode.Parse(childStr) as R;
            }
            return childStr as R;
        }

        private async Task<HttpResponseMessage> SendAsyncWithEncryption(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var (ServerNegotiationPublicKey, Version) = GetServerNegotiationPublicKeyAndVersion(_region);
            if (ServerNegotiationPublicKey == null)
            {
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(s_JsonContentForNoCertificate, System.Text.Encoding.UTF8, "application/json"),
                };
            }

            // A new key pair is made per request, and its private half must stay alive until
            // DeriveKey below runs.
            using var clientNegotiationPrivateKey = IEcdh.Create("secp256r1");
            // The header carries this key's RFC 5480 public encoding plus the salt and info that
            // DeriveKey later reuses, letting the server derive the same key.
            CipherConfig cipherConfig = CreateCipherConfig(clientNegotiationPrivateKey.EncodeRfc5480PublicKey(), Version);
            request.Headers.Add("deviceId", RndUtil.GetRandomString(DEVICE_ID_LEN));
            request.Headers.Add("cipherInfo", JSON.ToJson(cipherConfig));

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            // Non-success statuses are returned untouched, with no decryption attempted.
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    JsonNode? dataRootNode = JsonNode.Parse(await response.Content.ReadAsStringAsync());
                    // Expects data to be a JSON string holding an object with Base64 "cipher" and
                    // "iv"; anything else is logged and the original response is returned.
                    if (GetChild<JsonObject>(dataRootNode, "data") is JsonObject dataObject &&
                        GetChild<string>(dataObject, "cipher") is string cipherBase64Str &&
                        GetChild<string>(dataObject, "iv") is string ivBase64Str)
                    {
                        byte[]? salt = cipherConfig.Scene!.Salt.FromBase64();
                        byte[]? info = cipherConfig.Scene!.Info.FromBase64();
                        byte[]? cipher = cipherBase64Str.FromBase64();
                        byte[]? iv = ivBase64Str.FromBase64();
                        // Key derivation (32 bytes), decryption and JSON parsing must all give
                        // non-null results; a null from any step sends the DECRYPT_FAILED reply
                        // instead.
                        if (clientNegotiationPrivateKey.DeriveKey(ServerNegotiationPublicKey, salt, info, ECIES_KEY_LEN) is byte[] sessionKey
                            && AesUtil.DecryptGcm(sessionKey, iv, cipher) is byte[] plainJsonText
                            && JSON.Parse(StringUtil.FromUtf8(plainJsonText)) is JsonNode value)
                        {
                            // Replaces the encrypted string with the decrypted node and keeps the
                            // other top-level fields and the original status code.
                            dataRootNode!["data"] = value;
                            return new HttpResponseMessage(response.StatusCode)
                            {
                                Content = new StringContent(dataRootNode.ToJsonString(), System.Text.Encoding.UTF8, "application/json"),
                            };
                        }
                        else
                        {
                            Logger<HttpInterceptor>.E("Decryption failed");
                            return new HttpResponseMessage(HttpStatusCode.OK)
                            {
                                Content = new StringContent(s_JsonContentForDecryptFailed, System.Text.Encoding.UTF8, "application/json"),
                            };
                        }
                    }
                    else
                    {
                        Logger<HttpInterceptor>.E("Bad cipher or iv in response message");
                    }
                }
                catch (JsonException)
                {
                    Logger<HttpInterceptor>.E("Server error : mal-formatted response");
                }
            }
            return response;
        }

        /// <summary>
        /// Adds only the certificate version header, with no key exchange, and passes the reply
        /// through as is. The certificate lookup still gates sending, though its key is not
        /// otherwise used.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsyncWithVerification(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var (ServerNegotiationPublicKey, Version) = GetServerNegotiationPublicKeyAndVersion(_region);
            if (ServerNegotiationPublicKey == null)
            {
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(s_JsonContentForNoCertificate, System.Text.Encoding.UTF8, "application/json"),
                };
            }

            CertConfig certConfig = CreateCertConfig(Version);
            request.Headers.Add("deviceId", RndUtil.GetRandomString(DEVICE_ID_LEN));
            request.Headers.Add("cipherInfo", JSON.ToJson(certConfig));

            return await base.SendAsync(request, cancellationToken);
        }

        #endregion

        /// <summary>
        /// Encryption paths are checked first, so a path in both lists is encrypted. Matching is
        /// exact and case-sensitive on AbsolutePath, which excludes the query string.
        /// </summary>
        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_pathForEncryption.Contains(request.RequestUri!.AbsolutePath))
            {
                return await SendAsyncWithEncryption(request, cancellationToken);
            }

            if (_pathForVerification.Contains(request.RequestUri!.AbsolutePath))
            {
                return await SendAsyncWithVerification(request, cancellationToken);
            }

            return await base.SendAsync(request, cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                InnerHandler?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
