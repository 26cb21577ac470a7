/*
 * Abstract global-URL store behind a static provider slot that holds null until SetProvider runs.
 * Count drives the login refresh, and GetLatestUrl does the per-region lookup.
 */
using App.Storage.Entity;

namespace App.Storage.Dao {
    internal abstract class IGlobalUrlDao {
        private static IGlobalUrlDao? s_Provider;

        internal static void SetProvider(IGlobalUrlDao? provider) { s_Provider = provider; }
        internal static IGlobalUrlDao? GetProvider() { return s_Provider; }

        internal abstract bool Del();
        internal abstract int Count();
        internal abstract bool Add(GlobalUrlInfo info);
        internal abstract string GetLatestUrl(string region);
    }
}
