using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;
using System;
using System.Collections.Generic;

namespace VellaLix.Module.DataCenter
{
    //数据库支持的字段类型
    public enum ColType
    {
        /// <summary>
        /// Each member has an explicit number, so reordering members keeps their values. Changing a
        /// number changes the meaning of any integer already stored or compared against it.
        /// </summary>
        Text = 0,
        DateTime = 1,
        Integer = 2,
        Decimal = 3,
        BLOB = 4,
    };

    /// <summary>
    /// Some getters, such as getLoginUserList, return nothing and hand their result to
    /// IDatabaseMgrCallbacks instead. getLoginUserListSync returns the same list type directly.
    /// </summary>
    public interface IDatabaseMgr
    {

        #region 登陆FrameWork之前的数据库支持

        //Debug模式下使用
        void ReCreateDB();
        void shutdown();

        #endregion



        #region 1.1.0 新接口



        /// <summary>
        /// 恢复出厂
        /// </summary>
        void RestoreFactory();



        #region 服务端代理信息
        /// <summary>
        /// 获取代理信息
        /// </summary>
        /// <returns></returns>
        String getProxyInfo();


        /// <summary>
        /// 更新代理信息
        /// </summary>
        /// <param name="proxyStr">新代理字符串</param>
        /// <param name="isDefault">是否服务端在登录是下发</param>
        void updateProxyInfo(String proxyStr, bool isDefault);
        #endregion

        #region 通讯录表操作
        /// <summary>
        /// 获取指定企业通讯录组的联系人列表
        /// </summary>
        /// <param name="groupId">企业通讯录组的ID</param>
        /// <returns></returns>
        List<String> getEntGroupConInfo(string groupId);

        /// <summary>
        /// 更新指定企业通讯录的联系人
        /// </summary>
        /// <param name="groupId">企业通讯录组的ID</param>
        /// <param name="userIds">企业通讯录联系人的ID</param>
        void updateEntGroupConInfo(string groupId, List<String> userIds);

        /// <summary>
        /// 删除指定企业通讯录组的成员
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="userIds"></param>
        void deleteEntGroupConInfo(string groupId, List<String> userIds);

        /// <summary>
        /// 清空企业通讯录分组成员
        /// </summary>
        void clearAllEntGroupConInfo();
        /// <summary>
        /// 获取企业通讯录成员信息
        /// </summary>
        /// <param name="types">指定要获取人员类型，人员/会议室/组/公共分组</param>
        /// <returns></returns>
        Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(String[] types);
        /// <summary>
        /// 获取企业通讯录成员信息
        /// </summary>
        /// <param name="type">指定要获取人员类型，人员/会议室/组/公共分组</param>
        /// <returns></returns>
        List<DBEnterpriseContactInfo> getEntConInfo(String type);

        /// <summary>
        /// 更新企业通讯录成员信息至数据库
        /// </summary>
        /// <param name="contactList"></param>
        void updateEntConInfo(List<DBEnterpriseContactInfo> contactList);
        /// <summary>
        /// 更新企业通讯录成员信息至数据库
        /// </summary>
        /// <param name="info"></param>
        void updateEntConInfo(DBEnterpriseContactInfo info);

        /// <summary>
        /// 删除指定ID的联系人信息
        /// </summary>
        /// <param name="Ids"></param>
        void deleteEntConInfo(List<string> Ids);

        /// <summary>
        /// 删除指定ID的联系人信息
        /// </summary>
        /// <param name="Id"></param>
        void deleteEntConInfo(string Id);

        /// <summary>
        /// 清空企业通讯录成员信息
        /// </summary>
        void clearAllEntConInfo();

        /// <summary>
        /// 清空企业通讯录版本信息
        /// </summary>
        void clearAllEntConVer();

        /// <summary>
        /// 保存企业通讯录版本信息
        /// </summary>
        /// <param name="info"></param>
        void updateContactsVersion(EnterpriseContactVersion info);

        /// <summary>
        /// 获取企业通讯录版本信息
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        EnterpriseContactVersion getContactsVersion(String userID);
        #endregion

        #region 系统参数表操作
        /// <summary>
        /// 需要存储的应用程序设置信息
        /// </summary>
        /// <param name="appSettingInfo">应用程序设置信息</param>
        void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo);


        /// <summary>
        /// 查询应用程序设置信息
        /// </summary>
        /// <param name="userID">登录用户Id</param>
        /// <returns></returns>
        DBAppSettingsInfo getAppSettingsInfo(String userID);

        /// <summary>
        /// 保存基础架构的数据库版本（Framework模块）
        /// </summary>
        /// <param name="ver"></param>
        void updateDBVersion(int ver);

        /// <summary>
        /// 获取基础架构的数据库版本（Framework模块）
        /// </summary>
        /// <returns></returns>
        int getDBVersion();

        /// <summary>
        /// 更新服务器地址
        /// </summary>
        /// <param name="info">服务器地址</param>
        /// <param name="isDefault">是否服务器地址（服务器地址来自sdk或终端本地配置）</param>
        void updateServerAddress(DBAddressInfo info, bool isDefault);

        /// <summary>
        /// 获取服务器地址
        /// </summary>
        /// <returns></returns>
        DBAddressInfo getServerAddress();

        /// <summary>
        /// 查询NemoRoom的配置
        /// </summary>
        /// <returns></returns>
        DBNemoRoomConfig getNemoRoomConfig();

        /// <summary>
        /// 存储NemoRoom的配置信息
        /// </summary>
        /// <param name="config">NemoRoom的配置信息</param>
        /// <param name="waitDone">是否等待存储完成</param>
        void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false);
        #endregion

        #region 摄像头相关功能
        //摄像头预置位信息
        void clearCameraPreset();
        /// <summary>
        /// 删除摄像机预置位置
        /// </summary>
        /// <param name="location">资源位置</param>
        /// <param name="index">预置位号</param>
        void delCameraPreSet(String location, int index);
        /// <summary>
        /// 存储摄像机预置位信息
        /// </summary>
        /// <param name="location">资源位置</param>
        /// <param name="index">预置位号</param>
        /// <param name="config">摄像机预置位信息</param>
        void updateCameraPreset(String location, int index, DBCameraPresetInfo config);
        /// <summary>
        /// 获取摄像机预置位信息
        /// </summary>
        /// <returns></returns>
        Dictionary<String, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict();
        //摄像机音频映射信息
        void clearAllCameraSetting();
        void delCameraSetting(String KeyId);
        void updateCameraSetting(DBCameraParamSettingInfo config);
        List<DBCameraParamSettingInfo> getAllCameraSetting();

        //摄像机动音轨切换参数
        void clearCameraAutoSwitchConfig();
        /// <summary>
        /// location and micChannel together name one entry. They correspond to the outer string key
        /// and inner int key of getCameraAutoSwitchDict.
        /// </summary>
        void delCameraAutoSwitch(String location, int micChannel);
        void updateCameraAutoSwitch(String location, int micChannel, DBCameraAutoSwitchInfo info);
        /// <summary>
        /// This has the same two-level shape as getCameraPresetDict, with the microphone channel
        /// number in place of the preset index.
        /// </summary>
        Dictionary<String, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict();
        #endregion

        #region 更新通知的floor号
        /// <summary>
        /// 更新通知的Floor号
        /// </summary>
        /// <param name="floor">Floor号</param>
        void updateNotificationFloor(long floor);

        /// <summary>
        /// 获取通知的Floor号
        /// </summary>
        /// <returns>返回Floor号（-1表示查询失败）</returns>
        long getNotificationFloor();
        #endregion

        #region 登录用户表操作
        /// <summary>
        /// 获取上次登录的用户列表
        /// 返回数据在callbacks.onDBGetLoginUserListResult()中传入
        /// </summary>
        void getLoginUserList();

        /// <summary>
        /// 获取上次登录的用户列表
        /// </summary>
        /// <returns>上次登录的用户列表</returns>
        List<DBLoginUserInfo> getLoginUserListSync();

        /// <summary>
        /// 更新登录的用户消息（该函数后台处理，不返回结果）
        /// </summary>
        /// <param name="userInfo">登录的用户信息</param>
        void updateLoginUser(DBLoginUserInfo userInfo);

        /// <summary>
        /// 删除登录用户（该函数后台处理，不返回结果）
        /// </summary>
        /// <param name="userID"></param>
        void deleteLoginUser(String userID);

        /// <summary>
        /// 清理所有登录用户记录（该函数后台处理，不返回结果）
        /// </summary>
        void clearAllLoginUser();

        /// <summary>
        /// 获取登录的用户信息
        /// 返回数据在callbacks.onDBGetLoginUserResult()中传入
        /// </summary>
        /// <param name="userID">登录的账号</param>
        void getLoginUser(String userID);
        #endregion

        #region 呼叫记录表操作
        /// <summary>
        /// 获取指定用户的呼叫记录
        /// 返回数据在callbacks.onDBGetCallRecordInfoListResult()中传入
        /// </summary>
        /// <param name="userID">查询的用户的账号</param>
        void getCallRecordInfoList(String userID);

        /// <summary>
        /// 更新呼叫记录信息
        /// </summary>
        /// <param name="callInfo">更新的呼叫信息</param>
        void updateCallRecordInfo(DBCallRecordInfo callInfo);

        /// <summary>
        /// 删除呼叫记录
        /// </summary>
        /// <param name="recordID"></param>
        void deleteCallRecordInfo(String recordID);

        /// <summary>
        /// 清理指定用户的呼叫记录
        /// </summary>
        /// <param name="userID"></param>
        void clearCallRecordInfoByUser(String userID);

        /// <summary>
        /// 清理所有的呼叫记录
        /// </summary>
        void clearAllCallRecordInfo(bool waitDone = false);
        #endregion

        #region 日程表操作
        /// <summary>
        /// 查询日程信息是否存在
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool hasScheduleById(String id);

        /// <summary>
        /// 获取指定年周的召开会议日程表
        /// </summary>
        /// <param name="yearWeek"></param>
        void getScheduleInfoList(string yearWeek);

        /// <summary>
        /// 更新日程信息
        /// </summary>
        /// <param name="scheduleInfo"></param>
        void updateScheduleInfo(DBScheduleInfo scheduleInfo);

        /// <summary>
        /// 删除指定日程
        /// </summary>
        /// <param name="id"></param>
        void deleteScheduleInfo(String id);
        #endregion

        /// <summary>
        /// getCustomerConfig reads this back as a plain string, not as DBCustomerInfo, so callers
        /// get a different shape than they wrote.
        /// </summary>
        void updateCustomerConfig(DBCustomerInfo info);
        string getCustomerConfig();

        #region 自动回呼
        /// <summary>
        /// Optional defaults on an interface are applied at the call site from the caller's static
        /// type. A call made through IDatabaseMgr gets false here even if an implementing class
        /// declares another default. The same holds for every optional parameter in this interface.
        /// </summary>
        void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false);
        DBAutoRecallInfo getAutoRecallInfo();
        #endregion

        #region 服务端路由
        /// <summary>
        /// isDefault follows the same call-site default rule described at updateAutoRecallInfo.
        /// </summary>
        void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false);
        DBServerRouteConfig getServerRouteInfo();
        void deleteServerRouteInfo();
        #endregion

        #region 通用字符串
        /// <summary>
        /// Values are stored and returned as strings, so numbers or flags kept here are converted
        /// by the caller both ways.
        /// </summary>
        void updateCommonStringInfo(string key, string value, bool isRestoreOp = false);
        string getCommonStringInfo(string key, bool isRestoreOp = false);
        #endregion


        #endregion

        #region 通讯录数据库操作
        /// <summary>
        /// Hidden endpoints come back in the same ContactItemVo form as the paging methods below.
        /// </summary>
        List <ContactItemVo> GetContactAllHidedEndpoints();

        /// <summary>
        /// Members, departments, groups and rooms each have their own writer, so refreshing the
        /// whole directory takes all four calls.
        /// </summary>
        void UpdateContactMembers(List<ContactMemberTable> infos);
        void UpdateContactDepartments(List<DepartmentTable> infos);
        void UpdateContactGroups(List<GroupTable> infos);
        void UpdateContactRooms(List<RoomTable> infos);

        /// <summary>
        /// 通过uid获取常用部门字符串表达式
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string GetDepartmentsStringByUid(string uid);

        /// <summary>
        /// 获取通讯录分页显示数据
        /// </summary>
        /// <param name="dId">部门节点id，-1表示直属部门，0表示root根节点</param>
        /// <param name="PageIndex">第几页（每页100条）</param>
        /// <returns></returns>
        List<ContactItemVo> GetContactMainListData(int dId = 0, int PageIndex = 0);
        /// <summary>
        /// dId and PageIndex default to 0 here, the same as in GetContactMainListData. PageIndex
        /// counts from 0, so at 100 rows per page, page 2 covers rows 200 to 299.
        /// </summary>
        List<ContactItemVo> GetContactMainListDataEx(string orderFirst, int dId = 0, int PageIndex = 0);

        /// <summary>
        /// 清理本页数据库资源
        /// </summary>
        void ClearCurContactPageResource();

        /// <summary>
        /// 支持日志搜索和条件搜索分页显示
        /// </summary>
        /// <param name="key">搜索关键字</param>
        /// <param name="pageIndex">第几页数据</param>
        /// <param name="pageNum">每页数据包含的条目</param>
        /// <returns></returns>
        List<ContactItemVo> GetContactPage4Search(string key,int pageIndex, int pageNum = 100);

        /// <summary>
        /// 获取会议节点（双击组节点才开始调用，加载该节点子数据）
        /// </summary>
        /// <returns></returns>
        List<ContactItemVo> GetContactGroup();

        /// <summary>
        /// 获取会议室节点（双击组节点才开始调用，加载该节点子数据）
        /// </summary>
        /// <returns></returns>
        List<ContactItemVo> GetContactRooms();

        /// <summary>
        /// 获取指定会议的成员信息
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        List<ContactItemVo> GetContactGroupMember(string groupId);

        /// <summary>
        /// This covers all contact tables at once, while the update methods above each touch a
        /// single table.
        /// </summary>
        void ResetAllContactDB();
        #endregion

        #region 与配对相关的数据存储
        /// <summary>
        /// The paired device address is a bare string, and this signature enforces no format on it.
        /// </summary>
        void updatePairDeviceAddr(string sAddr);
        string getPairDeviceAddr();
        #endregion

        #region 扫码登录信息
        /// <summary>
        /// This returns a string, while updateQRloginConfig takes DBQRloginConfig, so what comes
        /// back is not the object that was written.
        /// </summary>
        string GetQRloginConfigr();
        /// <summary>
        /// isDefault follows the same call-site default rule described at updateAutoRecallInfo.
        /// </summary>
        void updateQRloginConfig(DBQRloginConfig config, bool isDefault = false);
        #endregion

        #region 域名信息存储
        void UpdateEnterpriseDomain(DBEnterpriseDomain domain);
        DBEnterpriseDomain GetEnterpriseDomain();
        #endregion

        #region 开关mic进会提示音
        //获取该开关
        bool GetEnteringTone();
        //设置该开关0关闭，1打开
        void UpdateEnteringTone(bool flag);
        #endregion

        #region 每个账号对应的日志打点数据

        /// <summary>
        /// There is a getter and an adder but no single-user removal in this interface.
        /// </summary>
        bool getUserFirstExperience(string userid);

        void AddUserFirstExperience(String userid);

        /// <summary>
        /// This takes the same username and pwd pair that updateOrAddUserAutoLoginInfo is called
        /// with.
        /// </summary>
        UserLoginAutoInfo getUserAutoLoginInfo(String username, String pwd);
        void updateOrAddUserAutoLoginInfo(String username, String pwd,DateTime startTime,String loginResponseInfo);

        /// <summary>
        /// This removes the auto-login records of every user, not of a single one.
        /// </summary>
        void DelteAllUserLoginAutoInfo();
        #endregion

        #region 批注隐私模式
        /// <summary>
        /// 获取批注的文本信息
        /// </summary>
        /// <returns></returns>
        string getDbAnnotateInfo();

        /// <summary>
        /// 更新批注的文本信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isDefault"></param>
        void UpdateAnnotateInfo(string info, bool isDefault = false);
        #endregion
    }
}
