/*
 * Popup with one action button: clicking it runs the caller-assigned OperateAction and then closes
 * the window.
 */
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View.Call.UserInteract
{
    /// <summary>
    /// InteractStateBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InteractStateBarWindow : OWindow
    {
        /// <summary>
        /// 点击操作按钮时执行的操作
        /// </summary>
        public System.Action OperateAction;

        public InteractStateBarWindow()
        {
            InitializeComponent();
        }

        #region UI事件
        /// <summary>
        /// 操作按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OperateBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The action runs before Close, so it still sees the window open. If no action is
            // assigned, the click only closes the window.
            OperateAction?.Invoke();
            Close();
        }
        #endregion
    }
}
