/*
 * Stores the contact directory (members, departments, groups and rooms) in a local SQLite database
 * and reads it back as ContactItemVo lists for department browsing and for search. Each database
 * method opens a new connection for its own work, wraps the command in SQLiteHelper and closes it
 * before returning, so no connection is shared between calls. The Update methods insert a whole
 * batch inside one transaction, and the read methods map DataRow columns by name into
 * ContactItemVo objects. Department browsing keeps per-department page counters in shared fields:
 * they are reset on the first top-level request and trimmed when the view leaves a department.
 * Most methods log errors and swallow them, so callers get empty or partial lists instead of
 * exceptions.
 */
using log4net;
using VellaLix.Module.DataCenter.SQLite;
using VellaLix.Service.RestAPI.Contact;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Creates the rooms table (seven columns, with "id" as primary key) only when it is
        /// absent, so calling it again leaves existing rows untouched.
        /// </summary>
        public void createContactRoomsTable()
        {
            log.Info("---DB--- createContactRoomsTable");

            try
            {
                using (var connection = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        connection.Open();
                        command.Connection = connection;

                        SQLiteHelper sh = new SQLiteHelper(command);
                        // An early return keeps any existing table and its data; only a missing
                        // table reaches CreateTable below.
                        if (sh.IsTableExist(contactRoomsTableName))
                        {
                            // 表已存在
                            connection.Close();
                            return;
                        }

                        SQLiteTable table = new SQLiteTable(contactRoomsTableName)
                        {
                            Columns =
                            {
                                new SQLiteColumn {ColumnName = "id", PrimaryKey = true },
                                new SQLiteColumn ("meetingNumber"),
                                new SQLiteColumn ("displayName"),
                                new SQLiteColumn ("deptId"),
                                new SQLiteColumn ("nameCode"),
                                new SQLiteColumn ("deptName"),
                                new SQLiteColumn ("contacts"),
                            }
                        };

                        // The table definition above is handed to SQLiteHelper, which issues the
                        // create statement on the same open command.
                        sh.CreateTable(table);

                        connection.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                // Any exception is caught here, including one from IsTableExist or Open, and each
                // one leads to ReCreateContactDB as a retry path.
                log.Error(@"create createContactRoomsTable table failure: ex" + ex.Message);

                // 重试创建表
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Deletes every row of the named table through OleDb using connectionString, not the
        /// SQLite connection string the other methods use.
        /// </summary>
        private void clearTable(string tableName)
        {
            try
            {
                string sql = " delete * from " + tableName;
                OleDbConnection conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int rst = command.ExecuteNonQuery();
                // ExecuteNonQuery returns the affected row count, so an empty table gives 0 and is
                // not logged; only a negative count counts as failure.
                if (rst < 0)
                {
                    log.Error("clear " + tableName + " failure");
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                log.Error("clear " + tableName + " failure", ex);
            }
        }

        /// <summary>Updates the contact members.</summary>
        /// <param name="infos">The infos.</param>
        public void UpdateContactMembers(List<ContactMemberTable> infos)
        {
            // A null or empty batch returns before any connection is opened, so nothing is
            // written.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactMembers infos is null");
                return;
            }

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        // Every insert of the batch runs in this one transaction, making the batch
                        // all-or-nothing: if the third row fails, the first two are rolled back as
                        // well.
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach((ContactMemberTable vo) =>
                            {
                                // ToMap turns the row object into the column-name/value dictionary
                                // that Insert expects.
                                Dictionary<string, object> columnDict = ToMap(vo);
                                sh.Insert(contactMemberTableName, columnDict);
                            });
                            // Commit sits inside the inner try here, so a failing commit also goes
                            // through the Rollback below.
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            conn.Close();
                            // The rethrow reaches the outer catch, which only handles
                            // SQLiteException; any other exception type propagates to the caller
                            // of this method.
                            throw;
                        }

                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (SQLiteException ex)
            {
                // Only the message and stack trace are logged; the caller gets no signal that the
                // batch was discarded.
                log.Error("---DB--- UpdateContactMembers failure:  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }

        /// <summary>Updates the contact departments.</summary>
        /// <param name="infos">The infos.</param>
        public void UpdateContactDepartments(List<DepartmentTable> infos)
        {
            // Same empty-input rule as the member update: nothing is opened or written.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactDepartments infos is null");
                return;
            }

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        // One transaction per batch keeps the department rows all-or-nothing.
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach((DepartmentTable vo) =>
                            {
                                Dictionary<string, object> columnDict = ToMap(vo);
                                sh.Insert(contactDepartmentTableName, columnDict);
                            });
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            conn.Close();
                            throw;
                        }
                        // Commit runs after the inner try, so a commit failure goes straight to
                        // the outer catch and is logged rather than rethrown.
                        transaction.Commit();

                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                // The outer catch takes every exception type, so a failed department batch never
                // reaches the caller.
                log.Error("---DB--- UpdateContactDepartments failure:  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns every member whose hide column holds non-blank text; a NULL hide gives a NULL
        /// comparison in SQLite and so is excluded.
        /// </summary>
        public List<ContactItemVo> GetContactAllHidedEndpoints()
        {
            List<ContactItemVo> sourceList = new List<ContactItemVo>();

            string sql = "   SELECT* FROM " + contactMemberTableName + " A " +
                          " where  trim(A.hide) !=''";

            // The query and the mapping run through excuteSqlCommonAction, so a cast failure on
            // one row is logged there and the rows already added are still returned.
            excuteSqlCommonAction(sql, (DataTable dt) =>
            {
                foreach (DataRow row in dt.Rows)
                {
                    // DeptName takes mDepName, the name of the department last opened by
                    // GetContactMainListDataEx, not a value read from this row.
                    sourceList.Add(new ContactItemVo
                    {
                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                        Name = (string)row["name"],
                        Phone = (string)row["phone"],
                        ClientType = (string)row["clientType"],
                        CallUri = (string)row["CallUri"],
                        Avatar = (string)row["avatar"],
                        Hide = (string)row["hide"],
                        CallNum = (string)row["callNum"],
                        ConfNumber = (string)row["ConfNumber"],
                        Email = (string)row["email"],
                        DeptName = mDepName,
                        Number = (string)row["number"],
                        Position = (string)row["position"],
                        Uid = (string)row["id"]
                    });
                }
            });

            return sourceList;
        }

        /// <summary>Updates the contact groups.</summary>
        /// <param name="infos">The infos.</param>
        public void UpdateContactGroups(List<GroupTable> infos)
        {
            // Empty or null input returns without touching the database.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactGroups infos is null");
                return;
            }

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        // Group rows are inserted in a single transaction, so either all are kept
                        // or none.
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach((GroupTable vo) =>
                            {
                                Dictionary<string, object> columnDict = ToMap(vo);
                                sh.Insert(contactGroupTableName, columnDict);
                            });
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            conn.Close();
                            throw;
                        }
                        transaction.Commit();

                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- UpdateContactGroups failure:  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }

        /// <summary>Updates the contact rooms.</summary>
        /// <param name="infos">The infos.</param>
        public void UpdateContactRooms(List<RoomTable> infos)
        {
            // Empty or null input returns without touching the database.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactRooms infos is null");
                return;
            }

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        // Room rows are inserted in a single transaction; a failing row rolls back
                        // the whole batch, and the error is logged below.
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach((RoomTable vo) =>
                            {
                                Dictionary<string, object> columnDict = ToMap(vo);
                                sh.Insert(contactRoomsTableName, columnDict);
                            });
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            conn.Close();
                            throw;
                        }
                        transaction.Commit();

                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- UpdateContactRooms failure:  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }

        /// <summary>Gets the departments string by uid.</summary>
        /// <param name="uid">The uid.</param>
        /// <returns></returns>
        public string GetDepartmentsStringByUid(string uid)
        {
            // Builds a space-separated list of department names for a member: it reads the
            // departmentId of every member row with this id, then looks up each department name.
            // Two rows with departments named Sales and Support give "Sales Support".
            string resultStr = "";

            // Single quotes are doubled so the id stays inside the SQL literal; a null uid becomes
            // an empty string, giving A.id = ''.
            string sql = "  SELECT * FROM " + contactMemberTableName + " A where A.id = '" + uid?.Replace("'", "''") + "' ";
            List<string> deptIdList = new List<string>();

            // This method has no try/catch, so open, query or cast errors propagate to the caller,
            // unlike the other readers.
            using (var conn = new SQLiteConnection(mSQLiteConnString))
            {
                #region closure

                using (var command = new SQLiteCommand())
                {
                    command.Connection = conn;

                    conn.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    DataTable dt = sh.ExecuteReader(sql);

                    foreach (DataRow dataRow in dt.Rows)
                    {
                        // If the result has no departmentId column, no ids are collected and the
                        // method returns an empty string.
                        if (dataRow.Table.Columns.Contains("departmentId"))
                        {
                            // The direct string cast throws on a NULL departmentId rather than
                            // skipping it.
                            string id = (string)dataRow["departmentId"];
                            if (!string.IsNullOrEmpty(id))
                            {
                                deptIdList.Add(id);
                            }
                        }
                    }

                    if (deptIdList.Count > 0)
                    {
                        foreach (string deptId in deptIdList)
                        {
                            // The same command is reused for each lookup, with the id bound as a
                            // parameter instead of concatenated.
                            sql = "SELECT name FROM " + contactDepartmentTableName + " WHERE id = @deptId";
                            DataTable mDt = new DataTable();
                            command.CommandText = sql;
                            // Parameters are cleared before and after each fill, so a stale
                            // @deptId never leaks into the next query on this command.
                            command.Parameters.Clear();
                            command.Parameters.AddWithValue("@deptId", deptId);
                            using (var adapter = new SQLiteDataAdapter(command))
                            {
                                adapter.Fill(mDt);
                            }
                            command.Parameters.Clear();
                            if (null != mDt && mDt.Rows.Count > 0)
                            {
                                // Only the first row's name is used, and each name is followed by
                                // a space that acts as the separator.
                                resultStr += (string)mDt.Rows[0]["name"];
                                resultStr += " ";
                            }
                        }
                    }
                }

                #endregion closure
            }

            // Trim drops the trailing separator; with no matching departments the result is an
            // empty string.
            resultStr = resultStr.Trim();

            return resultStr;
        }

        #region 查询搜索调用的接口

        /// <summary>获取搜索结果的公共接口.</summary>
        /// <param name="key">The key.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageNum">The page number.</param>
        /// <returns></returns>
        public List<ContactItemVo> GetContactPage4Search(string key, int pageIndex, int pageNum = 100)
        {
            // Returns one page of members matching key in name, pinyin name, phone, email or
            // number, best matches first.
            List<ContactItemVo> rstList = new List<ContactItemVo>();

            // Quotes are doubled because key is spliced into the SQL text; a null key stays null
            // and concatenates as empty, so every pattern becomes '%%'.
            key = key?.Replace("'", "''");

            //可以根据名字/电话/email/终端号码搜索
            //去重加CollateNoCase 不区分大小写
            string sql = @"select * from contact_member_table A  " +
                          " WHERE A.name LIKE '%" + key + "%'    OR A.namePinyin LIKE '%" + key + "%'" +
                          "  OR A.phone LIKE '%" + key + "%'        OR A.email LIKE '%" + key + "%'" +
                          "        OR A.number LIKE '%" + key + "%'       GROUP BY A.id, A.name , A.callUri, " +
                          "A.phone , A.clientType , A.avatar, A.email , A.number  ORDER BY CASE WHEN name LIKE '" + key + "'   THEN 'a' " +
                          "                WHEN name LIKE '" + key + "%'  THEN 'b' " +
                          "                WHEN name LIKE '%" + key + "%' THEN 'c' " +
                          "                WHEN namePinyin LIKE  '" + key + "' THEN 'd'" +
                          "                WHEN namePinyin LIKE  '" + key + "%' THEN 'e'" +
                          "                WHEN namePinyin LIKE   '%" + key + "%' THEN 'f'" +
                          "                WHEN phone LIKE  '" + key + "'   THEN 'g'" +
                          "                WHEN phone LIKE  '" + key + "%'  THEN 'h'" +
                          "                WHEN phone LIKE  '%" + key + "%' THEN 'i'" +
                          "                WHEN number LIKE  '" + key + "' THEN 'i'" +
                          "                WHEN number LIKE  '" + key + "%' THEN 'j'" +
                          "                WHEN number LIKE  '%" + key + "%' THEN 'k'" +
                          "                WHEN email LIKE  '" + key + "'   THEN 'l'" +
                          "                WHEN email LIKE  '" + key + "%'  THEN 'm' " +
                          string.Format("               WHEN email LIKE  '%{0}%' THEN 'n'  END ASC,A.namePinyin COLLATE NOCASE ASC LIMIT {1} ,{2}", key, pageIndex * pageNum, pageNum);

            // The full statement, search key included, is written to the info log on every search.
            log.Info("---DB--- GetContactPage4Search sql :  " + sql);

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        DataTable dt = sh.ExecuteReader(sql);
                        foreach (DataRow dataRow in dt.Rows)
                        {
                            // Rows without an id column are skipped; DeptName is not set on search
                            // results.
                            if (dataRow.Table.Columns.Contains("id"))
                            {
                                rstList.Add(new ContactItemVo
                                {
                                    Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                    Name = (string)dataRow["name"],
                                    Phone = (string)dataRow["phone"],
                                    ClientType = (string)dataRow["clientType"],
                                    CallUri = (string)dataRow["callUri"],
                                    Avatar = (string)dataRow["avatar"],
                                    Hide = (string)dataRow["hide"],
                                    Email = (string)dataRow["email"],
                                    Number = (string)dataRow["number"],
                                    Uid = (string)dataRow["id"]
                                });
                            }
                        }
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                // On failure the rows mapped before the error are still returned, because rstList
                // is filled row by row.
                log.Error("---DB--- ERROR  GetContactPage4Search sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }

            return rstList;
        }

        #endregion 查询搜索调用的接口

        #region----各层缓存逻辑

        /// <summary>
        /// Resets the root flag, the root id and all nine page-tracking collections, so the next
        /// browse starts at page 0 for every department.
        /// </summary>
        private void initContactPageIndex()
        {
            mRootEntLoaded = false;
            mRootId = "";

            mDepPageIndexMap.Clear();
            mSoftEndPageIndexMap.Clear();
            mHardEndPageIndexMap.Clear();

            mPrevDepPageIndexMap.Clear();
            mPrevHardEndPageIndexMap.Clear();
            mPrevSoftEndPageIndexMap.Clear();

            mDepAddedList.Clear();
            mSoftEndAddedList.Clear();
            mHardEndAddedList.Clear();
        }

        /// <summary>添加跟部门.</summary>
        /// <param name="list">The list.</param>
        private void addRootDepartment(List<ContactItemVo> list)
        {
            //添加root dep
            string sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";

            // Every department with pid '0' is added as a root entry; with several such rows each
            // overwrites mRootId, so the last one read wins.
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        DataTable mDt = sh.ExecuteReader(sql);
                        foreach (DataRow dataRow in mDt.Rows)
                        {
                            if (dataRow.Table.Columns.Contains("id"))
                            {
                                // mRootId is what GetContactMainListDataEx parses to turn a
                                // top-level request (dId 0) into a real department id.
                                mRootId = (string)dataRow["id"];
                                list.Add(new ContactItemVo
                                {
                                    Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOT_DEP,
                                    Name = (string)dataRow["name"]
                                });
                            }
                        }

                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Pops the most recently entered department from each of the three added-lists and drops
        /// its current page counter. The Prev maps are left alone, but because the next
        /// GetContactMainListDataEx checks only mDepPageIndexMap, re-entering that department seeds
        /// every counter again from 0 and -1.
        /// </summary>
        public void ClearCurContactPageResource()
        {
            //1. no dep list
            if (mDepAddedList.Count > 0)
            {
                // Last() is safe here because Count was checked above; the same pattern repeats
                // for the two endpoint lists.
                int lastDepId = mDepAddedList.Last();
                if (mDepPageIndexMap.ContainsKey(lastDepId))
                    mDepPageIndexMap.Remove(lastDepId);
                mDepAddedList.RemoveAt(mDepAddedList.Count - 1);
            }

            //2. no endpoint list
            if (mSoftEndAddedList.Count > 0)
            {
                int lastDepId = mSoftEndAddedList.Last();
                if (mSoftEndPageIndexMap.ContainsKey(lastDepId))
                    mSoftEndPageIndexMap.Remove(lastDepId);
                mSoftEndAddedList.RemoveAt(mSoftEndAddedList.Count - 1);
            }

            //3. no endpoint list
            if (mHardEndAddedList.Count > 0)
            {
                int lastDepId = mHardEndAddedList.Last();
                if (mHardEndPageIndexMap.ContainsKey(lastDepId))
                    mHardEndPageIndexMap.Remove(lastDepId);
                mHardEndAddedList.RemoveAt(mHardEndAddedList.Count - 1);
            }
        }

        /// <summary>
        /// Returns one page for a department, filled from up to three sources (departments, soft
        /// endpoints and hard endpoints) in the order chosen by orderFirst. Page counters live in
        /// shared fields across calls, so pages must be requested in sequence. An unknown
        /// orderFirst value adds nothing beyond the root entry.
        /// </summary>
        public List<ContactItemVo> GetContactMainListDataEx(string orderFirst, int dId = 0, int pageIndex = 0)
        {
            //NOTE 首次进入时进行初始化
            if (pageIndex == 0 && dId == 0)
                initContactPageIndex();

            List<ContactItemVo> rstList = new List<ContactItemVo>();

            //加载跟部门
            if (!mRootEntLoaded && dId == 0)
            {
                mRootEntLoaded = true;
                addRootDepartment(rstList);
            }

            // A top-level request uses the root id loaded above, e.g. root "1" gives queryDepId 1;
            // with no root, 0 is kept. int.Parse is not guarded, so a non-numeric root id throws
            // out of this method.
            int queryDepId = (dId == 0 && !string.IsNullOrEmpty(mRootId)) ? int.Parse(mRootId) : dId;

            //记录下一个部门的页数
            if (!mDepPageIndexMap.ContainsKey(queryDepId))
            {
                mDepPageIndexMap[queryDepId] = 0;
                mDepAddedList.Add(queryDepId);

                mSoftEndPageIndexMap[queryDepId] = 0;
                mSoftEndAddedList.Add(queryDepId);

                mHardEndPageIndexMap[queryDepId] = 0;
                mHardEndAddedList.Add(queryDepId);

                mPrevDepPageIndexMap[queryDepId] = -1;
                mPrevHardEndPageIndexMap[queryDepId] = -1;
                mPrevSoftEndPageIndexMap[queryDepId] = -1;
            }

            // mDepName set here becomes the DeptName of the member rows the getters add, and of
            // GetContactAllHidedEndpoints results.
            mDepName = getDepName_priv(queryDepId);

            switch (orderFirst)
            {
                case "DEP_USER_DEVICE":
                    {
                        // The page stops after departments when the department getter reports true
                        // and both endpoint counters are still 0 or unchanged since their previous
                        // value; otherwise it goes on to soft, then hard endpoints.
                        if (getDepList(rstList, queryDepId, pageIndex) &&
                            (mSoftEndPageIndexMap[queryDepId] == mPrevSoftEndPageIndexMap[queryDepId] || mSoftEndPageIndexMap[queryDepId] == 0) &&
                            (mHardEndPageIndexMap[queryDepId] == mPrevHardEndPageIndexMap[queryDepId] || mHardEndPageIndexMap[queryDepId] == 0))
                            break;

                        // Soft endpoints end the page when their getter reports true and the hard
                        // counter is 0 or unchanged.
                        if (getSoftEndList(rstList, queryDepId, pageIndex) &&
                            (mHardEndPageIndexMap[queryDepId] == 0 || mHardEndPageIndexMap[queryDepId] == mPrevHardEndPageIndexMap[queryDepId]))
                            break;

                        getHardEndList(rstList, queryDepId, pageIndex);
                    }
                    break;

                case "DEP_DEVICE_USER":
                    {
                        // Same first step as DEP_USER_DEVICE; only the order of the two endpoint
                        // sources differs below.
                        if (getDepList(rstList, queryDepId, pageIndex) &&
                            (mSoftEndPageIndexMap[queryDepId] == mPrevSoftEndPageIndexMap[queryDepId] || mSoftEndPageIndexMap[queryDepId] == 0) &&
                            (mHardEndPageIndexMap[queryDepId] == mPrevHardEndPageIndexMap[queryDepId] || mHardEndPageIndexMap[queryDepId] == 0))
                            break;

                        // Hard endpoints come before soft ones here, and end the page when the
                        // soft counter is 0 or unchanged.
                        if (getHardEndList(rstList, queryDepId, pageIndex) &&
                            (mSoftEndPageIndexMap[queryDepId] == mPrevSoftEndPageIndexMap[queryDepId] || mSoftEndPageIndexMap[queryDepId] == 0))
                            break;

                        getSoftEndList(rstList, queryDepId, pageIndex);
                    }
                    break;

                case "USER_DEVICE_DEP":
                    {
                        // Soft endpoints come first; the page ends here when the hard and
                        // department counters are both 0 or unchanged.
                        if (getSoftEndList(rstList, queryDepId, pageIndex) &&
                            (mHardEndPageIndexMap[queryDepId] == mPrevHardEndPageIndexMap[queryDepId] || mHardEndPageIndexMap[queryDepId] == 0) &&
                            (mDepPageIndexMap[queryDepId] == mPrevDepPageIndexMap[queryDepId] || mDepPageIndexMap[queryDepId] == 0))
                            break;

                        // Hard endpoints come second and end the page when the department counter
                        // is 0 or unchanged; departments fill in last.
                        if (getHardEndList(rstList, queryDepId, pageIndex) &&
                            (mDepPageIndexMap[queryDepId] == mPrevDepPageIndexMap[queryDepId] || mDepPageIndexMap[queryDepId] == 0))
                            break;

                        getDepList(rstList, queryDepId, pageIndex);
                    }
                    break;
            }

            return rstList;
        }

        #endregion

        /// <summary>Gets the contact master list data.</summary>
        /// <param name="dId">The d identifier.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public List<ContactItemVo> GetContactMainListData(int dId = 0, int pageIndex = 0)
        {
            // Stateless variant of the department listing: every call looks up the root again and
            // returns, in order, the root entry (top level, page 0 only), the child departments
            // (page 0 only) and then a page of up to 100 members.
            string sql = string.Empty;
            string rootId = string.Empty;

            List<ContactItemVo> rstList = new List<ContactItemVo>();

            // At the top level the root id is needed on every page, but only page 0 also adds the
            // root entry to the result.
            if (dId == 0)
            {
                if (pageIndex == 0)
                {
                    //获取根目录名称
                    sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";
                    try
                    {
                        using (var conn = new SQLiteConnection(mSQLiteConnString))
                        {
                            #region closure

                            using (var command = new SQLiteCommand())
                            {
                                command.Connection = conn;

                                conn.Open();
                                SQLiteHelper sh = new SQLiteHelper(command);
                                DataTable mDt = sh.ExecuteReader(sql);
                                foreach (DataRow dataRow in mDt.Rows)
                                {
                                    if (dataRow.Table.Columns.Contains("id"))
                                    {
                                        // With several pid '0' rows each adds a root entry and the
                                        // last id read becomes rootId.
                                        rootId = (string)dataRow["id"];
                                        rstList.Add(new ContactItemVo
                                        {
                                            Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOT_DEP,
                                            Name = (string)dataRow["name"]
                                        });
                                    }
                                }

                                conn.Close();
                            }

                            #endregion closure
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
                    }
                }
                else
                {
                    //获取根目录名称
                    sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";
                    try
                    {
                        using (var conn = new SQLiteConnection(mSQLiteConnString))
                        {
                            #region closure

                            using (var command = new SQLiteCommand())
                            {
                                command.Connection = conn;

                                conn.Open();
                                SQLiteHelper sh = new SQLiteHelper(command);
                                DataTable mDt = sh.ExecuteReader(sql);
                                foreach (DataRow dataRow in mDt.Rows)
                                {
                                    if (dataRow.Table.Columns.Contains("id"))
                                    {
                                        // Later pages only need the root id for the member query,
                                        // so no entry is added here.
                                        rootId = (string)dataRow["id"];
                                    }
                                }

                                conn.Close();
                            }

                            #endregion closure
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
                    }
                }
            }

            //第一页展示下级部门
            if (pageIndex == 0)
            {
                // The root id replaces dId when one was found, so dId 0 with root "1" lists
                // departments whose pid is '1'.
                string tmpId = rootId == string.Empty ? dId.ToString() : rootId;

                // Brackets quote the column named order, since ORDER is an SQL keyword.
                sql = "SELECT * FROM " + contactDepartmentTableName + "  WHERE  pid='" + tmpId + "' ORDER BY [order] ASC";

                try
                {
                    using (var conn = new SQLiteConnection(mSQLiteConnString))
                    {
                        #region closure

                        using (var command = new SQLiteCommand())
                        {
                            command.Connection = conn;

                            conn.Open();
                            SQLiteHelper sh = new SQLiteHelper(command);
                            DataTable mDt = sh.ExecuteReader(sql);
                            foreach (DataRow dataRow in mDt.Rows)
                            {
                                rstList.Add(new ContactItemVo
                                {
                                    Type = ContactItemVo.ContactItemType.ITEM_TYPE_DEP,
                                    Name = (string)dataRow["name"],
                                    Did = (string)dataRow["id"]
                                });
                            }
                        }

                        #endregion closure
                    }
                }
                catch (Exception ex)
                {
                    log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
                }
            }

            //页大小
            int onePageNum = 100;

            //默认最外层但根部门id为空时直接返回
            if (dId == 0 && string.IsNullOrEmpty(rootId))
            {
                // With no root at the top level there is no department to page through, so only
                // the entries gathered so far are returned, with no members.
                log.Info("---DB--- contactzip 0kb , did:0  rootId:null");
                return rstList;
            }

            // A top-level request parses the root id; int.Parse throws on a non-numeric id and
            // nothing here catches it.
            int queryDepId = (dId == 0) ? int.Parse(rootId) : dId;

            // Names of all matching rows are joined with two spaces and trailing space is trimmed;
            // an id lookup normally yields one row.
            sql = string.Format("SELECT name FROM {0} WHERE id = '{1}'", contactDepartmentTableName, queryDepId);

            string deptName = string.Empty;

            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        DataTable mDt = sh.ExecuteReader(sql);
                        if (null != mDt && mDt.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in mDt.Rows)
                            {
                                deptName += (string)dataRow["name"];
                                deptName += "  ";
                            }

                            deptName = deptName.TrimEnd();
                        }
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }

            // Members of the department, ordered by [order], 100 per page: pageIndex 3 gives LIMIT
            // 300,100.
            sql = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' ORDER BY  [order] ASC LIMIT {2},{3}",
                                    contactMemberTableName, queryDepId, pageIndex * onePageNum, onePageNum);
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure
                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        DataTable mDt = sh.ExecuteReader(sql);
                        foreach (DataRow dataRow in mDt.Rows)
                        {
                            // DeptName uses the name looked up above for this call, not the shared
                            // mDepName.
                            rstList.Add(new ContactItemVo
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                Name = (string)dataRow["name"],
                                Phone = (string)dataRow["phone"],
                                ClientType = (string)dataRow["clientType"],
                                CallUri = (string)dataRow["CallUri"],
                                Avatar = (string)dataRow["avatar"],
                                ConfNumber = (string)dataRow["ConfNumber"],
                                Email = (string)dataRow["email"],
                                DeptName = deptName,
                                Number = (string)dataRow["number"],
                                Position = (string)dataRow["position"],
                                Uid = (string)dataRow["id"]
                            });
                        }
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }

            return rstList;
        }

        /// <summary>
        /// Appends one page of the department's members whose clientType is '0' to sourceList; the
        /// results are delivered only through that list.
        /// </summary>
        private List<ContactItemVo> getSoftEndList(ref List<ContactItemVo> sourceList, int qId, int pageIndex, int pageNum)
        {
            // The offset is pageIndex * pageNum, so qId 12, pageIndex 1, pageNum 50 gives LIMIT
            // 50,50 for that department.
            string sql = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType='0' ORDER BY  [order] ASC LIMIT {2},{3}",
                                        contactMemberTableName, qId, pageIndex * pageNum, pageNum);
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        DataTable mDt = sh.ExecuteReader(sql);
                        foreach (DataRow dataRow in mDt.Rows)
                        {
                            // DeptName comes from mDepName, so it reflects the department last
                            // opened by GetContactMainListDataEx.
                            sourceList.Add(new ContactItemVo
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                Name = (string)dataRow["name"],
                                Phone = (string)dataRow["phone"],
                                ClientType = (string)dataRow["clientType"],
                                CallUri = (string)dataRow["CallUri"],
                                Avatar = (string)dataRow["avatar"],
                                ConfNumber = (string)dataRow["ConfNumber"],
                                Email = (string)dataRow["email"],
                                DeptName = mDepName,
                                Number = (string)dataRow["number"],
                                Position = (string)dataRow["position"],
                                Uid = (string)dataRow["id"]
                            });
                        }
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }

            return null;
        }

        /// <summary>Excutes the SQL command action.</summary>
        /// <param name="sql">The SQL SQL.</param>
        /// <param name="action">The action.</param>
        private void excuteSqlCommonAction(string sql, Action<DataTable> action)
        {
            // Runs the query on a new connection and hands the result table to action; a null
            // action just runs the query. Exceptions from the query and from the action are both
            // caught and logged here, so callers never see them.
            try
            {
                using (var conn = new SQLiteConnection(mSQLiteConnString))
                {
                    #region closure

                    using (var command = new SQLiteCommand())
                    {
                        command.Connection = conn;

                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(command);
                        action?.Invoke(sh.ExecuteReader(sql));
                        conn.Close();
                    }

                    #endregion closure
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  excuteSqlCommonAction sql : " + sql + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
        }
    }
}
