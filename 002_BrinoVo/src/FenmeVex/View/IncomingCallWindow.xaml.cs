/*
 * Shows an incoming-call prompt whose data and actions live in IncomingCallViewModel, with the
 * window serving as that model's IIncomingCallView. The view model reports the user's choice
 * through RaiseCallResultEvent, which fires CallResultEvent, and closes the window through
 * CloseView; the window's own Closed event is passed on as OnViewClosed.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Main.Account;
using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using System;
using System.Windows;
using System.Windows.Input;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// IncomingCallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IncomingCallWindow : OWindow, IIncomingCallView
    {
        public IncomingCallWindow(CallUrlInfoResponse urlInfo)
        {
            // The view model receives the caller details and is set as DataContext before
            // InitializeComponent, so XAML bindings resolve against it as they are created.
            var viewModel = new IncomingCallViewModel(this);
            viewModel.SetCallerInfo(urlInfo);
            DataContext = viewModel;

            InitializeComponent();

            Closed += (s, e) =>
            {
                // Forwards every close, whether from CloseView or elsewhere, to OnViewClosed
                // subscribers.
                OnViewClosed?.Invoke(s, e);
            };
        }

        public event EventHandler OnViewClosed;

        #region UI
        /// <summary>
        /// 自定义窗口拖动
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //DragMove
                this.DragMove();
            }
        }


        #endregion

        #region IIncomingCallView
        /// <summary>
        /// 关闭视图
        /// </summary>
        public void CloseView()
        {
            this.Close();
        }

        /// <summary>
        /// 视图事件
        /// </summary>
        public event Action<IncomingCallResult> CallResultEvent;

        /// <summary>
        /// 触发事件
        /// </summary>
        public void RaiseCallResultEvent(IncomingCallResult result)
        {
            // Does nothing when no handler is subscribed.
            CallResultEvent?.Invoke(result);
        }
        #endregion


    }
}
