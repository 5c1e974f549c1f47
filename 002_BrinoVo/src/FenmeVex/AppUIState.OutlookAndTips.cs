/*
 * Joins the user back into a recent meeting, shows an offline hint when an outgoing call goes
 * unanswered, and polls remote audio levels during a call. It also takes login settings from a
 * scheme URL, handles Outlook plugin messages and shows the first-use guide. Display names are
 * filtered against a configurable set of allowed characters. Timer callbacks run off the UI thread
 * and pass their UI work to the dispatcher. The filtering methods share the FilterPattern, reg and
 * reg2 fields, which HandelFilterPattern rebuilds whenever DisplayNameSupportCharacters is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using WinXYSDK;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.DataCenter;
using VellaLix.Module.WebSocket;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.WindowsAPICodePack.Dialogs;
using FenmeVex.View;
using FenmeVex.ViewModel;
using System.Diagnostics;
using UICommons.Comm;
using UICommons.Model;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using System.Windows.Interop;
using System.Security.Principal;
using Microsoft.Win32;
using FenmeVex.Service;
using FenmeVex.Util;
using System.Net.NetworkInformation;
using FenmeVex.Service.Data;
using FenmeVex.View.PopupWindows;
using System.Windows.Threading;
using System.Windows.Shell;

namespace FenmeVex
{
    partial class AppUIState : INemoServiceObserver
                     , INativeMediaCallbacks, ILogUploaderCallbacks
                     , IRestAPICallBacks, IDatabaseMgrCallbacks
                     , IAccessMgrCallbacks, IWinXYSDKCallbacks
                     , IWhiteboardMgrCallbacks , IAnnotationMgrCallbacks
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(AppUIState).Name);
        public static bool isPrivacing { get; set; } = false;

        private static volatile object lockObj = new object();
        private static volatile object ChildwindowlockObj = new object();

        /// <summary>
        /// Each guard returns early with a log line, so the recall starts only when every condition
        /// holds. The order matters because AutoRecallInfo is copied from the database into the
        /// service before the user, time and state checks read it.
        /// </summary>
        public void meetingResume()
        {
            log.Info("meetingResume!");

            // Anonymous calls are never resumed.
            if (CallService.GetService().AnonymousCall)
            {
                log.Info("cancel meeting resume for anonymous call");
                return;
            }
            // A live call window with a non-idle call state means a call is already running, so
            // resuming would start a second one.
            if (CallSessionWindow != null && !CallSessionWindow.IsClosed &&
                    (CallService.GetService().CurrentCallState != WinXYSDK.CallStateManaged.CallstateIdleManaged) &&
                    (CallService.GetService().CurrentCallState != WinXYSDK.CallStateManaged.CallstateReservedidle0Managed))
            {
                log.Info("cancel meeting resume when a call running.");
                return;
            }
            if (!AccountService.GetService().ClientConfigs.enableCallRecovery)
            {
                log.Info("cancel meeting resume for ClientConfigs disable call recovery");
                return;
            }
            DBAutoRecallInfo autoRecallInfo = DatabaseService.GetService().GetAutoRecallInfo();
            log.Info("meeting resume saved recall info :" + JsonUtil.toJson(autoRecallInfo));
            if (autoRecallInfo == null)
            {
                log.Info("cancel meeting resume for db saved recall info is null");
                return;
            }
            DatabaseService.GetService().AutoRecallInfo = autoRecallInfo;
            if (DatabaseService.GetService().AutoRecallInfo.mCurrentUser != AccountService.GetService().LoginUserInfo.Name)
            {
                log.Info("cancel meeting resume for db saved info name not equal current user");
                return;
            }
            // Both values are in ticks, so the difference is the time since the call was last seen
            // in progress. For example, 2 minutes ago passes, while 3 or more minutes fails, as
            // does an empty meeting number.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - DatabaseService.GetService().AutoRecallInfo.mLastIncallTime);
            if (ts.TotalMinutes >= 3 || (String.IsNullOrEmpty(DatabaseService.GetService().AutoRecallInfo.mVcNumber)))
            {
                log.Info($"meetingResume Failed - ts.Minutes={ts.Minutes},mRecoveryingCall={DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall},mVcNumber={DatabaseService.GetService().AutoRecallInfo.mVcNumber}");
                return;
            }
            // The flag is set further down once a recall starts, so a second resume is refused
            // while one is still running.
            if (DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall)
            {
                log.Info($"meetingResume Failed - CallState={DatabaseService.GetService().AutoRecallInfo.mCallState},mRecoveryingCall={DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall},mVcNumber={DatabaseService.GetService().AutoRecallInfo.mVcNumber}");
                return;
            }
            // Resumes only a call that ended by disconnection or whose stored disconnect reason
            // IsReCallReason accepts.
            if (DatabaseService.GetService().AutoRecallInfo.mCallState != WinXYSDK.CallStateManaged.CallstateDisconnectedManaged && !DBAutoRecallInfo.IsReCallReason(DatabaseService.GetService().AutoRecallInfo.mDisconnectReason))
            {
                log.Info($"meetingResume Failed - CallState={DatabaseService.GetService().AutoRecallInfo.mCallState},Reason={DatabaseService.GetService().AutoRecallInfo.mDisconnectReason}");
                return;
            }
            // Ends any call window left open before the new dial starts.
            if (CallSessionWindow != null)
            {
                Locator.ViewModelLocator.Instance.CallSessionVM.endCallExecute("SIG:496", false);
            }
            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
            // A stored call type of -1 or less falls back to a video call. Saved live info selects
            // Summary mode, otherwise CallIn, and the mute states come from the current in-call
            // settings.
            UIPrepareMakeCallInfo pmin = new UIPrepareMakeCallInfo
            {
                DialNumber = DatabaseService.GetService().AutoRecallInfo.mVcNumber,
                DialType = DatabaseService.GetService().AutoRecallInfo.mCallType > -1 ? (UIDialType)DatabaseService.GetService().AutoRecallInfo.mCallType : UIDialType.VideoCall,
                IsScheduledMeetingControl = false,
                CallSessionMode = string.IsNullOrEmpty(DatabaseService.GetService().AutoRecallInfo.mLiveInfoJson) ? UICallSessionMode.CallIn : UICallSessionMode.Summary,
                AnonymousCall = false,
                CallSource = ParticipateMeetingEnum.JoinMeeting, // 由于会议恢复丢失了邀请时间戳，网络异常场景几乎不存在，这里直接设置为加入会议
                MuteMic = CallService.GetService().InCallMicMute,
                MuteVideo = CallService.GetService().InCallVideoMute
            };
            CallService.GetService().StartPrepareToMakeCall(pmin);
            log.Info("recall-------------callNumber: " + DatabaseService.GetService().AutoRecallInfo.mVcNumber);
            // The retry count and recovering flag are saved back to the database so that later
            // resume attempts can see a recall is already under way.
            ++DatabaseService.GetService().AutoRecallInfo.mRetryCount;
            DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall = true;
            log.Info("update auto recall info for resume:" + JsonUtil.toJson(DatabaseService.GetService().AutoRecallInfo));
            DatabaseService.GetService().UpdateAutoRecallInfo(DatabaseService.GetService().AutoRecallInfo);
        }

        /// <summary>
        /// Marks the current call as incoming so startCallingTipTimer will not arm the offline
        /// hint; stopCallingTipTimer clears the mark again.
        /// </summary>
        public void SetCurrentIsIncommintCall()
        {
            this.isIncommingCall = true;
        }

        private static readonly int CALLING_TIP_INTERVAL = 10 * 1000;

        /// <summary>
        /// Arms a one-shot 10-second timer for outgoing calls. A timer that already exists is left
        /// as it is, so repeated calls do not restart the countdown until stopCallingTipTimer
        /// disposes it and sets it to null.
        /// </summary>
        public void startCallingTipTimer()
        {
            if (this.isIncommingCall)
                return;
            if (this.callingTipTimer == null)
            {
                this.callingTipTimer = new System.Timers.Timer();
                this.callingTipTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedCallingTipEvent);
                this.callingTipTimer.Interval = CALLING_TIP_INTERVAL;
                this.callingTipTimer.AutoReset = false;
                this.callingTipTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a timer thread. The call window takes priority over the content-only window, and
        /// if neither exists no tip is shown. The popup itself is dispatched because WPF windows
        /// can only be used on the UI thread.
        /// </summary>
        private void OnTimedCallingTipEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            Window win = null;
            if (CallSessionWindow != null)
                win = CallSessionWindow;
            else if (ContentOnlyWindow != null)
                win = ContentOnlyWindow;
            if (win == null)
                return;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                popupNotify((string)Application.Current.FindResource("maybeOffline"), win, 180, CALLING_TIP_INTERVAL);
            }));
        }


        /// <summary>
        /// Does nothing when no timer exists. In that case the incoming-call mark also stays set.
        /// </summary>
        public void stopCallingTipTimer()
        {
            if (this.callingTipTimer != null)
            {
                this.callingTipTimer.Stop();
                this.callingTipTimer.Close();
                this.callingTipTimer = null;
                this.isIncommingCall = false;
            }
        }

        /// <summary>
        /// Repeats every 500 ms until stopped. The timer instance is reused across calls rather
        /// than recreated.
        /// </summary>
        private void startSyncRemoteVolumeTimer()
        {
            if (this.mSyncRemoteVolumeTimer == null)
                this.mSyncRemoteVolumeTimer = new System.Timers.Timer();
            this.mSyncRemoteVolumeTimer.AutoReset = true;
            this.mSyncRemoteVolumeTimer.Interval = 500;
            this.mSyncRemoteVolumeTimer.Enabled = true;
            this.mSyncRemoteVolumeTimer.Elapsed += new System.Timers.ElapsedEventHandler(onHandleSyncRemoteVolume);
            this.mSyncRemoteVolumeTimer.Start();
        }

        /// <summary>
        /// Only stops the timer and keeps the instance, so startSyncRemoteVolumeTimer can start it
        /// again later.
        /// </summary>
        private void stopSyncRemoteVolumeTimer()
        {
            if (this.mSyncRemoteVolumeTimer != null)
            {
                this.mSyncRemoteVolumeTimer.Stop();
            }
        }

        public bool AnonymousPhoneCall { get; internal set; } = false;
        /// <summary>
        /// Reads the remote meters on the timer thread and stores them in AudioService. Only the
        /// window refresh is passed to the dispatcher.
        /// </summary>
        private void onHandleSyncRemoteVolume (Object source, System.Timers.ElapsedEventArgs e)
        {
            AudioService.GetService().AudioMeterInfos = AudioService.GetService().GetRemoteAudioMeters();
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (this.CallSessionWindow != null)
                {
                    this.CallSessionWindow.UpdateLayoutAudioValume();
                }
            }));
        }

        /// <summary>
        /// Passes a non-null login result to the login window's view model on the UI thread. Null
        /// results and a missing login window are ignored.
        /// </summary>
        public void onLoginUserResult(UserLoginInfo userinfo)
        {
            if (userinfo != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mLoginWindow != null)
                        ((LoginViewModel)mLoginWindow.DataContext).onLoginUserResult(userinfo);
                }));
            }
        }

        /// <summary>
        /// Parses the scheme URL's query into AccountService.NameValueCollection. It then fills
        /// netSniffUserinfo and may replace the stored server address. Any exception is logged with
        /// its stack trace and not rethrown.
        /// </summary>
        public void SetLXSniffInfo(string schemeUrl)
        {
            try
            {
                var serveraddress = string.Empty;
                AccountService.GetService().NameValueCollection = AppUtils.ParseUrl(schemeUrl, out serveraddress);
                var username = AccountService.GetService().NameValueCollection?.Get("username");
                var userpwd = AccountService.GetService().NameValueCollection?.Get("userpwd");
                netSniffUserinfo = new UserLoginInfo();
                // Username and password are decoded from Base64 as UTF-8 only when they pass the
                // Base64 check. Otherwise Name and Password keep the defaults of a new
                // UserLoginInfo.
                if (StringHelper.IsBase64Encode(username))
                {
                    UTF8Encoding encoding = new UTF8Encoding(false);
                    byte[] paramByte = Convert.FromBase64String(username);
                    netSniffUserinfo.Name = encoding.GetString(paramByte);
                }

                if (StringHelper.IsBase64Encode(userpwd))
                {
                    UTF8Encoding encoding = new UTF8Encoding(false);
                    byte[] paramByte = Convert.FromBase64String(userpwd);
                    netSniffUserinfo.Password = encoding.GetString(paramByte);
                }
                // A missing or unparsable value leaves withMcuDetect false, because TryParse
                // writes false on failure.
                bool.TryParse(AccountService.GetService().NameValueCollection?.Get("withMcuDetect"), out withMcuDetect);
                int p;
                AccountService.GetService().SetLoginPath(AccountService.GetService().NameValueCollection?.Get("loginPath"), AccountService.GetService().NameValueCollection?.Get("loginToken"), withMcuDetect);
                netSniffUserinfo.StorePassword = true;
                AccountService.GetService().AnonymousServerAddress = AccountService.GetService().NameValueCollection.Get("accessServer");
                // The server address from the URL is applied only before a successful login. Each
                // port is replaced only when its value parses as an integer, otherwise the stored
                // port stays. For example, httpPort=8080 sets 8080, while httpPort=abc keeps the
                // old value.
                if (!String.IsNullOrEmpty(AccountService.GetService().AnonymousServerAddress) && !AccountService.GetService().IsLoginSuccessed)
                {
                    string portStr = AccountService.GetService().NameValueCollection.Get("httpPort");
                    DatabaseService.GetService().AddressInfo.mHttpPort = (!string.IsNullOrEmpty(portStr) && int.TryParse(portStr, out p)) ? p : DatabaseService.GetService().AddressInfo.mHttpPort;
                    int n;
                    string portStr2 = AccountService.GetService().NameValueCollection.Get("httpsPort");
                    DatabaseService.GetService().AddressInfo.mHttpsPort = (!string.IsNullOrEmpty(portStr2) && int.TryParse(portStr2, out n)) ? n : DatabaseService.GetService().AddressInfo.mHttpsPort;
                    DatabaseService.GetService().AddressInfo.mServerAddress = AccountService.GetService().AnonymousServerAddress;
                    DatabaseService.GetService().AddressInfo.mDisplayAddress = AccountService.GetService().AnonymousServerAddress;
                    AccountService.GetService().SetServerAddress(DatabaseService.GetService().AddressInfo);
                    // The address is cleared once it has been applied to AccountService, so the
                    // same value is not applied again.
                    AccountService.GetService().AnonymousServerAddress = string.Empty;
                    log.Info("Have set server address in SetNvcValue," + LogUtil.Base64Log(JsonUtil.toJson(DatabaseService.GetService().AddressInfo)));
                }
            }
            catch (Exception ex)
            {
                log.Error("Scheme---------- SetNvcValue error");
                log.Info(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the UI thread because it opens windows. The three schedule-related subtypes open
        /// the scheduling window. StartMeeting brings the app forward, switches to the conference
        /// page and sends the message on as JSON over the TCP socket. Any other subtype is only
        /// logged.
        /// </summary>
        public void OutlookPluginMessageProc(NamedPipeProtocol msg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                log.Info("MessageType:" + msg.subtype);
                if (msg.subtype.Equals(MessageType.GetShareInfo) || msg.subtype.Equals(MessageType.CreateMeeting) || msg.subtype.Equals(MessageType.CancelMeeting))
                {
                    OpenScheduleMeetingWindow(msg);
                }
                else if (msg.subtype.Equals(MessageType.StartMeeting))
                {
                    NotifyIconShow(null, null);
                    MainControlWindow.Switch2ConferencePage(true);
                    TcpSocket.GetInstance().SendData(JsonUtil.toJson(msg));
                }
            }));
        }

        /// <summary>
        /// Shows the guide only when a login window exists, the login mode is not an anonymous
        /// verify-code login and the address is in the default partition. The guide opens without
        /// blocking, centred on the main window, which is dimmed first.
        /// </summary>
        public void OpenFirstExperienceGuideWindow()
        {
            if (mLoginWindow != null)
            {
                bool needShow = !(((LoginViewModel)mLoginWindow.DataContext).RealLoginMode == LoginType.AnonymousVerifyCodeLogin);
                if (needShow)
                {
                    if (DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                    {
                        FenmeVex.View.PopupWindows.FirstExperenceGuidWindows f = new View.PopupWindows.FirstExperenceGuidWindows();
                        SetMainWindowShadow(0.1);
                        f.Owner = mMainCtlWindow;
                        f.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        f.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Sets isInit from bisInit before sending the zone-domain request for a PC client with
        /// this account.
        /// </summary>
        public void GetRestZoneDomain(string username, bool bisInit = false)
        {
            Dictionary<string, Object> qParams = new Dictionary<string, Object>();
            qParams.Add("Type", VellaLix.Service.Types.WinDeviceType.PC_CLIENT);
            qParams.Add("Account", username);
            isInit = bisInit;
            AccountService.GetService().GetZoneDomain(null, qParams);
        }

        /// <summary>
        /// Setting this property rebuilds the filter regexes right away, so filtering follows the
        /// new character set.
        /// </summary>
        public string DisplayNameSupportCharacters { 
            get { 
                return this.displayNameSupportCharacters; 
            } 
            set{
                this.displayNameSupportCharacters = value;
                HandelFilterPattern();
            }
        }
        public void HandelFilterPattern()
        {
            string text = this.displayNameSupportCharacters;
            if (String.IsNullOrWhiteSpace(text))
            {
            }
            else
            {
                FilterPattern = "[^" + text.Replace(";", "") + "]+?";
                reg = new Regex(FilterPattern);
                reg2 = new Regex("[^" + text.Replace(";", "") + "\\u0027]+?");
            }
        }


        /// <summary>
        /// Returns false for blank input, and true with no change when no pattern has been set.
        /// Otherwise it removes every character that reg matches. For example, with allowed "abc",
        /// "a#b" gives result "ab" and returns false.
        /// </summary>
        public bool CheckString(string str, out string result)
        {
            result = str;
            if (String.IsNullOrWhiteSpace(str))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(FilterPattern))
            {
                return true;
            }
            bool ret = !reg.IsMatch(str);
            foreach (Match r in reg.Matches(str))
            {
                // Replace removes every occurrence of the matched character at once, so repeated
                // matches of the same character are harmless.
                str = str.Replace(r.Value, "");
            }
            result = str;
            return ret;
        }

        /// <summary>
        /// An empty box counts as valid. Text that is unchanged from the last checked value is not
        /// checked again and returns the earlier result. Otherwise the trimmed, cleaned text is
        /// written back to the box and preText, and the caret moves to the end.
        /// </summary>
        public bool CheckTextboxText(TextBox tb, ref string preText, bool preIsChecked)
        {
            if (String.IsNullOrWhiteSpace(tb?.Text))
            {
                return true;
            }

            if (String.IsNullOrWhiteSpace(preText) || preText != tb.Text.Trim())
            {
                string result = string.Empty;
                bool ret = getIntance().CheckString(tb.Text.Trim(), out result);
                preText = result;
                tb.Text = result;
                tb.SelectionStart = tb.Text.Length;
                return ret;
            }
            else
                return preIsChecked;
        }

        /// <summary>
        /// Filters only the newly typed or pasted text with reg2 and returns false if anything was
        /// removed. Until a character set has been configured, every input is accepted.
        /// </summary>
        public bool CheckTextBoxInput(TextBox tb, TextChangedEventArgs e, bool preIsChecked)
        {

            if (this.reg2 == null)
            {
                return true;
            }
            string text = tb.Text;
            bool ret = true;
            string checkedInputs = string.Empty;
            int startIndex = 0;
            foreach (TextChange change in e.Changes)
            {
                int addedLength = change.AddedLength;
                // A pure deletion cannot add disallowed characters, so the method returns before
                // the loop ends. It gives the earlier result if the box is now blank, and true
                // otherwise.
                if (change.RemovedLength > 0 && addedLength == 0)
                {
                    if (String.IsNullOrWhiteSpace(text))
                    {
                        return preIsChecked;
                    }

                    return ret;
                }
                else if (addedLength < 1)
                {

                }
                else
                {
                    int offset = change.Offset;
                    string textNew = string.Empty;
                    textNew = text.Substring(offset, addedLength);
                    // The inserted text is the whole box content while more text was removed than
                    // added. The earlier result is kept.
                    if (textNew == text)
                    {
                        if (change.RemovedLength > change.AddedLength)
                        {
                            return preIsChecked;
                        }
                    }
                    startIndex = offset;
                    checkedInputs = textNew;
                    MatchCollection matchCollection = this.reg2.Matches(checkedInputs);//获取匹配结果
                    foreach (Match m in matchCollection)
                    {
                        checkedInputs = checkedInputs.Replace(m.Value, "");//将匹配到的字符替换掉
                        ret = false;
                    }
                    // Replaces every occurrence of the inserted text in the whole box with its
                    // cleaned form. For example, with text "ab#" and "#" added at offset 2, the
                    // text becomes "ab" and the caret goes to index 2.
                    text = text.Replace(textNew, checkedInputs);
                }
            }
            startIndex += checkedInputs.Length;//光标位置改变
            // The write-back is queued on the dispatcher instead of being made inside the current
            // TextChanged handling. It happens only when the text actually changed.
            if (tb.Text != text)
            {
                tb.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tb.Text = text;
                    tb.SelectionStart = startIndex;
                }));
            }
            return ret;
        }
    }
}
