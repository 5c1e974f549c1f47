/*
 * Passes extra media session open, update and close requests and major-session switches straight
 * to the native service through one lazily built instance, keeping no state of its own.
 */
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using System;
using System.Reactive.Linq;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class MultiSessionService
    {
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger("MultiSessionService");
        readonly static Lazy<MultiSessionService> Lazy = new Lazy<MultiSessionService>(() => new MultiSessionService());

        public static MultiSessionService GetService()
        {
            return Lazy.Value;
        }

        private MultiSessionService()
        {
        }

        public void OpenExtraMediaSession(AVSessionParamManaged param)
        {
            NemoServiceFactory.getNemoService().openExtraMediaSession(param);
        }

        public void CloseExtraMediaSession(int sessionId)
        {
            NemoServiceFactory.getNemoService().closeExtraMediaSession(sessionId);
        }

        public void UpdateExtraMediaSession(AVSessionParamManaged param)
        {
            NemoServiceFactory.getNemoService().updateExtraMediaSession(param);
        }

        /// <summary>
        /// Forwards the session id unchanged to switchMajorMediaSession; nothing is checked or
        /// stored here.
        /// </summary>
        public void WwitchMajorMediaSession(int sessionId)
        {
            NemoServiceFactory.getNemoService().switchMajorMediaSession(sessionId);
        }
    }
}
