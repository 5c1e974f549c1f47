/*
 * Drives a WPF window that plays a playlist of local media files through the media service from
 * NemoServiceFactory.getNemoService() and shares them as a dual stream in the current call. The
 * playlist, the current file's name and path and the dual-stream mode all live in the shared
 * ContentService, which this window both reads and writes. OpenNextMediaFile opens whatever path
 * ContentService holds. If the file needs another dual-stream mode, it stops the stream and leaves
 * a flag that CheckRestartDualStream consumes. onMediaFileEvent starts playback after PLAY_INFO,
 * attaches the video after START_DONE, moves the progress bar and, on STOP_DONE, picks the next
 * file by PlayMode. The rest covers window chrome: maximize bounds through WM_GETMINMAXINFO,
 * resizing, the collapsible playlist animation and drag-reordering of the list.
 */
using log4net;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using FenmeVex.Controls;
using FenmeVex.Model;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using FenmeVex.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using UICommons.Base;
using WinXYSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// Playback order chosen from the play-mode popup. PLAY_MODE_DEFAULT is assigned when a button
    /// tag matches none of the known modes, and at the end of a file it leaves playback stopped
    /// with the replay button shown.
    /// </summary>
    public enum PlayMode
    {
        PLAY_MODE_DEFAULT = -1,
        PLAY_MODE_SINGLE = 0,
        PLAY_MODE_LOOP = 1,
        PLAY_MODE_RANDOM = 2,
        PLAY_MODE_ORDER = 3
    }

    /// <summary>
    /// MediaFileShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MediaFileShareWindow : OWindow, IBaseWindowView
    {

        /// <summary>
        /// Setting the mode also refreshes the tooltip text, so assign through this property rather
        /// than mPlayMode to keep the two in step. The field starts as PLAY_MODE_ORDER, matching
        /// the tooltip text the constructor sets.
        /// </summary>
        public PlayMode PlayMode
        {
            get { return mPlayMode; }
            set
            {
                mPlayMode = value;
                this.SetPlayModeToolTip(mPlayMode);
            }
        }
        /// <summary>
        /// 设置播放模式字段
        /// </summary>
        /// <param name="mPlayMode"></param>
        private void SetPlayModeToolTip(PlayMode mPlayMode)
        {
            // PLAY_MODE_DEFAULT and unknown values leave the previous tooltip text in place; every
            // other mode looks up its string resource.
            switch (mPlayMode)
            {
                case PlayMode.PLAY_MODE_DEFAULT:
                    break;
                case PlayMode.PLAY_MODE_SINGLE:
                    tb_playmode_tooltip.Text = (string)Application.Current.FindResource("MEDIA_SHARING_PLAY_SINGLE");
                    break;
                case PlayMode.PLAY_MODE_LOOP:
                    tb_playmode_tooltip.Text = (string)Application.Current.FindResource("MEDIA_SHARING_PLAY_LOOP");
                    break;
                case PlayMode.PLAY_MODE_RANDOM:
                    tb_playmode_tooltip.Text = (string)Application.Current.FindResource("MEDIA_SHARING_PLAY_RANDOM");
                    break;
                case PlayMode.PLAY_MODE_ORDER:
                    tb_playmode_tooltip.Text = (string)Application.Current.FindResource("MEDIA_SHARING_PLAY_ORDER");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Video element fetched from the media service on START_DONE. ReCalcMediaRatio resizes it
        /// together with bdMedia, and it is not replaced when an audio-only file starts.
        /// </summary>
        private FrameworkElement elem;
        /// <summary>
        /// Performs border resizing and window dragging; the Resize, DisplayResizeCursor,
        /// ResetCursor and Drag handlers forward to it.
        /// </summary>
        private WindowResizer resizer;
        private float lastH;
        private float lastW;
        /// <summary>
        /// Holds the popup's transparent input window so the animation Completed handlers in
        /// collapse_click can clear its Left animation.
        /// </summary>
        private Window win;
        /// <summary>
        /// Playlist index under the mouse when a drag starts, or -1; HandlePlayListDrop ignores
        /// drops while it is negative.
        /// </summary>
        private int oldIndex = -1;

        //Window大小是否改变
        private bool bFullScreen = false;

        //媒体文件播放时长
        private long mMediaDueation = -1;
        //视频解析比例
        private float mRatioTemplate = 16f / 9f;
        //默认音量
        private float mVolumeValue = 50f;
        //播放是否是音频播放
        private bool mAudioOnly = false;
        //当前是否是视频播放
        private bool mVideoOnly = false;
        //是否按下进度条
        private bool mProgressSliderBtnDown = false;
        //loop播放点击次数
        private bool mLoopPlaybackClick = false;

        /// <summary>
        /// Drives the AudioFreqSlider bars every 150 ms. It is started in the constructor,
        /// restarted on START_DONE for audio-only files, stopped on PAUSE_DONE, and stopped and
        /// closed in Window_Closed.
        /// </summary>
        private System.Timers.Timer mAudioFreqTimer = null;
        //鼠标未移出
        private int WM_MOUSELEAVE = 0x02A3;
        private int WM_MOUSEMOVE = 0x0200;

        /// <summary>
        /// Lets the collapse button become fully opaque the first time the mouse enters the window;
        /// later entries do nothing.
        /// </summary>
        private bool bFirstIn = true;


        /// <summary>
        /// Gates VolumeSlider_ValueChanged so slider moves before the first PLAY_INFO event do not
        /// reach the media service. It is set on PLAY_INFO and is not cleared anywhere in this
        /// class.
        /// </summary>
        private bool mIsMediaFilePrepare = false;

        private PlayMode mPlayMode = PlayMode.PLAY_MODE_ORDER;




        /// <summary>
        /// True while the playlist column is collapsed to zero width. collapse_click reads it to
        /// choose a direction, and only the column animation's Completed handler flips it, so it
        /// changes after the animation ends.
        /// </summary>
        public bool IsCollapse { get; set; } = false;
        private static ILog log = LogManager.GetLogger("CallSessionWindow");
        /// <summary>
        /// Length in milliseconds of both collapse animations, the playlist column's and the input
        /// window's.
        /// </summary>
        private static readonly double DURATION = 500.0;
        /// <summary>
        /// One random source reused by randomPlay for every pick.
        /// </summary>
        Random rdm = new Random();

        /// <summary>
        /// Sets up the view for the current share type, clears the shared playlist state on unload,
        /// wires the slider and list mouse handlers and starts the bar timer. In a media-URL share
        /// the playlist column, collapse button, progress row and toolbar row are all hidden or
        /// given zero size, leaving only the video.
        /// </summary>
        public MediaFileShareWindow()
        {
            this.InitializeComponent();
            tb_playmode_tooltip.Text = Res.GetString("MEDIA_SHARING_PLAY_ORDER");
            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
            {
                column_playList.Width = new GridLength(0, GridUnitType.Pixel);
                btn_collapse.Visibility = System.Windows.Visibility.Hidden;
            }

            this.DataContext = new MediaFileShareViewModel(this);
            // On unload the shared current file name, path and playlist in ContentService are
            // cleared, so nothing carries over to the next reader of ContentService.
            this.Unloaded += (s, e) =>
            {
                ContentService.GetService().MediaSharingFileName = "";
                ContentService.GetService().MediaSharingFilePath = "";
                ContentService.GetService().MediaFilePlayList.Clear();
            };

            resizer = new WindowResizer(this);

            // Passing true for handledEventsToo makes these handlers run even after Slider or
            // ListBox has marked the mouse-down or mouse-up event handled for its own click.
            // Without it, the seek and drag-start logic would not fire.
            ProgressBarSlider.AddHandler(UIElement.MouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(ProgressSlider_MouseLeftDown), true);
            ProgressBarSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(ProgressSlider_MouseLeftUp), true);
            playListBox.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePlayListMouseLeftDown), true);
            SetTitleName();
            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
            {
                this.progressHeight.Height = new GridLength(0);
                toolbarHeight.Height = new GridLength(0);
            }

            //声音监听
            mAudioFreqTimer = new System.Timers.Timer();
            // Elapsed is raised on a thread-pool thread, which is why the handler marshals its
            // slider updates to the UI dispatcher. With AutoReset and a 150 ms interval it keeps
            // firing until stopped.
            mAudioFreqTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnAudioInputTimerEvent);
            mAudioFreqTimer.Interval = 150;
            mAudioFreqTimer.AutoReset = true;
            mAudioFreqTimer.Enabled = true;
            mAudioFreqTimer.Start();
        }

        /// <summary>
        /// Hook installed on the video element's HwndSource on START_DONE. It returns zero without
        /// setting handled, so every message goes on to default processing; being virtual, a
        /// subclass can override it.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Animates the 30 bars of the audio-only view. Each tick draws one random value from 0 to
        /// 99, and each bar gets that value plus a fixed offset, wrapped with % 100. For example,
        /// tempValue 90 gives bar 0 the value 90, bar 1 (90+5)%100 = 95 and bar 2 (90+20)%100 = 10.
        /// </summary>
        private void OnAudioInputTimerEvent(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Random rd = new Random();
                int tempValue = rd.Next(0, 100);
                AudioFreqSlider0.Value = tempValue;
                AudioFreqSlider1.Value = (tempValue + 5) % 100;
                AudioFreqSlider2.Value = (tempValue + 20) % 100;
                AudioFreqSlider3.Value = (tempValue + 10) % 100;
                AudioFreqSlider4.Value = (tempValue + 30) % 100;
                AudioFreqSlider5.Value = (tempValue + 25) % 100;
                AudioFreqSlider6.Value = (tempValue + 40) % 100;
                AudioFreqSlider7.Value = (tempValue + 20) % 100;
                AudioFreqSlider8.Value = (tempValue + 5) % 100;
                AudioFreqSlider9.Value = (tempValue + 25) % 100;
                AudioFreqSlider10.Value = (tempValue + 2) % 100;
                AudioFreqSlider11.Value = (tempValue + 20) % 100;
                AudioFreqSlider12.Value = (tempValue + 15) % 100;
                AudioFreqSlider13.Value = (tempValue + 35) % 100;
                AudioFreqSlider14.Value = (tempValue + 20) % 100;
                AudioFreqSlider15.Value = (tempValue + 10) % 100;
                AudioFreqSlider16.Value = (tempValue + 30) % 100;
                AudioFreqSlider17.Value = (tempValue + 5) % 100;
                AudioFreqSlider18.Value = (tempValue + 15) % 100;
                AudioFreqSlider19.Value = (tempValue + 3) % 100;
                AudioFreqSlider20.Value = (tempValue + 35) % 100;
                AudioFreqSlider21.Value = (tempValue + 50) % 100;
                AudioFreqSlider22.Value = (tempValue + 15) % 100;
                AudioFreqSlider23.Value = (tempValue + 40) % 100;
                AudioFreqSlider24.Value = (tempValue + 25) % 100;
                AudioFreqSlider25.Value = (tempValue + 50) % 100;
                AudioFreqSlider26.Value = (tempValue + 30) % 100;
                AudioFreqSlider27.Value = (tempValue + 10) % 100;
                AudioFreqSlider28.Value = (tempValue + 30) % 100;
                AudioFreqSlider29.Value = (tempValue + 35) % 100;
            }));
        }

        /// <summary>
        /// Reacts to media-file events by type. For one file the expected sequence is PLAY_INFO
        /// (duration, ratio, volume, then mediaFileStart), START_DONE (video element or audio view,
        /// playlist highlight), repeated POSITION_CHANGED, and finally STOP_DONE. It changes UI
        /// elements directly, so it has to run on the UI thread.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged info)
        {
            if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_PLAY_INFO)
            {
                // FormatProgressTime reads the stored duration to choose between mm:ss and
                // HH:mm:ss, so it must be set before the total time is formatted below.
                mMediaDueation = info.duration;
                //得到视频宽高比
                SetMediaRatio(info);
                // Runs after SetMediaRatio because it sizes bdMedia from the new mRatioTemplate.
                ReCalcMediaRatio();
                //全局计时器
                tbTopTime.Text = FormatProgressTime(mMediaDueation);
                startBtn.Visibility = System.Windows.Visibility.Hidden;
                pauseBtn.Visibility = System.Windows.Visibility.Visible;
                replayBtn.Visibility = System.Windows.Visibility.Hidden;

                // Audio without video swaps bdMedia for the bar panel; any other combination shows
                // the video area.
                if (info.hasAudio && !info.hasVideo)
                {
                    this.mAudioOnly = true;
                    bdMedia.Visibility = Visibility.Hidden;
                    AudioOnlySP.Visibility = Visibility.Visible;
                }
                else
                {
                    this.mAudioOnly = false;
                    bdMedia.Visibility = Visibility.Visible;
                    AudioOnlySP.Visibility = Visibility.Hidden;
                }

                // mVideoOnly is true only for video with no audio track; such files skip the
                // volume call here and in VolumeSlider_ValueChanged.
                if (!info.hasAudio && info.hasVideo)
                {
                    this.mVideoOnly = true;
                }
                else
                {
                    this.mVideoOnly = false;
                }
                // The slider's 0 to 100 range is scaled to 0 to 1, so a slider at 50 sends 0.5.
                if (!mVideoOnly)
                    NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume((float)(VolumeSlider.Value / 100));
                mIsMediaFilePrepare = true;

                // Playback starts as soon as the file info arrives; mIsMediaFilePrepare is set
                // just before this, so the volume slider takes effect from here on.
                NemoServiceFactory.getNemoService()?.mediaFileStart();
            }
            else if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_START_DONE)
            {
                // The old child is detached before a new element is attached; audio-only files
                // leave bdMedia empty.
                bdMedia.Child = null;
                if (!mAudioOnly)
                {
                    // The element takes bdMedia's current size, which ReCalcMediaRatio set on
                    // PLAY_INFO, so the video starts at the fitted size.
                    elem = NemoServiceFactory.getNemoService()?.getVideoElement4MediaFile();
                    elem.Width = bdMedia.Width;
                    elem.Height = bdMedia.Height;
                    elem.HorizontalAlignment = HorizontalAlignment.Stretch;
                    elem.VerticalAlignment = VerticalAlignment.Stretch;
                    bdMedia.HorizontalAlignment = HorizontalAlignment.Center;
                    bdMedia.VerticalAlignment = VerticalAlignment.Center;
                    bdMedia.Child = elem;
                    // PresentationSource.FromVisual gives null while the element is not in a
                    // presented visual tree, hence the null-conditional AddHook.
                    HwndSource h = (PresentationSource.FromVisual(elem) as HwndSource);
                    h?.AddHook(new HwndSourceHook(WndProc));

                }
                else
                {
                    tb_share_audio_only.Visibility = System.Windows.Visibility.Visible;
                    tb_share_audio_pause.Visibility = System.Windows.Visibility.Hidden;
                    AudioOnlySP.Visibility = Visibility.Visible;
                    mAudioFreqTimer.Start();
                }
                // Every entry's playing mark is cleared, and only entries whose path and file name
                // both match the shared current file are marked "playing" and selected.
                foreach (var item in ContentService.GetService().MediaFilePlayList)
                {
                    item.CurPlaying = "";
                    if (item.mFilePath.Equals(ContentService.GetService().MediaSharingFilePath) 
                        && item.mSafeFileName.Equals(ContentService.GetService().MediaSharingFileName))
                    {
                        item.CurPlaying = "playing";
                        int index = ContentService.GetService().MediaFilePlayList.IndexOf(item);
                        //将开始播放的item设置为选中状态
                        playListBox.SelectedIndex = index;
                        //当选中item为最后一个item时且播放模式为顺序播放时，不可点击播放完成前进按钮
                        if (index == playListBox.Items.Count - 1 && PlayMode == PlayMode.PLAY_MODE_ORDER)
                        {
                            btnNext.IsEnabled = false;
                        }
                        else
                        {
                            btnNext.IsEnabled = true;
                        }
                    }
                }

            }
            else if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_POSITION_CHANGED)
            {
                //进度条计时器
                long position = info.position;
                // Position becomes a 0 to 100 percentage: duration 200000 and position 50000 give
                // 25. The update is skipped while the user holds the thumb, so it is not pulled
                // back mid-drag, and when the duration is zero, so there is no division by zero.
                if (mMediaDueation != 0 && !mProgressSliderBtnDown)
                    ProgressBarSlider.Value = (double)position * 100 / mMediaDueation;

                tbCurrentTime.Text = FormatProgressTime(position);
            }
            else if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_PAUSE_DONE)
            {
                // On pause only the audio-only view changes here: its playing and paused labels
                // swap and the bars stop. pauseBtn_Click has already switched the buttons.
                if (mAudioOnly)
                {
                    tb_share_audio_only.Visibility = System.Windows.Visibility.Hidden;
                    tb_share_audio_pause.Visibility = System.Windows.Visibility.Visible;
                    this.mAudioFreqTimer.Stop();
                }
            }
            else if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_STOP_DONE)
            {
                if (mAudioOnly)
                {
                    AudioOnlySP.Visibility = Visibility.Hidden;
                }
                startBtn.Visibility = System.Windows.Visibility.Visible;
                pauseBtn.Visibility = System.Windows.Visibility.Hidden;
                // A normal end of file picks the next file by mode. Loop wraps to the first file,
                // single reopens the unchanged current path, random draws an unplayed index, and
                // order advances or stops after the last file. Any other error code is shown to
                // the user as its enum name.
                if (info.errorCode == MediaFileErrorCodeMananged.MEDIAFILE_ERROR_PLAY_END)
                {
                    if (PlayMode == PlayMode.PLAY_MODE_LOOP)
                    {
                        loopPlay();
                    }
                    else if (PlayMode == PlayMode.PLAY_MODE_SINGLE)
                    {
                        OpenNextMediaFile();
                    }
                    else if (PlayMode == PlayMode.PLAY_MODE_RANDOM)
                    {
                        randomPlay();
                    }
                    else if (PlayMode == PlayMode.PLAY_MODE_ORDER)
                    {
                        orderPlay();
                    }
                    else
                    {
                        replayBtn.Visibility = System.Windows.Visibility.Visible;
                        AudioOnlySP.Visibility = System.Windows.Visibility.Hidden;
                        bdMedia.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else
                {
                    MessageHint(info.errorCode.ToString());
                }
            }
            //开始就Error了，通常是格式问题，直接按default退出
            else if (info.eventType == MediaFileEventTypeMananged.MEDIAFILE_EVENT_ERROR)
            {
                // Only the start and pause buttons are reset; the shared current file stays set.
                log.Error("onMediaFileEvent media file error, error code is: " + info.errorCode.ToString());
                MessageHint((string)Application.Current.FindResource("MEDIA_SHARING_SELECT_ERROR"));
                startBtn.Visibility = System.Windows.Visibility.Visible;
                pauseBtn.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows a fixed resource title for a media-URL share, and otherwise the shared current
        /// file name, which is empty after orderPlay passes the last file.
        /// </summary>
        public void SetTitleName()
        {
            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
            {
                tbTitle.Text = (string)Application.Current.FindResource("MEDIA_SHARE_STREAM");
            }
            else
            {
                tbTitle.Text = ContentService.GetService().MediaSharingFileName;
            }
        }

        /// <summary>
        /// Formats a millisecond value by turning it into DateTime ticks (1 ms = 10000 ticks) and
        /// printing the time of day. The format follows the total duration rather than the given
        /// value, and it also widens postionColumn. Integer division means a duration of at least
        /// 3600000 ms uses HH:mm:ss in a 60-pixel column, while 3599999 ms gives 0 and uses mm:ss
        /// in 40. For example, 3725000 ms in a two-hour file prints 01:02:05, and 125000 ms in a
        /// five-minute file prints 02:05.
        /// </summary>
        private string FormatProgressTime(long time)
        {
            string progresTime = string.Empty;
            DateTime timeOld = new DateTime(time * 10000);
            if (mMediaDueation / 3600000 >= (float)1)
            {
                this.postionColumn.Width = new GridLength(60);
                progresTime = timeOld.ToString("HH:mm:ss");
            }
            else
            {
                this.postionColumn.Width = new GridLength(40);
                progresTime = timeOld.ToString("mm:ss");
            }
            return progresTime;
        }

        /// <summary>
        /// Derives the width-to-height ratio in mRatioTemplate from the reported frame size,
        /// multiplying each side by its aspect field only when both aspect fields are non-zero. For
        /// example, 720x576 with aspectRatioW 16 and aspectRatioH 15 gives 11520/8640 ≈ 1.333,
        /// while 1920x1080 with zero aspect fields gives ≈ 1.778.
        /// </summary>
        private void SetMediaRatio(MediaFileEventArgMananged info)
        {
            int height = info.videoHeight;
            int width = info.videoWidth;

            if (info.aspectRatioH != 0 && info.aspectRatioW != 0)
            {
                height *= info.aspectRatioH;
                width *= info.aspectRatioW;
            }
            mRatioTemplate = width * 1.0f / height;
        }

        /// <summary>
        /// Fits bdMedia, and the video element if present, inside the media cell while keeping
        /// mRatioTemplate. A cell wider than the ratio keeps its height and shrinks the width;
        /// otherwise the width is kept and the height shrinks. With ratio 1.778, a 1000x500 cell
        /// has r = 2 and becomes 889x500, while an 800x600 cell has r = 1.333 and becomes 800x450.
        /// </summary>
        private void ReCalcMediaRatio()
        {
            double mediaAreaH = mediaRow.ActualHeight;
            double mediaAreaW = 0;
            mediaAreaW = column_media.ActualWidth;

            float r = (float)mediaAreaW / (float)mediaAreaH;

            float width = (float)mediaAreaW;
            float height = (float)mediaAreaH;

            if (r > this.mRatioTemplate)
            {
                width = (float)mediaAreaH * (float)this.mRatioTemplate;
            }
            else
            {
                height = (float)mediaAreaW / (float)this.mRatioTemplate;
            }
            if (elem != null)
            {
                elem.Width = width;
                elem.Height = height;
            }
            bdMedia.Width = width;
            bdMedia.Height = height;
        }

        private void mediaGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReCalcMediaRatio();
        }

        /// <summary>
        /// Tears down in this order: detaches the video element, stops and closes the bar timer and
        /// clears the field, and closes the collapse popup's input window. It then stops and
        /// releases the media file, sets the dual-stream share type to NONE and stops the current
        /// call's dual stream.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            bdMedia.Child = null;
            if (mAudioFreqTimer != null)
            {
                mAudioFreqTimer.Stop();
                mAudioFreqTimer.Close();
                mAudioFreqTimer = null;
            }
            pop_expandOrCollapse._transparentInputWindow.Close();
            NemoServiceFactory.getNemoService()?.mediaFileStop();
            NemoServiceFactory.getNemoService()?.mediaFileRelease();
            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
            ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUALSTREAM);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The maximize button always passes false, so it toggles between Normal and ordinary
        /// Maximized; the full-screen path of SwitchWindowState is not reached from here.
        /// </summary>
        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            this.SwitchWindowState(false);
        }

        /// <summary>
        /// Marks the thumb as held so POSITION_CHANGED stops moving it until the button is
        /// released.
        /// </summary>
        private void ProgressSlider_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            mProgressSliderBtnDown = true;
        }

        /// <summary>
        /// Seeks to the released position. The slider value is cast to long before scaling, so 37.6
        /// on a 200000 ms file gives 37 * 200000 / 100 = 74000 ms. The held flag is cleared after
        /// the seek so position updates resume.
        /// </summary>
        private void ProgressSlider_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            long pos = (long)slider.Value * mMediaDueation / 100;
            NemoServiceFactory.getNemoService()?.mediaFileSeek(pos);
            mProgressSliderBtnDown = false;
        }

        /// <summary>
        /// Remembers the released volume in mVolumeValue, which OpenVolumeBtn_Click restores after
        /// a mute, and sends it scaled to 0 to 1.
        /// </summary>
        private void VolumeSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            mVolumeValue = (float)slider.Value;
            NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume(mVolumeValue / 100);
        }

        /// <summary>
        /// Mutes by zeroing the slider and the media volume, leaving mVolumeValue intact for
        /// unmuting.
        /// </summary>
        private void CloseVolumeBtn_Click(object sender, RoutedEventArgs e)
        {
            VolumeSlider.Value = 0;
            NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume(0);
        }

        private void OpenVolumeBtn_Click(object sender, RoutedEventArgs e)
        {
            VolumeSlider.Value = (double)mVolumeValue;
            NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume(mVolumeValue / 100);
        }

        /// <summary>
        /// Resumes or starts the already prepared media through mediaFileStart without preparing a
        /// file itself, and refuses with a hint when the playlist is empty.
        /// </summary>
        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ContentService.GetService().MediaFilePlayList.Count == 0)
            {
                MessageHint("播放列表为空");
                return;
            }
            startBtn.Visibility = System.Windows.Visibility.Hidden;
            pauseBtn.Visibility = System.Windows.Visibility.Visible;
            replayBtn.Visibility = System.Windows.Visibility.Hidden;
            if (!mAudioOnly)
                bdMedia.Visibility = Visibility.Visible;
            else
                AudioOnlySP.Visibility = Visibility.Visible;
            NemoServiceFactory.getNemoService()?.mediaFileStart();
        }

        /// <summary>
        /// The buttons switch at once, while the audio-only view waits for PAUSE_DONE to show its
        /// paused label.
        /// </summary>
        private void pauseBtn_Click(object sender, RoutedEventArgs e)
        {
            startBtn.Visibility = System.Windows.Visibility.Visible;
            pauseBtn.Visibility = System.Windows.Visibility.Hidden;
            NemoServiceFactory.getNemoService()?.mediaFilePause();
        }

        private void ChooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenMediaFile();
        }




        /// <summary>
        /// Opens whatever path ContentService holds as the sharing file. Frames larger than
        /// 1920x1080 are rejected only when both width and height exceed the limits, so 2560x1080
        /// passes. The file type picks a dual-stream mode, and unknown types keep the PACKED
        /// default. If that mode matches the current one, the file is prepared at once. Otherwise
        /// the stream is stopped, the new mode stored and WaitRestartDualStream set for
        /// CheckRestartDualStream.
        /// </summary>
        private void OpenNextMediaFile()
        {
            SetTitleName();
            DualStreamModeManaged newMode = DualStreamModeManaged.DUAL_STREAM_MODE_PACKED;
            WinXYSDK.MediaFileInfoManaged info = NemoServiceFactory.getNemoService()?.getMediaFileType(ContentService.GetService().MediaSharingFilePath);
            if (info.width > 1920 && info.height > 1080)
            {
                log.Error("sharing media file resulution large than 1080, height: " + info.height + " width: " + info.width);
                MessageHint((string)Application.Current.FindResource("MEDIA_SHARING_VIDEO_OUTOFRANGE"));
                return;
            }
            switch (info.type)
            {
                case MediaFileTypeManaged.FRAME_TYPE_PACKED_QN:
                    newMode = DualStreamModeManaged.DUAL_STREAM_MODE_QN;
                    break;
                case MediaFileTypeManaged.FRAME_TYPE_PACKED:
                    newMode = DualStreamModeManaged.DUAL_STREAM_MODE_PACKED;
                    break;
                case MediaFileTypeManaged.FRAME_TYPE_DUAL:
                    newMode = DualStreamModeManaged.DUAL_STREAM_MODE_DUAL;
                    break;
                case MediaFileTypeManaged.FRAME_TYPE_NONE:
                    newMode = DualStreamModeManaged.DUAL_STREAM_MODE_NORMAL;
                    break;
                default:
                    break;
            }

            if (newMode == ContentService.GetService().DualStreamMode)
            {
                NemoServiceFactory.getNemoService()?.mediaFilePrepare(ContentService.GetService().MediaSharingFilePath, 0.5f);
            }
            else
            {
                ContentService.GetService().WaitRestartDualStream = true;
                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUALSTREAM);
                ContentService.GetService().DualStreamMode = newMode;
            }
        }

        /// <summary>
        /// Consumes the flag set by OpenNextMediaFile. When it is set, the flag is cleared before
        /// the current call's dual stream is started with the current annotation setting, and the
        /// method returns true; otherwise it returns false. Repeated calls therefore restart at
        /// most once per flag.
        /// </summary>
        public bool CheckRestartDualStream()
        {
            if (ContentService.GetService().WaitRestartDualStream)
            {
                ContentService.GetService().WaitRestartDualStream = false;

            
                ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUALSTREAM, AnnotationService.GetService().EnableAnnotation);
        
                return true;
            }
            return false;
        }

        /// <summary>
        /// 打开本地文件，支持选择多个文件
        /// </summary>
        private void OpenMediaFile()
        {

            // Accepts any number of files; the first filter lists the supported media extensions
            // and the second allows any file.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            openFileDialog.FilterIndex = 1;

            //默认选中第一个
            bool _autoPlay = false;
            if (openFileDialog.ShowDialog() == true)
            {


                List<MediaFileInfo> playList;
                // New entries are appended to the existing shared list object when it has items. A
                // null or empty list is replaced by a new one, and only in that case does the
                // first entry start playing afterwards.
                if (ContentService.GetService().MediaFilePlayList != null && ContentService.GetService().MediaFilePlayList.Count > 0)
                {
                    playList = ContentService.GetService().MediaFilePlayList;
                }
                else
                {
                    playList = new List<MediaFileInfo>();
                }
                _autoPlay = playList.Count == 0 ? true : false;


                // SafeFileNames and FileNames are read by the same index, pairing each bare name
                // with its full path. A file already listed with the same name and path is
                // skipped, so picking it twice adds it once.
                for (int i = 0; i < openFileDialog.SafeFileNames.Length; i++)
                {
                    //是否和已选择的文件重名
                    bool fileExist = false;
                    foreach (var mfi in ContentService.GetService().MediaFilePlayList)
                    {
                        if (mfi.mSafeFileName.Equals(openFileDialog.SafeFileNames[i]) && mfi.mFilePath.Equals(openFileDialog.FileNames[i]))
                        {
                            fileExist = true;
                            break;
                        }
                    }
                    if (fileExist)
                    {
                        continue;
                    }
                    MediaFileInfo mfi_new = new MediaFileInfo();
                    mfi_new.mSafeFileName = openFileDialog.SafeFileNames[i];
                    mfi_new.mFilePath = openFileDialog.FileNames[i];
                    mfi_new.CurPlaying = "";
                    playList.Add(mfi_new);

                }

                // Writing the list back covers the case where a new list was created above.
                ContentService.GetService().MediaFilePlayList = playList;

                // Autoplay makes the first entry the shared current file before OpenNextMediaFile,
                // which reads it from ContentService.
                if (_autoPlay)
                {
                    ContentService.GetService().MediaSharingFileName = playList[0].mSafeFileName;
                    ContentService.GetService().MediaSharingFilePath = playList[0].mFilePath;
                    OpenNextMediaFile();

                }

                updateMediaNumbers();
            }
        }
        /// <summary>
        /// Restarts from the beginning: resets the slider, seeks the media to 0, starts it and
        /// shows the playing buttons.
        /// </summary>
        private void NotifyReplay2SDK()
        {
            ProgressBarSlider.Value = 0;
            NemoServiceFactory.getNemoService()?.mediaFileSeek(0);
            NemoServiceFactory.getNemoService()?.mediaFileStart();
            startBtn.Visibility = System.Windows.Visibility.Hidden;
            pauseBtn.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The replay button appears only after a file ends in PLAY_MODE_DEFAULT; this handler
        /// restarts that file and shows the matching video or audio view again.
        /// </summary>
        private void replayBtn_Click(object sender, RoutedEventArgs e)
        {
            NotifyReplay2SDK();
            replayBtn.Visibility = System.Windows.Visibility.Hidden;
            if (!mAudioOnly)
                bdMedia.Visibility = Visibility.Visible;
            else
                AudioOnlySP.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows msgString as a popup notification over this window through AppUIState, passing the
        /// same fixed arguments for every message.
        /// </summary>
        public void MessageHint(string msgString)
        {
            AppUIState.getIntance().popupNotify(msgString, this, 224, 3000, null, 14, 0.8);
        }

        /// <summary>
        /// Hooks WindowProc into this window's message handling; it runs on SourceInitialized
        /// because the window handle does not exist earlier.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource HS = HwndSource.FromHwnd(handle);
            HS.AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Windows系统窗口消息处理函数
        /// </summary>
        /// <param name="hwnd">消息对应的窗口句柄</param>
        /// <param name="msg">消息Id</param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_GETMINMAXINFO is acted on, and handled is never set, so all messages, this
            // one included, still reach default processing.
            switch (msg)
            {
                //最大化/最小化消息，来自Window系统
                case Win32.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            //一个存储着鼠标当前的坐标的结构体
            //为什么要获取鼠标的坐标呢？因为考虑到桌面的大小可能是800x600，也可能是1280x1024
            //当前屏幕状态可能是1280x1024，但是现在鼠标在另外一个屏幕上才开启，这时就不应该按
            //1280x1024的方式来显示。
            Win32.GetCursorPos(out Win32.POINT lMousePosition);

            //取得当前屏幕状态下的显示器的具体信息
            IntPtr lPrimaryScreen = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            // The primary monitor is the one containing point (0, 0); if its info cannot be read,
            // the structure keeps the values Windows filled in.
            Win32.MONITORINFO lPrimaryScreenInfo = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo))
            {
                return;
            }

            //取得鼠标当前所处的显示器
            //主屏可能会小于任意一扩展屏，为了避免小于主屏的扩展屏最大化时出现的问题，以鼠标为准
            IntPtr lCurScreen = Win32.MonitorFromPoint(lMousePosition, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            ///处理最大化状态（可能是普通最大，也可能是全屏最大化）
            Win32.MINMAXINFO lMmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            ///如果显示窗口的屏幕是主屏幕
            if (lPrimaryScreen.Equals(lCurScreen))
            {
                ///由于坐标是从第一块屏幕的左上角开始计算的，所以要获取第一块屏幕的X和Y坐标
                ///获取的是工作区域除去任务栏的大小
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcWork.Top;
                // On the primary screen a full-screen maximize covers the whole monitor, taskbar
                // included, while an ordinary one covers the work area, both placed at the work
                // area's top-left. A 1920x1080 monitor with a 40-pixel bottom taskbar gives
                // 1920x1080 versus 1920x1040.
                if (bFullScreen)
                {
                    lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                    lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
                }
                else
                {
                    lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcWork.Right - lPrimaryScreenInfo.rcWork.Left;
                    lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcWork.Bottom - lPrimaryScreenInfo.rcWork.Top;
                }
            }
            else
            {
                // On any other screen the maximize position and size come from the primary
                // monitor's full rectangle, not from the screen under the cursor.
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcMonitor.Top;
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
            }

            // Copies the edited structure back into lParam; without this, Windows would use its
            // own values.
            Marshal.StructureToPtr(lMmi, lParam, true);
        }

        /// <summary>
        /// 转换Window大小
        /// </summary>
        /// <param name="fullScreen">window是否全屏</param>
        private void SwitchWindowState(bool fullScreen)
        {
            // From Normal, the requested flag is stored and the window maximizes. From Maximized,
            // a first full-screen request re-maximizes with full-screen bounds, and anything else,
            // including the maximize button's false, restores Normal. Other states such as
            // Minimized do nothing.
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    bFullScreen = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2MaxState();
                    }
                    break;
                case WindowState.Maximized:
                    //当前默认为极大化且不是全屏，点击全屏，进入全屏，并降级为极大化
                    if (fullScreen && !bFullScreen)
                    {
                        bFullScreen = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Passing through Normal before Maximized guarantees a real state change, so the maximize
        /// asks WM_GETMINMAXINFO again and the bounds follow bFullScreen. The maximize button
        /// images then switch to the restore set.
        /// </summary>
        private void switch2MaxState()
        {
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        /// <summary>
        /// Re-maximizes the same way as switch2MaxState, so WmGetMinMaxInfo applies the
        /// full-monitor bounds once bFullScreen is true; the button images are left unchanged.
        /// </summary>
        private void switch2FullScreenState()
        {
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;
        }

        private void switch2NormalState()
        {
            this.WindowState = WindowState.Normal;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        /// <summary>
        /// Finds the named Image in the button's template and sets a BitmapImage resource on it; a
        /// template without that element is left as it is.
        /// </summary>
        private void changeButtonImageSource(Button button, String imageName, String sourceName)
        {
            Image image = button.Template.FindName(imageName, button) as Image;
            if (image != null)
            {
                image.Source = (BitmapImage)Application.Current.FindResource(sourceName);
            }
        }

        /// <summary>
        /// Border resizing works only in the Normal state, so a maximized or minimized window
        /// ignores it.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            if (WindowState != WindowState.Normal)
                return;
            resizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            resizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            resizer.resetCursor();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            resizer.dragWindow();
        }

        /***************
        * 扩展收缩控件
        ***************/
        private void collapse_click(object sender, RoutedEventArgs e)
        {
            // IsCollapse true means the playlist is hidden, so this branch opens it: over 500 ms
            // the column grows from 0 to 220 pixels while the popup's input window slides 220
            // pixels to the right.
            if (IsCollapse)//已展开
            {
                //图层动画
                GridLengthAnimation column_playList_animation = new GridLengthAnimation()
                {
                    Duration = TimeSpan.FromMilliseconds(DURATION),
                    From = new GridLength(0),
                    FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
                    To = new GridLength(220)
                };
                //窗口动画
                DoubleAnimation win_animation;
                // In the Normal state the input window moves relative to this window's Left, so
                // Left 300 animates from 300 to 520; when maximized, it animates from 0 to 220.
                if (WindowState == WindowState.Normal)
                {
                    win_animation = new DoubleAnimation()
                    {
                        Duration = TimeSpan.FromMilliseconds(DURATION),
                        From = Left,
                        To = Left + 220
                    };
                }
                else
                {
                    win_animation = new DoubleAnimation()
                    {
                        Duration = TimeSpan.FromMilliseconds(DURATION),
                        From = 0,
                        To = 220
                    };
                }

                // FillBehavior.Stop drops the column back to its base Width once the animation
                // ends, so this handler sets the base to 220 to keep the list open, and only now
                // flips IsCollapse.
                column_playList_animation.Completed += (s, ee) =>
                {
                    IsCollapse = false;
                    column_playList.Width = new GridLength(220);
                };

                win = pop_expandOrCollapse._transparentInputWindow;
                win_animation.Completed += (s, eee) =>
                {
                    // Clearing the animation with null returns Left to its base value; the
                    // collapse button then gets the collapse icons.
                    win.BeginAnimation(Window.LeftProperty, null);
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconNormal", "mf_collapse");
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconHover", "mf_collapse_hover");
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconPressed", "mf_collapse_click");
                };

                win.BeginAnimation(Window.LeftProperty, win_animation);
                column_playList.BeginAnimation(ColumnDefinition.WidthProperty, column_playList_animation);
            }
            else//已收缩
            {
                //图层动画
                GridLengthAnimation column_playList_animation = new GridLengthAnimation()
                {
                    Duration = TimeSpan.FromMilliseconds(DURATION),
                    From = new GridLength(220),
                    FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd,
                    To = new GridLength(0)
                };
                //窗口动画
                DoubleAnimation win_animation;
                // Mirrors the opening move: from Left + 220 back to Left in the Normal state, for
                // example 520 to 300, or from 220 to 0 when maximized.
                if (WindowState == WindowState.Normal)
                {
                    win_animation = new DoubleAnimation()
                    {
                        Duration = TimeSpan.FromMilliseconds(DURATION),
                        From = Left + 220,
                        To = Left
                    };
                }
                else
                {
                    win_animation = new DoubleAnimation()
                    {
                        Duration = TimeSpan.FromMilliseconds(DURATION),
                        From = 220,
                        To = 0
                    };
                }

                // HoldEnd keeps the animated 0 in force, the base Width is set to 0 as well, and
                // IsCollapse becomes true so the next click reopens the list.
                column_playList_animation.Completed += (s, ee) =>
                {
                    IsCollapse = true;
                    column_playList.Width = new GridLength(0);
                };

                win = pop_expandOrCollapse._transparentInputWindow;
                win_animation.Completed += (s, eeee) =>
                {
                    win.BeginAnimation(Window.LeftProperty, null);
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconNormal", "mf_expand");
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconHover", "mf_expand_hover");
                    AppUtils.changeButtonImageSource(btn_collapse, "imgIconPressed", "mf_expand_click");
                };

                win.BeginAnimation(Window.LeftProperty, win_animation);
                column_playList.BeginAnimation(ColumnDefinition.WidthProperty, column_playList_animation);
            }
        }

        /// <summary>
        /// 鼠标双击播放列表播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the event source is not a ListBoxItem, the member access throws and the catch
                // below logs it, so nothing plays.
                MediaFileInfo meidiaFileInfo = (e.Source as ListBoxItem).Content as MediaFileInfo;
                // Every entry loses its playing mark before the chosen one is marked, so only the
                // chosen entry shows as playing.
                foreach (var item in ContentService.GetService().MediaFilePlayList)
                {
                    item.CurPlaying = "";
                }
                if (meidiaFileInfo != null)
                {
                    meidiaFileInfo.CurPlaying = "playing";
                    // IndexOf locates the entry and the indexer reads it back; its path and name
                    // become the shared current file that OpenNextMediaFile opens.
                    int index = ContentService.GetService().MediaFilePlayList.IndexOf(meidiaFileInfo);
                    MediaFileInfo selectMediaInfo = ContentService.GetService().MediaFilePlayList[index];
                    ContentService.GetService().MediaSharingFilePath = selectMediaInfo.mFilePath;
                    ContentService.GetService().MediaSharingFileName = selectMediaInfo.mSafeFileName;
                    OpenNextMediaFile();
                }
            }
            catch (Exception ex)
            {
                log.Error($"MouseDoubleClick error,reason:{ex.ToString()}");
            }
        }

        /// <summary>
        /// 处理添加媒体文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleAddMediaFile(object sender, RoutedEventArgs e)
        {
            // In random mode the played-index array is dropped after adding, so the next
            // randomPlay builds one sized to the new list and every file is eligible again.
            OpenMediaFile();
            if (PlayMode == PlayMode.PLAY_MODE_RANDOM)
            {
                CheckArray = null;
            }
        }


        /// <summary>
        /// 播放列表清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRemoveAllMediaFiles(object sender, RoutedEventArgs e)
        {
            // The popup is opened with Show, not ShowDialog, so the title is refreshed at once and
            // again, together with the file count, when it raises ClearPlayListEvent.
            DeleteAll popDeleteAll = new DeleteAll();
            popDeleteAll.Owner = this;
            popDeleteAll.ClearPlayListEvent += () =>
            {
                SetTitleName();
                updateMediaNumbers();
            };
            popDeleteAll.Show();
            SetTitleName();
        }

        /// <summary>
        /// 处理播放控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePlayModeClick(object sender, RoutedEventArgs e)
        {
            // The popup closes first; the clicked button's Tag string names the mode.
            pop_playmode.IsOpen = false;

            string content = (string)(sender as System.Windows.Controls.Button).Tag;

            // Next is re-enabled on every mode change, and only the order case below may disable
            // it again when the selected item is the last one, for example SelectedIndex 3 in a
            // four-item list.
            if (!btnNext.IsEnabled)
            {
                btnNext.IsEnabled = true;
            }

            switch (content)
            {
                case "loop":
                    this.PlayMode = PlayMode.PLAY_MODE_LOOP;
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreNormal", "mf_listloop");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreHover", "mf_listloop_hover");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMorePressed", "mf_listloop_click");
                    break;
                case "single":
                    this.PlayMode = PlayMode.PLAY_MODE_SINGLE;
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreNormal", "mf_singleloop");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreHover", "mf_singleloop_hover");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMorePressed", "mf_singleloop_click");
                    break;
                case "order":
                    this.PlayMode = PlayMode.PLAY_MODE_ORDER;
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreNormal", "mf_orderplay");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreHover", "mf_orderplay_hover");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMorePressed", "mf_orderplay_click");

                    //判断当前选中item是否为列表中的最后一个item,当切换为顺序播放模式时，是，则下一首按钮不可点击，否则仍可点击
                    if (playListBox.SelectedIndex == playListBox.Items.Count - 1)
                    {
                        btnNext.IsEnabled = false;
                    }
                    break;
                case "random":
                    //随机数组每次点击重建
                    CheckArray = null;

                    this.PlayMode = PlayMode.PLAY_MODE_RANDOM;
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreNormal", "mf_randomplay");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMoreHover", "mf_randomplay_hover");
                    AppUtils.changeControlImageSource(img_play_mode, "imgIconMorePressed", "mf_randomplay_click");
                    break;
                // A tag that matches no case sets PLAY_MODE_DEFAULT, from which neither
                // HandleNextClick nor the end-of-file handling advances.
                default:
                    this.PlayMode = PlayMode.PLAY_MODE_DEFAULT;
                    break;
            }
        }

        /// <summary>
        /// 声音大小监听事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes before the first PLAY_INFO are ignored entirely, the icon included.
            if (!mIsMediaFilePrepare)
                return;
            var slider = sender as Slider;
            float v = (float)e.NewValue;
            if (!mVideoOnly)
                NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume(v / 100);

            // The icon follows the new value in four bands: 0 or below, up to 40, up to 70, and
            // above 70. For example, 40 shows volumn_1 and 41 shows volumn_2.
            if (v <= 0)
            {
                img_volumn.Source = (BitmapImage)Application.Current.FindResource("volumn_0");
            }
            else if (v <= 40)
            {
                img_volumn.Source = (BitmapImage)Application.Current.FindResource("volumn_1");
            }
            else if (v <= 70)
            {
                img_volumn.Source = (BitmapImage)Application.Current.FindResource("volumn_2");
            }
            else
            {
                img_volumn.Source = (BitmapImage)Application.Current.FindResource("volumn_3");
            }
        }

        /// <summary>
        /// 播放控制中 播放切换至下一个
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleNextClick(object sender, RoutedEventArgs e)
        {
            // An empty playlist does nothing. Otherwise Next follows the same per-mode choice as
            // the end of a file; PLAY_MODE_DEFAULT has no branch, so the click is ignored.
            if (ContentService.GetService().MediaFilePlayList.Count <= 0)
                return;

            if (this.PlayMode == PlayMode.PLAY_MODE_SINGLE)
            {
                OpenNextMediaFile();
            }
            else if (this.PlayMode == PlayMode.PLAY_MODE_RANDOM)
            {
                randomPlay();

            }
            else if (this.PlayMode == PlayMode.PLAY_MODE_ORDER)
            {
                orderPlay();
            }
            else if (this.PlayMode == PlayMode.PLAY_MODE_LOOP)
            {
                loopPlay();
            }

        }
        /// <summary>
        /// 刷新媒体文件数量
        /// </summary>
        public void updateMediaNumbers()
        {
            // The count is followed directly by the localized suffix resource.
            tb_fileNumnber.Text = string.Format("{0}{1}", ContentService.GetService().MediaFilePlayList.Count, (string)Application.Current.FindResource("MEDIA_SHARING_FILE_NUMBER"));
        }

        /// <summary>
        /// 顺序播放js
        /// </summary>
        private void orderPlay()
        {
            // Finds the first entry whose path equals the current path and takes the one after it,
            // so playindex 0 means playback has reached the end. With three files, current index 1
            // gives 2, while current index 2 wraps to 0 and stops. A current path missing from the
            // list, or a one-file list, also gives 0 and stops.
            if (ContentService.GetService().MediaFilePlayList.Count > 0)
            {
                int playindex = 0;
                for (int i = 0; i < ContentService.GetService().MediaFilePlayList.Count; i++)
                {
                    MediaFileInfo medairinfo = ContentService.GetService().MediaFilePlayList[i];
                    if (medairinfo.mFilePath == ContentService.GetService().MediaSharingFilePath)
                    {
                        playindex = (i + 1) >= ContentService.GetService().MediaFilePlayList.Count ? 0 : (i + 1);
                        break;

                    }
                }
                //最后一个媒体文件后不循环播放，播放结束
                if (playindex == 0)
                {
                    // Stopping clears the shared current file, so the title empties, and further
                    // calls keep stopping until a file is chosen.
                    ContentService.GetService().MediaSharingFileName = "";
                    ContentService.GetService().MediaSharingFilePath = "";
                    SetTitleName();
                    bdMedia.Visibility = Visibility.Hidden;//上够影音控制层全部坍塌
                    NemoServiceFactory.getNemoService()?.mediaFileStop();//解决无影响bug
                }
                else
                {
                    MediaFileInfo meidia = ContentService.GetService().MediaFilePlayList[playindex];
                    ContentService.GetService().MediaSharingFileName = meidia.mSafeFileName;
                    ContentService.GetService().MediaSharingFilePath = meidia.mFilePath;
                    OpenNextMediaFile();
                }
            }
        }

        /// <summary>
        /// 循环播放js
        /// </summary>
        private void loopPlay()
        {
            // Uses the same lookup as orderPlay, but index 0 is played rather than treated as the
            // end, so the last file wraps to the first. A current path missing from the list
            // starts from the first file, and a one-file list repeats it.
            if (ContentService.GetService().MediaFilePlayList.Count > 0)
            {
                int playindex = 0;
                for (int i = 0; i < ContentService.GetService().MediaFilePlayList.Count; i++)
                {
                    MediaFileInfo medairinfo = ContentService.GetService().MediaFilePlayList[i];

                    if (medairinfo.mFilePath == ContentService.GetService().MediaSharingFilePath)
                    {
                        playindex = (i + 1) >= ContentService.GetService().MediaFilePlayList.Count ? 0 : (i + 1);
                        break;


                    }

                }

                MediaFileInfo meidia = ContentService.GetService().MediaFilePlayList[playindex];
                ContentService.GetService().MediaSharingFileName = meidia.mSafeFileName;
                ContentService.GetService().MediaSharingFilePath = meidia.mFilePath;
                OpenNextMediaFile();

            }
        }

        /// <summary>
        /// One slot per playlist entry, set to 1 once randomPlay has picked that entry; null means
        /// no round is in progress.
        /// </summary>
        int[] CheckArray;
        /// <summary>
        /// Set by randomPlay when every slot is 1, which ends the round.
        /// </summary>
        private bool IsReRandom;

        /// <summary>
        /// 随机播放js
        /// </summary>
        private void randomPlay()
        {
            // The array is rebuilt whenever it is missing or its length no longer matches the
            // playlist, so adding or removing files starts a new round.
            if (CheckArray == null || CheckArray.Length != ContentService.GetService().MediaFilePlayList.Count)
            {
                CheckArray = new int[ContentService.GetService().MediaFilePlayList.Count];
            }

            // A draw that lands on an already played slot calls randomPlay again until an unplayed
            // one comes up. When a pick fills the last free slot, the array is dropped, but that
            // pick still plays. For example, three files with draws 1, 1, 2, 0 play 1, 2, 0, and
            // the next call starts a fresh round. The list must be non-empty, which
            // HandleNextClick checks before calling.
            int playindex = rdm.Next(0, ContentService.GetService().MediaFilePlayList.Count);
            if (CheckArray[playindex] == 0)
            {
                CheckArray[playindex] = 1;

                IsReRandom = true;
                foreach (int item in CheckArray)
                {
                    if (item == 0)
                        IsReRandom = false;
                }

                if (IsReRandom)
                {
                    CheckArray = null;
                }
            }
            else
            {
                randomPlay();
                return;
            }
            ContentService.GetService().MediaSharingFileName = ContentService.GetService().MediaFilePlayList.ElementAt(playindex).mSafeFileName;
            ContentService.GetService().MediaSharingFilePath = ContentService.GetService().MediaFilePlayList.ElementAt(playindex).mFilePath;
            OpenNextMediaFile();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (bFirstIn)
            {
                bFirstIn = false;
                btn_collapse.Opacity = 1;
            }
        }

        /// <summary>
        /// 为和其他媒体文件不冲突，暂存此方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePlayListDrop(object sender, DragEventArgs e)
        {
            // Needs a valid start index from HandlePlayListMouseLeftDown and a different target
            // index under the drop point; otherwise the drop is ignored.
            if (oldIndex < 0)
                return;
            int newIndex = GetCurrentIndex(e.GetPosition);
            if (newIndex < 0)
                return;
            if (newIndex == oldIndex)
                return;

            // The move happens on a copy by removing and then inserting at the target, so A, B, C
            // dragged from 0 to 2 becomes B, C, A; the reordered copy replaces the shared
            // playlist.
            ObservableCollection<MediaFileInfo> playList = new ObservableCollection<MediaFileInfo>(ContentService.GetService().MediaFilePlayList);
            MediaFileInfo moveItem = playList[oldIndex];
            playList.RemoveAt(oldIndex);
            playList.Insert(newIndex, moveItem);

            //使用ContentService是为了保证数据回流
            ContentService.GetService().MediaFilePlayList = playList.ToList();
        }

        /// <summary>
        /// Records the index under the pointer, selects it and starts a Copy drag of that entry.
        /// DoDragDrop does not return until the drop ends, and HandlePlayListDrop reads oldIndex
        /// during it. The entry is reselected afterwards if any effect was accepted.
        /// </summary>
        private void HandlePlayListMouseLeftDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            oldIndex = GetCurrentIndex(e.GetPosition);
            if (oldIndex < 0)
                return;
            playListBox.SelectedIndex = oldIndex;
            MediaFileInfo selectedFile = playListBox.Items[oldIndex] as MediaFileInfo;
            if (selectedFile == null)
                return;
            DragDropEffects dragEffect = DragDropEffects.Copy;
            if (DragDrop.DoDragDrop(playListBox, selectedFile, dragEffect) != DragDropEffects.None)
            {
                playListBox.SelectedItem = selectedFile;
            }
        }

        /// <summary>
        /// Matches both MouseEventArgs.GetPosition and DragEventArgs.GetPosition, so hit-testing
        /// serves clicks and drops alike.
        /// </summary>
        private delegate Point GetPositionDelegate(IInputElement element);
        /// <summary>
        /// Returns the first list index whose container contains the pointer, or -1 when none does,
        /// including while containers are not yet generated.
        /// </summary>
        private int GetCurrentIndex(GetPositionDelegate getPosition)
        {
            int index = -1;
            for (int i = 0; i < playListBox.Items.Count; i++)
            {
                ListBoxItem item = GetListViewItem(i);
                if (IsMouseOverTarget(item, getPosition))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns null until the generator has finished creating containers, and also for items
        /// whose container is not realized.
        /// </summary>
        private ListBoxItem GetListViewItem(int index)
        {
            if (playListBox.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            return playListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }
        /// <summary>
        /// Compares the pointer position, taken relative to target, with target's descendant
        /// bounds; any exception, such as one caused by a null target from GetListViewItem, counts
        /// as not over.
        /// </summary>
        private bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            try
            {
                Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
                Point mousePos = getPosition((IInputElement)target);
                return bounds.Contains(mousePos);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 重置mouse状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playListBox_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // During a Copy effect a hand cursor replaces the default drag cursors; any other
            // effect restores them. Marking the event handled stops further feedback processing.
            if (e.Effects == DragDropEffects.Copy)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(Cursors.Hand);
            }
            else
                e.UseDefaultCursors = true;
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes the file count, invokes ToolbarDisplayAnotationEvent with false and
        /// BringParentWinToTopEvent, then sets Topmost on and off again to bring this window to the
        /// front without leaving it always on top.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            updateMediaNumbers();
            ToolbarDisplayAnotationEvent?.Invoke(false);
            BringParentWinToTopEvent?.Invoke();
            this.Topmost = true;
            this.WindowState = WindowState.Normal;
            this.Topmost = false;
        }

        /// <summary>
        /// Removing the entry that carries the playing mark first releases the media file, hides
        /// the video, audio and replay views and resets the progress. Any entry is then removed
        /// from the shared list and the count refreshed, while the shared current file name and
        /// path stay unchanged.
        /// </summary>
        private void HandleSingleRemoveMediaFile(object sender, MouseButtonEventArgs e)
        {
            MediaFileInfo meidiaFileInfo = (e.Source as Button).Tag as MediaFileInfo;
            if (!string.IsNullOrEmpty(meidiaFileInfo.CurPlaying))
            {
                replayBtn.Visibility = System.Windows.Visibility.Hidden;
                NemoServiceFactory.getNemoService()?.mediaFileRelease();
                bdMedia.Visibility = Visibility.Hidden;
                AudioOnlySP.Visibility = Visibility.Hidden;
                ProgressBarSlider.Value = 0;
            }

            ContentService.GetService().MediaFilePlayList.Remove(meidiaFileInfo);
            updateMediaNumbers();
        }

        /// <summary>
        /// Both are invoked with null checks in Window_Loaded, so leaving them unassigned is
        /// allowed.
        /// </summary>
        public System.Action BringParentWinToTopEvent;
        public System.Action<bool> ToolbarDisplayAnotationEvent;

        /// <summary>
        /// Re-fits the video to the media cell whenever the playlist changes size, as
        /// mediaGrid_SizeChanged does for the grid.
        /// </summary>
        private void PlayList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReCalcMediaRatio();
        }
    }
}
