/*
 * Handles the call window's reactions to in-call events: incoming-call audio setup, gallery page
 * turning, join and leave reminders, starting a screen share, and a per-second clock that updates
 * the call and recording timers and ages AI face and badge info. Video tiles are LayoutCell
 * objects kept in mLayoutCellDict by key and hosted in mLayoutVideoGrid; AddLayoutCell is the
 * single place that places a cell, replaces the old one under the same key and wires its
 * size-changed event. Paging shares mCustomLayoutMgr.CurPageIndex and
 * LayoutService.IsLayoutInGalleryMode: the page buttons change them and call LayoutModeChanged,
 * while UpdateTurningPageBtnStatus clamps the index and sets the buttons. Cell size changes are
 * compared with a saved snapshot, and only a real change re-requests the video streams.
 */
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using FenmeVex.Controls;
using FenmeVex.Common;
using VellaLix.Module.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Media;
using System.Resources;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WinXYSDK;
using static WinXYSDK.Constant_csharp;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service;
using VellaLix.Module.RestAPI.Model;
using VellaLix.Utils.Common;
using VellaLix.Module;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using FenmeVex.View;
using UICommons.Commons.Callback;
using System.Windows.Controls.Primitives;

namespace FenmeVex.ViewModel
{
    public partial class CallSessionViewModel : BaseCallViewModel<View.ICallSessionView>
    {
        public void UpdateUI(string info)
        {
            MeetingRestAPI meetingApi = NemoServiceFactory.getNemoService().MeetingAPI();
            // Zip emits only after both requests have produced a value; the selector drops both
            // results and the subscriber ignores the pair, so the call only starts the two
            // requests.
            meetingApi.GetAiUserInfo(0).
            Zip(meetingApi.GetCallUrlInfo("0", true, "UTF-8"),
                (result, httpResult) => "null").XySubscribe(
                (s) => { });
        }

        #region UI Notification
        public void onIncommingCall()
        {
            // With no source window there is nothing to adjust, so all three incoming-call steps
            // are skipped.
            if (mSrcWin == null)
                return;

            Action_UnMuteMic();
            Action_openVolumeBtn_click();
            view.HideCaption();
        }
        #endregion

        #region handle UI widget events
        /// <summary>
        /// 直接上传日志文件夹
        /// </summary>
        private void UploadAEDumperData()
        {
            try
            {
                // Only one upload runs at a time: while the upload popup is open, the request is
                // logged and dropped.
                if (!AppUIState.getIntance().PopUploadUC.IsOpen)
                {
                    // 删除文件夹
                    if (Directory.Exists(AudioService.GetService().AEDumperUploadPath))
                    {
                        // The old upload folder is removed first, because Directory.Move throws
                        // when the destination already exists.
                        Directory.Delete(AudioService.GetService().AEDumperUploadPath, true);
                    }

                    // 移动AEDumper文件夹
                    Directory.Move(AudioService.GetService().AEDumperSavePath, AudioService.GetService().AEDumperUploadPath);

                    //清除音频AEDumper文件夹，下次重新生成
                    Directory.Delete(AudioService.GetService().AEDumperPath, true);

                    // The upload is given the moved folder and the log type name "AE".
                    LogService.GetService().UploadAELog(AudioService.GetService().AEDumperUploadPath, LogType.AE.ToString());

                    PopupUpload AEuploadUc = AppUIState.getIntance().PopUploadUC;

                    // The popup gets the PrepareZipLog resource text and the main control window
                    // as its parameters.
                    AEuploadUc.SetParameter(Application.Current.FindResource("PrepareZipLog").ToString(), AppUIState.getIntance().MainControlWindow);
                }
                else
                {
                    log.Warn($"UploadAEDumperData, running upload AEdumper.");
                }
            }
            catch (Exception e)
            {
                // A failure at any step is only logged; steps that already ran, such as the delete
                // or the move, are not rolled back.
                log.Error("UploadAEDumperData, e: " + e);
            }
        }

        /// <summary>
        /// Window.SourceInitialized event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallSessionWindow_SourceInitialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 下一页按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MTurningPageNextBtn_NextBtnClicked(object sender, EventArgs e)
        {
            // Moving forward always puts the layout in gallery mode; the index is not bounded
            // here, and UpdateTurningPageBtnStatus later clamps it to the total page count.
            mCustomLayoutMgr.CurPageIndex++;
            LayoutService.GetService().IsLayoutInGalleryMode = true;
            LayoutModeChanged();
        }

        /// <summary>
        /// 首页按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MTurningPageBackBtn_HomeBtnClicked(object sender, EventArgs e)
        {
            // Home drops straight back to the non-gallery layout, whatever page is showing.
            RecoveryLayoutMode();
        }

        /// <summary>
        /// Page 0 stands for the normal, non-gallery layout; ResetCallState also calls this so that
        /// every new call starts there.
        /// </summary>
        private void RecoveryLayoutMode()
        {
            mCustomLayoutMgr.CurPageIndex = 0;
            LayoutService.GetService().IsLayoutInGalleryMode = false;
            LayoutModeChanged();
        }

        /// <summary>
        /// 上一页按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MTurningPageBackBtn_BackBtnClicked(object sender, EventArgs e)
        {
            // Gallery pages start at 1, so going back from page 1 reaches 0 and leaves gallery
            // mode; from page 3 it just shows page 2.
            mCustomLayoutMgr.CurPageIndex--;
            if (mCustomLayoutMgr.CurPageIndex == 0)
            {
                LayoutService.GetService().IsLayoutInGalleryMode = false;
            }
            LayoutModeChanged();
        }

        private void UpdateTurningPageBtnStatus()
        {
            // While the call is waiting for a password, the paging buttons are left as they are.
            if (State == CallSessionState.eCallRequirePassword)
                return;

            // The update is posted to the UI dispatcher, so it reads the call state as it is when
            // it runs, not when it was requested.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    // Paging is allowed only when the call is not on hold, this side is not
                    // sending content, and no other chairman is in the meeting.
                    var tempFlag1 = !IsOnholdState && !ContentService.GetService().IsContentSnd &&
                        !mCustomLayoutMgr.IsOtherChairManInMeeting();

                    // Paging also needs more than one people stream.
                    var tempFlag2 = mCustomLayoutMgr.GetPeopleStreamCount() > 1;
                    // If either condition fails, the index goes back to 0 and home and next are
                    // hidden; the third argument is always false here, because the index was just
                    // set to 0.
                    if (!tempFlag1 || !tempFlag2)
                    {
                        mCustomLayoutMgr.CurPageIndex = 0;
                        view.UpdateTurningPageButtonStatus(false, false, mCustomLayoutMgr.CurPageIndex > 1);
                        return;
                    }

                    // A mini window hides home and next but keeps the current page index.
                    if (WindowShowMode == WindowMode.MiniWindow)
                    {
                        view.UpdateTurningPageButtonStatus(false, false, mCustomLayoutMgr.CurPageIndex > 1);
                        return;
                    }

                    if (LayoutService.GetService().IsLayoutInGalleryMode)
                    {
                        // Entering gallery from the home layout starts at page 1.
                        if (mCustomLayoutMgr.CurPageIndex == 0)
                        {
                            mCustomLayoutMgr.CurPageIndex = 1;
                        }

                        int totalPageCount = mCustomLayoutMgr.GetTotalPageCount();
                        if (!ConfigService.GetService().EnableInfinitePageFlip)
                        {
                            // Without infinite page flipping, the page count is capped at 112
                            // divided by MaxDisplayVideoCount, using integer division: 16 tiles
                            // give at most 7 pages, 25 tiles give 4.
                            totalPageCount = Math.Min(
                                totalPageCount,
                                112 / LayoutService.GetService().MaxDisplayVideoCount);
                        }

                        
                        // Home shows whenever there is at least one people stream; back shows from
                        // page 2 on.
                        bool isShowHomeBtn = mCustomLayoutMgr.GetPeopleStreamCount() > 0;
                        bool isShowNextBtn;
                        bool isShowBackBtn = mCustomLayoutMgr.CurPageIndex > 1;
                        string pageIndex = string.Empty;
                        // At or past the last page, the index is clamped to the total and next is
                        // hidden; the page label stays empty, and the final update call below is
                        // the one the view ends with.
                        if (mCustomLayoutMgr.CurPageIndex >= totalPageCount)
                        {
                            mCustomLayoutMgr.CurPageIndex = totalPageCount;
                            isShowNextBtn = false;
                            view.UpdateTurningPageButtonStatus(
                                true, false, mCustomLayoutMgr.CurPageIndex > 1);
                        }
                        else
                        {
                            isShowNextBtn = true;
                            // The label reads current/total, for example "2/5".
                            pageIndex = string.Format(
                                "{0}/{1}", mCustomLayoutMgr.CurPageIndex, totalPageCount);
                            
                        }
                        view.UpdateTurningPageButtonStatus(
                            isShowHomeBtn, isShowNextBtn, isShowBackBtn, pageIndex);
                    }
                    else
                    {
                        // Outside gallery the people-stream check goes in the second argument, the
                        // next-button position used by the other calls, so the next button offers
                        // the way into the gallery while home and back stay hidden.
                        mCustomLayoutMgr.CurPageIndex = 0;
                        bool isShowHomeBtn = mCustomLayoutMgr.GetPeopleStreamCount() > 0;

                        view.UpdateTurningPageButtonStatus(
                            false, isShowHomeBtn, false);
                    }
                    
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
            }));
        }
        #endregion


        #region UI Notification
        public void ReminderMe()
        {
            // Reminders about oneself are shown only when the user subscribed to them; a single
            // "in" entry with the localized name goes through the same handler as reminders about
            // remote people.
            if (AppUIState.getIntance().issubscribeReminder)
            {
                InOutReminderManaged inoutReminderObj = new InOutReminderManaged();

                ReminderInfo[] reminderUserList = new ReminderInfo[1];
                ReminderInfo reminderInfo = new ReminderInfo();
                reminderInfo.remotename = (string)Application.Current.TryFindResource("reminderMe");
                reminderInfo.reminderType = "in";
                reminderUserList[0] = reminderInfo;
                inoutReminderObj.reminderUserList = reminderUserList;

                this.onInOutReminder(inoutReminderObj);
            }
        }

        protected override void onInOutReminder(InOutReminderManaged inOutObj)
        {
            if (inOutObj == null)
            {
                log.Info("onInOutReminder:inOutObj is null");
                return;
            }
            // Join and leave reminders are shown only in audio-video calls.
            if (CallService.GetService().DialType != UIDialType.AudioVideo)
            {
                log.Warn($"onInOutReminder CallType:{CallService.GetService().DialType}");
                return;
            }
            log.Info("onInOutReminder:" + JsonUtil.toJson(inOutObj));
            foreach (ReminderInfo reminder in inOutObj?.reminderUserList)
            {
                // The type is compared in lower case, so "IN" and "in" match; types other than in
                // and out are ignored.
                if (reminder.reminderType.ToLower().Equals("in"))
                {
                    view.AddReminderInfo(reminder.remotename);
                }
                else if (reminder.reminderType.ToLower().Equals("out"))
                {
                    view.LeaveReminderInfo(reminder.remotename);
                }
            }

        }
        #endregion

        #region Content Sharing
        public void shareContentExecute(int index)
        {
            log.Info("shareContentExecute callIndex: " + CallService.GetService().CallIndex + ", screen count: " + DataModel.ScreenList.Count + ",index: " + index);

            // The share starts only with an active call index other than -1 and an index from 0 to
            // ScreenList.Count - 2; anything else is only logged.
            if (-1 != CallService.GetService().CallIndex && index < (DataModel.ScreenList.Count - 1) && ! (index < 0))
            {
                var selectedScreen = DataModel.ScreenList.ElementAt(index);
                System.Drawing.Rectangle screenRect = selectedScreen.rect;
                // The chosen screen's rectangle is given to the SDK before the dual stream starts,
                // so the capture uses that screen.
                NemoServiceFactory.getNemoService()?.setSeleteScreenRect(screenRect);

                ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.Screen;

                DualStreamModeManaged flag = DualStreamModeManaged.AppShare;
                if (ConfigService.GetService().EnableContentAudio)
                {
                    flag = DualStreamModeManaged.AppShareWithAudio;
                }

                // The stream is started for the current call index as Master, with annotation
                // enabled if the annotation service has it on.
                ContentService.GetService().StartDualStream(
                    CallService.GetService().CallIndex, //sessionKey
                    DualStreamTypeManaged.Master, //isDMC
                    AnnotationService.GetService().EnableAnnotation //enableAnnotation
                );
            }
            else
            {
                log.Warn("endCall invalid AppState.getIntance().CallIndex ");
            }
        }
        #endregion
        
        #region layout setttings
        private void DrawDefaultCameraVideoLayout()
        {
            // The local preview always uses a fixed key and area index 0.
            string key = LOCAL_PREVIEW_CELL_KEY_NAME;
            log.Info("---video elemt--- DrawDefaultCameraVideoLayout");

            LayoutCell cell = FindLayoutCellByKey(mLayoutCellDict, key);
            bool isCommonCall;
            // If there are no areas yet, the grid is set up for a 16:9 ratio and one area covering
            // all CommonMultiple rows and columns is created, so the local preview fills the grid.
            if (mlayoutAreaList.Count <= 0)
            {
                // 设置本地area
                UpdateVideoGridLayout(1.7777778f);
                LayoutElemArea layoutAreaSelf = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                mlayoutAreaList.Add(layoutAreaSelf);
            }
            UpdateLayoutImageItem(cell, key, mlayoutAreaList[0]);

            // Only full-screen mode counts as not a common call.
            isCommonCall = (WindowShowMode != WindowMode.FullScreen);
            // 更新状态显示(目前showSpeaker作为本端发言状态显示开关，showChairMan不使用)
            if (cell != null)
            {
                FrameworkElement showElem = null;
                // When video is muted, a null element is passed, so the cell shows its state
                // without a camera picture.
                if (!CallService.GetService().InCallVideoMute)
                {
                    showElem = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.Main);
                }

                cell.UpdateLocalPreview(showElem, AccountService.GetService().DisplayName, CallService.GetService().InCallMicMute, CallService.GetService().InCallVideoMute, isCommonCall, false, false);
            }
        }

        /// <summary>
        /// 从视频网格中删除布局元素
        /// </summary>
        /// <param name="cell"></param>
        private void RemoveCellFromLayoutVideoGrid(LayoutCell cell)
        {
            if(null == cell)
            {
                return;
            }
            // 如果直接new出来的元素，Parent为空
            // 如果已经添加过，Parent为mLayoutVideoGrid
            // 只有Parent为mMonitorPreVideTb或者mWhiteBoardTb时需要移除
            if (null != cell.Parent && cell.Parent != mLayoutVideoGrid)
            {
                (cell.Parent as Grid)?.Children.Remove(cell);
            }
        }

        /// <summary>
        /// 更新布局图片项
        /// </summary>
        private void UpdateLayoutImageItem(LayoutCell cell, string imgName, LayoutElemArea elemArea)
        {
            // The log names which input was null, and nothing is changed.
            if (cell == null || elemArea == null)
            {
                string tmpStr = (cell == null && elemArea == null) ? "cell elemArea ALL NULL"
                                                                  : (cell == null ? "cell is NULL" : "elemArea is NULL");
                log.Error("UpdateLayoutImageItem," + tmpStr);
                return;
            }
            // Order matters: the cell is positioned, detached from any other Grid, and then given
            // its local-preview identity, and AddLayoutCell puts it back into mLayoutVideoGrid.
            UpdateUIElementArea(cell, elemArea);

            RemoveCellFromLayoutVideoGrid(cell);

            if (imgName.Equals(LOCAL_PREVIEW_CELL_KEY_NAME))
            {
                cell.sessionId = 0;
                cell.callUri = LOCAL_PREVIEW_CELL_KEY_NAME;
            }
            AddLayoutCell(imgName, cell);
        }

        private void InitMaxLayoutCellResource()
        {
            // Creates the pool of cells: the local cell borderIndex0 with session 0, and
            // MaxDisplayVideoCount remote cells whose names run one ahead of their keys; with 3
            // tiles the keys are prefix0 to prefix2 and the names borderIndex1 to borderIndex3.
            LayoutCell selfCellBorder = new LayoutCell
            {
                Name = "borderIndex0",
            };
            selfCellBorder.sessionId = 0;
            selfCellBorder.callUri = LOCAL_PREVIEW_CELL_KEY_NAME;
            // With handledEventsToo set to true, MouseDownEventHandle runs even when a child
            // inside the cell has already handled the click.
            selfCellBorder.AddHandler(UIElement.MouseDownEvent, MouseDownEventHandle, true);
            AddLayoutCell(LOCAL_PREVIEW_CELL_KEY_NAME, selfCellBorder);

            log.Debug($"InitMaxLayoutCellResource:{LayoutService.GetService().MaxDisplayVideoCount}");

            for (int i = 0; i < LayoutService.GetService().MaxDisplayVideoCount; i++)
            {
                LayoutCell remoteCellBorder = new LayoutCell
                {
                    Name = "borderIndex" + (i + 1).ToString()
                };
                remoteCellBorder.AddHandler(UIElement.MouseDownEvent, MouseDownEventHandle, true);
                string remoteCellBorderKey = REMOTE_CELL_KEY_NAME_PREFIX + i.ToString();
                AddLayoutCell(remoteCellBorderKey, remoteCellBorder);
            }
        }

        #endregion


        #region ui element notification
        // 添加布局元素, 同时更新mLayoutCellDict中value的数据
        private void AddLayoutCell(String key, LayoutCell cell)
        {
            if (null == cell)
            {
                log.Error("AddLayoutCell,cell is Null");
                return;
            }
            // Without a grid, only the dictionary is updated.
            if (null != mLayoutVideoGrid)
            {
                if (!mLayoutVideoGrid.Children.Contains(cell))
                {
                    mLayoutVideoGrid.Children.Add(cell);
                }
            }

            // Adding the same cell under its key again is a no-op; a different cell replaces the
            // old one, which is taken out of its Grid parent and disposed.
            if (mLayoutCellDict.ContainsKey(key))
            {
                if (mLayoutCellDict[key] == cell)
                {
                    // 相同不处理
                    return;
                }
                else
                {
                    if (null != mLayoutCellDict[key])
                    {
                        if (null != mLayoutCellDict[key].Parent)
                        {
                            (mLayoutCellDict[key].Parent as Grid).Children.Remove(mLayoutCellDict[key]);
                        }
                        ((UICommons.Base.OLayoutCell)mLayoutCellDict[key]).Dispose();
                    }
                }
            }
            // Removing the handler before adding it keeps each cell subscribed only once, however
            // often it is added.
            cell.sizeChangedEvent -= new LayoutCell.SizeChangedEvent(LayoutCellSizeChanged);
            cell.sizeChangedEvent += new LayoutCell.SizeChangedEvent(LayoutCellSizeChanged);
            mLayoutCellDict[key] = cell;
        }

        /// <summary>
        /// update the position of layout label
        /// </summary>
        /// <param name="parentIsInFullScreen"></param>
        private void UpdateLabelPosition(bool parentIsInFullScreen)
        {
            return;
        }

        private void DeleteLayoutImageItem(String elemName)
        {
            LayoutCell cell = null;
            // An unknown key does nothing.
            mLayoutCellDict.TryGetValue(elemName, out cell);

            if (null == cell)
            {
                return;
            }
            // The child window handle is logged in hexadecimal.
            log.Info("---video elemt--- DeleteLayoutImageItem elemtNam: " + elemName + ",childrenHwnd:" + cell.childrenHwnd.ToString("x"));

            if (mLayoutVideoGrid != null)
            {
                if (mLayoutVideoGrid.Children.Contains(cell))
                {
                    // The cell is only hidden; it stays in the grid and in the dictionary so that
                    // it can be used again.
                    cell.Hide();
                }
            }
        }


        private void UpdateUIElementArea(LayoutCell cell, LayoutElemArea elemArea)
        {
            if (null == cell || null == elemArea)
            {
                return;
            }

            try
            {
                // The cell is made visible and moved to the area's row, column and spans; any
                // failure is logged, not thrown.
                cell.Visibility = System.Windows.Visibility.Visible;
                cell.UpdateCellPosition(
                    elemArea.row,
                    elemArea.column,
                    elemArea.rSpan,
                    elemArea.cSpan);
            }
            catch (Exception e)
            {
                log.Error("UpdateUIElementArea, e: " + e);
            }
        }
        #endregion

        #region call timer event
        private void DateAndTimerEvent(object sender, System.EventArgs e)
        {
            // Runs on the UI thread because it sets bound data and handles the AI popups.
            FenmeVex.View.Utils.AppUtils.RunOnUIThread(() =>
            {
                string str = string.Empty;
                TimeSpan ts = DateTime.Now - mCallConnectedTime;
                // An hours prefix is added only after the first hour: 125 s shows "02:05", and
                // 3725 s shows "1:02:05".
                if (ts.TotalSeconds > 3600)
                {
                    str = ((long)(ts.TotalSeconds / 3600)
                            ).ToString() + ":";
                }
                str += ts.ToString("mm\\:ss");
                DataModel.CallTimerTbText = str;

                // The same one-second tick also ages the AI face and badge data.
                CheckAiParamExpire();
                CheckAiElecBadgeExpire();
            });
        }

        private void CheckAiParamExpire()
        {
            // In badge mode each entry's expire counts down once per tick; because the test is
            // made before the decrement, an entry starting at 2 goes 2, 1, 0, -1 and is removed on
            // the fourth tick.
            if (AiService.GetService().GetFaceDetectDisplayMode() == FaceInfoDisplayMode.BADGE)
            {
                var isExpire = false;
                // Going backwards keeps ElementAt indexes valid while entries are removed.
                for (var i = AiService.GetService().AiParamDict.Count - 1; i >= 0; i--)
                {
                    var paramInfo = AiService.GetService().AiParamDict.ElementAt(i).Value;
                    if (paramInfo.expire-- < 0)
                    {
                        HandleAiParamExpire(AiService.GetService().AiParamDict.ElementAt(i).Value);
                        AiService.GetService().AiParamDict.Remove(AiService.GetService().AiParamDict.ElementAt(i).Key);
                        isExpire = true;
                    }
                }
                // All expiries in one tick lead to a single refresh.
                if (isExpire)
                {
                    UpdateAiUserInfo(null);
                }
            }
            else
            {
                // In popup mode a popup with expire 3 is hidden on the fourth tick, set back to 3,
                // cleared of its identity and moved to the hidden pool for reuse.
                List<AiDisplayPopWin> hidePopList = new List<AiDisplayPopWin>();
                for (int i = 0; i < mCurShowAiDisplayPopList.Count; i++)
                {
                    AiDisplayPopWin aiDisplayPop = mCurShowAiDisplayPopList[i];
                    if (aiDisplayPop.expire-- <= 0)
                    {
                        aiDisplayPop.expire = 3;
                        aiDisplayPop.callUri = string.Empty;
                        aiDisplayPop.sessionId = -1;
                        aiDisplayPop.FaceAreaPostion = null;

                        aiDisplayPop.Hide();
                        hidePopList.Add(aiDisplayPop);
                        mCurHideAiDisplayPop.Add(aiDisplayPop);
                    }
                }
                // Popups leave the shown list after the loop, because removing them inside the
                // index loop would skip entries.
                foreach (AiDisplayPopWin aiDisplayPop in hidePopList)
                {
                    mCurShowAiDisplayPopList.Remove(aiDisplayPop);
                }
            }
        }

        private void CheckAiElecBadgeExpire()
        {
            // The badge countdown triggers an update only on the tick that reaches exactly -1;
            // later ticks keep decrementing quietly until UpdateAiParam sets ElectionDuration
            // again.
            for (int i = 0; i < AiService.GetService().ElecBadgePidAiParamDict.Count; i++)
            {
                AiService.GetService().ElecBadgePidAiParamDict.ElementAt(i).Value.expire--;
                if (AiService.GetService().ElecBadgePidAiParamDict.ElementAt(i).Value.expire == -1)
                {
                    UpdateAiUserInfo(AiService.GetService().ElecBadgePidAiParamDict.ElementAt(i).Value);
                }
            }
        }

        public void ClearAiPopWindow(int sessionId, string callUri)
        {
            // Matches on both session and URI, resets the popup the same way as expiry does, and
            // does nothing if no popup matches.
            AiDisplayPopWin aiDisplayPop = mCurShowAiDisplayPopList.FirstOrDefault(r => r.sessionId == sessionId && r.callUri == callUri);
            if (aiDisplayPop != null)
            {
                aiDisplayPop.expire = 3;
                aiDisplayPop.callUri = string.Empty;
                aiDisplayPop.sessionId = -1;
                aiDisplayPop.FaceAreaPostion = null;
                aiDisplayPop.Hide();
                
                mCurHideAiDisplayPop.Add(aiDisplayPop);
                mCurShowAiDisplayPopList.Remove(aiDisplayPop);
            }
        }

        /// <summary>
        /// 更新人脸信息
        /// </summary>
        /// <param name="info"></param>
        public void UpdateAiParam(AIParamManaged info)
        {
            if (info == null)
            {
                return;
            }
            // Keyed by call URI, so new data replaces the entry, and its expire, for that
            // participant.
            AiService.GetService().AiParamDict[info.callUri] = info;

            // Type 2 data for a participant with a badge entry restarts that badge's countdown.
            if(info.type == 2 && AiService.GetService().ElecBadgePidAiParamDict.ContainsKey(info.callUri))
            {
                AiService.GetService().ElecBadgePidAiParamDict[info.callUri].expire = GlobalDefs.ElectionDuration;
            }

            bool isAllAiUserInfoOk = false;
            foreach (FacePositionInfo face in info.positionVec)
            {
                // Faces with id -1 skip the lookup; an unknown or stale business card starts a
                // fetch, and the face info is still passed on below.
                if (face.faceId != -1)
                {
                    //查询名片
                    AiUserInfoResponse aiUserInfoResponse = AiService.GetService().FindAiUserInfo(face.faceId);
                    if (aiUserInfoResponse == null || aiUserInfoResponse.needUpdate)
                    {
                        AiService.GetService().GetAiUserInfo(face.faceId);
                        continue;
                    }
                }
                isAllAiUserInfoOk = true;
            }
            UpdateAiUserInfo(info);
        }

        #endregion

        private void videoLabelUpdateEvent(object sender, System.EventArgs e)
        {
            // An auto-hide countdown of 100 per tick; once it is at or below zero, every tick
            // calls ToolbarAction(false).
            if (interval_hide_toolbar_time <= 0)
            {
                ToolbarAction(false);
            }
            else
            {
                interval_hide_toolbar_time -= 100;
            }
        }
        #region record and live

        private void RecordTimerEvent(object sender, System.EventArgs e)
        {
            FenmeVex.View.Utils.AppUtils.RunOnUIThread(() =>
            {
                string str = string.Empty;
                // The seconds counter is turned into a time of day to format minutes and seconds:
                // 3661 shows "1:01:01". The value shown is the counter before this tick adds one.
                DateTime timeObj = new DateTime(mRecordTimerCounter * System.TimeSpan.TicksPerSecond);
                if (mRecordTimerCounter > 3600)
                {
                    str = ((long)(mRecordTimerCounter / 3600)).
                            ToString() + ":";
                }
                str += timeObj.ToString("mm:ss");

                // When someone else is recording, only the recording label is shown, without a
                // time.
                if (IsOtherOperateRecord)
                {
                    DataModel.RecordTimerTbText = mRecordingStr + " ";
                }
                else
                {
                    DataModel.RecordTimerTbText = mRecordingStr + " " + str;
                }

                mRecordTimerCounter++;
            });
        }

        private void InitRecordTimer()
        {
            log.Info("initRecordTimer");
            // Created only once with a one-second interval; this method does not start it.
            if (null == mRecordTimer)
            {
                log.Info("initRecordTimer mRecordTimer is null start init");
                mRecordTimer = new DispatcherTimer();
                mRecordTimer.Tick += RecordTimerEvent;
                mRecordTimer.Interval = new TimeSpan(0, 0, 0, 1);
            }
        }

        #endregion record and live


        /// <summary>
        /// 	初始化并显示互动直播web页面
        /// </summary>
        private void InitNemoLiveWeb()
        {
            // The web view is set up before the live URL is loaded into it.
            view.InitLiveWeb();
            string nemoLiveUrl = LiveService.GetService().GetNemoLiveUrl();
            view.ShowLiveWeb(nemoLiveUrl);
        }

        #region layout modify event

        /// <summary>
        /// 检测变动区域是否需要重新请求视频流
        /// </summary>
        /// <returns></returns>
        private bool IsLayoutCellPreferSizeChanged()
        {
            var flag = false;
            // With no snapshot yet, any layout counts as changed, so the first check always
            // requests streams.
            if (mCustomLayoutMgr.mPreLayoutCellList.Count > 0)
            {
                foreach (var keyCell in mLayoutCellDict)
                {
                    // Cells without a call URI hold no stream and are ignored.
                    if (string.IsNullOrEmpty(keyCell.Value.callUri))
                    {
                        continue;
                    }

                    // A key not in the snapshot gives a default pair with a null Value, so new
                    // cells are skipped here.
                    var preCell = mCustomLayoutMgr.mPreLayoutCellList.FirstOrDefault(it => it.Key == keyCell.Key);
                    if (preCell.Value == null)
                    {
                        continue;
                    }

                    // Any difference in width or height from the snapshot is enough to request the
                    // streams again.
                    var size = keyCell.Value.GetUserAreaSize();
                    if (preCell.Value.height != size.Height || preCell.Value.width != size.Width)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 复制当前CELL列表至临时列表
        /// </summary>
        public void CopyLayoutCellList2Temp()
        {
            // The snapshot keeps only cells that have a call URI, with their sizes cut to whole
            // numbers.
            mCustomLayoutMgr.mPreLayoutCellList.Clear();
            foreach (var keyCell in mLayoutCellDict)
            {
                if (string.IsNullOrEmpty(keyCell.Value.callUri))
                {
                    continue;
                }

                var cellSize = keyCell.Value.GetUserAreaSize();
                CustomLayoutElementManaged tmpSize = new CustomLayoutElementManaged
                {
                    height = (int)cellSize.Height,
                    width = (int)cellSize.Width
                };
                mCustomLayoutMgr.mPreLayoutCellList.Add(keyCell.Key, tmpSize);
            }
        }

        public void LayoutCellSizeChanged()
        {
            // Runs for every cell's size-changed event; the snapshot is taken again before the
            // streams are requested, so later events with the same sizes do not request them a
            // second time.
            if (IsLayoutCellPreferSizeChanged())
            {
                CopyLayoutCellList2Temp();
                mCustomLayoutMgr.UpdateRequiredStream(true);
            }
        }
        #endregion

        #region others
        protected override void OnCallEventReport(CallEventReportInfoManaged info)
        {
            // The base handling runs first, then the view gets the same report.
            base.OnCallEventReport(info);
            view.OnCallEventReport(info);
        }

        protected override void OnCallReplace(Service.Data.CallReplaceEventArgs args)
        {
            base.OnCallReplace(args);
            CallSessionWindow window = (CallSessionWindow)view;
            // Waiting-room state comes from the JSON in commonStr; missing config or properties
            // give state 0, and the old call index is passed with it.
            var config = JsonUtil.toObject<ReminderConfig>(args.ReplaceInfo?.commonStr);
            var waitingProp = config?.waitingRoomProps;
            var waitingState = waitingProp?.waitingState ?? 0;
            UpdateWaitingHomeState(waitingProp, waitingState, args.ReplaceInfo.oldCallIndex);

            // Brings the call window to the front through its Win32 handle after the call is
            // replaced.
            UICommons.Base.Win32.BringWindowToTop(new WindowInteropHelper(window).Handle);
        }

        protected override void OnCallReplaceSub(Service.Data.CallReplaceEventArgs args)
        {
            base.OnCallReplaceSub(args);
            if (args.Properties?.watermark != null)
            {
                // Watermark visibility is checked again only when the replace carries watermark
                // properties; the logo shows for values "2" and "3".
                DataModel.WatermarkLogoVisible = CallService.GetService().Watermark == "2" || CallService.GetService().Watermark == "3" ? Visibility.Visible : Visibility.Collapsed;
            }
            // The shown and dialed number change only when the event asks for it and gives a
            // number that is not blank.
            if (args.NeedChangedDevNumber && !string.IsNullOrWhiteSpace(args.DisplayNumber))
            {
                UserNumber = args.DisplayNumber;
                CallService.GetService().DialNumber = args.DisplayNumber;
            }
            view.ResetShowContentSafeTipWinFlag();
            GetShareConference(UserNumber);
        }

        protected override void ResetCallState()
        {
            // Puts the window back to a fresh-call state: home layout, no host password, child
            // windows closed, and chat reopened with false.
            RestRequestSpeakInfo();

            RecoveryLayoutMode();

            CallService.GetService().HostPwd = string.Empty;
            // 重置白板关闭状态
            WhiteboardService.GetService().WhiteboardCloseBySelf = true;

            // 关闭音频统计窗口
            AppUIState.getIntance().CloseCallStatisticWindow();
            view.CloseAllChildrenWindow(view.CheckIfAvoidCloseOwnedWinow);
            // 关闭会控子窗口
            view.CloseAllConfInteractWindow();
            // Stored IM status is kept only if it belongs to the current meeting.
            if (CallService.GetService().IMStatusInfo != null && CallService.GetService().IMStatusInfo.meetingId != CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId)
            {
                CallService.GetService().IMStatusInfo = null;
            }
            CloseMeetingChatWindow();
            OpenMeetingChatWindow(false);
            

            CallService.GetService().CallSource = ParticipateMeetingEnum.None;

            var curCallSession = CallService.GetService().ActiveCallSession;
            // A stop notification and a stop state change with the reset reason are fed through
            // the normal recording handlers, so their usual code clears the recording UI.
            onRecordingStateNotification(new RecordStateNotifyManaged
            {
                callIndex = curCallSession == null ? 0 : curCallSession.mCallIndex,
                callUri = "",
                isStart = false,
                status = "",
                uri = ""
            });
            onRecordingStateChanged_priv(new RecordStateChangedManaged
            {
                isRecorded = false,
                reason = RECORDING_STATE_CHANGE_REASON_RESET,
                remoteUri = "",
                state = RecordingStateManaged.STOP
            });
            this.CallToolBarModel.BtnChatIsEnable = true;
            
            view.OnCaptionNotify(null);

            // Empty conference-management info runs the management handler with blank values for
            // the current call.
            OnConfMgmtStateChanged_priv(new ConfMgmtInfoManaged
            {
                callIndex = curCallSession == null ? 0 : curCallSession.mCallIndex,
                operation = "",
                chairmanUri = "",
                layoutMode = "",
                rollCallUri = "",
                venueUri = "",
                customizedLayout = "",
                isMuteSpeaker = "",
                uriReason = "",
                commonJson = ""
            });

            string conferenceid = curCallSession?.mCallInfoManaged?.vcNumber;
            // The record permission check needs a conference number, but the host check below runs
            // even when there is none.
            if (!string.IsNullOrEmpty(conferenceid))
            {
                CheckRecordAuth(conferenceid);
            }
            CallService.GetService().CheckIfHost(AccountService.GetService().UserProfile?.id.ToString(), conferenceid, string.Empty);
        }
        #endregion 

    }

}
