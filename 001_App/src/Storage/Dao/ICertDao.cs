/*
 * Abstract certificate store behind a static provider slot. AccountService reads the certificate
 * for the current Origin when it saves the account cache.
 */
using App.Storage.Entity;

namespace App.Storage.Dao {
    internal abstract class ICertDao {
        private static ICertDao? s_Provider;

        internal static void SetProvider(ICertDao? provider) { s_Provider = provider; }
        internal static ICertDao? GetProvider() { return s_Provider; }

        internal abstract bool Set(long version, string certForVerification, string certForEncryption, string region);
        internal abstract CertInfo? Get(string region);
    }
}
