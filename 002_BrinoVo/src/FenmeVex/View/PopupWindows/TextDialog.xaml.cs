/*
 * Reusable dialog with a title bar, minimize and close buttons, and left and right buttons, each
 * reported through an Action event. Every button click closes the window first and then raises its
 * own event. The Close override marks the close as normal, so the Closed handler raises
 * CloseAction only when the window closes some other way, such as a system close. The dialog is
 * its own DataContext.
 */
using Log = log4net.LogManager;
using log4net;
using FenmeVex;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WindowHelper = FenmeVex.View.WindowHelper;
using UICommons.Base;
using FenmeVex.Controls;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using UICommons.KeyMap;
using FenmeVex.ViewModel.Data;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Call;
using System.Web;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using System.Windows.Controls;
using FenmeVex.View.Call;
using UICommons.Base.misc;
using FenmeVex.Model.Call;
using FenmeVex.Model;
using static UICommons.Base.Win32;

namespace FenmeVex.View.PopupWindows
{
    public partial class TextDialog : OWindow
    {
        /// <summary>
        /// Set by the Close override and read in the Closed handler so that CloseAction is not
        /// raised twice.
        /// </summary>
        private bool isNormalClose;

        /// <summary>
        /// Defaults to true; when false, dragging the title bar does not move the window.
        /// </summary>
        public bool IsCanMoveWindow { get; set; } = true;

        #region 触发事件

        //最小化事件
        public event Action MinAction;

        //关闭事件
        public event Action CloseAction;

        //左侧按钮事件
        public event Action LeftButtonAction;

        //右侧按钮事件
        public event Action RightButtonAction;

        #endregion

        public TextDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        //标题栏拖动窗口
        private void MenuBorder_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsCanMoveWindow)
            {
                DragMove();
            }
        }

        #region 触发事件对应的响应函数

        //最小化按钮点击事件
        private void MinButton_OnClick(object sender, RoutedEventArgs e)
        {
            MinAction?.Invoke();
        }

        //关闭按钮点击事件
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Close sets the normal-close flag first, so CloseAction is raised here only once and
            // not again from the Closed handler.
            Close();
            CloseAction?.Invoke();
        }

        //左侧按钮点击事件
        private void LeftBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            LeftButtonAction?.Invoke();
        }

        //选取按钮点击事件
        private void RightBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Raises only RightButtonAction; CloseAction is not raised for a button close.
            Close();
            RightButtonAction?.Invoke();
        }

        #endregion

        /// <summary>
        /// Every code path that calls Close on the dialog, including DialogManager, suppresses
        /// CloseAction by setting this flag.
        /// </summary>
        public override void Close()
        {
            isNormalClose = true;
            base.Close();
        }

        //非按钮关闭时触发关闭事件
        private void TextDialog_OnClosed(object sender, EventArgs e)
        {
            if (!isNormalClose)
            {
                CloseAction?.Invoke();
            }
        }
    }
}
