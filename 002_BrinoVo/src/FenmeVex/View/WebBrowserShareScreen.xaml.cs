/*
 * Page where the user types or picks a number from call history and starts a content-only share
 * call to it. Init binds the page to the main view model and asks the service for call history. A
 * click on the start button, or Enter in the window while the conference share-screen route is
 * active, runs StartShare, which debounces for two seconds and hands a prepared call to
 * CallService. The remaining handlers keep the view model's PopisOpend flag in step with the
 * history drop-down and position its popup relative to the combo box.
 */
using log4net;
using mshtml;
using FenmeVex.Service.Data;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.MainWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBrowserShareScreen.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserShareScreen : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserShareScreen).Name);

        private List<CallHistoryData> lstHistroy = new List<CallHistoryData>();


        public WebBrowserShareScreen()
        {
            InitializeComponent();

            this.Loaded += WebBorwerShareScreen_Loaded;
        }

        private Popup myPopup;

        /// <summary>
        /// Runs on Loaded; finds the popup named PopupCom inside the templated combo box, gives it
        /// the custom placement callback, then listens for keys on the hosting window.
        /// </summary>
        private void WebBorwerShareScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // -1 clears any selection so the editable text starts without a chosen entry.
            this.comboCallHistory.SelectedIndex = -1;

            //如何获取多层嵌入控件中的Popup
            myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            myPopup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopup);
            Window wd = Window.GetWindow(this);
            wd.KeyDown += Wd_KeyDown;


        }

        /// <summary>
        /// The key handler sits on the whole window, so Enter starts sharing only when the main
        /// window is on the conferences page and that page shows the share-screen view.
        /// </summary>
        private void Wd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.ConferencesPage)
                {
                    if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfShareScreen)
                    {
                        this.StartShare();
                    }
                }

            }
        }

        /// <summary>
        /// When no nemo service is available, no history request is made.
        /// </summary>
        public void Init()
        {
            this.DataContext = MainViewModel.GetInstance();
            INemoService nemoService = NemoServiceFactory.getNemoService();
            nemoService?.restGetCallHistory();
        }


        //不能自动更新下拉框列表
        private void StartShareContent_Click(object sender, RoutedEventArgs e)
        {
            this.StartShare();
        }
        private Boolean haveClick = false;
        /// <summary>
        /// haveClick blocks further starts for two seconds: it is set right away and cleared by the
        /// timer's first tick, which also stops the timer. The flag is set before the number check,
        /// so even an empty entry blocks a retry for that time.
        /// </summary>
        void StartShare()
        {
            if (!haveClick)
            {
                DispatcherTimer timer = new DispatcherTimer();       //创建   DispatcherTimer  类的对象
                timer.Interval = TimeSpan.FromSeconds(2);     //设置时间间隔为  2    秒
                timer.Start();
                haveClick = true;
                timer.Tick += delegate {
                    haveClick = false;
                    timer.Stop();
                };

                string calleeNumber = comboCallHistory.Text;
                // Whitespace is removed before dialing; text of only whitespace becomes empty and
                // returns without a call.
                calleeNumber = calleeNumber.RemoveWhitespace();
                if (calleeNumber.Equals("")) return;

                App.ShowToast(Res.GetString("PrepareMakecall"), 3000);

                UIPrepareMakeCallInfo callInfo = new UIPrepareMakeCallInfo
                {
                    DialNumber = calleeNumber,
                    DialType = UIDialType.ContentOnly,
                    CallSessionMode = UICallSessionMode.CallOnly,
                    AnonymousCall = false,
                    IsUserIdCall = false,
                    CallSource = ParticipateMeetingEnum.ContentOnly,
                    IsScheduledMeetingControl = false,
                };
                CallService.GetService().StartPrepareToMakeCall(callInfo);
            }
            
        }



        /// <summary>
        /// A non-null response clears the combo box selection; a null one changes nothing.
        /// </summary>
        public void onUpdateCallhistory(Object resp)
        {

            if (resp != null)
            {
                this.comboCallHistory.SelectedIndex = -1;
            }


        }

        private void comboCallHistory_TextChanged(object sender, RoutedEventArgs e)
        {
        }

        private void comboCallHistory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The popup's open state lives on the shared view model flag, which this click flips.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {

            MainViewModel.GetInstance().PopisOpend = !MainViewModel.GetInstance().PopisOpend;//点击引起呼出
        }

        private void ToggleButton_LostFocus(object sender, RoutedEventArgs e)
        {

            MainViewModel.GetInstance().PopisOpend = false; //失去焦点一定是关闭
        }

        private void cbobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //这是选中了plugout 一定是关闭
            MainViewModel.GetInstance().PopisOpend = false; //失去焦点一定是关闭
        }

        /// <summary>
        /// 下拉框关闭即失去焦点的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboCallHistory_DropDownClosed(object sender, EventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }

        /// <summary>
        /// Places the popup, taken as 360 wide, centred under the target, nudged 5 left and 32
        /// down, all adjusted by the system DPI factor. E.g. at factor 1 and a target 400 wide: x =
        /// (400 - 360) / 2 - 5 = 15, y = 32. Both placements use the same point and differ only in
        /// primary axis; WPF tries them in array order.
        /// </summary>
        public CustomPopupPlacement[] placePopup(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            double popupWidth = 360;

            double factor = AppUtils.GetSystemScale();

            Point targetPoint = new Point((targetSize.Width / factor - popupWidth) / 2, 32 * factor);
            targetPoint.Offset(-5 * factor, 0);
            //这里算应该的上部位移


            CustomPopupPlacement placement1 = new CustomPopupPlacement(targetPoint, PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placement2 = new CustomPopupPlacement(targetPoint, PopupPrimaryAxis.Horizontal);
            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[] { placement1, placement2 };

            return ttplaces;

        }
        /// <summary>
        /// Makes the popup follow the window when it moves: each LocationChanged moves
        /// HorizontalOffset away and back, which makes WPF recompute the popup's position.
        /// </summary>
        public void OnLocationChanged()
        {
            DependencyObject temp = comboCallHistory;//必须提前知道父控件



            myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            Window wd = Window.GetWindow(temp);

            if (wd != null)
            {
                wd.LocationChanged += ((object sender, EventArgs args) =>
                {
                    double offset = myPopup.HorizontalOffset;
                    myPopup.HorizontalOffset = offset + 1;//这里是重新变化一下
                    myPopup.HorizontalOffset = offset;
                });
            }
        }

        private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the editable text closes the popup through the view model flag.
        /// </summary>
        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }
    }
}
