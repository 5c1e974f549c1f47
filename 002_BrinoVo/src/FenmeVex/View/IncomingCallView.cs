/*
 * Callers close the view, watch OnViewClosed for the real close, and report Answer or Reject
 * through RaiseCallResultEvent.
 */
using System;

using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel;
namespace FenmeVex.View
{
    public interface IIncomingCallView
    {
        void CloseView();

        /// <summary>
        /// 在主窗口中隐藏自己(通过置DataContext为null)后，为了在dataTemplate中弹框然后被真正关闭,需要这样一个事件供外部使用
        /// </summary>
        event EventHandler OnViewClosed;

        void RaiseCallResultEvent(IncomingCallResult result);
    }
}
