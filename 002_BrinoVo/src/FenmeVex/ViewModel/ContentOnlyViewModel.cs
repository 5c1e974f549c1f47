/*
 * Drives a content-only call window: it follows a call from dialing through connection to
 * teardown, keeps the window's call state, title and device-type flags up to date, and ends the
 * call when the window closes or the user leaves. Call lifecycle callbacks inherited from
 * BaseCallViewModel feed OnCalling, onCallConnected, onCallUrlInfo, Reset and
 * OnCallStateDisconnected, which all write the shared CallService singleton (CallIndex, IsMeeting,
 * IsMeetingOwner) and the State property. Screen sharing builds ScreenList from the monitors
 * reported to onUpdateScreenList and starts a dual stream for the chosen index. Caption
 * notifications draw a text overlay, optionally scrolling, over the window that LoadedCommand
 * records. All exit paths go through endCallExecute, which rejects the call through CallService
 * and then closes the view and its child windows.
 */
using GalaSoft.MvvmLight.Command;
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Extends the shared call view model with content-only behaviour; most hooks call the base
    /// implementation first and then adjust this window's own properties.
    /// </summary>
    public class ContentOnlyViewModel : BaseCallViewModel<IContentOnlyView>
    {
        
        /// <summary>
        /// Kept next to the base view so that members of IContentOnlyView, such as
        /// ShowExitMeetingWindow, CloseCallWindow and StartTimer, can be called.
        /// </summary>
        private readonly IContentOnlyView mContentOnlyView;

        /// <summary>
        /// Overlay window for the current caption; RestCaptionNotifyPopWin replaces it on every
        /// caption notification and CloseCaptionNotifyPopWin sets it to null.
        /// </summary>
        private VideoLabel mCaptionVideoLabel = null;

        /// <summary>
        /// Backing field for callTipHardDevice; the getter overwrites it on every read.
        /// </summary>
        private System.Windows.Visibility mTipshow;

        /// <summary>
        /// Backing field for callTipMeetingRoom; the getter overwrites it on every read.
        /// </summary>
        private System.Windows.Visibility tipshow;

        /// <summary>
        /// Closing the view by any route, including the title-bar button, also ends the call with
        /// "STATE:200", so no call outlives its window.
        /// </summary>
        public ContentOnlyViewModel(IContentOnlyView mContentOnlyView) : base(mContentOnlyView)
        {
            this.mContentOnlyView = mContentOnlyView;
            mContentOnlyView.Closed += (s, e) =>
            {
                this.UnregisterEvent();
                this.endCallExecute("STATE:200");
            };
        }

        /// <summary>
        /// Hooks the toolbar's drop-call event to Action_EndCall, so a drop from the toolbar ends
        /// the call the same way as the EndMeeting command.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            CallToolBarModel.DropCallEvent += Action_EndCall;
        }

        /// <summary>
        /// Recomputed from MainViewModel's device type on every read, so a value set here is lost
        /// on the next get. Visible for all device types except cloud meeting room and app, which
        /// makes it the exact complement of callTipMeetingRoom.
        /// </summary>
        public Visibility callTipHardDevice
        {
            get
            {
                EDeviceType _DeviceType = MainViewModel.GetInstance().DeviceType;
                if (_DeviceType == EDeviceType.EDTCloudMeetingRoom || _DeviceType == EDeviceType.EDTAPP)
                {
                    mTipshow = Visibility.Collapsed;
                }
                else
                {
                    mTipshow = Visibility.Visible;
                }
                return mTipshow;
            }
            set
            {
                mTipshow = value;
                this.RaisePropertyChanged("callTipHardDevice");
            }
        }

        /// <summary>
        /// Visible only for cloud meeting room and app device types, the reverse of
        /// callTipHardDevice; the setter only raises the change notification because the getter
        /// recomputes the value.
        /// </summary>
        public Visibility callTipMeetingRoom
        {
            get
            {
                EDeviceType _DeviceType = MainViewModel.GetInstance().DeviceType;
                if (_DeviceType == EDeviceType.EDTCloudMeetingRoom || _DeviceType == EDeviceType.EDTAPP)
                {
                    tipshow = Visibility.Visible;
                }
                else
                {
                    tipshow = Visibility.Collapsed;
                }
                return tipshow;
            }
            set
            {
                tipshow = value;
                this.RaisePropertyChanged("callTipMeetingRoom");
            }
        }
        
        /// <summary>
        /// Passed to popupNotify along with OnPasswordFailureCleanCallback when a password error is
        /// shown; that callback later clears PasswordError.
        /// </summary>
        private int FAILURE_CLEAN_INTERVAL = 5000;
        private int mPasswordRetryCount = 0;
        private bool mPasswordError = false;

        private string mUserDisplayName = string.Empty;
        private string mTitle = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// Loaded from application resources when the view model is built; FindResource throws if
        /// the key is missing, so construction fails without this resource.
        /// </summary>
        private string mErrorString = (string)Application.Current.FindResource("DefaultErrorTip");
        private string mMsgString = string.Empty;

        private Window mWindow = null;
        private Grid layoutGrid = null;

        private EDeviceType mDeviceType = EDeviceType.EDTNemo;
        private CallSessionState mState = CallSessionState.eCallInit;

        private BitmapSource mContentImage = null;
        /// <summary>
        /// Default images from application resources, used until a call supplies real ones.
        /// </summary>
        private BitmapImage mDeviceIcon = (BitmapImage)Application.Current.FindResource("meetingRoomIcon");
        private BitmapImage mRemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");

        /// <summary>
        /// Filled by onUpdateScreenList with the monitors first and the extra sharing entries last;
        /// shareContentExecute depends on that order.
        /// </summary>
        private ObservableCollection<ScreenInfo> mScreenList = new ObservableCollection<ScreenInfo>();

        private System.Timers.Timer mDelayCloseWinTimer = null;

        /// <summary>
        /// Must hold the ContentOnlyWindow before onUpdateScreenList runs, because that method
        /// casts it and passes the screen list to it.
        /// </summary>
        public Window Window
        {
            get
            {
                return mWindow;
            }

            set
            {
                mWindow = value;
            }
        }
        /// <summary>
        /// The incoming info is stored before the null check, so a null notification also clears
        /// mConfInfo; only a non-null one refreshes the conference state and the app permissions in
        /// the view.
        /// </summary>
        protected override void OnConfMgmtStateChanged_priv(WinXYSDK.ConfMgmtInfoManaged info)
        {
            mConfInfo = info;
            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }
            this.UpdateConfMgrState();
            view.RefreashAppPermit();
        }
        /// <summary>
        /// One logger for every instance of this view model.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger("ContentOnlyViewModel");
        #region Notify Properties
        /// <summary>
        /// onUpdateScreenList clears and refills this collection in place, so bindings see item
        /// changes without the setter being called.
        /// </summary>
        public ObservableCollection<ScreenInfo> ScreenList
        {
            get
            {
                return mScreenList;
            }

            set
            {
                mScreenList = value;
                this.RaisePropertyChanged("ScreenList");
            }
        }

        /// <summary>
        /// Collapsed until OnCallReplaceSub receives a watermark setting.
        /// </summary>
        private System.Windows.Visibility watermarkLogoVisible = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility WatermarkLogoVisible
        {
            get
            {
                return watermarkLogoVisible;
            }
            set
            {
                watermarkLogoVisible = value;
                this.RaisePropertyChanged("WatermarkLogoVisible");
            }
        }

        /// <summary>
        /// Gets or sets the flag of whether  password is error.
        /// </summary>
        public bool PasswordError
        {
            // Plain read of the flag; only the setter has side effects.
            get
            {
                return mPasswordError;
            }
            // Only a real change does anything, so setting true while a popup is already up does
            // not stack another. Becoming true shows the localized error popup next to mWindow;
            // its callback sets the flag back to false, which raises the change again and lets a
            // later error show a new popup.
            set
            {
                if (value != mPasswordError)
                {
                    mPasswordError = value;
                    this.RaisePropertyChanged("PasswordError");

                    if (mPasswordError)
                    {
                        string tipTitle = (string)Application.Current.FindResource("MeetingPasswordError");
                        AppUIState.getIntance().popupNotify(tipTitle, mWindow, 224,
                            FAILURE_CLEAN_INTERVAL, OnPasswordFailureCleanCallback, 14, 0.8, false, false, "", -1);
                    }
                }
            }
        }

        /// <summary>
        /// Get or set host meeting button's text
        /// </summary>
        private string mHostMeetingText = (string)Application.Current.FindResource("CtlParticipatefBtnTxt");
        /// <summary>
        /// Set by onCallConnected and onCallUrlInfo to the host text or the participant text,
        /// depending on whether the meeting number is the user's own.
        /// </summary>
        public string HostBtnTxt
        {
            get { return mHostMeetingText; }
            set { mHostMeetingText = value; this.RaisePropertyChanged("HostBtnTxt"); }
        }

        #endregion

        #region Command Defination
        /// <summary>
        /// the Loaded event command.
        /// </summary>
        private ICommand mLoadedCommand = null;
        public ICommand LoadedCommand
        {


            // Built once on first read. The window passed as the parameter becomes mSrcWin, which
            // caption overlays need, and its "layoutGrid" element is looked up by name before the
            // window history is set up.
            get => this.mLoadedCommand ?? (this.mLoadedCommand = new RelayCommand<Window>(e =>
            {
                this.mSrcWin = e;
                layoutGrid = mSrcWin.FindName("layoutGrid") as Grid;
                InitWindowsHistory();
            }));
        }

        /// <summary>
        /// the Closeed event command
        /// </summary>
        private ICommand mUnLoadedCommand = null;
        public ICommand UnLoadedCommand
        {

            // When the window unloads, the dual-stream sharing type goes back to NONE so that no
            // screen share still looks active.
            get => this.mUnLoadedCommand ?? (this.mUnLoadedCommand = new RelayCommand(() =>
            {
                ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
            }));
        }

        private ICommand mCloseWindowCommand = null;
        public ICommand CloseWindowCommand
        {
            get
            {
                if (this.mCloseWindowCommand == null)
                {
                    // Built once on first read and reused afterwards.
                    this.mCloseWindowCommand = new RelayCommand(this.CloseWindowClickBtn);
                }
                return this.mCloseWindowCommand;
            }
        }

        /// <summary>
        /// The close button does not end the call directly; the exit dialog reports the user's
        /// choice to HandleExitLeaveMeeting.
        /// </summary>
        private void CloseWindowClickBtn()
        {
            mContentOnlyView.ShowExitMeetingWindow(this.HandleExitLeaveMeeting);
        }

        /// <summary>
        /// Collapsed by default; only the view binds to this flag, and the other button flags below
        /// follow the same pattern.
        /// </summary>
        private Visibility startRecordBtnVisible = Visibility.Collapsed;
        public Visibility StartRecordBtnVisible
        {
            get
            {
                return startRecordBtnVisible;
            }
            set
            {
                startRecordBtnVisible = value;
                this.RaisePropertyChanged("StartRecordBtnVisible");
            }
        }
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;
        public Visibility MeetingMgrForbiddenBtn
        {
            get
            {
                return meetingMgrForbiddenBtn;
            }
            set
            {
                meetingMgrForbiddenBtn = value;
                this.RaisePropertyChanged("MeetingMgrForbiddenBtn");
            }
        }
        private Visibility handsUpBtnVisible = Visibility.Collapsed;
        public Visibility HandsUpBtnVisible
        {
            get
            {
                return handsUpBtnVisible;
            }
            set
            {
                handsUpBtnVisible = value;
                this.RaisePropertyChanged("HandsUpBtnVisible");
            }
        }
        private Visibility handsDownBtnVisible = Visibility.Collapsed;
        public Visibility HandsDownBtnVisible
        {
            get
            {
                return handsDownBtnVisible;
            }
            set
            {
                handsDownBtnVisible = value;
                this.RaisePropertyChanged("HandsDownBtnVisible");
            }
        }
        private Visibility endSpeakerBtnVisible = Visibility.Collapsed;
        public Visibility EndSpeakerBtnVisible
        {
            get
            {
                return endSpeakerBtnVisible;
            }
            set
            {
                endSpeakerBtnVisible = value;
                this.RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }

        private Visibility handsUpDisableBtnVisible = Visibility.Collapsed;
        public Visibility HandsUpDisableBtnVisible
        {
            get
            {
                return handsUpDisableBtnVisible;
            }
            set
            {
                handsUpDisableBtnVisible = value;
                this.RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }
        /// <summary>
        /// Toggled by EnableSharingBtn and DisableSharingBtn after the base class has updated its
        /// own sharing controls.
        /// </summary>
        private bool mShareStartBtnEnable = true;
        public bool ShareStartBtnEnable
        {
            get
            {
                return mShareStartBtnEnable;
            }
            set
            {
                mShareStartBtnEnable = value;
                this.RaisePropertyChanged("ShareStartBtnEnable");
            }
        }

        /// <summary>
        /// The base class decides when sharing is allowed; this override only mirrors that decision
        /// into the bound property.
        /// </summary>
        protected override void EnableSharingBtn()
        {
            base.EnableSharingBtn();
            ShareStartBtnEnable = true;
        }

        protected override void DisableSharingBtn()
        {
            base.DisableSharingBtn();
            ShareStartBtnEnable = false;
        }

        public int curCategory = -1;

        private Visibility mInviteCallUrlVisible = Visibility.Collapsed;

        /// <summary>
        /// ClearContentImage sets this to null, which removes the content frame from the view.
        /// </summary>
        public BitmapSource ContentImage
        {
            get
            {
                return mContentImage;
            }
            set
            {
                mContentImage = value;
                this.RaisePropertyChanged("ContentImage");
            }
        }

        /// <summary>
        /// After base validation, the display name comes from the target device, and the password
        /// in the shared data model is cleared so an earlier entry is not reused.
        /// </summary>
        public override void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info = null)
        {
            base.OnValidatPassword(target, callUrl, info);
            UserDisplayName = target.DisplayName;
            BaseDataModel.Password = string.Empty;
        }

        private void OnTimedFailureCleanCallBack(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Callback from the error popup; resetting the flag lets the next wrong password show the
        /// popup again.
        /// </summary>
        private void OnPasswordFailureCleanCallback()
        {
            PasswordError = false;
        }

        /// <summary>
        /// Returns true only when the window may close. A disconnect while calling or connected
        /// turns into a failure state and returns false, so OnCallStateDisconnected keeps the
        /// window open to show ErrorString; in any other state, State goes back to eCallInit and
        /// the method returns true. Example: "CHARGE:452" while connected sets eCallLongInfoFailure
        /// and returns false.
        /// </summary>
        public override bool Reset(string disconnectReason)
        {
            if (!base.Reset(disconnectReason))
            {
                return false;
            }
            if (CallSessionState.eCalling == State || CallSessionState.eCallConnected == State)
            {
                string errorMsg = string.Empty;

                try
                {

                    // These three reasons have notify texts with a placeholder, filled with the
                    // current meeting room number.
                    if (disconnectReason.Equals("CHARGE:636") || disconnectReason.Equals("CHARGE:637") || disconnectReason.Equals("CHARGE:638"))
                    {
                        errorMsg = string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason),
                        CallService.GetService().MeetingRoomNumber);
                    }
                    else
                    {
                        errorMsg = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
                    }

                }
                catch (ResourceReferenceKeyNotFoundException e)
                {
                    log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
                    errorMsg = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
                }
                ErrorString = errorMsg;
                // The reasons listed here select the long-info failure state; any other reason
                // gives the plain failure state.
                if (disconnectReason != null && (disconnectReason.Equals("CHARGE:452")
                    || disconnectReason.Equals("CHARGE:453")
                    || disconnectReason.Equals("CHARGE:457")
                    || disconnectReason.Equals("CHARGE:458")
                    || disconnectReason.Equals("CHARGE:459")
                    || disconnectReason.Equals("CHARGE:473")
                    || disconnectReason.Equals("CHARGE:474")
                    || disconnectReason.Equals("CHARGE:475")
                    || disconnectReason.Equals("CHARGE:476")
                    || disconnectReason.Equals("CHARGE:477")
                    || disconnectReason.Equals("CHARGE:601")
                    || disconnectReason.Equals("CHARGE:606")
                    || disconnectReason.Equals("CHARGE:644")))
                    State = CallSessionState.eCallLongInfoFailure;
                else
                    State = CallSessionState.eCallFailure;
                return false;
            }
            else
            {
                State = CallSessionState.eCallInit;
                return true;
            }
        }

        /// <summary>
        /// Closes any earlier caption overlay and, when the source window is known, creates a new
        /// empty one in the tip cell; errors are logged and not rethrown.
        /// </summary>
        public void RestCaptionNotifyPopWin()
        {
            try
            {
                if (mCaptionVideoLabel != null)
                {
                    mCaptionVideoLabel.Close();
                }
                if (mSrcWin != null)
                {
                    mCaptionVideoLabel = new VideoLabel(LayoutCell.TipPopWin, mSrcWin);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Without a recorded source window it falls back to AppUIState's
        /// ContentOnlyWindow and gives up if that is null too. The overlay is reset before the
        /// caption is checked, so an empty or incomplete notification still removes the old
        /// caption. Action "push" draws the text; any other action closes the overlay.
        /// </summary>
        protected override void OnCaptionNotify(CaptionNotify caption)
        {
            App.RunOnUIThread(() =>
            {
                try
                {

                    if (mSrcWin == null)
                    {
                        if (AppUIState.getIntance().ContentOnlyWindow != null)
                        {
                            mSrcWin = AppUIState.getIntance().ContentOnlyWindow;
                        }
                        else
                        {
                            return;
                        }
                    }

                    RestCaptionNotifyPopWin();

                    if (caption == null || caption.action == null || (caption.action.Length <= 0) || caption.content == null || (caption.content.Length <= 0))
                        return;

                    log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content + ", location: " + caption.location + ", scroll: " + caption.scroll);
                    if (caption.action.Equals("push"))
                    {

                        UICommons.Base.OutlinedText captioContent = new UICommons.Base.OutlinedText();
                        // Hidden rather than Collapsed, so the text still takes part in layout and
                        // gets a measured size before it becomes visible.
                        captioContent.Visibility = Visibility.Hidden;

                        string[] lines = caption.content.Split(new[] { "\r\n" }, StringSplitOptions.None);
                        // Counts CRLF-separated lines plus one extra line of room. Example:
                        // "a\r\nb" splits into 2 parts, so lineCount is 3 and MaxTextHeight
                        // becomes 90.
                        int lineCount = 1 + (lines?.Length ?? 0);

                        captioContent.Text = caption.content;
                        captioContent.Font = new System.Windows.Media.FontFamily("Microsoft YaHei Bold");
                        captioContent.FontSize = 20;
                        // Text wraps at the source window's width so the caption never gets wider
                        // than the video area.
                        captioContent.MaxTextWidth = mSrcWin.Width;
                        captioContent.MaxTextHeight = 30 * lineCount;

                        captioContent.Bold = true;
                        captioContent.Fill = System.Windows.Media.Brushes.White;
                        captioContent.Stroke = (System.Windows.Media.Brush)Application.Current.FindResource("WindowContentFontColor");
                        captioContent.StrokeThickness = (ushort)1;
                        captioContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        captioContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                        // Scrolling captions start left-aligned so the margin animation below can
                        // move them across the label.
                        if (caption.scroll > 0)
                            captioContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        else
                            captioContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                        mCaptionVideoLabel.Background = System.Windows.Media.Brushes.Transparent;
                        mCaptionVideoLabel.Opacity = 1;
                        mCaptionVideoLabel.SetChild(captioContent);
                        // Shown only when there is text; otherwise the label stays hidden but
                        // still gets positioned.
                        if (!string.IsNullOrEmpty(captioContent.Text))
                        {
                            mCaptionVideoLabel.Show();
                        }
                        else
                        {
                            mCaptionVideoLabel.Hide();
                        }
                        // "top" places the label 20 below the window's top edge, "bottom" uses
                        // offset -76 against the bottom edge, and any other location centres it
                        // with offset -56, always at the full window width.
                        if (caption.location == "top")
                            mCaptionVideoLabel.SetPosition(0, 20, (int)mSrcWin.Width, (int)captioContent.MaxTextHeight, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Top, mSrcWin);
                        else if (caption.location == "bottom")
                            mCaptionVideoLabel.SetPosition(0, -76, (int)mSrcWin.Width, (int)captioContent.MaxTextHeight, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Bottom, mSrcWin);
                        else
                            mCaptionVideoLabel.SetPosition(0, -56, (int)mSrcWin.Width, (int)captioContent.MaxTextHeight, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center, mSrcWin);

                        log.Debug("OnCaptionNotify0");
                        // The rest is queued on the window's dispatcher, so it runs after this
                        // handler has shown and positioned the label.
                        mSrcWin.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            log.Debug("OnCaptionNotify");

                            if (caption.scroll > 0)
                            {
                                captioContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                mCaptionVideoLabel.Left = mSrcWin.Left;
                                // The left margin moves from the label's width (text just off the
                                // right edge) to minus the text's width (text just off the left
                                // edge) over 30 seconds, repeating forever. Example: label 1280
                                // wide, text 400 wide, margin goes from 1280 to -400.
                                ThicknessAnimation marqueeAnim = new ThicknessAnimation();
                                marqueeAnim.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                                marqueeAnim.To = new Thickness(-captioContent.ActualWidth, 0, 0, 0);
                                marqueeAnim.Duration = new Duration(System.TimeSpan.FromSeconds(30));
                                marqueeAnim.RepeatBehavior = RepeatBehavior.Forever;
                                mCaptionVideoLabel.RunGridThicknessAnimation(marqueeAnim);
                            }

                            // Only now is the text made visible, followed by a final position
                            // update for the laid-out size.
                            captioContent.Visibility = Visibility.Visible;
                            mCaptionVideoLabel.UpdatePosition();

                        }));
                    }
                    else
                        CloseCaptionNotifyPopWin();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Sets the field to null after closing, so later calls and RestCaptionNotifyPopWin see no
        /// overlay to close.
        /// </summary>
        public void CloseCaptionNotifyPopWin()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                mCaptionVideoLabel = null;
            }
        }

        /// <summary>
        /// The target comes from CallService's SelectedDevice; if there is none, the session fails
        /// at once. The default avatar for the device type is shown first and is replaced on the UI
        /// thread once the real avatar has been fetched and decoded.
        /// </summary>
        public void OnCalling(CallStateEventArgs args)
        {
            int callIndex = args.CallIndex;
            var target = CallService.GetService().SelectedDevice;
            try
            {
                if (target == null)
                {
                    log.Info("callSessionVM target is null ");
                    State = CallSessionState.eCallFailure;
                    return;
                }
                log.Info("onCalling " + callIndex + target.Number);

                RemoteHeaderImage = AvatarService.GetService().GetDefaultAvatarImage(target.Type);
                AvatarService.GetService().GetAvataImage(target.AvatarUrl, (url, fileName) =>
                {
                    App.RunOnUIThread(() =>
                    {
                        var bitmap = AvatarService.GetService().DecodeImage(fileName);
                        RemoteHeaderImage = bitmap;
                    });
                });

                // Records the call index and a title such as "Room(1234)" built from the target's
                // name and number; eCalling is set last, once all these fields are filled.
                CallService.GetService().CallIndex = callIndex;
                UserDisplayName = target.DisplayName;
                UserNumber = target.Number;
                Title = string.Format("{0}({1})", UserDisplayName, UserNumber);
                DeviceType = target.Type;
                State = CallSessionState.eCalling;
            }
            catch (Exception e)
            {
                log.Error("ContentOnlyViewModel - onCalling - " + e.Message);
                log.Error("ContentOnlyViewModel - onCalling - " + e.StackTrace);
            }
        }

        /// <summary>
        /// A disconnect for another session is ignored. The call service's subject is reset, and
        /// the window closes only when Reset returns true, that is when the call was not calling or
        /// connected.
        /// </summary>
        public override void OnCallStateDisconnected(CallStateEventArgs args)
        {
            if (!CheckAcSessionWhenDiscon(args.CallIndex))
            {
                return;
            }
            base.OnCallStateDisconnected(args);

            // Reset the data in call service's subject.
            CallService.GetService().ResetBehaviorSubject();
            if (this.Reset(args.CallInfo.disconnectReason))
            {
                mContentOnlyView.CloseCallWindow();
            }
        }

        /// <summary>
        /// If args is null, onCallConnected still runs with index -1 and no vcNumber. It runs after
        /// the toolbar and timer have started, so the connected state is visible in a ready window.
        /// </summary>
        public override void OnCallStateConnected(CallStateEventArgs args)
        {
            base.OnCallStateConnected(args);
            ShowToolBar();
            mContentOnlyView.StartTimer();
            onCallConnected(args?.CallIndex ?? -1, args?.CallInfo?.vcNumber);
            GetShareConference(UserNumber);
        }

        /// <summary>
        /// Shows the toolbar in the base model and then in the view.
        /// </summary>
        public override void ShowToolBar()
        {
            base.ShowToolBar();
            view.ShowToolBar();
        }


        /// <summary>
        /// When a different vcNumber arrives, it replaces UserNumber and the call URL info for it
        /// is fetched on the task pool, with the result handled on the dispatcher that was current
        /// at subscription by onCallUrlInfo. For a cloud meeting room, the user is the owner when
        /// vcNumber equals their own cloud meeting number. The call index is stored, State becomes
        /// eCallConnected, and content sharing starts unless the call is on hold.
        /// </summary>
        public void onCallConnected(int callIndex, string vcNumber)
        {
            log.Info("OnCallConnected: " + callIndex + " vcNumber: " + vcNumber+ " UserNumber：" + UserNumber);
            // query call info when it is meeting mode
            if (!string.IsNullOrEmpty(vcNumber)
                && UserNumber != vcNumber)
            {
                UserNumber = vcNumber;
                CallToolBarModel.ToolBarTitle = UserNumber;
                CallService.GetService().GetCallUrlInfo(vcNumber, false)
            .SubscribeOn(System.Reactive.Concurrency.TaskPoolScheduler.Default)
            .ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current)
            .XySubscribe(result =>
            {
                onCallUrlInfo(result.Data, result.Code);
            });
            }
            // Set again outside the branch, so the toolbar title is vcNumber even when it equals
            // UserNumber or is null.
            CallToolBarModel.ToolBarTitle = vcNumber;
            CallToolBarModel.InviteCallUrlVisible = Visibility.Collapsed;

            if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {

                CallToolBarModel.InviteCallUrlVisible = Visibility.Visible;
                FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting = true;


                string meetingMemberText = Res.GetString("CtlParticipatefBtnTxt");
                string meetingHostText = Res.GetString("CtlConfBtnTxt");
                if (vcNumber != null && vcNumber.Equals(AccountService.GetService().MyCloudMeetingNumber))
                {

                    HostBtnTxt = meetingHostText;
                    FenmeVex.ViewModel.Data.CallService.GetService().IsMeetingOwner = true;

                }
                else
                {
                    HostBtnTxt = meetingMemberText;
                    FenmeVex.ViewModel.Data.CallService.GetService().IsMeetingOwner = false;

                }
            }
            else
            {
                //is not meeting
                FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting = false;
            }
            CallService.GetService().CallIndex = callIndex;
            State = CallSessionState.eCallConnected;

            // Start to share content when In audio/video call.
            if (!IsOnholdState)
            {
                PrepareShareContentExecute();
            }
        }

        /// <summary>
        /// The response is logged as Base64-encoded JSON. A null response or one without a display
        /// name is only logged, and nothing else changes.
        /// </summary>
        public override void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            log.Info("--onCallUrlInfo-- info:" + VellaLix.Utils.LogUtil.Base64Log(JsonUtil.toJson(info)));
            if (info == null || info.displayName == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }

            FenmeVex.ViewModel.Data.CallService.GetService().CurrentCallUrlInfo = info;
            EDeviceType t = EDeviceType.EDTUnknown;

            // Keeps the part before '@'; for example "1234@host" becomes "1234".
            // analysisDeviceType may then rewrite both it and the device type through the ref
            // arguments.
            var callUrl = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));

            FenmeVex.View.Utils.AppUtils.analysisDeviceType(info, ref callUrl, ref t);

            mDeviceType = t;
            UserDisplayName = info.displayName;
            Title = string.Format("{0}({1})", UserDisplayName, UserNumber);

            // Same owner and participant rule as in onCallConnected, but comparing the response's
            // callNumber and reading the texts with FindResource; a null resource gives an empty
            // button text.
            if (t == EDeviceType.EDTCloudMeetingRoom)
            {
                FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting = true;
                object meetingMemberText = Application.Current.FindResource("CtlParticipatefBtnTxt");
                object meetingHostText = Application.Current.FindResource("CtlConfBtnTxt");
                if (info.callNumber.Equals(AccountService.GetService().MyCloudMeetingNumber))
                {
                    HostBtnTxt = meetingHostText?.ToString() ?? "";
                    FenmeVex.ViewModel.Data.CallService.GetService().IsMeetingOwner = true;
                }
                else
                {
                    HostBtnTxt = meetingMemberText?.ToString() ?? "";
                    FenmeVex.ViewModel.Data.CallService.GetService().IsMeetingOwner = false;
                }
            }
            else
            {
                //is not meeting
                FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting = false;
            }
        }

        /// <summary>
        /// Removes the content frame by setting the bound image to null.
        /// </summary>
        public override void ClearContentImage()
        {
            ContentImage = null;
        }

        #endregion

        #region Command Implementation

        /// <summary>
        /// If the call already failed or is waiting for a password, the state simply returns to
        /// eCallInit. Otherwise, a valid call index makes the call service reject the call with the
        /// given reason and marks the session eDropping; index -1 only logs and resets to
        /// eCallInit. Child windows and the view are closed in every case, and a content-only dial
        /// reopens the main control window.
        /// </summary>
        private void endCallExecute(string reason, bool isEndMeeting = false)
        {
            log.Info("endCall  State:" + State);
            if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
            {
                // failed during meeting connecting, need change stateto inital, otherwise window won't close
                State = CallSessionState.eCallInit;
            }
            else
            {
                if (-1 != CallService.GetService().CallIndex)
                {
                    CallService.GetService().RejectCall(reason, CallService.GetService().CallIndex, string.Empty, "", false, isEndMeeting);
                    State = CallSessionState.eDropping;//关闭窗口需要先通知sdk drop call
                }
                else
                {
                    log.Warn("endCall invalid AppState.getIntance().CallIndex ");
                    State = CallSessionState.eCallInit;
                }
            }

            // Marks the whiteboard as closed by this side before its window is closed below.
            WhiteboardService.GetService().WhiteboardCloseBySelf = true;

            view.CloseWhiteboardWindow();
            view.CloseAudioVideoSettingWindow();
            ((ICallView)view).CloseAllChildrenWindow(null);
            view.CloseAllConfInteractWindow();
            view.Close();
            if (FenmeVex.ViewModel.Data.CallService.GetService().DialType == UIDialType.ContentOnly)
                AppUIState.getIntance().OpenMainControlWindow();
        }

        private ICommand mEndmeetingCmd = null;
        /// <summary>
        /// Built once on first read; like the toolbar's drop event, it ends the call with
        /// "STATE:200".
        /// </summary>
        public ICommand EndMeeting
        {
            get
            {
                if (mEndmeetingCmd == null)
                {
                    mEndmeetingCmd = new RelayCommand(this.Action_EndCall);
                }
                return mEndmeetingCmd;
            }
        }

        /// <summary>
        /// Also called from the toolbar's DropCallEvent handler registered in RegisterEvent.
        /// </summary>
        public void Action_EndCall()
        {
            endCallExecute("STATE:200");
        }

        private ICommand dropCall = null;
        public ICommand DropCall
        {
            get
            {
                return dropCall ?? (dropCall = new GalaSoft.MvvmLight.Command.RelayCommand(this.Action_DropCall));
            }
        }

        /// <summary>
        /// Ends the call like Action_EndCall but passes "SIG:486" as the reason.
        /// </summary>
        public void Action_DropCall()
        {
            // special for share content.
            endCallExecute("SIG:486");
        }

        /// <summary>
        /// Rebuilds the list in this order: one entry per monitor, then the file entry, then the
        /// video entry, and a whiteboard entry only when the client config enables it (that entry
        /// is the only one without IsOriginal). Example: two monitors with whiteboard enabled give
        /// five entries, indexes 0 and 1 being screens.
        /// </summary>
        public void onUpdateScreenList(Dictionary<string, Rectangle> scs)
        {
            ScreenList.Clear();
            foreach (var i in scs)
            {
                //i.Key is like: "屏幕1 1920x1080"
                ScreenInfo Screen = new ScreenInfo();
                Screen.name = i.Key;
                Screen.rect = i.Value;
                Screen.IsOriginal = "1";
                ScreenList.Add(Screen);
            }

            ScreenInfo filescreen = new ScreenInfo();
            filescreen.IsOriginal = "1";
            filescreen.name = (string)Application.Current.FindResource("MEDIA_SHARING_FILE");
            ScreenList.Add(filescreen);

            ScreenInfo videoscreen = new ScreenInfo();
            videoscreen.IsOriginal = "1";
            videoscreen.name = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO");
            ScreenList.Add(videoscreen);
            if (AccountService.GetService().ClientConfigs.enableWhiteboard)
            {
                ScreenInfo whiteboardscreen = new ScreenInfo();
                whiteboardscreen.name = (string)Application.Current.FindResource("WHITE_BOARD");
                ScreenList.Add(whiteboardscreen);
            }
            ((Window as ContentOnlyWindow)).dealWithScreenList(ScreenList);
        }

        /// <summary>
        /// Needs a valid call index and an index from 0 up to Count-2, so the last entry can never
        /// be shared here. The rectangle of the chosen entry becomes the capture area, and the
        /// stream mode adds full audio when content audio is enabled. A rejected request only logs
        /// a warning.
        /// </summary>
        public void shareContentExecute(int index)
        {
            log.Info("shareContentExecute callIndex: " + CallService.GetService().CallIndex + ", screen count: " + ScreenList.Count + ",index: " + index);

            if (-1 != CallService.GetService().CallIndex && index < (ScreenList.Count - 1)/*最后多出一个其他*/ && index >= 0)
            {
                var rect = ScreenList.ElementAt(index).rect;
                VellaLix.Service.NemoServiceFactory.getNemoService()?.setSeleteScreenRect(rect);
                ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.Screen;
                var type = WinXYSDK.DualStreamModeManaged.DualStreamMode_Vbss;
                if (ConfigService.GetService().EnableContentAudio)
                {
                    type = WinXYSDK.DualStreamModeManaged.DualStreamMode_VbssFullAudio;
                }
                VellaLix.Service.NemoServiceFactory.getNemoService()?.dualStreamStart(CallService.GetService().CallIndex, type, WinXYSDK.DualStreamTypeManaged.DualStreamType_Screen, AnnotationService.GetService().EnableAnnotation);
            }
            else
            {
                log.Warn("endCall invalid AppState.getIntance().CallIndex ");
            }
        }

        private bool CanPrepareContent()
        {
            return true;
        }

        /// <summary>
        /// A new command is created on each read.
        /// </summary>
        public ICommand StopShareCmd
        {
            get
            {
                return new RelayCommand(StopShareContent);
            }
        }

        /// <summary>
        /// In a content-only dial from any device type other than app or cloud meeting room,
        /// stopping the share also ends the call; for those two types the call continues.
        /// </summary>
        protected override void StopShareContent()
        {
            base.StopShareContent();

            if (FenmeVex.ViewModel.Data.CallService.GetService().DialType == UIDialType.ContentOnly)
            {
                // common device mode.
                if (MainViewModel.GetInstance().DeviceType != EDeviceType.EDTAPP && !(MainViewModel.GetInstance().DeviceType == EDeviceType.EDTCloudMeetingRoom))
                {
                    endCallExecute("STATE:200");
                }
            }
        }

        private bool CanValidatePassword()
        {
            return true;
        }


        private ICommand selectAppToShare = null;
        public ICommand SelectAppToShare
        {
            get
            {
                return selectAppToShare ?? (selectAppToShare = new RelayCommand(this.Action_SelectAppToShare));
            }
        }
        /// <summary>
        /// Uses the currently selected app item, so the safety check in the override below also
        /// applies to this command.
        /// </summary>
        public void Action_SelectAppToShare()
        {
            Action_SelectAppToShare(this.ShareAppSelectedItem);
        }


        public void ShowToolBarWithAnimation()
        {
        }

        public void HideToolBarWithAnimation()
        {
        }
        #endregion
        private Visibility spaceVisib;
        /// <summary>
        /// Recomputed from the current language on every read: Visible only for English.
        /// </summary>
        public Visibility SpaceVisibility
        {
            get
            {
                spaceVisib = LanguageService.GetService().IsEnglish() ? Visibility.Visible : Visibility.Collapsed;
                return spaceVisib;
            }
            set
            {
                spaceVisib = value;
                this.RaisePropertyChanged("SpaceVisibility");
            }
        }

        /// <summary>
        /// Watermark visibility is updated only when the replace event carries a watermark
        /// property; the logo is shown when CallService's Watermark is "2" or "3".
        /// </summary>
        protected override void OnCallReplaceSub(CallReplaceEventArgs args)
        {
            base.OnCallReplaceSub(args);
            if (args.Properties?.watermark != null)
            {
                WatermarkLogoVisible = (FenmeVex.ViewModel.Data.CallService.GetService().Watermark == "2" || FenmeVex.ViewModel.Data.CallService.GetService().Watermark == "3")? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An opened whiteboard counts as content being sent, so the send window opens and the
        /// content-only share button is hidden.
        /// </summary>
        protected override void DrawingWhiteBoardOnOpened(VellaLix.Service.DrawingBoardOpenedEventArgs e)
        {
            base.DrawingWhiteBoardOnOpened(e);
            this.OpenContentSendWindow();
            this.CallToolBarModel.ContentOnlyShareBtnVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// The chat window is opened with false, and the toolbar's stop label uses "shareStop" for
        /// app and cloud meeting room devices and "stopSharingContent" for all others.
        /// </summary>
        protected override void OpenContentSendWindow()
        {
            base.OpenContentSendWindow();
            this.OpenMeetingChatWindow(false);

            if(MainViewModel.GetInstance().DeviceType == EDeviceType.EDTAPP
                ||MainViewModel.GetInstance().DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                CallToolBarModel.StopOrEndShare = Res.GetString("shareStop");
            }

            else
            {
                CallToolBarModel.StopOrEndShare = Res.GetString("stopSharingContent");
            }
        }

        /// <summary>
        /// After each layout change, the content element of the current layout result is passed to
        /// the view.
        /// </summary>
        protected override void onVideoLayoutChanged(WinXYSDK.UILayoutResultManaged info)
        {
            base.onVideoLayoutChanged(info);
            var contentElement = LayoutService.GetService().GetContentElement(LayoutService.GetService().CurrentLayoutResult);
            view.SetContentVideoResource(contentElement);
        }

        /// <summary>
        /// LEAVE and END both end the call, and END also asks the call service to end the meeting;
        /// any other result only runs the base handling.
        /// </summary>
        public override void HandleExitLeaveMeeting(EndCallWindowResult result)
        {
            base.HandleExitLeaveMeeting(result);
            if (result == EndCallWindowResult.LEAVE || result == EndCallWindowResult.END)
            {
                endCallExecute("STATE:200", result == EndCallWindowResult.END);
            }
        }

        /// <summary>
        /// Dials mCallUrl again in apply mode with the accepted password; a live id is sent only in
        /// NemoLive session mode and is empty otherwise.
        /// </summary>
        protected override void OnPasswordSuccess(string password)
        {
            base.OnPasswordSuccess(password);
            var liveId = string.Empty;
            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
            {
                liveId = LiveService.GetService().NemoLiveId;
            }

            CallService.GetService().MakeCall(mCallUrl, WinXYSDK.CallModeManaged.CallMode_Apply, "",
                liveId, "", "", password, UserNumber);
        }

        /// <summary>
        /// While on hold, the layout grid is swapped for the on-hold element, whose header uses the
        /// user's profile picture when a profile exists; leaving hold swaps them back.
        /// </summary>
        protected override void onHoldMedia(int callIndex, bool onHold)
        {
            if (onHold)
            {
                BaseDataModel.OnHoldElementVisibility = System.Windows.Visibility.Visible;
                BaseDataModel.LayoutGridVisibility = System.Windows.Visibility.Collapsed;

                // Get user profile picture and set as on hold item background image.
                var profile = FenmeVex.ViewModel.Data.AccountService.GetService().UserProfile;
                if (profile != null)
                {
                    SetHoldHeaderImage(profile.profilePicture);
                }
            }
            else
            {
                BaseDataModel.LayoutGridVisibility = System.Windows.Visibility.Visible;
                BaseDataModel.OnHoldElementVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When the view's name condition holds and the item is null or not category 1, fraud keys
        /// are fetched before sharing. If any key appears in the whitespace-stripped title or
        /// display name, the safety tip window must return true or the share is dropped. A failed
        /// request or null key list goes on to share without a prompt, and the else branch shares
        /// at once.
        /// </summary>
        public override void Action_SelectAppToShare(AppInfoManagedWrapped ShareAppSelectedItem)
        {
            if (
                view.IsMeetCheckNameLegalCondition() &&
                (ShareAppSelectedItem == null ||(ShareAppSelectedItem?.category != 1))
            )
            {
                VellaLix.Service.NemoServiceFactory.getNemoService().MeetingAPI().GetFraudKeys()
                    .ObserveOnDispatcher().XySubscribe(
                        (r) =>
                        {
                            string[] illegalKeys = null;

                            if (r.IsNoError())
                            {
                                illegalKeys = r.Data?.keys;
                                if (illegalKeys != null)
                                {
                                    // Both strings pass through ReplaceAllWhiteSpace before
                                    // matching, and a null string never matches.
                                    var meetingRoomTitle = ReplaceAllWhiteSpace(Title);
                                    var displayName = ReplaceAllWhiteSpace(FenmeVex.ViewModel.Data.AccountService.GetService().DisplayName);
                                    bool illegal = false;
                                    illegal = illegalKeys.Any((string key) =>
                                    {
                                        return (meetingRoomTitle?.Contains(key) ?? false) || (displayName?.Contains(key) ?? false);
                                    });
                                    if (illegal == true)
                                    {
                                        // Anything other than true, including a null result,
                                        // cancels the share.
                                        if (true != view.OpenContentSafeTipWindow())
                                            return;
                                    }
                                }
                            }

                            log.Info("--Action_SelectAppToShare-- State:" + $"DataError:{r.IsNoError()},illegalKeys:{JsonUtil.toJson(illegalKeys)}"
                                + ",DisplayName:" + FenmeVex.ViewModel.Data.AccountService.GetService().DisplayName);

                            // Reached when no key matched, when the user confirmed, or when no
                            // keys were available; the state of the check is logged just before
                            // this.
                            base.Action_SelectAppToShare(ShareAppSelectedItem);
                        }
                    );
            }
            else
            {
                log.Info("don`t meet condition of show safe tips");
                base.Action_SelectAppToShare(ShareAppSelectedItem);
            }
        }

    }
}
