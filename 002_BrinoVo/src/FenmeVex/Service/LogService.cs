/*
 * Relays native log-upload progress and result events to public callbacks, and forwards upload and
 * log-server requests to the native service, all through one lazily built instance.
 */
using FenmeVex.View.Common;
using VellaLix.Module;
using VellaLix.Module.Log;
using VellaLix.Service;
using System;

namespace FenmeVex.Service
{
    public class LogService
    {
        public Action<LogType, int> OnLogUploadProgress;
        public Action<LogType, bool, int> OnLogUploadResult;

        static readonly log4net.ILog Log = log4net.LogManager.GetLogger("LogService");
        readonly static Lazy<LogService> Lazy = new Lazy<LogService>(() => new LogService());

        public static LogService GetService()
        {
            return Lazy.Value;
        }

        private LogService()
        {
            // The subscriptions are made once, in the constructor. The lambdas read the public
            // fields when an event fires, so callbacks assigned later still receive events, and
            // while a field is null the event is dropped.
            VellaLix.Service.NemoServiceFactory.getNemoService().LogUploadEvents().OnLogUploadProgress += (logType, progress) =>
            {
                OnLogUploadProgress?.Invoke(logType, progress);
            };
            VellaLix.Service.NemoServiceFactory.getNemoService().LogUploadEvents().OnLogUploadResult += (LogType type, bool result, int errCode) =>
            {
                OnLogUploadResult?.Invoke(type, result, errCode);
            };
        }

        public void UploadLog(string comment)
        {
            // The null-conditional call skips the upload when the factory returns null;
            // UploadAELog does the same.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restUploadLog(comment);
        }

        public void UploadAELog(string path, string comment)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restUploadAudioEnhancement(path, comment);
        }

        public void LogMgrUpdateLogServer()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().logMgrUpdateLogServer();
        }
    }
}
