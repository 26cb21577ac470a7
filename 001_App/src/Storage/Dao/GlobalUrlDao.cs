/*
 * Keeps the global download URLs by region on the connection from GetMemoryDBConnection rather
 * than the persistent one the other stores use. A login refills it through GlobalUrlWorker when
 * Count returns 0.
 */
using App.Storage.Entity;
using Dapper;
using Microsoft.Data.Sqlite;
using App.Utils;

namespace App.Storage.Dao {
    internal class GlobalUrlDao : IGlobalUrlDao {
        private static readonly SqliteConnection s_connection = DataBaseManager.GetMemoryDBConnection();

        internal override bool Add(GlobalUrlInfo info) {
            return s_connection.Execute(SqlHelper<GlobalUrlInfo>.InsertSql(info)) > 0;
        }

        internal override int Count() {
            return s_connection.QueryFirstOrDefault<int>(SqlHelper<GlobalUrlInfo>.Count());
        }

        internal override bool Del() {
            return s_connection.Execute(SqlHelper<GlobalUrlInfo>.Delete()) > 0;
        }

        internal override string GetLatestUrl(string region) {
            var ret = s_connection.QueryFirstOrDefault<string>(SqlHelper<GlobalUrlInfo>.Select(
                colume: "Url",
                condition: "RegionCode=@Region",
                order: "Version"
            ), new { Region = region });
            // Falls back to region "SG" when the requested region has no URL. A region with no
            // rows gets the "SG" URL, and "SG" itself with no rows gets an empty string, never
            // null.
            if (string.IsNullOrEmpty(ret) && !region.Equals("SG")) {
                Logger<GlobalUrlDao>.D("No url for region " + region + ", try SG as last resort");
                ret = s_connection.QueryFirstOrDefault<string>(SqlHelper<GlobalUrlInfo>.Select(
                    colume: "Url",
                    condition: "RegionCode='SG'",
                    order: "Version"
                ));
            }
            return ret ?? string.Empty;
        }
    }
}
