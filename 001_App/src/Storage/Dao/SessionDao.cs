/*
 * Stores session keys in the persistent database, one row per session id, protected with DpUtil
 * and then Base64-encoded.
 */
using App.Storage.Entity;
using Dapper;
using Microsoft.Data.Sqlite;
using App.Utils;

namespace App.Storage.Dao {
    internal class SessionDao : ISessionCacheDao {
        private static readonly SqliteConnection s_connection = DataBaseManager.GetPersistentDBConnection();

        /// <summary>
        /// Runs with no SessionId condition, so every session's key is removed.
        /// </summary>
        internal override void DelKey() {
            s_connection.Execute(SqlHelper<SessionCache>.Delete());
        }

        internal override void DelKey(string id) {
            s_connection.Execute(SqlHelper<SessionCache>.Delete(condition: "SessionId=@SessionId"), new { SessionId = id });
        }

        /// <summary>
        /// Returns null for an empty id or a missing row. Otherwise it decodes the Base64 text and
        /// unprotects it, reversing SaveKey.
        /// </summary>
        internal override byte[]? LoadKey(string id) {
            return string.IsNullOrEmpty(id) ? null : s_connection.QueryFirstOrDefault<SessionCache>(SqlHelper<SessionCache>.Select(
                condition: "SessionId=@SessionId"
            ), new { SessionId = id }) is not SessionCache cache ? null : DpUtil.Unprotect(Base64Util.Decode(cache.SessionKey));
        }

        /// <summary>
        /// Deleting the id's row before the insert keeps one key per session. A null key or empty
        /// id returns false without touching the table.
        /// </summary>
        internal override bool SaveKey(string id, byte[] key) {
            if (string.IsNullOrEmpty(id) || key == null)
                return false;
            s_connection.Execute(SqlHelper<SessionCache>.Delete(condition: "SessionId=@SessionId"), new { SessionId = id });
            return s_connection.Execute(SqlHelper<SessionCache>.InsertSql(new SessionCache {
                SessionId = id,
                SessionKey = Base64Util.Encode(DpUtil.Protect(key)),
            })) > 0;
        }
    }
}
