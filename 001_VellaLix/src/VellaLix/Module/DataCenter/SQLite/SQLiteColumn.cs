/*
 * One column for CreateTable: its name, SQL type and primary-key flag.
 */
namespace VellaLix.Module.DataCenter.SQLite
{
    /// <summary>
    /// SQLiteTable 的一列: 列名、类型(默认 Text)、是否主键
    /// </summary>
    public class SQLiteColumn
    {
        public string ColumnName { get; set; }

        public bool PrimaryKey { get; set; }

        /// <summary>
        /// Set only by the two-argument constructor; the parameterless one leaves the enum's zero
        /// value.
        /// </summary>
        public ColType ColDataType { get; }

        public SQLiteColumn()
        {
        }

        public SQLiteColumn(string columnName, ColType type = ColType.Text)
        {
            ColumnName = columnName;
            ColDataType = type;
        }
    }
}
