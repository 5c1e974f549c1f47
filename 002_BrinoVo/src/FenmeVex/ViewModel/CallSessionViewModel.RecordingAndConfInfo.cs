/*
 * Handles the call-session callbacks for layout, call setup, recording and conference info, mostly
 * updating toolbar state, titles and timers. Layout changes are sent to the UI dispatcher and
 * handled in two phases: the pre-phase resets and analyses the stream layout and stores it in
 * mCurrentStreamInfo, and the post-phase positions and draws the cells. Call setup runs through
 * OnCalling or OnIncomingCallUrlInfo, then OnCallConnected, which may fetch call URL info and so
 * reach onCallUrlInfo. onCallUrlInfo then starts the record-authority check, whose callback sets
 * the RecordingUrl that OnRestChargeStorageResult uses to start recording. While the call is on
 * hold, recording notifications and state changes are queued with AddAction instead of being
 * applied.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Shell;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using WinXYSDK;


namespace FenmeVex.ViewModel
{
  public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
  {
    /// <summary>
    /// Returns at once on null. A non-empty layout stops notifyTimer. The later steps run in a
    /// fixed order: annotation size, FECC capability, sorting, then change analysis.
    /// mCurrentStreamInfo is replaced only after all of them have run.
    /// </summary>
    private void PreHandleLayoutChanged(UILayoutResultManaged info)
    {
      if (info == null)
      {
        return;
      }

      if (info != null && info.layoutInfos.Length != 0)
      {
        notifyTimer.Stop();
      }

      // An empty layout resets the area list, sets mMaxELemNum to -1, clears the forced element
      // and marks streams as not required. This only happens when the forced element does not
      // point at the local view; an empty layout with a forced self view keeps this state.
      if (LayoutService.GetService().ForcedLayoutElem.CallUri != ForcedLayoutElement.SELF_URL && info != null && info.layoutInfos.Length == 0)
      {
        mlayoutAreaList.Clear();
        mMaxELemNum = -1;
        LayoutService.GetService().ForcedLayoutElem.Clear();
        mCustomLayoutMgr.UpdateRequiredStream(false);
      }

      // analyze layout content annotation size
      AnalyzeContentAnnotationSize(info);

      FeccCapProc(info);

      // format layout data
      PreSortLayoutInfos(info);

      // analyze and update layoutinfo list
      AnalyzeLayoutChangedInfo(info);

      mCurrentStreamInfo = info;
    }

    /// <summary>
    /// If no valid forced element exists, the major areas are positioned first and then used to
    /// place the remote and local cells. Otherwise only the maximised element is drawn. A minimised
    /// window with a stored layout is refreshed after either path.
    /// </summary>
    private void PostHandleLayoutChanged(UILayoutResultManaged info)
    {
      if (!LayoutService.GetService().ForcedLayoutElem.IsValid())
      {
        CalculateLayoutElemsPos();

        ContentLayoutInfoAdjust();

        // 根据前面算出的各大区的坐标，为远端小区域赋坐标值
        DrawRemoteVideoLayout();

        // 根据前面算出的各大区的坐标，为本地小区域赋坐标值
        UpdateCameraVideoLayout();
      }
      else
      {
        DrawMaxLayoutElem();
      }

      log.Info(string.Format("PostHandleLayoutChanged,WindowShowMode:{0}", WindowShowMode));
      if (mCurrentStreamInfo != null && this.WinState == System.Windows.WindowState.Minimized)
      {
        MiniWindowElementChanged();
      }
      //Notify at most once every 10 minutes
      if (!mHasNotifiedNoDecoder)
      {
        bool needNotice = LayoutService.GetService().IsNoDecoderStateExist(info);
        if (needNotice)
        {
          log.Info("CodecAbilityShortage start notify");
          // The flag is set before the toast so that later layout changes skip the check. A
          // one-shot DispatcherTimer clears the flag after ten minutes and stops itself, so at
          // most one toast appears in any ten-minute window.
          this.mHasNotifiedNoDecoder = true;
          view.ShowToast(Res.GetString("codecResourceShortage"), ToastLocation.Top, 3000);
          DispatcherTimer timer = new DispatcherTimer();
          timer.Interval = TimeSpan.FromMinutes(10);
          timer.Start();
          timer.Tick += delegate
          {
            this.mHasNotifiedNoDecoder = false;
            timer.Stop();
            log.Info("CodecAbilityShortage can restart notify");
          };
        }
      }

      // The watermark is applied again after every layout change while content is being received.
      if (ContentService.GetService().IsContentRecv)
      {
        OnWatermarkChangedEvent(CallService.GetService().Watermark);
      }

    }

    /// <summary>
    /// Null info, a call that is not connected, or the on-hold state ends handling. Otherwise the
    /// work is queued on the UI dispatcher. PreHandleLayoutChanged must run before
    /// PostHandleLayoutChanged, because the post-phase checks the mCurrentStreamInfo that the
    /// pre-phase stores.
    /// </summary>
    private void HandleLayoutChanged(UILayoutResultManaged info)
    {
      //通话挂断的时候也会调用该方法，这是通话结束的标示
      if (info == null || CallService.GetService().IsCallConnected == false || this.IsOnholdState)
      {
        return;
      }
      App.Current.Dispatcher.BeginInvoke((Action)(
        () =>
       {
         foreach (var element in mLayoutCellDict)
         {
           // Badges are cleared only for cells whose column span is below 420. For example, a span
           // of 300 is cleared, while a span of 420 keeps its badge.
           int span = Grid.GetColumnSpan(element.Value);
           if (span < 420)
           {
             ClearSpecficWinBadge(element.Value.callUri);
           }
         }
         log.Info("HandleLayoutChanged.");
         PreHandleLayoutChanged(info);
         PostHandleLayoutChanged(info);
       }
      ));
    }

    /// <summary>
    /// Marks the call connected, records the connect time and draws the default camera layout
    /// before any toolbar state is set. The invite URL starts collapsed and becomes visible only
    /// for a cloud meeting room (when the app allows it) or when vcNumber is non-empty.
    /// </summary>
    public void OnCallConnected(int callIndex, string vcNumber, DeviceInfo target)
    {

      log.Info("-: " + callIndex + " vcNumber: " + vcNumber + " target.type:" + (target != null ? target.Type.ToString() : "null") + " mVideoMuteState:" + CallService.GetService().InCallVideoMute + " mAudioMuteState:" + CallService.GetService().InCallMicMute);
      CallService.GetService().IsCallConnected = true;
      CloseCallingPopWin();
      mCallConnectedTime = DateTime.Now;

      DrawDefaultCameraVideoLayout();

      CallToolBarModel.InviteCallUrlVisible = Visibility.Collapsed;

      if (target != null)
      {
        UserNumber = target.Number;
        Title = this.CheckSchemeTopic(target.DisplayName, this.UserNumber);
        CallToolBarModel.ToolBarTitle = target.Number;

        // For a cloud meeting room, the host text is chosen by comparing the target number with
        // the account's own cloud meeting number: a match means owner, anything else means
        // participant.
        if (target.Type == EDeviceType.EDTCloudMeetingRoom)
        {
          CallToolBarModel.InviteCallUrlVisible = AppUIManager.GetManager().MeetingInviteUrlVisible;
          var participantBtContent = Res.GetString("CtlParticipatefBtnTxt");
          var hostBtContent = Res.GetString("CtlConfBtnTxt");
          var naeLiveBtContent = Res.GetString("CtlLiveBtnTxt");
          if (target.Number.Equals(AccountService.GetService().MyCloudMeetingNumber))
          {
            CallToolBarModel.HostBtnTxt = hostBtContent ?? "";
            CallService.GetService().IsMeetingOwner = true;

          }
          else
          {


            CallToolBarModel.HostBtnTxt = participantBtContent ?? "";
            CallService.GetService().IsMeetingOwner = false;

          }
          // NemoLive mode overrides the host or participant text set just above, so this check
          // must come after that choice.
          if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
          {
            CallToolBarModel.HostBtnTxt = naeLiveBtContent ?? "";

          }

          if (CallService.GetService().IsEnableEnteringTone())
          {
            this.StartEnteringPlay();
            // Recording that the tone has played stops OnConfinfoChanged from playing it again
            // while the endpoint count stays above 2.
            this.mIsRingEnteringTone = true;
          }
        }
        else
        {
          AdjustRecordBtnVisibility();
          CallService.GetService().ResetHostOwnerInfo();
        }
        // Any known device type counts as a meeting.
        CallService.GetService().IsMeeting = target.Type != EDeviceType.EDTUnknown;
        // App, unknown and group targets get the forbidden meeting-management button.
        // onCallUrlInfo and OnCalling apply the same rule.
        if (target.Type == EDeviceType.EDTAPP || target.Type == EDeviceType.EDTUnknown || target.Type == EDeviceType.EDTGroup)
        {
          CallToolBarModel.MeetingMgrBtnVisible = Visibility.Collapsed;
          CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Visible;
        }
        else
        {
          CallToolBarModel.MeetingMgrBtnVisible = Visibility.Visible;
          CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Collapsed;
        }

        if (target.Type == EDeviceType.EDTAPP)
        {
          CallToolBarModel.IsFeccEnable = false;
        }
        else
        {
          CallToolBarModel.IsFeccEnable = mConfMgFeccEnable;
        }

      }

      if (!string.IsNullOrEmpty(vcNumber))
      {
        CallToolBarModel.InviteCallUrlVisible = Visibility.Visible;

        // If UserNumber is "123" and vcNumber is "456", UserNumber becomes "456" and call URL info
        // is requested. If UserNumber is already "456", or is either listed number, nothing is
        // requested. The request runs on the task pool and is observed on the dispatcher, so
        // onCallUrlInfo runs on the UI thread.
        if (UserNumber != vcNumber && UserNumber != "188188" && UserNumber != "288288") //兼容设备过来的请求都带数据
        {
          UserNumber = vcNumber;
          CallService.GetService().GetCallUrlInfo(vcNumber, false).SubscribeOn(TaskPoolScheduler.Default).ObserveOn(DispatcherScheduler.Current).XySubscribe(result =>
              {
                onCallUrlInfo(result.Data, result.Code);
              });
        }
      }
      CallService.GetService().CallIndex = callIndex;
      State = CallSessionState.eCallConnected;
      LayoutService.GetService().IsLayoutInGalleryMode = false;
      mCustomLayoutMgr.CurPageIndex = 0;

      // Stored mute states are applied only after the connected state and layout page reset, so
      // the muted camera is drawn over the default layout.
      if (CallService.GetService().InCallVideoMute)
      {
        DrawMuteCamera();
      }
      if (CallService.GetService().InCallMicMute)
      {
        Action_MuteMic();
      }

      if (AccountService.GetService().AnonymousLogin)
      {
        // Anonymous accounts hide the record controls by giving both grid columns zero width.
        mRecordBtnColDef.Width = new GridLength(0);
        mRecordTxtColDef.Width = new GridLength(0);
      }

      AudioService.GetService().InitAEDumper();
      // The meeting chat window is opened one second later on the dispatcher, not during the
      // connect handling.
      Observable.Timer(TimeSpan.FromSeconds(1)).SubscribeOnTaskPool().ObserveOnDispatcher().XySubscribe(l =>
      {
        this.OpenMeetingChatWindow(false);
      });
      this.mSrcWin ?.Activate();

    }

    /// <summary>
    /// Sets the mute flag, runs the camera action and then redraws the camera layout with false, in
    /// that order.
    /// </summary>
    private void DrawMuteCamera()
    {
      CallService.GetService().InCallVideoMute = true;
      Action_Camera();
      DrawCameraVideoLayout(false);
    }


    public override void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
    {
      log.Info("--onCallUrlInfo-- info:" + LogUtil.Base64Log(JsonUtil.toJson(info)));

      // Info with no display name is treated the same as no info, and nothing is updated.
      if (info == null || info.displayName == null)
      {
        log.Error("onCallUrlInfo info is null, err: " + err);
        return;
      }

      CallService.GetService().CurrentCallUrlInfo = info;
      String infoNumber = info.number;

      // If number is empty and callNumber is "9001", infoNumber becomes "9001".
      if (String.IsNullOrEmpty(infoNumber))
      {
        infoNumber = info.callNumber;
      }

      string vcNumber = string.Empty;
      // The record-authority check starts only when the active session has a non-empty vcNumber.
      // Its result arrives later in onRestRecordAuthResult.
      if (CallService.GetService().ActiveCallSession != null && CallService.GetService().ActiveCallSession.mCallInfoManaged != null && CallService.GetService().ActiveCallSession.mCallInfoManaged.vcNumber != null && CallService.GetService().ActiveCallSession.mCallInfoManaged.vcNumber.Length > 0)
      {
        vcNumber = CallService.GetService().ActiveCallSession.mCallInfoManaged.vcNumber;
        CheckRecordAuth(vcNumber);
      }

      // The in-call timer is stopped, rebuilt and restarted in this order, and the record icon
      // timer is initialised after it.
      StopInCallTimer();
      InitTimer();
      StartTimer();
      InitRecordIconTimer();

      UserNumber = infoNumber;
      Title = this.CheckSchemeTopic(info.displayName, this.UserNumber);
      CallToolBarModel.ToolBarTitle = info.callNumber;
      EDeviceType myDeviceType = EDeviceType.EDTUnknown;

      // analysisDeviceType can rewrite both the number and the device type through ref. Only the
      // device type from this call is used afterwards, since UserNumber was set just above.
      AppUtils.analysisDeviceType(info, ref infoNumber, ref myDeviceType);
      DeviceType = myDeviceType;

      if (myDeviceType == EDeviceType.EDTCloudMeetingRoom)
      {
        var participantBtContent = Res.GetString("CtlParticipatefBtnTxt");
        var hostBtContent = Res.GetString("CtlConfBtnTxt");
        // Here ownership is decided from info.callNumber, whereas OnCallConnected uses the
        // target's number.
        if (info.callNumber.Equals(AccountService.GetService().MyCloudMeetingNumber))
        {
          CallToolBarModel.HostBtnTxt = hostBtContent ?? "";
          CallService.GetService().IsMeetingOwner = true;

        }
        else
        {

          CallToolBarModel.HostBtnTxt = participantBtContent ?? "";
          CallService.GetService().IsMeetingOwner = false;

        }
      }
      CallService.GetService().IsMeeting = myDeviceType != EDeviceType.EDTUnknown;
      // The record button is adjusted here only for devices that are not cloud meeting rooms.
      if (DeviceType != EDeviceType.EDTCloudMeetingRoom)
      {
        AdjustRecordBtnVisibility();
      }
      if (DeviceType == EDeviceType.EDTAPP || DeviceType == EDeviceType.EDTUnknown || DeviceType == EDeviceType.EDTGroup)
      {
        CallToolBarModel.MeetingMgrBtnVisible = Visibility.Collapsed;
        CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Visible;
      }
      else
      {
        CallToolBarModel.MeetingMgrBtnVisible = Visibility.Visible;
        CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Collapsed;
      }

      // In Normal mode, a live web view that is still open is closed and the toolbar goes back
      // from live to normal call. The drop, title, device-number and forbidden-record controls are
      // shown, the live title and end/quit buttons are collapsed, and the live area size is set to
      // 0.
      if (CallService.GetService().CallSessionMode == UICallSessionMode.Normal && view.CheckLiveWebExist())
      {
        CallToolBarModel.HostBtnTxt = Res.GetString("CtlConfBtnTxt");
        view.CloseLiveWeb();

        CallToolBarModel.DropCallBtnVisibility = Visibility.Visible;
        DataModel.CallOnlyTitleVisibility = Visibility.Visible;
        DataModel.DeviceNoVisibility = Visibility.Visible;
        CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Visible;

        DataModel.NemoLiveTitleVisibility = Visibility.Collapsed;
        CallToolBarModel.EndLiveBtnVisibility = Visibility.Collapsed;
        CallToolBarModel.QuitLiveBtnVisibility = Visibility.Collapsed;
        view.UpdateLiveSize(0);
      }
    }

    /// <summary>
    /// An incoming call returns with no change, and a missing selected device sets eCallFailure.
    /// Otherwise the device-type toolbar rule is applied and, in NemoLive mode, the live web view
    /// is set up. Any exception is logged and swallowed, so the fields set before the failure stay
    /// as they are.
    /// </summary>
    public void OnCalling(CallStateEventArgs args)
    {
      int callIndex = args.CallIndex;
      DeviceInfo target = CallService.GetService().SelectedDevice;

      try
      {
        if (State == CallSessionState.eIncomingCall)
        {
          //eIncomingCall流程，state会被异步设置为eCalling，避免来电状态闪烁
          log.Info("onCalling is incoming calling ");
          return;
        }
        else if (target == null)
        {
          //通常有离线消息配发存在，当离线3天以后重连进入会话窗口，会收到onCalling回调。
          log.Info("onCalling target is null ");
          State = CallSessionState.eCallFailure;
          return;
        }

        if (target.Type == EDeviceType.EDTAPP || target.Type == EDeviceType.EDTUnknown || target.Type == EDeviceType.EDTGroup)
        {
          CallToolBarModel.MeetingMgrBtnVisible = Visibility.Collapsed;
          CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Visible;
        }
        else
        {
          CallToolBarModel.MeetingMgrBtnVisible = Visibility.Visible;
          CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Collapsed;
        }

        if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
        {
          InitNemoLiveWeb();
          // The window is centred horizontally in the work area. For example, a width of 1920 and
          // a window of 1280 give Left = 320.
          AppUIState.getIntance().CallSessionWindow.Left = (SystemParameters.WorkArea.Width - AppUIState.getIntance().CallSessionWindow.ActualWidth) / 2;

        }

        log.Info("onCalling " + callIndex + " " + target.Number);
        RemoteAvatarUrl = target.AvatarUrl;
        // A default avatar for the device type is shown first. It is replaced on the UI thread
        // once the downloaded file has been decoded.
        RemoteHeaderImage = AvatarService.GetService().GetDefaultAvatarImage(target.Type);
        AvatarService.GetService().GetAvataImage(target.AvatarUrl, (string url, string fileName) =>
        {
          App.RunOnUIThread(() =>
          {
            var image = AvatarService.GetService().DecodeImage(fileName);
            this.RemoteHeaderImage = image;
          });
        });
        UserNumber = target.Number;
        Title = this.CheckSchemeTopic(target.DisplayName, this.UserNumber);
        RemoteDisplayName = Title;
        RemoteNumber = target.Number;
        DeviceType = target.Type;
        // The final state reflects the current video mute flag: eVideoMuteCalling when muted,
        // eCalling otherwise.
        State = CallService.GetService().InCallVideoMute ? CallSessionState.eVideoMuteCalling : CallSessionState.eCalling;
      }
      catch (Exception e)
      {
        log.Error("CallSessionViewModel - onCalling - " + e.Message);
        log.Error("CallSessionViewModel - onCalling - " + e.StackTrace);
      }
    }

    public void OnIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
    {
      // Topmost is set to true and then false. In normal window mode the stored position status
      // records the final false value. The entry is written back after the change because, if its
      // type is a struct, changing the local copy alone would not update the dictionary.
      BaseDataModel.Topmost = true;
      BaseDataModel.Topmost = false;
      if (WindowShowMode == WindowMode.NormalWindow)
      {
        var windowStatus = this.WindowPositionStatusDict[WindowMode.NormalWindow];
        windowStatus.Topmost = BaseDataModel.Topmost;
        this.WindowPositionStatusDict[WindowMode.NormalWindow] = windowStatus;
      }

      // A failed lookup sets eCallFailure. eIncomingCall is set only after success, and it still
      // falls back to failure if there is no incoming session or call info.
      if (result != RestAPIResults.SUCCESS)
      {
        log.Info("onIncomingCallUrlInfo info is null ");
        State = CallSessionState.eCallFailure;
        return;
      }
      State = CallSessionState.eIncomingCall;
      var session = CallService.GetService().IncomingCallSession;
      if (session == null || session.mCallInfoManaged == null)
      {
        log.Info("onIncomingCall info is null ");
        State = CallSessionState.eCallFailure;
        return;
      }
      log.Info("onIncomingCallUrlInfo info" + JsonUtil.toJson(session));
      // A successful result with no URL info falls back to the remote name and number from the
      // session's call info.
      if (urlInfo == null)
      {
        UserDisplayName = session.mCallInfoManaged.remoteName;
        UserNumber = session.mCallInfoManaged.remoteTel;
        Title = session.mCallInfoManaged.remoteName;
        return;
      }
      log.Info("==> onIncomingCallUrlInfo " + urlInfo + ";number:" + urlInfo.number);
      RemoteHeaderImage = AvatarService.GetService().GetDefaultAvatarImage(urlInfo.numberType);
      AvatarService.GetService().UpdateAvatar(urlInfo.callUrl, urlInfo.avatar, (image) =>
      {
        App.Current.Dispatcher.BeginInvoke((Action)(
          () =>
        {
          RemoteHeaderImage = image;
        }));
      });
      UserDisplayName = session.mCallInfoManaged.remoteName;
      UserNumber = urlInfo.number;
      // The current DeviceType is the starting value that analysisDeviceType may replace. Title is
      // taken from the URL info's display name, not from the session.
      EDeviceType myDeviceType = DeviceType;
      string userNumber = UserNumber;
      AppUtils.analysisDeviceType(urlInfo, ref userNumber, ref myDeviceType);
      DeviceType = myDeviceType;
      Title = urlInfo.displayName;
    }

    /// <summary>
    /// Only common signalling reports produce a toast; every other event type is only logged.
    /// </summary>
    public void onCallEventReport(CallEventReportInfoManaged info)
    {
      if (info == null || info.eventContent == null)
      {
        log.Info("onCallEventReport info or info.eventContent is null");
        return;
      }
      log.Info("onCallEventReport type: " + info.callEventType + " eventContent" + info.eventContent);
      if (info.callEventType == CallEventTypeManaged.CALL_EVENT_COMMON_SIG_REPORT)
      {
        view.ShowToast(GetErrorCodeText(info.eventContent, false), ToastLocation.Top, 3000);
      }
    }

    /// <summary>
    /// While on hold, the notification is queued with AddAction and not applied.
    /// onRecordingStateChanged uses the same pattern.
    /// </summary>
    protected override void onRecordingStateNotification(RecordStateNotifyManaged info)
    {
      if (IsOnholdState)
      {
        AddAction(() => { onRecordingStateNotification_priv(info); });
      }
      else
      {
        onRecordingStateNotification_priv(info);
      }
    }

    /// <summary>
    /// When recording starts, a null status is first turned into an empty string so the paused
    /// comparison works. A paused status pauses the record timer. Any other status starts it, and
    /// sets IsOtherStartRecord only when this client is not already recording.
    /// </summary>
    private void onRecordingStateNotification_priv(RecordStateNotifyManaged info)
    {
      log.Info("onRecordingStateNotification isStart: " + info.isStart + " uri: " + info.uri);
      string msg = info.uri + " ";

      if (info.isStart)
      {
        //录制开始
        if (info.status == null)
        {
          info.status = string.Empty;
        }
        IsOtherOperateRecord = true;
        if (info.status == "RECORDING_STATE_PAUSED")
        {
          PauseRecordTimer();
          msg += (string)Application.Current.FindResource("recordPause");
        }
        else
        {
          if (!IsRecording)
          {
            IsOtherStartRecord = true;


          }
          StartRecordTimer();
          msg += (string)Application.Current.FindResource("recordStart");
        }
        AdjustRecordBtnVisibility();
      }
      else
      {
        //录制结束
        msg = StopRecord(msg);
      }
    }

    /// <summary>
    /// Clears both flags for recording run by another party, stops the timer, updates the buttons
    /// and appends the stop text to the given hint.
    /// </summary>
    private string StopRecord(string hinMsg = "")
    {
      IsOtherOperateRecord = false;
      IsOtherStartRecord = false;
      StopRecordTimer();
      AdjustRecordBtnVisibility();
      hinMsg += (string)Application.Current.FindResource("recordStop");
      return hinMsg;
    }

    /// <summary>
    /// STARTED starts the timer and marks local recording. STOPED with reason rec:465 only shows
    /// its toast and leaves the timer and flags unchanged. Any other state does nothing.
    /// </summary>
    private void onRecordingStateChanged_priv(RecordStateChangedManaged info)
    {
      log.Info("onRecordingStateChanged isRecorded: " + info.isRecorded + " state: " + info.state + " reason: " + info.reason);
      switch (info.state)
      {
        case RecordingStateManaged.RECORDING_STATE_STARTED:
          StartRecordTimer();
          IsRecording = true;
          AdjustRecordBtnVisibility();
          break;

        case RecordingStateManaged.RECORDING_STATE_STOPED:
        {
          //收到录制停止包
          if (info.reason.Equals("rec:465", StringComparison.OrdinalIgnoreCase))
          {
              //当录制结束的原因为rec:465，则提示对应信息
              view.ShowToast(this.GetErrorCodeText(info.reason, false), ToastLocation.Top, 3000);
              break;
          }

          DataModel.RecordTimerTbText = string.Empty;
          StopRecordTimer();
          IsRecording = false;
          AdjustRecordBtnVisibility();
          IsOtherOperateRecord = false;
          IsOtherStartRecord = false;
          // A non-empty reason that contains neither "200" nor "sig:789" (case-insensitive) counts
          // as a failure, and its error toast is shown unless the reason is the reset reason. For
          // example, "sig:200" takes the success branch: a user in their own cloud meeting room
          // gets the my-folder toast, and everyone else gets the admin-folder toast unless the
          // reason is the reset reason.
          if (!StringHelper.IsEmpty(info.reason) && !info.reason.Contains("200") && !info.reason.ToLower().Contains("sig:789"))
          {
            if (info.reason != RECORDING_STATE_CHANGE_REASON_RESET)
            {
              view.ShowToast(GetErrorCodeText(info.reason, true), ToastLocation.Top, 3000);
            }
          }
          else
          {
            if (AccountService.GetService().MyCloudMeetingNumber.Equals(UserNumber))
            {
              view.ShowToast(Res.GetString("recordSaveInMyFolder"), ToastLocation.Top, 3000);
            }
            else if (!info.reason.Equals(RECORDING_STATE_CHANGE_REASON_RESET))
            {
              view.ShowToast(Res.GetString("recordSaveInAdminFolder"), ToastLocation.Top, 3000);
            }
          }
          break;
        }
      }
    }

    protected override void onRecordingStateChanged(RecordStateChangedManaged info)
    {
      if (IsOnholdState)
      {
        AddAction(() => { onRecordingStateChanged_priv(info); });
      }
      else
      {
        onRecordingStateChanged_priv(info);
      }
    }

    /// <summary>
    /// Acks for another call index are ignored. Pause swaps to the resume button and pauses the
    /// timer; resume does the reverse.
    /// </summary>
    protected override void onOperateRecordAck(OperateRecordAck ack)
    {
      if (ack.callIndex == CallService.GetService().CallIndex)
      {
        if (ack.operType == "PAUSE_RECORD")
        {
          CallToolBarModel.PauseRecordBtnVisibility = Visibility.Collapsed;
          CallToolBarModel.ResumeRecordBtnVisibility = Visibility.Visible;
          PauseRecordTimer();
        }
        if (ack.operType == "RESUME_RECORD")
        {
          CallToolBarModel.PauseRecordBtnVisibility = Visibility.Visible;
          CallToolBarModel.ResumeRecordBtnVisibility = Visibility.Collapsed;
          ResumeRecordTimer();
        }
      }
    }

    /// <summary>
    /// Success with storage available starts recording using the RecordingUrl from the authority
    /// callback. Success without available storage does nothing. On failure, an error code of 123
    /// becomes "CHARGE:123" before the text is looked up.
    /// </summary>
    protected override void OnRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
    {
      log.Info("onChargeStorageResult result: " + result + " available: " + chargeStorage?.available + "ChargeStorage:" + JsonUtil.toJson(chargeStorage));
      if (result == RestAPIResults.SUCCESS)
      {
        if (chargeStorage?.available == true)
        {
          RecordingService.GetService().RequestStartRecording(false, RecordingUrl);
        }
      }
      else
      {

        AdjustRecordBtnVisibility();
        var exception = (chargeStorage)?.APIExecption;
        if (exception != null)
        {
          string errorCode = (exception)?.errorCode.ToString();
          errorCode = $"CHARGE:{errorCode}";
          view.ShowToast(GetErrorCodeText(errorCode, false), ToastLocation.Top, 3000);
        }
        else
        {
          log.Error("apiexecption is null");
        }
      }
    }

    private void CheckRecordAuth(string vcNumber)
    {
      RecordingService.GetService().CheckRecordAuth(vcNumber, onRestRecordAuthResult);
    }

    /// <summary>
    /// URL and authority are cleared first, so a denied or failed response removes any earlier
    /// grant. Authority is granted only when the service authorises it and the config shows
    /// recording in calls. While another party is operating recording, the buttons are not adjusted
    /// here.
    /// </summary>
    private void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
    {
      log.Info("onRecordAuthorResult result: " + result + " authorize: " + recordAuthor?.authorize);
      RecordingUrl = string.Empty;
      HasRecoringAuthority = false;
      if (recordAuthor != null && recordAuthor.authorize && ConfigService.GetService().ShowRecordInCall) //工具条上是否出现录制图标
      {
        RecordingUrl = recordAuthor.recordingUrl;
        HasRecoringAuthority = true;
      }
      if (!this.IsOtherOperateRecord)
      {
        AdjustRecordBtnVisibility();
      }
    }

    /// <summary>
    /// A transfer message is the default. If the payload lists at least one entry in ccs, the first
    /// entry is placed between the two wait strings. A parse error logs a warning and shows no
    /// toast.
    /// </summary>
    public override void onIMNotification(IMNotificationManaged info)
    {
      var message = Res.GetString("ImCssTransfer");
      try
      {
        var notifyInfo = (IMNotifyInfo)JsonUtil.toObject(info.msg, typeof(IMNotifyInfo));
        if (notifyInfo != null)
        {
          if (notifyInfo.ccs != null && notifyInfo.ccs.Length > 0)
          {
            message = Res.GetString("ImCssWait1");
            message += notifyInfo.ccs[0];
            message += Res.GetString("ImCssWait2");
          }
        }
      }
      catch (Exception e)
      {
        log.Warn("onIMNotification, e: " + e);
        return;
      }
      view.ShowToast(message, ToastLocation.Top, 3000);
    }

    protected override void OnAiFaceRecv(AIParamManaged info)
    {
      base.OnAiFaceRecv(info);
      if (!FaceDetectService.GetService().ShowFaceDetect)
      {
        // The counter grows on each face callback while face detection is not shown, and a warning
        // is logged on every 20th call, such as 20 or 40.
        loop_count++;
        if ((loop_count % 20 == 0))
        {
          log.Warn("onAiFaceRecv : local can't hold the ability of FD ");
        }
      }

      // No positions clears the AI popup for that call URI; otherwise the parameters are updated.
      if (info.positionVec == null || info.positionVec.Length == 0)
      {
        ClearAiPopWindow(0, info.callUri);
      }
      else
      {
        UpdateAiParam(info);
      }
    }

    protected override void OnConfinfoChanged(ConfInfoManaged info)
    {
      if(info == null)
      {
      return;
      }
      base.OnConfinfoChanged(info);
      // Gallery mode is turned off only when content appears in the new info but was absent from
      // the previous one. The first info received never triggers this, because no previous info
      // exists yet.
      if (mCurrentConfInfo != null)
      {
        if (!LayoutService.GetService().IsContentExist(mCurrentConfInfo) && LayoutService.GetService().IsContentExist(info))
        {
          if (LayoutService.GetService().IsLayoutInGalleryMode)
          {
            LayoutService.GetService().IsLayoutInGalleryMode = false;
          }
        }
      }
      mCurrentConfInfo = info;
      mCustomLayoutMgr.OnConfInfoChanged(info);
      UpdateRecvAnnoButtonState();

      if (CallService.GetService().CurrentCallState == CallStateManaged.CALL_STATE_ESTABLISHED)
      {
        UpdateTurningPageBtnStatus();
      }

      // The flag follows whether more than two endpoints are present. For counts 2, 3, 4, 2, 3:
      // the tone plays at 3, the return at 4 keeps the flag true, the flag clears at 2, and the
      // tone plays again at the next 3.
      if (info.totalEpCount > 2 && CallService.GetService().IsEnableEnteringTone())
      {
        if (this.mIsRingEnteringTone)
        {
          return;
        }
        this.StartEnteringPlay();
      }
      this.mIsRingEnteringTone = info.totalEpCount > 2 ? true : false;
    }
  }
}
