/*
 * Shows the settings area: a row of paired buttons, one plain and one highlighted "On" variant
 * each, picks which of seven child pages fills PageFrame. Every section handler stores its choice
 * in AppUIState's SetPageLabel, calls reset_status, highlights its own button, records the page in
 * pageObj and navigates, so Init can later reopen the last section. The child pages are built once
 * and reused. Outside callers reach them through pass-through methods. Logout confirmations from
 * the general page bubble out through LogoutClicked, and the end of an audio test from
 * AudioService comes back on the dispatcher to stop the audio page's test.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.View.MainWindows;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using VellaLix.Service.RestAPI.Rx;
using System.Reactive.Linq;
using FenmeVex.ViewModel;


using WinXYSDK;

namespace FenmeVex.View
{
    public partial class SettingPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferencePage).Name);


        /// <summary>
        /// Callback run with false when the upgrade element is clicked; while it is null that click
        /// does nothing.
        /// </summary>
        public MainWindow.UpdateUpgradeTip updateTip;

        public delegate void delLogoutClicked();
        /// <summary>
        /// Raised when the general settings page reports that logout was confirmed; the owner of
        /// this page handles the actual logout.
        /// </summary>
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Each child page is created once with this page and reused on every switch, so text,
        /// selections and device state carry over between visits.
        /// </summary>
        private SettingsGeneralPage mSetGeneralPage = new SettingsGeneralPage();
        private SettingsCloudMeetingPage mSetCloudMeetingPage = new SettingsCloudMeetingPage();
        private SettingsVideoSetPage mSetVideoPage = new SettingsVideoSetPage();
        private SettingsAudioSetPage mSetAudioPage = new SettingsAudioSetPage();
        private SettingsFeedbackPage mSetFeedbackPage = new SettingsFeedbackPage();
        private SettingsAboutPage mSetAboutPage = new SettingsAboutPage();
        private SettingManagePage mManagePage = new SettingManagePage();
        /// <summary>
        /// The child page most recently chosen; EndAudioTest uses it to act only when the audio
        /// page is the current one.
        /// </summary>
        private Object pageObj = null;

        public SettingPage()
        {
            InitializeComponent();
            mSetGeneralPage.LogoutClicked += LogoutDlgYesClicked;
            // ObserveOnDispatcher moves the notification onto the UI thread, because the handler
            // touches a page.
            AudioService.GetService().AudioTestChangedEvent.ObserveOnDispatcher().XySubscribe(AudioTestChanged);

            
        }

        /// <summary>
        /// Only a false value, meaning testing has stopped, does anything; true is ignored.
        /// </summary>
        private void AudioTestChanged(bool isTesting)
        {
            if (!isTesting)//停止测试
            {
                EndAudioTest();
            }
        }


        /// <summary>
        /// Only the general, video and audio pages get the view model here. The call then opens the
        /// general page, with null sender and args as the handler ignores them.
        /// </summary>
        public void SetViewModel(FenmeVex.ViewModel.MainViewModel mainViewModel)
        {
            DataContext = mainViewModel;
            mSetGeneralPage.DataContext = mainViewModel;
            mSetVideoPage.DataContext = mainViewModel;
            mSetAudioPage.DataContext = mainViewModel;
            GeneralSetBtn_Click(null, null);
        }
        /// <summary>
        /// Reopens the section last stored in SetPageLabel. A value with no case here, such as
        /// SetManagePage, lands on the general page.
        /// </summary>
        public void Init()
        {
            switch (AppUIState.getIntance().SetPageLabel)
            {
                case SetPageRoute.SetGereralPage:
                    GeneralSetBtn_Click(null, null);
                    break;
                case SetPageRoute.SetCloudPage:
                    CloudConferenceBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAudioPage:
                    AudioBtn_Click(null, null);
                    break;
                case SetPageRoute.SetVideoPage:
                    VideoBtn_Click(null, null);
                    break;
                case SetPageRoute.SetFeedbackPage:
                    FeedbackBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAboutPage:
                    AboutBtn_Click(null, null);
                    break;
                default:
                    GeneralSetBtn_Click(null, null);
                    break;
            }
        }

        private void LogoutDlgYesClicked()
        {
            // Checked because the event may have no subscribers, and invoking a null delegate
            // would throw.
            if (null != LogoutClicked)
                LogoutClicked();
        }
       
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            mSetGeneralPage.onRestCheckRegisterFormatResult(result);
        }


        public void onRestBindEmailResult(RestAPIResults result)
        {
            mSetGeneralPage.onRestBindEmailResult(result);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            mSetGeneralPage.onAccessServerValidateMailSuccessed();
        }

        /// <summary>
        /// Calls Uninit on the video page so the local camera is freed for other users of the
        /// device.
        /// </summary>
        public void ReleaseLocalCamera()
        {
            mSetVideoPage.Uninit();
        }

        /// <summary>
        /// Profile changes go to the three pages that display profile data, whether or not they are
        /// showing.
        /// </summary>
        public void onUserProfileChanged(UserProfile profile)
        {
            mSetGeneralPage.onUserProfileChanged(profile);
            mSetAudioPage.onUserProfileChanged(profile);
            mSetVideoPage.onUserProfileChanged(profile);
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            mSetAudioPage.onMediaDeviceChanged(type, evt);
            mSetVideoPage.onMediaDeviceChanged(type, evt);
        }

        /// <summary>
        /// Puts every section back to its plain button with the highlight hidden, and clears the
        /// general page's text, so each handler starts from one state before highlighting itself.
        /// </summary>
        void reset_status ()
        {
            GeneralSetBtn.Visibility = Visibility.Visible;
            GeneralSetOnBtn.Visibility = Visibility.Hidden;
            CloudConferenceBtn.Visibility = Visibility.Visible;
            CloudConferenceOnBtn.Visibility = Visibility.Hidden;
            AudioBtn.Visibility = Visibility.Visible;
            AudioOnBtn.Visibility = Visibility.Hidden;
            VideoBtn.Visibility = Visibility.Visible;
            VideoOnBtn.Visibility = Visibility.Hidden;
            FeedbackBtn.Visibility = Visibility.Visible;
            FeedbackOnBtn.Visibility = Visibility.Hidden;
            AboutBtn.Visibility = Visibility.Collapsed;
            AboutOnBtn.Visibility = Visibility.Hidden;
            manageBtn.Visibility = Visibility.Visible;
            manageOnBtn.Visibility = Visibility.Hidden;
            mSetGeneralPage.ResetText();
        }

        /// <summary>
        /// Order matters: the label is stored first, then reset_status, then the highlight;
        /// highlighting before the reset would be undone at once. InitAppSettingsInfo runs after
        /// Navigate.
        /// </summary>
        private void GeneralSetBtn_Click(object sender, RoutedEventArgs e) //进入通用设置界面
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetGereralPage;
            //改变样式
            reset_status();
            GeneralSetBtn.Visibility = Visibility.Collapsed;
            GeneralSetOnBtn.Visibility = Visibility.Visible;

            pageObj = mSetGeneralPage;

            PageFrame.NavigationService.Navigate(mSetGeneralPage);
            mSetGeneralPage.InitAppSettingsInfo();           
        }
        private void CloudConferenceBtn_Click(object sender, RoutedEventArgs e) //进入云会议界面
        {
            //changed the style
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetCloudPage;
            reset_status();
            CloudConferenceBtn.Visibility = Visibility.Collapsed;
            CloudConferenceOnBtn.Visibility = Visibility.Visible;

            pageObj = mSetCloudMeetingPage;

            // This is the only handler that refreshes the frame's current content before
            // navigating.
            PageFrame.NavigationService.Refresh();
            PageFrame.NavigationService.Navigate(mSetCloudMeetingPage);
        }

        private void AudioBtn_Click(object sender, RoutedEventArgs e)//进入音频设置界面
        {
            //changed the style
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAudioPage;
            reset_status();
            AudioBtn.Visibility = Visibility.Collapsed;
            AudioOnBtn.Visibility = Visibility.Visible;

            pageObj = mSetAudioPage;

            PageFrame.NavigationService.Navigate(mSetAudioPage);
            // The audio page is initialised after navigation, each time the section is entered.
            mSetAudioPage.Init();
        }
        private void VideoBtn_Click(object sender, RoutedEventArgs e)//进入视频设置界面
        {
            //changed the style
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetVideoPage;
            reset_status();
            VideoBtn.Visibility = Visibility.Collapsed;
            VideoOnBtn.Visibility = Visibility.Visible;

            pageObj = mSetVideoPage;

            PageFrame.NavigationService.Navigate(mSetVideoPage);
            mSetVideoPage.Init();
        }
        private void FeedbackBtn_Click(object sender, RoutedEventArgs e)//进入用户反馈界面
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetFeedbackPage;
            //changed the style
            reset_status();
            FeedbackBtn.Visibility = Visibility.Collapsed;
            FeedbackOnBtn.Visibility = Visibility.Visible;

            pageObj = mSetFeedbackPage;

            PageFrame.NavigationService.Navigate(mSetFeedbackPage);
            mSetFeedbackPage.Init();
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)//进入关于界面
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAboutPage;
            //changed the style
            
            reset_status();
            AboutBtn.Visibility = Visibility.Collapsed;
            AboutOnBtn.Visibility = Visibility.Visible;
            
            pageObj = mSetAboutPage;

            PageFrame.NavigationService.Navigate(mSetAboutPage);
           
        }

        public void UpdateServerRouteSelected()
        {
            mSetGeneralPage.UpdateServerRouteSelected();
        }

        /// <summary>
        /// The as-cast yields null when another page is current; for example, after VideoBtn_Click
        /// pageObj is the video page, so EndTest is skipped.
        /// </summary>
        public void EndAudioTest()
        {
            SettingsAudioSetPage page = pageObj as SettingsAudioSetPage;
            page?.EndTest();
        }

        public void reloadDisplayname(string displayname)
        {
            mSetGeneralPage.ReloadDisplayname(displayname);
        }

        private void ManageBtn_Click(object sender, RoutedEventArgs e)//进入管理界面
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetManagePage;
            //changed the style
            reset_status();
            manageBtn.Visibility = Visibility.Collapsed;
            manageOnBtn.Visibility = Visibility.Visible;

            pageObj = mManagePage;

            // Like the other sections, Init runs after Navigate, each time the section is opened.
            PageFrame.NavigationService.Navigate(mManagePage);
            mManagePage.Init();

        }

        private void UpgradeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (updateTip != null)
            {
                updateTip(false);
            }
        }
        /// <summary>
        /// The value becomes a fixed GridLength in device-independent pixels, so 40 makes the
        /// status row 40 units tall.
        /// </summary>
        public void SetGridHeight(int v)
        {
            GridRowStatusHeight.Height = new GridLength(v);
        }
    }
}
