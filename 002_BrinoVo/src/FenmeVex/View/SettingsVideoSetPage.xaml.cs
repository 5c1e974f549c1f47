/*
 * Drives the camera settings page. It lists video capture devices in a combo box, chooses which
 * one the native media service uses, and shows that camera's live preview in an overlay window
 * placed over the LocalCameraBd border. The chosen device is stored as a symbolic link in
 * DatabaseService's AppSettingsInfo.videoInID. AppsettingsHistory.videoInID holds the previous
 * choice and is the fallback when the current device is gone. Page_Loaded shows the camera element
 * that Init last fetched, so Init is expected to run first; Uninit stops the camera and closes the
 * overlay, and device-change and profile events re-run the same selection rules.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using WinXYSDK;


namespace FenmeVex.View
{
    /// <summary>
    /// SettingsVideoSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsVideoSetPage : Page
    {
        private static log4net.ILog log { get; } = log4net.LogManager.GetLogger(typeof(SettingsVideoSetPage).Name);
        private LocalAppSetting localAppSetting;
        /// <summary>
        /// Device array shared by most methods and refreshed from VideoService each time it is
        /// used; after InitVideoInDeviceList its indexes match the combo box items one to one.
        /// </summary>
        private MediaDevInfoManaged[] videoInDeviceList = null;
        /// <summary>
        /// Stays true while the combo box is rebuilt in code, so
        /// videoDeviceComboBox_SelectionChanged ignores the index changes that Items.Clear and
        /// SelectedIndex assignments raise.
        /// </summary>
        private bool isInitSelectChanged = true;
        private WindowOverlay windowOverlay = null;
        /// <summary>
        /// Camera video element returned by the native service; it is moved between borders, so it
        /// must be detached from one parent before being given to another.
        /// </summary>
        private FrameworkElement elemt = null;

        public SettingsVideoSetPage()
        {
            InitializeComponent();
            // Runs the availability check in the constructor so CallService knows whether any
            // camera exists before the page is first shown.
            InitCameraStatus();
        }

        private void InitCameraStatus()
        {
            videoInDeviceList = VideoService.GetService().GetVideoCaptureDevList();
            log.Info("videoInDeviceList:" + JsonUtil.toJson(videoInDeviceList));
            // An empty device list marks calls as having no camera.
            CallService.GetService().NoCameraAvailable = (videoInDeviceList.Length == 0);
        }

        public void Init()
        {
            // Raises the flag before the rebuild so the selection handler does not choose a device
            // and start the camera a second time.
            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;
            LocalCameraBd.Child = null;
            videoInDeviceList = VideoService.GetService().GetVideoCaptureDevList();
            if (videoInDeviceList.Length == 0)
            {
                // With no capture device, a placeholder image from the application resources fills
                // the preview border instead of a live video element.
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = (BitmapImage)System.Windows.Application.Current.FindResource("imgLayoutItemBG");
                LocalCameraBd.Child = image;

            }
            else
            {
                log.Info("---Init else---");

                ChooseDevParamManaged cdp = new ChooseDevParamManaged();
                cdp.devType = MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN;
                cdp.symbolicLink = DatabaseService.GetService().AppSettingsInfo.videoInID;
                cdp.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL;
                // Uses the stored symbolic link directly; each null-conditional call is skipped
                // when no native service exists.
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(cdp);
                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);
                elemt = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);
                {
                    // A WPF element can have only one logical parent, so it is detached from its
                    // old Border here; otherwise giving it to the overlay's CameraBorder in
                    // Page_Loaded would throw.
                    if (elemt?.Parent != null)
                        ((Border)elemt.Parent).Child = null;
                }
            }
            // Per-user settings are looked up by the login identity, which is null when there is
            // no login response.
            localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);
            CallDefaultVideoCb.IsChecked = localAppSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
            VideoImageCB.IsChecked = localAppSetting.DefaultMicCameraConfig.LocalVideoPreviewFlipping;

            // Applies the saved flip state to the live preview right away, not only to the
            // checkbox.
            NemoServiceFactory.getNemoService()?.SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL, VideoImageCB.IsChecked.GetValueOrDefault());
        }

        public void Uninit()
        {
            if (windowOverlay != null)
            {
                // Detaches the camera element before closing so the next Page_Loaded can attach it
                // to a new overlay.
                windowOverlay.CameraBorder.Child = null;
                windowOverlay.Close();
                windowOverlay = null;
            }

            NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);

            LocalCameraBd.Child = null;
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            // A profile change re-runs the same device fallback used when a camera is removed.
            CheckVideoInDevice();
        }


        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info($"onMediaDeviceChanged type: {type.ToString()}, evt:{evt.ToString()}");
            if (type == MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN)
            {
                // Only removal re-selects a device, but every video-in event, including an
                // arrival, rebuilds the combo box.
                if (evt == MediaDevEventManaged.MEDIA_DEVEVT_REMOVE)
                {
                    CheckVideoInDevice();
                    SetAppSettingsInfo();
                }
                isInitSelectChanged = true;
                InitVideoInDeviceList();
                isInitSelectChanged = false;
            }
        }

        /// <summary>
        /// Chooses the camera in three tiers: the current videoInID, then the history ID, then the
        /// first listed device. Example: current "A" was unplugged, history is "B", and the devices
        /// are [C, B], so B is chosen and becomes current; if B were also missing, C would be
        /// chosen. An empty list chooses nothing.
        /// </summary>
        private void CheckVideoInDevice()
        {
            InitCameraStatus();

            int i, j;
            bool bFlage;
            ChooseDevParamManaged cdp = new ChooseDevParamManaged();
            bFlage = false;
            if (videoInDeviceList.Length != 0)
            {
                for (i = 0; i < videoInDeviceList.Length; i++)
                {
                    if (videoInDeviceList[i].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.videoInID))
                    {
                        bFlage = true;
                        cdp.devType = MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN;
                        cdp.symbolicLink = videoInDeviceList[i].symbolicLink;
                        cdp.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(cdp);

                        // The camera is started only while the settings window shows the video
                        // subpage; otherwise the device is only chosen.
                        if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage &&
                            AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                            NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);
                        break;
                    }
                }

                if(!bFlage)
                {
                    for (j = 0; j < videoInDeviceList.Length; j++)
                    {
                        if (videoInDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.videoInID))
                        {
                            bFlage = true;
                            cdp.devType = MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN;
                            cdp.symbolicLink = videoInDeviceList[j].symbolicLink;
                            cdp.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(cdp);

                            if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage &&
                                AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);
                            // Promotes the history device to current so later lookups match on the
                            // first tier.
                            DatabaseService.GetService().AppSettingsInfo.videoInID =
                                DatabaseService.GetService().AppsettingsHistory.videoInID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }

                if(!bFlage)
                {
                    // Last resort: the first enumerated device becomes the stored choice.
                    DatabaseService.GetService().AppSettingsInfo.videoInID = videoInDeviceList[0].symbolicLink;
                    cdp.devType = MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN;
                    cdp.symbolicLink = videoInDeviceList[0].symbolicLink;
                    cdp.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL;
                    NemoServiceFactory.getNemoService()?.ChooseMediaDev(cdp);

                    if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage &&
                        AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                        NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);

                    SetAppSettingsInfo();
                }
            }
        }

        private void InitVideoInDeviceList()
        {
            // Clearing first keeps the item indexes aligned with the freshly fetched array.
            videoDeviceComboBox.Items.Clear();
            videoInDeviceList = VideoService.GetService().GetVideoCaptureDevList();
            int i;
            if (videoInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList videoInDeviceList is null");
            }
            else
            {
                for (i = 0; i < videoInDeviceList.Length; i++)
                {
                    videoDeviceComboBox.Items.Add(new ViewModel.CameraListItem(videoInDeviceList[i]));
                }


                if (i >= 0)
                {
                    // Index 0 is the default when neither stored ID matches any device.
                    videoDeviceComboBox.SelectedIndex = 0;
                    for (int j = 0; j < videoInDeviceList.Length; j++)
                    {
                        // A match on the current ID returns at once, without writing any settings.
                        if (videoInDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.videoInID))
                        {
                            videoDeviceComboBox.SelectedIndex = j;
                            return;
                        }
                    }

                    for (int j = 0; j < videoInDeviceList.Length; j++)
                    {
                        // Falling back to the history device also makes it the current ID, the
                        // same rule used in CheckVideoInDevice.
                        if (videoInDeviceList[j].symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.videoInID))
                        {
                            videoDeviceComboBox.SelectedIndex = j;
                            DatabaseService.GetService().AppSettingsInfo.videoInID =
                                DatabaseService.GetService().AppsettingsHistory.videoInID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }
        }

        private void videoDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged cdp = new ChooseDevParamManaged();
            int i = videoDeviceComboBox.SelectedIndex;
            // Ignores a cleared selection (index -1) and any change made while the list is being
            // rebuilt.
            if (i < 0 || isInitSelectChanged)
            {
            }
            else
            {
                // Guards against a selected index beyond the cached array.
                if (i >= videoInDeviceList.Length) return;
                cdp.devType = MediaDevTypeManaged.MEDIA_DEVTYPE_VIDEOIN;
                cdp.symbolicLink = videoInDeviceList[i].symbolicLink;
                cdp.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(cdp);

                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL);

                // The old choice moves to history before being replaced. Example: current "A", the
                // user picks "B", so history becomes "A" and current becomes "B".
                DatabaseService.GetService().AppsettingsHistory.videoInID = DatabaseService.GetService().AppSettingsInfo.videoInID;
                DatabaseService.GetService().AppSettingsInfo.videoInID = videoInDeviceList[i].symbolicLink;
                SetAppSettingsInfo();
            }
        }


        private void SetAppSettingsInfo()
        {
            // Assigns each property to itself, so whatever logic their setters run executes again
            // with the current values.
            DatabaseService.GetService().AppSettingsInfo = DatabaseService.GetService().AppSettingsInfo;
            DatabaseService.GetService().AppsettingsHistory = DatabaseService.GetService().AppsettingsHistory;
        }


        private void VideoImageCB_Click(object sender, RoutedEventArgs e)
        {
            // Updates the service-wide flip flag, the saved per-user setting and the live preview
            // together, so all three stay in step.
            VideoService.GetService().IsLocalPreviewFlip = VideoImageCB.IsChecked.GetValueOrDefault();
            localAppSetting.DefaultMicCameraConfig.LocalVideoPreviewFlipping = VideoImageCB.IsChecked.GetValueOrDefault();
            StringDbManager.GetInstance().UpdateLocalAppSetting(AccountService.GetService().LoginResponse?.indentity, localAppSetting);

            NemoServiceFactory.getNemoService()?.SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.VIDCAPORD_LOCAL, VideoImageCB.IsChecked.GetValueOrDefault());
        }

        private void CallDefaultVideoCb_OnClick(object sender, RoutedEventArgs e)
        {
            localAppSetting.DefaultMicCameraConfig.IsSettingDisableCamera = (CallDefaultVideoCb?.IsChecked).GetValueOrDefault();
            // Records that the user changed the default explicitly.
            localAppSetting.DefaultMicCameraConfig.IsUserChangedSetting = true;
            StringDbManager.GetInstance().UpdateLocalAppSetting(AccountService.GetService().LoginResponse?.indentity, localAppSetting);
            // The new default is also pushed straight into the call's video-mute state.
            CallService.GetService().InCallVideoMute = localAppSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = AppUIState.getIntance().MainControlWindow;
            // Any overlay left from an earlier load is closed before a new one is created for the
            // main control window.
            windowOverlay?.Close();
            windowOverlay = new WindowOverlay(LocalCameraBd, win);

            if (windowOverlay != null)
            {
                // A VideoHWND element is reset to a new parent before it is placed in the
                // overlay's border.
                if (elemt is VideoHWND xe)
                {
                    xe.ResetParent();
                }
                windowOverlay.CameraBorder.Child = elemt;
            }
            windowOverlay.Show();

            // Keeps the overlay aligned with the page whenever the page is resized.
            this.SizeChanged += SettingsVideoSetPage_SizeChanged;
        }

        private void SettingsVideoSetPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (windowOverlay != null)
            {
                windowOverlay.OnSizeLocationChanged();
            }
        }
    }
}
