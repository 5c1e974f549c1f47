/*
 * Extends ICallView with three more members: start a timer, apply a layout result element as
 * content video, and show the toolbar.
 */
using FenmeVex;
using WinXYSDK;

namespace FenmeVex.View
{
    /**
     *   @brief NemoLive视图接口
     */
    public interface IContentOnlyView : ICallView
    {
        /**
        * @brief 启动会控计时器
        */
        void StartTimer();

        #region NemoLive
        void SetContentVideoResource(UILayoutResultElementManaged info);
        void ShowToolBar();
        #endregion

    }
}
