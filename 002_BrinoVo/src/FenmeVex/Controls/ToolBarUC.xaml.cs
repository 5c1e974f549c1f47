/*
 * A WPF toolbar control that starts hidden and, once loaded, rearranges its grid columns and
 * buttons into one of two layouts chosen by its Tag before showing itself. Tag "1" selects the
 * narrower content-only layout; any other value selects the call layout. The constructor also
 * hides column c4 for anonymous logins and collapses the pause button. Mouse entry and exit on the
 * whole control are passed on to optional caller-supplied delegates, while hovering over bdLeft is
 * tracked in MouseInLeft. The "More" toggle opens the PopMore popup, and HidePop closes it.
 */
using log4net;
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;

namespace FenmeVex.Controls
{
    /// <summary>
    /// ToolBarUC.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBarUC : UserControl
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("ToolBarUC");

        /// <summary>
        /// 鼠标移入移出回调通知
        /// </summary>
        public delegate void Delegate_MouseEnterCB(object sender, MouseEventArgs e);
        public delegate void Delegate_MouseLeaveCB(object sender, MouseEventArgs e);
        /// <summary>
        /// Optional listeners set by the owner. When one is null, the matching mouse event is
        /// simply not forwarded.
        /// </summary>
        public Delegate_MouseEnterCB MouseEnterCB = null;
        public Delegate_MouseLeaveCB MouseLeaveCB = null;

        public bool MouseInLeft { get; set; }

        public ToolBarUC()
        {
            InitializeComponent();

            // The control stays hidden until UserControl_Loaded has applied a layout and made it
            // Visible.
            this.Visibility = Visibility.Hidden;

            if (AccountService.GetService().AnonymousLogin)
            {
                // Giving c4 zero width hides whatever sits in that column while the account is
                // logged in anonymously.
                c4.Width = new GridLength(0);
            }

            // This starts with the pause button collapsed and the bottom-left corner of bdLeft
            // rounded.
            NeedPauseButton(false);
        }

        //更新暂停状态
        public delegate void Delegate_UpdatePauseState(bool isPaused);

        private bool isPauseShare = false;

        private string currentNumber = "";

        /// <summary>
        /// This passes straight through to btn_anotation, so it only works after
        /// InitializeComponent has created the button.
        /// </summary>
        public bool IsAnnotationEnabled
        {
            get { return btn_anotation.IsEnabled; }
            set { btn_anotation.IsEnabled = value; }
        }

        public void SetDataContext(System.ComponentModel.INotifyPropertyChanged viewModel)
        {
            this.DataContext = viewModel;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        public int shareCategory = -1;

        private void CommonButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Anotation_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each button moves one column to the right of its call-layout position, for example
        /// morebtn from 0 to 1 and the pause/resume buttons from 5 to 6. Width is fixed at 433, c0
        /// shrinks to 10 px, and c5 and c6 are set to zero width.
        /// </summary>
        public void SwitchContentOnlyLayout()
        {
            this.Width = 433;
            c0.Width = new GridLength(10, GridUnitType.Pixel);
            Grid.SetColumn(morebtn, 1);
            Grid.SetColumn(grid_MsgCount, 1);
            Grid.SetColumn(btn_anotation, 2);//设置位置
            grid_MsgCount.Margin = new Thickness(0, 3, 16, 0);
            Grid.SetColumn(Gd_MeetingMgrBtn, 3);
            Grid.SetColumn(MeetingMgrForbiddenBtn, 3);
            Grid.SetColumn(gr_peopleNum, 3);
            Grid.SetColumn(ContentNormalBtn, 4);
            Grid.SetColumn(ContentForbiddenBtn, 4);
            Grid.SetColumn(StartRecordBtn, 5);
            Grid.SetColumn(StartRecordForbiddenBtn, 5);
            Grid.SetColumn(StopRecordBtn, 5);
            Grid.SetColumn(StopRecordForbiddenBtn, 5);
            Grid.SetColumn(PauseRecordBtn, 6);
            Grid.SetColumn(ResumeRecordBtn, 6);
            // Columns 5 and 6 now hold the record and pause/resume buttons, so giving them zero
            // width hides those buttons in this layout.
            c5.Width = new GridLength(0, GridUnitType.Pixel);
            c6.Width = new GridLength(0, GridUnitType.Pixel);
            UnMute.Visibility = Visibility.Collapsed;
            Mute.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This undoes the content-only column shifts: width 505, c0, c5 and c6 back to equal star
        /// widths, and buttons in columns 0 to 5. The Mute and UnMute visibility is not changed
        /// here.
        /// </summary>
        public void SwitchCallLayout()
        {
            this.Width = 505;
            c0.Width = new GridLength(1, GridUnitType.Star);
            c5.Width = new GridLength(1, GridUnitType.Star);
            c6.Width = new GridLength(1, GridUnitType.Star);
            Grid.SetColumn(morebtn, 0);//设置位置
            Grid.SetColumn(grid_MsgCount, 0);//设置位置
            Grid.SetColumn(btn_anotation, 1);//设置位置
            grid_MsgCount.Margin = new Thickness(0, 3, 0, 0);
            Grid.SetColumn(Gd_MeetingMgrBtn, 2);
            Grid.SetColumn(MeetingMgrForbiddenBtn, 2);
            Grid.SetColumn(gr_peopleNum, 2);
            Grid.SetColumn(ContentNormalBtn, 3);
            Grid.SetColumn(ContentForbiddenBtn, 3);
            Grid.SetColumn(StartRecordBtn, 4);
            Grid.SetColumn(StartRecordForbiddenBtn, 4);
            Grid.SetColumn(StopRecordBtn, 4);
            Grid.SetColumn(StopRecordForbiddenBtn, 4);
            Grid.SetColumn(PauseRecordBtn, 5);
            Grid.SetColumn(ResumeRecordBtn, 5);
        }
        /// <summary>
        /// 显示/隐藏录制的暂停、恢复按钮
        /// </summary>
        /// <param name="isNeeded"></param>
        public void NeedPauseButton(bool isNeeded)
        {
            // The CornerRadius order is top-left, top-right, bottom-right, bottom-left. When the
            // pause button is shown, square corners let bdLeft join it; otherwise only the
            // bottom-left corner is rounded by 5.
            if (isNeeded)
            {
                btnPause.Visibility = Visibility.Visible;
                bdLeft.CornerRadius = new CornerRadius(0, 0, 0, 0);
            }
            else
            {
                btnPause.Visibility = Visibility.Collapsed;
                bdLeft.CornerRadius = new CornerRadius(0, 0, 0, 5);
            }
        }

        public void DisplayAnotation(bool b)
        {
            // The annotation button sits in column 2 in the content-only layout and in column 1 in
            // the call layout, so the column being resized follows the same Tag test that
            // UserControl_Loaded uses.
            if (this.Tag.Equals("1"))
            {
                if (b == true)
                {
                    c2.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    c2.Width = new GridLength(0, GridUnitType.Pixel);
                }
            }
            else
            {
                if (b == true)
                {
                    c1.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    c1.Width = new GridLength(0, GridUnitType.Pixel);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Tag.Equals("1"))
            {
                SwitchContentOnlyLayout();
            }
            else
            {
                SwitchCallLayout();
            }
            this.Visibility = Visibility.Visible;
        }

        public void HidePop()
        {
            // Calling this when the popup is already closed does nothing.
            if (PopMore.IsOpen == true)
            {
                PopMore.IsOpen = false;
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        private void checkMouseEnterinBorder()
        {
            // Enter and leave both recheck bdLeft.IsMouseOver instead of trusting which event
            // fired, so MouseInLeft always matches the current hover state.
            if (bdLeft.IsMouseOver)
            {
                MouseInLeft = true;
            }
            else if (!bdLeft.IsMouseOver)
            {
                MouseInLeft = false;
            }
        }

        public void btnPause_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Resume()
        {
        }

        public void SwitchContentShareState(bool bPause)
        {
        }

        public void Reset()
        {
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MouseEnterCB != null)
                MouseEnterCB(sender, e);
            // The event is left unmarked as handled after forwarding it.
            e.Handled = false;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MouseLeaveCB != null)
                MouseLeaveCB(sender, e);

            e.Handled = false;
        }

        private void Morebtn_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checking morebtn only opens the popup; it is closed elsewhere through HidePop.
            PopMore.IsOpen = true;
        }
    }
}
