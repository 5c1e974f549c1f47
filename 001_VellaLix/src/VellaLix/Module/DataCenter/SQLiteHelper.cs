/*
 * Builds and runs SQL on one caller-supplied SQLiteCommand, whose connection must already be open.
 * Every method overwrites CommandText and clears Parameters before it runs, so calls do not see
 * each other's leftovers. Because all methods share the one command, calls must not run
 * concurrently on the same helper. Table names and inserted column names are spliced into the text
 * inside square brackets, while inserted values go in as parameters.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using VellaLix.Module.DataCenter.SQLite;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// SQLite 操作助手: 在调用方已打开连接的 SQLiteCommand 上执行建表、插入、查询。
    /// </summary>
    public class SQLiteHelper
    {
        /// <summary>
        /// Shared by every method; this class never opens, closes or disposes it.
        /// </summary>
        private SQLiteCommand mCmd;

        public SQLiteHelper(SQLiteCommand command)
        {
            mCmd = command;
        }

        public static SQLiteConnection CreateSQLiteConn(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        public bool IsTableExist(string tableName)
        {
            mCmd.Parameters.Clear();
            mCmd.CommandText = "select count(*) from sqlite_master where type='table' and name=@name";
            mCmd.Parameters.AddWithValue("@name", tableName);
            // SQLite returns count(*) as a 64-bit integer, so the unboxing cast must be to long.
            long count = (long)mCmd.ExecuteScalar();
            mCmd.Parameters.Clear();
            return count > 0;
        }

        public void CreateTable(SQLiteTable table)
        {
            // A column named id of type Integer with PrimaryKey set becomes "id integer primary
            // key"; the column name itself is not bracketed here.
            IEnumerable<string> columns = table.Columns.Select(c =>
                c.ColumnName + " " + TypeName(c.ColDataType) + (c.PrimaryKey ? " primary key" : ""));
            // Because of "if not exists", calling this for an existing table changes nothing, even
            // when its columns differ.
            Execute("create table if not exists [" + table.TableName + "] (" + string.Join(", ", columns) + ")");
        }

        public void DropTable(string tableName)
        {
            Execute("drop table if exists [" + tableName + "]");
        }

        // 列名取字典的键(加方括号, 如 order), 值以参数传入
        public void Insert(string tableName, Dictionary<string, object> dic)
        {
            mCmd.Parameters.Clear();
            List<string> names = new List<string>();
            List<string> values = new List<string>();
            int i = 0;
            // Each entry adds a bracketed name and a placeholder @v0, @v1, ... in enumeration
            // order, so {name:"a", order:2} yields ([name], [order]) values (@v0, @v1).
            foreach (KeyValuePair<string, object> kv in dic)
            {
                names.Add("[" + kv.Key + "]");
                values.Add("@v" + i);
                mCmd.Parameters.AddWithValue("@v" + i, kv.Value);
                i++;
            }
            mCmd.CommandText = "insert into [" + tableName + "] (" + string.Join(", ", names) + ") values (" + string.Join(", ", values) + ")";
            mCmd.ExecuteNonQuery();
            mCmd.Parameters.Clear();
        }

        public DataTable ExecuteReader(string sql)
        {
            mCmd.Parameters.Clear();
            mCmd.CommandText = sql;
            DataTable dt = new DataTable();
            // The reader is disposed before the method returns, which frees the command for the
            // next call.
            using (SQLiteDataReader reader = mCmd.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        public object ExecuteScalar(string sql)
        {
            mCmd.Parameters.Clear();
            mCmd.CommandText = sql;
            return mCmd.ExecuteScalar();
        }

        public int Execute(string sql)
        {
            mCmd.Parameters.Clear();
            mCmd.CommandText = sql;
            return mCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Any value not listed, including Text, maps to "text".
        /// </summary>
        private static string TypeName(ColType type)
        {
            switch (type)
            {
                case ColType.DateTime:
                    return "datetime";
                case ColType.Integer:
                    return "integer";
                case ColType.Decimal:
                    return "decimal";
                case ColType.BLOB:
                    return "blob";
                default:
                    return "text";
            }
        }
    }
}
