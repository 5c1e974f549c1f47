using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using log4net;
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
            App.RunOnUIThread(() =>
            {
                IsServerConnected = status.IsConnected;
                OnAccessServerWsConChanged?.Invoke(status.IsConnected);
            });
        }

        private void onIMStatusChanged(IMStatusInfo info)
        {
            App.RunOnUIThread(() =>
            {
                CallService.GetService().IMStatusInfo = info;
                mIMStatusSubject.OnNext(info?.imStatus);
            });
        }

        public void AccessServerConnect()
        {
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
            return mIMStatusSubject.ObserveOnDispatcher().XySubscribe(onIMStatus);
        }

        public void ResetIMStatusInfo()
        {
            CallService.GetService().IMStatusInfo = new IMStatusInfo();
            mIMStatusSubject.OnNext(null);
        }

        public IDisposable SubscribeTranslatorInfo(Action<Translator> onTranslator)
        {
            var accessEvents = NemoServiceFactory.getNemoService().AccessEvents();
            return Observable.FromEvent<Translator>(
                    action => { accessEvents.OnTranslator += action; },
                    action => { accessEvents.OnTranslator -= action; })
                .ObserveOnDispatcher().XySubscribe(onTranslator);
        }

        public IDisposable SubscribeTranslationSource(Action<TranslationSource> onTranslationSource)
        {
            var accessEvents = NemoServiceFactory.getNemoService().AccessEvents();
            return Observable.FromEvent<TranslationSource>(
                    action => { accessEvents.OnTranslationSource += action; },
                    action => { accessEvents.OnTranslationSource -= action; })
                .ObserveOnDispatcher().XySubscribe(onTranslationSource);
        }
    }
}
