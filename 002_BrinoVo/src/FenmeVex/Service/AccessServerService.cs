/*
 * Lazily created singleton that bridges the engine's access-server events to the UI. Its
 * constructor subscribes to the connection and IM-status events, so the engine must exist before
 * the first GetService call. Connection changes are handled on the UI thread, where they update
 * IsServerConnected, raise OnAccessServerWsConChanged, place a pending anonymous call and react to
 * two error codes. IM status is kept in a BehaviorSubject that replays the latest value to new
 * subscribers, while translator and translation-source events are wrapped as a new observable per
 * subscription.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using log4net;
using FenmeVex.Locator;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;

namespace FenmeVex.Service
{
    /// <summary>
    /// 接入服务器(推送 websocket)：连接状态、信令转发、IM/同传状态
    /// </summary>
    public class AccessServerService
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(AccessServerService));

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the constructor runs once even if
        /// several threads call GetService first.
        /// </summary>
        private static readonly Lazy<AccessServerService> Lazy = new Lazy<AccessServerService>(() => new AccessServerService());

        /// <summary>
        /// 会中 IM 状态（"on"/"off"），新的会议开始时清空
        /// </summary>
        private readonly BehaviorSubject<string> mIMStatusSubject = new BehaviorSubject<string>(null);

        public static AccessServerService GetService()
        {
            return Lazy.Value;
        }

        public bool IsServerConnected { get; set; }

        /// <summary>
        /// 接入服务器 websocket 连接状态变化
        /// </summary>
        public event Action<bool> OnAccessServerWsConChanged;

        private AccessServerService()
        {
            var accessEvents = NemoServiceFactory.getNemoService().AccessEvents();
            accessEvents.OnWsConnChanged += onWsConnChanged;
            accessEvents.OnIMStatusChanged += onIMStatusChanged;
        }

        private void onWsConnChanged(WSConnectionStatus status)
        {
            Log.Info(string.Format("onWsConnChanged isConnected: {0}, ErrorCode: {1}", status.IsConnected, status.ErrorCode));
            // The handling runs on the UI thread through RunOnUIThread, inline if the event
            // already arrives there.
            App.RunOnUIThread(() =>
            {
                IsServerConnected = status.IsConnected;
                OnAccessServerWsConChanged?.Invoke(status.IsConnected);
                // 匿名登录后推送连上：拨打待拨的匿名呼叫
                if (status.IsConnected && AccountService.GetService().AnonymousNeedCall)
                {
                    // The flag is cleared before dialling so a later reconnect does not place the
                    // same anonymous call again.
                    AccountService.GetService().AnonymousNeedCall = false;
                    // The number dialled is the stored anonymous code, and the call source is
                    // reused from CallService.
                    CallService.GetService().StartPrepareToMakeCall(new UIPrepareMakeCallInfo
                    {
                        DialNumber = AccountService.GetService().AnonymousCodeStr,
                        AnonymousCall = true,
                        CallSource = CallService.GetService().CallSource,
                    });
                }
                // 4003：安全码失效，重新登录；4001/4006：账号在其他设备登录，被踢下线（关主窗口不退出程序）
                if (status.ErrorCode == WSError.E_INVALIDATE_SECURITY_KEY)
                {
                    WindowHelper.GetMainWindow()?.SetKitoutFlag(true);
                    AppUIState.getIntance().ShowReloginForInvalidSk();
                }
                else if (status.ErrorCode == WSError.E_LOGIN_FROM_OTHER_DEVICE)
                {
                    WindowHelper.GetMainWindow()?.SetKitoutFlag(true);
                    AppUIState.getIntance().Logout();
                    AppUIState.getIntance().OpenLoginWindow();
                    ViewModelLocator.Instance.LoginVM.onTickout();
                }
            });
        }

        private void onIMStatusChanged(IMStatusInfo info)
        {
            App.RunOnUIThread(() =>
            {
                // The full info goes to CallService; subscribers get only imStatus, or null when
                // info is null.
                CallService.GetService().IMStatusInfo = info;
                mIMStatusSubject.OnNext(info?.imStatus);
            });
        }

        public void AccessServerConnect()
        {
            // The ?. turns connect, disconnect and signalling hand-off into silent no-ops when no
            // engine exists.
            NemoServiceFactory.getNemoService()?.accessServerConnect(null);
        }

        public void AccessServerDisconnect()
        {
            NemoServiceFactory.getNemoService()?.accessServerDisconnect();
        }

        /// <summary>
        /// 把接入服务器收到的呼叫信令交给 SDK
        /// </summary>
        public void NotifyCallMsgReceived(byte[] callMsg, bool isSurv)
        {
            NemoServiceFactory.getNemoService()?.notifyCallMsgReceived(callMsg, isSurv);
        }

        public IDisposable SubscribeImInfo(Action<string> onIMStatus)
        {
            // ObserveOnDispatcher delivers on the dispatcher current at subscription, so subscribe
            // from the UI thread; a new subscriber immediately receives the latest status, which
            // may be null.
            return mIMStatusSubject.ObserveOnDispatcher().XySubscribe(onIMStatus);
        }

        public void ResetIMStatusInfo()
        {
            // Replaces the stored info with an empty one and pushes null, so subscribers see the
            // cleared state.
            CallService.GetService().IMStatusInfo = new IMStatusInfo();
            mIMStatusSubject.OnNext(null);
        }

        public IDisposable SubscribeTranslatorInfo(Action<Translator> onTranslator)
        {
            var accessEvents = NemoServiceFactory.getNemoService().AccessEvents();
            // FromEvent attaches the handler only on subscription and detaches it when the
            // returned IDisposable is disposed; each call makes its own engine subscription, and
            // unlike the IM subject nothing is replayed, so only later events arrive.
            return Observable.FromEvent<Translator>(
                    action => { accessEvents.OnTranslator += action; },
                    action => { accessEvents.OnTranslator -= action; })
                .ObserveOnDispatcher().XySubscribe(onTranslator);
        }

        public IDisposable SubscribeTranslationSource(Action<TranslationSource> onTranslationSource)
        {
            // Same pattern as SubscribeTranslatorInfo, for translation-source events.
            var accessEvents = NemoServiceFactory.getNemoService().AccessEvents();
            return Observable.FromEvent<TranslationSource>(
                    action => { accessEvents.OnTranslationSource += action; },
                    action => { accessEvents.OnTranslationSource -= action; })
                .ObserveOnDispatcher().XySubscribe(onTranslationSource);
        }
    }
}
