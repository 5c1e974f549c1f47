/*
 * Drives the AI face overlays and window plumbing of the call session view model. For each frame
 * of face positions, CheckBadgeFaceInfoMode decides whether the faces are drawn as badges through
 * AiService.UpdateBadgeInfo. UpdateFacePopWin instead places AiDisplayPopWin windows over the
 * video: it reuses windows already on the call, then windows pooled in mCurHideAiDisplayPop, then
 * new ones, and records every window it shows in mCurShowAiDisplayPopList. A WM_GETMINMAXINFO hook
 * sizes the maximized window to the primary monitor, and dispatcher timers drive the call clock,
 * the recording icon, the video labels and the microphone level. endCallExecute hangs up whichever
 * call is current, closes the view and resets call and meeting state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using FenmeVex.View;
using UICommons;
using FenmeVex.View.PopupWindows;
using FenmeVex;
using FenmeVex.View.Utils;
using VellaLix.Service;
using VellaLix.Module.Log;
using VellaLix.Utils.Common;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using VellaLix.Module.RestAPI;
using FenmeVex.Service;
using System.Linq;
using FenmeVex.ViewModel.Data;
using Win32 = UICommons.Base.Win32;
using VellaLix.Service.Types;
using UICommons.Service;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WinXYSDK;
using UICommons.Window;
using System.Reactive.Subjects;

namespace FenmeVex.ViewModel
{
    /**
    *  主叫单呼会话界面模型
    */
    public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {

        /// <summary>
        /// Returns true when the frame is handled as badges, including when no data source is
        /// found. Returns false for the local stream in SCAN mode without badge broadcasting, and
        /// false when none of force, type 2 (roll call) or the global BADGE display mode applies.
        /// </summary>
        private bool CheckBadgeFaceInfoMode(AIParamManaged aiParam,string callUri, bool force=false)
        {
            // With no parameter, a minimal one holding only the callUri is built, so the mode
            // checks below still have a source to test.
            if(aiParam==null&& !string.IsNullOrEmpty(callUri) )
            {
                aiParam = new AIParamManaged() { callUri = callUri };
            }
            if (aiParam.callUri == GlobalDefs.LocalStr && !AiService.GetService().GetFaceDetectBroadcastBadge() && 
                AiService.GetService().GetFaceDetectDisplayMode() == FaceInfoDisplayMode.SCAN)
            {
                return false;
            }
            else if (aiParam!=null && ((force || (aiParam.type == 2)) || AiService.GetService().GetFaceDetectDisplayMode() == FaceInfoDisplayMode.BADGE))
            {
                 
                // The badge info starts with only a sourceId; sending it without infos clears that
                // source's badges.
                BadgeInfoManaged badgeInfo = new BadgeInfoManaged();
                // The local preview is addressed by GlobalDefs.LocalStr rather than by a layout
                // data source.
                if (aiParam.callUri == GlobalDefs.LocalStr)
                {
                    badgeInfo.sourceId = GlobalDefs.LocalStr;
                    
                    // No face positions: the empty badge info is pushed, which clears the local
                    // badges, and the frame counts as handled.
                    if (aiParam == null || aiParam.positionVec == null || aiParam.positionVec.Length == 0)
                    {
                        AiService.GetService().UpdateBadgeInfo(badgeInfo);
                        return true;
                    }
 
                    // While badges are broadcast, the local frame is forced into roll-call type 2
                    // on both the parameter and the badge. This puts it through the roll-call
                    // bookkeeping below.
                    bool forceLocalElection= AiService.GetService().GetFaceDetectBroadcastBadge();
                    if (forceLocalElection)
                    {
                        aiParam.type = 2;
                    }
                    badgeInfo.type = forceLocalElection?2: aiParam.type;
                    
                }
                else{
                    string sourceId = string.Empty;

                    // A remote callUri is mapped to the data source id of its layout cell; the
                    // returned id ties face boxes to that video.
                    sourceId = LayoutService.GetService().FindDataSourceByCallUri(mCurrentStreamInfo, aiParam.callUri);
                    if (string.IsNullOrEmpty(sourceId))
                    {
                        log.Warn("CheckBadgeFaceInfoMode  can't find " + aiParam.callUri + "'s dataSourceId !!!");
                        return true;
                    }
                    badgeInfo.sourceId = sourceId; //返回的pid和人脸框位置关联 
                  
                    // An empty position list clears that remote source's badges, as on the local
                    // branch.
                    if (aiParam == null || aiParam.positionVec.Length == 0)
                    {
                        AiService.GetService().UpdateBadgeInfo(badgeInfo);
                        return true;
                    }
                    badgeInfo.type = aiParam.type;
                }
                 
                    

                // ElecBadgePidAiParamDict holds the last roll-call parameter per callUri; any
                // frame that is not type 2 drops that entry.
                if (AiService.GetService().ElecBadgePidAiParamDict.ContainsKey(aiParam.callUri)
                    && aiParam.type != 2)
                {
                    AiService.GetService().ElecBadgePidAiParamDict.Remove(aiParam.callUri);
                }

                //点名模式
                if (aiParam.type == 2 && aiParam.positionVec[0].faceId != -1)
                {
                    // Roll call uses only the first face. A stored entry with the same faceId and
                    // type 2 is kept untouched, so its expire is not refreshed. A different face
                    // replaces it only when the face library knows the face. Example: stored
                    // faceId 7, new faceId 9 found by FindAiUserInfo, so the entry is replaced and
                    // expire is set to ElectionDuration.
                    if (AiService.GetService().ElecBadgePidAiParamDict.ContainsKey(aiParam.callUri))
                    {                       
                        AIParamManaged lastAiParam = AiService.GetService().ElecBadgePidAiParamDict[aiParam.callUri];
                        int lastFaceId = lastAiParam.positionVec[0].faceId;
                        if (!(lastFaceId == aiParam.positionVec[0].faceId && lastAiParam.type == 2))
                        {
                            AiUserInfoResponse aiUserInfo = AiService.GetService().FindAiUserInfo(aiParam.positionVec[0].faceId);

                            if (aiUserInfo != null)
                            {
                                AiService.GetService().ElecBadgePidAiParamDict[aiParam.callUri] = aiParam;
                                aiParam.expire = GlobalDefs.ElectionDuration;
                            }
                        }
  
                    }
                    else
                    {
                        // First roll call for this callUri: stored only if the face is known in
                        // the face library.
                        AiUserInfoResponse aiUserInfo = AiService.GetService().FindAiUserInfo(aiParam.positionVec[0].faceId);
                        if (aiUserInfo != null)
                        {
                            AiService.GetService().ElecBadgePidAiParamDict[aiParam.callUri] = aiParam;
                            aiParam.expire = GlobalDefs.ElectionDuration;
                         
                        }
                    }
                }
                 

                // One badge entry is built per recognised face; faceId -1 and faces unknown to the
                // library are skipped. Names are cut to 8 characters and titles to 28.
                if (aiParam != null && aiParam.positionVec != null && aiParam.positionVec.Length != 0)
                {
                    List<BadgeParamInfoManaged> list = new List<BadgeParamInfoManaged>();
                    foreach (FacePositionInfo item in aiParam.positionVec)
                    {
                        if (item.faceId == -1)
                            continue;
                        AiUserInfoResponse aiUserInfo = AiService.GetService().FindAiUserInfo(item.faceId);
                        if (aiUserInfo != null)
                        {
                            BadgeParamInfoManaged badgeInfoParam = new BadgeParamInfoManaged();
                            badgeInfoParam.left = item.left;
                            badgeInfoParam.top = item.top;
                            badgeInfoParam.right = item.right;
                            badgeInfoParam.bottom = item.bottom;
                            badgeInfoParam.descTop = HandleStringToDotDotDot(aiUserInfo?.userName, 8);
                            badgeInfoParam.descBtm = HandleStringToDotDotDot(aiUserInfo?.userTitle, 28);


                            list.Add(badgeInfoParam);
                        }
                    }
                    // If no face was recognised, no update is sent for this frame.
                    if (list.Count > 0)
                    {
                        badgeInfo.infos = list.ToArray();
                        AiService.GetService().UpdateBadgeInfo(badgeInfo);
                    }
                      

                    // Popup windows still showing this callUri are closed because badges now cover
                    // it. They are not removed from mCurShowAiDisplayPopList here.
                    mCurShowAiDisplayPopList.ForEach((win) =>
                    {
                    if (win.callUri == aiParam.callUri)
                        {
                            win.Close();
                        }
                    });
                      
                }
            
                    return true;

            }
            else {
                return false;
            }
            
        }
        /// <param name="len">当len==28 时为第四行字的长度，23位时为第三行字的长度，18位时为第二行字的长度</param>
        private string HandleStringToDotDotDot(string source, int len = 28)
        {
            // Null or empty input is returned unchanged. Longer text keeps its first len
            // characters plus "...", giving len + 3 characters. Example: "Alexandria" with len 8
            // becomes "Alexandr...".
            if (string.IsNullOrEmpty(source))
                return source;
            if (source.Length > len)
            {
                 return new StringBuilder(source.Substring(0, len)).Append("...").ToString();
            }
            return source;
        }


        /// <summary>
        /// Closes every AiDisplayPopWin the application has open, tracked or not, then empties both
        /// tracking lists. Afterwards FindIdleAiDisplayPopWinF finds nothing, so later frames
        /// create new windows.
        /// </summary>
        public void ClearAllAiPopWin()
        {
            //全部清空
            List<AiDisplayPopWin> allWin = Application.Current.Windows.OfType<AiDisplayPopWin>().ToList();
            foreach (AiDisplayPopWin popWin in allWin)
            {
                popWin.Close();
            }
            mCurHideAiDisplayPop.Clear();
            mCurShowAiDisplayPopList.Clear();
        }

        private  void ClearSpecficWinBadge(string callUri)
        {
            // Without a matching data source nothing happens. Otherwise the roll-call entry is
            // dropped and a badge info with only the sourceId clears the badges on that video.
            string dataSourceId= LayoutService.GetService().FindDataSourceByCallUri(mCurrentStreamInfo, callUri);
            if (!string.IsNullOrEmpty(dataSourceId))
            {

                 
                if(AiService.GetService().ElecBadgePidAiParamDict.ContainsKey(callUri))
                {
                    //移除点名牌模式标
                    AiService.GetService().ElecBadgePidAiParamDict.Remove(callUri);
                }

                AiService.GetService().UpdateBadgeInfo(new BadgeInfoManaged() { sourceId = dataSourceId});
            }
        }
        /// <summary>
        /// 在frame返回的时候调用 更新视图 可能直接移动现有的  或者增从hide队列取出来
        /// </summary>
        /// <param name="aiParam"></param>
        /// <param name="oldWinList"></param>
        private void UpdateFacePopWin(AIParamManaged aiParam, ref List<AiDisplayPopWin> oldWinList)
        {
            // Called per frame with the windows shown for the previous frame. An empty position
            // list returns early, leaving oldWinList unchanged.
            if (aiParam == null || aiParam.positionVec.Length == 0)
                return;
            //当原来是点名模式 需要关闭 当原来不是点名模式 也会关闭
            ClearSpecficWinBadge(aiParam.callUri);
             
            // Windows already on this callUri become candidates for reuse, and windows on other
            // calls go straight back into the show list. A null entry ends the scan.
            List<AiDisplayPopWin> cantMovedWinList = new List<AiDisplayPopWin>();

            for (int i = 0; i < oldWinList.Count; i++)
            {

                if (oldWinList[i] == null)
                    break;
                if (oldWinList[i].callUri == aiParam.callUri)
                {
                    cantMovedWinList.Add(oldWinList[i]);
                }
                else
                {
                    mCurShowAiDisplayPopList.Add(oldWinList[i]);
                }

            }
            int infoCnt = aiParam.positionVec.Length;
            // Enough windows for every face: each face takes the first non-null candidate, which
            // is then removed. Example: 2 faces and 3 candidates, so the first two are updated and
            // shown and the third is hidden and pooled.
            if (infoCnt <= cantMovedWinList.Count)
            {
                foreach (FacePositionInfo tmp in aiParam.positionVec)
                {
                    for (int i = 0; i < cantMovedWinList.Count; i++)
                    {

                        //获取人脸库姓名 职位
                        AiUserInfoResponse aiUserInfo = null;
                        // faceId -1, or a face with no library entry or name, gets a placeholder
                        // user with an empty name and userId -1. The window still follows the face
                        // position with a blank label.
                        if (tmp.faceId == -1)
                        {
                            aiUserInfo = new AiUserInfoResponse()
                            {
                                userName = string.Empty,
                                userId = -1
                            };
                        }
                        else {
                            aiUserInfo = AiService.GetService().FindAiUserInfo(tmp.faceId);
                            if (aiUserInfo == null || aiUserInfo.userName== null)
                            {
                                //全零数组
                                aiUserInfo = new AiUserInfoResponse()
                                {
                                    userName = string.Empty,
                                    userId = -1
                                };

                            }
                        }
                         

                        if (cantMovedWinList[i] != null)
                        {

                            UpdateAiDisplayWinInfo(cantMovedWinList[i], tmp, aiUserInfo);
                            mCurShowAiDisplayPopList.Add(cantMovedWinList[i]);
                            cantMovedWinList.RemoveAt(i);
                            break;
                        }

                    }
                }

                //全部清空
                if (cantMovedWinList != null && cantMovedWinList.Count > 0)
                {
                    // Leftover windows lose their position and callUri, are hidden and go into
                    // mCurHideAiDisplayPop for FindIdleAiDisplayPopWinF to hand out.
                    foreach (AiDisplayPopWin popWin in cantMovedWinList)
                    {
                        popWin.FaceAreaPostion = null;
                        popWin.callUri = "";
                        popWin.Hide();
                        mCurHideAiDisplayPop.Add(popWin);
                    }
                    cantMovedWinList.Clear();
                }


            }
            else
            {
                // More faces than windows: each face takes, in order, a candidate on this call, a
                // pooled hidden window, or a new window. A reused window is moved to the layout
                // cell of this callUri on session 0. If that cell is missing, the method returns
                // at once, leaving the remaining faces and oldWinList unprocessed.
                foreach (FacePositionInfo info in aiParam.positionVec)
                {
                    AiDisplayPopWin win = null;

                    if (cantMovedWinList != null && cantMovedWinList.Count > 0)
                    {
                        win = cantMovedWinList.First();
                        if (win != null)
                        {
                            cantMovedWinList.RemoveAt(0);
                            win.callUri = aiParam.callUri;

                            //修改父窗口
                            LayoutCell lc = FindLayoutCellByCallUri(mLayoutCellDict, 0, aiParam.callUri);
                            if (lc == null)
                            {
                                return;
                            }
                            win.ResetParentCellLayout(lc);

                        }
                    }
                    //申请新窗口
                    if (win == null)
                    {
                        win = FindIdleAiDisplayPopWinF();
                        if (win != null)
                        {
                             
                            
                            win.callUri = aiParam.callUri;

                            //修改父窗口
                            LayoutCell lc = FindLayoutCellByCallUri(mLayoutCellDict, 0, aiParam.callUri); 
                            if (lc == null)
                            {
                                return;
                            }
                            win.ResetParentCellLayout(lc);

                        }
                    }
                    //需要新建
                    if (win == null)
                    {
                        // A new window's parent cell depends on AiMode. LOCAL uses the local
                        // preview cell, GALLARY uses the cell of this callUri, and any other mode
                        // uses "videoCell0" with the first layout element's callUri. aiWinCnt
                        // makes the ids unique: "AiDisplayPopWin_0", "AiDisplayPopWin_1", and so
                        // on.
                        if (AiService.GetService().AiMode == AiLayoutMode.LOCAL)
                        {
                            LayoutCell lc = FindLayoutCellByKey(mLayoutCellDict, LOCAL_PREVIEW_CELL_KEY_NAME);
                            if (lc == null)
                            {

                                return;
                            }


                            string uniqueId = "AiDisplayPopWin_" + aiWinCnt++;
                            win = new AiDisplayPopWin(uniqueId, LOCAL_PREVIEW_CELL_KEY_NAME, lc, true);
                            log.Info("new local win");
                        }
                        else if (AiService.GetService().AiMode == AiLayoutMode.GALLARY)
                        {
                            LayoutCell lc = FindLayoutCellByCallUri(mLayoutCellDict, 0, aiParam.callUri);
                            if (lc == null)
                            {
                                return;
 
                            }
 
                            string uniqueId = "AiDisplayPopWin_" + aiWinCnt++;
                            win = new AiDisplayPopWin(uniqueId,aiParam.callUri , lc, true);
                            log.Info("new gallary win");
                        }
                        else
                        {
 
                            LayoutCell lc = FindLayoutCellByKey(mLayoutCellDict, "videoCell0");
                            if (lc == null)
                            {
                                return;
                            }
                            string uniqueId = "AiDisplayPopWin_" + aiWinCnt++; //mainly 3个视频窗口 
                            win = new AiDisplayPopWin(uniqueId, mCurrentStreamInfo.layoutInfos[0].callUri, lc, true);
                            log.Info("new lecture win");
 
                        }

                    }


                    //获取人脸库姓名 职位
                    AiUserInfoResponse aiUserInfo = null;
                   
                    if (info.faceId == -1)
                    {                       
                        //全零数组
                        aiUserInfo = new AiUserInfoResponse()
                        {
                            userName = string.Empty,
                            userId = -1
                        };
                        
                    } else {
                        aiUserInfo = AiService.GetService().FindAiUserInfo(info.faceId);
                        if (aiUserInfo == null || aiUserInfo.userName == null)
                        {
                            //全零数组
                            aiUserInfo = new AiUserInfoResponse()
                            {
                                userName = string.Empty,
                                userId = -1
                            };

                        }
                    }
                    
                    // The window is recorded as shown before its position and user info are
                    // applied.
                    mCurShowAiDisplayPopList.Add(win);
                    UpdateAiDisplayWinInfo(win, info, aiUserInfo);
                }

            }

            // Every old window has now been moved to the show list or the hidden pool, so the
            // caller's list is emptied for the next frame.
            oldWinList.Clear();
        }

        private AiDisplayPopWin FindIdleAiDisplayPopWinF()
        {
            AiDisplayPopWin win = null;
            // Takes windows from the front of the hidden pool, removing each one. It stops at the
            // first window that has an Owner, and returns null when the pool is already empty.
            while (mCurHideAiDisplayPop.Count > 0)
            {
                win = mCurHideAiDisplayPop[0];
                mCurHideAiDisplayPop.RemoveAt(0);
                if (win.Owner == null)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            return win;
        }
         
        private LayoutCell FindLayoutCellByCallUri(Dictionary<string,LayoutCell> layoutCellDict,int sessionId, string calluri)
        {
            // Linear scan matching both sessionId and callUri. If several cells match, the first
            // one the dictionary enumerates wins.
            foreach (KeyValuePair<string, LayoutCell> tmp in layoutCellDict)
            {
                if (tmp.Value.sessionId == sessionId && tmp.Value.callUri == calluri)
                {
                    return tmp.Value;

                }
            }
            return null;
        }

        private LayoutCell FindContentRecvCell()
        {
            // Only meaningful while content is being received. The first layout element of content
            // type decides, and its cell is looked up by that element's session id and callUri.
            if (!ContentService.GetService().IsContentRecv || mCurrentStreamInfo == null || mCurrentStreamInfo?.layoutInfos == null)
                return null;
            
            foreach (UILayoutResultElementManaged tmp in mCurrentStreamInfo.layoutInfos)
            {
                if (tmp.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT)
                {
                    return FindLayoutCellByCallUri(mLayoutCellDict, (int)tmp.sessionId, tmp.callUri);
                }
            }

            return null;

        }
        private AiDisplayPopWin FindIdleAiDisplayPopWin(ref List<AiDisplayPopWin> list)
        {
            AiDisplayPopWin win = null;
            if (list.Count > 0)
            {
                // Walks the list from its end, discarding closed windows, and takes the last open
                // window out of the list. Example: [A open, B closed] removes B, then returns A
                // and leaves the list empty.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].IsClosed)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                    else
                    {
                        win = list[i];
                        list.RemoveAt(i);
                        break;
                    }
                }
            }
            return win;
        }

        private void UpdateAiDisplayWinInfo(AiDisplayPopWin win, FacePositionInfo info, AiUserInfoResponse userInfo)
        {
            // The face box is applied first so the window moves before its text changes.
            win.UpdateFaceAreaPosition(info);
            string label = string.Empty;
            if (!string.IsNullOrEmpty(userInfo.userNickName))
            {
                label = userInfo.userNickName;
            }
            if (!string.IsNullOrEmpty(userInfo.userIdentifyCard))
            {
                label = label + (label.Length > 0 ? "\r\n" : "") + userInfo.userIdentifyCard;
            }
            if (!string.IsNullOrEmpty(userInfo.userTitle))
            {
                label = label + (label.Length > 0 ? "\r\n" : "") + userInfo.userTitle;
            }
            if (!string.IsNullOrEmpty(userInfo.userPhone))
            {
                label = label + (label.Length > 0 ? "\r\n" : "") + userInfo.userPhone;
            }
            // The window shows only the name and title; placeholder users therefore show an empty
            // name. UpdateLayout forces WPF to measure and arrange again right away.
            win.UpdateUserInfo(userInfo.userName, userInfo.userTitle);
            win.UpdateLayout();
        }


        // 重载最大化

        // http://blogs.msdn.com/b/llobo/archive/2006/08/01/maximizing-window-_2800_with-windowstyle_3d00_none_2900_-considering-taskbar.aspx
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_GETMINMAXINFO is intercepted. handled stays false, so Windows still
            // processes the message using the edited structure.
            switch (msg)
            {
                case Win32.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }
            return IntPtr.Zero;
        }
		

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.POINT lMousePosition;
            Win32.GetCursorPos(out lMousePosition);

            // The primary monitor is the one containing point (0,0). If its info cannot be read,
            // lParam is left untouched.
            IntPtr lPrimaryScreen = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            Win32.MONITORINFO lPrimaryScreenInfo = new Win32.MONITORINFO();
            if (Win32.GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo) == false)
            {
                return;
            }

            IntPtr lCurrentScreen = Win32.MonitorFromPoint(lMousePosition, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // MINMAXINFO is copied out of lParam, edited, and written back with StructureToPtr at
            // the end; edits count only once written back.
            Win32.MINMAXINFO lMmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
             
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcWork.Top;

            // In the Normal state the method returns before writing back, so the maximized
            // position set above is not applied.
            if (WinState == WindowState.Normal)
                return;
            // Full screen uses the whole monitor, taskbar included; otherwise the work area.
            // Example: a 1920x1080 monitor with a 40-pixel bottom taskbar gives 1920x1080 full
            // screen and 1920x1040 otherwise.
            if (mFullScreenState)
            {

                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
            }
            else {
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcWork.Right - lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcWork.Bottom - lPrimaryScreenInfo.rcWork.Top; 
            }

             


            Marshal.StructureToPtr(lMmi, lParam, true);
        }

        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                // The command is created once and cached in its field. Dragging starts only while
                // the left button is held during the move.
                return titleBar_MouseMove ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        view.WindowDragMove();
                    }
                }));
            }
        }

        public ICommand LayoutGrid_SizeChanged
        {
            get
            {
                // Cached like TitleBar_MouseMove; each grid resize recomputes the video grid
                // ratio.
                return layoutGrid_SizeChanged ?? (layoutGrid_SizeChanged = new RelayCommand(() =>
                {  
                    ReCalcVideoGridRatio();
                }));
            }
        }

        private void StopAllTimer()
        {
            // Each timer is created by its own Init method and may not exist yet, hence the null
            // checks. The video label timer is stopped separately by StopVideoLableUpdateTimer.
            if(mIncallTimer != null)
                mIncallTimer.Stop();
            if (mRecordTimer != null)
                mRecordTimer.Stop();
            if (mRecordIconTimer != null)
                mRecordIconTimer.Stop();
            if (mAudioInputTimer != null)
                mAudioInputTimer.Stop();
        }
        private void RedrawVideoLayout()
        {
            // Needs at least two layout areas. It swaps the first two areas, toggles mBCameraMax
            // and redraws remote then camera video, so calling it twice restores the original
            // layout.
            if (mlayoutAreaList.Count > 1)
            {
                mBCameraMax = !mBCameraMax;
                LayoutElemArea tmp = mlayoutAreaList[0];
                mlayoutAreaList[0] = mlayoutAreaList[1];
                mlayoutAreaList[1] = tmp;

                DrawRemoteVideoLayout();
                DrawCameraVideoLayout(false);
            }
        }

        private void InitRecordIconTimer()
        {
            // Ticks every 700 ms but is not started here.
            mRecordIconTimer = new DispatcherTimer();
            mRecordIconTimer.Tick += new EventHandler(RecordIconTimerEvent);//定时器
            mRecordIconTimer.Interval = new TimeSpan(0, 0, 0, 0, 700); //定时时间 
        }

        private void RecordIconTimerEvent(object sender, EventArgs e)
        {
            log.Debug("RecordIconTimerEvent");
            // Each tick flips the icon between Visible and Hidden, giving one blink every 1.4 s.
            // The change is run on mSrcWin's dispatcher.
            mSrcWin.Dispatcher.Invoke(new Action(() =>
            {
                log.Debug("RecordIconTimerEvent0");
                if (mShowNow)
                {
                    DataModel.RecordIconVisible = Visibility.Visible;
                }
                else {
                    DataModel.RecordIconVisible = Visibility.Hidden;
                }
                mShowNow = !mShowNow;
            }));
        }

        public Window TipPopWin { get { return LayoutCell.TipPopWin; } }
        
        private void InitTimer()
        {
            // The call clock ticks every second but is not started here. The video label timer
            // ticks every 100 ms and starts at once.
            mIncallTimer = new DispatcherTimer();
            mIncallTimer.Tick += new EventHandler(DateAndTimerEvent);//定时器
            mIncallTimer.Interval = new TimeSpan(0, 0, 0, 1); //定时时间  
            //视频窗口 名字刷新
            mVideoLableUpdateTimer = new DispatcherTimer();
            mVideoLableUpdateTimer.Tick += new EventHandler(videoLabelUpdateEvent);//定时器
            mVideoLableUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0,100); //定时时间  
            mVideoLableUpdateTimer.Start();
        }
        private void StopVideoLableUpdateTimer()
        {
            if(mVideoLableUpdateTimer != null)
            {
                // IsEnabled is cleared before Stop, and the field is nulled so a later InitTimer
                // builds a fresh timer.
                mVideoLableUpdateTimer.IsEnabled = false;
                if(mVideoLableUpdateTimer != null)
                    mVideoLableUpdateTimer.Stop();
            }
            mVideoLableUpdateTimer = null;
        }


        private void InitAudioInputTimer()
        {
            mAudioInputTimer = new DispatcherTimer();
            mAudioInputTimer.Tick += new EventHandler((s, e) =>
            {
                // A mic energy of -1 switches to the communication endpoint's capture peak meter,
                // scaled by 100 and then by 18/100. Example: peak 0.5 gives 50, so a bar width of
                // 9.
                int value=NativeMedia.GetInstance().GetMicOutEnergy();

                if (-1 == value)
                {
                    float fCapturePeakMeter = (NativeMedia.GetInstance().GetCapturePeakMeter(AudioEndpointOrdinalManaged.AUDIO_ENDPOINT_COMMUNICATION) * 100);
                    double length = (fCapturePeakMeter * 18 / 100);

                    DataModel.SpeakerValue = new GridLength(length);
                    CallToolBarModel.DataModel.SpeakerValue = new GridLength(length);

                }
                else {
                    // Integer arithmetic treats 90 as full scale and maps it to a width of 20.
                    // Example: value 45 gives 50, then 10; value 90 gives 100, then 20.
                    int realValue = value * 100 / 90;
                    DataModel.SpeakerValue = new GridLength(realValue * 20 / 100);
                    CallToolBarModel.DataModel.SpeakerValue = new GridLength(realValue * 20 / 100);
                }
            });
            mAudioInputTimer.Interval = new TimeSpan(0, 0, 0, 0, 200); //定时时间
            mAudioInputTimer.IsEnabled = true;
            mAudioInputTimer.Start();
        }
        private void InitRecord()
        {
            // When recording is disabled in config, every record, pause and resume button on the
            // call toolbar is collapsed.
            if (!ConfigService.GetService().ShowRecordInCall)
            {
                CallToolBarModel.StartRecordBtnVisible = Visibility.Collapsed;
                CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Collapsed;
                CallToolBarModel.StopRecordBtnVisible = Visibility.Collapsed;
                CallToolBarModel.StopRecordForbiddenBtnVisible = Visibility.Collapsed;
                CallToolBarModel.PauseRecordBtnVisibility = Visibility.Collapsed;
                CallToolBarModel.ResumeRecordBtnVisibility = Visibility.Collapsed;
            }
        }
        private void InitSpeakerVolume()
        {
            log.Info("GetSpeakerVolume value: " + MainViewModel.GetInstance().VolumeValue);
            // The zero check reads the toolbar's previous volume, before it is overwritten with
            // the main window's value below.
            if (CallToolBarModel.VolumeValue == 0)
            {
                CallToolBarModel.CloseVolumeBtnVisible = Visibility.Collapsed;
                CallToolBarModel.OpenVolumeBtnVisible = Visibility.Visible;
            }
            CallToolBarModel.VolumeValue = MainViewModel.GetInstance().VolumeValue;
            AudioService.GetService().SetSpeakerVolume((int)CallToolBarModel.VolumeValue);
        }
        public override void HandleExitLeaveMeeting(EndCallWindowResult result)
        {
            base.HandleExitLeaveMeeting(result);
            // Only LEAVE or END act. An incoming call is rejected; otherwise the call ends with
            // reason "STATE:200", and END also ends the meeting.
            if (result == EndCallWindowResult.LEAVE || result == EndCallWindowResult.END)
            {
                if (State == CallSessionState.eIncomingCall)
                {
                    Action_RejectCall();
                }
                else
                {                      
                    endCallExecute("STATE:200", result == EndCallWindowResult.END);                   
                }
            }
        }

		
		public void endCallExecute(string endCallReason, bool  isEndMeeting=false)
		{

			log.Info("endCall  State:" + State.ToString() + ", endCallReason: " + endCallReason);
			// Failed calls and calls waiting for a password only fall back to eCallInit before the
			// common cleanup below.
			if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
			{
				State = CallSessionState.eCallInit;
			}
			else
			{
				// An unanswered incoming call is rejected with its remote URI and the displayNum
				// read from its commonStr JSON; displayNum stays empty if parsing yields null.
				if (CallService.GetService().IncomingCallSession != null && !CallService.GetService().IncomingCallSession.mIsCallAnswered)
				{
					string displayNum = string.Empty;
					var val = JsonUtil.toAnonymousObject(CallService.GetService().IncomingCallSession.mCallInfoManaged?.commonStr, new
					{
						displayNum= "",
					});
					if (val != null)
					{
						displayNum = val.displayNum;
					}
					CallService.GetService().RejectCall(endCallReason, CallService.GetService().IncomingCallSession.mCallIndex, CallService.GetService().IncomingCallSession.mCallInfoManaged.remoteURI, displayNum, true, isEndMeeting);
					State = CallSessionState.eCallInit;
					CallService.GetService().IncomingCallSession = null;
				}
				else
				{
					// Otherwise the active call index is tried first, which moves the state to
					// eDropping. If there is none, CallService.CallIndex is used when it is zero
					// or more, and the state returns to eCallInit.
					int? mActiveCallIndex = NemoServiceFactory.getNemoService()?.getActiveCallIndex();
					if (mActiveCallIndex != null && mActiveCallIndex >= 0)
					{
						CallService.GetService().RejectCall(endCallReason, (int)mActiveCallIndex,string.Empty,"",false, isEndMeeting);
						State = CallSessionState.eDropping;
					}
					else
					{
						if (CallService.GetService().CallIndex >= 0 )
						{
							CallService.GetService().RejectCall(endCallReason, CallService.GetService().CallIndex,string.Empty,"",false, isEndMeeting);
						}                               
						State = CallSessionState.eCallInit;
					}

				}
			}
            // Shared cleanup for every path: the view closes and the call source, window state and
            // session mode are reset.
            RestRequestSpeakInfo();
			CallService.GetService().SetCameraMicMuteWithSetting();
			CallService.GetService().HostPwd = string.Empty;
			CallService.GetService().ResetHostOwnerInfo();

			WhiteboardService.GetService().WhiteboardCloseBySelf = true;
			AppUIState.getIntance().CloseCallStatisticWindow();

			view.Close();
			CallService.GetService().CallSource = ParticipateMeetingEnum.None;
			WinState = WindowState.Normal;
			WindowShowMode = WindowMode.NormalWindow;
			CallService.GetService().CallSessionMode = UICallSessionMode.CallOnly;
			CallService.GetService().ScheduledPassword = string.Empty;
			// Meeting-only state is reset only for meetings: camera stopped, speaker and mic
			// unmuted, and layout, host and subject state cleared.
			if (!CallService.GetService().IsMeeting)
			{
				return;
            }
			else
			{
				CallService.GetService().IsMeeting = false;
				VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_FOREGROUND);
				AudioService.GetService().SetSpeakerMute(false);
				if (CallService.GetService().ActiveCallSession != null)
				{
					AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
				}

				CheckIsNeedShowCloseCameraMicHintWindow();

				mlastCallModeReason = string.Empty;

				HostInteractionStatus = VoteQuizStatus.None;

				LayoutService.GetService().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
				MainViewModel.GetInstance().IsLocalParallelSession = false;
				LayoutService.GetService().ForcedLayoutElem.Clear();

				CallService.GetService().ResetBehaviorSubject();
				// Anonymous sessions log out. Otherwise the cached upgrade check result is passed
				// to the UI once and then cleared.
				if (AccountService.GetService().AnonymousLogin)
				{

					AppUIState.getIntance().Logout();
				}
				else
				{
					VersionResponse response = UpgradeService.GetService().LastVersionResponse;
					RestAPIResults result = UpgradeService.GetService().LastVersionResult;
					AppUIState.getIntance().updateVersionInfo(response, result);
					UpgradeService.GetService().LastVersionResponse = null;
					UpgradeService.GetService().LastVersionResult = default(RestAPIResults);
				}

			}

		}
    }

}
