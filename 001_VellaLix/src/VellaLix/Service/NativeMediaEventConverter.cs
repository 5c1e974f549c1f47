/*
 * Fans native media device callbacks out to two audiences: the C# events declared on
 * NativeMediaEvents, and the INemoServiceObserver given to the converter, cast to
 * INativeMediaCallbacks. Most interface methods raise the matching base event first and then call
 * the observer with the same arguments. Audio device reset and volume change take a two-step path
 * instead: the interface method raises only a service event, and the matching ToEvent method must
 * be called to reach the base event and the observer. The observer is kept for the converter's
 * lifetime and is not checked for null.
 */
using System;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// Each event is paired with a protected raiser for derived classes to call. The
    /// null-conditional invoke makes a raise with no subscribers a no-op, and handlers run
    /// synchronously on the calling thread in subscription order.
    /// </summary>
    public class NativeMediaEvents
    {
        public event Action<AudioClientEventManaged, AudioDeviceTypeManaged, AudioEndpointOrdinalManaged, bool> OnAudioClientEvent;
        protected void AudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {
            OnAudioClientEvent?.Invoke(evt, audioDevtype, ordinal, isLoopbackCap);
        }

        public event Action<AudioDeviceTypeManaged, AudioDeviceParamManaged> OnAudioDeviceReset;
        protected void AudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            OnAudioDeviceReset?.Invoke(type, param);
        }

        public event Action<AudioDeviceTypeManaged, bool> OnAudioVolumeChanged;
        protected void AudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            OnAudioVolumeChanged?.Invoke(type, changedBySelf);
        }

        public event Action<MediaDevEventParamManaged> OnMediaDeviceChanged;
        protected void MediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            OnMediaDeviceChanged?.Invoke(evtParam);
        }

        public event Action<bool> OnCameraCardHasContent;
        protected void CameraCardHasContent(bool hasContent)
        {
            OnCameraCardHasContent?.Invoke(hasContent);
        }

        public event Action<MediaDevErrorParamManaged> OnMediaDeviceError;
        protected void MediaDeviceError(MediaDevErrorParamManaged errorParam)
        {
            OnMediaDeviceError?.Invoke(errorParam);
        }

        public event Action<MicConnectionStatusManaged> OnMicConnectionStatusChanged;
        protected void MicConnectionStatusChanged(MicConnectionStatusManaged status)
        {
            OnMicConnectionStatusChanged?.Invoke(status);
        }

        public event Action<VideoCaptureDevEventManaged, VideoCaptureDevEventParamManaged> OnVideoCaptureEvent;
        protected void VideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            OnVideoCaptureEvent?.Invoke(evt, param);
        }

        public event Action<bool, bool, bool> OnAppWindowCaptureStateEvent;
        protected void AppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            OnAppWindowCaptureStateEvent?.Invoke(isClosed, isOccluded, isPaused);
        }
    }

    /// <summary>
    /// Each forwarding method casts the observer to INativeMediaCallbacks at call time. If the
    /// observer does not implement that interface, the cast yields null and the call throws
    /// NullReferenceException after base-event subscribers have already been notified.
    /// </summary>
    public class NativeMediaEventConverter : NativeMediaEvents, INativeMediaCallbacks
    {
        private readonly INemoServiceObserver observer;
        public NativeMediaEventConverter(INemoServiceObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>
        /// Raised by onAudioDeviceReset instead of OnAudioDeviceReset, so a reset reported through
        /// the interface reaches only handlers of this event until AudioDeviceResetToEvent is
        /// called.
        /// </summary>
        public event Action<AudioDeviceTypeManaged, AudioDeviceParamManaged> AudioDeviceResetServiceEvent;
        /// <summary>
        /// Second step of a reset: raises OnAudioDeviceReset, then calls the observer's
        /// onAudioDeviceReset rather than this class's own, so this method does not raise
        /// AudioDeviceResetServiceEvent again.
        /// </summary>
        public void AudioDeviceResetToEvent(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            AudioDeviceReset(type, param);
            (this.observer as INativeMediaCallbacks).onAudioDeviceReset(type, param);
        }

        public void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            AudioDeviceResetServiceEvent?.Invoke(type, param);
        }

        /// <summary>
        /// Same split as the reset path: onAudioVolumeChanged only raises this event, while
        /// AudioVolumeChangedToEvent raises OnAudioVolumeChanged and then notifies the observer.
        /// </summary>
        public event Action<AudioDeviceTypeManaged, bool> AudioVolumeChangedServiceEvent;
        public void AudioVolumeChangedToEvent(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            AudioVolumeChanged(type, changedBySelf);
            (this.observer as INativeMediaCallbacks).onAudioVolumeChanged(type, changedBySelf);
        }

        public void onAudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            AudioVolumeChangedServiceEvent?.Invoke(type, changedBySelf);
        }

        /// <summary>
        /// Pass-through callbacks like this one deliver to local subscribers before the observer,
        /// so a throwing handler stops the observer from being told.
        /// </summary>
        public void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {
            AudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
            (this.observer as INativeMediaCallbacks).onAudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
        }

        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDeviceChanged(evtParam);
            (this.observer as INativeMediaCallbacks).onMediaDeviceChanged(evtParam);
        }

        public void onCameraCardHasContent(bool hasContent)
        {
            CameraCardHasContent(hasContent);
            (this.observer as INativeMediaCallbacks).onCameraCardHasContent(hasContent);
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
            MediaDeviceError(errParam);
            (this.observer as INativeMediaCallbacks).onMediaDeviceError(errParam);
        }

        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            MicConnectionStatusChanged(statusParam);
            (this.observer as INativeMediaCallbacks).onMicConnectionStatusChanged(statusParam);
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            VideoCaptureEvent(evt, param);
            (this.observer as INativeMediaCallbacks).onVideoCaptureEvent(evt, param);
        }

        /// <summary>
        /// Named with a capital O, like the interface member it implements and the observer method
        /// it calls. It raises OnAppWindowCaptureStateEvent before forwarding.
        /// </summary>
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            AppWindowCaptureState(isClosed, isOccluded, isPaused);
            (this.observer as INativeMediaCallbacks).OnAppWindowCaptureState(isClosed, isOccluded, isPaused);
        }
    }
}
