/*
 * Stores at most one saved account cache in the persistent SQLite database through Dapper and SQL
 * built by SqlHelper.
 */
using App.Storage.Entity;
using App.Utils;
using Dapper;
using Microsoft.Data.Sqlite;
using Serilog;

namespace App.Storage.Dao
{
    internal class AccountCacheDao : IAccountCacheDao
    {
        private static readonly SqliteConnection s_connection = DataBaseManager.GetPersistentDBConnection();

        /// <summary>
        /// Deleting before the insert keeps a single row for Load to return. If the insert fails,
        /// the earlier cache is already gone and false is returned.
        /// </summary>
        internal override bool Save(AccountCache info)
        {
            s_connection.Execute(SqlHelper<AccountCache>.Delete());
            return s_connection.Execute(SqlHelper<AccountCache>.InsertSql(info)) > 0;
        }

        internal override AccountCache? Load()
        {
            return s_connection.QueryFirstOrDefault<AccountCache>(SqlHelper<AccountCache>.Select());
        }

        internal override bool Del()
        {
            return s_connection.Execute(SqlHelper<AccountCache>.Delete()) > 0;
        }
    }
}
