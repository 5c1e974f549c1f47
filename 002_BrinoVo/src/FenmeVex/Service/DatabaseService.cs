/*
 * Wraps the SDK database calls of the Nemo service behind a process-wide singleton and keeps
 * in-memory copies of the server address, the auto-recall record and the customer configuration.
 * Nearly every method fetches the service from NemoServiceFactory on each call and forwards its
 * arguments unchanged. Where a call uses ?., a missing service makes readers return null and
 * writers do nothing. The first GetService call builds the instance, which loads the customer
 * configuration from the database. InitPrefixService reads the stored address, fills in defaults
 * once and hands the result back to the SDK. UpdateDBAutoRecallInfo copies the current call state
 * into AutoRecallInfo under a lock and then saves it.
 */
using log4net;
using FenmeVex.Util;

namespace FenmeVex.Service
{
    using FenmeVex.ViewModel;
    using FenmeVex.ViewModel.Data;
    using VellaLix.Service;
    using VellaLix.Service.RestAPI.Contact;
    using VellaLix.Service.Types;
    using VellaLix.Utils;
    using VellaLix.Utils.Common;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Windows;
    using WinXYSDK;

    /// <summary>
    /// Holds no database of its own. Each member calls getNemoService again, so a service that
    /// becomes available later is used without rebuilding this object.
    /// </summary>
    public class DatabaseService
    {
        private static readonly ILog Log = LogManager.GetLogger("DatabaseService");


        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the private constructor once, on the first
        /// GetService call, even when threads race. That first call therefore also reads the
        /// database through GetCustomerConfig.
        /// </summary>
        private static readonly Lazy<DatabaseService> Lazy = new Lazy<DatabaseService>(() => new DatabaseService());

        public static DatabaseService GetService()
        {
            return DatabaseService.Lazy.Value;
        }

        /// <summary>
        /// Replaced by InitPrefixService with the record read from the database, or with a new
        /// object when none is stored.
        /// </summary>
        public DBAddressInfo AddressInfo { get; set; } = new DBAddressInfo();
        /// <summary>
        /// Shared snapshot that UpdateDBAutoRecallInfo fills in and saves. It is also the object
        /// that update locks on.
        /// </summary>
        public DBAutoRecallInfo AutoRecallInfo { get; set; } = new DBAutoRecallInfo();
        /// <summary>
        /// The constructor overwrites this initial value and never leaves it null.
        /// </summary>
        public DBCustomerInfo CustomConfig { get; set; } = new DBCustomerInfo();
        public DBServerRouteConfig NetTestDBConfig { get; set; } = new DBServerRouteConfig();

        private DatabaseService()
        {
            // Reads the customer configuration as a JSON string and converts it. The as cast turns
            // a result of any other type into null instead of throwing.
            CustomConfig = JsonUtil.toObject(GetCustomerConfig(), typeof(DBCustomerInfo)) as DBCustomerInfo;
            // After construction CustomConfig is never null, so the parameterless
            // UpdateCustomerConfig can read its flag without a check.
            if (CustomConfig == null)
            {
                CustomConfig = new DBCustomerInfo();
            }
        }

        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();

        /// <summary>
        /// Setting this property saves the value at once through UpdateAppSettings. Reading it only
        /// returns the cached copy and never queries the database.
        /// </summary>
        public DBAppSettingsInfo AppSettingsInfo
        {
            get
            {
                return mAppSettngsInfo;
            }
            set
            {
                // Writes only when != reports a change. Assigning the instance already held, even
                // after editing its fields, does not reach the database; such edits need an
                // explicit UpdateAppSettings call.
                if(mAppSettngsInfo != value)
                {
                    mAppSettngsInfo = value;
                    UpdateAppSettings(value);
                }
            }
        }

        private DBAppSettingsInfo mAppSettinsHistoryInfo = new DBAppSettingsInfo();

        /// <summary>
        /// Unlike AppSettingsInfo, this setter saves on every assignment, with no change check.
        /// </summary>
        public DBAppSettingsInfo AppsettingsHistory
        {
            get
            {
                return mAppSettinsHistoryInfo;
            }
            set
            {
                mAppSettinsHistoryInfo = value;
                // Stamps the user id onto the passed object itself before saving, so the caller's
                // instance changes too. Assigning null throws here.
                mAppSettinsHistoryInfo.userId = "1";
                UpdateAppSettings(value);
            }
        }

        /// <summary>
        /// Saves the privacy-policy flag the first time only. Once the flag is true in
        /// CustomConfig, later calls make no database write.
        /// </summary>
        public void UpdateCustomerConfig()
        {
            if (!CustomConfig.haveShowedPrivacyPolicy)
            {
                CustomConfig.haveShowedPrivacyPolicy = true;
                UpdateCustomerConfig(CustomConfig);
            }
        }

        //服务器地址配置初始化
        public void InitPrefixService()
        {
            //读取数据库
            AddressInfo = GetServerAddress();
            Log.Info("InitPrefixService The server address is: " + JsonUtil.toJson(AddressInfo) + " ");
            // GetServerAddress returns null when no record exists or the service is absent. A
            // fresh DBAddressInfo then goes through the defaulting below.
            if (AddressInfo == null)
            {
                //新建
                AddressInfo = new DBAddressInfo();
            }

            // One-time defaulting guarded by hadReplaceDomain. The flag is set at the end of this
            // block and written with the record by UpdateServerAddress in the non-anonymous path,
            // so on later starts the stored values are kept.
            if (!AddressInfo.hadReplaceDomain)
            {
                // The comparison is case-insensitive. An empty address, or the fixed default host,
                // is replaced by the ServerManager business host and ports. For example, a stored
                // empty string ends with both the server and display address equal to
                // GetBusinessHost(). Any other stored host is treated as one the user chose.
                if (string.IsNullOrEmpty(AddressInfo.mServerAddress) || AddressInfo.mServerAddress.ToLower().Equals("cloud.meetingcloud.example"))
                {
                    //新建
                    AddressInfo.mServerAddress = ServerManager.GetManager().GetBusinessHost();
                    AddressInfo.mDisplayAddress = ServerManager.GetManager().GetBusinessHost();
                    AddressInfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
                    AddressInfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
                }
                else
                {
                    // A user-chosen host keeps its value, is copied to the display field and is
                    // marked with isUserAssignDomain. Its stored ports are left as they are.
                    AddressInfo.mDisplayAddress = AddressInfo.mServerAddress;
                    AddressInfo.isUserAssignDomain = true;
                }

                AddressInfo.hadReplaceDomain = true;
            }
            // Outside the default partition the custom service entry is hidden. Nothing here makes
            // it visible again when the flag is true.
            if (!AddressInfo.isInDefaultPartition)
            {
                CustomService.GetService().CustomServiceNemoVisibility = Visibility.Collapsed;
            }

            // A pending anonymous address takes precedence and is used only once. It is cleared
            // after use, so the next call falls to the other branch.
            if (!string.IsNullOrEmpty(AccountService.GetService().AnonymousServerAddress))
            {
                AddressInfo.mServerAddress = AccountService.GetService().AnonymousServerAddress;
                AddressInfo.mDisplayAddress = AccountService.GetService().AnonymousServerAddress;
                AccountService.GetService().AnonymousServerAddress = String.Empty;
                // This path only hands the address to the SDK. UpdateServerAddress is not called,
                // so the anonymous host is not written to the database record.
                SetServerAddressInfo(AddressInfo);
            }
            else
            {
                //触发server address change事件，初始化server manager的业务域名
                SetServerAddressInfo(AddressInfo);

                // Saves the record, including hadReplaceDomain, so the defaulting above does not
                // run again on the next start.
                UpdateServerAddress(AddressInfo);
            }

            Log.Info("The server address is: " + LogUtil.Base64Log(JsonUtil.toJson(AddressInfo)) + " ");
        }


        // 恢复SDK数据库初始状态
        public void ReCreate()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbReCreate();
        }

        // 恢复SDK数据库出厂状态
        public void RestoreFactory()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbRestoreFactory();
        }

        ///////////////////////////
        // 服务器地址信息
        ///////////////////////////

        // 获取服务器地址信息
        public DBAddressInfo GetServerAddress()
        {
            // Returns null when the service is absent. InitPrefixService relies on that null to
            // build a new record.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetServerAddress();
        }

        // 更新服务器地址信息
        public void UpdateServerAddress(DBAddressInfo addressinfo)
        {
            // Has no ?. guard, so a missing service throws NullReferenceException here instead of
            // being skipped.
            VellaLix.Service.NemoServiceFactory.getNemoService().dbUpdateServerAddress(addressinfo);
        }

        //设置地址信息
        public void SetServerAddressInfo(DBAddressInfo addressinfo)
        {
            // Also has no ?. guard. InitPrefixService calls this on both of its paths, so it needs
            // the service to exist.
            VellaLix.Service.NemoServiceFactory.getNemoService().setServerAddress(addressinfo);
        }

        ///////////////////////////
        // NemoRoom
        ///////////////////////////

        // 获取NemoRoom配置信息
        public DBNemoRoomConfig GetNemoRoomConfig()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetNemoRoomConfig();
        }

        // 更新NemoRoom配置信息
        public void UpdateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateNemoRoomConfig(config, waitDone);
        }


        ///////////////////////////
        // Camera Preset
        ///////////////////////////

        // 清除CameraPreset
        public void ClearCameraPreset()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearCameraPreset();
        }

        // 删除CameraPreset配置信息，当index==-1时，把这个location相关的信息全部删除
        public void DelCameraPreSet(string location, int index = -1)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDelCameraPreSet(location, index);
        }

        // 更新CameraPreset配置信息
        public void UpdateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCameraPreset(location, index, config);
        }

        // 读取CameraPreset配置Tree
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> GetCameraPresetDict()
        {
            // Keyed by a string and then an int, the same types as the location and index
            // arguments of UpdateCameraPreset and DelCameraPreSet. Returns null when the service
            // is absent.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCameraPresetDict();
        }

        ///////////////////////////
        // 相机参数
        ///////////////////////////

        // 清除相机参数记录
        public void ClearAllCameraSetting()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearAllCameraSetting();
        }

        // 删除相机参数记录
        public void DelCameraSetting(string KeyId)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDelCameraSetting(KeyId);
        }

        // 更新相机参数记录
        public void UpdateCameraSetting(DBCameraParamSettingInfo config)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCameraSetting(config);
        }

        // 读取相机参数记录
        public List<DBCameraParamSettingInfo> GetAllCameraSetting()
        {
            // Returns null when the service is absent, not an empty list.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetAllCameraSetting();
        }


        ///////////////////////////
        // 相机自动切换配置
        ///////////////////////////

        // 清除CameraAutoSwitch记录
        public void ClearCameraAutoSwitchConfig()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearCameraAutoSwitchConfig();
        }

        // 删除CameraAutoSwitch配置信息
        public void DelCameraAutoSwitch(string location, int micChannel)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDelCameraAutoSwitch(location, micChannel);
        }

        // 更新CameraAutoSwitch配置信息
        public void UpdateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCameraAutoSwitch(location, micChannel, info);
        }

        // 读取CameraAutoSwitch配置Tree
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> GetCameraAutoSwitchDict()
        {
            // Keyed by a string and then an int, the same types as the location and micChannel
            // arguments of the update and delete calls above.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCameraAutoSwitchDict();
        }

        ///////////////////////////
        // LoginUser
        ///////////////////////////

        // 获取所有登录用户列表
        public void GetLoginUserList()
        {
            // Returns nothing to the caller. SyncGetLoginUserList below is the form that returns
            // the list.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetLoginUserList();
        }
        /// <summary>
        /// Returns null when the service is absent, so callers must check before iterating.
        /// </summary>
        public List<DBLoginUserInfo> SyncGetLoginUserList()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbSyncGetLoginUserList();
        }

        // 更新用户到登录历史
        public void UpdateLoginUser(DBLoginUserInfo userInfo)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(userInfo);
        }

        // 删除用户登录历史
        public void DeleteLoginUser(string userID)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteLoginUser(userID);
        }

        // 删除全部用户登录历史
        public void ClearAllLoginUser()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearAllLoginUser();
        }

        // 异步获取用户登录信息
        public void GetLoginUser(string userID)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetLoginUser(userID);
        }

        ///////////////////////////
        // Schedule
        ///////////////////////////

        // 检查是否有记录
        public bool HasScheduleById(string id)
        {
            // Unlike the other readers, this one yields no default when the service is absent: the
            // null from ?. makes .Value throw InvalidOperationException.
            return (VellaLix.Service.NemoServiceFactory.getNemoService()?.dbHasScheduleById(id)).Value;
        }

        // 按照周读取日程列表
        public void GetScheduleInfoList(string yearWeek)
        {
            // Returns nothing to the caller. yearWeek is passed through as a string without being
            // parsed here.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetScheduleInfoList(yearWeek);
        }

        // 更新日程列表
        public void UpdateScheduleInfo(DBScheduleInfo info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateScheduleInfo(info);
        }

        // 删除日程
        public void DeleteScheduleInfo(string id)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteScheduleInfo(id);
        }

        ///////////////////////////
        // 呼叫记录
        ///////////////////////////

        // 按用户读取呼叫记录列表
        public void GetCallRecordInfoList(string userID)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCallRecordInfoList(userID);
        }

        // 更新呼叫记录
        public void UpdateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCallRecordInfo(callInfo);
        }

        // 删除呼叫记录
        public void DeleteCallRecordInfo(string recordID)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteCallRecordInfo(recordID);
        }

        // 按userID删除呼叫记录
        public void ClearCallRecordInfoByUser(string userID)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearCallRecordInfoByUser(userID);
        }

        // 清除所有呼叫记录
        public void ClearAllCallRecordInfo(bool waitDone = false)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearAllCallRecordInfo(waitDone);
        }

        ///////////////////////////
        // APP配置
        ///////////////////////////

        // 更新APP配置
        public void UpdateAppSettings(DBAppSettingsInfo appSettingsInfo)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateAppSettings(appSettingsInfo);
        }

        public void UpdateContactsVersion(EnterpriseContactVersion info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateContactsVersion(info);
        }

        // 读取APP配置
        public DBAppSettingsInfo GetAppSettings(string userID)
        {
            // Returns null when the service is absent. The AppSettingsInfo property is not
            // refreshed by this call.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetAppSettings(userID);
        }

        ///////////////////////////
        // 企业联系人信息
        ///////////////////////////

        // 更新企业联系人信息
        public void UpdateEntContactInfo(DBEnterpriseContactInfo info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateEntContactInfo(info);
        }

        // 更新企业联系人信息
        public void UpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateEntContactInfoWitchList(contactList);
        }

        // 读取企业联系人信息
        public List<DBEnterpriseContactInfo> GetEntContactInfo(string deviceType)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetEntContactInfo(deviceType);
        }

        /// <summary>
        /// Takes several device types in one call and returns the lists in a dictionary keyed by
        /// string. Returns null when the service is absent.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> GetEntContactInfoWithTypes(string[] deviceTypes)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetEntContactInfoWithTypes(deviceTypes);
        }

        // 删除企业联系人信息
        public void DeleteEntContactInfo(string Id)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteEntContactInfo(Id);
        }
        // 删除部分企业联系人信息
        public void DeleteEntContactInfoWithIds(List<string> Ids)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteEntContactInfoWithIds(Ids);
        }
        // 清除所有企业联系人信息
        public void ClearEntContactInfo()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearEntContactInfo();
        }

        ///////////////////////////
        // 定制化配置
        ///////////////////////////
        // 获取客户化数据
        public string GetCustomerConfig()
        {
            // Returns the raw JSON string that the constructor converts into CustomConfig.
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCustomerConfig();
        }

        // 更新客户化配置信息
        public void UpdateCustomerConfig(DBCustomerInfo info)
        {
            // The parameterless overload calls this with the cached CustomConfig.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCustomerConfig(info);
        }

        // 读取代理信息
        public string GetProxyInfo()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetProxyInfo();
        }

        // 更新代理信息
        public void UpdateProxyInfo(string proxyInfo)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateProxyInfo(proxyInfo);
        }

        ///////////////////////////
        // 企业群组联系人信息
        ///////////////////////////

        // 读取企业群联系人列表
        public List<string> GetEntGroupConInfo(string groupId)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetEntGroupConInfo(groupId);
        }

        // 更新企业群联系人信息
        public void UpdateEntGroupConInfo(string groupId, List<string> userIds)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateEntGroupConInfo(groupId, userIds);
        }

        // 删除企业群联系人信息
        public void DeleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteEntGroupConInfo(groupId, userIds);
        }

        // 清除所有企业群联系人信息
        public void ClearAllEntGroupConInfo()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbClearAllEntGroupConInfo();
        }
        /// <summary>
        /// UpdateDBAutoRecallInfo calls this with the shared AutoRecallInfo while it holds that
        /// object's lock.
        /// </summary>
        public void UpdateAutoRecallInfo(DBAutoRecallInfo info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateAutoRecallInfo(info);
        }

        public DBAutoRecallInfo GetAutoRecallInfo()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetAutoRecallInfo();
        }

        /// ////////////////////
        /// 服务发现信息
        /// 

        public void UpdateServerRouteInfo(DBServerRouteConfig info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateServerRouteInfo(info);
        }

        public void DeleteServerRouteInfo()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteServerRouteInfo();
        }

        public DBServerRouteConfig GetServerRouteInfo()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
        }

        public void UpdateCommonStringInfo(string key, string value)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCommonStringInfo(key, value);
        }

        /// <summary>
        /// Reads back a string stored by UpdateCommonStringInfo under the same key. Returns null
        /// when the service is absent.
        /// </summary>
        public string GetCommonStringInfo(string key)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCommonStringInfo(key);
        }

        /// <summary>
        /// 添加或者更新联系人成员
        /// </summary>
        public void UpdateContactMembers(List<ContactMemberTable> infos)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateContactMembers(infos);
        }
        /// <summary>
        ///添加或者更新通讯录联系人部门
        /// </summary>
        public void UpdateContactDepartments(List<DepartmentTable> infos)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateContactDepartments(infos);
        }
        /// <summary>
        /// 添加或者更新通讯录联系人组
        /// </summary>
        public void UpdateContactGroups(List<GroupTable> infos)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateContactGroups(infos);
        }
        /// <summary>
        /// 添加或者更新通讯录会议室
        /// </summary>
        public void UpdateContactRooms(List<RoomTable> infos)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateContactRooms(infos);
        }

        public string GetDepartmentsStringByUid(string uid)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetDepartmentsStringByUid(uid);
        }

        public List<ContactItemVo> GetContactHidedEndponits()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContactHidedEndponits();
        }

        /// <summary>
        /// The defaults of 0 for dId and pageIndex are passed on as given.
        /// </summary>
        public List<ContactItemVo> GetContactMainListData(int dId = 0, int pageIndex = 0)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContactMainListData(dId, pageIndex);
        }

        public List<ContactItemVo> GetContactMainListDataEx(string orderFirst, int dId = 0, int pageIndex = 0)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()
                ?.dbGetContactMainListDataEx(orderFirst, dId, pageIndex);
        }

        public void ClearCurContactPageResource()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.ClearCurContactPageResource();
        }

        public List<ContactItemVo> GetContact4Search(string key, int pageIndex, int pageNum)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContact4Search(key, pageIndex, pageNum);
        }

        public List<ContactItemVo> GetContactGroup()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContactGroup();
        }

        public List<ContactItemVo> GetContactGroupMember(string groudId)
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContactGroupMember(groudId);
        }

        public List<ContactItemVo> GetContactRooms()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetContactRooms();
        }

        public void ResetAllContactTable()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbResetAllContactTable();
        }

        //静音对指配对设备
        public string GetAssistantPairDeviceAddr()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetAssistantPairDeviceAddr();
        }

        public void UpdateAssistantPairDeviceAddr(string sAddr)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateAssistantPairDeviceAddr(sAddr);
        }

        //批注
        public string GetAnnotateInfo()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService()?.getDbAnnotateInfo();
        }

        public void UpdateAnnotateInfo(string info)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateAnnotateInfo(info);
        }

        /// ////////////////////
        /// 扫码登录
        /// 
        public void UpdateQRCodeConfig(DBQRloginConfig config)
        {
            // Like UpdateServerAddress, this and the two methods below have no ?. guard, so a
            // missing service throws instead of being skipped.
            VellaLix.Service.NemoServiceFactory.getNemoService().updateQRloginConfig(config);
        }

        public bool GetUserFirstExperience(string userId)
        {
            // Cannot fall back to a default result: a missing service throws before any bool is
            // returned.
            return VellaLix.Service.NemoServiceFactory.getNemoService().getUserFirstExperience(userId);
        }

        public void UpdateOrAddUserAutoLoginInfo(string userName, string pwd, DateTime startTime,string loginResponseInfo)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().updateOrAddUserAutoLoginInfo(userName,pwd,startTime, loginResponseInfo);
        }

        /// <summary>
        /// Records what is needed to recover the current call later. It returns early without
        /// writing when call recovery is disabled in the client configs, or when the selected
        /// device number matches either of two fixed values.
        /// </summary>
        public void UpdateDBAutoRecallInfo(CallInfoPureManaged callInfo)
        {
            if (!AccountService.GetService().ClientConfigs.enableCallRecovery)
            {
                return;
            }
            if (CallService.GetService().SelectedDevice?.Number == "188188" || CallService.GetService().SelectedDevice?.Number == "288288")
            {
                return;
            }
            // The lock stops concurrent callers from interleaving their field writes on the shared
            // AutoRecallInfo and from saving a half-filled snapshot.
            lock (AutoRecallInfo)
            {
                AutoRecallInfo.mCurrentUser = AccountService.GetService().LoginUserInfo.Name;
                // Stored as DateTime ticks of local time, in units of 100 nanoseconds.
                AutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                // Holds the live id only in live session mode; in every other mode it is an empty
                // string.
                AutoRecallInfo.mLiveInfoJson = (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive) ? LiveService.GetService().NemoLiveId : String.Empty;
                AutoRecallInfo.mVcNumber = callInfo.vcNumber;
                AutoRecallInfo.mDisconnectReason = callInfo.disconnectReason;
                // Reset on every save, so the stored record does not report a recovery in progress
                // after this update.
                AutoRecallInfo.mRecoveryingCall = false;
                // The dial type enum is stored as its int value.
                AutoRecallInfo.mCallType = (int)CallService.GetService().DialType;

                var callInfoManaged = callInfo as CallInfoManaged;
                if (null != callInfo)
                {
                    callInfoManaged = callInfo.Converter();
                }
                AutoRecallInfo.mCallState = callInfoManaged.callState;
                Log.Info("update auto recall info for call state change:" + JsonUtil.toJson(callInfo));
                // Saved while still inside the lock, so the stored copy matches the fields just
                // set.
                UpdateAutoRecallInfo(AutoRecallInfo);
            }
        }
    }
}
