/*
 * Routes SQLite access through named contexts: SetDB records a file path and a read-only flag per
 * context name in static dictionaries, and each DSDatabaseInstance looks them up whenever it opens
 * a connection. Every operation opens its own connection, runs one sqlite-net call and disposes
 * it, all inside a Polly policy that retries any exception. The static wrappers at the bottom
 * target the default context, so SetDB must register that name before they are used.
 */
using Polly;
using Polly.Retry;

using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GroundSchool.Core
{
    public static class DSDatabase
    {
        public class DSDatabaseContext
        {
            public DSDatabaseInstance Default => this[DEFAULT_CONTEXTNAME];

            /// <summary>
            /// A new instance is built on every access and holds only the name, so a later SetDB
            /// for that name also redirects instances already handed out.
            /// </summary>
            public DSDatabaseInstance this[string contextName] => new DSDatabaseInstance(contextName);
        }

        public class DSDatabaseInstance
        {
            private readonly string contextName;
            /// <summary>
            /// Allows up to five retries after the first attempt, each one second apart whatever
            /// the attempt number, so a call that keeps failing waits about five seconds before
            /// Polly rethrows the last exception.
            /// </summary>
            private RetryPolicy policy;

            /// <summary>
            /// Throws KeyNotFoundException if SetDB never registered this name; because connections
            /// are opened inside the policy, that error is retried like any other before it
            /// surfaces.
            /// </summary>
            private string DbPath => dbPathHolder[contextName];

            /// <summary>
            /// A name with no read-only entry counts as writable.
            /// </summary>
            private bool IsReadOnly => dbReadOnlyHolder.TryGetValue(contextName, out var x) && x;

            internal DSDatabaseInstance(string contextName)
            {
                this.contextName = contextName;
                policy = Polly.Policy
                    .Handle<Exception>()
                    .WaitAndRetry(5, attempt => TimeSpan.FromMilliseconds(1000));
            }

            private SQLiteConnection CreateConnection()
            {
                // Writable contexts also get Create, so opening a path whose file was deleted
                // produces a new empty database.
                var sqliteFlags = IsReadOnly
                    ? SQLiteOpenFlags.ReadOnly
                    : SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;

                // The false argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns are
                // stored as text rather than as ticks.
                return new SQLiteConnection(DbPath, sqliteFlags, false);
            }

            public T Read<T>(object pk) where T : class, new()
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.Find<T>(pk);
                    }
                });
            }

            public int Save(object obj)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        // Replaces any existing row with the same primary key and returns the
                        // number of rows affected.
                        return DB.InsertOrReplace(obj);
                    }
                });
            }

            public int Delete(object obj)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.Delete(obj);
                    }
                });
            }

            public List<T> List<T>() where T : class, new()
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        // ToList runs the lazy table query while the connection is still open, so
                        // the results are already in memory before the using block disposes the
                        // connection.
                        return DB.Table<T>().ToList();
                    }
                });
            }

            public int ExecuteNonQuery(string sql, params object[] parameters)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.Execute(sql, parameters);
                    }
                });
            }

            public T GetScalar<T>(string sql, params object[] parameters)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.ExecuteScalar<T>(sql, parameters);
                    }
                });
            }

            public void RunBatch(IList<string> sqlQueryBatch)
            {
                policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        // A failing statement rolls back the whole batch, so when the policy
                        // retries, it reruns every statement from the first against unchanged
                        // data.
                        DB.RunInTransaction(() =>
                        {
                            foreach (var qq in sqlQueryBatch)
                            {
                                DB.Execute(qq);
                            }
                        });
                    }
                });
            }

            public T[] RunQuery<T>(string sql, params object[] parameters) where T : class, new()
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.Query<T>(sql, parameters).ToArray();
                    }
                });
            }

            public DSGenericRecordList RunQuery(string sql, params object[] parameters)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        return DB.GenericQuery(sql, parameters);
                    }
                });
            }

            public T RunSingleQuery<T>(string sql, params object[] parameters) where T : class, new()
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        var result = DB.Query<T>(sql, parameters);
                        // All matching rows are fetched, and the first is returned, or null when
                        // there are none.
                        return result.Count <= 0 ? null : result[0];
                    }
                });
            }

            public bool TableExists(string tableName)
            {
                return policy.Execute(() =>
                {
                    using (var DB = CreateConnection())
                    {
                        var result = false;
                        // SQLite's LIKE ignores ASCII case, so "users" also finds a table named
                        // Users; the check passes when the first match has a non-blank name.
                        var query = "SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE ?";
                        var list = this.RunQuery(query, tableName);
                        if (list.Count > 0)
                        {
                            result = !string.IsNullOrWhiteSpace(list[0]["name"].ToString());
                        }
                        return result;
                    }
                });
            }

            public IEnumerable<string> GetColumnNames(string tableName)
            {
                return this.RunQuery("PRAGMA TABLE_INFO('" + (tableName ?? string.Empty).Replace("'", "''") + "')").Select(x => Convert.ToString(x["name"])).ToArray();
            }

            public bool ColumnExists(string tableName, string columnName)
            {
                // Compares the upper-cased invariant forms, so "id" matches a column named Id;
                // columnName must not be null.
                return GetColumnNames(tableName).Any(c => c.ToUpperInvariant() == columnName.ToUpperInvariant());
            }
        }

        public const string DEFAULT_CONTEXTNAME = "_DEFAULT_";

        public static Dictionary<string, string> dbPathHolder = new Dictionary<string, string>();
        private static readonly Dictionary<string, bool> dbReadOnlyHolder = new Dictionary<string, bool>();

        private static readonly DSDatabaseContext dbContext = new DSDatabaseContext();

        public static DSDatabaseContext Context => dbContext;

        public static void SetDB(string dbPath, string contextName = DEFAULT_CONTEXTNAME, bool isReadOnly = false)
        {
            // Overwrites any earlier registration for the name, which is how a context is pointed
            // at another file.
            dbPathHolder[contextName] = dbPath;
            dbReadOnlyHolder[contextName] = isReadOnly;
        }

        public static bool HasDB(string contextName)
        {
            var hasDB = false;
            // The path dictionary is a public field, so this guards against it having been set to
            // null.
            if (dbPathHolder != null)
            {
                hasDB = dbPathHolder.Keys.Contains(contextName);
            }

            return hasDB;
        }

        public static int ExecuteNonQuery(string sql, params object[] parameters)
            => Context.Default.ExecuteNonQuery(sql, parameters);

        public static T GetScalar<T>(string sql, params object[] parameters)
            => Context.Default.GetScalar<T>(sql, parameters);

        public static T[] RunQuery<T>(string sql, params object[] parameters) where T : class, new()
            => Context.Default.RunQuery<T>(sql, parameters);

        public static DSGenericRecordList RunQuery(string sql, params object[] parameters)
            => Context.Default.RunQuery(sql, parameters);

        public static T RunSingleQuery<T>(string sql, params object[] parameters) where T : class, new()
            => Context.Default.RunSingleQuery<T>(sql, parameters);

        public static bool TableExists(string tableName)
            => Context.Default.TableExists(tableName);

        public static bool ColumnExists(string tableName, string columnName)
            => Context.Default.ColumnExists(tableName, columnName);

        public static long GetUniqueId()
        {
            var dtAsLong = long.MinValue;
            // Formats local time as two digits each for month, day, hour, minute and second plus
            // three for milliseconds, a 13-digit number that fits in a long. TryParse overwrites
            // the initial long.MinValue in every case, leaving 0 if parsing fails.
            long.TryParse(DateTime.Now.ToString("MMddHHmmssfff"), out dtAsLong);
            return dtAsLong;
        }
    }
}
