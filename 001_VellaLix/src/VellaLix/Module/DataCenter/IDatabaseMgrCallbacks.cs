using VellaLix.Service.Types;
using System.Collections.Generic;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// Receives the results of the IDatabaseMgr getters that return void. Each callback gets the
    /// whole list or record in one call.
    /// </summary>
    public interface IDatabaseMgrCallbacks
    {
        /// <summary>
        /// 获取登录用户的账号
        /// </summary>
        /// <param name="userList"></param>
        void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList);

        /// <summary>
        /// 获取登录用户的消息
        /// </summary>
        /// <param name="userInfo"></param>
        void onDBGetLoginUserResult(DBLoginUserInfo userInfo);

        /// <summary>
        /// 获取呼叫消息
        /// </summary>
        /// <param name="callRecordList"></param>
        void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList);

        #region 日程表相关
        /// <summary>
        /// 查询日程信息数据
        /// </summary>
        /// <param name="scheduleInfoList"></param>
        void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList);
        #endregion
    }
}
