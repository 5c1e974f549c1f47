/*
 * Relays the SDK's microphone clipping event to Rx subscribers. The private constructor runs on
 * the first GetService call and attaches HandleMicClippingDetected, which pushes a null value into
 * the subject. SubscribeMicClippingDetected delivers those values on the dispatcher of the
 * subscribing thread.
 */
using log4net;
using VellaLix.Service;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace FenmeVex.Service
{
    public class WinXySDKService
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger("WinXySDKService");
        private static readonly Lazy<WinXySDKService> Lazy = new Lazy<WinXySDKService>(() => new WinXySDKService());

        #endregion
        
        #region NewMethods
        /// <summary>
        /// A plain Subject replays nothing, so subscribers only receive detections raised after
        /// they subscribe. The values are always null.
        /// </summary>
        private Subject<Object> micClipSubj = new Subject<Object>();

        public IDisposable SubscribeMicClippingDetected(Action<Object> OnNext)
        {
            return micClipSubj.ObserveOnDispatcher().Subscribe(OnNext);
        }
        #endregion

        #region Constructors

        private WinXySDKService()
        {
            NemoServiceFactory.getNemoService().WinXYSDKEvents().OnMicClippingDetected += HandleMicClippingDetected;
        }

        #endregion

        #region Methods

        public static WinXySDKService GetService()
        {
            return Lazy.Value;
        }

        private void HandleMicClippingDetected()
        {
            Log.Info("onMicClippingDetected. ");
            micClipSubj.OnNext(null);
        }
        #endregion
    }
}
