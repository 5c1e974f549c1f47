/*
 * Manages the call window's display modes and several in-call features: switching between the main
 * window and a floating small window, choosing the video shown in that small window, showing the
 * toolbar on mouse movement, reacting to call-mode notices, keeping the list of speak requests,
 * and mapping translation choices onto extra audio media sessions. Mode switches write the shared
 * static WindowShowMode, which MiniWindowElementChanged checks first. Translation state lives in
 * DataModel.TransLanguageModel on the listener side and DataModel.Translator on the translator
 * side. Each apply method compares the current session id with the one applied before (PreRecvId,
 * PreSendId) to decide whether to open, update or close a session, and only ids above 1 count as
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Service;
using FenmeVex.ViewModel.Data;
using UICommons;
using UICommons.Base;
using static UICommons.Base.Win32;
using WinXYSDK;

namespace FenmeVex.ViewModel {
  public partial class CallSessionViewModel : BaseCallViewModel<FenmeVex.View.ICallSessionView> {
    /// <summary>
    /// Switches between the small floating window and the normal window; any other mode only
    /// reaches the final stream refresh. Entering the small window stores the mode, opens the small
    /// window at the position saved for MiniWindow and minimises the main window. Returning
    /// reverses those steps and then refreshes the layout, toolbar, caption and page buttons.
    /// </summary>
    public override void Action_MiniWindow(WindowMode mode) {
      log.Info($"Action_MiniWindow mode:{mode}");
      if (mode == WindowMode.MiniWindow) {
          UpdateMic_Displayname(true);
        // The annotation overlay is hidden only while content is being received and this side is
        // not itself sending the dual stream.
        if (LayoutService.GetService().IsReceivingContent() && ContentService.GetService().DualStreamState != DualStreamStateManaged.kDualStreamStateSending) {
          view.HideAnnotationWindow();
        }
        BaseCallViewModel<ICallSessionView>.WindowShowMode = WindowMode.MiniWindow;
        DataModel.SmallwindowVisibility = Visibility.Visible;
        WindowPositionStatus positionStatus = WindowPositionStatusDict[WindowMode.MiniWindow];
        // The main window is locked against resizing while the small window is up.
        if (mSrcWin != null) mSrcWin.ResizeMode = ResizeMode.NoResize;
        view.CreateSmallwindow(positionStatus, IsOnholdState);
        if (WinState == WindowState.Normal || WinState == WindowState.Maximized) {
          // Both Normal and Maximized become Minimized; a window that is already minimised is left
          // as it is.
          WinState = WindowState.Minimized;
        }
      } else if (mode == WindowMode.NormalWindow) {
        view.HideMiniWindow();
        removeChild?.Invoke();

        AiService.GetService().ResetAllELectronicBadge();

        // The overlay is shown again only if it had been loaded, so no new one is created here.
        if (LayoutService.GetService().IsReceivingContent() && view.IsAnnotationWindowLoaded()) {
          view.ShowAnnotationWindow();
        }
        WindowPositionStatus positionStatus = WindowPositionStatusDict[WindowMode.NormalWindow];
        // Topmost is restored from the position status saved for NormalWindow.
        if (mSrcWin != null) mSrcWin.Topmost = positionStatus.Topmost;
        BaseCallViewModel<ICallSessionView>.WindowShowMode = WindowMode.NormalWindow;
        if (WinState == WindowState.Minimized) {
          WinState = WindowState.Normal;
        }
        if (WindowHelper.CheckWindowExist(mSrcWin)) {
          // Show and Activate are skipped for a maximized window.
          if (mSrcWin.WindowState != WindowState.Maximized) {
            mSrcWin.Show();
            mSrcWin.Activate();
          }
        }
        DataModel.SmallwindowVisibility = Visibility.Collapsed;

        RedrawVideoLayoutInSmallWindow();
        ChangeFullScreenBtnState(false);
        view.UpdateWindowToolbarState(true);
        view.CloseCaption();

        // Page turning is shut off when content is being sent, another chairman is present, or
        // there is at most one people stream. The call then passes false, false and whether
        // CurPageIndex is above 1; for example, page 2 passes true. Otherwise the buttons are
        // recomputed 150 ms later.
        if ((ContentService.GetService().IsContentSnd || mCustomLayoutMgr.IsOtherChairManInMeeting()) || mCustomLayoutMgr.GetPeopleStreamCount() <= 1)
        {
            view.UpdateTurningPageButtonStatus(false, false, mCustomLayoutMgr.CurPageIndex > 1);
        }else
        {
            // ContinueWith runs off the UI thread, so the button update is sent back through
            // App.RunOnUIThread.
            Task.Delay(150).ContinueWith(t => App.RunOnUIThread(() => { view.UpdateTurningPageButton(); }));
        }
        // The caption notice waits 50 ms; ShowCaptionNotifyDelay handles the move back to the
        // dispatcher.
        Task.Delay(50).ContinueWith(t => ShowCaptionNotifyDelay());
      }
      // Runs for every mode, including modes matched by neither branch.
      mCustomLayoutMgr?.UpdateRequiredStream(false, null);
    }

    /// <summary>
    /// Called from a thread-pool continuation, so the view call is queued on the application
    /// dispatcher instead of being run directly.
    /// </summary>
    private void ShowCaptionNotifyDelay()
    {
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        view.ShowPreviousCaptionNotify();
      }));
    }

    /// <summary>
    /// With more than one layout area, the current layout result is replayed. With one area or
    /// none, the camera layout is drawn instead.
    /// </summary>
    private void RedrawVideoLayoutInSmallWindow()
    {
      if (mlayoutAreaList.Count > 1)
      {
        onVideoLayoutChanged(LayoutService.GetService().CurrentLayoutResult);
      }
      else
      {
        DrawCameraVideoLayout(false);
      }
    }

    /// <summary>
    /// Picks the video element and name for the small window. With remote layouts it prefers the
    /// active speaker, unless that layout is a content share, and otherwise falls back to the first
    /// video layout. With no layout info it uses the local self-view camera and the account's
    /// display name.
    /// </summary>
    public void MiniWindowElementChanged() {
      // Returns at once unless the shared mode is MiniWindow, so a late call after returning to
      // the normal window changes nothing.
      if (FenmeVex.ViewModel.BaseCallViewModel<View.ICallSessionView>.WindowShowMode != WindowMode.MiniWindow) {
        log.Error($"WindowShowMode & WindowState are NOT Synchronous,return");
        return;
      }

      FrameworkElement src = null;
      if (mCurrentStreamInfo?.layoutInfos?.Length > 0) {
        var activeSpeakLayout = mCurrentStreamInfo.layoutInfos.Where(r => r.isActiveSpeaker).FirstOrDefault();
        if (activeSpeakLayout == null || (activeSpeakLayout.isActiveSpeaker &&  activeSpeakLayout.sessionType == AVSessionTypeManaged.kAVSessionType_ContentShare)) {
          activeSpeakLayout = mCurrentStreamInfo.layoutInfos.Where(r => r.sessionType == AVSessionTypeManaged.kAVSessionType_Video).FirstOrDefault();
        }

        // With neither an active speaker nor a video layout, the method returns before
        // MiniWindowElement is touched.
        if (activeSpeakLayout == null) {
          log.Error("AS is NULL");
          return;
        }

        src = NemoServiceFactory.getNemoService()?.getVideoElement(activeSpeakLayout.dataSourceID);
        var videohwnd = src as VideoHWND;
        log.Info($"MiniWindowElementChanged:{activeSpeakLayout.dataSourceID}, element: {src?.ToString()},name:{activeSpeakLayout.remoteName}.element Hwnd:{(videohwnd is VideoHWND hwnd ? hwnd.GetHwnd() : IntPtr.Zero).ToString("x")}.");
        // remoteName arrives Base64-encoded and is decoded before display.
        MiniWindowActiveSpeakername = UICommons.Base.Utils.DecodeBase64String(activeSpeakLayout?.remoteName);

      } else {
        src = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.kCaptureOrdinal_Selfview);
        MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
      }
      // The element is pushed to the small window only when the call is not on hold, but
      // MiniWindowElement is stored either way.
      if (BaseCallViewModel<ICallSessionView>.WindowShowMode != WindowMode.Default && !IsOnholdState) {
        log.Debug("begin Invoke UpdateSmallVideoElement");
        updateSmallVideo?.Invoke(src, IsOnholdState);
        (src as VideoHWND)?.PrintInfo();
      }
      MiniWindowElement = src;
    }

    /// <summary>
    /// Passes the small-window flag to every layout cell so each cell updates its tip state.
    /// </summary>
    private void UpdateMic_Displayname(bool isinSmall = false)
    {
        foreach (KeyValuePair<string, LayoutCell> item in mLayoutCellDict)
        {
            LayoutCell cell = item.Value;
            cell.UpdateTipState(isinSmall);

        }
    }

    /// <summary>
    /// Each command here is created on first read and cached in its field, so bindings get the same
    /// instance every time.
    /// </summary>
    public ICommand SmallMiniChanged_click {
      get {
        if (btnsmallMiniChanged_click == null) {
          btnsmallMiniChanged_click = new RelayCommand(
              () => Action_SmallMiniWindowChange());
        }
        return btnsmallMiniChanged_click;
      }
    }
    
    /// <summary>
    /// Acts only in MiniWindow mode. It needs srcSmallWin to have been set by
    /// SmallwindowLoadedCommand, because it hides that window after minimising the main one.
    /// </summary>
    public void Action_SmallMiniWindowChange() {
      if (WindowShowMode == WindowMode.MiniWindow) {
        this.WinState = WindowState.Minimized;
        this.srcSmallWin.Hide();
      }
      
    }


    /// <summary>
    /// Runs when the small window loads: it raises the window through the Win32 BringWindowToTop on
    /// its handle and keeps a reference for Action_SmallMiniWindowChange.
    /// </summary>
    public ICommand SmallwindowLoadedCommand {
      get {
        if (msmallLoadedCommand == null) {
          msmallLoadedCommand = new RelayCommand<System.Windows.Window>(
              e => {
                WindowInteropHelper helper = new WindowInteropHelper(e);
                BringWindowToTop(helper.Handle);
                setSmallwindowSrcWin(e);

              });
        }
        return msmallLoadedCommand;
      }

    }
    public void setSmallwindowSrcWin(System.Windows.Window win) {
      this.srcSmallWin = win;
    }

    /// <summary>
    /// Queued on the main window's dispatcher at Render priority; nothing happens if mSrcWin or its
    /// dispatcher is null. The toolbar is shown when asked, or always when the config keeps it
    /// visible in calls. Otherwise it is hidden along with its popups.
    /// </summary>
    public void ToolbarAction(bool isActionShow)
    {
        mSrcWin?.Dispatcher?.BeginInvoke(DispatcherPriority.Render, new Action(() =>
        {
            if (isActionShow || ConfigService.GetService().EnableShowToolbarIncall)
            {
                if (CallToolBarModel.CallToolBarVisibility != Visibility.Visible)
                {
                    ShowToolBar();
                }
                return;
            }
            // Only Hidden counts as already hidden, so a Collapsed toolbar still goes through both
            // hide calls.
            if (Visibility.Hidden != CallToolBarModel.CallToolBarVisibility)
            {
                HidePopupWindow();

                HideToolBar();
            }


        }));
    }


    public void ShowToolbarTrigger()
    {
        interval_hide_toolbar_time = 5000;
        ToolbarAction(true);
    }

    /// <summary>
    /// Compares the Win32 cursor position with the last one seen, so a move event at an unchanged
    /// position does nothing. Only a connected call shows the toolbar.
    /// </summary>
    public void WindowMouseMove()
    {
        POINT point = new POINT();
        if (Win32.GetCursorPos(out point))
        {
            if (!point.Equals(prePoint))
            {
                prePoint = point;
                if (State == CallSessionState.eCallConnected)
                {
                    ShowToolbarTrigger();
                }
            }
        }
    }


    public ICommand ReInitCount {
      get {
        if (reInitTimerCount == null) {
          reInitTimerCount = new RelayCommand(() => ShowToolbarTrigger());
        }
        return reInitTimerCount;
      }
    }

    protected override void OnNeedChangeCallMode(CallModeInfoManaged info)
    { 
        OpenNotifyWindow(info);
    }

    /// <summary>
    /// Handles each call-mode reason once. A reason equal to the last one handled is ignored, and
    /// an empty reason is ignored without being recorded. Any other reason is recorded even when
    /// neither branch matches it.
    /// </summary>
    public void OpenNotifyWindow(CallModeInfoManaged info)
    {

        if (!string.IsNullOrEmpty(info?.reason))
        {
            if (mlastCallModeReason.Equals(info?.reason))
            {
                return;
            }
            if (info?.reason?.Equals("SIG:717") == true)
            {
                // The tip window appears only in a meeting whose call window exists and is loaded.
                // It is centred on that window with no taskbar entry. The mode change below
                // happens either way.
                if (CallService.GetService().IsMeeting && AppUIState.getIntance().CallSessionWindow != null && ((FrameworkElement)AppUIState.getIntance().CallSessionWindow)?.IsLoaded == true)
                {
                    ChangeToAudioWindow window = new ChangeToAudioWindow();
                    window.Owner = (Window)AppUIState.getIntance().CallSessionWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowInTaskbar = false;
                    window.Show();
                }

                // Applies the notice's call index and mode while keeping the current mic mute
                // state. This branch passes true as the last argument, then turns the camera off
                // and disables its button.
                CallService.GetService().ChangeCallMode(info.callIndex, info.callMode, CallService.GetService().InCallMicMute, true);
                ToDisableCamera();
            }else if(info?.reason?.Equals("SIG:718") == true)
            {
                if (CallService.GetService().IsMeeting && AppUIState.getIntance().CallSessionWindow != null && ((FrameworkElement)AppUIState.getIntance().CallSessionWindow)?.IsLoaded == true)
                {
                    ExitAudioTipWindow window = new ExitAudioTipWindow();
                    window.Owner = (Window)AppUIState.getIntance().CallSessionWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowInTaskbar = false;
                    window.Show();
                }

                // Mirrors the branch above with false as the last argument, followed by
                // ToEnableCamera.
                CallService.GetService().ChangeCallMode(info.callIndex, info.callMode, CallService.GetService().InCallMicMute, false);
                ToEnableCamera();
            }

            mlastCallModeReason = info?.reason;
        }
            
    }
    private void ToDisableCamera()
    {
        Action_CloseCamera();
        DisableCameraBtn();
    }

    private void ToEnableCamera()
    {
        EnableCameraBtn();
        Action_CloseCamera();
    }

    /// <summary>
    /// Shows one interaction bar, under requestInfoTag, for all pending speak requests, labelled
    /// with the first requester's name. With two or more requests the multi-request text is
    /// formatted with the count; for example, 3 requests insert 3. An empty list removes the bar.
    /// </summary>
    public void UpdateRequestInfoHint() {
      if (DataModel.RequestSpeakInfos.Count > 0) {
        var username = DataModel.RequestSpeakInfos[0].Name;
        string hint = DataModel.RequestSpeakInfos.Count > 1 ? String.Format(Res.GetString("RequestInfo_Multi"), DataModel.RequestSpeakInfos.Count) : Res.GetString("custom_Mee_RequestSpeak");
        (view as ICallView).ShowInteractStateBar(requestInfoTag, username, true, Res.GetString("custom_Mee_Detail"),
            (s, e) => {
          Action_RequestDetail_Click();
        }, Visibility.Collapsed, null, hint);
      } else {
        view.RemoveInteractStateBar(requestInfoTag);
      }
    }

    /// <summary>
    /// Builds a speak request from the notification and refreshes the bar. startTime must be
    /// numeric because long.Parse throws otherwise. It is parsed twice: once kept raw and once
    /// shown as local HH:mm. A null name becomes an empty string.
    /// </summary>
    private void AddRequestSpeakInfo(Information information) {
      if (information == null) {
        log.Error("AddInformation,information is null");
        return;
      }
      RequestSpeakInfo item = new RequestSpeakInfo() {
        Name = information.name ?? "",
        uri = information.uri,
        type = information.type,
        startTimeLong = long.Parse(information.startTime)
      };

      DateTime start = DateTimeUtil.TimeStamp2LocalTime(long.Parse(information.startTime));
      item.StartTime = start.ToString("HH:mm");
      DataModel.RequestSpeakInfos.Add(item);
      //超过30个，移除第31个
      if (DataModel.RequestSpeakInfos.Count > 30) {
        DataModel.RequestSpeakInfos.RemoveAt(DataModel.RequestSpeakInfos.Count - 1);
      }
      UpdateRequestInfoHint();
    }

    /// <summary>
    /// Removes only the first request whose uri matches, then refreshes the bar. The loop stops
    /// right after Remove because it is iterating the same collection.
    /// </summary>
    public void RemoveRequestSpeakInfo(Information information) {
      if (information == null) {
        return;
      }
      foreach (var info in DataModel.RequestSpeakInfos) {
        if (info.uri == information.uri) {
          DataModel.RequestSpeakInfos.Remove(info);
          break;
        }
      }
      UpdateRequestInfoHint();
    }

    private void Action_RequestDetail_Click() {
      view.ActionRequestDetail();
    }

    /// <summary>
    /// Clearing the list makes UpdateRequestInfoHint remove the bar; the detail view is then
    /// hidden.
    /// </summary>
    public void RestRequestSpeakInfo() {
      DataModel.RequestSpeakInfos.Clear();
      UpdateRequestInfoHint();
      view.HideRequestDetail();
    }

    /// <summary>
    /// Minimising is ignored when the window is already minimised, or while a call is being placed
    /// or ringing in. When the forced layout is a content share, the small window is hidden.
    /// Otherwise, unless a password is still required, the small window opens if allowed and the
    /// caption moves to its non-fullscreen position.
    /// </summary>
    public override void MinWindowExecute() {
      if (WinState == WindowState.Minimized || this.State == CallSessionState.eCalling || State == CallSessionState.eIncomingCall) {
        return;
      }

      view.MinCallWindow();
      if (LayoutService.GetService().ForcedLayoutElem.SessionType == AVSessionTypeManaged.kAVSessionType_ContentShare) {
        view.HideMiniWindow();
      } else {
        if (this.State == CallSessionState.eCallRequirePassword) return;
        if (IsNeedShowMiniWindow()) {
          Action_MiniWindow(WindowMode.MiniWindow);
        }
        view.UpdateCaptionPosition(false);
        AiService.GetService().UpdateBadgeInfo(null);
      }
    }

    /// <summary>
    /// Returns false only when the hide-during-sharing setting is on and local content is being
    /// shared; either condition alone still allows the small window.
    /// </summary>
    public bool IsNeedShowMiniWindow() {
      return !ConfigService.GetService().LocalSetting.hideMiniWindowInSharing || !MainViewModel.GetInstance().SharingLocalContent;
    }

    public override void MaxWindowExecute() {
      base.MaxWindowExecute();
      view.UpdateCaptionPosition(false);
      view.ShowPreviousCaptionNotify();
    }

    public override void EnterFullScreenExecute() {
      base.EnterFullScreenExecute();
      view.UpdateOutCallPopupWindowPosition();
      view.UpdateCaptionPosition(true);
      view.ShowPreviousCaptionNotify();
    }

    /// <summary>
    /// The caption is moved only if the window comes back to Normal. In NemoLive mode the live
    /// panel is resized to ColumnNemoLiveWidth and shown again.
    /// </summary>
    public override void QuitFullScreenExecute()
    {
        base.QuitFullScreenExecute();
        view.ShowPreviousCaptionNotify();
        if (WinState == WindowState.Normal)
        {
          view.UpdateCaptionPosition(false);
        }
        if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
      {
        view.UpdateLiveSize(ColumnNemoLiveWidth);
        view.ShowLiveWeb(null);
      }
    }

    public override void NormalWindowExecute() {
      base.NormalWindowExecute();
      view.UpdateCaptionPosition(false);
    }

    /// <summary>
    /// Opens the language window only while the translator button is disabled. The checkbox fields
    /// are first reloaded from the committed settings, so unconfirmed edits from last time are
    /// discarded.
    /// </summary>
    public ICommand HandleTranslate {
      get
      {
        if (mHandleTranslate == null)
        {
          mHandleTranslate = new RelayCommand(() => {
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            if (!CallToolBarModel.IsTranslatorBtnEnable)
            {
              var tmp = DataModel.TransLanguageModel;
              tmp.OpenOriginalToneIsChecked = !tmp.IsCloseOriTone;
              tmp.CloseOriginalToneIsChecked = tmp.IsCloseOriTone;
              tmp.CloseTransChannelIsChecked = tmp.IsCloseTransChannel;
              view.OpenTransLanguageSelectWin(this);

            }
          });
        }
        return mHandleTranslate;
      }
    }

    public ICommand ConfirmTransLanguage {
      get
      {
        if (mConfirmTransLanguage == null)
        {
          mConfirmTransLanguage = new RelayCommand(ConfirmTransLanSetting);
        }
        return mConfirmTransLanguage;
      }
    }

    /// <summary>
    /// Commits the checkbox state: a null check counts as unchecked, and no selected language gives
    /// RecvId -1. The settings are applied to the media sessions before the window closes.
    /// </summary>
    private void ConfirmTransLanSetting()
    {
      var temp = DataModel.TransLanguageModel;
      temp.IsCloseTransChannel = temp.CloseTransChannelIsChecked == true;
      temp.RecvId = temp.SelectedLanguage == null ? -1 : temp.SelectedLanguage.ID;
      temp.IsCloseOriTone = temp.CloseOriginalToneIsChecked == true;
      HandleParticipantTransSettings();
      view.CloseTransLanguageSelectWin();
    }


    public ICommand CloseTransChannelBtnCheckedCmd {
      get
      {
        if (mCloseTransChannelBtnCheckedCmd == null)
        {
          mCloseTransChannelBtnCheckedCmd = new RelayCommand(CloseTransChannelBtnChecked);
        }
        return mCloseTransChannelBtnCheckedCmd;
      }
    }

    /// <summary>
    /// Choosing to close the translated channel turns original sound back on and clears the
    /// language choice.
    /// </summary>
    private void CloseTransChannelBtnChecked()
    {
      var temp = DataModel.TransLanguageModel;
      temp.OpenOriginalToneIsChecked = true;
      temp.SelectedLanguage = null;
    }

    public ICommand LanguagesSelectedChanged {
      get
      {
        if (mLanguagesSelectedChanged == null)
        {
          // Keeps the close-channel box checked exactly when no language is selected.
          mLanguagesSelectedChanged = new RelayCommand(() => {
            DataModel.TransLanguageModel.CloseTransChannelIsChecked = DataModel.TransLanguageModel.SelectedLanguage == null;
          });
        }
        return mLanguagesSelectedChanged;
      }
    }

    public ICommand TranslatorConfirmCmd {
      get
      {
        if (mTranslatorConfirmCmd == null)
        {
          // Sets the to/from buttons from the language AudioTxId currently matches. For example,
          // AudioTxId equal to ToLangInfo.ID checks To and unchecks From. The notice is then
          // swapped for the translator popup.
          mTranslatorConfirmCmd = new RelayCommand(() => {
            DataModel.Translator.ToBtnIsChecked = DataModel.Translator.AudioTxId == DataModel.Translator.ToLangInfo.ID;
            DataModel.Translator.FromBtnIsChecked = !DataModel.Translator.ToBtnIsChecked.Value;
            view.CloseTransLatorNotifyWin();
            view.OpenTranlatorPopWin(this);
          });
        }
        return mTranslatorConfirmCmd;
      }
    }

    public ICommand FromBtnCheckedCmd {
      get
      {
        if (mFromBtnCheckedCmd == null)
        {
          // Changing direction only changes AudioTxId; HandleTranslatorSettings then closes the
          // old send session and opens one for the new id.
          mFromBtnCheckedCmd = new RelayCommand(() => {
            DataModel.Translator.AudioTxId = DataModel.Translator.FromLangInfo.ID;
            HandleTranslatorSettings();
          });
        }
        return mFromBtnCheckedCmd;
      }
    }

    public ICommand ToBtnCheckedCmd {
      get
      {
        if (mToBtnCheckedCmd == null)
        {
          mToBtnCheckedCmd = new RelayCommand(() => {
            DataModel.Translator.AudioTxId = DataModel.Translator.ToLangInfo.ID;
            HandleTranslatorSettings();
          });
        }
        return mToBtnCheckedCmd;
      }
    }

    /// <summary>
    /// Applies a translator assignment. A positive target language enables the translator button,
    /// and the notice reopens only when the meeting, source or target differs from the stored
    /// assignment, so repeats keep the current popup. Without a target, the button is disabled, the
    /// send session is closed and both windows are shut. Both paths then reset the listener
    /// settings and reapply the translator session.
    /// </summary>
    private void HandleTranslatorInfo(Translator translator) {
      if (translator == null)
      {
        return;
      }
      if (translator.translator != null && translator.translator.to > 0)
      {
        Translator preInfo = DataModel.Translator.TranslatorInfo;
        CallToolBarModel.IsTranslatorBtnEnable = true;
        if (preInfo == null || preInfo.meetingId != translator.meetingId || preInfo.translator?.from != translator.translator.from || preInfo.translator?.to != translator.translator.to)
        {
          view.CloseTranlatorPopWin();
          DataModel.Translator.AudioTxId = translator.translator.to;
          DataModel.Translator.TranslatorInfo = translator;
          view.OpenTransLatorNotifyWin(this);
        }
          view.CloseTransLanguageSelectWin();
      }
      else {
        CallToolBarModel.IsTranslatorBtnEnable = false;
        DataModel.Translator.TranslatorInfo = null;
        CloseTranslatorAudioTx(); 
        view.CloseTranlatorPopWin();
        view.CloseTransLatorNotifyWin();
      }
      RecoverTransDefaultSetting();
      HandleTranslatorSettings();
    }

    /// <summary>
    /// Stores the new language list. If a received language was chosen and no entry matches both
    /// its ID and en_US name, the listener settings fall back to defaults. An empty or missing list
    /// also resets them and disables translation. The result is then applied and passed to the
    /// translator model.
    /// </summary>
    private void HandleTransLationSource(TranslationSource source) {
      if (source == null) return;
      var tmp = DataModel.TransLanguageModel;
      tmp.TranslateSource = source;
      if (tmp.RecvId != -1)
      {
        var isExist = tmp.Languages.Any(lan => {
          return lan.ID == tmp.SelectedLanguage?.ID && lan.en_US == tmp.SelectedLanguage?.en_US;
        });
        if (!isExist)
        {
          log.Info("update TransLanguageModel Setting");
          tmp.RecvId = -1;
          tmp.IsCloseOriTone = false;
          tmp.IsCloseTransChannel = true;
          CallToolBarModel.CanTranslate = false;
        }
      }
      CallToolBarModel.CanTranslate = true;
      if (source == null || source.languages == null || source.languages.Length == 0)
      {
        tmp.RecvId = -1;
        tmp.IsCloseOriTone = false;
        tmp.IsCloseTransChannel = true;
        CallToolBarModel.CanTranslate = false;
      }
      HandleParticipantTransSettings();
      UpdateTransSetting();
    }

    /// <summary>
    /// Only ids above 1 are closed. Afterwards both AudioTxId and PreSendId are -1, so the next
    /// apply opens a fresh session.
    /// </summary>
    public void CloseTranslatorAudioTx() {
      log.Info("--CloseTranslatorAudioTx--");
      var tmp = DataModel.Translator;
      if(tmp.AudioTxId > 1)
      {
        MultiSessionService.GetService().CloseExtraMediaSession(tmp.AudioTxId);
        tmp.AudioTxId = -1;
        tmp.PreSendId = -1;
      }
    }

    /// <summary>
    /// Applies the listener's choice as an audio-only extra session built from RecvId and the
    /// current mic mute. Capture limits are cleared on every call. It stops there when neither the
    /// current nor the previous id is set, or when the translator button is enabled. Example:
    /// PreRecvId 3 and RecvId 5 closes 3 and opens 5; both at 5 only updates; RecvId -1 after 3
    /// closes 3 and opens nothing.
    /// </summary>
    public void HandleParticipantTransSettings() {
      var tmp = DataModel.TransLanguageModel;
      bool isMute = CallService.GetService().InCallMicMute;
      AudioService.GetService().ClearAudioCaptureLimitSourceKey(false);
      log.Info($"--HandleParticipantTransSettings-- isMute:{isMute} -- IsTranslatorBtnEnable:{CallToolBarModel.IsTranslatorBtnEnable};"+tmp.ToString());
      if (tmp.RecvId == -1 && tmp.PreRecvId == -1)
      {
        return;
      }
      if (!CallToolBarModel.IsTranslatorBtnEnable)
      {
        AVSessionParamManaged param = new AVSessionParamManaged()
        {
          sessionId = tmp.RecvId,
          isArxMute = false,
          isAtxMute = isMute,
          isVrxMute = true,
          isVtxMute = true,
          sessionType = AVSessionTypeManaged.kAVSessionType_Audio
        };
        if (tmp.PreRecvId > 1 && tmp.PreRecvId != tmp.RecvId)
        {
          MultiSessionService.GetService().CloseExtraMediaSession(tmp.PreRecvId);
        }
        if (tmp.RecvId > 1)
        {
          if (tmp.PreRecvId != tmp.RecvId)
          {
            MultiSessionService.GetService().OpenExtraMediaSession(param);
          }
          else
          {
            MultiSessionService.GetService().UpdateExtraMediaSession(param);
          }
        }
        // With DisableTranslatorChannel set, capture is limited to source key 0. The original tone
        // is then muted or unmuted to match IsCloseOriTone.
        if (tmp.DisableTranslatorChannel)
        {
          AudioService.GetService().AudioCaptureLimitSourceKey(0, true, false);
        }
        AudioService.GetService().SetMute(CallService.GetService().CallIndex, tmp.IsCloseOriTone, MediaMuteTypeManaged.kMediaMute_All);
        tmp.PreRecvId = tmp.RecvId;
      }
    }

    //翻译员设置
    public void HandleTranslatorSettings() {
      // Applies the translator's send session for AudioTxId. The same id as last time is updated;
      // a new id closes the previous one if it is above 1 and opens a new one. The capture key is
      // AudioTxId plus 4, so id 5 gives 9. With AudioTxId 1 or below, only the capture limits are
      // cleared.
      var tmp = DataModel.Translator;
      bool isMute = CallService.GetService().InCallMicMute;
      AudioService.GetService().ClearAudioCaptureLimitSourceKey(false);
      log.Info($"--HandleTranslatorSettings-- isMute:{isMute};model info:"+tmp.ToString());
      if (tmp.AudioTxId > 1)
      {
        AVSessionParamManaged param = new AVSessionParamManaged()
        {
          sessionId = tmp.AudioTxId,
          isArxMute = true,
          isAtxMute = isMute,
          isVrxMute = true,
          isVtxMute = true,
          sessionType = AVSessionTypeManaged.kAVSessionType_Audio
        };
        if (tmp.PreSendId == tmp.AudioTxId)
        {
            MultiSessionService.GetService().UpdateExtraMediaSession(param);
        }
        else
        {
          if (tmp.PreSendId > 1)
          {
              MultiSessionService.GetService().CloseExtraMediaSession(tmp.PreSendId);
          }
            MultiSessionService.GetService().OpenExtraMediaSession(param);
        }
        AudioService.GetService().AudioCaptureLimitSourceKey(tmp.AudioTxId + 4, true, false);
        tmp.PreSendId = tmp.AudioTxId;
      }
    }

    /// <summary>
    /// Turns original sound back on and drops the received language, then reapplies, which closes
    /// any previous receive session.
    /// </summary>
    public void RecoverTransDefaultSetting() {
      DataModel.TransLanguageModel.IsCloseOriTone = false;
      DataModel.TransLanguageModel.RecvId = -1;
      HandleParticipantTransSettings();
    }

    /// <summary>
    /// Refreshes the translator model only while the translator button is enabled.
    /// </summary>
    public void UpdateTransSetting() {
      log.Info("-UpdateTransSetting-");
      if (!CallToolBarModel.IsTranslatorBtnEnable)
      {
        return;
      }
      DataModel.Translator.UpdateData();
    }

    /// <summary>
    /// Full reset when translation ends. Disabling the button first lets RecoverTransDefaultSetting
    /// reach the session code and close the receive session. CloseTranslatorAudioTx then closes the
    /// send session, so the following HandleTranslatorSettings sees AudioTxId -1 and only clears
    /// capture limits. All three translation windows are closed last.
    /// </summary>
    public void RecoverTransToNormal()
    {
      CallToolBarModel.IsTranslatorBtnEnable = false;
      DataModel.Translator.TranslatorInfo = null;
      DataModel.TransLanguageModel.TranslateSource = null;
      RecoverTransDefaultSetting();
      CloseTranslatorAudioTx();
      HandleTranslatorSettings();
      view.CloseTransLanguageSelectWin();
      view.CloseTranlatorPopWin();
      view.CloseTransLatorNotifyWin();
    }

    public ICommand ConfirmAiFaceDecSettingCmd {
      get
      {
        if (mConfirmAiFaceDecSettingCmd == null)
        {
          mConfirmAiFaceDecSettingCmd = new RelayCommand(ChangeAifaceSetting);
        }
        return mConfirmAiFaceDecSettingCmd;
      }
    }
  }
}
