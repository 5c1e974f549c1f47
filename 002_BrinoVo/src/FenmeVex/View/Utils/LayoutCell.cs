/*
 * Hosts one video tile in a call layout on top of the shared base cell, filling it from layout
 * results, the local preview or a content picture. UpdateLayoutCell takes a layout element and
 * clears the active-speaker flag for main sessions. It then either shows a name, state text and
 * avatar through the base notify path, or hands a video element or picture to the base. The cell
 * remembers the call URI, session id and mute flag it last showed: GetVolumePersent uses the URI
 * to find its audio energy, and UpdateAudioVolume uses the mute flag as a gate. One static tip
 * window is shared by every cell.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.MiniWindow;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UICommons.Base;
using WinXYSDK;

namespace FenmeVex.View.Utils
{
    public class LayoutCell : UICommons.Base.CommonLayoutCell
    {
        /// <summary>
        /// The base gets the static tip window as it stands when this cell is constructed, which is
        /// null until InitTipPopWin has run.
        /// </summary>
        public LayoutCell() : base(mVideoTipWin)
        {
            // These images and the brush are static, so each new cell reloads the same shared
            // values; FindResource throws if a key is missing, and the cast throws if the resource
            // has another type.
            LayoutCell.MicMuteImage = (BitmapImage)Application.Current.FindResource("imgMicMuteOnVideo");
            LayoutCell.MicVolumeImage = (BitmapImage)Application.Current.FindResource("imgMuteMic");
            LayoutCell.MicBaseImage = (BitmapImage)Application.Current.FindResource("imgMuteMicBase");
            LayoutCell.MicVolumeBrush = (SolidColorBrush)Application.Current.FindResource("MicVolumeBar");
            LayoutCell.LayoutCellBgImage = (BitmapImage)Application.Current.FindResource("imgLayoutItemBG");
            LayoutCell.DefaultRoundHeadImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
            this.Loaded += new RoutedEventHandler(LayoutCell_Loaded);
            // Removing before adding keeps LayoutCell_SizeChanged subscribed once, since delegates
            // to the same method on the same instance compare equal.
            this.SizeChanged -= new SizeChangedEventHandler(LayoutCell_SizeChanged);
            this.SizeChanged += LayoutCell_SizeChanged;
        }

        #region Attributes

        private ILog log = LogManager.GetLogger(typeof(LayoutCell).Name);
        /// <summary>
        /// Image for a content picture without a native view, created on first need and reused on
        /// later updates.
        /// </summary>
        private Image mPicContent = null;
        /// <summary>
        /// Shared by all cells; created by InitTipPopWin and cleared by ReleaseTipPopWin.
        /// </summary>
        private static VideoTipWin mVideoTipWin;
        public delegate void SizeChangedEvent();

        /// <summary>
        /// sessionId stays -1 until a video element is shown; callUri stays empty until a layout
        /// update sets it, and until then GetVolumePersent returns 0.
        /// </summary>
        public int sessionId = -1;
        public string callUri = "";
        /// <summary>
        /// Native window handle of the shown video element when it is a VideoHWND, otherwise
        /// IntPtr.Zero.
        /// </summary>
        public IntPtr childrenHwnd = IntPtr.Zero;
        /// <summary>
        /// Starts true, so UpdateAudioVolume ignores volumes until a preview or layout update
        /// reports the audio as unmuted.
        /// </summary>
        public bool isAudioMute_ = true;
        public UILayoutResultElementManaged info = null; //布局时的元素信息。
        public SizeChangedEvent sizeChangedEvent = null;

        #endregion

        #region popup提示窗口
        ///<summary>
        /// 必要的高频重叠顶置窗口， 提供给FenmeVex用
        ///</summary>
        public static void InitTipPopWin(System.Windows.FrameworkElement parentFe, int CommonMultiple)
        {

            // A window is made only when none exists or the last one was closed, so repeated calls
            // with another parent or multiple keep the existing window.
            if (mVideoTipWin == null || mVideoTipWin.IsClosed)
            {
                mVideoTipWin = new VideoTipWin("VedioTipPopWin", parentFe);
                mVideoTipWin.InitGrid(CommonMultiple);
                mVideoTipWin.Show();
            }
        }

        public static Window TipPopWin
        {
            get { return mVideoTipWin; }
        }

        public static void ReleaseTipPopWin()
        {
            if (mVideoTipWin != null)
            {
                mVideoTipWin.Close();
                // Nulling the field lets the next InitTipPopWin create a fresh window.
                mVideoTipWin = null;
            }
        }

        #endregion

        /// <summary>
        /// Last size bucket seen; because it starts at P1080, a first resize that lands in P1080
        /// raises no event.
        /// </summary>
        private VedioSize preVedioSize = VedioSize.P1080;

        private void LayoutCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While follow-up is disabled, preVedioSize is not updated either, so enabling it
            // later compares against the bucket recorded before.
            if (!MainViewModel.GetInstance().EnableWindowSizeFollowup)
                return;

            VedioSize temp = CustomLayoutMgr.GetVedioSizeByWH(this.ActualWidth, this.ActualHeight);
            // sizeChangedEvent fires only when the size moves into another bucket, not on every
            // pixel change.
            if (temp != preVedioSize)
            {
                preVedioSize = temp;
                if (sizeChangedEvent != null)
                    sizeChangedEvent();
            }
        }

        private void LayoutCell_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 获取音量百分比
        /// </summary>
        /// <returns></returns>
        public double GetVolumePersent()
        {
            // Energy is scaled from 0–127 to 0–100, for example 64 gives 64 * 100 / 127 ≈ 50.4;
            // missing meters, an empty callUri or no matching entry give 0, and the first match
            // wins.
            double volume = 0;
            if (AudioService.GetService().AudioMeterInfos == null || string.IsNullOrEmpty(callUri))
            {
                return volume;
            }
            foreach (var item in AudioService.GetService().AudioMeterInfos)
            {
                if (item.callUri == callUri)
                {
                    volume = item.energy * 100.0 / 127.0;
                    break;
                }
            }
            return volume;
        }

        public override void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute, bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false)
        {
            // Records the mute flag for UpdateAudioVolume before choosing which base view to show.
            isAudioMute_ = isAudioMute;
            // With the local camera muted, the localized preview label, the mute text and the
            // shared round image are shown instead of the video element.
            if (isVideoMute)
            {
                base.UpdateNotify((string)Application.Current.FindResource("localPreviewLable"), (string)Application.Current.FindResource("layoutStateMute"), isAudioMute, false, MainViewModel.GetInstance().RoundImage, delayPopWin, hidePopWin, isPIP);
            }
            else
            {
                base.UpdateFrameworkElement(tartget, displayname, "element: local preview is null.", isAudioMute, false, true, delayPopWin, hidePopWin, isPIP);
            }
        }

        private void UpdatePicContent(FrameworkElement picContent, bool isPIP = false)
        {
            base.UpdateFrameworkElement(picContent, string.Empty, "element: pic content is null.", false, false, false, false, false, isPIP);
        }

        public void UpdateAudioVolume(double dVolume = -1)
        {
            // Volumes are dropped while muted and when outside 0–100, including the default -1, so
            // a call without an argument changes nothing.
            if (isAudioMute_)
                return;

            if (dVolume < 0 || dVolume > 100)
                return;
            base.UpdateVolume(dVolume);

        }

        public override void UpdateLayoutCell(object layoutInfo, bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false, bool displayNameLeftTop = false)
        {
            // A layout object of another type becomes null here; it is logged and ignored, and
            // info keeps that null.
            this.info = layoutInfo as UILayoutResultElementManaged;
            if (info == null)
            {
                log.Warn("layoutInfo is null.");
                return;
            }


            //屏蔽共享布局填充时存在自己的封面图，不影响正常视频区布局
            if (info.sessionType == AVSessionTypeManaged.AVSessionTypeMain && info.isActiveSpeaker)
            {
                // This changes the caller's layout element itself, since the type is a reference
                // type.
                info.isActiveSpeaker = false;
            }

            log.Debug("UpdateLayoutCell info:" + JsonUtil.toJson(info));
            BitmapImage imgHead = AvatarService.GetService().GetAvatarImage(info.callUri);
            // Taken from the layout element so later UpdateAudioVolume calls follow the remote
            // participant's audio mute.
            isAudioMute_ = info.isAudioMute;

            // Stays null for non-main sessions or when no watermark is required, and is passed to
            // the base that way.
            string apparentWatermarkText = null;
            if (info.sessionType == AVSessionTypeManaged.AVSessionTypeMain //主视频
                && WatermarkUtil.IsShowApparentWatermark() //需要显示水印
                )
            {
                apparentWatermarkText = WatermarkUtil.GetApparentWatermarkText(true);
            }

            // Any state other than content video shows the decoded remote name, a state text and
            // the avatar, falling back to DefaultRoundHeadImage when AvatarService returns none.
            if (info.layoutState != LayoutVideoStateManaged.LayoutVideoStateContentVideo)
            {
                base.UpdateNotify(UICommons.Base.Utils.DecodeBase64String(info.remoteName),
                    GetRemoteVideoStateString(info.layoutState, info.videoMuteReason),
                    info.isAudioMute,
                    info.isActiveSpeaker,
                    imgHead == null ? DefaultRoundHeadImage : (ImageSource)imgHead,
                    false, delayPopWin, hidePopWin, isPIP,
                    apparentWatermarkText);
                this.callUri = info.callUri;
            }
            else
            {
                // A main session with no native view id is a shared picture: one Image, bound
                // two-way to ContentImage on its inherited DataContext, is built once and reused.
                // callUri and sessionId keep their earlier values in this branch.
                if (info.uiResource.viewId == IntPtr.Zero && info.sessionType == AVSessionTypeManaged.AVSessionTypeMain)
                {
                    if (mPicContent == null)
                    {
                        mPicContent = new System.Windows.Controls.Image();
                        Binding bindingContent = new Binding();
                        bindingContent.Mode = BindingMode.TwoWay;
                        bindingContent.Path = new System.Windows.PropertyPath("ContentImage");
                        mPicContent.SetBinding(Image.SourceProperty, bindingContent);
                    }
                    UpdatePicContent(mPicContent, isPIP);
                }
                else
                {
                    this.callUri = info.callUri;
                    this.sessionId = (int)info.sessionId;
                    // With no service the null-conditional call yields a null element, which the
                    // base receives together with the "is null" message.
                    FrameworkElement element = NemoServiceFactory.getNemoService()?.getVideoElement(info.dataSourceID);
                    // A WPF element can have only one parent, so both hosts of the mini call
                    // window are emptied before the video element is placed in this cell.
                    MiniCallSessionWindow.elemhost.Child = null;
                    MiniCallSessionWindow.MiniElementHostBorder.Child = null;
                    base.UpdateFrameworkElement(element, UICommons.Base.Utils.DecodeBase64String(info.remoteName),
                        "element: " + info.callUri + " is null.", info.isAudioMute, info.isActiveSpeaker
                        , false, delayPopWin, hidePopWin, isPIP, displayNameLeftTop,
                        apparentWatermarkText);

                    // The handle is logged in hex, and PrintInfo runs only for VideoHWND elements.
                    this.childrenHwnd = element as VideoHWND == null ? IntPtr.Zero : (element as VideoHWND).GetHwnd();
                    log.Info("UpdateLayoutCell:" + info.dataSourceID + ", element: " + element + ",name:" + info.remoteName
                                           + ".element Hwnd:" + childrenHwnd.ToString("x") + ".");
                                (element as VideoHWND)?.PrintInfo();
                }
            }
        }

        #region Helper Method

        /// <summary>
        /// A mute with an unlisted reason and any unlisted state both fall back to layoutStateMute,
        /// CUCalladdr and Local share the audio-only text, and Res.GetString gives an empty string
        /// for a missing key.
        /// </summary>
        private string GetRemoteVideoStateString(LayoutVideoStateManaged state, MuteReasonManaged videoMuteReason)
        {
            string result = string.Empty;
            switch (state)
            {
                case LayoutVideoStateManaged.LayoutVideoStateMute:
                    result = Res.GetString("layoutStateMute");
                    if (videoMuteReason == MuteReasonManaged.MuteReasonUser)
                    {
                        result = Res.GetString("layoutStateVideoMuteByUser");
                    }
                    else if (videoMuteReason == MuteReasonManaged.MuteReasonBwlimit)
                    {
                        result = Res.GetString("layoutStateVideoMuteByBwlimit");
                    }
                    else if (videoMuteReason == MuteReasonManaged.MuteReasonNoAudio)
                    {
                        result = Res.GetString("layoutStateVideoMuteByNoinput");
                    }
                    else if (videoMuteReason == MuteReasonManaged.MuteReasonConfMgr)
                    {
                        result = Res.GetString("layoutStateVideoMuteByConfmanager");
                    }

                    break;
                case LayoutVideoStateManaged.LayoutVideoStateRequesting:
                    result = Res.GetString("layoutStateRequesting");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateNetworkBad:
                    result = Res.GetString("layoutStateNetBad");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateNoDecoder:
                    result = Res.GetString("LayoutStateNoDecoder");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateTelephone:
                    result = Res.GetString("layoutStateTelephone");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateCUCalladdr:
                    result = Res.GetString("layoutStateAudioOnly");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateLocal:
                    result = Res.GetString("layoutStateAudioOnly");
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateNocpuresource:
                    result = Res.GetString("layoutStateNoCpuResource");
                    break;
                default:

                    result = Res.GetString("layoutStateMute");
                    break;
            }

            return result;
        }


        #endregion

    }
}
