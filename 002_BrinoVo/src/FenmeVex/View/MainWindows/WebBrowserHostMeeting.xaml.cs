/*
 * A page for starting a meeting. On load it requests call history, clears the history combo, finds
 * the popup named PopupCom and gives it custom placement, and shows the user's display name and
 * cloud meeting number. Two paths reach HostMeeting. The host button uses the user's own number.
 * The share path uses the combo text with whitespace removed, behind a two-second click guard. The
 * popup's open state is the single PopisOpend flag in MainViewModel, toggled by the button and
 * cleared by focus loss, selection or dropdown close. OnLocationChanged must be called once the
 * page sits in a window to keep the popup tracking window moves.
 */
using log4net;
using FenmeVex.Service.Data;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace FenmeVex.View.MainWindows
{
    public partial class WebBrowserHostMeeting : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserHostMeeting).Name);
        private Popup myPopup;
        /// <summary>
        /// Debounce flag, true for two seconds after HostMeeting_Click accepts a click.
        /// </summary>
        private bool haveClick = false;
        public WebBrowserHostMeeting()
        {
            InitializeComponent();
            Loaded += WebBrowserHostMeeting_Loaded;
        }

        private void WebBrowserHostMeeting_Loaded(object sender, RoutedEventArgs e)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetCallHistory();
            // Setting -1 clears the selection so the combo starts with no history entry chosen.
            comboCallHistory.SelectedIndex = -1;
	    myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            // placePopup decides where the popup appears relative to its target. The lookup
            // assumes the popup exists, since myPopup is used without a null check.
            myPopup.CustomPopupPlacementCallback = placePopup;
            Window wMain = Window.GetWindow(this);
            tbDisplayname.Text = AccountService.GetService()?.MyCloudMeetingRoom.displayName;
            tbNumber.Text = AccountService.GetService().MyCloudMeetingNumber;
        }


        private void HostMeeting_Click(object sender, RoutedEventArgs e)
        {
            // A click within two seconds of an accepted one is ignored. The flag is set before the
            // empty-number check, so a click with blank text still starts the two-second window.
            if (!haveClick)
            {
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(2)//间隔
                };
                timer.Start();
                haveClick = true;
                // Tick clears the flag and stops the timer, so it fires once. Attaching the
                // handler after Start is fine because the first tick comes only after the
                // interval.
                timer.Tick += delegate { haveClick = false; timer.Stop(); };

                string shareNumber = comboCallHistory.Text;
                shareNumber = shareNumber.RemoveWhitespace();
                // Text that is empty after whitespace removal ends the click without placing a
                // call.
                if (string.IsNullOrEmpty(shareNumber)) return;
                log.Info($"HostMeeting_Click--Share Number:{shareNumber}");
                HostMeeting(shareNumber);
            }
        }

        private void HostBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the share path, this has no click guard and no empty-number check.
            HostMeeting(AccountService.GetService().MyCloudMeetingNumber);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Every handler below writes this one shared flag rather than the popup directly.
            MainViewModel.GetInstance().PopisOpend = !MainViewModel.GetInstance().PopisOpend;
        } 
        private void ToggleButton_LostFocus(object sender, RoutedEventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }

        private void cbobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }

       

        private void comboCallHistory_DropDownClosed(object sender, EventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }

        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MainViewModel.GetInstance().PopisOpend = false;
        }

        public CustomPopupPlacement[] placePopup(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            double width = 472;
            double scale = AppUtils.GetSystemScale();
            // The popup width is fixed at 472 and centred on the target, then shifted 5*scale
            // left. With target width 600 and scale 1, X=(600-472)/2-5=59 and Y=32. With scale
            // 1.5, X=(400-472)/2-7.5=-43.5 and Y=48. popupSize is not used.
            Point point = new Point((targetSize.Width / scale - width) / 2,32 * scale);
            point.Offset(-5 * scale, 0);
            point.X = point.X ;
            // Both placements share the same point and differ only in primary axis, which WPF
            // consults when the popup must be moved to stay on screen.
            CustomPopupPlacement placement1 = new CustomPopupPlacement(point, System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placement2 = new CustomPopupPlacement(point, System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { placement1, placement2 };
        }

        public void OnLocationChanged()
        {
            DependencyObject dependency = comboCallHistory;
            myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            Window window = Window.GetWindow(dependency);
            if (window != null)
            {
                // Each call adds another handler, and nothing is added if the page is not yet in a
                // window.
                window.LocationChanged += (sender, args) =>
                {
                    double offset = myPopup.HorizontalOffset;
                    // Nudging HorizontalOffset by 1 and back makes WPF recompute the popup
                    // position, so it follows the moved window.
                    myPopup.HorizontalOffset = offset + 1;
                    myPopup.HorizontalOffset = offset;
                };
            }
        }

        private void HostMeeting(string shareNumber)
        {
            log.Info($"prepare HostMeeting Number:{shareNumber}");
            // The toast shows for 3000 ms while the call is prepared.
            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
            // Dials through the meeting-manager path as a plain call-only join: not anonymous, not
            // by user id, and not scheduled-meeting control.
            UIPrepareMakeCallInfo uiMakeInfo = new UIPrepareMakeCallInfo
            {
                DialNumber = shareNumber,
                DialType = UIDialType.MeetingMgr,
                CallSource = ParticipateMeetingEnum.JoinMeeting,
                CallSessionMode = UICallSessionMode.CallOnly,
                AnonymousCall = false,
                IsUserIdCall = false,
                IsScheduledMeetingControl = false
            };
            CallService.GetService().StartPrepareToMakeCall(uiMakeInfo);
        }
    }
}
