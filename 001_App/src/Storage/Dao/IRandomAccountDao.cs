/*
 * Abstract store for the persisted random account, behind a static provider slot.
 * GetNoneAccountHashData reads it and saves a new account when none exists.
 */
using App.Storage.Entity;

namespace App.Storage.Dao {
    internal abstract class IRandomAccountDao {
        private static IRandomAccountDao? s_Provider;
        internal static void SetProvider(IRandomAccountDao? provider) { s_Provider = provider; }
        internal static IRandomAccountDao? GetProvider() { return s_Provider; }
        internal abstract bool SaveRandomAccount(string account);
        internal abstract RandomAccountInfo? GetRandomAccount();
    }
}
