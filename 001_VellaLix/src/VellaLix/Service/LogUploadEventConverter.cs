/*
 * Relays log upload results and progress to two places: the observer given at construction, cast
 * to ILogUploaderCallbacks, and then any handlers on the OnLogUploadResult and OnLogUploadProgress
 * events of the base class.
 */
using VellaLix.Module.Log;
using System;

namespace VellaLix.Service
{
    public class LogUploadEvents
    {
        public event Action<LogType, bool, int> OnLogUploadResult;
        public event Action<LogType, int> OnLogUploadProgress;

        protected void LogUploadResult(LogType type, bool result, int errorCode)
        {
            OnLogUploadResult?.Invoke(type, result, errorCode);
        }

        protected void LogUploadProgress(LogType type, int progress)
        {
            OnLogUploadProgress?.Invoke(type, progress);
        }
    }

    public class LogUploadEventConverter : LogUploadEvents, ILogUploaderCallbacks
    {
        private readonly INemoServiceObserver observer;
        public LogUploadEventConverter(INemoServiceObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>
        /// The observer is called before the event, so an exception it throws keeps the event from
        /// firing. If the observer does not implement ILogUploaderCallbacks, the cast yields null
        /// and the call throws NullReferenceException.
        /// </summary>
        public void onLogUploadResult(LogType type, bool result, int errorCode)
        {
            (this.observer as ILogUploaderCallbacks).onLogUploadResult(type, result, errorCode);
            LogUploadResult(type, result, errorCode);
        }

        public void onLogUploadProgress(LogType type, int progress)
        {
            (this.observer as ILogUploaderCallbacks).onLogUploadProgress(type, progress);
            LogUploadProgress(type, progress);
        }
    }
}
