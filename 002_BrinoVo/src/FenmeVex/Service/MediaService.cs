/*
 * Turns native media-device events into device choices and callbacks. Native change and error
 * events feed HandleMediaDevChanged and the error delegate, and the handler picks a new default
 * audio device, reports an arriving camera, or reports the first remaining camera after a removal,
 * then raises OnMediaDevChanged. Private delegates back Rx subscriptions whose handlers run on the
 * dispatcher current at subscription time, and disposing the returned handle detaches them. Audio
 * choices are also saved into DatabaseService settings.
 */
using System;
using WinXYSDK;
using VellaLix.Service;
using System.Linq;
using System.Reactive.Linq;
using VellaLix.Service.RestAPI.Rx;

namespace FenmeVex.Service
{
    class MediaService
    {
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger("MediaService");
        readonly static Lazy<MediaService> Lazy = new Lazy<MediaService>(() => new MediaService());

        public Action<MediaDevTypeManaged, MediaDevEventManaged> OnMediaDevChanged;
        private Action<MediaDevInfoManaged> onVideoCaptureDevNewArrived;
        private Action<MediaDevInfoManaged> onVideoCaptureDevRemoved;
        private Action<MediaDevInfoManaged> onAudioInDevChanged;
        private Action<MediaDevInfoManaged> onAudioOutDevChanged;
        private Action<MediaDevErrorParamManaged> onMediaDevError;

        public static MediaService GetService()
        {
            return Lazy.Value;
        }

        /// <summary>
        /// Event wiring happens once, when the singleton is first built; if the factory returns
        /// null at that point, no native device events reach this class.
        /// </summary>
        private MediaService()
        {
            RegisterEventHandler();
        }

        private void RegisterEventHandler()
        {
            var nemoService = NemoServiceFactory.getNemoService();
            if (nemoService != null)
            {
                nemoService.NativeMediaEvents().OnMediaDeviceChanged += HandleMediaDevChanged;
                // Error parameters are passed through unchanged to subscribers of
                // SubscribeMediaDevError.
                nemoService.NativeMediaEvents().OnMediaDeviceError += errParam => onMediaDevError?.Invoke(errParam);
            }
        }

        public IDisposable SubscribeVideoCaptureDevNewArrived(Action<MediaDevInfoManaged> action)
        {
            // FromEvent attaches to the private delegate on subscription and removes the handler
            // when the returned IDisposable is disposed, and ObserveOnDispatcher moves delivery
            // onto the dispatcher of the calling thread.
            return Observable.FromEvent<MediaDevInfoManaged>(ac => onVideoCaptureDevNewArrived += ac, rc => onVideoCaptureDevNewArrived -= rc)
               .ObserveOnDispatcher()
               .XySubscribe(action);
        }

        public IDisposable SubscribeVideoCaptureDevRemoved(Action<MediaDevInfoManaged> action)
        {
            return Observable.FromEvent<MediaDevInfoManaged>(ac => onVideoCaptureDevRemoved += ac, rc => onVideoCaptureDevRemoved -= rc)
               .ObserveOnDispatcher()
               .XySubscribe(action);
        }

        private void HandleMediaDevChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDevTypeManaged type = evtParam.devType;
            MediaDevEventManaged evt = evtParam.devEvent;
            Log.Info("onMediaDeviceChanged type: " + type + ", evt: " + evt);

            try
            {
                // Initialization events are ignored entirely, including OnMediaDevChanged.
                if (evtParam.devEvent != MediaDevEventManaged.MEDIA_DEV_EVENT_INITED)
                {
                    if (evtParam.devEvent == MediaDevEventManaged.MEDIA_DEV_EVENT_DEFAULT_CHANGED)
                    {
                        DefaultDeviceChangedIncall(evtParam);
                    }
                    // A new camera is looked up in a fresh capture list and reported. An empty
                    // list returns early, so OnMediaDevChanged is not raised for that event.
                    if (evtParam.devEvent == MediaDevEventManaged.MEDIA_DEV_EVENT_ADDED && evtParam.devType == MediaDevTypeManaged.MEDIA_DEV_VIDEO_CAPTURE)
                    {
                        MediaDevInfoManaged[] vidCaptrueDeviceList = VideoService.GetService().GetVideoCaptureDevList();
                        if (vidCaptrueDeviceList == null || vidCaptrueDeviceList.Length == 0)
                        {
                            Log.Info("DefaultDeviceChangedIncall vidCaptrueDeviceList is null");
                            return;
                        }
                        MediaDevInfoManaged arrivedInfo = VideoService.GetService().GetArrivedDeviceinfo(evtParam, vidCaptrueDeviceList);
                        onVideoCaptureDevNewArrived?.Invoke(arrivedInfo);
                    }

                    else if (evtParam.devEvent == MediaDevEventManaged.MEDIA_DEV_EVENT_REMOVED && evtParam.devType == MediaDevTypeManaged.MEDIA_DEV_VIDEO_CAPTURE)
                    {
                        MediaDevInfoManaged[] vidCaptureDevicelist = VideoService.GetService().GetVideoCaptureDevList();
                        ChooseDevParamManaged vidDevParam = new ChooseDevParamManaged();
                        if (vidCaptureDevicelist == null || vidCaptureDevicelist.Length == 0)
                        {
                            //if no device is left than do not do anything.
                            return;
                        }
                        //probably the current in use device was removed or a device which not in use was removed
                        if (!DatabaseService.GetService().AppSettingsInfo.videoInID.Equals(vidCaptureDevicelist.First().symbolicLink))
                        {
                            onVideoCaptureDevRemoved?.Invoke(vidCaptureDevicelist.First());
                        }
                    }
                    // Raised for every non-initialization event that reaches this point, after the
                    // specific handling above.
                    OnMediaDevChanged?.Invoke(type, evt);
                }
            }
            catch (Exception)
            {
                // Any exception from the handling is logged with only the type and event and is
                // not rethrown.
                Log.Error("onMediaDeviceChanged type: " + type + ", evt: " + evt);
            }
        }

        /// <summary>
        /// For a default-device change, selects the first device flagged with the communications
        /// role, saves its symbolicLink in the app settings, applies it and notifies subscribers;
        /// video device types are not handled here.
        /// </summary>
        private void DefaultDeviceChangedIncall(MediaDevEventParamManaged evtParam)
        {
            Log.Info(string.Format("DefaultDeviceChangedIncall evtParam.devEvent:{0}  evtParam.devType:{1}", evtParam.devEvent, evtParam.devType));
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            if (evtParam.devType == MediaDevTypeManaged.MEDIA_DEV_AUDIO_CAPTURE)
            {
                MediaDevInfoManaged[] audioInDeviceList = AudioService.GetService().GetAudioCaptureDevList();
                // An empty list returns without changing the settings.
                if (audioInDeviceList.Length == 0)
                {
                    Log.Info("DefaultDeviceChangedIncall audioInDeviceList is null");
                    return;
                }
                for (int i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole == true)
                    {
                        DatabaseService.GetService().AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                        param.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_CAPTURE;
                        param.symbolicLink = DatabaseService.GetService().AppSettingsInfo.audioInID;
                        AudioService.GetService().ChooseAudioDev(param);
                        onAudioInDevChanged?.Invoke(audioInDeviceList[i]);
                        break;
                    }
                }
            }
            else if (evtParam.devType == MediaDevTypeManaged.MEDIA_DEV_AUDIO_RENDER)
            {
                MediaDevInfoManaged[] audioOutDeviceList = AudioService.GetService().GetAudioRenderDevList();
                if (audioOutDeviceList.Length == 0)
                {
                    Log.Info("DefaultDeviceChangedIncall audioOutDeviceList is null");
                    return;
                }
                for (int i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole == true)
                    {
                        // If the communications-role render device is HDMI, the search ends and
                        // the current output stays as it was.
                        if (audioOutDeviceList[i].audioDevInfo.bHdmi == true)
                        {
                            break;
                        }
                        DatabaseService.GetService().AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                        param.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_RENDER;
                        param.symbolicLink = DatabaseService.GetService().AppSettingsInfo.audioOutID;
                        AudioService.GetService().ChooseAudioDev(param);
                        onAudioOutDevChanged?.Invoke(audioOutDeviceList[i]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the camera subscriptions, for the audio input chosen in
        /// DefaultDeviceChangedIncall.
        /// </summary>
        public IDisposable SubscribeAudioInDevChanged(Action<MediaDevInfoManaged> action)
        {
            return Observable.FromEvent<MediaDevInfoManaged>(ac => onAudioInDevChanged += ac, rc => onAudioInDevChanged -= rc)
               .ObserveOnDispatcher()
               .XySubscribe(action);
        }

        public IDisposable SubscribeAudioOutDevChanged(Action<MediaDevInfoManaged> action)
        {
            return Observable.FromEvent<MediaDevInfoManaged>(ac => onAudioOutDevChanged += ac, rc => onAudioOutDevChanged -= rc)
               .ObserveOnDispatcher()
               .XySubscribe(action);
        }

        /// <summary>
        /// Delivers the native error parameters forwarded by RegisterEventHandler.
        /// </summary>
        public IDisposable SubscribeMediaDevError(Action<MediaDevErrorParamManaged> action)
        {
            return Observable.FromEvent<MediaDevErrorParamManaged>(ac => onMediaDevError += ac, rc => onMediaDevError -= rc)
               .ObserveOnDispatcher()
               .XySubscribe(action);
        }
    }
}
