/*
 * Backs an audio settings page that lists capture and render devices, restores the saved choice
 * for each, and runs speaker and microphone tests. The current device IDs live in
 * DatabaseService's AppSettingsInfo, and the previous choices live in AppsettingsHistory. Every
 * selection path tries the saved ID first, then the history ID, then the first device marked for
 * the communications role, and passes the match to ChooseMediaDev. A 100 ms timer, started in Init
 * and stopped in UnInit, drives the level meters and the mic tip countdown. The timer also ends
 * any running test once AudioService.IsAudioTesting turns false.
 */
using FenmeVex.Controls;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WinXYSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsAudioSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsAudioSetPage : Page
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(SettingsAudioSetPage).Name);
        /// <summary>
        /// Loaded in Init for the logged-in identity, so the microphone checkbox handler depends on
        /// Init having run first.
        /// </summary>
        LocalAppSetting localAppSetting;
        /// <summary>
        /// Starts true so that SelectionChanged events raised while the combo boxes are built are
        /// ignored until Init finishes reloading them.
        /// </summary>
        private bool isInitSelectChanged = true;
        /// <summary>
        /// Created by Init and released by UnInit, and also by CheckAudioInDevice when no capture
        /// device exists; null means no metering is running.
        /// </summary>
        private System.Timers.Timer mAudioInputTimer = null;

        public SettingsAudioSetPage()
        {
            InitializeComponent();

            // Stops a running speaker test when the page leaves the tree, using the stop button's
            // visibility as the sign that a test is active.
            Unloaded += (sender, e) => {
                if (btn_audioout_test_stop.IsVisible)
                {
                    HandleTestAudioOutStop(null, null);
                }
            };

            // Re-reads both volume sliders from their binding sources each time the page is shown,
            // so they reflect values that changed while it was hidden.
            Loaded += delegate
            {
                SpkVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
                MicVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
            };
        }

        /// <summary>
        /// Resets both tip texts, rebuilds both device lists with selection events muted, starts
        /// the meter timer and loads the per-identity local settings. Each call creates a new
        /// timer, so a call to UnInit between two Init calls releases the previous one.
        /// </summary>
        public void Init()
        {
            TestSpeakerNotify(string.Empty);
            TestMicNotify(string.Empty);

            isInitSelectChanged = true;    //由于reloadCombox会弹出选择事件，所以这里设置一个自定义变量，由于判断事件是用触发还是程序加载
            InitAudioInDeviceList();
            InitAudioOutDeviceList();
            isInitSelectChanged = false;

            // The timer fires on a thread-pool thread every 100 ms, and OnAudioInputTimerEvent
            // hands each tick over to the UI dispatcher.
            mAudioInputTimer = new System.Timers.Timer();
            mAudioInputTimer.Elapsed += OnAudioInputTimerEvent;
            mAudioInputTimer.Interval = 100;
            mAudioInputTimer.AutoReset = true;
            mAudioInputTimer.Enabled = true;
            mAudioInputTimer.Start();  //此类为一个计时器，需要引申命名空间：System.Timers
            // The identity may be null when there is no login response, and the lookup is keyed by
            // whatever value results.
            localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);

            // Mirrors the stored "disable mic by default" choice into the checkbox.
            // CallDefaultMicrophoneCb_OnClick writes it back.
            CallDefaultMicrophoneCb.IsChecked = localAppSetting.DefaultMicCameraConfig.IsSettingDisableMic;
        }

        /// <summary>
        /// Stops and releases the meter timer. It is guarded by the null check, so repeated calls
        /// do nothing.
        /// </summary>
        public void UnInit()
        {
            if (mAudioInputTimer != null)
            {
                mAudioInputTimer.Stop();
                mAudioInputTimer.Close();
                mAudioInputTimer = null;
            }
        }

        /// <summary>
        /// Ignores the profile itself and re-applies the stored input and output choices to the
        /// media service.
        /// </summary>
        public void onUserProfileChanged(UserProfile profile)
        {
            CheckAudioInDevice();
            CheckAudioOutDevice();
        }

        /// <summary>
        /// Handles device arrival and removal for real capture and render devices. When a device is
        /// removed, the stored ID is cleared first, so the Check step skips the saved ID and falls
        /// back to the history ID or the communications device. For both event kinds, the matching
        /// list is then rebuilt and any running test on that side is stopped.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: "+ type.ToString()+", evt:"+evt.ToString());

            if (type == MediaDevTypeManaged.RealCapture || type == MediaDevTypeManaged.RealRender)
            {
                if (evt == MediaDevEventManaged.Removed)
                {
                    switch (type)
                    {
                        case MediaDevTypeManaged.RealCapture:
                            DatabaseService.GetService().AppSettingsInfo.audioInID = string.Empty;
                            CheckAudioInDevice();
                            break;
                        case MediaDevTypeManaged.RealRender:
                            DatabaseService.GetService().AppSettingsInfo.audioOutID = string.Empty;
                            CheckAudioOutDevice();
                            break;
                        default:
                            break;
                    }
                    // Runs only after a removal, so the cleared ID, or the replacement chosen by
                    // the Check step, goes through the save path.
                    SetAppSettingsInfo();
                }
            }

            isInitSelectChanged = true;    //由于reloadCombox会弹出选择事件，所以这里设置一个自定义变量，由于判断事件是用触发还是程序加载
            // Other device types still toggle the mute flag, but they rebuild nothing.
            switch (type)
            {
                case MediaDevTypeManaged.RealCapture:
                    InitAudioInDeviceList();
                    StopAudioInTest();
                    break;
                case MediaDevTypeManaged.RealRender:
                    InitAudioOutDeviceList();
                    StopAudioOutTest();
                    break;
            }
            isInitSelectChanged = false;
        }

        /// <summary>
        /// Chooses the capture device in the media service without touching the combo box, and
        /// replaces the shared audioInDeviceList array. With devices [A, B, C], a saved ID "X" that
        /// is absent and a history ID "B", the first loop misses, the second chooses B and copies
        /// "B" into the saved ID, and the third loop is skipped.
        /// </summary>
        private void CheckAudioInDevice()
        {
            audioInDeviceList = AudioService.GetService().GetAudioCaptureDevList();
            int i = 0;
            bool isFound = false;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            if (audioInDeviceList.Length > 0)
            {
                for (i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioInID))
                    {
                        isFound = true;
                        param.devType = MediaDevTypeManaged.RealCapture;
                        param.symbolicLink = audioInDeviceList[i].symbolicLink;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                        break;
                    }
                }
                // Second fallback: the previous choice kept in history. It becomes the current ID
                // and is saved.
                if (!isFound)
                {
                    for (int j = 0; j < audioInDeviceList.Length; j++)
                    {
                        if (audioInDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioInID))
                        {
                            isFound = true;
                            param.devType = MediaDevTypeManaged.RealCapture;
                            param.symbolicLink = audioInDeviceList[j].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                            DatabaseService.GetService().AppSettingsInfo.audioInID = DatabaseService.GetService().AppsettingsHistory.audioInID;
                            SetAppSettingsInfo(); //保存
                            break;
                        }
                    }
                }
                // Last fallback: the first device flagged for the communications role. If none is
                // flagged, no device is chosen and the saved ID is left unchanged.
                if (!isFound)
                {
                    for (i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            DatabaseService.GetService().AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                            param.devType = MediaDevTypeManaged.RealCapture;
                            param.symbolicLink = audioInDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                            SetAppSettingsInfo(); //保存
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no capture devices at all, the input meter is hidden and the timer is
                // stopped, so metering stays off until Init runs again.
                AudioInputPB.Visibility = Visibility.Hidden;
                UnInit();
            }
        }

        /// <summary>
        /// 检查音频输出设备
        /// </summary>
        private void CheckAudioOutDevice()
        {
            // Follows the same three-step order as CheckAudioInDevice for render devices, but it
            // has no branch for an empty list, so the meter timer keeps running when no output
            // exists.
            audioOutDeviceList = AudioService.GetService().GetAudioRenderDevList();
            int i = 0;
            bool isFound = false;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            isFound = false;
            if (audioOutDeviceList.Length > 0)
            {
                for (i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioOutID))
                    {
                        isFound = true;
                        param.devType = MediaDevTypeManaged.RealRender;
                        param.symbolicLink = audioOutDeviceList[i].symbolicLink;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                        break;
                    }
                }
                if (!isFound)
                {
                    for (int j = 0; j < audioOutDeviceList.Length; j++)
                    {
                        if (audioOutDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioOutID))
                        {
                            isFound = true;
                            param.devType = MediaDevTypeManaged.RealRender;
                            param.symbolicLink = audioOutDeviceList[j].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                            DatabaseService.GetService().AppSettingsInfo.audioOutID = DatabaseService.GetService().AppsettingsHistory.audioOutID;
                            SetAppSettingsInfo(); //保存
                            break;
                        }
                    }
                }
                if (!isFound)
                {
                    for (i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            DatabaseService.GetService().AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                            param.devType = MediaDevTypeManaged.RealRender;
                            param.symbolicLink = audioOutDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                            SetAppSettingsInfo(); //保存
                            break;
                        }
                    }
                }
            }
        }

        #region 音频输入
        /// <summary>
        /// Shared with CheckAudioInDevice, and the input selection handler indexes into whichever
        /// array was fetched last.
        /// </summary>
        private WinXYSDK.MediaDevInfoManaged[] audioInDeviceList = null;
        /// <summary>
        /// Rebuilds the input combo box from the current capture device list and selects an entry
        /// by the same order as CheckAudioInDevice. Callers set isInitSelectChanged beforehand,
        /// because Clear and each SelectedIndex assignment raise SelectionChanged.
        /// </summary>
        private void InitAudioInDeviceList()
        {
            audioInDeviceComboBox.Items.Clear();
            audioInDeviceList = AudioService.GetService().GetAudioCaptureDevList();
            // With an empty list the combo box stays cleared and nothing is saved.
            if (audioInDeviceList.Length==0) {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }

            int i = 0;
            for (i = 0; i < audioInDeviceList.Length; i++)
            {
                audioInDeviceComboBox.Items.Add(new CameraListItem(audioInDeviceList[i]));
            }
            // Always true here, because i equals the non-zero list length after the loop.
            if (i > 0)
            {
                bool isFound = false;
                // Index 0 is the default if no later step matches, but in that case the stored ID
                // is not set to that device.
                audioInDeviceComboBox.SelectedIndex = 0;
                for (i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioInID))
                    {
                        isFound = true;
                        audioInDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }
                if (!isFound)
                {
                    for (int j = 0; j < audioInDeviceList.Length; j++)
                    {
                        if (audioInDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioInID))
                        {
                            isFound = true;
                            audioInDeviceComboBox.SelectedIndex = j;
                            DatabaseService.GetService().AppSettingsInfo.audioInID = DatabaseService.GetService().AppsettingsHistory.audioInID;
                            break;
                        }
                    }
                }
                if (!isFound)
                {
                    for (i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioInDeviceComboBox.SelectedIndex = i;
                            DatabaseService.GetService().AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                            break;
                        }
                    }
                }
                // Saves once after the choice, even when the saved ID already matched and nothing
                // changed.
                SetAppSettingsInfo(); //保存
            }

        }
        #endregion

        #region 音频输出

        /// <summary>
        /// Shared with CheckAudioOutDevice, and the output selection handler indexes into whichever
        /// array was fetched last.
        /// </summary>
        private MediaDevInfoManaged[] audioOutDeviceList = null;
        /// <summary>
        /// Mirror of InitAudioInDeviceList for render devices and the output combo box, with the
        /// same selection order and the same muting requirement.
        /// </summary>
        private void InitAudioOutDeviceList()
        {
            audioOutDeviceComboBox.Items.Clear();
            audioOutDeviceList = AudioService.GetService().GetAudioRenderDevList();
            if (audioOutDeviceList.Length==0) {
                log.Info("InitAudioInDeviceList audioOutDeviceList is null");
                return;
            }


            int i = 0;
            
            for (i = 0; i < audioOutDeviceList.Length; i++)
            {
                audioOutDeviceComboBox.Items.Add(new CameraListItem(audioOutDeviceList[i]));
            }
            if (i > 0)
            {
                bool isFound = false;
                audioOutDeviceComboBox.SelectedIndex = 0;
                for (i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioOutID))
                    {
                        isFound = true;
                        audioOutDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }
                if (!isFound)
                {
                    for (int j = 0; j < audioOutDeviceList.Length; j++)
                    {
                        if (audioOutDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioOutID))
                        {
                            isFound = true;
                            audioOutDeviceComboBox.SelectedIndex = j;
                            DatabaseService.GetService().AppSettingsInfo.audioOutID = DatabaseService.GetService().AppsettingsHistory.audioOutID;
                            break;
                        }
                    }
                }
                if (!isFound)
                {
                    for (i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioOutDeviceComboBox.SelectedIndex = i;
                            DatabaseService.GetService().AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                            break;
                        }
                    }
                }
                SetAppSettingsInfo();
            }
        }

        #endregion

        /// <summary>
        /// Applies a user's input device pick. The old current ID moves into history before the new
        /// ID is written, so history always holds the choice made just before, ready for the
        /// fallback when the current device disappears.
        /// </summary>
        private void audioInDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            int i = audioInDeviceComboBox.SelectedIndex;

            // Index -1 comes from a cleared list, and the flag is set while lists are rebuilt by
            // code. Neither case counts as a user choice.
            if (i < 0 || isInitSelectChanged)
            {
                return;
            }

            // Guards against an index beyond the array, since the array can be replaced outside
            // list rebuilds.
            if (i < audioInDeviceList.Length)
            {
                param.devType = MediaDevTypeManaged.RealCapture;
                param.symbolicLink = audioInDeviceList[i].symbolicLink;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                //保存上次的状态
                DatabaseService.GetService().AppsettingsHistory.audioInID = DatabaseService.GetService().AppSettingsInfo.audioInID;
                DatabaseService.GetService().AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                SetAppSettingsInfo();
                MicVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// Applies a user's output device pick in the same order as the input handler. It also
        /// plays a short system sound through the new device, and it ends a running speaker test
        /// even when the index is out of range.
        /// </summary>
        private void audioOutDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            int i = audioOutDeviceComboBox.SelectedIndex;

            if (i < 0 || isInitSelectChanged)
            {
                return;
            }
            if (i < audioOutDeviceList.Length)
            {
                param.devType = MediaDevTypeManaged.RealRender;
                param.symbolicLink = audioOutDeviceList[i].symbolicLink;

                NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                //保存上次的状态
                DatabaseService.GetService().AppsettingsHistory.audioOutID = DatabaseService.GetService().AppSettingsInfo.audioOutID;
                DatabaseService.GetService().AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                // Uses the literal Windows media path with a second argument of 1, while the
                // speaker test passes "ring.wav" with 0.
                NemoServiceFactory.getNemoService()?.StartPlayRing("C:\\Windows\\Media\\Speech Sleep.wav", 1);
                SetAppSettingsInfo();
                SpkVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
            }
            // Any running speaker test is stopped, whatever happened with the selection.
            StopAudioOutTest();
        }
        /// <summary>
        /// Assigns both settings objects back to their own DatabaseService properties, so the
        /// property setters run again. Callers mark this call as the save step.
        /// </summary>
        private void SetAppSettingsInfo()
        {
            DatabaseService.GetService().AppSettingsInfo = DatabaseService.GetService().AppSettingsInfo;
            DatabaseService.GetService().AppsettingsHistory = DatabaseService.GetService().AppsettingsHistory;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so all control access is marshalled through BeginInvoke.
        /// If Application.Current is null, the tick does nothing.
        /// </summary>
        private void OnAudioInputTimerEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (isCheckingMic)
                {
                    // Scales the communications-endpoint peak reading by 100 for the progress bar.
                    // Any value above zero switches the tip from "no input" to the check text.
                    AudioInputPB.Value = NativeMedia.GetInstance().GetCapturePeakMeter(AudioEndpointOrdinalManaged.Communications) * 100;
                    if (AudioInputPB.Value > 0)
                        TestMicNotify((string)Application.Current.FindResource("checkSpeaker"));
                    else
                        TestMicNotify((string)Application.Current.FindResource("noInputDetected"));
                    // Counts the tip lifetime down by the 100 ms tick interval. Starting from
                    // 5000, the fiftieth tick reaches 0 and hides the popup. One more tick takes
                    // the count to -100, after which counting stops.
                    if (popTip4MicShowTime >= 0)
                    {
                        popTip4MicShowTime -= 100;
                        if (popTip4MicShowTime <= 0 && popTip4Mic.Visibility != Visibility.Collapsed)
                        {
                            popTip4Mic.Visibility = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    AudioInputPB.Value = 0;
                }

                // The output meter reads the render peak only while a speaker test runs, and
                // otherwise the bar is held at 0.
                if (isCheckingSpeaker)
                {
                    AudioOutputPB.Value = NativeMedia.GetInstance().GetRenderPeakMeter() * 100;
                }
                else
                {
                    AudioOutputPB.Value = 0;
                }

                // IsAudioTesting is shared with AudioService, so if anything clears it the next
                // tick ends both local tests. The stop methods are guarded by their own flags, so
                // this is a no-op when no test runs.
                if (AudioService.GetService().IsAudioTesting == false)
                {
                    EndTest();
                }



            }));
        }

        /// <summary>
        /// Starts the speaker test. The mic test is stopped first, so only one test runs at a time,
        /// and both tests share the single IsAudioTesting flag.
        /// </summary>
        private void HandleTestAudioOutStart(object sender, RoutedEventArgs e)
        {
            StopAudioInTest();

            btn_audioout_test_start.Visibility = Visibility.Hidden;
            btn_audioout_test_stop.Visibility = Visibility.Visible;

            // Loops or plays the ring file through the current render device, and StopAudioOutTest
            // stops it with StopPlayRing.
            NemoServiceFactory.getNemoService()?.StartPlayRing("ring.wav", 0);
            TestSpeakerNotify((string)Application.Current.FindResource("switchSpeaker"));
            isCheckingSpeaker = true;
            AudioService.GetService().IsAudioTesting = true;
        }

        /// <summary>
        /// Button handler; the arguments are unused, which is why the code calls it with nulls.
        /// </summary>
        private void HandleTestAudioOutStop(object sender, RoutedEventArgs e)
        {
            StopAudioOutTest();
        }
        /// <summary>
        /// Restores the buttons, stops the ring, clears the tip and both flags. Guarded by
        /// isCheckingSpeaker, so it runs only once per test.
        /// </summary>
        private void StopAudioOutTest()
        {
            if (isCheckingSpeaker)
            {
                btn_audioout_test_start.Visibility = Visibility.Visible;
                btn_audioout_test_stop.Visibility = Visibility.Hidden;

                NemoServiceFactory.getNemoService()?.StopPlayRing();
                TestSpeakerNotify(string.Empty);
                isCheckingSpeaker = false;
                AudioService.GetService().IsAudioTesting = false;
            }
        }


        /// <summary>
        /// Ends both tests through EndTest. Its guards make it harmless when no test is running.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            EndTest();
        }
        /// <summary>
        /// Stops the speaker test and then the mic test. Each stop is guarded, so calling this on
        /// every timer tick is cheap.
        /// </summary>
        public void EndTest()
        {
            HandleTestAudioOutStop(null, null);
            StopAudioInTest();
        }

        /// <summary>
        /// True between a speaker test start and StopAudioOutTest, and read by the timer to drive
        /// the output meter.
        /// </summary>
        private bool isCheckingSpeaker = false;
        /// <summary>
        /// True between a mic test start and StopAudioInTest, and read by the timer to drive the
        /// input meter and the tip countdown.
        /// </summary>
        private bool isCheckingMic = false;
        /// <summary>
        /// Remaining milliseconds before the mic tip popup hides. It is reset to 5000 at each mic
        /// test start.
        /// </summary>
        private int popTip4MicShowTime = 5000;

        /// <summary>
        /// Both notify helpers touch controls directly, so they must run on the UI thread, as the
        /// timer does through the dispatcher.
        /// </summary>
        private void TestSpeakerNotify(String info)
        {
            tbTestSpeakerTip.Text =info;
        }
        private void TestMicNotify(String info)
        {
            tbTestMicTip.Text = info;
        }

        /// <summary>
        /// Starts the mic test. The speaker test is stopped first for the same one-test-at-a-time
        /// reason as the speaker start.
        /// </summary>
        private void btn_audioin_test_start_Click(object sender, RoutedEventArgs e)
        {
            StopAudioOutTest();

            btn_audioin_test_start.Visibility = Visibility.Hidden;
            btn_audioin_test_stop.Visibility = Visibility.Visible;

            // Turns on listen-back on the communications endpoint, and StopAudioInTest turns it
            // off with the same call.
            NemoServiceFactory.getNemoService()?.EnableListenTest(AudioEndpointOrdinalManaged.Communications, true);
            // Restarts the five-second countdown so the popup shows for a full period on every
            // start.
            popTip4MicShowTime = 5000;
            popTip4Mic.Visibility = Visibility.Visible;
            isCheckingMic = true;
            AudioService.GetService().IsAudioTesting = true;
        }

        private void btn_audioin_test_stop_Click(object sender, RoutedEventArgs e)
        {
            StopAudioInTest();
        }

        /// <summary>
        /// Reverses each step of the mic test start. Guarded by isCheckingMic, so extra calls from
        /// EndTest or device changes do nothing.
        /// </summary>
        private void StopAudioInTest()
        {
            if (isCheckingMic)
            {
                btn_audioin_test_stop.Visibility = Visibility.Hidden;
                btn_audioin_test_start.Visibility = Visibility.Visible;

                NemoServiceFactory.getNemoService()?.EnableListenTest(AudioEndpointOrdinalManaged.Communications, false);
                popTip4Mic.Visibility = Visibility.Hidden;
                TestMicNotify(string.Empty);
                isCheckingMic = false;
                AudioService.GetService().IsAudioTesting = false;
            }
        }

        /// <summary>
        /// Persists the checkbox as the default mic-disable setting and marks it as a user choice,
        /// then applies it to the in-call mute at once. It reads localAppSetting, so Init must have
        /// run first.
        /// </summary>
        private void CallDefaultMicrophoneCb_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and the null from an indeterminate state or a missing
            // checkbox is stored as false.
            localAppSetting.DefaultMicCameraConfig.IsSettingDisableMic = (CallDefaultMicrophoneCb?.IsChecked).GetValueOrDefault();
            localAppSetting.DefaultMicCameraConfig.IsUserChangedSetting = true;
            // Saved under the same identity key that Init used to load the setting.
            StringDbManager.GetInstance().UpdateLocalAppSetting(AccountService.GetService().LoginResponse?.indentity, localAppSetting);

            CallService.GetService().InCallMicMute = localAppSetting.DefaultMicCameraConfig.IsSettingDisableMic;
        }
    }
}
