/*
 * Keeps the own trust-ring key and peer keys in one persistent table. The own key is the row with
 * a non-empty PublicKeySignature, and AddPeerKeyInfo writes peers with an empty one so they are
 * never taken for it. The own KeyId is cached in static s_myKeyId, which SetMyKeyInfo updates on
 * success.
 */
using App.Storage.Entity;
using Microsoft.Data.Sqlite;
using Dapper;
using System;
using App.Utils;

namespace App.Storage.Dao {
    internal class TrustRingKeyInfoDao : ITrustRingKeyInfoDao {
        /// <summary>
        /// Own KeyId shared by all instances; null means it has not been found yet or was removed.
        /// </summary>
        private static string? s_myKeyId = null;
        private static readonly SqliteConnection s_connection = DataBaseManager.GetPersistentDBConnection();

        private static bool Add(TrustRingKeyInfo info) {
            return s_connection.Execute(SqlHelper<TrustRingKeyInfo>.InsertSql(info)) > 0;
        }

        internal override TrustRingKeyInfo? Get(string keyId) {
            return string.IsNullOrEmpty(keyId) ? null : s_connection.QueryFirstOrDefault<TrustRingKeyInfo>(SqlHelper<TrustRingKeyInfo>.Select(
                condition: "KeyId=@KeyId"
            ), new { KeyId = keyId });
        }

        private static bool Del(string keyId) {
            return string.IsNullOrEmpty(keyId) ? false : s_connection.Execute(SqlHelper<TrustRingKeyInfo>.Delete(
                condition: "KeyId=@KeyId"
            ), new { KeyId = keyId }) > 0;
        }

        /// <summary>
        /// The ??= operator caches only a non-null result, so while no own key exists every call
        /// queries again.
        /// </summary>
        private static string? MyKeyId() {
            return s_myKeyId ??= s_connection.QueryFirstOrDefault<string>(SqlHelper<TrustRingKeyInfo>.Select(
                colume: "KeyId",
                condition: "PublicKeySignature!=''"
            ));
        }

        /// <summary>
        /// Takes the larger of the first PublicKeyVersion from the ordered query and the own key's
        /// version. With an empty table both sides are 0, giving 0.
        /// </summary>
        internal override long GetLatestPkVersion() {
            var self = GetMyKeyInfo();
            var max = Math.Max(
                s_connection.QueryFirstOrDefault<long>(SqlHelper<TrustRingKeyInfo>.Select(
                    colume: "PublicKeyVersion",
                    order: "PublicKeyVersion"
                )),
                self?.PublicKeyVersion ?? 0);
            return max;
        }

        internal override bool AddPeerKeyInfo(string keyId, string pk, long version = -9223372036854775808L) {
            return Add(new TrustRingKeyInfo {
                KeyId = keyId,
                PublicKey = pk,
                PublicKeyVersion = version,
                PublicKeySignature = "",
            });
        }

        /// <summary>
        /// With includeMyKey false and an own key known, every row except the own key is deleted.
        /// Otherwise the whole table is cleared.
        /// </summary>
        internal override void Del(bool includeMyKey) {
            if (!includeMyKey && MyKeyId() != null) {
                s_connection.Execute(SqlHelper<TrustRingKeyInfo>.Delete(
                    condition: "KeyId!=@KeyId"
                ), new { KeyId = s_myKeyId });
            } else {
                s_connection.Execute(SqlHelper<TrustRingKeyInfo>.Delete());
            }
        }

        /// <summary>
        /// Null deletes the own key's row and forgets its id; with no own key, Del gets null and
        /// false is returned. A non-null info becomes the own key only if its insert succeeds.
        /// </summary>
        internal override bool SetMyKeyInfo(TrustRingKeyInfo? info) {
            if (info == null) {
                if (Del(MyKeyId())) {
                    s_myKeyId = null;
                    return true;
                }
            } else {
                if (Add(info)) {
                    s_myKeyId = info.KeyId;
                    return true;
                }
            }
            return false;
        }

        internal override TrustRingKeyInfo? GetMyKeyInfo() {
            return Get(MyKeyId());
        }
    }
}
