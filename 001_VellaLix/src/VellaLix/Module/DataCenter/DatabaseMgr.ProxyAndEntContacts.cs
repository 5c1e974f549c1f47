/*
 * Creates the Access database file and its tables through ADOX when they are missing. It rebuilds
 * the schedule table when that table lacks newer columns. It also reads and writes a proxy string
 * and maintains enterprise group-membership rows and enterprise contacts. Each public method wraps
 * its _Priv counterpart in mHandler.sendAction. The method captures the result in a local and
 * returns it after sendAction returns. The _Priv methods do the OleDb work and log exceptions
 * instead of throwing. The proxy methods also call RestoreDB and retry once, then fall back to
 * ReInit if the retry fails. Group-membership rows use the composite key "userId@groupId".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using VellaLix.Service.Types;
using System.Data.OleDb;
using System.IO;
using VellaLix.Service;
using log4net;
using ADODB;
using ADOX;
using System.Data;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Ensures the users table exists. The table is keyed by userID (up to 50 characters) and
        /// has columns for the stored password and auto-login flags, a date and an account type. A
        /// failure to create the file is logged and does not stop the table check that follows.
        /// </summary>
        private void createUsersTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                // The file is only created when mDBFile is absent. An existing file is opened as
                // it is.
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //如果不存在该表，则创建
                if (!IsTableExisting(usersTableName))
                {
                    // ADOX needs an open ADODB connection as the catalog's active connection
                    // before a table can be appended. The connection is opened only on this branch
                    // and closed after the append.
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;
                    ADOX.Table table = new ADOX.Table();
                    ADOX.Column column = new ADOX.Column();

                    //创建表结构
                    table.Name = usersTableName;
                    column.Name = "userID";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 50;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键
                    table.Columns.Append("storePassword", DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("password", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("autoLogin", DataTypeEnum.adBoolean, 0);   //添加字段
                    table.Columns.Append("date", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("accountType", DataTypeEnum.adInteger, 0);   //添加字段

                    //添加table到catalog,更新数据库
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("createUsersTable exception: " + ex);
            }
        }

        /// <summary>
        /// Ensures the callHistory table exists, keyed by the string column ID. It uses the same
        /// create-file-then-create-table pattern as createUsersTable.
        /// </summary>
        private void createUserCallHistory()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                if (!IsTableExisting(callHistoryTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;
                    ADOX.Table table = new ADOX.Table();
                    ADOX.Column column = new ADOX.Column();

                    //创建表结构
                    table.Name = callHistoryTableName;
                    column.Name = "ID";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 50;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键

                    table.Columns.Append("userID", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("displayName", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("dialNumber", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("portrailUrl", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("needPassword", DataTypeEnum.adBoolean, 0);   //添加字段
                    table.Columns.Append("type", DataTypeEnum.adInteger, 0);   //添加字段
                    table.Columns.Append("date", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("category", DataTypeEnum.adInteger, 0);   //添加字段

                    //添加table到catalog,更新数据库
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("createUserCallHistory exception: " + ex);
            }
        }

        /// <summary>
        /// Ensures the scheduleInfo table exists. If the table is missing, it is created with the
        /// full current column set. If it already exists, its columns are checked for meetingType
        /// and liveUrl. When either is absent, a full rebuild is queued, which keeps older
        /// databases in line with the current schema.
        /// </summary>
        private void createUserScheduleTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //如果不存在该表，则创建
                if (!IsTableExisting(scheduleInfoTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;
                    ADOX.Table table = new ADOX.Table();

                    //创建表结构
                    table.Name = scheduleInfoTableName;
                    ADOX.Column column = new ADOX.Column();
                    column.Name = "ID";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 50;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键

                    table.Columns.Append("startTime", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("endTime", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("title", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("address", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("details", DataTypeEnum.adLongVarWChar, 0);   //添加字段
                    table.Columns.Append("owner", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("ownerName", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("ownerAvatar", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("autoInvite", DataTypeEnum.adInteger, 0);   //添加字段
                    table.Columns.Append("conferenceNumber", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("createTime", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("week", DataTypeEnum.adInteger, 0);  //添加字段
                    table.Columns.Append("password", DataTypeEnum.adVarWChar, 0);  //添加字段
                    table.Columns.Append("participants", DataTypeEnum.adLongVarWChar, 0);  //添加字段

                    table.Columns.Append("beginDay", DataTypeEnum.adVarWChar, 0);  //添加字段
                    table.Columns.Append("endDay", DataTypeEnum.adVarWChar, 0);  //添加字段
                    table.Columns.Append("yearWeek", DataTypeEnum.adVarWChar, 0);  //添加字段

                    table.Columns.Append("dayOfWeek", DataTypeEnum.adInteger, 0);  //添加字段
                    table.Columns.Append("meetingType", DataTypeEnum.adInteger, 0);  //添加字段
                    table.Columns.Append("periodDetail", DataTypeEnum.adVarWChar, 0);  //添加字段
                    table.Columns.Append("periodIndex", DataTypeEnum.adInteger, 0);  //添加字段
                    table.Columns.Append("type", DataTypeEnum.adInteger, 0);  //添加字段
                    table.Columns.Append("liveUrl", DataTypeEnum.adVarWChar, 0);  //添加字段

                    //添加table到catalog,更新数据库
                    catalog.Tables.Append(table);
                    cn.Close();
                }
                else
                {
                    // The whole table is loaded here only to read its column schema, so the cost
                    // of this check grows with the number of schedule rows.
                    string sql = "select * from " + scheduleInfoTableName;
                    using (OleDbConnection conn = new OleDbConnection(connectionString))
                    {
                        using (OleDbDataAdapter mda = new OleDbDataAdapter(sql, conn))
                        {
                            DataSet ds = new DataSet();
                            mda.Fill(ds, scheduleInfoTableName);
                            if (!ds.Tables[scheduleInfoTableName].Columns.Contains("meetingType") 
                                || !ds.Tables[scheduleInfoTableName].Columns.Contains("liveUrl")
                                )
                            {
                                // The rebuild is queued rather than run inline.
                                // reCreateScheduleTable calls createUserScheduleTable again. That
                                // second call finds both columns present in the new table, so it
                                // does not queue another rebuild.
                                mHandler.postAction(() =>
                                {
                                    reCreateScheduleTable();
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("createScheduleInfoTable exception: " + ex);
            }
        }
        /// <summary>
        /// Migrates the schedule data to the new schema. First it reads every schedule row into
        /// memory. Then it drops the table, recreates it with all current columns, and writes each
        /// row back through updatScheduleInfo_priv. The list read first is the only copy of the
        /// data while the table is gone. If the drop fails, nothing is recreated or rewritten.
        /// </summary>
        private void reCreateScheduleTable()
        {
            List<DBScheduleInfo> list = getScheduleInfoList_priv(string.Empty, false, false);
            if (this.delTableByTableName(scheduleInfoTableName))
            {
                this.createUserScheduleTable();
                if (list != null)
                {
                    foreach (DBScheduleInfo info in list)
                    {
                        // yearWeek is recomputed from startTime. The stored value is kept only
                        // when GetYearWeek returns an empty string.
                        string yearWeek = this.GetYearWeek(info.startTime);
                        if ((yearWeek.Length > 0) && (yearWeek != info.yearWeek))
                        {
                            info.yearWeek = yearWeek;
                        }
                        this.updatScheduleInfo_priv(info, false);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the contactsGroupData table exists. Its id key (up to 100 characters) holds
        /// "userId@groupId", and groupId is repeated in its own column so rows can be selected per
        /// group.
        /// </summary>
        private void createContactsGroupDataTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //如果不存在该表，则创建
                if (!IsTableExisting(contactsGroupDataTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    ADOX.Table table = new ADOX.Table();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;

                    //创建表结构
                    table.Name = contactsGroupDataTableName;
                    ADOX.Column column = new ADOX.Column();
                    column.Name = "id";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 100;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键

                    table.Columns.Append("groupId", DataTypeEnum.adVarWChar, 0);   //添加字段

                    //添加table到catalog,更新数据库
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("createContactsDataTable exception: " + ex);
            }
        }

        /// <summary>
        /// Ensures the assistantPair table exists. It has a single column, deviceAddr, which is
        /// also its primary key.
        /// </summary>
        private void createAssistantPairTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(assistantPairTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;
                    ADOX.Table table = new ADOX.Table();
                    ADOX.Column column = new ADOX.Column();
                    column.Name = "deviceAddr";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 100;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Name = assistantPairTableName;
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create AssistantPair table failure: ex" + ex);
            }
        }

        //查询代理信息
        public string getProxyInfo()
        {
            // proxyStr is assigned inside the action and read after sendAction returns. It stays
            // string.Empty if the action never assigns it.
            string proxyStr = string.Empty;
            mHandler.sendAction(() =>
            {
                proxyStr = getProxyInfo_Priv();
            });

            return proxyStr;
        }
        /// <summary>
        /// Returns the first column of the first row of the proxy table. An empty table makes
        /// ExecuteScalar return null, so the result is null rather than an empty string. On an
        /// exception, the method calls RestoreDB and retries once with isRestoreOp set to true. The
        /// flag limits recursion to one level. If the retry also fails, it calls ReInit and returns
        /// an empty string.
        /// </summary>
        private string getProxyInfo_Priv(bool isRestoreOp = false)
        {
            string outStr = string.Empty;
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                string sql = "select * from " + proxyTableName;
                conn = new OleDbConnection(connectionString);
                cmd = new OleDbCommand(sql, conn);
                conn.Open();
                outStr = (string)cmd.ExecuteScalar();
                conn.Close();
            }
            catch (Exception ex)
            {
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("error: " + ex);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return this.getProxyInfo_Priv(true);
                }
                else
                {
                    ReInit();
                    outStr = string.Empty;
                }
            }
            return outStr;
        }

        //更新代理信息
        public void updateProxyInfo(string proxyStr, bool isDefault)
        {
            // Blocks on sendAction in the same way getProxyInfo does, but returns nothing.
            mHandler.sendAction(() =>
            {
                updateProxyInfo_Priv(proxyStr, isDefault);
            });
        }
        /// <summary>
        /// isDefault selects an insert, for the first write, or an update. The update has no where
        /// clause, so it sets the proxy column in every row. If the table has no rows, the update
        /// affects zero rows. That is only logged, and nothing is inserted.
        /// </summary>
        private void updateProxyInfo_Priv(string proxyStr, bool isDefault, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                string sql = "";
                if (isDefault)
                {
                    sql = "insert into " + proxyTableName + " ([proxy]) values (@proxy)";
                }
                else
                {
                    sql = "update " + proxyTableName + " set [proxy]=@proxy";
                }
                conn = new OleDbConnection(connectionString);
                cmd = new OleDbCommand(sql, conn);
                cmd.Parameters.AddWithValue("@proxy", proxyStr ?? string.Empty);
                conn.Open();
                int ret = cmd.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("update proxy info failure");
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("update proxy info failure: " + ex);
                // The retry runs only once. A second failure goes to ReInit and is not retried.
                if (!isRestoreOp)
                {
                    this.RestoreDB();
                    this.updateProxyInfo_Priv(proxyStr, isDefault, true);
                }
                else
                {
                    ReInit();
                }
            }
        }

        //查询Ent组ID下的联系人Id列表
        public List<string> getEntGroupConInfo(string groupId)
        {
            // The result is null if the action never assigns it. After the action runs, it is a
            // list, possibly empty.
            List<string> outList = null;
            mHandler.sendAction(() =>
            {
                outList = getEntGroupConInfo_Priv(groupId);
            });
            return outList;
        }

        /// <summary>
        /// Collects the user ids of every row for groupId by taking the part of each id before the
        /// first '@'. For example, "u1@g1" gives "u1". Rows that fail to read are skipped one at a
        /// time, so a single bad row does not drop the rest.
        /// </summary>
        private List<string> getEntGroupConInfo_Priv(string groupId)
        {
            List<string> conList = new List<string>();
            OleDbConnection conn = null;
            OleDbDataAdapter mda = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                string sql = "select * from " + contactsGroupDataTableName + " where groupId=@groupId";
                mda = new OleDbDataAdapter(sql, conn);
                mda.SelectCommand.Parameters.AddWithValue("@groupId", groupId ?? string.Empty);
                DataSet ds = new DataSet();
                mda.Fill(ds, contactsGroupDataTableName);
                foreach (DataRow dr in ds.Tables[contactsGroupDataTableName].Rows)
                {
                    try
                    {
                        // A DBNull id makes this cast throw. Only that row is skipped.
                        string id = (string)dr["id"];
                        string[] ids = id.Split('@');
                        if (ids.Length > 0)
                        {
                            conList.Add(ids[0]);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("fill enterprise group contact list error: " + ex);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("get enterprise group contact list error: " + ex);
            }
            // The connection is closed after both success and failure. Fill opens and closes it
            // itself when it is handed a closed connection.
            if (conn != null)
            {
                conn.Close();
            }
            return conList;
        }
        //更新Ent组下联系人信息
        public void updateEntGroupConInfo(string groupId, List<string> userIds)
        {
            mHandler.sendAction(() =>
            {
                updateEntGroupConInfo_Priv(groupId, userIds);
            });
        }

        /// <summary>
        /// Adds a membership row for each user id that does not already have one, and skips
        /// existing rows. It never removes anything, so removing a user from a group goes through
        /// deleteEntGroupConInfo. An exception part way stops the loop, and rows inserted before it
        /// remain. A null userIds list throws at the foreach, which is caught and logged.
        /// </summary>
        private void updateEntGroupConInfo_Priv(string groupId, List<string> userIds)
        {
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                string tableName = contactsGroupDataTableName;
                conn = new OleDbConnection(connectionString);
                conn.Open();
                foreach (string userId in userIds)
                {
                    string primaryKey = userId + "@" + groupId;
                    string sql = "select * from " + tableName + " where id=@id";
                    cmd = new OleDbCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@id", primaryKey);
                    // Returns the id of the matching row, or null when none exists. A non-null
                    // value means the pair is already stored.
                    object val = cmd.ExecuteScalar();
                    if (val != null)
                    {
                        continue;
                    }
                    else
                    {//add
                        sql = "insert into " + tableName + " ([id],[groupId]) values (@id,@groupId)";
                    }
                    cmd = new OleDbCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@id", primaryKey);
                    // Values bind by position, id first and then groupId, which matches the column
                    // order in the insert.
                    cmd.Parameters.AddWithValue("@gourpId", groupId);
                    int ret = cmd.ExecuteNonQuery();
                    if (ret <= 0)
                    {
                        log.Error("add/update enterprise group contact (" + primaryKey + ") failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("update enterprise group contact exception: " + ex);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        //删除Ent组下联系人信息
        public void deleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            mHandler.sendAction(() =>
            {
                deleteEntGroupConInfo_Priv(groupId, userIds);
            });
        }

        /// <summary>
        /// Deletes the row "userId@groupId" for each id. A missing row affects zero rows and is
        /// logged, and the loop goes on to the next id.
        /// </summary>
        private void deleteEntGroupConInfo_Priv(string groupId, List<string> userIds)
        {
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                string tableName = contactsGroupDataTableName;
                conn = new OleDbConnection(connectionString);
                conn.Open();
                foreach (string userId in userIds)
                {
                    string primaryKey = userId + "@" + groupId;
                    string sql = "delete from " + tableName + " where id=@id";
                    cmd = new OleDbCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@id", primaryKey);
                    int ret = cmd.ExecuteNonQuery();
                    if (ret <= 0)
                    {
                        log.Error("delete enterprise group contact (" + primaryKey + ") failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("delete enterprise group contact exception: " + ex);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        //清空Ent组下的联系人信息
        public void clearAllEntGroupConInfo()
        {
            mHandler.sendAction(() =>
            {
                 clearAllEntGroupConInfo_Priv();
             });
        }

        /// <summary>
        /// Removes every membership row. The "delete * from" form is Access SQL. An already empty
        /// table affects zero rows, which is logged as a failure.
        /// </summary>
        private void clearAllEntGroupConInfo_Priv()
        {
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                string tableName = contactsGroupDataTableName;
                string sql = "delete * from " + tableName;
                conn = new OleDbConnection(connectionString);
                cmd = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = cmd.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("clear AllEntGroupConInfo failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("clear AllEntGroupConInfo exception: " + ex);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Ensures the contactsData table exists. It is keyed by id (up to 50 characters), and its
        /// deviceType column is what getEntConInfo groups contacts by.
        /// </summary>
        private void createContactsDataTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //如果不存在该表，则创建
                if (!IsTableExisting(contactsDataTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    ADOX.Table table = new ADOX.Table();
                    cn.Open(connectionString, null, null);
                    catalog.ActiveConnection = cn;

                    //创建表结构
                    table.Name = contactsDataTableName;
                    ADOX.Column column = new ADOX.Column();
                    column.Name = "id";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 50;
                    table.Columns.Append(column, column.Type, column.DefinedSize);//添加字段
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);//主键

                    table.Columns.Append("userId", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("number", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("name", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("url", DataTypeEnum.adVarWChar, 0);   //添加字段
                    table.Columns.Append("deviceType", DataTypeEnum.adVarWChar, 0);   //添加字段

                    //添加table到catalog,更新数据库
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("createContactsDataTable exception: " + ex);
            }
        }

        //查询Ent联系人信息
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types)
        {
            // outDic stays null only if the action never assigns it. Otherwise it is a dictionary,
            // possibly empty.
            Dictionary<string, List<DBEnterpriseContactInfo>> outDic = null;
            mHandler.sendAction(() =>
            {
                outDic = getEntConInfo_Priv(types);
            });
            return outDic;
        }

        /// <summary>
        /// Runs one query per entry in types, each ordered by name, and maps each type to its
        /// contacts. A type whose query returns no readable rows gets no key at all. A repeated
        /// type makes Dictionary.Add throw on its second occurrence. The outer catch then stops the
        /// loop, but the entries added so far are still returned. For example, ["a", "a"] yields
        /// one key "a" and one logged error. A null types array gives an empty dictionary.
        /// </summary>
        private Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo_Priv(string[] types)
        {
            Dictionary<string, List<DBEnterpriseContactInfo>> outDic = new Dictionary<string, List<DBEnterpriseContactInfo>>();
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                for (int i = 0; i < types.Length; i++)
                {
                    string sql = "select * from " + contactsDataTableName + " where deviceType=@deviceType order by name";
                    // A new DataSet is created for each type because Fill appends rows to an
                    // existing table. Reusing one DataSet would mix in rows from earlier types.
                    DataSet ds = new DataSet();
                    using (OleDbDataAdapter mda = new OleDbDataAdapter(sql, conn))
                    {
                        mda.SelectCommand.Parameters.AddWithValue("@deviceType", types[i] ?? string.Empty);
                        mda.Fill(ds, contactsDataTableName);
                    }
                    List<DBEnterpriseContactInfo> conList = new List<DBEnterpriseContactInfo>();
                    foreach (DataRow dr in ds.Tables[contactsDataTableName].Rows)
                    {
                        try
                        {
                            DBEnterpriseContactInfo contact = new DBEnterpriseContactInfo();
                            // Any DBNull column makes its cast throw, so the whole contact row is
                            // skipped rather than partly filled.
                            contact.id = (string)dr["id"];
                            contact.uId = (string)dr["userId"];
                            contact.name = (string)dr["name"];
                            contact.number = (string)dr["number"];
                            contact.url = (string)dr["url"];
                            contact.deviceType = (string)dr["deviceType"];
                            conList.Add(contact);
                        }
                        catch (Exception ex)
                        {
                            log.Error("fill enterprise contact list error: " + ex);
                        }
                    }
                    if (conList.Count > 0)
                    {
                        outDic.Add(types[i], conList);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("get enterprise contact list error: " + ex);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return outDic;
        }

        /// <summary>
        /// Single-type form of the query. It returns null both when the type has no rows and when
        /// the action never runs, because empty lists are not added to the dictionary.
        /// </summary>
        public List<DBEnterpriseContactInfo> getEntConInfo(string type)
        {
            string[] types = new string[] { type };
            Dictionary<string, List<DBEnterpriseContactInfo>> outDic = null;
            mHandler.sendAction(() =>
            {
                outDic = getEntConInfo_Priv(types);
            });
            if (outDic != null && outDic.ContainsKey(type))
            {
                return outDic[type];
            }
            else
            {
                return null;
            }
        }

        //更新Ent联系人信息
        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList)
        {
            // Blocks on sendAction and hands the whole list to updateEntConInfo_Priv. Nothing is
            // returned.
            mHandler.sendAction(() =>
            {
                updateEntConInfo_Priv(contactList);
            });
        }
    }
}
