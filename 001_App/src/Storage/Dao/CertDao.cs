using App.Storage.Entity;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using App.Utils;

namespace App.Storage.Dao {
    internal class CertDao : ICertDao {
        private static readonly SqliteConnection s_connection = DataBaseManager.GetPersistentDBConnection();

        /// <summary>
        /// Rejects a non-positive version or an empty certificate; region is not checked. Timestamp
        /// is local time in milliseconds since year one (ticks / 10000).
        /// </summary>
        internal override bool Set(long version, string certForVerification, string certForEncryption, string region) {
            if (version <= 0 || string.IsNullOrEmpty(certForVerification) || string.IsNullOrEmpty(certForEncryption)) return false;
            // Region is the key, so the insert replaces the region's certificate in one step; a
            // delete before it let a concurrent call find no certificate in between.
            var info = new CertInfo {
                Version = version,
                Timestamp = DateTime.Now.Ticks / 10000L,
                CertForVerification = certForVerification,
                CertForEncryption = certForEncryption,
                Region = region,
            };
            return s_connection.Execute(SqlHelper<CertInfo>.InsertSql(info)) > 0;
        }

        /// <summary>
        /// Null when the region has no certificate; otherwise the first row in Version order.
        /// </summary>
        internal override CertInfo? Get(string region) {
            return s_connection.QueryFirstOrDefault<CertInfo>(SqlHelper<CertInfo>.Select(
                condition: "Region=@Region",
                order: "Version"
            ), new { Region = region });
        }
    }
}
