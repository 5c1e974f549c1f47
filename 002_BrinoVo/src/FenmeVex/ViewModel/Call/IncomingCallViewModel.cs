/*
 * Drives the incoming-call prompt: it shows the caller's name and avatar, lets the user answer or
 * reject, and closes the prompt when the ringing call disconnects. It reads and updates the shared
 * incoming and active call sessions on CallService and reports the user's choice to the view
 * through RaiseCallResultEvent. The constructor subscribes to call state updates and ties their
 * disposal to the view's OnViewClosed event, so the subscription lasts until the view closes.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Call;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UICommons.Utils;
using WinXYSDK;

namespace FenmeVex.ViewModel.Call
{
    public class IncomingCallViewModel : XyBaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IncomingCallViewModel).Name);
        private readonly IIncomingCallView mCallView;
        /// <summary>
        /// Subscriptions that are disposed together when the view closes.
        /// </summary>
        private List<IDisposable> dispList;
        private string callerName;
        private string callerHeaderUrl;
        private ImageSource callerHeaderImage;
        private bool playLoadingAnimation;
        private System.Windows.Visibility loadingAnimationVisibility;

        /// <summary>
        /// Write-only. Assigning a URL sets CallerHeaderImage to what GetAvataImage returns at
        /// once. Its callback later decodes the file it names on the UI thread and replaces the
        /// image.
        /// </summary>
        public string CallerHeaderUrl
        {
            set
            {
                callerHeaderUrl = value;
                CallerHeaderImage = AvatarService.GetService().GetAvataImage(callerHeaderUrl, (url, fileName) =>
                {
                    App.RunOnUIThread(() =>
                    {
                        BitmapImage image = AvatarService.GetService().DecodeImage(fileName);
                        CallerHeaderImage = image;
                    });
                });
            }
        }

        public string CallerName
        {
            get
            {
                return callerName;
            }
            set
            {
                callerName = value;
                RaisePropertyChanged("CallerName");
            }
        }

        public ImageSource CallerHeaderImage
        {
            get
            {
                return callerHeaderImage;
            }
            set
            {
                callerHeaderImage = value;
                RaisePropertyChanged("CallerHeaderImage");
            }
        }

        public bool PlayLoadingAnimation
        {
            get { return playLoadingAnimation; }
            set 
            { 
                playLoadingAnimation = value;
                RaisePropertyChanged("PlayLoadingAnimation");
            }
        }

        public System.Windows.Visibility LoadAnimationVisibility
        {
            get { return loadingAnimationVisibility; }
            set
            { 
                loadingAnimationVisibility = value;
                RaisePropertyChanged("LoadAnimationVisibility");
            }
        }

        public IncomingCallViewModel(IIncomingCallView callView)
        {
            dispList = new List<IDisposable>();
            mCallView = callView;

            // Closing the view disposes the call state subscription registered below.
            mCallView.OnViewClosed += (s, e) => { UnRegisterEvent(); };
            CallerHeaderImage = View.Utils.Res.GetBitmapImage("imageDefaulContact104");

            // The loading animation runs until the call is answered or rejected.
            PlayLoadingAnimation = true;
            LoadAnimationVisibility = System.Windows.Visibility.Visible;
            RegisterEvent();
            // Both avatar and name come from the current incoming session, and a missing session
            // or URL info yields a null URL.
            CallerHeaderUrl = CallService.GetService().IncomingCallSession?.mIncomingCallUrlInfo?.avatar;
            var includeName = CallService.GetService().IncomingUsername;
            // The name may arrive Base64 encoded. It is decoded only when StringHelper recognises
            // it as Base64 and is shown as is otherwise.
            if (StringHelper.IsBase64Encode(includeName))
            {
                this.CallerName = View.Utils.AppUtils.Base64ToString(includeName);
            }
            else
            {
                this.CallerName = includeName;
            }
        }

        private void RegisterEvent()
        {
            dispList.Add(CallService.GetService().CallStateUpdateEventObs.ObserveOnDispatcher().XySubscribe(OnCallStateDisconnectedEvent));
        }

        private void UnRegisterEvent()
        {
            dispList.ForEach(s => s?.Dispose());
        }

        private void OnCallStateDisconnectedEvent(CallStateEventArgs e)
        {
            // Only DISCONNECTED updates matter; null arguments and every other state are ignored.
            if (e == null || e.CallInfo?.callState != CallStateManaged.DISCONNECTED)
            {
                return;
            }

            // The index must match the ringing session, so another call ending does not affect
            // this prompt. The ring stops for any matching view, but the view is closed here only
            // when it is an IncomingCallWindow.
            if (e.CallIndex == CallService.GetService().IncomingCallSession?.mCallIndex)
            {
                CallService.GetService().StopPlayRing();
                if (mCallView is IncomingCallWindow)
                {
                    mCallView.CloseView();
                }
            }
        }

        private ICommand mRejectCallCommand;
        public ICommand RejectCallCommand { get => mRejectCallCommand ?? (mRejectCallCommand = new RelayCommand(() => RejectCall())); }
        public void RejectCall()
        {
            Log.Info("DropIncomingCallExecute");

            // This is a lifted comparison. A null session gives null, which is not greater than
            // -1, so it falls to the warning; index 0 passes and -1 does not.
            if (CallService.GetService().IncomingCallSession?.mCallIndex > -1)
            {
                CallService.GetService().RejectIncomingCall(CallService.GetService().IncomingCallSession);
                // The history is built before the session is cleared, because
                // GetIncomingCallDisplayNumber reads IncomingCallSession without a null check.
                CallHistory callHistory = PrepareCallHistory(CallHistory.TypeDropCall);
                CallService.GetService().AddCallHistory2ServerWithUpdate(callHistory);
                CallService.GetService().IncomingCallSession = null;
                PlayLoadingAnimation = false;
                mCallView.RaiseCallResultEvent(IncomingCallResult.Reject);
            }
            else
            {
                Log.Warn("incoming call index invalid");
            }

            // The view closes whether or not a valid call was rejected.
            mCallView.CloseView();
        }

        private static string GetIncomingCallDisplayNumber()
        {
            string includeName = string.Empty;
            // commonStr is parsed as JSON and only displayNum is taken; if parsing gives null, the
            // number stays empty.
            var JsonObject = JsonUtil.toAnonymousObject(CallService.GetService().IncomingCallSession.mCallInfoManaged?.commonStr, new { displayNum = "" });
            if (JsonObject != null)
            {
                includeName = JsonObject.displayNum;
            }

            return includeName;
        }

        private CallHistory PrepareCallHistory(int callType)
        {
            CallHistory callHistory = new CallHistory
            {
                callType = callType,
                callUrl = CallService.GetService().IncomingCallUrl,
                target = GetIncomingCallDisplayNumber()
            };

            return callHistory;
        }

        private ICommand mAnswerCallCommand;
        public ICommand AnswerCallCommand { get => mAnswerCallCommand ?? (mAnswerCallCommand = new RelayCommand(() => AnswerCall())); }
        public void AnswerCall()
        {
            if (CallService.GetService().IncomingCallSession?.mCallIndex > -1)
            {
                // The second argument passes whether an active call session already exists.
                CallService.GetService().AcceptIncomingCall(CallService.GetService().IncomingCallSession, CallService.GetService().ActiveCallSession != null);
                CallService.GetService().StopPlayRing();
                PlayLoadingAnimation = false;
                //当通话场景存在时，调用Accept，应该通过View引起主界面跳转
                if (CallService.GetService().ActiveCallSession != null)
                {
                    mCallView.RaiseCallResultEvent(IncomingCallResult.Answer);
                }
            }

            // The view closes in every case, including when no valid session was found.
            mCallView.CloseView();
        }

        public void SetCallerInfo(CallUrlInfoResponse urlInfo)
        {
            if (urlInfo == null)
            {
                return;
            }

            // A default avatar for the number type is shown first and is replaced when
            // UpdateAvatar delivers an image.
            this.CallerHeaderImage = AvatarService.GetService().GetDefaultAvatarImage(urlInfo.numberType);

            // An empty avatar in the reply falls back to the one stored on the incoming session.
            var url = StringHelper.IsEmpty(urlInfo.avatar) ? CallService.GetService().IncomingCallSession?.mIncomingCallUrlInfo?.avatar : urlInfo.avatar;

            AvatarService.GetService().UpdateAvatar(urlInfo.callUrl, url, (image) =>
            {
                this.CallerHeaderImage = image;
            });
        }
    }
}
