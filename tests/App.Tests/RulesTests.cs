/*
 * Checks building blocks of the service inside the test process: AES-GCM and the installation's
 * data protection, the certificate store, certificate upgrades against a local HTTP stub, the
 * protobuf encoding of config messages, and how bad cloud replies end. The static constructor runs
 * once before any test. It loads settings that point at a temporary data folder with home region
 * SG and registers the DAO and controller providers. Every test then shares those providers and
 * that folder, so regions added by one test stay visible to the others. ServeJson stands in for
 * the cloud and answers every path with JSON chosen by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using App.Cloud.Common;
using App.Cloud.GlobalUrl;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;
using Google.Protobuf;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Rules that the jobs rest on, run in this process against a data folder of its own.
    /// </summary>
    public class RulesTests
    {
        static RulesTests()
        {
            // A new folder for each run, so certificates and URLs stored by earlier runs never
            // leak in.
            string folder = Directory.CreateTempSubdirectory("dsf-rules-").FullName;
            string config = Path.Combine(folder, "settings.json");
            // Serializing the path makes it a valid JSON string, escaping any backslashes or
            // quotes the folder path holds.
            File.WriteAllText(config, $"{{\"DataFolder\":{System.Text.Json.JsonSerializer.Serialize(folder)},\"HomeRegion\":\"SG\"}}");
            Settings.Load(config);
            ICertDao.SetProvider(new CertDao());
            IGlobalUrlDao.SetProvider(new GlobalUrlDao());
            ICertController.SetProvider(new Cloud.Cert.Controller());
        }

        [Fact]
        public void AesGcmRoundTripsAndRejectsAlteredData()
        {
            byte[] key = RandomNumberGenerator.GetBytes(32);
            byte[] sealedData = AesUtil.EncryptGcm(key, Encoding.UTF8.GetBytes("secret"));
            Assert.Equal("secret", Encoding.UTF8.GetString(AesUtil.DecryptGcm(key, sealedData)));

            // Flips one bit of the last byte; GCM authenticates all of its output, so decryption
            // must fail, and DecryptGcm reports that as null instead of throwing.
            sealedData[^1] ^= 1;
            Assert.Null(AesUtil.DecryptGcm(key, sealedData));
            // Data sealed with one random key and opened with another fails the same way, with
            // null.
            Assert.Null(AesUtil.DecryptGcm(RandomNumberGenerator.GetBytes(32), AesUtil.EncryptGcm(key, new byte[] { 1 })));
            // An argument of 11 in the second place is refused as soon as the cipher is created.
            Assert.Throws<ArgumentException>(() => IAesCipher.CreateGcm(key, 11, null));
            // 20 bytes is not an AES key size (16, 24 or 32), so creation throws.
            Assert.Throws<ArgumentException>(() => IAesCipher.CreateGcm(new byte[20]));
        }

        [Fact]
        public void ProtectedSecretsOpenOnlyWithThisInstallationsKey()
        {
            byte[] secret = RandomNumberGenerator.GetBytes(32);
            byte[] blob = DpUtil.Protect(secret);
            // The secret must not appear as a plain run of bytes anywhere inside the protected
            // blob.
            Assert.False(blob.AsSpan().IndexOf(secret) >= 0);
            Assert.Equal(secret, DpUtil.Unprotect(blob));
            // A blob sealed with some other key is refused with null, not with an exception.
            Assert.Null(DpUtil.Unprotect(AesUtil.EncryptGcm(RandomNumberGenerator.GetBytes(32), secret)));
        }

        [Fact]
        public void CertificatesOfTwoRegionsWithOneVersionBothStay()
        {
            var dao = ICertDao.GetProvider();
            // Both regions use version 9; both writes succeed and neither replaces the other, so
            // entries are told apart by region.
            Assert.True(dao.Set(9, "sign-AA", "encrypt-AA", "AA"));
            Assert.True(dao.Set(9, "sign-BB", "encrypt-BB", "BB"));
            Assert.Equal("sign-AA", dao.Get("AA").CertForVerification);
            Assert.Equal("sign-BB", dao.Get("BB").CertForVerification);
        }

        /// <summary>
        /// Answers each request on a free local port with the JSON that reply gives for its path.
        /// </summary>
        private static HttpListener ServeJson(Func<string, string> reply, out int port)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can
            // bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves requests in the background while the listener runs; the task is not awaited,
            // and each request is answered and closed before the next one is taken.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // Only the path is passed on, so replies can differ by endpoint but not by
                    // query or body.
                    byte[] body = Encoding.UTF8.GetBytes(reply(context.Request.Url.AbsolutePath));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public void AnExpiredCertificateUnderThePinnedRootIsNotStored()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "ca");
            // The CA certificate and its private key are read from the ca folder in the test
            // output.
            using var caCert = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(folder, "service-ca.cer"));
            using var caKey = ECDsa.Create();
            caKey.ImportFromPem(File.ReadAllText(Path.Combine(folder, "service-ca.key")));
            // Joining certificate and key gives an issuer that can sign.
            using var issuer = caCert.CopyWithPrivateKey(caKey);
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            // A P-256 leaf signed by that CA, valid for one minute from the CA's own NotBefore,
            // with a random 8-byte serial.
            using var expired = new CertificateRequest("CN=expired", key, HashAlgorithmName.SHA256)
                .Create(issuer, issuer.NotBefore, issuer.NotBefore.AddMinutes(1), RandomNumberGenerator.GetBytes(8));
            // Serializing the PEM yields a quoted JSON string with its line breaks escaped, ready
            // to drop into the reply below.
            string pem = System.Text.Json.JsonSerializer.Serialize(expired.ExportCertificatePem());

            // Every path gets the same success reply, offering version 7 with the expired
            // certificate for both signing and encryption.
            using var listener = ServeJson(path => $"{{\"success\":true,\"code\":200,\"data\":{{\"version\":7,\"cert4Sign\":{pem},\"cert4Encrypt\":{pem}}}}}", out int port);
            string region = "EX";
            // Region EX is used only here, so no other test's URL or stored certificate can affect
            // the result.
            IGlobalUrlDao.GetProvider().Add(new GlobalUrlInfo { RegionCode = region, Url = $"http://127.0.0.1:{port}", Version = 1 });

            // .Result blocks on the upgrade; false together with no stored entry shows the
            // certificate is refused before anything is stored.
            Assert.False(ICertController.GetProvider().UpgradeCertificateAsync(region).Result);
            Assert.Null(ICertDao.GetProvider().Get(region));
        }

        [Fact]
        public void ConfigMessagesMatchTheProtobufWireFormat()
        {
            // One item, a region condition and a match map that gets one entry below.
            var request = new CheckUpdateConfigRequest
            {
                ItemList = [new CheckUpdateConfigItem { ConfigCode = "SG", Version = -1 }],
                SystemCondition = new SystemCondition { RegionCode = "SG" },
                MatchCondition = new MatchCondition(),
            };
            request.MatchCondition.Conditions["k"] = "v";
            // Each top-level field is read as length-delimited bytes, which works only because
            // every field this request writes is a nested message or a list of them.
            var input = new CodedInputStream(CheckUpdateConfigRequest.Adapter.Encode(request));
            var fields = new List<(int, ByteString)>();
            for (uint tag = input.ReadTag(); tag != 0; tag = input.ReadTag())
            {
                fields.Add((WireFormat.GetTagFieldNumber(tag), input.ReadBytes()));
            }
            // Field numbers in write order: the item list, the system condition and the match
            // condition; field 2 is not written for this request.
            Assert.Equal(new[] { 1, 3, 4 }, fields.Select(p => p.Item1));
            var item = new CodedInputStream(fields[0].Item2.ToByteArray());
            // Tags are skipped; the item's code comes first and its version second.
            item.ReadTag();
            Assert.Equal("SG", item.ReadString());
            item.ReadTag();
            // -1 reads back through plain ReadInt32, so the version is written as an ordinary
            // int32 varint, not zig-zag encoded.
            Assert.Equal(-1, item.ReadInt32());
            // The match condition's bytes must be exactly one map entry holding key k and value v.
            Assert.Equal(new byte[] { 10, 1, (byte)'k', 18, 1, (byte)'v' }, fields[2].Item2.ToByteArray());

            // Fields that the decoder does not know are skipped, in the message and in its items.
            using var stream = new MemoryStream();
            // The response is built by hand, with its known fields out of order and unknown fields
            // around them.
            var output = new CodedOutputStream(stream);
            output.WriteTag(9, WireFormat.WireType.Fixed64);
            output.WriteFixed64(7);
            output.WriteTag(2, WireFormat.WireType.LengthDelimited);
            output.WriteBytes(ByteString.CopyFrom(new byte[] { 0x4d, 1, 2, 3, 4, 0x1a, 1, (byte)'u', 0x0a, 2, (byte)'S', (byte)'G', 0x10, 3 }));
            output.WriteTag(11, WireFormat.WireType.LengthDelimited);
            output.WriteString("ignored");
            // The error code comes last, after the items, so decoding must not depend on field
            // order.
            output.WriteTag(1, WireFormat.WireType.Varint);
            output.WriteInt32(5);
            output.Flush();
            // Adapter.Decode has to skip fields 9 and 11, and the unknown fields inside the item,
            // to reach these values.
            var response = CheckUpdateConfigResponse.Adapter.Decode(stream.ToArray());
            Assert.Equal(5, response.ErrorCode);
            Assert.Equal(("SG", 3, "u"), (response.ItemList.Single().ConfigCode, response.ItemList.Single().Version, response.ItemList.Single().Url));
        }

        [Fact]
        public void BadCloudRepliesEndInAFailureNotARecursionOrACrash()
        {
            // Counts requests, so the test can show how many calls the failures cost; a recursion
            // would push the count up or never return.
            int requests = 0;
            using var listener = ServeJson(path =>
            {
                requests++;
                // Only /timestamp succeeds, and it does so with null data; every other path
                // reports failure.
                return path == "/timestamp"
                    ? "{\"success\":true,\"data\":null}" : "{\"success\":false,\"error\":{\"code\":0,\"message\":\"bad\"}}";
            }, out int port);
            // The home region of these tests.
            string region = "SG";
            IGlobalUrlDao.GetProvider().Add(new GlobalUrlInfo { RegionCode = region, Url = $"http://127.0.0.1:{port}", Version = 1 });
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            string pem = new CertificateRequest("CN=t", key, HashAlgorithmName.SHA256)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)).ExportCertificatePem();

            // The upgrade stops at the first failing reply: exactly one request.
            Assert.False(ICertController.GetProvider().UpgradeCertificateAsync(region).Result);
            Assert.Equal(1, requests);

            // A timestamp reply without data fails verification, and the upgrade it leads to
            // fails once more.
            ICertDao.GetProvider().Set(1, pem, pem, region);
            // With a version-1 self-signed certificate now stored for SG, GetTimestamp asks once
            // and the upgrade it leads to asks once more: 1 + 1 + 1 = 3 requests, ending in -1.
            Assert.Equal(-1, new Cloud.Timestamp.Controller().GetTimestamp());
            Assert.Equal(3, requests);
        }
    }
}
