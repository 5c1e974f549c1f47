/*
 * Modal dialog for choosing what to share as a second content stream: either a local camera other
 * than the one sending main video, or a media URL. The camera list is built from the video service
 * at construction, and again through the public onMediaDeviceChanged when a capture device event
 * arrives. Selection changes keep mSharingCameraLink pointing at the matching raw device. On
 * confirm, a camera is bound to the content capture slot and a dual stream is started, or a URL is
 * handed to ContentService as a media file stream. OnConfirm lets the caller take part in deciding
 * whether the camera stream starts.
 */
using log4net;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Service;
using WinXYSDK;
using FenmeVex.ViewModel;
using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.Types;

namespace FenmeVex.View
{
    /// <summary>
    /// SharingCameraSettingWindow.xaml 的交互逻辑
    /// 选择共享的摄像头
    /// </summary>
    public partial class SharingCameraSettingWindow : Window
    {
        DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();

        /// <summary>
        /// Raw device list from the video service; combo box indices map into it, shifted by one
        /// past the camera skipped as the main video input.
        /// </summary>
        MediaDevInfoManaged[] videoInDeviceList = null;

        /// <summary>
        /// True while InitAppSettingsInfo rebuilds the list, so VideoInCbox_SelectionChanged
        /// ignores the Clear and SelectedIndex changes made by the code.
        /// </summary>
        bool isInitSelectChanged = true;

        private static readonly ILog log = LogManager.GetLogger("SharingCameraSettingWindow");

        /// <summary>
        /// 当用户确认当前操作并返回当前响应Action 的结果
        /// </summary>
        public Func<UIDualStreamSharingType, bool> OnConfirm;

        public SharingCameraSettingWindow()
        {
            InitializeComponent();
            InitAppSettingsInfo();
        }

        private string mUserId = string.Empty;
        public void InitAppSettingsInfo()
        {
            mUserId = AccountService.GetService().UserProfile.id.ToString();
            mAppSettngsInfo = DatabaseService.GetService().AppSettingsInfo;

            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            // Re-reads the settings first so the skip check in InitVideoInDeviceList uses the
            // current main camera ID.
            mAppSettngsInfo = DatabaseService.GetService().AppSettingsInfo;
            log.Info("onMediaDeviceChanged type: " + type + ", evt:" + evt);
            if (type == MediaDevTypeManaged.vidcapdev)
            {
                InitVideoInDeviceList();
            }
        }

        private void InitVideoInDeviceList()
        {
            VideoInCbox.Items.Clear();
            videoInDeviceList = VideoService.GetService().GetVideoCaptureDevList();
            // With no devices the combo box stays empty and mSharingCameraLink keeps its previous
            // value.
            if (videoInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }

            //筛选掉默认采集设备
            for (int i = 0; i < videoInDeviceList.Length; i++)
            {
                // Outside audio-only calls, the camera already used for main video (videoInID) is
                // left out so it is not offered as content as well; in audio calls every camera is
                // listed.
                if ( CallService.GetService().DialType!= UIDialType.Audio &&
                    videoInDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.videoInID))
                    continue;
                VideoInCbox.Items.Add(new CameraListItem(videoInDeviceList[i]));
            }

            if (VideoInCbox.Items.Count > 0)
            {
                VideoInCbox.SelectedIndex = 0;
                // Combo index 0 is raw device 0 unless that device was skipped, in which case it
                // is raw device 1. Example: raw [Main, B, C] gives combo [B, C], and selection 0
                // maps to B at raw index 1.
                if (CallService.GetService().DialType != UIDialType.Audio && videoInDeviceList[0].symbolicLink.Equals(mAppSettngsInfo.videoInID))
                    mSharingCameraLink = videoInDeviceList[1].symbolicLink;
                else
                    mSharingCameraLink = videoInDeviceList[0].symbolicLink;
            }
        }

        string mSharingCameraLink = string.Empty;

        /// <summary>
        /// 选择摄像头发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoInCbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = VideoInCbox.SelectedIndex;
            if (index < 0 || isInitSelectChanged) return;
            if (index > videoInDeviceList.Length) return;

            // Converts the combo index back to a raw index: if the skipped main camera lies within
            // the first index+1 raw entries, the item sits one place further on. Example: raw [B,
            // Main, C] gives combo [B, C]; index 1 checks [B, Main], finds Main and becomes 2 (C),
            // while index 0 checks [B] and stays 0.
            if (CallService.GetService().DialType != UIDialType.Audio && videoInDeviceList.Take(index + 1).Any(d => d.symbolicLink.Equals(mAppSettngsInfo.videoInID)))
                index = index + 1;
            mSharingCameraLink = videoInDeviceList[index].symbolicLink;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            if (LocalRBtn.IsChecked??false)
            {
                // An empty link means no camera could be picked, so nothing is chosen or started.
                if (mSharingCameraLink == string.Empty || mSharingCameraLink.Length == 0)
                    return;
                ChooseDevParamManaged param = new ChooseDevParamManaged();
                param.devType = MediaDevTypeManaged.vidcapdev;
                param.symbolicLink = mSharingCameraLink;
                // Targets the content capture ordinal, not the primary ordinal that SettingWindow
                // uses for the preview flip.
                param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.vidCapContent;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                // In audio-video calls the received-content window is closed before local sharing
                // begins.
                if(CallService.GetService().DialType == UIDialType.AudioVideo)
                    AppUIState.getIntance().CloseContentRecvWindow();
                // With no OnConfirm handler ret is null, so the start below then depends only on
                // the dual stream state.
                bool? ret = OnConfirm?.Invoke(UIDualStreamSharingType.Camera);
                ContentService.GetService().SharingLocalCameraLink = mSharingCameraLink;
                ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.Camera;
                // Starts the external-camera stream when the caller approved, or whenever the dual
                // stream state is anything other than wait.
                if (ret == true || ContentService.GetService().DualStreamState != DualStreamStateManaged.wait) {
                    NemoServiceFactory.getNemoService()?.dualStreamStart(CallService.GetService().CallIndex, DualStreamModeManaged.extCamera, DualStreamTypeManaged.cont, AnnotationService.GetService().EnableAnnotation);//启动双流共享
                }
                Close();
            }
            else
            {
                // The URL branch goes through ContentService.StartDualStream instead of the SDK,
                // storing the trimmed URL as the file path and clearing the file name.
                string sharedCameraUrl = UrlTbox.Text.Trim();
                if (sharedCameraUrl == string.Empty || sharedCameraUrl.Length == 0)
                    return;
                if (CallService.GetService().DialType == UIDialType.AudioVideo)
                    AppUIState.getIntance().CloseContentRecvWindow();
                ContentService.GetService().MediaSharingFileName = string.Empty;
                ContentService.GetService().MediaSharingFilePath = sharedCameraUrl;
                ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.MediaUrl;
                ContentService.GetService().DualStreamMode = DualStreamModeManaged.file;
                ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.mediaFile, AnnotationService.GetService().EnableAnnotation);
                Close();
            }
        }

        /// <summary>
        /// 移动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void LocalRBtn_Click(object sender, RoutedEventArgs e)
        {
            // The radio buttons are set by hand as a pair, and only the matching input is enabled.
            // Yes_Button_Click uses the camera list or the URL box depending on LocalRBtn.
            LocalRBtn.IsChecked = true;
            UrlRBtn.IsChecked = false;

            VideoInCbox.IsEnabled = true;
            UrlTbox.IsEnabled = false;
        }

        private void UrlRBtn_Click(object sender, RoutedEventArgs e)
        {
            LocalRBtn.IsChecked = false;
            UrlRBtn.IsChecked = true;

            VideoInCbox.IsEnabled = false;
            UrlTbox.IsEnabled = true;
        }
    }
}
