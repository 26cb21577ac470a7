/*
 * Abstract session-key store behind a static provider slot. Keys are saved, loaded and deleted per
 * session id, and the parameterless DelKey clears them all on login and logout.
 */
namespace App.Storage.Dao {
    internal abstract class ISessionCacheDao {
        private static ISessionCacheDao? s_Provider;

        internal static void SetProvider(ISessionCacheDao? provider) { s_Provider = provider; }
        internal static ISessionCacheDao? GetProvider() { return s_Provider; }

        internal abstract byte[]? LoadKey(string id);
        internal abstract bool SaveKey(string id, byte[] key);
        internal abstract void DelKey();
        internal abstract void DelKey(string id);
    }
}
