#region

using FenmeVex.View;

#endregion

namespace FenmeVex.ViewModel.Call.MgmtInteract
{
    /*
    *   @brief 会管视图接口
    */
    public interface MeetingMgrView : IBaseWindowView
    {
        /**
         * @methord void CloseMeetingMgrWeb();
         * @brief 关闭会议管理窗口
         */
        void CloseMeetingMgrWeb();
    }
}
