/*
 * Forwards recording commands for the current call to the Nemo service and runs two REST checks
 * whose results come back through callbacks. One lazily created instance is shared. Start, pause,
 * resume and stop each read the call index from CallService when invoked. The checks hand their
 * results to the dispatcher before the callback runs.
 */
using System;
using System.Reactive.Linq;
using log4net;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;

namespace FenmeVex.Service
{
    public class RecordingService
    {
        private static readonly ILog Log = LogManager.GetLogger("RecordingService");
        /// <summary>
        /// With its default thread-safe mode, Lazy&lt;T&gt; runs the private constructor once, on
        /// the first GetService call, and every later call gets that same instance.
        /// </summary>
        private static readonly Lazy<RecordingService> Lazy = 
            new Lazy<RecordingService>(() => new RecordingService());

        public static RecordingService GetService()
        {
            return Lazy.Value;
        }

        private RecordingService()
        {
            
        }

        public void RequestStartRecording(bool isLocal, string recordingUrl)
        {
            // The index is read fresh on each request, not cached, so a command goes to whichever
            // call is current when it is issued.
            var index = CallService.GetService().CallIndex;
            Log.Info(string.Format("-----------start recording, CallIndex:{0}", index));
            NemoServiceFactory.getNemoService().requestStartRecording(index, recordingUrl, isLocal);
        }

        public void RequestPauseRecording(string recordingUrl)
        {
            var index = CallService.GetService().CallIndex;
            Log.Info(string.Format("-----------pause recording, CallIndex:{0}", index));
            NemoServiceFactory.getNemoService().requestPauseRecording(index, recordingUrl);
        }

        public void RequestResumeRecoring(string recordingUrl)
        {
            var index = CallService.GetService().CallIndex;
            Log.Info(string.Format("-----------resume recording, CallIndex:{0}", index));
            NemoServiceFactory.getNemoService().requestResumeRecoring(index, recordingUrl);
        }

        public void RequestStopRecording(string recordingUrl)
        {
            Log.Info("---------- stop recroding");
            var index = CallService.GetService().CallIndex;
            NemoServiceFactory.getNemoService().requestStopRecording(index, recordingUrl);
        }

        public void CheckRecordAuth(string conferenceNo, Action<RecordAuthor, RestAPIResults> action)
        {
            NemoServiceFactory.getNemoService()
                .MeetingAPI()
                .CheckRecordAuth(conferenceNo)
                .ObserveOnDispatcher()
                .SubscribeOnDispatcher()
                .XySubscribe(res =>
                {
                    // Only a successful response reaches the callback; on failure the caller gets
                    // no callback, and this log line is the only trace.
                    if (res.IsNoError())
                    {
                        action?.Invoke(res.Data, res.Code);
                    }
                    else
                    {
                        Log.Info(string.Format("CheckRecordAuth RestApi Failed, errCode:{0}", res.Code));
                    }
                });
        }

        public void CheckRecordChargeStorage(string recordUrl, Action<ChargeStorage, RestAPIResults> action)
        {
            NemoServiceFactory.getNemoService()
                .MeetingAPI()
                .CheckRecordChargeStorage(recordUrl)
                .ObserveOnDispatcher()
                .SubscribeOnDispatcher()
                .XySubscribe(res =>
                {
                    // On an error the response body is parsed as an exception response and wrapped
                    // in a new ChargeStorage, so the callback still receives a storage object;
                    // owner and APIExecption stay null if errObj is null.
                    if (!res.IsNoError())
                    {
                        var storage = new ChargeStorage();
                        var errObj = (RestAPIExecptionResponse)JsonUtil.toObject(res.ErrorDataBuf, typeof(RestAPIExecptionResponse));
                        storage.owner = errObj?.developerMessage;
                        storage.APIExecption = errObj;
                        res.Data = storage;
                    }
                    // Unlike CheckRecordAuth, this runs for both success and failure, so callers
                    // must check the result code to tell them apart.
                    action?.Invoke(res.Data, res.Code);
                });
        }
    }
}
