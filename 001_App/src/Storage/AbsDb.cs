/*
 * Opens the process's SQLite databases and turns attribute-annotated entity classes into SQL text.
 * DataBaseManager lazily creates one PersistentDb, a file in the settings data folder, and one
 * MemoryDb, an in-memory database, and each keeps a single connection open for the rest of the
 * process. Before that connection is handed out, each constructor runs the CREATE TABLE IF NOT
 * EXISTS statements produced by SqlHelper<T>. SqlHelper<T> reads the Table, Column and Key
 * attributes once per entity type in its static constructor and registers a Dapper
 * column-to-property map for that type. Its other methods then format CREATE, SELECT, COUNT,
 * DELETE and INSERT OR REPLACE statements as strings.
 */
using System;
using System.ServiceProcess;
using System.Data;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Microsoft.Data.Sqlite;
using Dapper;
using App.Utils;

namespace App.Storage {
    /// <summary>
    /// Holds the five persistent tables. The command array is a field initializer, so it runs
    /// before the constructor body, and each SqlHelper&lt;T&gt; static constructor has already
    /// checked its entity by the time the loop executes the commands.
    /// </summary>
    internal class PersistentDb : AbsDb 
    {
        private readonly string[] tableSqlCmds = {
            SqlHelper<Entity.SessionCache>.CreateTable(),
            SqlHelper<Entity.AccountCache>.CreateTable(),
            SqlHelper<Entity.TrustRingKeyInfo>.CreateTable(),
            SqlHelper<Entity.CertInfo>.CreateTable(),
            SqlHelper<Entity.RandomAccountInfo>.CreateTable()
        };
        internal PersistentDb(string dbFile)
        {
            string localpath = Settings.Current.DataFolder;
            // CreateDirectory does nothing when the folder already exists, so later start-ups
            // reuse the same folder and file.
            Directory.CreateDirectory(localpath);
            builder.DataSource = Path.Combine(localpath, dbFile);
            // ReadWriteCreate creates the file on first run, and IF NOT EXISTS in every table
            // command keeps the rows stored by earlier runs.
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            builder.Cache = SqliteCacheMode.Private;
            Connection = new SqliteConnection(builder.ToString());
            // The connection is opened once and never closed here, so every caller of
            // GetPersistentDBConnection shares this one open connection.
            Connection.Open();
            foreach (string tableSqlCmd in tableSqlCmds)
            {
                using SqliteCommand command = new SqliteCommand(tableSqlCmd, Connection);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Base for both databases: a subclass fills the builder, creates Connection from
    /// builder.ToString() and opens it.
    /// </summary>
    internal class AbsDb
    {
        internal SqliteConnection Connection { set; get; }
        protected SqliteConnectionStringBuilder builder;
        public AbsDb()
        {
            builder = new SqliteConnectionStringBuilder();
        }
    }

    internal class MemoryDb : AbsDb
    {
        private readonly string[] tableSqlCmds = { SqlHelper<Entity.GlobalUrlInfo>.CreateTable()};
        public MemoryDb()
        {
            // With Mode set to Memory this data source is only a name. With a private cache the
            // database exists only for this one connection, so GlobalUrlInfo rows are lost when
            // the process ends.
            builder.DataSource = "Key";
            builder.Mode = SqliteOpenMode.Memory;
            builder.Cache = SqliteCacheMode.Private;
            Connection = new SqliteConnection(builder.ToString());
            Connection.Open();
            foreach (string tableSqlCmd in tableSqlCmds)
            {
                using SqliteCommand command = new SqliteCommand(tableSqlCmd, Connection);
                command.ExecuteNonQuery();
            }
        }
    }

    internal class DataBaseManager
    {
        /// <summary>
        /// A single lock guards the creation of both databases.
        /// </summary>
        private static readonly object s_Lock = new object();
        private static readonly string s_PersistenDbFile = "dsf_v2.db";
        private static AbsDb s_MemoryDb;
        private static AbsDb s_PersistentDb;

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the database exists, and the
        /// inner test stops two threads that both passed the outer test from building two
        /// databases. If the constructor throws, the field stays null and the next call tries
        /// again.
        /// </summary>
        internal static SqliteConnection GetMemoryDBConnection()
        {
            if (s_MemoryDb == null)
            {
                lock(s_Lock)
                {
                    if (s_MemoryDb == null)
                    {
                        s_MemoryDb = new MemoryDb();
                    }
                }
            }
            return s_MemoryDb.Connection;
        }

        internal static SqliteConnection GetPersistentDBConnection()
        {
            if (s_PersistentDb == null)
            {
                lock(s_Lock)
                {
                    if (s_PersistentDb == null)
                    {
                        s_PersistentDb = new PersistentDb(s_PersistenDbFile);
                    }
                }
            }
            return s_PersistentDb.Connection;
        }
    }

    /// <summary>
    /// Pairs an entity property with its Column attribute and its Key attribute, which is null when
    /// the property is not a primary key.
    /// </summary>
    internal class Prop
    {
        internal PropertyInfo Own { set; get; }
        internal ColumnAttribute Col { set; get; }
        internal KeyAttribute Key { set; get; }
    }

    internal class SqlHelper<T> where T : class
    {
        private static readonly Prop[] s_property;
        private static readonly string s_tableName;

        /// <summary>
        /// Runs once per entity type, for example once for SqlHelper&lt;SessionCache&gt;. If it
        /// throws, every later use of that SqlHelper&lt;T&gt; fails with a
        /// TypeInitializationException.
        /// </summary>
        static SqlHelper()
        {
            Type type = typeof(T);

            TableAttribute table = type.GetCustomAttributes<TableAttribute>(false).FirstOrDefault();
            if (table == null)
            {
                throw new InvalidOperationException("No TableAttribute found");
            }
            // An empty Table name falls back to the class name.
            s_tableName = string.IsNullOrEmpty(table.Name) ? type.Name : table.Name;

            // Non-public properties are included too, but only those that carry a Column attribute
            // become columns, in the order reflection returns them.
            s_property = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(p => Attribute.IsDefined(p, typeof(ColumnAttribute)))
            .Select(p => new Prop { Own = p, Col = p.GetCustomAttribute<ColumnAttribute>(), Key = p.GetCustomAttribute<KeyAttribute>() })
            .ToArray();

            if (s_property.Count() == 0)
            {
                throw new InvalidOperationException("No property with ColumnAttribute found");
            }

            // Dapper resolves each result column to the property whose column name (the Column
            // name, or else the property name) equals it exactly, so the match is case-sensitive.
            CustomPropertyTypeMap customPropertyTypeMap = new CustomPropertyTypeMap(type, 
                (t, c) => s_property.Where(p => (p.Col.Name ?? p.Own.Name).Equals(c)).Select(p => p.Own).FirstOrDefault());
            SqlMapper.SetTypeMap(type, customPropertyTypeMap);
        }

        private static string GetColmons(bool withType)
        {
            if (withType)
            {
                // Builds the CREATE column list, skipping empty parts. For SessionCache this gives
                // "SessionId TEXT PRIMARY KEY, SessionKey TEXT".
                return string.Join(", ", s_property.Select(p => string.Join(" ", new[] {p.Col.Name ?? p.Own.Name, p.Col.TypeName, p.Key == null ? string.Empty : "PRIMARY KEY"}.Where(q => !string.IsNullOrEmpty(q)))));
            }
            else
            {
                return string.Join(", ", s_property.Select(p => p.Col.Name ?? p.Own.Name));
            }
        }

        private static string GetColmons(IEnumerable<string> wanted)
        {
            if (wanted == null || wanted.Count() == 0)
            {
                return string.Empty;
            }
            // The result keeps the entity's column order rather than the order of wanted, and
            // drops any name that is not a column. An unknown name therefore yields an empty
            // string.
            return string.Join(", ", s_property.Select(p => p.Col.Name ?? p.Own.Name).Where(p => wanted.Contains(p)));
        }


        internal static string CreateTable()
        {
            // For GlobalUrlInfo this returns "CREATE TABLE IF NOT EXISTS GlobalUrlInfo (Url TEXT,
            // RegionCode TEXT PRIMARY KEY, Version INTEGER)".
            if (string.IsNullOrEmpty(GetColmons(true).Take(out string str)))
            {
                return string.Empty;
            }
            return $"CREATE TABLE IF NOT EXISTS {s_tableName} ({str})";
        }

        /// <summary>
        /// The condition is pasted in verbatim. Without one, every row of the table is deleted.
        /// </summary>
        internal static string Delete(string condition = null)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return $"DELETE FROM {s_tableName}";
            }
            return $"DELETE FROM {s_tableName} WHERE {condition}";
        }

        internal static string Select()
        {
            return Select(null, null, null, 0);
        }

        /// <summary>
        /// Only a single named column can be chosen; if colume is not a column of T, an empty
        /// string is returned instead of SQL. For example, Select("Url", "RegionCode='x'",
        /// "Version", 1) gives "SELECT Url FROM GlobalUrlInfo WHERE RegionCode='x' ORDER BY Version
        /// DESC LIMIT 1".
        /// </summary>
        internal static string Select(string colume = null, string condition = null, string order = null, long limit = 0)
        {
            string str = string.Empty;
            if (string.IsNullOrEmpty(colume))
            {
                if (string.IsNullOrEmpty(GetColmons(false).Take(out str)))
                {
                    return string.Empty;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(GetColmons(new[] { colume }).Take(out str)))
                {
                    return string.Empty;
                }
            }

            // The leading empty element makes the join start with a space before the first clause.
            // When there are no clauses it joins to "", so the statement ends right after the
            // table name.
            List<string> l = new List<string> { string.Empty };
            if (!string.IsNullOrEmpty(condition))
            {
                l.Add($"WHERE {condition}");
            }
            if (!string.IsNullOrEmpty(order))
            {
                // Ordering is always descending.
                l.Add($"ORDER BY {order} DESC");
            }
            if (limit > 0)
            {
                l.Add($"LIMIT {limit}");
            }
            return $"SELECT {str} FROM {s_tableName}{string.Join(" ", l)}";
        }

        internal static string Count()
        {
            return $"SELECT COUNT(*) FROM {s_tableName}";
        }


        /// <summary>
        /// INSERT OR REPLACE overwrites any existing row that has the same primary key instead of
        /// failing. A null object yields an empty string.
        /// </summary>
        internal static string InsertSql(T obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }


            // The column list and the value list both walk s_property in the same order, so each
            // value lines up with its column.
            if (string.IsNullOrEmpty(GetColmons(false).Take(out string str_columns)))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(GetValues(obj).Take(out string str_values)))
            {
                return string.Empty;
            }
            return $"INSERT OR REPLACE INTO {s_tableName} ({str_columns}) values ({str_values})";
        }

        internal static string BulkInsertSql(IEnumerable<T> objs)
        {
            if (objs == null || objs.Count() == 0)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(GetColmons(false).Take(out string str_columns)))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(GetValues(objs).Take(out string str_values)))
            {
                return string.Empty;
            }
            // The values are one parenthesised group per object, for example "('a', 'b'), ('c',
            // 'd')", which inserts every row in one statement.
            return $"INSERT OR REPLACE INTO {s_tableName} ({str_columns}) values {str_values}";
        }

        private static string GetValues(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                return string.Empty;
            }
            return string.Join(", ", objs.Select(p => $"({GetValues(p)})"));
        }

        private static string GetValues(T t)
        {
            if (t == null)
            {
                return string.Empty;
            }
            // Every value is written as a quoted literal with each single quote doubled, so
            // O'Brien becomes 'O''Brien'. A null value becomes '' and a number such as 5 becomes
            // '5'; SQLite column affinity then stores '5' in an INTEGER column as 5.
            return string.Join(", ", s_property.Select(p => $"'{p.Own.GetValue(t)?.ToString().Replace("'", "''")}'"));
        }
    }
}
