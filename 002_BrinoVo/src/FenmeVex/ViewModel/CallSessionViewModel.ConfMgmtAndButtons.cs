/*
 * Handles conference-management notifications for the active call and keeps the call toolbar,
 * status bars, toasts, microphone state, recording controls and discussion-group state in step
 * with them. OnConfMgmtStateChanged_priv is the main entry point. It stores the latest info in
 * mConfInfo, decides chairman mode, far-end camera control (FECC) and mute handling, then
 * refreshes the recording buttons, the mini-window and the group notices. That stored info is
 * later read by AdjustRecordBtnVisibility and EnableSharingBtn. Layout refreshes go through
 * LayoutModeChanged, which queues its work on the UI dispatcher, and several other handlers here
 * also marshal back to the UI thread.
 */
using System;
using System.Linq;
using System.Text;
using FenmeVex.ViewModel.Data;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using FenmeVex.View;
using System.Windows.Input;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using WinXYSDK;
using FenmeVex.View.PopupWindows.Dialog;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using FenmeVex.Model;
using VellaLix;
using VellaLix.Module.RestAPI;
using log4net;
using System.Collections.Concurrent;
using System.Windows.Interop;
using FenmeVex;
using FenmeVex.ViewModel.Main;

namespace FenmeVex.ViewModel
{
	public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {
		//------------------------------------------------
		protected override void OnConfMgmtStateChanged_priv(ConfMgmtInfoManaged info)
        {
            // Stored before the null check, so a null notification also replaces the previously
            // kept conference info with null.
            mConfInfo = info;

            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }

            log.Info("onConfMgmtStateChanged,info is:" + VellaLix.Utils.Common.JsonUtil.toJson(info));
            mConfMgrLog.Info("onConfMgmtStateChanged isChairmanMode: " + info.isChairmanMode + " muteIsDisabled: " + info.muteIsDisabled +
                " chaimanUri :" + info.chairmanUri + " isContenRecv :" + ContentService.GetService().IsContentRecv +
                " feccIsDisabled :" + info.feccIsDisabled + " recordIsDisabled :" + info.recordIsDisabled +
                " whiteboardIsDisabled :" + info.whiteboardIsDisabled + " layoutMode :" + info.layoutMode + " operation :" + (info.operation == null ? "null" : info.operation) +
                " contentIsDisabled :" + info.contentIsDisabled);

            // Chairman mode counts only when the flag is set and a chairman URI is present; a set
            // flag with an empty URI takes the non-chairman branch below.
            if (info.isChairmanMode && !String.IsNullOrEmpty(info.chairmanUri))
            {
                CallService.GetService().IsChairmanMode = true;
                ConfReminderCallState(CallService.GetService().IsChairmanMode);
                CallService.GetService().ChairmanCallUri = info.chairmanUri;

                // FECC availability is chosen by substring of the chairman URI: any URI containing
                // DESK, APP or SOFT disables it. Every other URI enables it, unless it contains
                // TVBOX and its element in the current layout reports feccOri 0.
                if (info.chairmanUri.Contains("DESK") || info.chairmanUri.Contains("APP") || info.chairmanUri.Contains("SOFT"))
                {
                    CallToolBarModel.IsFeccEnable = false;
                }
                else
                {
                    CallToolBarModel.IsFeccEnable = true;
                    if (info.chairmanUri.Contains("TVBOX") && LayoutService.GetService().CurrentLayoutResult != null)
                    {
                        WinXYSDK.UILayoutResultManaged vo = LayoutService.GetService().CurrentLayoutResult;

                        // Find returns null when the chairman is not among the current layout
                        // elements; in that case FECC stays enabled.
                        WinXYSDK.UILayoutResultElementManaged ele = vo?.layoutInfos?.ToList().Find((item) =>
                        {
                            return item.callUri == info.chairmanUri;
                        });
                        if (ele != null && ele.feccOri == 0)
                        {
                            CallToolBarModel.IsFeccEnable = false;
                        }
                    }
                }
                
                mConfMgrLog.Info("is chairman mode , disable switchlayoutmode.");
                // Gallery mode is switched off in chairman mode before LayoutModeChanged queues
                // the layout refresh.
                LayoutService.GetService().IsLayoutInGalleryMode = false;

                LayoutModeChanged();
                //依据info的主席刷新有没有主席
                bool isLocalParallelSession = false;
                // The session counts as local-parallel when a chairman exists and that chairman is
                // not this account's own provisioned URI. For example, if the chairman URI equals
                // the provision URI, the flag is false.
                if (info.isChairmanMode && info.chairmanUri != null && info.chairmanUri?.Length > 0 && info.chairmanUri != AccountService.GetService().GetProvision().uri)
                {
                    isLocalParallelSession = true;
                }
                // Acts only when the flag flips, so repeated notifications with the same chairman
                // do not toast again. The toast is also suppressed while content is sent or
                // received or the call is on hold.
                if (MainViewModel.GetInstance().IsLocalParallelSession != isLocalParallelSession)
                {
                    if (isLocalParallelSession && !ContentService.GetService().IsContentRecv && !ContentService.GetService().IsContentSnd && !IsOnholdState)
                    {
                        view.ShowToast(Res.GetString("chairmanMode"), ToastLocation.Top, 3000);
                    }
                    MainViewModel.GetInstance().IsLocalParallelSession = isLocalParallelSession;
                }


                // Forced layout elements are dropped so the custom layout manager recomputes the
                // streams it needs without them.
                LayoutService.GetService().ForcedLayoutElem.Clear();
                mCustomLayoutMgr.UpdateRequiredStream();
            }
            else
            {
                // Outside chairman mode the stored chairman URI is emptied and the layout-switch
                // button is made available again.
                CallService.GetService().IsChairmanMode = false;

                ConfReminderCallState(CallService.GetService().IsChairmanMode);

                CallService.GetService().ChairmanCallUri = String.Empty;

                //激活布局切换
                EnableSwitchLayoutModeBtn();
            }

            // A conference-level FECC ban overrides the URI-based decision above and closes any
            // open FECC window. mConfMgFeccEnable keeps this conference-level permission
            // separately from the toolbar flag.
            if (info.feccIsDisabled)
            {
                mConfMgFeccEnable = false;//优先级
                CallToolBarModel.IsFeccEnable = false;
                view.CloseFeccWindow();
            }
            else
            {
                mConfMgFeccEnable = true;
                // When FECC is allowed, the toolbar is re-enabled only outside chairman mode, so
                // the chairman-URI decision made earlier is not overwritten.
                if (!(info.isChairmanMode && !String.IsNullOrEmpty(info.chairmanUri)))
                {
                    CallToolBarModel.IsFeccEnable = true;
                }
            }

            // Leaving chairman mode lifts the sharing limit; the sharing button is re-enabled only
            // if nothing is being shared right now.
            if (!info.isChairmanMode)
            {
                mLimitSharing = false;
                if (!mIsSharing)
                {
                    EnableSharingBtn();
                }
            }

            //reset conference status
            bool isMute = false;
            // The target mute state comes from the operation: "mute" or "forcemute" mean muted and
            // "unmute" means unmuted. A null or any other operation keeps the current in-call mic
            // state. Comparisons are case-sensitive.
            if (info.operation != null && (info.operation.Equals("mute") || info.operation.Equals("forcemute")))
            {
                isMute = true;
            }
            else if (info.operation != null && info.operation.Equals("unmute"))
            {
                isMute = false;
            }
            else
            {
                isMute = CallService.GetService().InCallMicMute;
            }

            log.Info(string.Format("onConfMgmtStateChanged isMute value:{0}", isMute));

            // Only the mute flag and chairman flag are checked here, not the chairman URI. The
            // regular mute and unmute buttons are hidden, and hands-up or end-speaker buttons are
            // shown instead.
            if (info.isChairmanMode && info.muteIsDisabled)//设置了主席模式
            {
                //禁言
                CallToolBarModel.MuteMicVisible = Visibility.Collapsed;
                CallToolBarModel.UnMuteVisible = Visibility.Collapsed;
                if (isMute)//如果当前与会者处于禁言状态
                {
                    CallToolBarModel.HandsUpBtnVisible = Visibility.Visible;
                    CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
                    CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
                    
                    // The state, toast and SDK call change only when the muted state actually
                    // differs, so a repeated "forcemute" shows no second toast.
                    if(CallService.GetService().InCallMicMute != isMute)
                    {
                        CallService.GetService().InCallMicMute = true;
                        view.ShowToast(Res.GetString("forceMuteByAdmin"), ToastLocation.Top, 3000);
                        if (CallService.GetService().ActiveCallSession != null)
                        {
                            AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
                        }
                    }
                }
                else//如果当前与会者未处于禁言状态
                {
                    CallToolBarModel.HandsUpBtnVisible = Visibility.Collapsed;
                    CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
                    CallToolBarModel.EndSpeakerBtnVisible = Visibility.Visible;
                    
                    if(CallService.GetService().InCallMicMute != isMute)
                    {
                        CallService.GetService().InCallMicMute = false;
                        view.ShowToast(Res.GetString("handsUpResponse"), ToastLocation.Top, 3000);
                    }

                    //因为由取消静音再发起静音时，主页下的CallService.GetService().InCallMicMute值不会发生变化，
                    //导致不能向会议平台发送正确的操作，所以将正确的静音状态重新赋值给会议页平台。
                    if (CallService.GetService().ActiveCallSession != null)
                    {
                        AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
                    }
                }
            }
            else
            {
                // Outside chairman muting, the hand-raise buttons are hidden and the mute/unmute
                // pair is swapped according to isMute.
                CallToolBarModel.HandsUpBtnVisible = Visibility.Collapsed;
                CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
                CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
                if (isMute)
                {
                    CallToolBarModel.MuteMicVisible = Visibility.Collapsed;
                    CallToolBarModel.UnMuteVisible = Visibility.Visible;
                    if (CallService.GetService().InCallMicMute != isMute)
                    {
                        CallService.GetService().InCallMicMute = true;
                        view.ShowToast(Res.GetString("muteByAdmin"), ToastLocation.Top, 3000);
                        if (CallService.GetService().ActiveCallSession != null)
                        {
                            AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
                        }
                    }
                }
                else
                {
                    CallToolBarModel.MuteMicVisible = Visibility.Visible;
                    CallToolBarModel.UnMuteVisible = Visibility.Collapsed;
                    if (CallService.GetService().InCallMicMute != isMute)
                    {
                        CallService.GetService().InCallMicMute = false;
                        view.ShowToast(Res.GetString("unMuteByAdmin"), ToastLocation.Top, 3000);
                    }
                    // Unlike the muted path, the unmute is pushed to the audio service on every
                    // notification, whether or not the state changed.
                    if (CallService.GetService().ActiveCallSession != null)
                    {
                        AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
                    }
                }
            }
            // Records the resolved state as the string "mute" or "unmute".
            lastMuteState = isMute ? "mute" : "unmute";
            // mMaxELemNum is set to -1 by the queued LayoutModeChanged work. A value below 1
            // triggers a camera layout redraw, but only for a connected call shown in the normal
            // window.
            if (mMaxELemNum < 1)
            {
                if (CallService.GetService().IsCallConnected &&
                    WindowShowMode == WindowMode.NormalWindow)
                {
                    DrawCameraVideoLayout();
                }
            }
            
            // Recording buttons and conference-manager state are recomputed after every
            // notification, since chairman and record flags may have changed.
            AdjustRecordBtnVisibility();
            UpdateConfMgrState();

            // In any non-normal window mode the mini-window video element is refreshed through the
            // updateSmallVideo callback, if one is set.
            if (WindowShowMode != WindowMode.NormalWindow && MiniWindowElement != null)
            {
                updateSmallVideo?.Invoke(MiniWindowElement, false);
            }

            ConfMuteSpeaker(info.isMuteSpeaker);
            // Only the first entry of the group list is considered. The first group ever seen is
            // stored directly; later ones are compared with the stored one.
            if (info.groupInfoList != null && info.groupInfoList.Length > 0)
            {
                GroupInfoManaged groupInfo = info.groupInfoList?.FirstOrDefault();
                if (groupInfo != null)
                {
                    if (curGroupInfo == null)
                    {
                        curGroupInfo = groupInfo;

                        // On first join to a discussion group, the notice text is prepared before
                        // the join notice is shown and the group window is opened. The group
                        // window opens only if this participant is the group leader.
                        if (curGroupInfo.groupType == (int)NotifyGroupType.DiscussionType)
                        {
                            log.Debug("notify:----> join group");
                            CalculateGroupInfoValue(GroupNotifyType.Granted, curGroupInfo?.groupName);
                            view.NotifyJoinGroup(curGroupInfo?.groupName);

                            OpenMeetingChatWindow(false);

                            if (curGroupInfo?.groupLeader ?? false)//如果是管理员
                            {
                                log.Debug("notify:----> is groupLeader");
                                view.OpenGroupInfoWindow(GroupInfo);
                            }
                        }
                    }
                    else
                    {
                        newGroupInfo = groupInfo;

                        // A join notice is shown only when the discussion-group name changes.
                        // Leader notices appear only when leadership flips: gaining it shows
                        // "granted", and losing it shows "cancel".
                        if (newGroupInfo.groupType == (int)NotifyGroupType.DiscussionType)
                        {
                            if (curGroupInfo.groupName != newGroupInfo.groupName)//如果之前就已经在讨论组通知，之前延迟过来通知的通知取消
                            {
                                log.Debug("notify:----> join group");
                                view.NotifyJoinGroup(newGroupInfo.groupName);

                                OpenMeetingChatWindow(false);
                            }

                            if (curGroupInfo.groupLeader != newGroupInfo.groupLeader)
                            {
                                if (newGroupInfo?.groupLeader ?? false)//如果是管理员
                                {
                                    log.Debug("notify:----> is groupLeader");
                                    CalculateGroupInfoValue(GroupNotifyType.Granted, newGroupInfo?.groupName);
                                    view.OpenGroupInfoWindow(GroupInfo);
                                }
                                else//不是管理员
                                {
                                    CalculateGroupInfoValue(GroupNotifyType.Cancel, curGroupInfo?.groupName);
                                    if (curGroupInfo?.groupLeader ?? false)//之前是管理员
                                    {
                                        log.Debug("notify:----> groupLeader cancel");
                                        view.OpenGroupInfoWindow(GroupInfo);
                                    }
                                }
                            }
                        }
                        else if (curGroupInfo.groupType == (int)NotifyGroupType.DiscussionType && newGroupInfo.groupType == (int)NotifyGroupType.NomalType)
                        {
                            log.Debug("notify:----> exit group");
                            string msg = "\"" + AppUtils.Base64ToString(curGroupInfo.groupName) + "\"";
                            string groupName = string.Format(Res.GetString("YouHaveLeaveGroupdiscuss"), msg);
                            view.CloseNonCallWindow();
                            view.ClearAllReminder();

                            OpenMeetingChatWindow(false);

                            view.ShowToast(groupName, ToastLocation.Top, 3000);

                            curGroupInfo = null;
                        }

                        // Whichever branch ran, curGroupInfo ends up holding the newest entry for
                        // the next comparison.
                        curGroupInfo = newGroupInfo; //再传值给CurrentGroupInfo
                    }

                    // The window title shows the Base64-decoded group name only while in a
                    // discussion group.
                    if (curGroupInfo?.groupType == (int)NotifyGroupType.DiscussionType)
                    {
                        Title = AppUtils.Base64ToString(curGroupInfo?.groupName);
                    }
                }
                // A normal group with an empty name clears all group state and restores the title
                // computed from the selected device name and user number.
                if (groupInfo != null && groupInfo.groupType == (int)NotifyGroupType.NomalType && string.IsNullOrEmpty(groupInfo?.groupName))//如果离开讨回组，此时会议name为空
                {
                    groupInfo = null;
                    curGroupInfo = null;
                    newGroupInfo = null;
                    Title = CheckSchemeTopic(CallService.GetService().SelectedDevice?.DisplayName, UserNumber);
                }
            }
        }

		public void ConfMuteSpeaker(string isMute)
		{
			// "on" shows the conference-mute status bar; "off" removes it and shows a 6-second
			// toast. "keep" and any other value leave everything unchanged.
			if (isMute.Equals("on"))
            {
                view.ShowInteractStateBar(confMuteSpekTag, Res.GetString("confMute"), false, "", null, Visibility.Collapsed, Res.GetBitmapImage("confMuteSpeaker"));
			}else if (isMute.Equals("off"))
			{
				view.RemoveInteractStateBar(confMuteSpekTag);
                string msg = Res.GetString("confunMute");
                view.ShowToast(msg, ToastLocation.Top, 6000);
            }else if (isMute.Equals("keep"))//保持原状
			{
				return;
			}
		}

        public void ConfReminderCallState(bool isChairmanMode)
        {
            // While on hold the chairman status bar is neither shown nor removed; the request is
            // only logged.
            if (IsOnholdState)
            {
                log.Info(string.Format("--ConfReminderCallState-- isChairmanMode:{0}, IsOnholdState:{1}", isChairmanMode, IsOnholdState));
                return;
            }
            if (isChairmanMode)
            {
                view.ShowInteractStateBar(chairManModeTag, Res.GetString("ReminderCallState"), false, "", null, Visibility.Collapsed);
            }
            else
            {
                view.RemoveInteractStateBar(chairManModeTag);
            }
               
		}

        private void CalculateGroupInfoValue(GroupNotifyType granted,string groupName)
        {
            // GroupInfo is created lazily, so the first notice allocates it and later notices
            // overwrite its fields in place.
            if (GroupInfo == null)
            {
                GroupInfo = new GroupConfenrenceInfo();
            }
            // The group name arrives Base64-encoded and is decoded and wrapped in quotes before
            // being put into the message. The Leave case does not use it.
            string msg = "\"" + AppUtils.Base64ToString(groupName) + "\"";

            switch (granted)
            {
                case GroupNotifyType.Granted:

                    GroupInfo.notifyTitle = Res.GetString("GrantGroupAdministrator");
                    GroupInfo.discription = string.Format(Res.GetString("haveGrantGroupAdministrator"), msg);

                    GroupInfo.IKnownVisibility = Visibility.Visible;
                    GroupInfo.EndGroupdiscussVisibility = Visibility.Collapsed;

                    break;
                case GroupNotifyType.Cancel:

                    GroupInfo.notifyTitle = Res.GetString("UngroupAdministrator");
                    GroupInfo.discription = string.Format(Res.GetString("haveUngroupAdministrator"), msg);

                    GroupInfo.IKnownVisibility = Visibility.Visible;
                    GroupInfo.EndGroupdiscussVisibility = Visibility.Collapsed;

                    break;
                case GroupNotifyType.Leave:

                    GroupInfo.notifyTitle = Res.GetString("EndGroupdiscuss");
                    GroupInfo.discription = Res.GetString("SureEndGroupdiscuss");

                    GroupInfo.IKnownVisibility = Visibility.Collapsed;
                    GroupInfo.EndGroupdiscussVisibility = Visibility.Visible;

                    break;
                // Any other notify type leaves the previous notice contents untouched.
                default:
                    break;

            }
        }

        #region 会议号加入时校验密码
        public override void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info = null)
        {
            // The base class runs first, then the remote display name is taken from Title and the
            // avatar from the target device type.
            base.OnValidatPassword(target,callUrl, info);
            RemoteDisplayName = Title;
            RemoteAvatarUrl = target.AvatarUrl;
            RemoteHeaderImage = AvatarService.GetService().GetDefaultAvatarImage(target.Type);

            // Three paths are possible. A scheme call with a password validates that password. A
            // scheduled meeting switches to audio-calling and validates with the meeting id, but
            // only if one is set. Any other call handles the URL info and clears the stored
            // password.
            if (CallService.GetService().SchemeCallHasPwd)
            {
                BaseDataModel.Password = CallService.GetService().SchemeCallPwd;
                ValidateCalleePassword(null);
            }
            else if (CallService.GetService().CallSource == ParticipateMeetingEnum.ScheduleMeeting)
            {
                State = CallSessionState.eAudioCalling;
                if (!string.IsNullOrEmpty(CallService.GetService().ScheduledMeetingId))
                {
                    ValidateCalleePassword(CallService.GetService().ScheduledMeetingId);
                }
            }
            else
            {
                HandleCalleeUrlInfo(info);
                BaseDataModel.Password = string.Empty;
            }
        }
        #endregion 会议号加入时校验密码

        public void StartTimer()
        {
            // Does nothing if the in-call timer has not been created.
            mIncallTimer?.Start();
        }
    

        /// <summary>
        /// 当焦点失去，菜单收回
        /// </summary>
        public  void HidePopupWindow()
		{
			// Closes both the record menu and the "more" popup together.
			CallToolBarModel.IsRecordMenuOpen = false;
			CallToolBarModel.IsCallWinMorePopupOpen = false;
		}

        /// <summary>
        /// 双流画质不清晰提示
        /// </summary>
        public  void DualStreamNobandwidthHint()
        {
            view.ShowToast(Res.GetString("DUAL_STREAM_STATE_NOBANDWIDTH"), ToastLocation.Top, 3000);
        }

		protected override void MinimizeWindow()
		{
			// In NemoLive mode the window is minimized by the OS window state; every other mode
			// goes through MinWindowExecute.
			if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
			{
				WinState = WindowState.Minimized;
			}
			else
			{
				MinWindowExecute();
			}
		}

		#region 最小化
		public void NormalWindow()
		{
			// Acts only on a minimized window. The 30-pixel title bar row is restored even when an
			// open share-media window keeps the window state unchanged.
			if (WinState == WindowState.Minimized)
			{
				mTitlebarRowDef.Height = new GridLength(30);
                if (!view.HasShareMediaWindow())
                {
                    // The state passes through Normal before the saved LastWindowState is applied.
                    WinState = WindowState.Normal;
                    WinState = LastWindowState;
                }
            }
		}
        #endregion

        protected override void SetContentSendLayout(bool isContentSend)
        {
            // isReShareApp is a one-shot flag: the first layout update after it is set is skipped
            // and the flag is cleared.
            if (isReShareApp)
            {
                isReShareApp = false; //已经初始化的App共享内容，收到新的布局也不刷新布局
                return;
            }
            // Acts only when the sending state actually changes. Sending content disables the
            // layout-switch button, and stopping re-enables it before the layout is refreshed.
            if (ContentService.GetService().IsContentSnd != isContentSend)
            {
                // reset video size
                ContentService.GetService().IsContentSnd = isContentSend;
                
                NormalWindow();
                if (ContentService.GetService().IsContentSnd)
				{
                    DisableSwitchLayoutModeBtn();
                }
                else
				{
                    EnableSwitchLayoutModeBtn();
                }

                LayoutModeChanged();
            }
        }

        public void LayoutModeChanged()
        {
            log.Info("LayoutModeChanged to:" + LayoutService.GetService().ContentRecvLayoutMode);
            // The work is queued with BeginInvoke rather than run inline, so callers return before
            // the badges, forced elements and mMaxELemNum are reset.
            App.Current.Dispatcher.BeginInvoke((Action)(() => {

                AiService.GetService().ResetAllELectronicBadge();
                mMaxELemNum = -1;

                LayoutService.GetService().ForcedLayoutElem.Clear();

                view.UpdatePidDevCapability();

                ClearAllAiPopWin();

                // A fresh layout is requested when no content is flowing in either direction, or
                // when the receive layout mode is MULTI_PIC_ACTIVE_HIGH_PRIORITY.
                if (!(ContentService.GetService().IsContentRecv || ContentService.GetService().IsContentSnd) 
                    || LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                {
                    //主流且非主讲人优先
                    LayoutService.GetService().RequestLayoutInfo();
                }

                UpdateTurningPageBtnStatus();

                mCustomLayoutMgr.UpdateRequiredStream();
            }));
            
            
        }

        private void ConstructLayout()
        {
            // Replays the last stored stream info through onVideoLayoutChanged; nothing happens
            // until one with layout infos has been received.
            if (mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos == null)
            {
                return;
            }
            else
            {
                onVideoLayoutChanged(mCurrentStreamInfo);
            }

        }

        /// <summary>
		/// 启动摄像头
		/// </summary>
		public void EnableCameraBtn()
		{
			CallToolBarModel.DisableCameraVisible = Visibility.Collapsed;
			// The close button is Hidden rather than Collapsed, so it keeps its space in the
			// toolbar while the open button shows.
			CallToolBarModel.CloseCameraVisible = Visibility.Hidden;
			CallToolBarModel.OpenCameraVisible = Visibility.Visible;
		}

		/// <summary>
		/// 关闭摄像头
		/// </summary>
		public void DisableCameraBtn()
		{
			// All three camera buttons are set so that only the disabled-camera button is visible.
			CallToolBarModel.CloseCameraVisible = Visibility.Collapsed;
			CallToolBarModel.DisableCameraVisible = Visibility.Visible;
			CallToolBarModel.OpenCameraVisible = Visibility.Collapsed;
		}

		#region 开始与停止录制
		protected override void OnRecordControlNotify(bool isStart)
		{
            log.Info("---layout--- RecordControl isStart: " + isStart);

            // Marshalled to the UI thread. IsOtherStartRecord is set before the start or stop
            // action runs, so that action sees the new value.
            App.RunOnUIThread(() =>
            {
                IsOtherStartRecord = isStart == true;
                if (isStart)
                {
                    Action_StartRecordBtn_Click();
                }
                else
                {
                    Action_StopRecordBtn_Click();
                }
            });
        }
        #endregion

        #region 开始录制相关
        public void HandsDown()
        {
            // Passes true to the shared hands-down action.
            Action_HandsDownCmd(true);
        }

        protected override void AdjustRecordBtnVisibility()
        {
            // All six recording buttons are collapsed first, so each case below turns on only what
            // it needs. The resume button is never turned on here.
            CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Collapsed;
            CallToolBarModel.StopRecordForbiddenBtnVisible = Visibility.Collapsed;
            CallToolBarModel.StartRecordBtnVisible = Visibility.Collapsed;
            CallToolBarModel.StopRecordBtnVisible = Visibility.Collapsed;
            CallToolBarModel.PauseRecordBtnVisibility = Visibility.Collapsed;
            CallToolBarModel.ResumeRecordBtnVisibility = Visibility.Collapsed;

            // Only cloud meeting rooms can record; every other device type shows just the
            // forbidden start button.
            if(DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                // Without recording permission, a forbidden stop button appears when a recording
                // is running locally or started by another party; otherwise a forbidden start
                // button appears.
                if (!CanRecording())
                {
                    if (IsRecording || IsOtherStartRecord)
                    {
                        CallToolBarModel.StopRecordForbiddenBtnVisible = Visibility.Visible;
                    }
                    else
                    {
                        CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Visible;
                    }
                }
                else
                {
                    // With permission, a local recording shows stop and pause. A recording started
                    // by another party shows the forbidden stop button, and no recording shows
                    // start.
                    if (IsRecording)
                    {
                        CallToolBarModel.StopRecordBtnVisible = Visibility.Visible;
                        CallToolBarModel.PauseRecordBtnVisibility = Visibility.Visible;
                    }
                    else
                    {
                        if(IsOtherStartRecord)
                        {
                            CallToolBarModel.StopRecordForbiddenBtnVisible = Visibility.Visible;
                        }
                        else
                        {
                            CallToolBarModel.StartRecordBtnVisible = Visibility.Visible;
                        }
                    }
                }
            }
            else
            {
                CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Visible;
            }
            

            log.Info(string.Format("mConfInfo is null?:{0}", mConfInfo == null));
            log.Info("AdjustRecordBtnVisibility : " +
                string.Format("\r\n     mIsHasPermissionToRecord :{0}", HasRecoringAuthority) +
                string.Format("\r\n     mIsOtherOperateRecord :{0}", IsOtherOperateRecord) +
                string.Format("\r\n     conf-recordIsDisabled :{0}", mConfInfo?.recordIsDisabled) +
                string.Format("\r\n     mRecordTimer is running :{0}", mRecordTimer?.IsEnabled) +
                "\r\n     StartRecordForbiddenBtn :" + (CallToolBarModel.StartRecordForbiddenBtnVisible == Visibility.Visible ? "v" : "c") +
                "\r\n     StartRecordBtn :" + (CallToolBarModel.StartRecordBtnVisible == Visibility.Visible ? "v" : "c") +
                " \r\n     StopRecordBtn  :" + (CallToolBarModel.StopRecordBtnVisible == Visibility.Visible ? "v" : "c")
                );
        }

        public void StopInCallTimer()
        {
            // Stops the timer if it exists and always resets the displayed call time to 00:00:00.
            mIncallTimer?.Stop();
               
            DataModel.CallTimerTbText = "00:00:00";
        }

        private void StopRecordTimer()
        {
            // The text is reset before stopping. The recording tip is collapsed only when
            // ShowRecordTip is not already Collapsed.
            DataModel.RecordTimerTbText = (mRecordingStr) + " 00:00";
            mRecordTimer?.Stop();
            mRecordIconTimer?.Stop();

            if (CallService.GetService().ShowRecordTip == Visibility.Collapsed)
                return;

                DataModel.SpRecordTimerVisible = Visibility.Collapsed;
        }

        private void StartRecordTimer()
        {
            log.Info(string.Format("StartRecordTimer, mRecordTimer:{0}, mRecordIconTimer:{1}", mRecordTimer, mRecordIconTimer));
            DataModel.RecordTimerTbText = (mRecordingStr) + " 00:00";

            // When another party operates the recording, only the label is shown without a
            // counter.
            if (IsOtherOperateRecord)
            {
                DataModel.RecordTimerTbText = (mRecordingStr) ?? "";
            }
            // The counter restarts at zero, unlike ResumeRecordTimer, which continues from the
            // paused value.
            mRecordTimerCounter = 0;
            mRecordTimer?.Start();
            mRecordIconTimer?.Start();

            if (CallService.GetService().ShowRecordTip == Visibility.Collapsed)
                return;

                DataModel.SpRecordTimerVisible = Visibility.Visible;
        }

        private void PauseRecordTimer()
        {
            mRecordTimer.Stop();
            string txt = string.Empty;
            // The counter holds seconds, and 10,000 × 1,000 ticks make one second. For example,
            // 125 gives "02:05". A value of 3725 is over 3600, so "1:" is prefixed to "02:05",
            // giving "1:02:05".
            DateTime date = new DateTime(mRecordTimerCounter * 10000 * 1000);
            if (mRecordTimerCounter > 3600)
            {
                txt = (mRecordTimerCounter / 3600) + ":";
            }
            txt += date.ToString("mm:ss");
            // The elapsed time is left out when another party operates the recording.
            if (IsOtherOperateRecord)
            {
                DataModel.RecordTimerTbText = mRecordPausingStr + " ";
            }
            else
            {
                DataModel.RecordTimerTbText = mRecordPausingStr + " " + txt;
            }
            DataModel.SpRecordTimerVisible = Visibility.Visible;
        }

        private void ResumeRecordTimer()
        {
            // Restarts without touching mRecordTimerCounter, so counting continues from where the
            // pause left it.
            mRecordTimer.Start();
		}
        private void DisableSwitchLayoutModeBtn()
		{
            // Swaps the active layout-switch button for its forbidden variant;
            // EnableSwitchLayoutModeBtn below does the reverse.
            CallToolBarModel.SwitchLayoutModeBtnVisible = Visibility.Collapsed;
            CallToolBarModel.SwitchLayoutModeForbiddenBtnVisible = Visibility.Visible;
        }
        private void EnableSwitchLayoutModeBtn()
		{
			CallToolBarModel.SwitchLayoutModeBtnVisible = Visibility.Visible;
			CallToolBarModel.SwitchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;
		}
        #endregion

        protected override void EnableSharingBtn()
        {
            base.EnableSharingBtn();
            // Content and whiteboard availability are the inverse of the conference's disabled
            // flags. mConfInfo is read without a null check, so it expects a conference
            // notification to have been stored already.
            CheckContentWhiteBoardEnable(mConfInfo.contentIsDisabled == false, mConfInfo.whiteboardIsDisabled == false);
        }

        private void StartEnteringPlay()
        {
            // Plays the entering sound through the audio service ring player.
            AudioService.GetService().StartPlayRing("entering.wav", 1);
        }
        protected override void InitWindowsHistory()
        {
            base.InitWindowsHistory();

            WindowPositionStatus status = new WindowPositionStatus();

            // The mini-window entry is placed 20 pixels from the work-area edges. For example, in
            // a 1920×1040 work area, Left is 1920 − 240 − 20 = 1660 and Top is 1040 − 176 − 20 =
            // 844.
            var workArea = SystemParameters.WorkArea;
            status = new WindowPositionStatus()
            {
                WindowShowMode = WindowMode.MiniWindow,
                Width = 240,
                Height = 135,
                Left = workArea.Right - 240 - 20,
                Top = workArea.Bottom - 176 - 20,
                Topmost = true,
                WinState = WindowState.Minimized
            };
            // Adds the mini-window entry, keyed by its show mode, to the position history that the
            // base class set up.
            WindowPositionStatusDict.Add(status.WindowShowMode, status);
        }

        public RelayCommand<MouseEventArgs> Smallwindow_MouseMove
        {
            get
            {
                // The command is created once and cached in smWindow_MouseMove. The small window
                // is dragged only while the left button is pressed, which WPF's DragMove requires,
                // and the event is left unhandled for other listeners.
                return smWindow_MouseMove ??(smWindow_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        srcSmallWin.DragMove();
                        e.Handled = false;
                    }
                }));
            }
        }
    }
}
