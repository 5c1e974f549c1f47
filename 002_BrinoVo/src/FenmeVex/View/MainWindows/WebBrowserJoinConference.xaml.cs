/*
 * A WPF page for joining a conference by a typed number, a call-history entry, the scheduled
 * meeting or the user's own cloud meeting number. Typing stores the text in the shared
 * MainViewModel, picks a single matching history entry and highlights the matched text in the
 * visible list rows. Enter, the buttons, list clicks and double-clicks all end in
 * joinMeetingStart. It ignores repeat calls for two seconds, resolves the number and the mute
 * flags, then passes a UIPrepareMakeCallInfo to CallService. The mute checkboxes are kept in step
 * with CallService's InCallMicMute and InCallVideoMute, which the first-join default mic/camera
 * prompt reads.
 */
using log4net;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using FenmeVex.ViewModel;
using VellaLix.Service.Types;
using VellaLix.Utils;
using FenmeVex.Service.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using FenmeVex.View.Utils;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using FenmeVex.View.PopupWindows;
using System.Windows.Controls.Primitives;
using FenmeVex.View.MainWindows;
using static FenmeVex.AppUIState;
using System.Diagnostics;
using System.Web;

namespace FenmeVex.View.MainWindows
{
    public static class StringExtended
    {
        /// <summary>
        /// Drops every character for which Char.IsWhiteSpace is true, including tabs and line
        /// breaks, so "800 123\t4" becomes "8001234"; null and empty input come back unchanged.
        /// </summary>
        public static string RemoveWhitespace(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            return new string(input.ToCharArray().
                Where(c => !Char.IsWhiteSpace(c)).ToArray());
        }
    }
    public partial class WebBrowserJoinConference : Page
    {
        /// <summary>
        /// Selection brush captured on load, so TextChanged can restore it after nulling the brush
        /// for empty input.
        /// </summary>
        private Brush defaultSelectionBrush = null;

        static readonly ILog log = LogManager.GetLogger("WebBrowserJoinConference");
        /// <summary>
        /// Debounce flag for joinMeetingStart; it is set on entry and cleared by a two-second
        /// DispatcherTimer, so presses inside that window do nothing.
        /// </summary>
        private bool haveClick = false;

        /// <summary>
        /// True only between preview mouse-down and mouse-up on the history list; TextChanged reads
        /// it to skip re-filtering while a row is being clicked.
        /// </summary>
        private bool isInclick = false;

        public WebBrowserJoinConference()
        {
            InitializeComponent();
            Loaded += WebBorwerJoinConference_Loaded;

        }

        /// <summary>
        /// Refreshes call history, hooks Enter on the host window, captures the input's default
        /// selection brush and requests the meeting schedule with the current time as a Unix
        /// timestamp, then loads the mute defaults.
        /// </summary>
        private void WebBorwerJoinConference_Loaded(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService()?.restGetCallHistory();
            Window window = Window.GetWindow(this);
            window.KeyDown += HandleKeyPress;

            defaultSelectionBrush = InputNumber.SelectionBrush;
            log.Info(String.Format("WebBorwerJoinConference_Loaded,defaultSelectionBrush value:{0}", defaultSelectionBrush));

            double currentTime = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
            CallService.GetService().GetmeetingSchduler(currentTime);
            InitAudioVideoSetting();
        }

        /// <summary>
        /// Reads the stored defaults for the logged-in identity and copies them into CallService
        /// and both checkboxes, so a checked box means that device starts muted.
        /// </summary>
        public void InitAudioVideoSetting()
        {
            LocalAppSetting audioVideoSettings = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);

            CallService.GetService().InCallVideoMute = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableCamera;
            CallService.GetService().InCallMicMute = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableMic;
            cb_joinCloseCamera.IsChecked = CallService.GetService().InCallVideoMute;
            cb_joinMute.IsChecked = CallService.GetService().InCallMicMute;
        }

        /// <summary>
        /// Enter starts a join only while the main window shows the conferences page and that page
        /// is on ConfAddPage; unlike the join button and list paths, it does not check for the
        /// default mic/camera prompt.
        /// </summary>
        private void HandleKeyPress(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                {
                    if (FenmeVex.AppUIState.getIntance().MainWindowLabel == FenmeVex.ViewModel.MainWindowRoute.ConferencesPage )
                    {
                        if (FenmeVex.AppUIState.getIntance().ConfPageLabel == FenmeVex.ViewModel.ConfPageRoute.ConfAddPage)
                        {
                            bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
                            bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
                            joinMeetingStart(micMute: enableMic, videoMute: enableCamera);
                        }
                    }
                }
            }
        }

        public void refreshWebBrowser()
        {
        }

        /// <summary>
        /// Sets SelectHistory only when exactly one history entry contains the text and an entry
        /// equals it exactly. With numbers "1001" and "10012", typing "1001" finds an exact match,
        /// but two entries contain it, so the selection is cleared; typing "10012" selects that
        /// entry. Empty text leaves the selection as it is.
        /// </summary>
        private void CheckEmptyString(string tempNumber)
        {

            if (!string.IsNullOrEmpty(tempNumber))
            {
                CallHistoryData num = MainViewModel.GetInstance().CallHistoryInfo?
                    .Where(r => (r.number != null && r.number.Equals(tempNumber))
                    || (r.displayName != null && r.displayName.Equals(tempNumber)))
                    .FirstOrDefault();
                IEnumerable<CallHistoryData> rs =
                    MainViewModel.GetInstance().CallHistoryInfo?.Where(r => (r.number != null && r.number.Contains(tempNumber)) 
                    || (r.displayName != null && r.displayName.Contains(tempNumber)));
                if (rs != null && rs.Count() == 1 && num != null)
                {
                        MainViewModel.GetInstance().SelectHistory = num;
                    
                }
                else
                {
                    MainViewModel.GetInstance().SelectHistory = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds each TextBlock as grey text around a blue run at the first case-insensitive
        /// match. For text "8001234" and "123", the index is 3, giving runs "800", "123" and "4".
        /// An empty search string gives index 0, so the whole text becomes one grey run. The work
        /// is queued on the application dispatcher, so it runs after the caller returns.
        /// </summary>
        private static void SetTextColor(string tempNumber, List<TextBlock> listTextBlock)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var LightBlueHex = "#3876FF";
                var LightBlueColor = (Color)ColorConverter.ConvertFromString(LightBlueHex);
                var LightBlueBrush = new SolidColorBrush(LightBlueColor);

                var GreyHex = "#1B1B00";
                var GreyColor = (Color)ColorConverter.ConvertFromString(GreyHex);
                var GreyBrush = new SolidColorBrush(GreyColor);
                
                foreach (var textBlock in listTextBlock)
                {
                    var runValue = textBlock.Text;
                    textBlock.Inlines.Clear();
                    int startValueIndex = runValue.ToLower().IndexOf(tempNumber.ToLower());
                    string hitValue = runValue.Substring(startValueIndex, tempNumber.Length);
                    Run highlightRun = new Run(tempNumber) { Foreground =  LightBlueBrush};
                    if (startValueIndex == 0)
                    {
                        textBlock.Inlines.Add(highlightRun);
                        // Length of the tail after the match; with index 3 and length 3 in a
                        // seven-character text this is 1.
                        int requireStringLength = runValue.Length - (startValueIndex + tempNumber.Length);
                        string afterHitvalue = runValue.Substring(startValueIndex + tempNumber.Length, requireStringLength);
                        textBlock.Inlines.Add(new Run(afterHitvalue) { Foreground = GreyBrush });
                    }
                    else
                    {
                        string beforeHitvalue = runValue.Substring(0, startValueIndex);
                        textBlock.Inlines.Add(new Run(beforeHitvalue) { Foreground = GreyBrush });
                        textBlock.Inlines.Add(highlightRun);
                        int requireStringLength = runValue.Length - (startValueIndex + tempNumber.Length);
                        string afterHitvalue = runValue.Substring(startValueIndex + tempNumber.Length, requireStringLength);
                        textBlock.Inlines.Add(new Run (afterHitvalue) { Foreground = GreyBrush });
                    }
                }
            }));
        }

        /// <summary>
        /// Collects the display-name and number TextBlocks and passes an empty search string to
        /// SetTextColor, which turns the whole text grey and removes earlier highlights.
        /// </summary>
        private void ClearHitvalueColor()
        {
            List<TextBlock> listDisPlayName = AppUtils.FindChild<TextBlock>(this, "tbDisplayname");
            listDisPlayName.AddRange(AppUtils.FindChild<TextBlock>(this, "tbNumber"));

            if (listDisPlayName?.Count > 0)
            {
                var GreyHex = "#393946";
                var GreyColor = (Color)ColorConverter.ConvertFromString(GreyHex);
                var GreyBrush = new SolidColorBrush(GreyColor);
                SetTextColor("", listDisPlayName);
            }
        }

        private void ListBox_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// A double-click on a list item first shows the default mic/camera prompt if it is needed.
        /// The prompt's callback then makes the call, so this path returns without joining.
        /// </summary>
        private void HandleListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {

            if (IsNeedPopupSetDefaultMicCameraHint() == true)
            {
                ShowSetDefaultMicCameraWindow();
                return;
            }

            bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
            bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
            // only doubleclick on item can active the call.
            joinMeetingStart(micMute: enableMic, videoMute: enableCamera);
        }

        private void cb_joinMute_Click(object sender, RoutedEventArgs e)
        {
            CallService.GetService().InCallMicMute = this.cb_joinMute?.IsChecked ?? false;
        }

        private void cb_joinCloseCamera_Click(object sender, RoutedEventArgs e)
        {
            bool enable = this.cb_joinCloseCamera?.IsChecked ?? false;
            CallService.GetService().InCallVideoMute = enable;
        }

        /// <summary>
        /// Clears the history selection so that joinMeetingStart dials the typed JoinMeetingNumber
        /// and not an entry picked earlier.
        /// </summary>
        private void btnjoinMeeeting_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.GetInstance().SelectHistory = null;
            if (IsNeedPopupSetDefaultMicCameraHint() == true)
            {
                ShowSetDefaultMicCameraWindow();
                return;
            }

            bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
            bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
            joinMeetingStart(micMute: enableMic, videoMute: enableCamera);
        }

        /// <summary>
        /// True only when the prompt has not been shown before, no default mute is stored for
        /// camera or mic, and the user has muted the mic or the camera for this call.
        /// </summary>
        public bool IsNeedPopupSetDefaultMicCameraHint()
        {
            LocalAppSetting audioVideoSettings = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);
            bool isSettingPromptShown = audioVideoSettings.DefaultMicCameraConfig.IsShownSetDefaultBeforeMeeting;
            bool isCameraDisabled = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableCamera;
            bool isMicDisabled = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableMic;
            

            if (isSettingPromptShown == true)
            {
                //has shown the window, do not show
                return false;
            }
            else if (isCameraDisabled == true || isMicDisabled == true)
            {
                //setting exists, do not show
                return false;
            }

            //new setting
            return CallService.GetService().InCallMicMute == true || CallService.GetService().InCallVideoMute == true;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes; the join happens only through the Action
        /// callback, which also writes the chosen flags back to CallService and the checkboxes.
        /// </summary>
        private void ShowSetDefaultMicCameraWindow()
        {
            MicCameraDefaultSettingWindow window = new MicCameraDefaultSettingWindow();
            window.Action += (bool isMicMute,bool isCameraMute) =>
            {
                CallService.GetService().InCallMicMute = isMicMute;
                CallService.GetService().InCallVideoMute = isCameraMute;

                this.cb_joinCloseCamera.IsChecked = isCameraMute;
                this.cb_joinMute.IsChecked = isMicMute;

                joinMeetingStart(micMute: isMicMute, videoMute: isCameraMute);
            };
            window.Owner = AppUIState.getIntance().MainControlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// An empty scheduleCallNumber means the number comes from the view model: the selected
        /// history entry wins over the typed text, and whitespace is stripped. A non-empty one is
        /// dialed as given. Explicit mute arguments override the stored defaults, so ScheduleBtn,
        /// which passes none, uses the defaults.
        /// </summary>
        private void joinMeetingStart(string scheduleCallNumber = "", ParticipateMeetingEnum callsource = ParticipateMeetingEnum.JoinMeeting, string scheduleMeetingId = "", bool? videoMute = null, bool? micMute = null)
        {
            if (haveClick == false)
            {
                // The timer is created per accepted call and stops itself on its first tick, so
                // the guard lasts about two seconds even when the call returns early below.
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
                timer.Start();
                haveClick = true;

                timer.Tick += (object sender, EventArgs args) =>
                {
                    haveClick = false;
                    timer.Stop();
                };
                string callNumber = string.Empty;

                if (scheduleCallNumber.Equals(""))
                {
                    if ((DataContext as MainViewModel)?.SelectHistory != null)
                        callNumber = (DataContext as MainViewModel).SelectHistory.number;
                    else
                        callNumber = (DataContext as MainViewModel)?.JoinMeetingNumber;

                    callNumber = callNumber.RemoveWhitespace();

                    // An empty resolved number ends the attempt with no toast or call, but
                    // haveClick stays set until the timer fires.
                    if (String.IsNullOrEmpty(callNumber))
                        return;
                }
                else
                {
                    callNumber = scheduleCallNumber;
                }

                LocalAppSetting audioVideoSettings = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);


                bool disableCamera = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableCamera;
                bool disableMic = audioVideoSettings.DefaultMicCameraConfig.IsSettingDisableMic;

                App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo
                {
                    DialNumber = callNumber,
                    MuteMic = micMute ?? disableMic,
                    MuteVideo = videoMute ?? disableCamera,
                    DialType = UIDialType.AudioVideo,
                    CallSource = callsource,
                    CallSessionMode = UICallSessionMode.CallOnly,
                    AnonymousCall = false,
                    IsUserIdCall = false,
                    IsScheduledMeetingControl = callsource == ParticipateMeetingEnum.ScheduleMeeting,
                    ScheduledMeetingId = scheduleMeetingId
                };
                CallService.GetService().StartPrepareToMakeCall(info);

                WindowHelper.GetMainWindow()?.HideQRcodeWindow();


                // Refreshes call history after starting the call, so the list can include the
                // number just dialed.
                NemoServiceFactory.getNemoService()?.restGetCallHistory();
            }
        }

        private void InputNumber_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ListBox_MouseLeftButtonPreviewDown(object sender, RoutedEventArgs e)
        {
            isInclick = true;
            // Maps the clicked element to its ListBoxItem; a click on empty list space yields null
            // and is ignored.
            var item = ItemsControl.ContainerFromElement(sender as ItemsControl,
                 e.OriginalSource as DependencyObject) as ListBoxItem;

            if (item == null)
                return;

            CallHistoryData currentData = (CallHistoryData)item.DataContext;

            // Resets the list filter and highlights before selecting the clicked row's history
            // entry.
            MainViewModel.GetInstance().CheckContains(string.Empty);
            ClearHitvalueColor();
            if (item != null)
            {
                MainViewModel.GetInstance().SelectHistory = currentData;
                Button btn = AppUtils.FindChild<Button>(item, "clickButton").FirstOrDefault();
                // A call starts only when the click came from a Button and the row's "clickButton"
                // is visible; other clicks on the row just select it.
                if (btn != null && btn.IsVisible && e.Source is Button)
                {
                    if (IsNeedPopupSetDefaultMicCameraHint() == true)
                    {
                        ShowSetDefaultMicCameraWindow();
                        return;
                    }

                    bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
                    bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
                    joinMeetingStart(micMute: enableMic, videoMute: enableCamera);
                }
            }
            // Leaves the event unhandled so the ListBox still processes the click for selection
            // and double-click.
            e.Handled = false;
        }

        private void ListBox_MouseLeftButtonPreviewUp(object sender, RoutedEventArgs e)
        {
            isInclick = false;
        }

        private void InputNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The view model always receives the raw text, including programmatic changes while
            // unfocused; filtering and highlighting run only for user typing.
            MainViewModel.GetInstance().JoinMeetingNumber = InputNumber.Text;
            log.Debug("InputNumber.Text, "+ InputNumber.Text);
            if (!this.InputNumber.IsFocused)
            {
                return;
            }

            string InputText = InputNumber.Text;

            if (string.IsNullOrEmpty(InputText))
            {
                MainViewModel.GetInstance().SelectHistory = null;
                ClearHitvalueColor();
                // A null selection brush hides the selection highlight while the box is empty; the
                // else branch restores the captured default.
                InputNumber.SelectionBrush = null;
            }
            else
            {
                InputNumber.SelectionBrush = defaultSelectionBrush;
                // remove whitespace, while input copied number string from sharepoint.
                InputText = InputText.RemoveWhitespace();

                // During a list click, text that exactly equals a history number stops here, so
                // the list is not filtered again under the row being clicked.
                if (isInclick)
                {
                    CallHistoryData backup = MainViewModel.GetInstance().CallHistoryInfo?.Where(r => r.number != null && r.number.Equals(InputText)).FirstOrDefault();
                    if (backup != null)
                    {
                        if (InputText.Equals(backup.number))
                        {
                            return;
                        }
                    }
                }

                CheckEmptyString(InputText);
                MainViewModel.GetInstance().CheckContains(InputText);

                List<TextBlock> listTextBlock = AppUtils.FindChild<TextBlock>(this, "tbDisplayname");
                listTextBlock.AddRange(AppUtils.FindChild<TextBlock>(this, "tbNumber"));
                //使用了虚拟化后，ListBox的子元素也是虚拟化的，所以AppUtils.FindChild只能筛选出当前可见的Item下的TextBlock
                listTextBlock = listTextBlock.Where(r => r.IsVisible && r.Text.Contains(InputText)).ToList();
                if (listTextBlock?.Count > 0)
                {
                    SetTextColor(InputText, listTextBlock);
                }
            }
        }

        /// <summary>
        /// Joins directly with the checkbox states, without the default mic/camera prompt.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
            bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
            joinMeetingStart(micMute: enableMic, videoMute: enableCamera);
        }

        private void ScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes the scheduled conference number and id with the ScheduleMeeting source and no
            // mute arguments, so the stored defaults decide muting.
            joinMeetingStart(MainViewModel.GetInstance().ScheduledData?.conferenceNumber, ParticipateMeetingEnum.ScheduleMeeting, MainViewModel.GetInstance().ScheduledData?.id);
        }

        private void JoinMyMeetingBtn_Click(object sender, RoutedEventArgs e)
        {
            bool enableMic = this.cb_joinMute.IsChecked.GetValueOrDefault();
            bool enableCamera = this.cb_joinCloseCamera.IsChecked.GetValueOrDefault();
            // The user's own cloud meeting number goes in as scheduleCallNumber, so it is dialed
            // as given, without whitespace stripping or the history lookup.
            joinMeetingStart(AccountService.GetService().MyCloudMeetingNumber, micMute: enableMic, videoMute: enableCamera);
        }
    }
}
