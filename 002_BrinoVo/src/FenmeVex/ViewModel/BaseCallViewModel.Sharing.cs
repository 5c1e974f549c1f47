/*
 * Handles the sharing side of a call: choosing a share source from the toolbar list, starting or
 * switching the dual stream, building the list of shareable top-level windows, and showing or
 * hiding sharing buttons from conference-management flags. Action_SelectAppToShare is the central
 * dispatcher. It sends category 3 to OpenMediaFile, which uses GetDualStreamMode to pick a stream
 * mode from the file's media type. DetermineApplistV2 gets windows through GetTopWindows, whose
 * EnumWindows callback fills the shared `windows` field, then calls UpdateConfMgrState so the
 * list's visibility matches the conference flags. Most state is shared through the ContentService,
 * AnnotationService and CallToolBarModel singletons, plus the fields mIsSharing and
 * currentShareCategory.
 */
using log4net;
using Microsoft.Win32;
using FenmeVex;
using FenmeVex.Model;
using FenmeVex.Model.Call;
using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WinXYSDK;
using Microsoft.WindowsAPICodePack.Shell;
using System.Windows.Media.Imaging;
using FenmeVex.View;
using System.Timers;
using FenmeVex.View.Utils;
using FenmeVex.View.PopupWindows.Dialog;
using static FenmeVex.Service.ContentService;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T> : XyBaseWindowViewModel<T>
        where T : FenmeVex.View.ICallView
    {
        #region"///////////////Å‰×é¼þÏà¹Ø/////////////////"
        #region "PlayMediaFile"

        //share media file
        public void OpenMediaFile()
        {
            // Lets the user pick several files at once; the first filter lists media extensions
            // and the second allows any file, so the media-type probe below is the real check.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            dlg.FilterIndex = 1;
            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Media file sharing is not screen capture, so the capture border is cleared
                // before the view is prepared.
                CallToolBarModel.ContentSendBorderBrush = this.Brush_transparent;
                // The view is prepared with the default SMALLVEDIO mode; the mode actually sent is
                // chosen later from the file's media type.
                view.PrePlayDualStream(UIDualStreamSharingType.MediaLocal, DualStreamModeManaged.SMALLVEDIO);
                // Builds the playlist in selection order; SafeFileNames and FileNames are parallel
                // arrays, so index i names the same file in both.
                ObservableCollection<MediaFileInfo> MediaFilePlayList = new ObservableCollection<MediaFileInfo>();
                for (int i = 0; i < dlg.SafeFileNames.Length; i++)
                {
                    MediaFileInfo mInfo = new MediaFileInfo();
                    mInfo.mSafeFileName = dlg.SafeFileNames[i];
                    mInfo.mFilePath = dlg.FileNames[i];
                    mInfo.CurPlaying = "";
                    // Only the first entry is marked "playing"; every other entry keeps an empty
                    // CurPlaying.
                    if (i == 0)
                    {
                        mInfo.CurPlaying = "playing";
                    }
                    MediaFilePlayList.Add(mInfo);
                }

                // The first playlist entry becomes the file being shared now; the rest of the list
                // is stored for later playback.
                ContentService.GetService().MediaFilePlayList = MediaFilePlayList.ToList();
                ContentService.GetService().MediaSharingFileName = MediaFilePlayList[0].mSafeFileName;
               ContentService.GetService().MediaSharingFilePath = MediaFilePlayList[0].mFilePath;

                // True when the current UI stream type is not already MediaLocal, meaning no media
                // file is being shared yet; false means a file is playing and may be swapped in
                // place.
                bool startmediafile = !(ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal);
                
                // With multiselect, FileName returns the first selected file, which matches
                // playlist entry 0.
                if (GetDualStreamMode(dlg.FileName, out DualStreamModeManaged mode))
                {
                    ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.MediaLocal;
                    bool needrestart = (ContentService.GetService().DualStreamMode != mode);
                    ContentService.GetService().DualStreamMode = mode;

                    // Media is already sending: a changed mode needs the stream stopped (with
                    // WaitRestartDualStream set before the stop call), while an unchanged mode
                    // only needs the new file prepared on the running stream.
                    if (!startmediafile && ContentService.GetService().DualStreamState == DualStreamStateManaged.SENDING)
                    {
                        if (needrestart)
                        {
                            ContentService.GetService().WaitRestartDualStream = true;
                            ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.MEDIAFILE);
                        }
                        else
                        {
                            NemoServiceFactory.getNemoService()?.mediaFilePrepare(ContentService.GetService().MediaSharingFilePath, 0.5f);
                        }
                    }
                    else
                    {
                        // Any other case starts a fresh MEDIAFILE dual stream with the mode probed
                        // from the file and the current annotation setting.
                        NemoServiceFactory.getNemoService()?.dualStreamStart(CallService.GetService().CallIndex, ContentService.GetService().DualStreamMode, DualStreamTypeManaged.MEDIAFILE, AnnotationService.GetService().EnableAnnotation);

                    }
                    // mIsSharing is set only on this path; a rejected file leaves it unchanged.
                    mIsSharing = true;
                }
                else
                {
                    // Rejected files show a 3000 ms toast; the playlist and the sharing name and
                    // path set above stay as they were stored.
                    view.ShowToast(FenmeVex.View.Utils.Res.GetString("MEDIA_SHARING_VIDEO_OUTOFRANGE"), ToastLocation.Top, 3000, null);
                }
            }
        }

        /// <summary>
        /// Maps the media type reported by the service to a dual-stream mode and returns false only
        /// when width exceeds 1920 and height exceeds 1080 together; e.g. 3840x2160 returns false,
        /// while 2560x1080 passes because its height is not above 1080.
        /// </summary>
        private bool GetDualStreamMode(string fileName, out DualStreamModeManaged mode)
        {
            // SMALLVEDIO is the default and also the result for any type not handled in the switch
            // below.
            mode = DualStreamModeManaged.SMALLVEDIO;
            MediaFileInfoManaged fileType = NemoServiceFactory.getNemoService()?.getMediaFileType(fileName);

            if (fileType.width > 1920 && fileType.height > 1080)
            {
                Log.Error("sharing media file resulution large than 1080p, height: " + fileType.height.ToString() + " width: " + fileType.width.ToString());
                return false;
            }

            // Audio plus video maps to SMALLVEDIOANDAUDIO, audio only to AUDIOONLY_16K_TONE, video
            // only to SMALLVIDEOONLY, and MEDIA_FILE_NONE to SMALLVEDIO.
            switch (fileType.type)
            {
                case MediaFileTypeManaged.MEDIA_FILE_AUDIO_AND_VIDEO:
                    mode = DualStreamModeManaged.SMALLVEDIOANDAUDIO;
                    break;
                case MediaFileTypeManaged.MEDIA_FILE_AUIDO_ONLY:
                    mode = DualStreamModeManaged.AUDIOONLY_16K_TONE;
                    break;
                case MediaFileTypeManaged.MEDIA_FILE_VIDEO_ONLY:
                    mode = DualStreamModeManaged.SMALLVIDEOONLY;
                    break;
                case MediaFileTypeManaged.MEDIA_FILE_NONE:
                    mode = DualStreamModeManaged.SMALLVEDIO;
                    break;
            }
            return true;
        }
        #endregion


        /// <summary>
        /// For the three CHARGE codes, or when findInErrorCode is set, takes the notify text from
        /// ErrorCode and fills its first placeholder with the user's display name, or with an empty
        /// string unless the user is meeting owner or host; any other key is a plain resource
        /// lookup.
        /// </summary>
        public string GetErrorCodeText(string resource, bool findInErrorCode = false)
        {
            string errorString;

            if (resource.Equals("CHARGE:639") || resource.Equals("CHARGE:640") || resource.Equals("CHARGE:641") || findInErrorCode)
                errorString = string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(resource),
                    (CallService.GetService().IsMeetingOwnerOrHost ? AccountService.GetService().UserProfile.displayName : ""));
            else
                errorString = Res.GetString(resource);
            return errorString;
        }

        #region Sharing
        /// <summary>
        /// Returns an empty string for null or whitespace-only input; otherwise removes every run
        /// of whitespace, so "a b\tc" becomes "abc".
        /// </summary>
        protected string ReplaceAllWhiteSpace(String input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;
            Regex reg = new Regex(@"\s+");
            return reg.Replace(input, (match) => string.Empty);
        }
        /// <summary>
        /// Runs under objLock and acts only when a call is active (CallIndex is not -1) and an item
        /// was chosen. It dispatches on category: 0 screen, 1 whiteboard, 2 camera, 3 media file, 4
        /// app window, 5 screen region. The picker clean-up after the switch runs even when no call
        /// is active.
        /// </summary>
        public virtual void Action_SelectAppToShare(AppInfoManagedWrapped ShareAppSelectedItem)
        {
            lock (objLock)
            {
                if (-1 != CallService.GetService().CallIndex && ShareAppSelectedItem != null)
                {
                    Log.Info("ShareAppSelectedItem: " + JsonUtil.toJson(ShareAppSelectedItem));

                    isReShareApp = false;
                    bool appReshared = false;
                    // Cases 0, 4 and 5 use this mode: video only, or video with audio when content
                    // audio is enabled; case 3 probes its own mode in OpenMediaFile.
                    DualStreamModeManaged mode = DualStreamModeManaged.SMALLVIDEOONLY;
                    if (ConfigService.GetService().EnableContentAudio)
                    {
                        mode = DualStreamModeManaged.SMALLVEDIOANDAUDIO;
                    }

                    ContentService.GetService().DualStreamMode = mode;
                    Rectangle rect = System.Windows.Forms.Screen.FromHandle(view.GetWindowInteropHelper().Handle).Bounds;
                    AnnotationService.GetService().Rect = rect;
                    ContentService.GetService().CurrentShareCategory = ShareAppSelectedItem.category;
                    view.ToolBarDisplayAnotation(true);

                    switch (ShareAppSelectedItem.category)
                    {
                        // Screen share: a new stream starts only if the view asks for it or
                        // nothing is sending; otherwise the running stream continues and only the
                        // capture rectangle changes through setSeleteScreenRect.
                        case 0:
                            bool startScreen = view.PrePlayDualStream(UIDualStreamSharingType.Screen, mode);
                            view.ToolBarDisplayAnotation(true);
                            mIsSharing = true;
                            currentShareCategory = 0;
                            // The annotation Rect and RectAnotation, and the rect used to place
                            // the content window, all take the chosen monitor's bounds.
                            AnnotationService.GetService().Rect = ShareAppSelectedItem.monitorRect;

                            rect = ShareAppSelectedItem.monitorRect;
                            AnnotationService.GetService().RectAnotation = rect;
                            NemoServiceFactory.getNemoService().EnableFluentMode(ConfigService.GetService().LocalSetting.EnableFluentMode);
                            NemoServiceFactory.getNemoService()?.setSeleteScreenRect(AnnotationService.GetService().Rect);
                            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.Screen;
                            CallToolBarModel.ContentSendBorderBrush = Brush_capture;

                            if (startScreen || (ContentService.GetService().DualStreamState != DualStreamStateManaged.SENDING))
                            {
                                NemoServiceFactory.getNemoService()?.dualStreamStart(CallService.GetService().CallIndex, mode, DualStreamTypeManaged.SCREEN, AnnotationService.GetService().EnableAnnotation);
                            }

                            ContentService.GetService().DualStreamMode = mode;
                            break;
                        // Whiteboard: any screen, app or region capture stream is stopped and a
                        // media share window is closed before the UI type is reset to NONE and the
                        // whiteboard starts.
                        case 1:
                            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen ||
                            ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App ||
                            ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.RegionScreen)
                            {
                                ContentService.GetService().StopScreenCapture();
                                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SCREEN);
                            }
                            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
                            {
                                view.CloseMediaShareWinow();
                            }
                            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
                            CallToolBarModel.ContentSendBorderBrush = Brush_transparent;
                            currentShareCategory = 1;
                            WhiteboardService.GetService().StartWhiteboard(CallService.GetService().CallIndex, "whiteboard");
                            WhiteboardService.GetService().WhiteboardOpenBySelf = true;
                            break;
                        case 2:
                            SetWindowEnableStatus(false);
                            bool? responce = view.OpenSharingCameraSettingWindow();
                            if (responce == false)
                            {
                                return;
                            }
                            CallToolBarModel.ContentSendBorderBrush = Brush_transparent;
                            currentShareCategory = 2;
                            break;
                        // currentShareCategory is set before the file dialog opens, so it stays 3
                        // even if the user cancels the dialog.
                        case 3:
                            currentShareCategory = 3;
                            OpenMediaFile();
                            break;
                        // App window: the content window is placed on the monitor holding the
                        // target window, and ShowToThisWindow restores a minimized Task Manager
                        // first.
                        case 4:
                            CallToolBarModel.ContentSendBorderBrush = Brush_transparent;
                            view.PrePlayDualStream(UIDualStreamSharingType.App, mode);
                            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.App;

                            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(ShareAppSelectedItem.HAppMainWnd);

                            AnnotationService.GetService().RectAnotation = screen.Bounds;
                            rect = screen.Bounds;
                            AnnotationService.GetService().Rect = screen.Bounds;
                            ShowToThisWindow(ShareAppSelectedItem);
                            view.SetContentWindowsLocation(rect);

                            if ((currentShareCategory == 4 || currentShareCategory == 0 || currentShareCategory == 5)
                                && ContentService.GetService().DualStreamState == DualStreamStateManaged.SENDING)
                            {
                                isReShareApp = true;
                                AppUtils.SetWindowToForeground(ShareAppSelectedItem.HAppMainWnd, 8);

                                CallToolBarModel.ContentSendBorderBrush = Brush_transparent;
                                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SCREEN);///È¡ÏûsceenÉÏ´«µÄÖØÐÂÉÏ´«app
                                ContentService.GetService().IsNeedRestartTag = 1;
                                NemoServiceFactory.getNemoService()?.SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);
                                appReshared = true;
                                break;
                            }

                            currentShareCategory = 4;
                            // With no stream to reuse, a new SCREEN stream is started through
                            // ContentService and the category becomes 4.
                            ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SCREEN, AnnotationService.GetService().EnableAnnotation);
                            break;
                        // Region: the region capture window is opened first so its handle exists;
                        // a null handle falls back to IntPtr.Zero, and Screen.FromHandle supplies
                        // the monitor bounds.
                        case 5:
                            view.OpenRegionCaptureWinow();

                            bool startAppCapWin = view.PrePlayDualStream(UIDualStreamSharingType.Screen, mode);
                            view.ToolBarDisplayAnotation(true);
                            mIsSharing = true;
                            IntPtr lhwnd = view.GetRegionCaptureWinHandle() ?? IntPtr.Zero;
                            System.Windows.Forms.Screen screen6 = System.Windows.Forms.Screen.FromHandle(lhwnd);
                            AnnotationService.GetService().Rect = screen6.Bounds;
                            rect = screen6.Bounds;

                            NemoServiceFactory.getNemoService().EnableFluentMode(ConfigService.GetService().LocalSetting.EnableFluentMode);
                            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
                            {
                                view.CloseMediaShareWinow();
                            }
                            NemoServiceFactory.getNemoService()?.setSeleteScreenRect(AnnotationService.GetService().Rect);
                            // Regional capture is turned on after the selection rectangle is set,
                            // and the region window's rectangle is then refreshed.
                            NemoServiceFactory.getNemoService().EnableReionalCapture(true);
                            view.UpdateRegionCapWinRec();
                            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.RegionScreen;
                            CallToolBarModel.ContentSendBorderBrush = Brush_transparent;
                            currentShareCategory = 5;

                            if (startAppCapWin || (ContentService.GetService().DualStreamState != DualStreamStateManaged.SENDING))
                            {
                                NemoServiceFactory.getNemoService()?.dualStreamStart(CallService.GetService().CallIndex, mode, DualStreamTypeManaged.SCREEN, AnnotationService.GetService().EnableAnnotation);
                            }
                            ContentService.GetService().DualStreamMode = mode;
                            break;
                    }
                    // Moves the content window to the chosen rect unless the case 4 re-share path
                    // ran.
                    if (!appReshared)
                    {
                        view.SetContentWindowsLocation(rect);
                    }
                }

                // The picker list is cleared and its window closed after any selection, including
                // when no call is active.
                CallToolBarModel.AppList.Clear();
                view.CloseShareContentWindow();
                // A null item gives a null category, which is not 5, so the region capture window
                // is closed in that case too.
                if (ShareAppSelectedItem?.category != 5)
                {
                    view.CloseRegionCaptureWindow();
                }
            }
        }



        public WindowState LastWindowState
        {
            get; set;
        }
        /// <summary>
        /// Syncs AppList with the service's top-level app list by window handle: new handles are
        /// added as category 4, and category-4 entries whose handle has gone are removed. Entries
        /// of other categories are never removed, and a null list leaves AppList unchanged.
        /// Exceptions are logged, not thrown.
        /// </summary>
        public void DetermineApplist()
        {
            try
            {
                AppInfoManaged[] APPs = NemoServiceFactory.getNemoService()?.GetTopLevelAppList();
                if (APPs != null)
                {
                    List<AppInfoManaged> temp = APPs.ToList();
                    List<AppInfoManaged> addlist = temp.Where(p =>
                     CallToolBarModel.AppList.All(p2 => p2.HAppMainWnd != p.hAppMainWnd)).ToList();
                    foreach (AppInfoManaged app in addlist)
                    {
                        CallToolBarModel.AppList.Add(new AppInfoManagedWrapped()
                        {
                            category = 4,
                            AppName = app.appName,
                            Thumbnail = app.thumbnail,
                            HAppMainWnd = app.hAppMainWnd,
                            ProcessName = "",
                            ProcessId = (int)app.processId
                        });
                        Log.Debug("app.hwd: " + app.hAppMainWnd.ToString() + "app.name:" + app.appName + "  Processname:");
                    }
                    // Entries missing from the new list are collected into a separate list first,
                    // because AppList cannot be changed while it is being enumerated.
                    List<AppInfoManagedWrapped> removelist = CallToolBarModel.AppList.Where(p => temp.All(p2 => p2.hAppMainWnd != p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in removelist)
                    {
                        if (app.category == 4)
                        {
                            CallToolBarModel.AppList.Remove(app);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        /// <summary>
        /// Acts only in chairman mode; with no conference info, or outside chairman mode, it
        /// returns before any item or button is touched. Categories 0, 2, 3, 4 and 5 follow
        /// contentIsDisabled, and category 1 follows whiteboardIsDisabled. IsVisible is "hide" to
        /// hide an item and an empty string to show it.
        /// </summary>
        public void UpdateConfMgrState()
        {
            bool isContentButtonEnabled = false;
            bool isWhiteBoardButtonEnabled = false;
            if (mConfInfo == null || !mConfInfo.isChairmanMode)
            {
                return;
            }
            if (mConfInfo.contentIsDisabled)
            {
                if (CallToolBarModel?.AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped app in CallToolBarModel.AppList)
                    {
                        if (app.category == 0 || app.category == 2 || app.category == 3 || app.category == 4 || app.category == 5)
                        {
                            app.IsVisible = "hide";
                        }
                    }
                }

            }
            else
            {
                isContentButtonEnabled = true;
                if (CallToolBarModel?.AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped app in CallToolBarModel.AppList)
                    {
                        if (app.category == 0 || app.category == 2 || app.category == 3 || app.category == 4 || app.category == 5)
                        {
                            app.IsVisible = "";
                        }
                    }

                }

            }

            if (mConfInfo.whiteboardIsDisabled)
            {

                if (CallToolBarModel?.AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped app in CallToolBarModel.AppList)
                    {
                        if (app.category == 1)
                        {
                            app.IsVisible = "hide";
                        }
                    }

                }

            }

            else
            {
                isWhiteBoardButtonEnabled = true;
                if (CallToolBarModel?.AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped app in CallToolBarModel.AppList)
                    {
                        if (app.category == 1)
                        {
                            app.IsVisible = "";
                        }
                    }

                }

            }
            // Button visibility is decided from the two flags worked out above, after item
            // visibility is set.
            CheckContentWhiteBoardEnable(isContentButtonEnabled, isWhiteBoardButtonEnabled);

        }
        /// <summary>
        /// All four buttons are collapsed first, so only the ones chosen below end up visible, and
        /// the stop-share button always stays collapsed here. E.g. content disabled, whiteboard
        /// enabled and nothing sending shows the normal and only-share buttons.
        /// </summary>
        protected void CheckContentWhiteBoardEnable(bool contentEnable, bool whiteBoardEnable)
        {
            CallToolBarModel.ContentNormalBtnVisible = Visibility.Collapsed;
            CallToolBarModel.ContentForbiddenBtnVisible = Visibility.Collapsed;
            CallToolBarModel.ContentOnlyShareBtnVisible = Visibility.Collapsed;
            CallToolBarModel.ContentStopShareBtnVisible = Visibility.Collapsed;
            // The non-short-circuit | gives the same result as || for two bools.
            if (contentEnable | whiteBoardEnable)
            {
                // The only-share button shows only while no dual stream is sending.
                if (ContentService.GetService().DualStreamState != DualStreamStateManaged.SENDING)
                {
                    CallToolBarModel.ContentOnlyShareBtnVisible = Visibility.Visible;
                }
                else
                {
                    CallToolBarModel.ContentOnlyShareBtnVisible = Visibility.Collapsed;
                }
                CallToolBarModel.ContentNormalBtnVisible = Visibility.Visible;

            }
            else
            {
                // With both content and whiteboard disabled, only the forbidden button shows and
                // the share content window is told to disable itself.
                CallToolBarModel.ContentForbiddenBtnVisible = Visibility.Visible;
                view.ShareContentWindowUpdateEnableState(false);
            }

        }

        /// <summary>
        /// Re-enables the window and clears mIsSharing; the sharing buttons come back only while
        /// mLimitSharing is false.
        /// </summary>
        public void EnableSharingStatus()
        {
            IsWindowEnabled = true;
            mIsSharing = false;

            if (!mLimitSharing)
            {
                EnableSharingBtn();
            }
        }
        protected virtual void EnableSharingBtn()
        {
            CallToolBarModel.ContentForbiddenBtnVisible = Visibility.Collapsed;
            CallToolBarModel.ContentNormalBtnVisible = Visibility.Visible;
        }
        /// <summary>
        /// Marks sharing as in use and swaps the normal button for the forbidden one.
        /// </summary>
        public void DisableSharingStatus()
        {
            mIsSharing = true;
            DisableSharingBtn();
        }
        protected virtual void DisableSharingBtn()
        {
            CallToolBarModel.ContentForbiddenBtnVisible = Visibility.Visible;
            CallToolBarModel.ContentNormalBtnVisible = Visibility.Collapsed;
        }
        /// <summary>
        /// Same handle-based sync as DetermineApplist, but the source is this class's own Win32
        /// enumeration, and process names are copied too. UpdateConfMgrState then runs so the
        /// entries just added get the same visibility as the rest.
        /// </summary>
        public void DetermineApplistV2()
        {
            try
            {


                List<AppInfoManagedWrapped> topWindows = GetTopWindows();
                if (topWindows != null)
                {
                    List<AppInfoManagedWrapped> temp = topWindows;
                    List<AppInfoManagedWrapped> addlist = temp.Where(p =>
                  !CallToolBarModel.AppList.Any(p2 => p2.HAppMainWnd == p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in addlist)
                    {

                        CallToolBarModel.AppList.Add(new AppInfoManagedWrapped()
                        {
                            category = 4,
                            AppName = app.AppName,
                            Thumbnail = app.Thumbnail,
                            HAppMainWnd = app.HAppMainWnd,
                            ProcessName = app.ProcessName,
                            ProcessId = app.ProcessId
                        });
                        Log.Debug("app.hwd: " + app.HAppMainWnd.ToString() + ",app.name:" + app.AppName + ",Processname:" );
                    }
                    List<AppInfoManagedWrapped> removelist = CallToolBarModel.AppList.Where(p => !temp.Any(p2 => p2.HAppMainWnd == p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in removelist)
                    {
                        if (app.category == 4)
                        {
                            CallToolBarModel.AppList.Remove(app);
                        }
                    }
                }
                UpdateConfMgrState();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Replaces the shared `windows` field with a new list before enumerating. EnumWindows
        /// calls Callback once per top-level window and returns after the last one, so the list is
        /// complete when it is returned.
        /// </summary>
        private List<AppInfoManagedWrapped> GetTopWindows()
        {
            windows = new List<AppInfoManagedWrapped>();
            UICommons.Base.Win32.EnumWindows(Callback, 0);
            return windows;
        }
        /// <summary>
        /// Skips this app's own window, windows whose style lacks every bit of TARGETWINDOW,
        /// windows titled "ShareContentWindow" and windows with no icon. It keeps only visible
        /// windows with a non-empty title. It always returns true so the enumeration goes on.
        /// </summary>
        bool Callback(IntPtr hwnd, int lParam)
        {
            if (hwnd != handle && (UICommons.Base.Win32.GetWindowLongA(hwnd, UICommons.Base.Win32.GWL_STYLE) & UICommons.Base.Win32.TARGETWINDOW) == UICommons.Base.Win32.TARGETWINDOW)
            {

                StringBuilder sbClassName = new StringBuilder(256);
                UICommons.Base.Win32.GetClassName(hwnd, sbClassName, sbClassName.Capacity);
                StringBuilder sb = new StringBuilder(256);
                UICommons.Base.Win32.GetWindowText(hwnd, sb, sb.Capacity);
                AppInfoManagedWrapped appInfo = new AppInfoManagedWrapped();
                appInfo.HAppMainWnd = hwnd;
                appInfo.AppName = sb.ToString();
                if (sb.ToString().Equals("ShareContentWindow"))
                {
                    return true;
                }
                bool windowIsVisable = !string.IsNullOrEmpty(appInfo.AppName) && UICommons.Base.Win32.IsWindowVisible(hwnd);


                appInfo.Thumbnail = GetImageSourceAppIcon(hwnd);
                if (appInfo.Thumbnail == null)
                {
                    return true;
                }

                uint ProcessId;
                UICommons.Base.Win32.GetWindowThreadProcessId(hwnd, out ProcessId);
                appInfo.ProcessId = (int)ProcessId;
                // The process name is read from the id that owns the window and stored for
                // ShowToThisWindow's check.
                Process p = Process.GetProcessById((int)ProcessId);
                if (p.ProcessName != null)
                {
                    appInfo.ProcessName = p.ProcessName;
                }
                if (windowIsVisable)
                {
                    windows.Add(appInfo);
                }


            }
            return true;
        }
        
        /// <summary>
        /// Tries the big, small and small2 icons from WM_GETICON, then the class icon and class
        /// small icon, and keeps the first non-zero handle. If none is found it returns null, and
        /// Callback then skips the window.
        /// </summary>
        public BitmapSource GetImageSourceAppIcon(IntPtr hwnd)
        {
            IntPtr hIcon = UICommons.Base.Win32.SendMessage(hwnd, UICommons.Base.Win32.WM_GETICON, UICommons.Base.Win32.ICON_BIG, 0);
            if (hIcon == IntPtr.Zero) hIcon = UICommons.Base.Win32.SendMessage(hwnd, UICommons.Base.Win32.WM_GETICON, UICommons.Base.Win32.ICON_SMALL, 0);
            if (hIcon == IntPtr.Zero) hIcon = UICommons.Base.Win32.SendMessage(hwnd, UICommons.Base.Win32.WM_GETICON, UICommons.Base.Win32.ICON_SMALL2, 0);
            if (hIcon == IntPtr.Zero) hIcon = GetClassLongPtr(new HandleRef(this, hwnd), UICommons.Base.Win32.GCLP_HICON);
            if (hIcon == IntPtr.Zero) hIcon = GetClassLongPtr(new HandleRef(this, hwnd), UICommons.Base.Win32.GCLP_HICONSM);
            if (hIcon == IntPtr.Zero) return null;
            Icon icon = Icon.FromHandle(hIcon);
            BitmapSource src = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            return src;
        }
        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process, which picks the 64-bit entry point. Any exception
        /// is logged and gives IntPtr.Zero, which GetImageSourceAppIcon reads as no icon.
        /// </summary>
        public static IntPtr GetClassLongPtr(HandleRef hWnd, int nIndex)
        {
            try
            {
                if (IntPtr.Size > 4)
                    return UICommons.Base.Win32.GetClassLongPtr64(hWnd, nIndex);
                else
                    return new IntPtr(UICommons.Base.Win32.GetClassLongPtr32(hWnd, nIndex));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Stores this window's handle so Callback can leave the call window out of the shareable
        /// list.
        /// </summary>
        internal void OnWindowHandleAvailable(IntPtr windowHandle)
        {
            handle = windowHandle;
        }
        /// <summary>
        /// Acts only for the process named "Taskmgr": when its window is minimized (IsIconic),
        /// SwitchToThisWindow restores it. Null items and other processes are left as they are.
        /// </summary>
        void ShowToThisWindow(AppInfoManagedWrapped shareAppSelectedItem)
        {
            if (shareAppSelectedItem == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(shareAppSelectedItem.ProcessName))
            {
                if (shareAppSelectedItem.ProcessName.Equals("Taskmgr"))
                {
                    Log.Info("Share Taskmanager");
                    if (UICommons.Base.Win32.IsIconic(shareAppSelectedItem.HAppMainWnd))
                    {
                        UICommons.Base.Win32.SwitchToThisWindow(shareAppSelectedItem.HAppMainWnd, true);
                    }
                }
            }
        }
        #endregion


        #endregion ACTIONMethod
        //==========================================

        #region Single properties
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        /// <summary>
        /// Static property; the setter logs the new mode and raises StaticPropertyChanged with a
        /// null sender on every set, even when the value is unchanged.
        /// </summary>
        public static WindowMode WindowShowMode
        {
            get
            {
                 return mwindowmode;
            }
            set
            {
                mwindowmode = value;
                Log.Info("SET WindowShowMode," + mwindowmode.ToString());
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs("WindowShowMode"));
            }
        }

        /// <summary>
        /// Holds the saved window position for each window mode; UpdateMiniCallWinWps reads and
        /// writes the MiniWindow entry.
        /// </summary>
        public Dictionary<WindowMode, WindowPositionStatus> WindowPositionStatusDict
        {
            get { return mWindowPositionStatusDict; }
            set { mWindowPositionStatusDict = value; }
        }

        #endregion



        #region Single property
        /// <summary>
        /// Raises change notification on every set, even when the page number is unchanged.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return currentpage;
            }
            set
            {
                currentpage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }
        
        #endregion

        /// <summary>
        /// Moves the share-state switch onto the UI thread, so it can be called from any thread.
        /// </summary>
        public void UpdateStatus(bool flag)
        {
            App.RunOnUIThread(delegate
            {
                SwitchContentShareState(flag);
            });
        }

        /// <summary>
        /// Empty virtual hook for the mini-window action.
        /// </summary>
        public virtual void Action_MiniWindow(WindowMode mode)
        {
        }

        #region events
        public delegate void StateCheckEvent();
        public event StateCheckEvent checkEvent;

        #endregion
        /// <summary>
        /// Always allows dropping the call.
        /// </summary>
        protected bool CanDropCall()
        {
            return true;
        }

        /// <summary>
        /// Places the mini window at the bottom-right of rec, using a 240x176 size and a 20-pixel
        /// margin. E.g. rec.Right 1920 and rec.Bottom 1080 give Left 1660 and Top 884.
        /// </summary>
        protected void UpdateMiniCallWinWps(System.Drawing.Rectangle rec)
        {
            Log.Info("UpdateMiniCallWinWps rec:" + JsonUtil.toJson(rec));
            WindowPositionStatus windowposition;

            windowposition = WindowPositionStatusDict[WindowMode.MiniWindow];
            windowposition.Left = rec.Right - 240 - 20;
            windowposition.Top = rec.Bottom - 176 - 20;

            WindowPositionStatusDict[WindowMode.MiniWindow] = windowposition;
        }
    }
}
