/*
 * Stores a handful of application settings in an Access database through OleDb, plus the schema
 * for three SQLite contact tables. The auto-recall and server-route settings are each a JSON value
 * kept in a one-column table. Common strings are Base64 text stored under a key, and the paired
 * device address is a one-row table. Public methods queue their work on mHandler through
 * sendAction, and the matching _Priv methods do the database work; getters return a local that the
 * queued action sets. Several _Priv methods react to an exception by calling RestoreDB and
 * retrying once with isRestoreOp set, then fall back to ReInit. Several successful writes end with
 * BackDB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using VellaLix.Service.Types;
using VellaLix;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using VellaLix.Module.DataCenter.SQLite;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        #region autoRecall

        /// <summary>
        /// Queues the write on mHandler rather than touching the database on the caller's thread.
        /// isDefault set to true asks for an insert instead of an update.
        /// </summary>
        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false)
        {
            mHandler.sendAction(() => { updateAutoRecallInfo_Priv(info, isDefault); });
        }

        /// <summary>
        ///     创建数据库存储文件
        /// </summary>
        private void createAutoRecallTable()
        {
            // Creates the Access file if it is missing, then adds a one-column table for the
            // auto-recall JSON and seeds it with a default row. Every failure, including a failed
            // connection open, is logged and swallowed here.
            try
            {
                //创建引擎
                var catalog = new ADOX.Catalog();
                //判断文件是否存在
                if (!File.Exists(mDBFile))
                {
                    // A failed catalog.Create is only logged, and the table check below still runs
                    // against whatever file exists.
                    try
                    {
                        //使用连接语句创建数据库
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                // 检测表是否已存在，不存在则创建表
                if (!IsTableExisting(autoReCallTableName))
                {
                    //创建连接对象
                    var connection = new ADODB.Connection();
                    //打开一个连接（创建的文件的文件路径和一个）
                    connection.Open(connectionString, null, null, -1); //-1 代表adConnectUnspecified)

                    // 创建catlog的本质是一个activeconnection
                    catalog.ActiveConnection = connection;

                    // 创建表Table
                    var table = new ADOX.Table();
                    table.Name = autoReCallTableName;

                    // 第一列 - 唯一
                    var c1 = new ADOX.Column();
                    c1.Name = "autoRecall";
                    // adLongVarWChar is the long (memo) Unicode text type, so the JSON is not held
                    // to a short text length.
                    c1.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(c1, c1.Type, 0);

                    // The only column is also the primary key, so two rows can never hold the same
                    // JSON string.
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, c1, null, null);

                    // 将表添加到目录里
                    catalog.Tables.Append(table);

                    //关闭连接
                    connection.Close();

                    // 插入默认值
                    var info = new DBAutoRecallInfo();
                    // Seeds a row straight away so that later updates, which have no where clause,
                    // have something to change. updateAutoRecallInfo_Priv now finds the table
                    // present and runs its insert path.
                    updateAutoRecallInfo_Priv(info, true);
                }
            }
            catch (Exception ex)
            {
                log.Error("create autoRecall table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Opens an ADODB connection, walks the ADOX catalog's tables and compares each name with
        /// ==, so the match is exact and case-sensitive. The connection is closed on both the found
        /// and not-found paths.
        /// </summary>
        private bool IsTableExistingV2(string tablename)
        {
            //创建引擎
            var catalog = new ADOX.Catalog();
            //创建连接对象
            var connection = new ADODB.Connection();
            //打开一个连接（创建的文件的文件路径和一个）
            connection.Open(connectionString, null, null, -1); //-1 代表adConnectUnspecified)

            // 创建catlog的本质是一个activeconnection
            catalog.ActiveConnection = connection;

            // 创建表Table
            var table = new ADOX.Table();
            foreach (ADOX.Table i in catalog.Tables)
            {
                if (i.Name == tablename)
                {
                    connection.Close();
                    return true;
                }
            }
            connection.Close();
            return false;
        }

        /// <summary>
        /// Writes the auto-recall JSON into the single-row table. The table must exist first, and
        /// whether to insert or update depends on whether a row is already there. isRestoreOp
        /// limits recovery to one RestoreDB-and-retry round.
        /// </summary>
        private void updateAutoRecallInfo_Priv(DBAutoRecallInfo info, bool isDefault = false,
            bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                // When the table is missing, createAutoRecallTable builds it and inserts a default
                // row through this same method, then control returns here to write the caller's
                // value.
                if (!IsTableExisting(autoReCallTableName))
                {
                    createAutoRecallTable();
                }

                var value = JsonUtil.toJson(info);
                var cmd = "select * from " + autoReCallTableName;
                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);

                conn.Open();

                // ExecuteScalar gives the first column of the first row, or null when the table
                // has no rows, so a null here means nothing is stored yet.
                var dbValue = (string)oleDbCmd.ExecuteScalar();
                // With no stored value there is no row to update, so the method switches to an
                // insert. For example, an empty table with isDefault false still takes the insert
                // path.
                if (string.IsNullOrEmpty(dbValue))
                {
                    isDefault = true;
                }

                cmd = "";
                // If isDefault is true while a row already exists, the insert adds a further row.
                // A JSON string equal to the stored one violates the primary key and throws into
                // the catch below.
                if (isDefault)
                {
                    cmd = "insert into " + autoReCallTableName + " ([autoRecall]) values (@value)";
                }
                else
                {
                    // The update has no where clause, so it rewrites the value in every row of the
                    // table.
                    cmd = "update " + autoReCallTableName + " set [autoRecall]=@value";
                }

                oleDbCmd = new OleDbCommand(cmd, conn);
                oleDbCmd.Connection = conn;
                // OleDb binds parameters by position, and this command has a single placeholder.
                oleDbCmd.Parameters.AddWithValue("@value", value);

                var ret = oleDbCmd.ExecuteNonQuery();
                // Zero affected rows is logged but does not trigger the restore path; only
                // exceptions do.
                if (!(ret > 0))
                {
                    log.Error("update autoRecall info failure");
                }
                conn.Close();
				// The backup is taken only after a write that raised no exception.
				BackDB();
			}
            catch (Exception ex)
            {
                if (conn != null)
                {
                    conn.Close();
                }

                log.Error("update autoRecall info failure: " + ex);

                // The first failure restores the database and retries exactly once with
                // isRestoreOp true, so recursion is at most one level deep. If the retry also
                // fails, ReInit runs only when isDefault is true; a failed plain update is just
                // logged.
                if (!isRestoreOp)
                {
                    RestoreDB();
                    updateAutoRecallInfo_Priv(info, isDefault, true);
                }
                else
                {
                    if (isDefault)
                    {
                        ReInit();
                    }
                }
            }
        }

        /// <summary>
        /// The lambda fills the local, so this only returns data if sendAction has run the action
        /// before it returns; otherwise the result is null.
        /// </summary>
        public DBAutoRecallInfo getAutoRecallInfo()
        {
            DBAutoRecallInfo autoRecallInfo = null;
            mHandler.sendAction(() => { autoRecallInfo = getAutoRecallInfo_Priv(); });

            return autoRecallInfo;
        }

        /// <summary>
        /// Reads the stored JSON and deserialises it. Unreadable or missing data yields a fresh
        /// DBAutoRecallInfo rather than null.
        /// </summary>
        private DBAutoRecallInfo getAutoRecallInfo_Priv(bool isRestoreOp = false)
        {
            var value = string.Empty;

            OleDbConnection conn = null;
            try
            {
                var cmd = "select * from " + autoReCallTableName;
                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);

                conn.Open();

                // Takes the first column of the first row; an empty table gives null.
                value = (string)oleDbCmd.ExecuteScalar();

                conn.Close();
            }
            catch (Exception e)
            {
                if (conn != null)
                {
                    conn.Close();
                }

                log.Error("error: " + e);

                // One recovery attempt: restore the database and read again with isRestoreOp set,
                // returning whatever that attempt returns.
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return getAutoRecallInfo_Priv(true);
                }
                else
                {
                    // On a second failure ReInit runs, and the method then falls through with
                    // value still empty and returns the default object.
                    ReInit();
                }
            }

            // Both an empty value and JSON that fails to parse end at the default instance below.
            if (value != null && value.Length > 0)
            {
                try
                {
                    return (DBAutoRecallInfo)JsonUtil.toObject(value, typeof(DBAutoRecallInfo));
                }
                catch (Exception e)
                {
                    log.Error("error: " + e);
                }
            }

            return new DBAutoRecallInfo();
        }

        #endregion

        #region serverRoute

        /// <summary>
        /// Same scheme as the auto-recall table: create the Access file if needed, add a one-column
        /// table keyed on its only column, and seed it with a default DBServerRouteConfig. Failures
        /// are logged and swallowed.
        /// </summary>
        private void createServerRouteTable()
        {
            try
            {
                //创建引擎
                var catalog = new ADOX.Catalog();
                //判断文件是否存在
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        //使用连接语句创建数据库
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                // 检测表是否已存在，不存在则创建表
                if (!IsTableExisting(serverRouteTableName))
                {
                    //创建连接对象
                    var connection = new ADODB.Connection();
                    //打开一个连接（创建的文件的文件路径和一个）
                    connection.Open(connectionString, null, null, -1); //-1 代表adConnectUnspecified)

                    // 创建catlog的本质是一个activeconnection
                    catalog.ActiveConnection = connection;

                    // 创建表Table
                    var table = new ADOX.Table();
                    table.Name = serverRouteTableName;

                    // 第一列 - 唯一
                    var c1 = new ADOX.Column();
                    c1.Name = "serverRoute";
                    // adVarWChar is the variable-length Unicode text type, not the long memo type
                    // used for the auto-recall column.
                    c1.Type = ADOX.DataTypeEnum.adVarWChar;
                    table.Columns.Append(c1, c1.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, c1, null, null);

                    // 将表添加到目录里
                    catalog.Tables.Append(table);

                    //关闭连接
                    connection.Close();

                    // 插入默认值
                    var info = new DBServerRouteConfig();
                    // Seeds a default row so that later non-default updates have a row to change.
                    updateServerRouteInfo_Priv(info, true);
                }
            }
            catch (Exception ex)
            {
                log.Error("create serverRoute table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Queues the write on mHandler. The caller's isDefault alone chooses between insert and
        /// update.
        /// </summary>
        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false)
        {
            mHandler.sendAction(() => { updateServerRouteInfo_Priv(info, isDefault); });
        }

        /// <summary>
        /// Unlike the auto-recall writer, this does not check that the table or a row exists, takes
        /// no backup and has no restore retry. An update on an empty table changes zero rows and is
        /// only logged.
        /// </summary>
        private void updateServerRouteInfo_Priv(DBServerRouteConfig info, bool isDefault = false)
        {
            OleDbConnection conn = null;
            try
            {
                var value = JsonUtil.toJson(info);

                var cmd = "";
                if (isDefault)
                {
                    cmd = "insert into " + serverRouteTableName + " ([serverRoute]) values (@value)";
                }
                else
                {
                    // No where clause: every row is set to the new JSON.
                    cmd = "update " + serverRouteTableName + " set [serverRoute]=@value";
                }

                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);
                oleDbCmd.Parameters.AddWithValue("@value", value);
                conn.Open();
                var ret = oleDbCmd.ExecuteNonQuery();
                if (!(ret > 0))
                {
                    log.Error("update serverRoute info failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update serverRoute info failure: " + ex);
            }

            // Closing happens here after the try, so the connection is released whether or not the
            // command threw.
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Queues the removal of every server-route row on mHandler.
        /// </summary>
        public void deleteServerRouteInfo()
        {
            mHandler.sendAction(() => { deleteServerRouteInfo_Priv(); });
        }

        /// <summary>
        /// Deletes all rows. Afterwards, plain updates find no row to change until something
        /// inserts again with isDefault true.
        /// </summary>
        private void deleteServerRouteInfo_Priv()
        {
            OleDbConnection conn = null;
            try
            {
                var cmd = "delete from " + serverRouteTableName;
                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);
                conn.Open();
                var ret = oleDbCmd.ExecuteNonQuery();
                // Deleting from an already empty table affects zero rows and is logged as a
                // failure too.
                if (!(ret > 0))
                {
                    log.Error("delete serverRoute info failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("delete serverRoute info failure: " + ex);
            }

            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the value set inside the queued action, so it relies on sendAction having run it
        /// before returning.
        /// </summary>
        public DBServerRouteConfig getServerRouteInfo()
        {
            DBServerRouteConfig config = null;
            mHandler.sendAction(() => { config = getServerRouteInfo_Priv(); });
            return config;
        }

        /// <summary>
        /// Reads the first row's JSON. Any read error, missing row or unparsable text yields a new
        /// DBServerRouteConfig, and there is no restore retry here.
        /// </summary>
        private DBServerRouteConfig getServerRouteInfo_Priv()
        {
            var value = string.Empty;

            OleDbConnection conn = null;
            try
            {
                var cmd = "select * from " + serverRouteTableName;
                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);

                conn.Open();

                value = (string)oleDbCmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }

            if (conn != null)
            {
                conn.Close();
            }

            if (value != null && value.Length > 0)
            {
                try
                {
                    return (DBServerRouteConfig)JsonUtil.toObject(value, typeof(DBServerRouteConfig));
                }
                catch (Exception e)
                {
                    log.Error("error: " + e);
                }
            }

            return new DBServerRouteConfig();
        }

        #endregion

        #region commonString

        /// <summary>
        /// Creates the Access file if needed and a two-column table: a text key that is the primary
        /// key, and a memo column for the value. No default row is inserted. Failures restore and
        /// retry once, then call ReInit.
        /// </summary>
        private void createCommonStringTable(bool isRestoreOp = false)
        {
            try
            {
                //创建引擎
                var catalog = new ADOX.Catalog();
                //判断文件是否存在
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        //使用连接语句创建数据库
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                // 检测表是否已存在，不存在则创建表
                if (!IsTableExisting(commonStringTableName))
                {
                    //创建连接对象
                    var connection = new ADODB.Connection();
                    //打开一个连接（创建的文件的文件路径和一个）
                    connection.Open(connectionString, null, null, -1); //-1 代表adConnectUnspecified)

                    // 创建catlog的本质是一个activeconnection
                    catalog.ActiveConnection = connection;

                    // 创建表Table
                    var table = new ADOX.Table();
                    table.Name = commonStringTableName;

                    // 第一列 - 唯一
                    var c1 = new ADOX.Column();
                    c1.Name = "commonStringKey";
                    c1.Type = ADOX.DataTypeEnum.adVarWChar;
                    table.Columns.Append(c1, c1.Type, 0);

                    // Keying on commonStringKey allows at most one row per key, which the
                    // insert-or-update logic below relies on.
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, c1, null, null);

                    // 第二列
                    table.Columns.Append("commonString", ADOX.DataTypeEnum.adLongVarWChar, 0);

                    // 将表添加到目录里
                    catalog.Tables.Append(table);
                }
            }
            catch (Exception ex)
            {
                log.Error("create commonString table failure: ex" + ex + ", isRestoreOp: " + isRestoreOp);

                // isRestoreOp set to true on the retry stops a second restore, so a repeated
                // failure goes to ReInit instead.
                if (!isRestoreOp)
                {
                    RestoreDB();
                    createCommonStringTable(true);
                }
                else
                {
                    ReInit();
                }
            }
        }

        /// <summary>
        /// Encodes the value as Base64 of its UTF-8 bytes, without a byte-order mark, before
        /// queuing, so the stored text is plain ASCII. For example, "ab" becomes bytes 0x61 0x62
        /// and is stored as "YWI=". A null value throws from GetBytes before the try, on the
        /// caller's thread.
        /// </summary>
        public void updateCommonStringInfo(string key, string value, bool isRestoreOp = false)
        {
            string encode = "";
            UTF8Encoding utf = new UTF8Encoding(false);
            byte[] bytes = utf.GetBytes(value);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = value;
            }

            // The Base64 text is captured by the lambda; getCommonStringInfo reverses the encoding
            // on the way out.
            mHandler.sendAction(() => { updateCommonStringInfo_Priv(key, encode, isRestoreOp); });
        }

        /// <summary>
        /// Upserts one key. It checks whether the key exists, runs an insert or an update, and then
        /// backs up. On an exception it restores and retries once, then calls ReInit.
        /// </summary>
        private void updateCommonStringInfo_Priv(string key, string value, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                var tableName = commonStringTableName;

                var cmd = "";

                // True when a row with this key already exists, in which case the update path
                // below runs.
                var bIsInsert = IsEntryExisting(tableName, "commonStringKey", key);
                if (!bIsInsert)
                {
                    cmd = "insert into " + tableName + " ([commonStringKey], [commonString]) values (@key,@commonString)";
                }
                else
                {
                    cmd = "update " + tableName + " set [commonString]=@commonString where commonStringKey=@key";
                }

                conn = new OleDbConnection(connectionString);
                var oleDbCmd = new OleDbCommand(cmd, conn);

                // OleDb ignores parameter names and binds by position, so parameters are added in
                // placeholder order: key then value for the insert, and value then key for the
                // update. Swapping them would write the key into the value column.
                if (!bIsInsert)
                {
                    oleDbCmd.Parameters.AddWithValue("@key", key);
                    oleDbCmd.Parameters.AddWithValue("@commonString", value);
                }
                else
                {
                    oleDbCmd.Parameters.AddWithValue("@commonString", value);
                    oleDbCmd.Parameters.AddWithValue("@key", key);
                }

                conn.Open();
                var ret = oleDbCmd.ExecuteNonQuery();
                // Zero affected rows is only logged; no restore is attempted for it.
                if (!(ret > 0))
                {
                    log.Error("add/update (" + key + ") failure");
                }
                conn.Close();
				// Backup only after a write that raised no exception.
				BackDB();
			}
            catch (Exception ex)
            {
                if (conn != null)
                {
                    conn.Close();
                }

                log.Error("update CommonString info failure: " + ex + ", isRestoreOp: " + isRestoreOp);

                if (!isRestoreOp)
                {
                    RestoreDB();
                    updateCommonStringInfo_Priv(key, value, true);
                }
                else
                {
                    ReInit();
                }
            }
        }

        /// <summary>
        /// Runs the lookup on mHandler, then decodes Base64 back into UTF-8 text; "YWI=" comes back
        /// as "ab". A missing key gives an empty string, which decodes to an empty string. Stored
        /// text that is not valid Base64 is logged and returned as it was read.
        /// </summary>
        public string getCommonStringInfo(string key, bool isRestoreOp = false)
        {
            string info = string.Empty;
            mHandler.sendAction(() => { info = getCommonStringInfo_Priv(key, isRestoreOp); });

            try
            {
                var bytes = Convert.FromBase64String(info);
                var utf = new UTF8Encoding(false);
                info = utf.GetString(bytes);
            }
            catch (Exception e)
            {
                log.Error("getCommonStringInfo error:" + e.Message);
            }

            return info;
        }

        /// <summary>
        /// Looks up the value for a key through a parameterised select. The result is empty when no
        /// row matches; on an exception the method restores and retries once, then calls ReInit and
        /// returns empty.
        /// </summary>
        private string getCommonStringInfo_Priv(string key, bool isRestoreOp = false)
        {
            var value = string.Empty;

            OleDbConnection conn = null;
            try
            {
                var cmd = "select * from " + commonStringTableName + " where commonStringKey=@key";
                conn = new OleDbConnection(connectionString);

                var adapter = new OleDbDataAdapter(cmd, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@key", key);
                var ds = new DataSet();
                // Fill opens the closed connection itself and closes it again when done.
                adapter.Fill(ds, commonStringTableName);
                // If several rows came back, the last one's value would win; the primary key on
                // commonStringKey keeps this to one row.
                foreach (DataRow dr in ds.Tables[commonStringTableName].Rows)
                {
                    if (dr.Table.Columns.Contains("commonString"))
                    {
                        value = (string)dr["commonString"];
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e + ", key: " + key + ", isRestoreOp: " + isRestoreOp);

                if (!isRestoreOp)
                {
                    RestoreDB();
                    // The retry's result is returned directly, so the close below is skipped on
                    // this path.
                    return getCommonStringInfo_Priv(key, true);
                }
                else
                {
                    ReInit();
                }
            }

            if (conn != null)
            {
                conn.Close();
            }

            return value;
        }

        #endregion

        #region AssistantPair

        /// <summary>
        /// Removes every pairing row; "delete *" is the Access form of an unconditional delete. An
        /// already empty table reports zero rows and is logged as a failure.
        /// </summary>
        public void clearPairDeviceAddr_Priv()
        {
            OleDbConnection conn = null;
            try
            {
                var tableName = assistantPairTableName;
                var cmd = "delete * from " + tableName;
                conn = new OleDbConnection(connectionString);
                using (var oleDbCmd = new OleDbCommand(cmd, conn))
                {
                    conn.Open();
                    var ret = oleDbCmd.ExecuteNonQuery();
                    if (!(ret > 0))
                    {
                        log.Error("clear assistantPair failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("clear user assistantPair exception: " + ex);
            }

            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Clears and then inserts inside one queued action, so the table ends up holding only the
        /// new address, and no other queued work can run between the two steps.
        /// </summary>
        public void updatePairDeviceAddr(string deviceAddr)
        {
            mHandler.sendAction(() =>
            {
                clearPairDeviceAddr_Priv();
                updatePairDeviceAddr_Priv(deviceAddr);
            });
        }

        /// <summary>
        /// Inserts one address row and takes a backup after a successful write. Exceptions are
        /// logged with no restore or retry.
        /// </summary>
        public void updatePairDeviceAddr_Priv(string deviceAddr)
        {
            OleDbConnection conn = null;
            try
            {
                var tableName = assistantPairTableName;

                var cmd = "";
                cmd = "insert into " + tableName + " ([deviceAddr]) values (@deviceAddr)";

                conn = new OleDbConnection(connectionString);
                using (var oleDbCmd = new OleDbCommand(cmd, conn))
                {
                    oleDbCmd.Parameters.AddWithValue("@deviceAddr", deviceAddr);

                    conn.Open();
                    var ret = oleDbCmd.ExecuteNonQuery();
                    if (!(ret > 0))
                    {
                        log.Error("add/update (" + deviceAddr + ") failure");
                    }
                    conn.Close();
                    BackDB();
                }
            }
            catch (Exception ex)
            {
                log.Error("update deviceAddr info failure: " + ex);
            }

            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the value set inside the queued action, so it relies on sendAction having run
        /// before it returns.
        /// </summary>
        public string getPairDeviceAddr()
        {
            string info = string.Empty;
            mHandler.sendAction(() => { info = getPairDeviceAddr_Priv(); });
            return info;
        }

        /// <summary>
        /// Reads all pairing rows through a DataSet. The last row's deviceAddr wins; with no rows
        /// or on an error the result is an empty string.
        /// </summary>
        private string getPairDeviceAddr_Priv()
        {
            var addr = string.Empty;
            try
            {
                var cmd = "select * from " + assistantPairTableName;
                using (var conn = new OleDbConnection(connectionString))
                {
                    using (var sql = new OleDbDataAdapter(cmd, conn))
                    {

                        var ds = new DataSet();
                        sql.Fill(ds, assistantPairTableName);
                        foreach (DataRow dr in ds.Tables[assistantPairTableName].Rows)
                        {
                            if (dr.Table.Columns.Contains("deviceAddr"))
                            {
                                addr = (string)dr["deviceAddr"];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return addr;
        }

        #endregion

        #region message
        /// <summary>
        /// GlobalMemoryStatusEx needs dwLength set to the structure's size before the call, so the
        /// size is filled in first and the filled structure is then logged.
        /// </summary>
        private void printMemoryUsage()
        {
            var ms = new User32.MEMORYSTATUSEX();
            ms.dwLength = (uint)Marshal.SizeOf(typeof(User32.MEMORYSTATUSEX));
            User32.GlobalMemoryStatusEx(ms);
            log.Info("The Memory status is: " + ms.ToString());
        }

        /// <summary>
        /// Builds a name-to-value map of the object's public instance properties that have a public
        /// getter, calling each getter with an empty argument array. Dictionary.Add throws if two
        /// properties share a name.
        /// </summary>
        private static Dictionary<string, object> ToMap(object o)
        {
            var dict = new Dictionary<string, object>();
            var t = o.GetType();
            PropertyInfo[] pi = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo p in pi)
            {
                MethodInfo mi = p.GetGetMethod();
                if (mi != null && mi.IsPublic)
                    dict.Add(p.Name, mi.Invoke(o, new Type[] { }));
            }
            return dict;
        }
        #endregion

        #region create sqlite tbl
        /// <summary>
        /// Opens the SQLite database and creates the contact group table only if it is absent; the
        /// early return leaves an existing table as it is. Any exception is logged, then
        /// ReCreateContactDB is called.
        /// </summary>
        private void createContactGroupTable()
        {
            log.Info("---DB--- createContactsGroupTable");
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (var cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        var dbHelper = new SQLiteHelper(cmd);

                        if (dbHelper.IsTableExist(contactGroupTableName))
                        {
                            conn.Close();
                            return;
                        }

                        var table = new SQLiteTable(contactGroupTableName);
                        // id is the primary key; the other columns are added by name only, so they
                        // take SQLiteColumn's default type.
                        table.Columns.Add(new SQLiteColumn { ColumnName = "id"
                            , PrimaryKey = true
                        });
                        table.Columns.Add(new SQLiteColumn("callable"));
                        table.Columns.Add(new SQLiteColumn("confNumber"));
                        table.Columns.Add(new SQLiteColumn("name"));
                        table.Columns.Add(new SQLiteColumn("visible"));

                        dbHelper.CreateTable(table);
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("create contactGroupTableName table failure: ex" + ex);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Same create-if-absent pattern for the department table, with the same ReCreateContactDB
        /// fallback on error.
        /// </summary>
        private void createContactDepartmentTable()
        {
            log.Info("---DB--- createContactDepartmentTable");
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (var cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        var dbHelper = new SQLiteHelper(cmd);
                        if (dbHelper.IsTableExist(contactDepartmentTableName))
                        {
                            conn.Close();
                            return;
                        }

                        var table = new SQLiteTable(contactDepartmentTableName);

                        table.Columns.Add(new SQLiteColumn
                        {
                            ColumnName = "id"
                            , PrimaryKey = true
                        });
                        table.Columns.Add(new SQLiteColumn("level"));
                        table.Columns.Add(new SQLiteColumn("name"));
                        table.Columns.Add(new SQLiteColumn("pid"));
                        // order is an SQL keyword, so the column name is bracketed to be usable as
                        // an identifier. It is the one column given the Integer type.
                        table.Columns.Add(new SQLiteColumn("[order]", ColType.Integer));

                        dbHelper.CreateTable(table);
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("create createContactDepartmentTable table failure: ex" + ex);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Same create-if-absent pattern for the member table. Here id is not a primary key, so the
        /// schema itself does not stop duplicate ids.
        /// </summary>
        private void createContactMemberTable()
        {
            log.Info("---DB--- createContactMemberTable");
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (var cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        var dbHelper = new SQLiteHelper(cmd);
                        if (dbHelper.IsTableExist(contactMemberTableName))
                        {
                            conn.Close();
                            return;
                        }

                        var table = new SQLiteTable(contactMemberTableName);

                        table.Columns.Add(new SQLiteColumn
                        {
                            ColumnName = "id"
                            , PrimaryKey = false
                        });
                        table.Columns.Add(new SQLiteColumn("avatar"));
                        table.Columns.Add(new SQLiteColumn("cCode"));
                        table.Columns.Add(new SQLiteColumn("callUri"));
                        table.Columns.Add(new SQLiteColumn("clientType"));
                        table.Columns.Add(new SQLiteColumn("departmentId"));
                        table.Columns.Add(new SQLiteColumn("email"));
                        table.Columns.Add(new SQLiteColumn("name"));
                        table.Columns.Add(new SQLiteColumn("namePinyin"));
                        // Bracketed because order is an SQL keyword, and typed Integer.
                        table.Columns.Add(new SQLiteColumn("[order]", ColType.Integer));
                        table.Columns.Add(new SQLiteColumn("phone"));
                        table.Columns.Add(new SQLiteColumn("type"));
                        table.Columns.Add(new SQLiteColumn("hide"));
                        table.Columns.Add(new SQLiteColumn("callNum"));
                        table.Columns.Add(new SQLiteColumn("groupId"));
                        table.Columns.Add(new SQLiteColumn("confNumber"));
                        table.Columns.Add(new SQLiteColumn("number"));
                        table.Columns.Add(new SQLiteColumn("position"));

                        dbHelper.CreateTable(table);
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the stack trace, before the
                // contact database is recreated.
                log.Error("create createContactMemberTable table failure: ex" + ex.Message);
                ReCreateContactDB();
            }
        }
        #endregion
    }
}
