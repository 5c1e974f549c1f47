/*
 * Implements IDatabaseMgr without storing anything: every update, delete and clear method has an
 * empty body, and every query returns a fixed value that ignores its arguments and any earlier
 * writes. Most queries return null; a few return false, 0, an empty string, a fresh object, a
 * constant or true. Because no state is kept, calls need no particular order and a write is never
 * visible to a later read. Code that receives this implementation has to cope with null lists,
 * dictionaries and records.
 */
using System;
using System.Collections.Generic;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// Holds no fields, so every instance behaves the same and no member can observe what another
    /// member was given.
    /// </summary>
    class FakeDatabase : IDatabaseMgr
    {
        #region IDatabaseMgr Members

        /// <summary>
        /// Recreating, shutting down and restoring factory settings have no effect; there is
        /// nothing to reset or release.
        /// </summary>
        public void ReCreateDB()
        {
        }

        public void shutdown()
        {
        }

        public void RestoreFactory()
        {
        }

        /// <summary>
        /// Always null, even right after updateProxyInfo, whose arguments are discarded.
        /// </summary>
        public string getProxyInfo()
        {
            return null;
        }

        public void updateProxyInfo(string proxyStr, bool isDefault)
        {
        }



        /// <summary>
        /// Returns null rather than an empty list, so a caller that iterates the result without a
        /// null check will throw.
        /// </summary>
        public List<string> getEntGroupConInfo(string groupId)
        {
            return null;
        }

        public void updateEntGroupConInfo(string groupId, List<string> userIds)
        {
        }

        public void deleteEntGroupConInfo(string groupId, List<string> userIds)
        {
        }

        public void clearAllEntGroupConInfo()
        {
        }

        /// <summary>
        /// Both getEntConInfo overloads return null for any type or type array, including ones just
        /// passed to updateEntConInfo.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types)
        {
            return null;
        }

        public List<DBEnterpriseContactInfo> getEntConInfo(string type)
        {
            return null;
        }

        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList)
        {
        }

        public void updateEntConInfo(DBEnterpriseContactInfo info)
        {
        }

        public void deleteEntConInfo(List<string> Ids)
        {
        }

        public void deleteEntConInfo(string Id)
        {
        }

        public void clearAllEntConInfo()
        {
        }

        public void clearAllEntConVer()
        {
        }



        public void updateContactsVersion(EnterpriseContactVersion info)
        {
        }

        /// <summary>
        /// Null for every userID; updateContactsVersion stores nothing to read back.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userID)
        {
            return null;
        }



        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo)
        {
        }

        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            return null;
        }



        public void updateDBVersion(int ver)
        {
        }

        /// <summary>
        /// Always 0 whatever updateDBVersion was given, so version comparisons against it see the
        /// lowest version.
        /// </summary>
        public int getDBVersion()
        {
            return 0;
        }



        public void updateServerAddress(DBAddressInfo address, bool isDefault)
        {
        }

        /// <summary>
        /// Unlike most getters this builds a new, default DBAddressInfo on each call, so callers
        /// get a non-null object whose fields are its defaults.
        /// </summary>
        public DBAddressInfo getServerAddress()
        {
            return new DBAddressInfo();
        }



        public DBNemoRoomConfig getNemoRoomConfig()
        {
            return null;
        }

        /// <summary>
        /// waitDone is ignored; the call returns at once either way.
        /// </summary>
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
        }



        public void clearCameraPreset()
        {
        }

        public void delCameraPreSet(string location, int index)
        {
        }

        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
        }

        /// <summary>
        /// Null rather than an empty nested dictionary, so the location and index lookups a caller
        /// might do need a null guard.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            return null;
        }



        public void clearAllCameraSetting()
        {
        }

        public void delCameraSetting(string KeyId)
        {
        }

        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
        }

        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            return null;
        }



        public void clearCameraAutoSwitchConfig()
        {
        }

        public void delCameraAutoSwitch(string location, int micChannel)
        {
        }

        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
        }

        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            return null;
        }



        public void updateNotificationFloor(long floor)
        {
        }

        /// <summary>
        /// Returns a fixed large positive constant, independent of any value passed to
        /// updateNotificationFloor.
        /// </summary>
        public long getNotificationFloor()
        {
            return 0x6FFFFFFF;
        }



        /// <summary>
        /// Returns void and produces no result through any channel, so anything waiting on a
        /// login-user list from this call gets nothing.
        /// </summary>
        public void getLoginUserList()
        {
        }

        /// <summary>
        /// Synchronous counterpart also yields null, not an empty list.
        /// </summary>
        public List<DBLoginUserInfo> getLoginUserListSync()
        {
            return null;
        }

        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
        }

        public void deleteLoginUser(string userID)
        {
        }

        public void clearAllLoginUser()
        {
        }

        public void getLoginUser(string userID)
        {
        }



        /// <summary>
        /// Like the other void getters, this neither reads nor delivers call records.
        /// </summary>
        public void getCallRecordInfoList(string userID)
        {
        }

        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
        }

        public void deleteCallRecordInfo(string recordID)
        {
        }

        public void clearCallRecordInfoByUser(string userID)
        {
        }

        /// <summary>
        /// waitDone has no effect; nothing is cleared and nothing is waited on.
        /// </summary>
        public void clearAllCallRecordInfo(bool waitDone = false)
        {
        }



        /// <summary>
        /// Always false, so an id passed to updateScheduleInfo still reports as absent.
        /// </summary>
        public bool hasScheduleById(string id)
        {
            return false;
        }

        public void getScheduleInfoList(string yearWeek)
        {
        }

        public void updateScheduleInfo(DBScheduleInfo scheduleInfo)
        {
        }

        public void deleteScheduleInfo(string id)
        {
        }



        public void updateCustomerConfig(DBCustomerInfo info)
        {
        }

        /// <summary>
        /// Null regardless of any DBCustomerInfo given to updateCustomerConfig.
        /// </summary>
        public String getCustomerConfig()
        {
            return null;
        }



        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false)
        {
        }

        public DBAutoRecallInfo getAutoRecallInfo()
        {
            return null;
        }



        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false)
        {
        }

        public void deleteServerRouteInfo()
        {
        }

        public DBServerRouteConfig getServerRouteInfo()
        {
            return null;
        }



        public void updateCommonStringInfo(string key, string value, bool isRestoreOp = false)
        {
        }

        /// <summary>
        /// Both key and isRestoreOp are ignored; every key reads as null.
        /// </summary>
        public string getCommonStringInfo(string key, bool isRestoreOp = false)
        {
            return null;
        }








        /// <summary>
        /// All contact queries below return null and the matching Update methods discard their
        /// lists.
        /// </summary>
        public List<ContactItemVo> GetContactAllHidedEndpoints()
        {
            return null;
        }

        public void UpdateContactMembers(List<ContactMemberTable> infos)
        {
        }

        public void UpdateContactDepartments(List<DepartmentTable> infos)
        {
        }

        public void UpdateContactGroups(List<GroupTable> infos)
        {
        }

        public void UpdateContactRooms(List<RoomTable> infos)
        {
        }

        /// <summary>
        /// Returns an empty string instead of null, so string operations on the result do not
        /// throw.
        /// </summary>
        public string GetDepartmentsStringByUid(String uid)
        {
            return "";
        }

        /// <summary>
        /// dId and PageIndex are ignored; every page is null.
        /// </summary>
        public List<ContactItemVo> GetContactMainListData(int dId = 0, int PageIndex = 0)
        {
            return null;
        }

        public List<ContactItemVo> GetContactMainListDataEx(String orderFirst, int dId = 0, int PageIndex = 0)
        {
            return null;
        }

        public void ClearCurContactPageResource()
        {
        }

        /// <summary>
        /// Search key, page index and page size are ignored; the result is null for any query.
        /// </summary>
        public List<ContactItemVo> GetContactPage4Search(String key, int pageIndex, int pageNum = 100)
        {
            return null;
        }

        public List<ContactItemVo> GetContactGroup()
        {
            return null;
        }

        public List<ContactItemVo> GetContactRooms()
        {
            return null;
        }

        public List<ContactItemVo> GetContactGroupMember(string groupId)
        {
            return null;
        }

        public void ResetAllContactDB()
        {
        }

        public void updatePairDeviceAddr(string sAddr)
        {
        }

        public string getPairDeviceAddr()
        {
            return null;
        }

        /// <summary>
        /// Null whatever config was passed to updateQRloginConfig.
        /// </summary>
        public string GetQRloginConfigr()
        {
            return null;
        }

        public void updateQRloginConfig(DBQRloginConfig config, bool isDefault = false)
        {
        }

        public void UpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
        }

        public DBEnterpriseDomain GetEnterpriseDomain()
        {
            return null;
        }



        /// <summary>
        /// Always false; UpdateEnteringTone does not change it.
        /// </summary>
        public bool GetEnteringTone()
        {
            return false;
        }
        public void UpdateEnteringTone(bool flag)
        {
        }




        /// <summary>
        /// Always true for any userid, and AddUserFirstExperience records nothing, so a user is
        /// reported as first-time on every call.
        /// </summary>
        public  bool getUserFirstExperience(string userid)
        {
            return true;
        }
        public  void AddUserFirstExperience(string userid)
        {
        }


        /// <summary>
        /// Null for any username and password, so no saved auto-login data is ever found.
        /// </summary>
        public UserLoginAutoInfo getUserAutoLoginInfo(string username, string pwd)
        {
            return null;
        }
        public  void updateOrAddUserAutoLoginInfo(string username, string pwd, DateTime startTime, string loginResponseInfo)
        {
        }
        public  void DelteAllUserLoginAutoInfo()
        {
        }

        /// <summary>
        /// Returns string.Empty rather than null; UpdateAnnotateInfo does not change this value.
        /// </summary>
        public string getDbAnnotateInfo()
        {
            return string.Empty;
        }

        public void UpdateAnnotateInfo(string info, bool isDefault = false)
        {
        }
        #endregion
    }
}
