// Stand-in for the generic-record query of the DS variant of sqlite-net (GenericQuery, DSGenericRecordList, DSGenericRecord),
// written from the calls the GroundSchool library makes, on sqlite-net-pcl's raw SQLite3 API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SQLite
{
    /// <summary>One row: its columns in SELECT order, looked up by name whatever the case.</summary>
    public class DSGenericRecord : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> columns = new List<KeyValuePair<string, object>>();

        public int Count => columns.Count;

        public object this[string column] =>
            columns.FirstOrDefault(c => string.Equals(c.Key, column, StringComparison.OrdinalIgnoreCase)).Value;

        internal void Add(string column, object value) => columns.Add(new KeyValuePair<string, object>(column, value));

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DSGenericRecordList : List<DSGenericRecord>
    {
    }

    public static class DSGenericQueryExtensions
    {
        /// <summary>Runs the SQL with positional ? arguments and returns its rows untyped (none for a statement without rows).</summary>
        public static DSGenericRecordList GenericQuery(this SQLiteConnection conn, string sql, params object[] args)
        {
            var statement = SQLite3.Prepare2(conn.Handle, sql);
            try
            {
                for (var i = 0; i < (args?.Length ?? 0); i++)
                {
                    Bind(statement, i + 1, args[i]);
                }
                var list = new DSGenericRecordList();
                SQLite3.Result step;
                while ((step = SQLite3.Step(statement)) == SQLite3.Result.Row)
                {
                    var record = new DSGenericRecord();
                    for (var c = 0; c < SQLite3.ColumnCount(statement); c++)
                    {
                        record.Add(SQLite3.ColumnName16(statement, c), Read(statement, c));
                    }
                    list.Add(record);
                }
                if (step != SQLite3.Result.Done)
                {
                    throw SQLiteException.New(step, SQLite3.GetErrmsg(conn.Handle));
                }
                return list;
            }
            finally
            {
                SQLite3.Finalize(statement);
            }
        }

        private static void Bind(SQLitePCL.sqlite3_stmt statement, int index, object value)
        {
            switch (value)
            {
                case null: SQLite3.BindNull(statement, index); break;
                case string s: SQLite3.BindText(statement, index, s, -1, new IntPtr(-1)); break;
                case byte[] b: SQLite3.BindBlob(statement, index, b, b.Length, new IntPtr(-1)); break;
                case bool b: SQLite3.BindInt(statement, index, b ? 1 : 0); break;
                case float _:
                case double _:
                case decimal _: SQLite3.BindDouble(statement, index, Convert.ToDouble(value)); break;
                case DateTime d: SQLite3.BindText(statement, index, d.ToString("yyyy-MM-dd HH:mm:ss"), -1, new IntPtr(-1)); break;
                case Enum e: SQLite3.BindInt64(statement, index, Convert.ToInt64(e)); break;
                case IConvertible _ when value.GetType().IsPrimitive: SQLite3.BindInt64(statement, index, Convert.ToInt64(value)); break;
                default: SQLite3.BindText(statement, index, value.ToString(), -1, new IntPtr(-1)); break;
            }
        }

        private static object Read(SQLitePCL.sqlite3_stmt statement, int column)
        {
            switch (SQLite3.ColumnType(statement, column))
            {
                case SQLite3.ColType.Integer: return SQLite3.ColumnInt64(statement, column);
                case SQLite3.ColType.Float: return SQLite3.ColumnDouble(statement, column);
                case SQLite3.ColType.Text: return SQLite3.ColumnString(statement, column);
                case SQLite3.ColType.Blob: return SQLite3.ColumnBlob(statement, column);
                default: return null;
            }
        }
    }
}
