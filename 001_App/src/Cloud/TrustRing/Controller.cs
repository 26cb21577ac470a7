/*
 * Joins this device to the account's trust ring and pulls the ring's member keys, using JSON POST
 * calls against the account's origin region. Joining signs the request fields with the caller's
 * ECDSA key. Both operations accept a response only after its signature verifies against the
 * server public key for that origin. All calls share one JSON call object, created lazily and
 * rebuilt under _lock when the origin changes. Failures found here come back as null or
 * long.MinValue entries in the result tuple.
 */
using App.Cloud.Common;
using App.Utils;
using DeviceId;
using PInvoke;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;

namespace App.Cloud.TrustRing
{
    internal partial class Controller : ITrustRingController
    {
        /// <summary>
        /// Null until first use; volatile so that a replacement made under the lock is seen by
        /// threads taking the unlocked checks.
        /// </summary>
        private volatile JsonCall? _jsonCall;

        /// <summary>
        /// Two branches: first use creates the call, and a later change of origin disposes and
        /// replaces it. Each branch checks again inside the lock so that only one thread does the
        /// work.
        /// </summary>
        private void CreateJsonCall()
        {
            if (_jsonCall == null)
            {
                lock (_lock)
                {
                    _jsonCall ??= JsonCall.CreateInstance(AccountUtil.Origin, [s_ApiPath.PullTrustRing], [s_ApiPath.JoinTrustRing]);
                }
            }
            else if (!AccountUtil.Origin.Equals(_jsonCall!.GetRegion()))
            {
                lock (_lock)
                {
                    if (!AccountUtil.Origin.Equals(_jsonCall!.GetRegion()))
                    {
                        _jsonCall!.Dispose();
                        _jsonCall = JsonCall.CreateInstance(AccountUtil.Origin, [s_ApiPath.PullTrustRing], [s_ApiPath.JoinTrustRing]);
                    }
                }
            }
        }

        /// <summary>
        /// Any JSON-named property added to a request type becomes part of the signed string
        /// without further changes here.
        /// </summary>
        private static string GenerateSignature(object request, IEcdsa ecdsa)
        {
            // Takes each instance property that has a JSON name, skips sign and null values, and
            // sorts by name ordinally. A join request gives
            // auth=A&deviceId=D&deviceType=0&pk=P&timestamp=T, with deviceId ahead of deviceType
            // because 'I' sorts before 'T'.
            string concat = string.Join(
                "&",
                request.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Select(p => new
                    {
                        Name = p.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name,
                        Value = p.GetValue(request)
                    })
                    .Where(p => p.Name != null && !p.Name.Equals("sign") && p.Value != null)
                    .OrderBy(p => p.Name, StringComparer.Ordinal)
                    .Select(p => $"{p.Name}={ToSignValue(p.Value!)}")
            );
            // The joined string is encoded as UTF-8, signed with SHA-256 and returned as Base64.
            return Ext.ToBase64(ecdsa.Sign(HashAlgorithmName.SHA256, Encoding.UTF8.GetBytes(concat)));
        }

        /// <summary>
        /// On success returns the server's signature, the key id and the parsed version; each
        /// failure path returns (null, null, long.MinValue).
        /// </summary>
        internal override (string?, string?, long) JoinTrustRing(IEcdsa ecdsa)
        {
            if (!AccountUtil.IsLoggedIn())
            {
                Logger<Controller>.E("norrotor not logged in", nameof(JoinTrustRing));
                return (null, null, long.MinValue);
            }
            // The key must be able to sign, since it signs the request below.
            if (ecdsa == null || !ecdsa.ForSign)
            {
                Logger<Controller>.E("Invalid ECDSA object", nameof(JoinTrustRing));
                return (null, null, long.MinValue);
            }
            CreateJsonCall();

            JoinTrustRingRequest requestData = new()
            {
                Auth = AccountUtil.AccessToken,
                PublicKey = ecdsa.EncodeRfc5480PublicKey().ToBase64(),
                Timestamp = TimeUtil.Current(),
                DeviceId = GenerateDeviceId(),
            };
            Dictionary<string, string> mapHeader = new()
            {
                { "x-dsf-domain", AccountUtil.Domain },
            };
            // Signed last, after every other field is set; sign is left out of the string, so
            // assigning it does not change what was signed.
            requestData.Signature = GenerateSignature(requestData, ecdsa);

            // DeviceType is never assigned here, so it stays 0 and keyId reads as 0_ followed by
            // the device id.
            string keyId = string.Format("{0}_{1}", requestData.DeviceType, requestData.DeviceId);

            // The verifier checks the server signature over the locally computed keyId, the public
            // key that was sent, the returned version and the owner hash, not over the response's
            // own keyId or ownerId fields.
            JoinTrustRingResponse? call = Ref.Take(
                _jsonCall!.MakePostCallAsync<JoinTrustRingResponse>(s_ApiPath.JoinTrustRing,
                JSON.ToJson(requestData), mapHeader, (resp) =>
                {
                    if (resp == null || resp.Data == null)
                    {
                        return false;
                    }
                    return EcUtil.VerifyWithServerPublicKey(resp.Data.Signature!, AccountUtil.Origin, new Dictionary<string, string>{
                        { "keyId", keyId },
                        { "pk", requestData.PublicKey },
                        { "version", resp.Data.Version! },
                        { "ownerId", AccountUtil.EncodeIdHash(null) },
                    });
                }).Result.Item1, out JoinTrustRingResponse resp
            );
            if (call == null)
            {
                return (null, null, long.MinValue);
            }
            // Version arrives as a string; a value that does not parse as a long fails the join
            // just like a missing response.
            if (!long.TryParse(resp.Data!.Version!, out long version))
            {
                return (null, null, long.MinValue);
            }
            return (resp.Data!.Signature, keyId, version);
        }

        /// <summary>
        /// Returns the ring's items and version, or (null, null) when not logged in or when the
        /// call fails.
        /// </summary>
        internal override (List<PullTrustRingResponse.ResponseData.ResponseItem>?, string?) PullTrustRing()
        {
            (List<PullTrustRingResponse.ResponseData.ResponseItem>?, string?) fail = (null, null);
            bool Verifier(PullTrustRingResponse resp)
            {
                // A reply missing its data, list or version is rejected before verification.
                if (resp.Data == null || resp.Data.List == null || resp.Data.Version == null)
                {
                    return false;
                }
                // The list is serialized sorted by KeyId for verification only, so the checked
                // form does not depend on the order the server sent; the returned list keeps the
                // server's order.
                return EcUtil.VerifyWithServerPublicKey(resp.Data.Signature!, AccountUtil.Origin,
                    new Dictionary<string, string>(){
                        {"list", JSON.ToJson(resp.Data.List.OrderBy(p => p.KeyId, StringComparer.Ordinal))},
                        {"ownerId", AccountUtil.EncodeIdHash(null)},
                        {"version", resp.Data.Version},
                });
            }

            if (!AccountUtil.IsLoggedIn())
            {
                Logger<Controller>.E("norrotor not logged in", nameof(PullTrustRing));
                return fail;
            }
            CreateJsonCall();

            // Unlike the join request, this request carries no signature of its own.
            PullTrustRingRequest requestData = new()
            {
                Auth = AccountUtil.AccessToken,
                Timestamp = TimeUtil.Current(),
            };

            Dictionary<string, string> mapHeader = new()
            {
                { "x-dsf-domain", AccountUtil.Domain },
            };
            var (resp, errorCode) = _jsonCall!.MakePostCallAsync<PullTrustRingResponse>(
                s_ApiPath.PullTrustRing, JSON.ToJson(requestData), mapHeader, Verifier).Result;
            // Any error code other than Ok yields (null, null).
            if (errorCode != HttpErrorCode.Ok)
            {
                return fail;
            }
            return (resp.Data!.List, resp.Data!.Version);
        }

        private readonly object _lock = new();
        private static readonly SolvonoConfig.ApiPath s_ApiPath = SolvonoConfig.GetApiConfig().Path;

        /// <summary>
        /// Booleans are lowercased so that true signs as true rather than True; every other value
        /// uses its ToString form.
        /// </summary>
        internal static string ToSignValue(object value)
        {
            if (!(value is bool))
            {
                return value.ToString();
            }
            return value.ToString().ToLower();
        }
    }

    /// <summary>
    /// The property names here define both the JSON body and the string that GenerateSignature
    /// signs.
    /// </summary>
    internal class JoinTrustRingRequest
    {
        [JsonPropertyName("auth")]
        public string? Auth { get; set; }

        [JsonPropertyName("pk")]
        public string? PublicKey { get; set; }

        [JsonPropertyName("sign")]
        public string? Signature { get; set; }

        [JsonPropertyName("deviceType")]
        public int DeviceType { get; set; }

        [JsonPropertyName("deviceId")]
        public string? DeviceId { get; set; }

        [JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }
    }

    internal class JoinTrustRingResponse
    {
        public class ResponseData
        {
            [JsonPropertyName("keyId")]
            public string? KeyId { get; set; }

            [JsonPropertyName("ownerId")]
            public string? OwnerId { get; set; }

            [JsonPropertyName("version")]
            public string? Version { get; set; }

            [JsonPropertyName("sign")]
            public string? Signature { get; set; }
        }

        [JsonPropertyName("data")]
        public ResponseData? Data { get; set; }
    }

    internal class PullTrustRingRequest
    {
        [JsonPropertyName("auth")]
        public string? Auth { get; set; }

        [JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }
    }

    internal class PullTrustRingResponse
    {
        public class ResponseData
        {
            /// <summary>
            /// The order attributes put key before keyId when an item is serialized, which fixes
            /// the JSON text that the pull verifier checks.
            /// </summary>
            public class ResponseItem
            {
                [JsonPropertyName("key")]
                [JsonPropertyOrder(10)]
                public string? PublicKey { get; set; }

                [JsonPropertyName("keyId")]
                [JsonPropertyOrder(20)]
                public string? KeyId { get; set; }
            }

            [JsonPropertyName("list")]
            public List<ResponseItem>? List { get; set; }

            [JsonPropertyName("ownerId")]
            public string? OwnerId { get; set; }

            [JsonPropertyName("sign")]
            public string? Signature { get; set; }

            [JsonPropertyName("version")]
            public string? Version { get; set; }
        }

        [JsonPropertyName("data")]
        public ResponseData? Data { get; set; }
    }
}
