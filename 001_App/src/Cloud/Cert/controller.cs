/*
 * Keeps each region's signing and encryption certificates current. UpgradeCertificateAsync sends
 * the stored version, or -1 when none is stored. On a 200 reply it checks both returned
 * certificates with VerifyCertificate before saving them with the new version, and a 304 reply
 * means the stored set is current. VerifyCertificate accepts a certificate when the platform chain
 * builds normally. It also accepts one that chains through the bundled intermediate to the bundled
 * root, even when that root is not in the system trust store.
 */
using App.Cloud.Common;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Logger = App.Utils.Logger<App.Cloud.Cert.Controller>;

namespace App.Cloud.Cert
{
    internal class Controller : ICertController
    {
        private static bool VerifyCertificate(string data)
        {
            X509Chain chain = null;
            X509Certificate2 targetCert = null;

            try
            {
                // Revocation is not checked, and validity is judged at the current local time.
                chain = new X509Chain
                {
                    ChainPolicy =
                    {
                        RevocationMode = X509RevocationMode.NoCheck,
                        RevocationFlag = X509RevocationFlag.ExcludeRoot,
                        VerificationFlags = X509VerificationFlags.NoFlag,
                        VerificationTime = DateTime.Now
                    }
                };

                chain.ChainPolicy.ExtraStore.AddRange(new[]
                {
                    new X509Certificate2(App.Properties.Resources.ZenriDor_Device_CA_E1),
                    new X509Certificate2(App.Properties.Resources.ZenriDor_Service_CA_E1),
                    Ref.Take(new X509Certificate2(App.Properties.Resources.ZenriDor_Global_Root_CA_E1), out X509Certificate2 customRoot)
                });

                targetCert = new X509Certificate2(Encoding.UTF8.GetBytes(data));
                if (chain.Build(targetCert))
                {
                    return true;
                }
                // The fallback for a failed build needs exactly three elements, which run from the
                // leaf first to the root last.
                if (chain.ChainElements.Count != 3)
                {
                    return false;
                }
                var rootElement = chain.ChainElements.Cast<X509ChainElement>().Last();
                // The root reached must be the bundled root, compared by thumbprint with
                // customRoot.
                if (!rootElement.Certificate.Thumbprint.Equals(customRoot.Thumbprint))
                {
                    return false;
                }
                // Every element except the root must carry no error status, so an expired or
                // otherwise faulty leaf or intermediate fails.
                if (chain.ChainElements.Cast<X509ChainElement>().Take(chain.ChainElements.Count - 1).Any(p => p.ChainElementStatus.Any(s => s.Status != X509ChainStatusFlags.NoError)))
                {
                    return false;
                }
                // The only accepted root problem is a single UntrustedRoot status; any other
                // combination falls through to false.
                if (rootElement.ChainElementStatus.Length == 1 && rootElement.ChainElementStatus[0].Status == X509ChainStatusFlags.UntrustedRoot)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.E("Failed to validate SOLVONO certificate, message=" + e.ToLoggingString(), nameof(VerifyCertificate));
            }
            finally
            {
                // The bundled certificates, the chain and the parsed certificate are disposed on
                // every path, including after an exception.
                chain?.ChainPolicy?.ExtraStore?.Cast<X509Certificate2>()?.ForEach(p => p.Dispose());
                chain?.Dispose();
                targetCert?.Dispose();
            }

            return false;
        }

        internal override async Task<bool> UpgradeCertificateAsync(string region)
        {
            var requestBody = new UpgradeCertRequest
            {
                Version = Ref.Take(ICertDao.GetProvider().Get(region), out CertInfo certInfo) != null ? certInfo.Version : -1,
            };
            // This short-lived JsonCall has no encryption or verification paths. If this POST
            // itself returns InvalidCertificate, MakePostCallAsync does not start another upgrade,
            // because this is the UpgradeCert path.
            using (var jsonCall = JsonCall.CreateInstance(region, null, null))
            {
                var response = await jsonCall.MakePostCallAsync<UpgradeCertResponse>(s_ApiPath.UpgradeCert, JSON.ToJson(requestBody));
                UpgradeCertResponse content = response.Item1;
                HttpErrorCode error = response.Item2;
                if (error == HttpErrorCode.Ok)
                {
                    if (content.Code == 200)
                    {
                        if (!VerifyCertificate(content.Data.CertForVerification))
                        {
                            Logger.E($"Invalid verification certificate for {region}", nameof(UpgradeCertificateAsync));
                            return false;
                        }
                        if (!VerifyCertificate(content.Data.CertForEncryption))
                        {
                            Logger.E($"Invalid encryption certificate for {region}", nameof(UpgradeCertificateAsync));
                            return false;
                        }
                        // Success depends on the store accepting the pair, and a failed save
                        // returns false.
                        return ICertDao.GetProvider().Set(content.Data.Version, content.Data.CertForVerification, content.Data.CertForEncryption, region);
                    }
                    if (content.Code == 304)
                    {
                        return true;
                    }
                }
            }
            // Any non-Ok error, and any reply code other than 200 or 304, ends here as false.
            return false;
        }

        private static readonly SolvonoConfig.ApiPath s_ApiPath = SolvonoConfig.GetApiConfig().Path;
    }
}
