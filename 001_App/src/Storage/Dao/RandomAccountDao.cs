/*
 * Persists the random account used for hash data when nobody is logged in. GetRandomAccount
 * returns the first stored row or null.
 */
using App.Storage.Entity;
using App.Utils;
using Dapper;
using Microsoft.Data.Sqlite;
using Serilog;

namespace App.Storage.Dao {
    internal class RandomAccountDao : IRandomAccountDao {
        private static readonly SqliteConnection s_connection = DataBaseManager.GetPersistentDBConnection();

        internal override RandomAccountInfo? GetRandomAccount() {
            return s_connection.QueryFirstOrDefault<RandomAccountInfo>(SqlHelper<RandomAccountInfo>.Select());
        }

        /// <summary>
        /// A null or empty account is refused with false, and no earlier row is deleted first.
        /// </summary>
        internal override bool SaveRandomAccount(string account) {
            if (string.IsNullOrEmpty(account))
                return false;
            return s_connection.Execute(SqlHelper<RandomAccountInfo>.InsertSql(new RandomAccountInfo { RandomAccount = account })) > 0;
        }
    }
}
