/*
 * Stores per-user state in the Access database. One flag per user id goes in the firstExperience
 * table. The auto-login records and the annotation text are stored as strings in the commonString
 * table, under fixed keys. The firstExperience table is created on demand before any read or
 * write. Writes to it go through mHandler.postAction, so the caller gets no result back.
 * Auto-login records are kept as a single JSON list. Every change reads the whole list, edits it
 * in memory and writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    // DatabaseMgr 的表名以及 IDatabaseMgr 中其它片段没有实现的成员
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        // Access 库 (desk.mdb) 的表
        static string usersTableName = "users";
        static string callHistoryTableName = "callHistory";
        static string scheduleInfoTableName = "scheduleInfo";
        static string appSettingsTableName = "appSettings";
        static string contactsDataTableName = "contactsData";
        static string contactsGroupDataTableName = "contactsGroupData";
        static string contactsVersionTableName = "contactsVersion";
        static string cameraAutoSwitchTableName = "CameraAutoSwitch";
        static string autoReCallTableName = "autoReCall";
        static string serverRouteTableName = "serverRoute";
        static string commonStringTableName = "commonString";
        static string assistantPairTableName = "assistantPair";
        static string autoScanLoginTableName = "autoScanLogin";
        static string customerConfigTableName = "customerConfig";
        static string enterpriseDomainTableName = "enterpriseDomain";
        static string enteringToneTableName = "enteringTone";
        static string firstExperienceTableName = "firstExperience";

        // SQLite 库 (database.db) 的表; GetContactPage4Search 用 contact_member_table
        static string contactMemberTableName = "contact_member_table";
        static string contactDepartmentTableName = "contact_department_table";
        static string contactGroupTableName = "contact_group_table";
        static string contactRoomsTableName = "contact_rooms_table";

        // commonString 表中的键
        static string userLoginAutoInfoKey = "userLoginAutoInfo";
        /// <summary>
        /// Each of these keys selects one value in commonString. The value is only ever read or
        /// written whole, through getCommonStringInfo and updateCommonStringInfo.
        /// </summary>
        static string annotateInfoKey = "annotateInfo";

        #region 记录用户是否登录

        /// <summary>
        /// Returns the hasLogined flag of the first row whose userID matches, or false. False comes
        /// back when there is no row and also when any exception is thrown, since the exception is
        /// only logged. The table is created first if it is missing, so the query cannot fail on an
        /// absent table.
        /// </summary>
        private bool getUserFirstExperience_priv(string userid)
        {
            OleDbConnection conn = null;
            bool hasLogined = false;
            try
            {
                if (!IsTableExisting(firstExperienceTableName))
                    CreateFirstExperience_priv();
                string sql = "select * from " + firstExperienceTableName + " where userID=@userID";
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter adapter = new OleDbDataAdapter(sql, conn);
                // A null id is sent as an empty string. AddUserFirstExperience_priv writes a null
                // id the same way, so the two methods agree on the key for null.
                adapter.SelectCommand.Parameters.AddWithValue("@userID", (object)userid ?? string.Empty);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row is read. A DBNull value makes this cast throw,
                    // and the method then returns false.
                    hasLogined = (Boolean)dt.Rows[0]["hasLogined"];
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("getUserFirstExperience_priv error:{0}", ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return hasLogined;
        }

        /// <summary>
        /// Only queues the write on mHandler. The method returns without waiting for, or reporting,
        /// the outcome.
        /// </summary>
        public void AddUserFirstExperience(string userid)
        {
            mHandler.postAction(() =>
            {
                AddUserFirstExperience_priv(userid);
            });
        }

        /// <summary>
        /// Upserts the row for userid with hasLogined set to true. It runs the update when
        /// IsEntryExisting finds a row and the insert otherwise. No path in this file ever writes
        /// false.
        /// </summary>
        private void AddUserFirstExperience_priv(string userid)
        {
            OleDbConnection conn = null;
            try
            {
                if (!IsTableExisting(firstExperienceTableName))
                    CreateFirstExperience_priv();
                string sql;
                if (IsEntryExisting(firstExperienceTableName, "userID", userid))
                {
                    sql = "update " + firstExperienceTableName + " set [hasLogined]=@hasLogined where userID=@userID";
                }
                else
                {
                    sql = "insert into " + firstExperienceTableName + " ([hasLogined], [userID]) values (@hasLogined,@userID)";
                }
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // OleDb binds parameters by position. Both SQL texts name hasLogined before
                // userID, so this one parameter order fits either statement.
                cmd.Parameters.AddWithValue("@hasLogined", true);
                cmd.Parameters.AddWithValue("@userID", (object)userid ?? string.Empty);
                conn.Open();
                // A result of zero affected rows is logged rather than thrown. For example, this
                // happens when the row is gone between the existence check and the update.
                if (cmd.ExecuteNonQuery() <= 0)
                {
                    log.Error("add firstExperience (" + userid + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("AddUserFirstExperience_priv error:{0}", ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }

        #endregion

        #region 自动登录信息 (commonString 表, json)

        /// <summary>
        /// Never returns null. A missing or empty stored string, or a null result from
        /// JsonUtil.toObject, all give an empty list. That lets callers use Find and RemoveAll
        /// directly.
        /// </summary>
        private List<UserLoginAutoInfo> getUserAutoLoginInfoList()
        {
            string json = getCommonStringInfo(userLoginAutoInfoKey);
            List<UserLoginAutoInfo> list = null;
            if (!string.IsNullOrEmpty(json))
            {
                list = (List<UserLoginAutoInfo>)JsonUtil.toObject(json, typeof(List<UserLoginAutoInfo>));
            }
            return list ?? new List<UserLoginAutoInfo>();
        }

        public UserLoginAutoInfo getUserAutoLoginInfo(string username, string pwd)
        {
            // The match needs both userName and passeord to be equal. If either differs, Find
            // returns null.
            return getUserAutoLoginInfoList().Find(x => x.userName == username && x.passeord == pwd);
        }

        /// <summary>
        /// Replaces any record for username with a new one. The whole list is then serialized back
        /// under userLoginAutoInfoKey.
        /// </summary>
        public void updateOrAddUserAutoLoginInfo(string username, string pwd, DateTime startTime, string loginResponseInfo)
        {
            List<UserLoginAutoInfo> list = getUserAutoLoginInfoList();
            // Removal is by userName only, so after the update each user has at most one record.
            // For example, take a list holding {a, p1}. Calling update(a, p2) leaves only {a, p2},
            // and getUserAutoLoginInfo(a, p1) then returns null.
            list.RemoveAll(x => x.userName == username);
            list.Add(new UserLoginAutoInfo
            {
                userName = username,
                passeord = pwd,
                startTime = startTime,
                loginResponseInfo = loginResponseInfo
            });
            updateCommonStringInfo(userLoginAutoInfoKey, JsonUtil.toJson(list));
        }

        /// <summary>
        /// Stores an empty string rather than an empty JSON list. getUserAutoLoginInfoList treats
        /// an empty string as an empty list.
        /// </summary>
        public void DelteAllUserLoginAutoInfo()
        {
            updateCommonStringInfo(userLoginAutoInfoKey, string.Empty);
        }

        #endregion

        #region 批注持久化信息 (commonString 表)

        /// <summary>
        /// Returns the stored string as is, with no parsing.
        /// </summary>
        public string getDbAnnotateInfo()
        {
            return getCommonStringInfo(annotateInfoKey);
        }

        public void UpdateAnnotateInfo(string info, bool isDefault = false)
        {
            // A null info is stored as an empty string.
            updateCommonStringInfo(annotateInfoKey, info ?? string.Empty);
        }

        #endregion
    }
}
