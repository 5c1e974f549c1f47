/*
 * Reads contact data from a SQLite store and keeps a few single-value client settings in an OLE DB
 * database whose tables are built with ADOX. The paged department and member readers share per-id
 * page-index maps, and a per-id "previous" map that lets a repeated request return early without
 * querying. The group, room and group-member readers each open their own SQLite connection and
 * return whole result sets. The setting methods (QR login config, enterprise domain, entering
 * tone, first-login record) create their table on demand. Their public wrappers hand the private
 * work to mHandler; getters return whatever their lambda assigned by the time sendAction returns.
 */
using Newtonsoft.Json;
using log4net;
using VellaLix.Service.RestAPI;
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Service.RestAPI.Contact;


namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        #region 通讯录
        /// <summary>
        /// Appends one page of child departments of id to sourceList and returns true when at least
        /// 100 items were added. The page is chosen by mDepPageIndexMap[id]; both that map and
        /// mPrevDepPageIndexMap must already hold an entry for id, because they are read before any
        /// query runs. The pageIndex argument is not read here.
        /// </summary>
        private bool getDepList(List<ContactItemVo> sourceList, int id, int pageIndex)
        {
            int inCount = sourceList.Count;
            log.Debug(string.Format("getDepList enter   inCount : {0}", inCount));

            // The offset is pageIndex times mPageNum. For example, page 2 with mPageNum 100 gives
            // LIMIT 200,100. The id is an int, so it goes into the quoted literal as plain digits.
            string selectStr = string.Format("SELECT * FROM {0}  WHERE  pid='{1}' ORDER BY [order] ASC LIMIT {2},{3}", contactDepartmentTableName, id, mDepPageIndexMap[id] * mPageNum, mPageNum);

            // Once a short page has been seen, the previous index is set equal to the current one.
            // Later calls for the same id then stop here and report true without touching the
            // database.
            if (mDepPageIndexMap[id] == mPrevDepPageIndexMap[id])
            {
                log.Debug(string.Format("getDepList same index : {0}", id));
                return true;
            }

            excuteSqlCommonAction(selectStr, (DataTable dt) =>
            {
                // Rows arrive in the [order] column's ascending order and are appended after
                // whatever the caller already put in the list. Each column is cast straight to
                // String, so a NULL value would throw an InvalidCastException.
                foreach (DataRow row in dt.Rows)
                {
                    ContactItemVo itemVO = new ContactItemVo()
                    {
                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_DEP,
                        Name = (String)row["name"],
                        Did = (String)row["id"]
                    };

                    sourceList.Add(itemVO);
                }
            });

            // Only the rows added by this call are counted, so a caller can pass a list that
            // already holds items. The threshold is the literal 100, not mPageNum.
            bool ret = sourceList.Count - inCount >= 100;
            if (ret)
            {
                log.Debug(string.Format("getDepList  ret : {0}", ret));
                // After a full page, the index moves on to the next page and the id is recorded in
                // mDepAddedList. For example, page 0 returning 100 rows makes the next call read
                // from offset 100.
                mDepPageIndexMap[id]++;
                mDepAddedList.Add(id);
            }
            else
            {
                // After a short page, for example 40 rows, prev becomes equal to current. The next
                // call for this id then takes the early return above.
                mPrevDepPageIndexMap[id] = mDepPageIndexMap[id];
            }

            log.Debug(string.Format("getDepList exit outCnt : {0}", sourceList.Count));
            return ret;
        }

        /// <summary>
        /// Works like getDepList, but for members of department qId whose clientType is '0'. It
        /// uses the mSoftEndPageIndexMap and mPrevSoftEndPageIndexMap pair, and both must hold qId.
        /// Every item is labelled with the current mDepName, so that field must describe qId before
        /// this runs.
        /// </summary>
        private bool getSoftEndList(List<ContactItemVo> sourceList, int qId, int pageIndex)
        {
            int inCount = sourceList.Count;
            log.Debug(string.Format("getSoftEndList enter inCount:{0}", inCount));

            string selectStr = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType='0' ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, mSoftEndPageIndexMap[qId] * mPageNum, mPageNum);

            // This same-index shortcut returns true without logging, unlike the department and
            // hard-end variants.
            if (mSoftEndPageIndexMap[qId] == mPrevSoftEndPageIndexMap[qId])
            {
                return true;
            }

            excuteSqlCommonAction(selectStr, (DataTable dt) =>
            {
                foreach (DataRow row in dt.Rows)
                {
                    ContactItemVo itemVO = new ContactItemVo()
                    {
                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                        Name = (String)row["name"],
                        Phone = (String)row["phone"],
                        ClientType = (String)row["clientType"],
                        CallUri = (String)row["CallUri"],
                        Avatar = (String)row["avatar"],
                        Hide = (String)row["hide"],
                        CallNum = (String)row["callNum"],
                        ConfNumber = (String)row["ConfNumber"],
                        Email = (String)row["email"],
                        DeptName = mDepName,
                        Number = (String)row["number"],
                        Position = (String)row["position"],
                        Uid = (String)row["id"]
                    };

                    sourceList.Add(itemVO);
                }
            }
            );

            // The rule is the same as in getDepList: 100 or more new items advance the page and
            // record qId in mSoftEndAddedList; fewer freezes the index.
            bool ret = sourceList.Count - inCount >= 100;
            if (ret)
            {
                mSoftEndPageIndexMap[qId]++;
                mSoftEndAddedList.Add(qId);
            }
            else
            {
                mPrevSoftEndPageIndexMap[qId] = mSoftEndPageIndexMap[qId];
            }

            log.Debug(string.Format("getSoftEndList exit outCnt:{0}", sourceList.Count));
            return ret;
        }


        /// <summary>
        /// Works like getSoftEndList, but selects members whose clientType is anything other than
        /// '0'. It uses the hard-end index maps and mHardEndAddedList. The items it builds leave
        /// Hide and CallNum unset.
        /// </summary>
        private bool getHardEndList(List<ContactItemVo> sourceList, int qId, int pageIndex)
        {
            int inCount = sourceList.Count;
            log.Debug(string.Format("getHardEndList enter inCount:{0}", inCount));

            string selectStr = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType!='0'  ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, mHardEndPageIndexMap[qId] * mPageNum, mPageNum);

            // If the current and previous page indexes match, this page range was already judged
            // short, so no query runs.
            if (mHardEndPageIndexMap[qId] == mPrevHardEndPageIndexMap[qId])
            {
                log.Debug("getHardEndList same page index return");
                return true;
            }

            excuteSqlCommonAction(selectStr, (DataTable dt) =>
        {
            foreach (DataRow row in dt.Rows)
            {
                VellaLix.Service.RestAPI.Contact.ContactItemVo itemVO = new VellaLix.Service.RestAPI.Contact.ContactItemVo()
                {
                    Type = VellaLix.Service.RestAPI.Contact.ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                    Name = (String)row["name"],
                    Phone = (String)row["phone"],
                    ClientType = (String)row["clientType"],
                    CallUri = (String)row["CallUri"],
                    Avatar = (String)row["avatar"],
                    ConfNumber = (String)row["ConfNumber"],
                    Email = (String)row["email"],
                    DeptName = mDepName,
                    Number = (String)row["number"],
                    Position = (String)row["position"],
                    Uid = (String)row["id"]
                };

                sourceList.Add(itemVO);
            }
        });

            bool ret = sourceList.Count - inCount >= 100;
            if (ret)
            {
                log.Debug(string.Format("getHardEndList ret:{0}", ret));
                mHardEndPageIndexMap[qId]++;
                mHardEndAddedList.Add(qId);
            }
            else
            {
                log.Debug(string.Format("getHardEndList ret:{0}", ret));
                mPrevHardEndPageIndexMap[qId] = mHardEndPageIndexMap[qId];

            }

            log.Debug(string.Format("getDegetHardEndListpList exit outCnt:{0}", sourceList.Count));
            // The value is recomputed from the list count rather than taken from ret. Nothing else
            // changes the list between the two, so it equals ret.
            return sourceList.Count - inCount >= 100;
        }

        /// <summary>
        /// Looks up the department name for qId. If several rows match, their names are joined with
        /// two spaces, so "A" and "B" give "A  B". The trailing separator is trimmed. When nothing
        /// matches, or the callback is not invoked, the result is an empty string.
        /// </summary>
        private string getDepName_priv(int qId)
        {

            string selectStr = string.Format("SELECT name FROM {0} WHERE id = '{1}'", contactDepartmentTableName, qId);

            string deptName = string.Empty;
            excuteSqlCommonAction(selectStr, (DataTable dt) =>
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        deptName += (String)row["name"];
                        deptName += "  ";
                    }

                    deptName = deptName.TrimEnd();
                }
            });

            return deptName;
        }
        #endregion

        #region 联系人
        public List<ContactItemVo> GetContactGroup()
        {
            // The table name is concatenated in directly. The statement has no filter and no
            // ordering.
            string strSql = "SELECT * FROM " + contactGroupTableName + " ";

            List<ContactItemVo> vos = new List<ContactItemVo>();

            try
            {
                // Each call opens its own SQLite connection from mSQLiteConnString. The using
                // blocks dispose the command and the connection even when an exception leaves the
                // block.
                using (SQLiteConnection conn = new SQLiteConnection(this.mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper dbHelper = new SQLiteHelper(cmd);

                        DataTable dt = dbHelper.ExecuteReader(strSql);

                        // Each group row becomes a sub-group item that carries only its name and
                        // id, which can later be passed to GetContactGroupMember.
                        foreach (DataRow row in dt.Rows)
                        {
                            var vo = new ContactItemVo
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_SUB_GROUP,
                                Name = (String)row["name"],
                                GroupId = (String)row["id"],
                            };

                            vos.Add(vo);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // Errors are logged, not thrown. Any items added before the failure stay in the
                // returned list, and a failure before the loop returns an empty list.
                log.Error("---DB--- ERROR  GetContactGroup sql : " + strSql + "  msg : " + e.Message + " stacktrace : "+ e.StackTrace);
            }

            return vos;
        }

        public List<ContactItemVo> GetContactRooms()
        {
            // Same pattern as GetContactGroup, applied to the rooms table with no filter.
            string strSql = "SELECT * FROM " + contactRoomsTableName + " ";

            List<ContactItemVo> vos = new List<ContactItemVo>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(this.mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper dbHelper = new SQLiteHelper(cmd);

                        DataTable dt = dbHelper.ExecuteReader(strSql);

                        foreach (DataRow row in dt.Rows)
                        {
                            // The column names differ from the item properties: meetingNumber goes
                            // into ConfNumber, displayName into Name and deptName into DeptName.
                            var vo = new ContactItemVo
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOM,
                                ConfNumber = (String)row["meetingNumber"],
                                Name = (String)row["displayName"],
                                DeptName = (String)row["deptName"],
                            };

                            vos.Add(vo);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                log.Error("---DB--- ERROR  GetContactRooms sql : " + strSql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }

            return vos;
        }

        public List<ContactItemVo> GetContactGroupMember(string groupId)
        {

            // A null groupId is treated as an empty string. Single quotes are doubled for the SQL
            // literal, so o'k becomes 'o''k'. All members of the group are read at once, with no
            // paging.
            string strSql = "SELECT * FROM " + contactMemberTableName + " where groupId ='" + (groupId ?? string.Empty).Replace("'", "''") + "' ORDER BY [order] ASC" + "";

            List<ContactItemVo> vos = new List<ContactItemVo>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(this.mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper dbHelper = new SQLiteHelper(cmd);

                        DataTable dt = dbHelper.ExecuteReader(strSql);

                        foreach (DataRow row in dt.Rows)
                        {
                            var vo = new VellaLix.Service.RestAPI.Contact.ContactItemVo
                            {
                                Type = VellaLix.Service.RestAPI.Contact.ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                Name = (String)row["name"],
                                Phone = (String)row["phone"],
                                ClientType = (String)row["clientType"],
                                CallUri = (String)row["CallUri"],
                                Avatar = (String)row["avatar"],
                                Hide = (String)row["hide"],
                                CallNum = (String)row["callNum"],
                                ConfNumber = (String)row["ConfNumber"],
                                Email = (String)row["email"],
                                DeptName = mDepName,
                                Number = (String)row["number"],
                                Position = (String)row["position"],
                                Uid = (String)row["id"],
                            };

                            vos.Add(vo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- ERROR  GetContactGroupMember sql : " + strSql + "  msg : " + e.Message + " stacktrace : "+ e.StackTrace);
            }

            return vos;
        }

        /// <summary>
        /// Drops the member, department, group and room tables on one connection and runs VACUUM so
        /// SQLite gives the freed pages back to the file. It then recreates the four tables empty,
        /// in the same order.
        /// </summary>
        public void ResetAllContactDB()
        {
            log.Info("---DB--- ResetAllContactDB");
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(this.mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();

                        SQLiteHelper dbHelper = new SQLiteHelper(cmd);

                        dbHelper.DropTable(contactMemberTableName);
                        dbHelper.DropTable(contactDepartmentTableName);
                        dbHelper.DropTable(contactGroupTableName);
                        dbHelper.DropTable(contactRoomsTableName);

                        // VACUUM rewrites the database file, so it runs only after all four drops.
                        dbHelper.Execute("vacuum");

                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {

                log.Error("---DB--- ERROR  ResetAllContactDB  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                // On any failure during the drops or VACUUM, ReCreateContactDB handles the
                // recovery. The early return skips the four create calls below.
                ReCreateContactDB();
                return;
            }

            createContactMemberTable();
            createContactDepartmentTable();
            createContactGroupTable();
            createContactRoomsTable();
        } 
        #endregion

        #region 自动扫码
        /// <summary>
        /// Creates the database file with ADOX if it does not exist, then builds the QR auto-login
        /// table if it is missing. That table has one long-text column, which is also its primary
        /// key. The single JSON value lives there. A failure to create the file is logged and the
        /// method still goes on to the table check.
        /// </summary>
        private void createQRScanloginConfigTable()
        {
            try
            {
                ADOX.Catalog cat = new ADOX.Catalog();
                if (!System.IO.File.Exists(this.mDBFile))
                {
                    //create new database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //create table
                if (!this.IsTableExisting(autoScanLoginTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null, -1);
                    // The catalog needs an open ADODB connection before tables can be appended to
                    // it. The connection is closed once the table has been added.
                    cat.ActiveConnection = cn;

                    //构建表结构
                    ADOX.Table table = new ADOX.Table();
                    table.Name = autoScanLoginTableName;

                    //通过结构构建主键
                    ADOX.Column column1 = new ADOX.Column();
                    column1.Name = "autoScanLogin";
                    column1.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(column1, column1.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

                    cat.Tables.Append(table);

                    cn.Close();

                    //添加默认数据
                    var autoScanLoginInfo = new DBQRloginConfig();

                    // A new table is seeded with a default-constructed config. The update method
                    // re-checks that the table exists, and after the append has succeeded that
                    // check passes, so it goes straight to an insert.
                    updateQRScanloginConfig_Priv(autoScanLoginInfo, true);
                }
            }

            catch (Exception ex)
            {
                log.Error("create autoRecall table failure: ex" + ex);
            }
        }


        /// <summary>
        /// Stores info as JSON in the single-row QR login table. If the table is missing it is
        /// created first, which also seeds a default row. isDefault picks insert over update, and
        /// an empty table forces insert whatever the caller passed.
        /// </summary>
        private void updateQRScanloginConfig_Priv(DBQRloginConfig info, bool isDefault)
        {
            OleDbConnection conn = null;

            try
            {
                if (!IsTableExisting(autoScanLoginTableName))
                {
                    createQRScanloginConfigTable();
                }

                string autoScanLoginInfo = JsonUtil.toJson(info);
                log.Info("updateQRScanloginConfig_Priv:" + autoScanLoginInfo);

                string strSql = "select * from " + autoScanLoginTableName;
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(strSql, conn);
                conn.Open();
                // ExecuteScalar returns the first column of the first row, or null when the table
                // has no rows. Either null or an empty string counts as "no stored value".
                string autoScanLoginStr = (string)cmd.ExecuteScalar();
                if (string.IsNullOrEmpty(autoScanLoginStr))
                {
                    isDefault = true;
                }

                strSql = "";

                if (isDefault)
                {
                    strSql = "insert into " + autoScanLoginTableName + " ([autoScanLogin]) values (@autoScanLogin)";
                }
                else
                {
                    // The update has no WHERE clause, so every row in the table receives the new
                    // JSON.
                    strSql = "update " + autoScanLoginTableName + " set [autoScanLogin]=@autoScanLogin";
                }
                cmd = new OleDbCommand(strSql, conn);
                cmd.Connection = conn;
                // The value is bound as a parameter, so quotes in the JSON need no escaping. A
                // null JSON string is stored as an empty string.
                cmd.Parameters.AddWithValue("@autoScanLogin", autoScanLoginInfo ?? string.Empty);
                int result = cmd.ExecuteNonQuery();
                // If no row was affected, this is only logged. The method returns nothing, so
                // callers cannot see whether the write succeeded.
                if (result <= 0)
                {
                    log.Error("update autoRecall info failure");
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                // The connection is opened by hand, so it is closed on the error path as well as
                // on the normal path above.
                if (conn != null)
                {
                    conn.Close();
                }

                log.Error("update autoRecall info failure: " + ex);
            }
        }

        /// <summary>
        /// Returns the stored QR login JSON through the handler. The result is empty if the lambda
        /// has not assigned it, and null when the table exists but holds no row.
        /// </summary>
        public string GetQRloginConfigr()
        {
            string qrConfig = string.Empty;

            mHandler.sendAction(() =>
            {
                qrConfig = getQRloginConfig_Priv();
            });

            return qrConfig;
        }

        private string getQRloginConfig_Priv()
        {
            string qrConfig = string.Empty;
            OleDbConnection conn = null;
            try
            {
                string strSql = "select * from " + autoScanLoginTableName;
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(strSql, conn);

                conn.Open();
                // A null from ExecuteScalar, meaning an empty table, is assigned as null, so this
                // method can return null rather than an empty string.
                qrConfig = (string)cmd.ExecuteScalar();
                conn.Close();
            }
            catch (Exception e)
            {
                // A read failure, for example a missing table, is logged at Info level and the
                // method returns an empty string.
                log.Info(string.Format("getQRloginConfig_Priv error:{0}", e));
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return qrConfig;
        }

        /// <summary>
        /// Serializes and stores info through the handler. With the default isDefault of false, it
        /// updates the existing row, or inserts one if the table is empty.
        /// </summary>
        public void updateQRloginConfig(DBQRloginConfig info, bool isDefault = false)
        {
            mHandler.sendAction(() =>
            {
                updateQRScanloginConfig_Priv(info, isDefault);
            });
        }
        #endregion

        #region enterprise domain
        /// <summary>
        /// Builds the enterprise-domain table through the handler's sendAction.
        /// </summary>
        public void CreateEnterpriseDomainDBTable()
        {
            mHandler.sendAction(() =>
            {
                CreateEnterpriseDomainDBTable_priv();
            });
        }

        /// <summary>
        /// Creates the database file if needed, then the enterprise-domain table if it is missing.
        /// The table has a long-text Domain column, which is the primary key, and a boolean
        /// RememberDomain column. Nothing is seeded, so the table starts empty.
        /// </summary>
        private void CreateEnterpriseDomainDBTable_priv()
        {

            try
            {

                ADOX.Catalog cat = new ADOX.Catalog();

                if (!System.IO.File.Exists(this.mDBFile))
                {
                    //create new database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //create table
                if (!this.IsTableExisting(enterpriseDomainTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    //构建表结构
                    ADOX.Table table = new ADOX.Table();
                    table.Name = enterpriseDomainTableName;

                    //通过结构构建主键
                    ADOX.Column column1 = new ADOX.Column();
                    column1.Name = "Domain";
                    column1.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(column1, column1.Type, 0);
                    ADOX.Column column2 = new ADOX.Column();
                    column2.Name = "RememberDomain";
                    column2.Type = ADOX.DataTypeEnum.adBoolean;
                    table.Columns.Append(column2, column2.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

                    cat.Tables.Append(table);

                    cn.Close();
                }
            }

            catch (Exception ex)
            {
                log.Error("create enterpriseDomain table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Queues the write with postAction instead of sendAction, so nothing is returned to the
        /// caller.
        /// </summary>
        public void UpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            mHandler.postAction(() =>
            {
                UpdateEnterpriseDomain_Priv(domain);
            });
        }

        /// <summary>
        /// Keeps at most one domain row: it deletes every row, then inserts the new values. A null
        /// domain throws when its fields are read, and the catch logs it.
        /// </summary>
        private void UpdateEnterpriseDomain_Priv(DBEnterpriseDomain domain)
        {
            OleDbConnection conn = null;
            string strTable = enterpriseDomainTableName;
            try
            {
                // The create call runs when the table is missing or when either expected column is
                // missing.
                if (!IsTableExisting(strTable) || !CheckField(strTable, "Domain") || !CheckField(strTable, "RememberDomain"))
                    CreateEnterpriseDomainDBTable_priv();
                string delSql = " delete from " + strTable;
                string strSql = "insert into " + strTable + " ([Domain],[RememberDomain])  values (@Domain,@RememberDomain)";

                conn = new OleDbConnection(connectionString);
                OleDbCommand delCmd = new OleDbCommand(delSql, conn);
                OleDbCommand cmd = new OleDbCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@Domain", domain.Domain);
                cmd.Parameters.AddWithValue("@RememberDomain", domain.RememberDomain);

                conn.Open();
                // The delete must run before the insert. Because Domain is the primary key,
                // inserting the same domain again without clearing the table would collide with
                // the old row.
                int delResult = delCmd.ExecuteNonQuery();
                int result = cmd.ExecuteNonQuery();
                if (result <= 0)
                {
                    log.Error("update EnterpriseDomain failure");
                }
               
            }
            catch (Exception ex)
            {
                log.Error(string.Format("UpdateEnterpriseDomain_Priv error:{0}", ex));
            }
            finally
            {
                // The finally block closes the connection on both success and failure.
                if (conn != null)
                    conn.Close();
            }
           
        }

        /// <summary>
        /// Returns the stored domain through the handler. The initial empty object is returned only
        /// if the lambda never assigns; otherwise the private reader's result is used, and that
        /// result can be null.
        /// </summary>
        public DBEnterpriseDomain GetEnterpriseDomain()
        {
            DBEnterpriseDomain domain = new DBEnterpriseDomain();
            mHandler.sendAction(() =>
            {
                domain = GetEnterpriseDomain_priv();
            });

            return domain;
        }

        /// <summary>
        /// Returns null when the table has no rows or when the read fails before a row is built.
        /// Only the first row is used.
        /// </summary>
        private DBEnterpriseDomain GetEnterpriseDomain_priv()
        {
            OleDbConnection conn = null;
            DBEnterpriseDomain domain = null;
            string strTable = enterpriseDomainTableName;
            try
            {

                if (!IsTableExisting(strTable) || !CheckField(strTable, "Domain") || !CheckField(strTable, "RememberDomain"))
                    CreateEnterpriseDomainDBTable_priv();
                string strSql = "select * from " + strTable;
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter oda = new OleDbDataAdapter(strSql, conn);

                conn.Open();
                DataSet ds = new DataSet();
                oda.Fill(ds, strTable);
                DataRowCollection rows = ds.Tables[strTable].Rows;
                if (rows.Count == 0)
                {
                    domain = null;
                }
                else
                {
                    domain = new DBEnterpriseDomain();
                    domain.Domain = rows[0]["Domain"].ToString();
                    // The Boolean column's ToString gives "True" or "False", which
                    // Convert.ToBoolean parses back. An empty value throws FormatException; the
                    // domain object already exists by then, so it is returned with Domain set and
                    // RememberDomain left false.
                    domain.RememberDomain = Convert.ToBoolean(rows[0]["RememberDomain"].ToString());
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("GetEnterpriseDomain_priv error:{0}", ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }

            return domain;

        }

        #endregion
        #region 进退会提示音

        /// <summary>
        /// Builds the entering-tone table through the handler.
        /// </summary>
        public void CreateEnteringTone()
        {
            mHandler.sendAction(() =>
            {
                CreateEnteringTone_priv();
            });
        }

        /// <summary>
        /// Creates the database file if needed, then the entering-tone table. That table's only
        /// column is a boolean, which is also the primary key, so at most two distinct rows could
        /// exist. The update path keeps it at one.
        /// </summary>
        private void CreateEnteringTone_priv()
        {
            try
            {

                ADOX.Catalog cat = new ADOX.Catalog();

                if (!System.IO.File.Exists(this.mDBFile))
                {
                    //create new database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //create table
                if (!this.IsTableExisting(enteringToneTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    //构建表结构
                    ADOX.Table table = new ADOX.Table();
                    table.Name = enteringToneTableName;

                    //通过结构构建主键
                    ADOX.Column column1 = new ADOX.Column();
                    column1.Name = "enableEnteringTone";
                    column1.Type = ADOX.DataTypeEnum.adBoolean;
                    table.Columns.Append(column1, column1.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

                    cat.Tables.Append(table);

                    cn.Close();
                }
            }

            catch (Exception ex)
            {
                log.Error("create enableEnteringTone table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Queues the flag write with postAction, with no result returned.
        /// </summary>
        public void UpdateEnteringTone(bool flag)
        {
            mHandler.postAction(() =>
            {
                UpdateEnteringTone_priv(flag);
            });
        }


        /// <summary>
        /// Replaces the stored flag by deleting all rows and inserting one row that holds flag. If
        /// the table or its column is missing, it is created first.
        /// </summary>
        private void UpdateEnteringTone_priv(bool flag)
        {
            OleDbConnection conn = null;
            string strTable = enteringToneTableName;
            try
            {
                if (!IsTableExisting(strTable) || !CheckField(strTable, "enableEnteringTone"))
                    CreateEnteringTone_priv();
                string delSql = " delete from " + strTable;
                string strSql = "insert into " + strTable + " ([enableEnteringTone])  values (@enableEnteringTone)";

                conn = new OleDbConnection(connectionString);
                OleDbCommand delCmd = new OleDbCommand(delSql, conn);
                OleDbCommand cmd = new OleDbCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@enableEnteringTone", flag);

                conn.Open();
                // The delete comes first because the flag column is the primary key. Inserting the
                // same value next to an existing row would collide.
                int delResult = delCmd.ExecuteNonQuery();
                int result = cmd.ExecuteNonQuery();
                if (result <= 0)
                {
                    log.Error("update EnteringTone failure");
                }

            }
            catch (Exception ex)
            {
                log.Error(string.Format("UpdateEnteringTone_priv error:{0}", ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }

        }

        /// <summary>
        /// Defaults to true, so the tone counts as enabled whenever the lambda does not assign a
        /// value.
        /// </summary>
        public bool GetEnteringTone()
        {
            bool flag = true;
            mHandler.sendAction(() =>
            {
                flag = GetEnteringTone_priv();
            });

            return flag;
        }

        /// <summary>
        /// Reads the first row's flag. An empty table is seeded with true, and the method returns
        /// true. Any exception is logged and true is returned, because enableTone starts true.
        /// </summary>
        private bool GetEnteringTone_priv()
        {
            log.Info("start GetEnteringTone_priv");
            OleDbConnection conn = null;
            bool enableTone = true;
            string strTable = enteringToneTableName;
            try
            {

                if (!IsTableExisting(strTable) || !CheckField(strTable, "enableEnteringTone"))
                    CreateEnteringTone_priv();
                string strSql = "select * from " + strTable;
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter oda = new OleDbDataAdapter(strSql, conn);

                conn.Open();
                DataSet ds = new DataSet();
                oda.Fill(ds, strTable);
                DataRowCollection rows = ds.Tables[strTable].Rows;
                if (rows.Count == 0)
                {
                    enableTone = true;
                    // The seed write is a direct call on the current thread, not posted through
                    // mHandler. It opens a second connection while the read connection is still
                    // open.
                    UpdateEnteringTone_priv(enableTone);
                }
                else
                {
                    // The boolean round-trips through "True" or "False" text, as in the
                    // enterprise-domain reader.
                    enableTone = Convert.ToBoolean(rows[0]["enableEnteringTone"].ToString());
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("GetEnteringTone_priv error:{0}", ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }

            log.Info("end GetEnteringTone_priv");

            return enableTone;
        }
        #endregion
        #region 记录用户是否登录
        /// <summary>
        /// Builds the first-experience table through the handler.
        /// </summary>
        public void CreateFirstExperience()
        {
            mHandler.sendAction(() =>
            {
                CreateFirstExperience_priv();
            });
        }

        /// <summary>
        /// Creates the database file if needed, then a table keyed by a short-text userID, with a
        /// boolean hasLogined column. The table is not seeded.
        /// </summary>
        private void CreateFirstExperience_priv()
        {
            try
            {

                ADOX.Catalog cat = new ADOX.Catalog();

                if (!System.IO.File.Exists(this.mDBFile))
                {
                    //create new database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                //create table
                if (!this.IsTableExisting(firstExperienceTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    //构建表结构
                    ADOX.Table table = new ADOX.Table();
                    table.Name = firstExperienceTableName;

                    //通过结构构建主键
                    ADOX.Column column1 = new ADOX.Column();
                    column1.Name = "userID";
                    column1.Type = ADOX.DataTypeEnum.adVarWChar;
                    table.Columns.Append(column1, column1.Type, 0);

                    ADOX.Column column2 = new ADOX.Column();
                    column2.Name = "hasLogined";
                    column2.Type = ADOX.DataTypeEnum.adBoolean;
                    table.Columns.Append(column2, column2.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

                    cat.Tables.Append(table);

                    cn.Close();
                }
            }

            catch (Exception ex)
            {
                log.Error("create enableEnteringTone table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Asks the handler for userid's first-login record. The result stays false unless the
        /// lambda assigns it.
        /// </summary>
        public bool getUserFirstExperience(string userid)
        {
            bool flag = false;
            mHandler.sendAction(() =>
            {
                flag = getUserFirstExperience_priv(userid);
            });

            return flag;
        }
        #endregion
    }

}
