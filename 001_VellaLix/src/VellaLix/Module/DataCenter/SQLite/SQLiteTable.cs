/*
 * Names a table and holds its ordered columns; CreateTable emits them in list order.
 */
using System.Collections.Generic;

namespace VellaLix.Module.DataCenter.SQLite
{
    /// <summary>
    /// SQLiteHelper.CreateTable 的表结构: 表名和列
    /// </summary>
    public class SQLiteTable
    {
        public string TableName { get; }

        /// <summary>
        /// Created empty and never replaced; callers add columns to this list.
        /// </summary>
        public List<SQLiteColumn> Columns { get; } = new List<SQLiteColumn>();

        public SQLiteTable(string name)
        {
            TableName = name;
        }
    }
}
