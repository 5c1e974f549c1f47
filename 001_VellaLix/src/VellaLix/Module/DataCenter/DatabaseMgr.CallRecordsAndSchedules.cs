/*
 * Stores and reads call history, login users, meeting schedules and one customer configuration
 * value in an Access database through OLE DB, plus one existence check against a SQLite database.
 * Public entry points hand their private _priv workers to mHandler: postAction for work whose
 * results come back through mCallbacks, and sendAction where the caller reads a value right after
 * the call. When a read or upsert of call records or schedules throws, it calls RestoreDB and
 * retries once with isRestoreOp set, and a second failure calls ReInit. Successful upserts end
 * with BackDB; deletes and clears do not. SQL is built by string concatenation with quotes doubled
 * by escapeSqlValue, except for inserts, which bind OLE DB parameters.
 */
using ADODB;
using ADOX;
using ICSharpCode.SharpZipLib.Core;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;

namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...'-quoted SQL literal, for
        /// example it's becomes it''s. Null passes through as null, which string concatenation
        /// turns into an empty string.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Deletes every row of the users table and then every call record, in the same worker
        /// call. If the users delete throws, the call records are left untouched, because the
        /// second step sits inside the same try. A zero row count, as when the table was already
        /// empty, is logged as a failure but does not stop the call-record clear.
        /// </summary>
        private void clearAllLoginUser_priv()
        {
            OleDbConnection conn = null;
            try
            {
                String table = usersTableName;
                // The delete * form is Jet/Access SQL syntax.
                String sql = "delete * from " + table;
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if(ret <= 0)
                {
                    log.Error("clear users failure");
                }
                clearAllCallRecordInfo_priv();
            } catch (Exception e)
            {
                log.Error("clear users exception: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Queues the lookup on mHandler and returns at once; the result arrives only through
        /// mCallbacks.onDBGetLoginUserResult.
        /// </summary>
        public void getLoginUser(String userID)
        {
            mHandler.postAction(() => { getLoginUser_priv(userID); });
        }

        private DBLoginUserInfo getLoginUser_priv(String userID)
        {
            DBLoginUserInfo info = new DBLoginUserInfo();
            String sql = "select * from " + usersTableName + " where userID='" + escapeSqlValue(userID) + "'";
            List<DBLoginUserInfo> userList = QueryLoginUserInfos(sql);
            // Only an exact single match is used. No match, or several rows with the same userID,
            // leaves the freshly constructed DBLoginUserInfo, which is still passed to the
            // callback so the caller gets an answer even when nothing matched.
            if ((userList != null) && (userList.Count == 1))
            {
                info = userList[0];
            }
            mCallbacks.onDBGetLoginUserResult(info);
            return info;
        }

        public void getCallRecordInfoList(String userID)
        {
            mHandler.postAction(() => { getCallRecordInfoList_priv(userID); });
        }

        /// <summary>
        /// Reads call records, all of them when userID is empty and otherwise only that user's,
        /// then reports the list through mCallbacks. isRestoreOp marks the single retry made after
        /// RestoreDB. If that retry also fails, ReInit runs and whatever rows were collected,
        /// possibly none, are reported.
        /// </summary>
        private List<DBCallRecordInfo> getCallRecordInfoList_priv(String userID, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            List<DBCallRecordInfo> recordList = new List<DBCallRecordInfo>();
            try
            {
                String sql = "select * from " + callHistoryTableName;
                if(userID.Length > 0)
                {
                    sql += " where userID='" + escapeSqlValue(userID) + "'";
                }
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter myCommand = new OleDbDataAdapter(sql, conn);
                DataSet myDataSet = new DataSet();
                myCommand.Fill(myDataSet, callHistoryTableName);
                foreach (DataRow record in myDataSet.Tables[callHistoryTableName].Rows)
                {
                    // Each row is converted in its own try. A row with a NULL text column (the
                    // string cast throws on DBNull) or a non-numeric date is logged and skipped,
                    // and the remaining rows still load.
                    try
                    {
                        DBCallRecordInfo info = new DBCallRecordInfo();
                        info.id = (string)record["ID"];
                        info.userID = (string)record["userID"];
                        info.displayName = (string)record["displayName"];
                        info.dialNumber = (string)record["dialNumber"];
                        info.portrailUrl = (string)record["portrailUrl"];
                        info.needPassword = (Boolean)record["needPassword"];
                        info.type = (Int32)record["type"];
                        // date is stored as text and parsed back to a 64-bit integer;
                        // updateCallRecordInfo_priv writes it with ToString, so the two sides must
                        // stay in step.
                        info.date = Int64.Parse((string)record["date"]);
                        info.category = (Int32)record["category"];
                        recordList.Add(info);
                    } catch (Exception e)
                    {
                        log.Error("fill CallRecordInfoList error: " + e?.ToString());
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e?.ToString());
                if (!isRestoreOp)
                {
                    RestoreDB();
                    // The retry reports to mCallbacks itself, so returning its result here keeps
                    // the callback from firing twice.
                    return getCallRecordInfoList_priv(userID, true);
                }
                else
                {
                    ReInit();
                }
            }
            if(conn != null)
            {
                conn.Close();
            }
            // Reached on success and after a failed retry that ran ReInit; in the latter case the
            // reported list may be empty.
            mCallbacks.onDBGetCallRecordInfoListResult(recordList);
            return recordList;
        }

        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            mHandler.postAction(() => { updateCallRecordInfo_priv(callInfo); });
            
        }

        /// <summary>
        /// Upserts one call record keyed by ID. An existing ID is rewritten with an inline UPDATE,
        /// and a new one is inserted with bound parameters. After a successful write the connection
        /// is closed before BackDB runs. On exception the record is written once more after
        /// RestoreDB, and ReInit follows if that retry also fails.
        /// </summary>
        private void updateCallRecordInfo_priv(DBCallRecordInfo callInfo, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                String table = callHistoryTableName;
                string sql = "";
                String key = callInfo.id;
                if (IsEntryExisting(table, "ID", callInfo.id))
                {
                    // needPassword.ToString() yields True or False, which Access SQL reads as
                    // boolean literals. date is quoted because its column holds text, while type
                    // and category are written as bare numbers.
                    sql = "update " + table + " set [userID]='" + escapeSqlValue(callInfo.userID)
                        + "',[displayName]='" + escapeSqlValue(callInfo.displayName)
                        + "',[dialNumber]='" + escapeSqlValue(callInfo.dialNumber)
                        + "',[portrailUrl]='" + escapeSqlValue(callInfo.portrailUrl)
                        + "',[needPassword]=" + callInfo.needPassword.ToString()
                        + ",[type]=" + callInfo.type.ToString()
                        + ",[date]='" + callInfo.date.ToString()
                        + "',[category]=" + callInfo.category.ToString()
                        + " where ID='" + escapeSqlValue(key) + "'";
                }
                else
                {
                    sql = "insert into " + table + " ([ID],[userID], [displayName], [dialNumber], [portrailUrl],[needPassword],[type],[date],[category]) values (@key,@userID,@displayName,@dialNumber,@portrailUrl,@needPassword,@type,@date,@category)";
                }
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                // OLE DB binds parameters by position, not by name, so these AddWithValue calls
                // must stay in the same order as the placeholders in the INSERT column list.
                command.Parameters.AddWithValue("@key", key);
                command.Parameters.AddWithValue("@userID", callInfo.userID);
                command.Parameters.AddWithValue("@displayName", callInfo.displayName);
                command.Parameters.AddWithValue("@dialNumber", callInfo.dialNumber);
                command.Parameters.AddWithValue("@portrailUrl", callInfo.portrailUrl);
                command.Parameters.AddWithValue("@needPassword", callInfo.needPassword);
                command.Parameters.AddWithValue("@type", callInfo.type);
                // date goes in as a string to match the text column that
                // getCallRecordInfoList_priv parses with Int64.Parse.
                command.Parameters.AddWithValue("@date", callInfo.date.ToString());
                command.Parameters.AddWithValue("@category", callInfo.category);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add/update CallRecordInfo(" + key + ") failure");
                }
                conn.Close();
                BackDB();
            } catch (Exception e)
            {
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("update CallRecordInfo exception: " + e?.ToString());
                if (!isRestoreOp)
                {
                    RestoreDB();
                    // The retry is a recursive call with isRestoreOp true, so it nests at most one
                    // level before ReInit takes over.
                    updateCallRecordInfo_priv(callInfo, true);
                }
                else
                {
                    ReInit();
                }
            }
        }

        public void deleteCallRecordInfo(String recordID)
        {
            mHandler.postAction(() => { deleteCallRecordInfo_priv(recordID); });
        }

        /// <summary>
        /// Removes one call record by ID. There is no restore-and-retry and no BackDB here; errors
        /// are only logged, and an unknown ID is logged as a failure because zero rows change.
        /// </summary>
        private void deleteCallRecordInfo_priv(String recordID)
        {
            OleDbConnection conn = null;
            try
            {
                String table = callHistoryTableName;
                String sql = "delete from " + table + " where ID='" + escapeSqlValue(recordID) + "'";
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("delete CallRecordInfo(" + recordID + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete CallRecordInfo exception: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        public void clearCallRecordInfoByUser(String userID)
        {
            mHandler.postAction(() => { clearCallRecordInfoByUser_priv(userID); });
        }

        /// <summary>
        /// Removes every call record of one user, and logs a failure when no rows match. An empty
        /// or null userID produces where userID='', which matches only rows with an empty userID
        /// and does not clear the table.
        /// </summary>
        private void clearCallRecordInfoByUser_priv(String userID)
        {
            OleDbConnection conn = null;
            try
            {
                String table = callHistoryTableName;
                String sql = "delete * from " + table + " where userID='" + escapeSqlValue(userID) + "'";
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("clear user(" + userID + ") callRecordInfo failure");
                }
            }
            catch (Exception e)
            {
                log.Error("clear user(" + userID + ") callRecordInfo exception: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// waitDone selects sendAction, the form used elsewhere in this file when a caller reads a
        /// result right after the call; otherwise the clear is only queued.
        /// </summary>
        public void clearAllCallRecordInfo(bool waitDone = false)
        {
            if(waitDone)
            {
                mHandler.sendAction(() => { clearAllCallRecordInfo_priv(); });
            }
            else
            {
                mHandler.postAction(() => { clearAllCallRecordInfo_priv(); });
            }
        }

        /// <summary>
        /// Deletes the call records of all users; clearAllLoginUser_priv also calls this after
        /// emptying the users table.
        /// </summary>
        private void clearAllCallRecordInfo_priv()
        {
            OleDbConnection conn = null;
            try
            {
                String table = callHistoryTableName;
                String sql = "delete * from " + table;
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("clear user callRecordInfo failure");
                }
            }
            catch (Exception e)
            {
                log.Error("clear user callRecordInfo exception: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// The lambda assigns bRet on the worker and this method returns it, so the answer depends
        /// on sendAction having run the action by the time it returns.
        /// </summary>
        public bool hasScheduleById(string id)
        {
            bool bRet = false;
            mHandler.sendAction(() => {
                bRet = hasScheduleById_Priv(id);
                });
            return bRet;
        }
        /// <summary>
        /// Any failure yields false. IsEntryExisting catches its own errors and returns false, so
        /// false means either absent or not determinable.
        /// </summary>
        private bool hasScheduleById_Priv(string id)
        {
            try
            {
                String table = scheduleInfoTableName;
                String key = id;
                if (IsEntryExisting(table, "ID", id))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Warn("hasScheduleById, id: " + id + ", e: " + e?.ToString());
            }
            return false;
        }

        public void getScheduleInfoList(string yearWeek)
        {
            mHandler.postAction(() => { getScheduleInfoList_priv(yearWeek); });
        }

        /// <summary>
        /// Converts a millisecond count from the Unix epoch into a year-week key. The epoch is
        /// first shifted to local time and then the milliseconds are added. The week number comes
        /// from a Gregorian calendar where week 1 is the week holding January 1 and weeks start on
        /// Sunday. On exception the result is an empty string.
        /// </summary>
        string GetYearWeek(double time)
        {
            string rtn = string.Empty;
            try
            {
                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                DateTime currentUTC = dtStart.AddMilliseconds(time);

                System.Globalization.GregorianCalendar calendar = new System.Globalization.GregorianCalendar();
                int week = calendar.GetWeekOfYear(currentUTC,
                    System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);

                // Year and week are joined without padding, so week 5 gives the four-digit year
                // followed by 5 and week 15 the year followed by 15. The year is the calendar year
                // of the date itself, so late-December days keep their own year even when their
                // Sunday-based week runs into January.
                rtn = currentUTC.Year.ToString() + week.ToString();
            }
            catch (Exception e)
            {
                log.Warn("exception: e: " + e?.ToString() + ",time: " + time.ToString());
            }

            return rtn;
        }

        /// <summary>
        /// Loads schedules: all of them, unordered, when yearWeek is empty, and otherwise that
        /// week's rows sorted by startTime. With report2UI false the list is returned without
        /// touching mCallbacks. Restore-and-retry works as in getCallRecordInfoList_priv, and the
        /// retry carries report2UI forward so the callback fires at most once.
        /// </summary>
        private List<DBScheduleInfo> getScheduleInfoList_priv(string yearWeek, bool report2UI = true, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            List<DBScheduleInfo> scheduleList = new List<DBScheduleInfo>();
            try
            {
                String sql = "select * from " + scheduleInfoTableName;
                if (yearWeek.Length > 0)
                {
                    sql += " where yearWeek='" + escapeSqlValue(yearWeek) + "' order by startTime";
                }
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter myCommand = new OleDbDataAdapter(sql, conn);
                DataSet myDataSet = new DataSet();
                myCommand.Fill(myDataSet, scheduleInfoTableName);
                // Fill has already copied the rows into the DataSet, so the connection is released
                // before the per-row conversion.
                conn.Close();
                foreach (DataRow record in myDataSet.Tables[scheduleInfoTableName].Rows)
                {
                    try
                    {
                        DBScheduleInfo info = new DBScheduleInfo();
                        info.id = (string)record["ID"];
                        // startTime, endTime, owner and createTime live in text columns and are
                        // parsed back to Int64; a value that is not a plain integer makes the row
                        // fail and be skipped.
                        info.startTime = Int64.Parse((string)record["startTime"]);
                        info.endTime = Int64.Parse((string)record["endTime"]);
                        info.title = (string)record["title"];
                        info.address = (string)record["address"];
                        info.details = (string)record["details"];
                        info.owner = Int64.Parse((string)record["owner"]);
                        info.ownerName = (string)record["ownerName"];
                        info.ownerAvatar = (string)record["ownerAvatar"];
                        info.autoInvite = (Int32)record["autoInvite"];
                        info.conferenceNumber = (string)record["conferenceNumber"];
                        info.createTime = Int64.Parse((string)record["createTime"]);
                        info.week = (Int32)record["week"];
                        info.password = (string)record["password"];
                        info.participants = (string)record["participants"];
                        info.beginDay = (string)record["beginDay"];
                        info.endDay = (string)record["endDay"];
                        info.yearWeek = (string)record["yearWeek"];
                        info.dayOfWeek = (Int32)record["dayOfWeek"];

                        // These column groups are read only when the table has them, so a table
                        // created without meetingType or liveUrl still loads and leaves those
                        // fields as the new DBScheduleInfo set them. The presence of meetingType
                        // is taken to mean periodDetail and periodIndex exist too, and the
                        // presence of liveUrl alone decides whether type is read.
                        if (record.Table.Columns.Contains("meetingType"))
                        {
                            info.meetingType = (Int32)record["meetingType"];
                            info.periodDetail = (string)record["periodDetail"];
                            info.periodIndex = (Int32)record["periodIndex"];
                        }

                        if (record.Table.Columns.Contains("liveUrl"))
                        {
                            info.type = (Int32)record["type"];
                            info.liveUrl = (string)record["liveUrl"];
                        }

                        scheduleList.Add(info);
                    }
                    catch (Exception e)
                    {
                        log.Error("fill ScheduleInfo error: " + e?.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e?.ToString());
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return getScheduleInfoList_priv(yearWeek, report2UI, true);
                }
                else
                {
                    ReInit();
                }
            }
            if(report2UI)
            {
                mCallbacks.onDBScheduleInfoListResult(scheduleList);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return scheduleList;
        }

        public void updateScheduleInfo(DBScheduleInfo scheduleInfo)
        {
            mHandler.postAction(() => { updatScheduleInfo_priv(scheduleInfo); });

        }

        /// <summary>
        /// Upserts a schedule keyed by ID in the same way as updateCallRecordInfo_priv: an inline
        /// UPDATE for an existing ID, a parameterized INSERT otherwise, BackDB after success, and
        /// one RestoreDB retry before ReInit. Times and owner are written as text to match the
        /// columns the reader parses.
        /// </summary>
        private void updatScheduleInfo_priv(DBScheduleInfo scheduleInfo, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                String table = scheduleInfoTableName;
                string sql = "";
                String key = scheduleInfo.id;
                if (IsEntryExisting(table, "ID", scheduleInfo.id))
                {
                    // Unlike the reader, both branches write meetingType, periodDetail,
                    // periodIndex, type and liveUrl unconditionally, so a write needs a table that
                    // has those columns.
                    sql = "update " + table + " set [startTime]='" + scheduleInfo.startTime.ToString()
                        + "',[endTime]='" + scheduleInfo.endTime.ToString()
                        + "',[title]='" + escapeSqlValue(scheduleInfo.title)
                        + "',[address]='" + escapeSqlValue(scheduleInfo.address)
                        + "',[details]='" + escapeSqlValue(scheduleInfo.details)
                        + "',[owner]='" + scheduleInfo.owner.ToString()
                        + "',[ownerName]='" + escapeSqlValue(scheduleInfo.ownerName)
                        + "',[ownerAvatar]='" + escapeSqlValue(scheduleInfo.ownerAvatar)
                        + "',[autoInvite]=" + scheduleInfo.autoInvite.ToString()
                        + ",[conferenceNumber]='" + escapeSqlValue(scheduleInfo.conferenceNumber)
                        + "',[createTime]='" + scheduleInfo.createTime.ToString()
                        + "',[week]=" + scheduleInfo.week.ToString()
                        + ",[password]='" + escapeSqlValue(scheduleInfo.password)
                        + "',[participants]='" + escapeSqlValue(scheduleInfo.participants)
                        + "',[beginDay]='" + escapeSqlValue(scheduleInfo.beginDay)
                        + "',[endDay]='" + escapeSqlValue(scheduleInfo.endDay)
                        + "',[yearWeek]='" + escapeSqlValue(scheduleInfo.yearWeek)
                        + "',[dayOfWeek]=" + scheduleInfo.dayOfWeek.ToString()
                        + ",[meetingType]=" + scheduleInfo.meetingType
                        + ",[periodDetail]='" + escapeSqlValue(scheduleInfo.periodDetail)
                        + "',[periodIndex]=" + scheduleInfo.periodIndex
                        + ",[type]=" + scheduleInfo.type
                        + ",[liveUrl]='" + escapeSqlValue(scheduleInfo.liveUrl)
                        + "' where ID='" + escapeSqlValue(key) + "'";
                }
                else
                {
                    sql = "insert into " + table + " ([ID],[startTime],[endTime],[title],"
                        + "[address],[details],[owner],[ownerName],[ownerAvatar],"
                        + "[autoInvite],[conferenceNumber],[createTime],[week],"
                        + "[password],[participants],[beginDay],[endDay],[yearWeek],[dayOfWeek],"
                        + "[meetingType],[periodDetail],[periodIndex],[type],[liveUrl]) "
                        + "values (@key,@startTime,@endTime,@title,@address,@details,"
                        + "@owner,@ownerName,@ownerAvatar,@autoInvite,@conferenceNumber,"
                        + "@createTime,@week,@password,@participants,@beginDay,@endDay,@yearWeek,@dayOfWeek,@meetingType,@periodDetail,@periodIndex,@type,@liveUrl)";
                }
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                // Positional binding again: this list must follow the INSERT column order exactly,
                // from @key through @liveUrl.
                command.Parameters.AddWithValue("@key", key);
                command.Parameters.AddWithValue("@startTime", scheduleInfo.startTime.ToString());
                command.Parameters.AddWithValue("@endTime", scheduleInfo.endTime.ToString());
                command.Parameters.AddWithValue("@title", scheduleInfo.title);
                command.Parameters.AddWithValue("@address", scheduleInfo.address);
                command.Parameters.AddWithValue("@details", scheduleInfo.details);
                command.Parameters.AddWithValue("@owner", scheduleInfo.owner.ToString());
                command.Parameters.AddWithValue("@ownerName", scheduleInfo.ownerName);
                command.Parameters.AddWithValue("@ownerAvatar", scheduleInfo.ownerAvatar);
                command.Parameters.AddWithValue("@autoInvite", scheduleInfo.autoInvite);
                command.Parameters.AddWithValue("@conferenceNumber", scheduleInfo.conferenceNumber);
                command.Parameters.AddWithValue("@createTime", scheduleInfo.createTime.ToString());
                command.Parameters.AddWithValue("@week", scheduleInfo.week);
                command.Parameters.AddWithValue("@password", scheduleInfo.password);
                command.Parameters.AddWithValue("@participants", scheduleInfo.participants);
                command.Parameters.AddWithValue("@beginDay", scheduleInfo.beginDay);
                command.Parameters.AddWithValue("@endDay", scheduleInfo.endDay);
                command.Parameters.AddWithValue("@yearWeek", scheduleInfo.yearWeek);
                command.Parameters.AddWithValue("@dayOfWeek", scheduleInfo.dayOfWeek);
                command.Parameters.AddWithValue("@meetingType", scheduleInfo.meetingType);
                command.Parameters.AddWithValue("@periodDetail", scheduleInfo.periodDetail);
                command.Parameters.AddWithValue("@periodIndex", scheduleInfo.periodIndex);
                command.Parameters.AddWithValue("@type", scheduleInfo.type);
                command.Parameters.AddWithValue("@liveUrl", scheduleInfo.liveUrl);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add/update ScheduleInfo(" + key + ") failure");
                }
                conn.Close();
                BackDB();
            }
            catch (Exception e)
            {
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("update ScheduleInfo exception: " + e?.ToString());
                if (!isRestoreOp)
                {
                    RestoreDB();
                    updatScheduleInfo_priv(scheduleInfo, true);
                }
                else
                {
                    ReInit();
                }
            }
        }

        public void deleteScheduleInfo(String id)
        {
            mHandler.postAction(() => { deleteScheduleInfo_priv(id); });
        }

        /// <summary>
        /// Deletes one schedule by ID and only logs on failure or when zero rows change; no backup
        /// or restore step runs.
        /// </summary>
        private void deleteScheduleInfo_priv(String id)
        {
            OleDbConnection conn = null;
            try
            {
                String table = scheduleInfoTableName;
                String sql = "delete from " + table + " where ID='" + escapeSqlValue(id) + "'";
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("delete ScheduleInfo(" + id + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete ScheduleInfo exception: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Asks the provider schema for user tables only (the fourth restriction, TABLE_TYPE, is
        /// TABLE) and compares names with exact, case-sensitive string equality. Any error is
        /// logged and reported as false, the same answer as a missing table.
        /// </summary>
        private bool IsTableExisting(string table)
        {
            OleDbConnection conn = null;
            try{
                conn = new OleDbConnection(connectionString);
                conn.Open();
                DataTable schema = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                for (int i = 0; i < schema.Rows.Count; i++)
                {
                    string tableName = schema.Rows[i]["TABLE_NAME"].ToString();
                    if (tableName == table)
                    {
                        conn.Close();
                        return true;
                    }
                }
            } catch (Exception e)
            {
                log.Error("IsTableExiting exception:\u3000" + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
            return false;
        }

        /// <summary>
        /// Treats any returned row as a hit. ExecuteScalar returns null only when no row comes
        /// back, so a row whose first column is NULL still counts as existing. Errors are logged
        /// and read as not existing, which sends the upserts down their INSERT branch.
        /// </summary>
        private bool IsEntryExisting(string table, string keyName, string keyValue)
        {
            OleDbConnection conn = null;
            try
            {
                string sql = "select * from " + table + " where " + keyName + "='" + escapeSqlValue(keyValue) + "'";
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                object result = command.ExecuteScalar();
                if (result != null)
                {
                    conn.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
            return false;
        }

        /// <summary>
        /// Same existence test as IsEntryExisting, but against the SQLite database in
        /// mSQLiteConnString through SQLiteHelper.ExecuteScalar, where a non-null result counts as
        /// found. It is public and runs on the calling thread rather than through mHandler.
        /// </summary>
        public bool IsEntityExit(string table, string keyName, string keyValue)
        {
            SQLiteConnection conn = null;
            try
            {
                string sql = "select * from " + table + " where " + keyName + "='" + escapeSqlValue(keyValue) + "'";
                conn = new SQLiteConnection(mSQLiteConnString);
                using (SQLiteCommand dbCommand = new SQLiteCommand())
                {
                    dbCommand.Connection = conn;
                    conn.Open();
                    SQLiteHelper helper = new SQLiteHelper(dbCommand);
                    object result = helper.ExecuteScalar(sql);
                    if (result != null)
                    {
                        conn.Close();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
            return false;
        }

        /// <summary>
        /// Makes sure the Access file and the customer config table exist. A missing file is
        /// created through ADOX with the same connection string. A missing table gets one long
        /// wide-text column, customerConfig, which is also its primary key. For an existing table,
        /// the type of its first column is checked and, if it is not DBTYPE_WLONGVARCHAR, altered
        /// to Text. Every error ends in a single log entry.
        /// </summary>
        private void createCustomerConfigTable()
        {
            try
            {
                ADOX.Catalog cat = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    } catch (Exception e)
                    {
                        log.Error("create access database failure: " + e?.ToString());
                    }
                }
                if(!IsTableExisting(customerConfigTableName))
                {
                    Connection conn = new Connection();
                    conn.Open(connectionString);
                    cat.ActiveConnection = conn;

                    ADOX.Table tab = new ADOX.Table();
                    tab.Name = customerConfigTableName;

                    Column colPK = new Column();
                    colPK.Name = "customerConfig";
                    colPK.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    tab.Columns.Append(colPK, colPK.Type, 0);
                    tab.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, colPK, null, null);
                    cat.Tables.Append(tab);
                    conn.Close();
                }
                else
                {
                    //alter table column type
                    String sql = "select * from " + customerConfigTableName;
                    OleDbConnection db_connection = new OleDbConnection(connectionString);
                    db_connection.Open();
                    OleDbCommand selectCommand = new OleDbCommand(sql, db_connection);
                    OleDbDataReader reader = selectCommand.ExecuteReader();
                    // The reader's metadata describes the first result column without reading any
                    // row, so the check also works on an empty table.
                    string typeName = reader.GetDataTypeName(0);
                    db_connection.Close();

                    if (string.IsNullOrEmpty(typeName) || (typeName != "DBTYPE_WLONGVARCHAR"))
                    {
                        db_connection = new OleDbConnection(connectionString);
                        db_connection.Open();
                        String alter_sql = "ALTER TABLE " + customerConfigTableName + " ALTER COLUMN customerConfig Text";
                        OleDbCommand alterCommand = new OleDbCommand(alter_sql, db_connection);
                        int alterRet = alterCommand.ExecuteNonQuery();
                        log.Info(string.Format("createCustomerConfigTable, alter:{0}", alterRet));
                        db_connection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create CustomerConfig table failure: ex" + e?.ToString());
            }
        }

        public void updateCustomerConfig(DBCustomerInfo info)
        {
            mHandler.sendAction(() => { updateCustomerConfig_Priv(info); });
        }

        /// <summary>
        /// Serializes info to JSON and stores it as the table's single value. A missing or empty
        /// current value, or isDefault passed as true, leads to an insert. Otherwise an UPDATE
        /// without a WHERE clause overwrites customerConfig on every row, which keeps one logical
        /// value while the table holds one row.
        /// </summary>
        private void updateCustomerConfig_Priv(DBCustomerInfo info, bool isDefault = false)
        {
            OleDbConnection conn = null;
            try
            {
                if(!IsTableExisting(customerConfigTableName))
                {
                    createCustomerConfigTable();
                }
                String json = JsonUtil.toJson(info);
                string sql = "select * from " + customerConfigTableName;
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                // ExecuteScalar reads the first column of the first row; an empty table yields
                // null, which IsNullOrEmpty routes to the insert path.
                String ret = (string)command.ExecuteScalar();
                {
                    if(string.IsNullOrEmpty(ret))
                    {
                        isDefault = true;
                    }
                }

                sql = "";
                if (isDefault)
                {
                    sql = "insert into " + customerConfigTableName + " ([customerConfig]) values ('" + escapeSqlValue(json) + "')";
                }
                else
                {
                    sql = "update " + customerConfigTableName + " set [customerConfig]='" + escapeSqlValue(json) + "'";
                }
                // The write reuses the connection opened for the read, so both statements run on
                // one open connection.
                command = new OleDbCommand(sql, conn);
                command.Connection = conn;
                int ret1 = command.ExecuteNonQuery();
                if (ret1 <= 0)
                {
                    log.Error("update autoRecall info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update CustomerConfig info failure: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the stored JSON text by letting the worker assign config inside sendAction
        /// before this method returns it.
        /// </summary>
        public string getCustomerConfig()
        {
            string config = string.Empty;
            mHandler.sendAction(() => { config = getCustomerConfig_Priv(); });
            return config;
        }

        private string getCustomerConfig_Priv()
        {
            OleDbConnection conn = null;
            String customerConfig = string.Empty;
            try
            {
                string sql = "select * from " + customerConfigTableName;
                conn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, conn);
                conn.Open();
                // The cast keeps the null that an empty table produces, so callers can receive
                // null as well as the empty string that remains after an exception.
                customerConfig = (string)command.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e?.ToString());
            }
            if (conn != null)
            {
                conn.Close();
            }
            return customerConfig;
        }
    }
}
