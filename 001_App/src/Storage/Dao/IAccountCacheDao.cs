/*
 * Holds one process-wide account-cache store. GetProvider returns null until SetProvider runs, and
 * AccountService dereferences it with !, so registration comes first.
 */
using App.Storage.Entity;

namespace App.Storage.Dao {
    internal abstract class IAccountCacheDao {
        private static IAccountCacheDao? s_Provider;

        internal static void SetProvider(IAccountCacheDao? provider) { s_Provider = provider; }
        internal static IAccountCacheDao? GetProvider() { return s_Provider; }

        internal abstract AccountCache? Load();
        internal abstract bool Save(AccountCache info);
        internal abstract bool Del();
    }
}
