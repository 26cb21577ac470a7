// Local stand-in for the account cloud that 001_App calls: certificate upgrade, encrypted user info, token check,
// trust ring join and pull, signed time and the config service. State is kept in memory; replies are computed
// from the requests, and certificates are issued at start by the test CA in ca/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Google.Protobuf;

namespace Cloud
{
    public class CloudServer
    {
        /// <summary>
        /// The error code the client reads as an invalid access token.
        /// </summary>
        public const int TokenInvalid = 812;

        private class Account
        {
            public string UserId;
            public string UserName;
            public string Country;
            public string Avatar;
        }

        /// <summary>
        /// One trust-ring entry; the property order is the order that the client signs.
        /// </summary>
        private class RingItem
        {
            [JsonPropertyName("key")]
            public string Key { get; set; }

            [JsonPropertyName("keyId")]
            public string KeyId { get; set; }
        }

        private static readonly JsonSerializerOptions s_json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly ConcurrentDictionary<string, Account> _accounts = new();
        private readonly Dictionary<string, SortedDictionary<string, string>> _rings = new();
        private readonly Dictionary<string, long> _ringVersions = new();
        private readonly object _lock = new();
        private readonly ECDsa _signKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        private readonly ECDsa _encryptKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        private readonly string _cert4Sign;
        private readonly string _cert4Encrypt;
        private HttpListener _listener;

        /// <summary>
        /// Version of the certificates issued at start: the time they were issued, so that a restarted
        /// stand-in's new certificates are newer than the ones a service stored.
        /// </summary>
        public long CertVersion { get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Version of the base URLs that the config service hands out.
        /// </summary>
        public int UrlVersion { get; } = 1;

        /// <summary>
        /// Added to this machine's clock for the signed time.
        /// </summary>
        public TimeSpan ClockOffset { get; set; }

        /// <summary>
        /// "METHOD path" of every request, in arrival order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new();

        /// <summary>
        /// The "timestamp" field of the last user-info request.
        /// </summary>
        public long LastUserInfoTimestamp { get; private set; }

        public string BaseUrl { get; private set; }

        public CloudServer()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "ca");
            using var caCert = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(folder, "service-ca.cer"));
            using var caKey = ECDsa.Create();
            caKey.ImportFromPem(File.ReadAllText(Path.Combine(folder, "service-ca.key")));
            using var issuer = caCert.CopyWithPrivateKey(caKey);
            _cert4Sign = Issue(issuer, "CN=Local Cloud Signing", _signKey);
            _cert4Encrypt = Issue(issuer, "CN=Local Cloud Encryption", _encryptKey);
        }

        private static string Issue(X509Certificate2 issuer, string subject, ECDsa key)
        {
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            var notBefore = new DateTimeOffset(issuer.NotBefore) > DateTimeOffset.UtcNow.AddHours(-1) ? new DateTimeOffset(issuer.NotBefore) : DateTimeOffset.UtcNow.AddHours(-1);
            using var cert = request.Create(issuer, notBefore, DateTimeOffset.UtcNow.AddYears(1), RandomNumberGenerator.GetBytes(8));
            return PemEncoding.WriteString("CERTIFICATE", cert.RawData);
        }

        public void AddAccount(string token, string userId, string userName, string country, string avatar = null)
        {
            _accounts[token] = new Account { UserId = userId, UserName = userName, Country = country, Avatar = avatar };
        }

        /// <summary>
        /// From now on the token is answered with error 812.
        /// </summary>
        public void RevokeToken(string token)
        {
            _accounts.TryRemove(token, out _);
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            BaseUrl = $"http://127.0.0.1:{port}";
            _ = Task.Run(AcceptAsync);
        }

        public void Stop()
        {
            _listener?.Close();
        }

        private async Task AcceptAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            Requests.Enqueue($"{request.HttpMethod} {path}");
            using var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            try
            {
                if (path == "/config/checkUpdate")
                {
                    Reply(context, 200, "application/x-protobuf", CheckUpdateConfig(body.ToArray()));
                    return;
                }
                JsonObject reply = path switch
                {
                    "/crypto/cert/upgrade" => UpgradeCert(Parse(body)),
                    "/userInfo" => Encrypt(request, UserInfo(Parse(body))),
                    "/auth/accessToken" => AuthAccessToken(Parse(body)),
                    "/publicKey/accessToken" => JoinTrustRing(Parse(body)),
                    "/keyList/accessToken" => Encrypt(request, PullTrustRing(Parse(body))),
                    "/timestamp" => Timestamp(),
                    _ => null,
                };
                if (reply == null)
                {
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                    return;
                }
                Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString(s_json)));
            }
            catch (Exception e)
            {
                Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        private static JsonObject Parse(MemoryStream body)
        {
            return JsonNode.Parse(body.ToArray())!.AsObject();
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, byte[] content)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = content.Length;
            context.Response.OutputStream.Write(content);
            context.Response.Close();
        }

        private static JsonObject Success(JsonNode data)
        {
            return new JsonObject { ["success"] = true, ["data"] = data };
        }

        private static JsonObject Error(int code, string message)
        {
            return new JsonObject { ["success"] = false, ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
        }

        /// <summary>
        /// DER ECDSA over "k1=v1&amp;k2=v2..." with the keys sorted ordinally.
        /// </summary>
        private static string Sign(ECDsa key, IEnumerable<KeyValuePair<string, string>> values)
        {
            string text = string.Join("&", values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            lock (key)
            {
                return Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
            }
        }

        private static string OwnerId(Account account)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(account.UserId)));
        }

        private Account FindAccount(JsonObject body, string field)
        {
            return body[field]?.GetValue<string>() is string token && _accounts.TryGetValue(token, out var account) ? account : null;
        }

        /// <summary>
        /// Replaces "data" by {"cipher","iv"} as a JSON string: AES-256-GCM under a key derived
        /// from ECDH with the request's temporary key, HMAC-SHA256 keyed by its salt, then
        /// HKDF-Expand with its info.
        /// </summary>
        private JsonObject Encrypt(HttpListenerRequest request, JsonObject reply)
        {
            if (reply["data"] is not JsonNode data)
            {
                return reply;
            }
            var scene = JsonNode.Parse(request.Headers["cipherInfo"])!["dsf"]!;
            using var peer = ECDiffieHellman.Create();
            peer.ImportSubjectPublicKeyInfo(Convert.FromBase64String(scene["tmpPublicKey"]!.GetValue<string>()), out _);
            using var own = ECDiffieHellman.Create(_encryptKey.ExportParameters(true));
            byte[] prk = own.DeriveKeyFromHmac(peer.PublicKey, HashAlgorithmName.SHA256, Convert.FromBase64String(scene["salt"]!.GetValue<string>()));
            byte[] key = HKDF.Expand(HashAlgorithmName.SHA256, prk, 32, Convert.FromBase64String(scene["info"]?.GetValue<string>() ?? ""));
            byte[] plain = Encoding.UTF8.GetBytes(data.ToJsonString(s_json));
            byte[] iv = RandomNumberGenerator.GetBytes(12);
            byte[] cipher = new byte[plain.Length + 16];
            using (var gcm = new AesGcm(key, 16))
            {
                gcm.Encrypt(iv, plain, cipher.AsSpan(0, plain.Length), cipher.AsSpan(plain.Length));
            }
            reply["data"] = new JsonObject { ["cipher"] = Convert.ToBase64String(cipher), ["iv"] = Convert.ToBase64String(iv) }.ToJsonString();
            return reply;
        }

        private JsonObject UpgradeCert(JsonObject body)
        {
            if (body["version"]?.GetValue<long>() == CertVersion)
            {
                return new JsonObject { ["success"] = true, ["code"] = 304 };
            }
            return new JsonObject
            {
                ["success"] = true,
                ["code"] = 200,
                ["data"] = new JsonObject { ["version"] = CertVersion, ["cert4Sign"] = _cert4Sign, ["cert4Encrypt"] = _cert4Encrypt },
            };
        }

        private JsonObject UserInfo(JsonObject body)
        {
            LastUserInfoTimestamp = body["timestamp"]?.GetValue<long>() ?? 0;
            if (FindAccount(body, "accessToken") is not Account account)
            {
                return Error(TokenInvalid, "access token invalid");
            }
            var data = new JsonObject
            {
                ["userId"] = account.UserId,
                ["userName"] = account.UserName,
                ["accountName"] = account.UserName,
                ["country"] = account.Country,
            };
            if (account.Avatar != null)
            {
                data["avatar"] = new JsonObject { ["default"] = account.Avatar, ["personalizationDefault"] = account.Avatar };
            }
            return Success(data);
        }

        private JsonObject AuthAccessToken(JsonObject body)
        {
            return FindAccount(body, "accessToken") is null ? Error(TokenInvalid, "access token invalid") : Success(new JsonObject());
        }

        /// <summary>
        /// Checks the device's signature over its request, adds its key under
        /// "deviceType_deviceId" and signs keyId, ownerId, pk and the new ring version.
        /// </summary>
        private JsonObject JoinTrustRing(JsonObject body)
        {
            if (FindAccount(body, "auth") is not Account account)
            {
                return Error(TokenInvalid, "access token invalid");
            }
            string pk = body["pk"]!.GetValue<string>();
            var signed = body.Where(p => p.Key != "sign" && p.Value != null)
                .Select(p => KeyValuePair.Create(p.Key, p.Value!.GetValueKind() == JsonValueKind.String ? p.Value.GetValue<string>() : p.Value.ToJsonString()));
            string text = string.Join("&", signed.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            using (var device = ECDsa.Create())
            {
                device.ImportSubjectPublicKeyInfo(Convert.FromBase64String(pk), out _);
                if (!device.VerifyData(Encoding.UTF8.GetBytes(text), Convert.FromBase64String(body["sign"]!.GetValue<string>()),
                    HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence))
                {
                    return Error(1001, "device signature invalid");
                }
            }
            string keyId = $"{body["deviceType"]}_{body["deviceId"]!.GetValue<string>()}";
            long version;
            lock (_lock)
            {
                if (!_rings.TryGetValue(account.UserId, out var ring))
                {
                    _rings[account.UserId] = ring = new SortedDictionary<string, string>(StringComparer.Ordinal);
                }
                ring[keyId] = pk;
                version = _ringVersions[account.UserId] = _ringVersions.GetValueOrDefault(account.UserId) + 1;
            }
            var values = new Dictionary<string, string>
            {
                ["keyId"] = keyId,
                ["ownerId"] = OwnerId(account),
                ["pk"] = pk,
                ["version"] = version.ToString(),
            };
            return Success(new JsonObject
            {
                ["keyId"] = keyId,
                ["ownerId"] = values["ownerId"],
                ["version"] = values["version"],
                ["sign"] = Sign(_signKey, values),
            });
        }

        private JsonObject PullTrustRing(JsonObject body)
        {
            if (FindAccount(body, "auth") is not Account account)
            {
                return Error(TokenInvalid, "access token invalid");
            }
            List<RingItem> list;
            long version;
            lock (_lock)
            {
                list = _rings.GetValueOrDefault(account.UserId)?.Select(p => new RingItem { Key = p.Value, KeyId = p.Key }).ToList() ?? new();
                version = _ringVersions.GetValueOrDefault(account.UserId);
            }
            string listJson = JsonSerializer.Serialize(list, s_json);
            var values = new Dictionary<string, string>
            {
                ["list"] = listJson,
                ["ownerId"] = OwnerId(account),
                ["version"] = version.ToString(),
            };
            return Success(new JsonObject
            {
                ["list"] = JsonNode.Parse(listJson),
                ["ownerId"] = values["ownerId"],
                ["version"] = values["version"],
                ["sign"] = Sign(_signKey, values),
            });
        }

        private JsonObject Timestamp()
        {
            long now = (DateTimeOffset.UtcNow + ClockOffset).ToUnixTimeMilliseconds();
            return Success(new JsonObject { ["timestamp"] = now, ["sign"] = Sign(_signKey, [KeyValuePair.Create("timestamp", now.ToString())]) });
        }

        /// <summary>
        /// CheckUpdateConfigRequest in, CheckUpdateConfigResponse out: every requested item (1
        /// configCode, 2 version) older than UrlVersion gets this server's address as its url.
        /// </summary>
        private byte[] CheckUpdateConfig(byte[] body)
        {
            var items = new List<(string Code, int Version)>();
            var input = new CodedInputStream(body);
            for (uint tag = input.ReadTag(); tag != 0; tag = input.ReadTag())
            {
                if (WireFormat.GetTagFieldNumber(tag) != 1 || WireFormat.GetTagWireType(tag) != WireFormat.WireType.LengthDelimited)
                {
                    input.SkipLastField();
                    continue;
                }
                var item = new CodedInputStream(input.ReadBytes().ToByteArray());
                (string Code, int Version) value = ("", 0);
                for (uint itemTag = item.ReadTag(); itemTag != 0; itemTag = item.ReadTag())
                {
                    switch (WireFormat.GetTagFieldNumber(itemTag))
                    {
                        case 1: value.Code = item.ReadString(); break;
                        case 2: value.Version = item.ReadInt32(); break;
                        default: item.SkipLastField(); break;
                    }
                }
                items.Add(value);
            }

            using var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            output.WriteTag(1, WireFormat.WireType.Varint);
            output.WriteInt32(0);
            foreach (var (code, version) in items.Where(p => p.Version < UrlVersion))
            {
                using var itemStream = new MemoryStream();
                var item = new CodedOutputStream(itemStream);
                item.WriteTag(1, WireFormat.WireType.LengthDelimited);
                item.WriteString(code);
                item.WriteTag(2, WireFormat.WireType.Varint);
                item.WriteInt32(UrlVersion);
                item.WriteTag(3, WireFormat.WireType.LengthDelimited);
                item.WriteString(BaseUrl);
                item.Flush();
                output.WriteTag(2, WireFormat.WireType.LengthDelimited);
                output.WriteBytes(ByteString.CopyFrom(itemStream.ToArray()));
            }
            output.Flush();
            return stream.ToArray();
        }
    }
}
