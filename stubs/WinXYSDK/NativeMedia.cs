// Stands in for the native media SDK's managed wrapper (WinXYSDK): NativeMedia (devices, capture, render) and its
// render element VideoHWND. Plain stand-in: this machine has no media devices; it keeps the values set on it
// (volumes, mute flags, chosen devices, camera controls) and hands them back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace WinXYSDK
{
    public class NativeMedia
    {
        private static readonly NativeMedia sInstance = new NativeMedia();
        private INativeMediaCallbacks mCallbacks;
        private IntPtr[] mRenderPool = new IntPtr[0];
        private readonly Dictionary<MediaDevTypeManaged, string> mChosenDevs = new Dictionary<MediaDevTypeManaged, string>();
        private readonly Dictionary<string, int> mCameraValues = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> mCameraAuto = new Dictionary<string, bool>();
        private readonly Dictionary<VideoCaptureOrdinalManaged, bool[]> mFlipping = new Dictionary<VideoCaptureOrdinalManaged, bool[]>();
        private readonly Dictionary<VideoCaptureOrdinalManaged, VideoCaptureCapabilityManaged> mCapLimits = new Dictionary<VideoCaptureOrdinalManaged, VideoCaptureCapabilityManaged>();
        private readonly Dictionary<string, object> mElements = new Dictionary<string, object>();   // object: no WPF type is loaded before a render element is asked for
        private int mSpeakerVolume = 100;
        private bool mSpeakerMute;
        private bool mMicMute;
        private float mSpeakerScaler = 1.0f;
        private float mMicScaler = 1.0f;

        public static NativeMedia GetInstance() { return sInstance; }

        public bool Startup(INativeMediaCallbacks callbacks, bool enableAudio, int maxRecvVideo, bool hwEncoding, IconDataManaged iconData,
            SoftSysTypeManaged sysType, bool forceBaseRender)
        {
            mCallbacks = callbacks;
            mRenderPool = new IntPtr[Math.Max(maxRecvVideo, 0)];
            for (int i = 0; i < mRenderPool.Length; i++)
                mRenderPool[i] = new IntPtr(i + 1);
            return true;
        }

        public void Shutdown() { mCallbacks = null; }

        public bool IsIntelMediaSDKAvailable() { return false; }
        public IntPtr[] GetRenderPool() { return mRenderPool; }
        public IntPtr GetExStreamRender() { return IntPtr.Zero; }
        public IntPtr[] GetVAProcessorPool() { return null; }

        // devices: none on this machine; the chosen one is kept
        public MediaDevInfoManaged[] GetDevList(MediaDevTypeManaged type) { return new MediaDevInfoManaged[0]; }
        public DisplayDevInfoManaged[] GetDisplayDevList() { return new DisplayDevInfoManaged[0]; }
        public MonitorInfoManaged[] GetMonitorList() { return new MonitorInfoManaged[0]; }
        public AppInfoManaged[] GetTopLevelAppList() { return new AppInfoManaged[0]; }
        public AudioMeterInfoManaged[] GetRemoteAudioMeters() { return new AudioMeterInfoManaged[0]; }
        public AudioDeviceEventManaged GetAudioDeviceVolume(AudioDeviceTypeManaged type) { return null; }

        public void ChooseDev(ChooseDevParamManaged param)
        {
            mChosenDevs[param.devType] = param.symbolicLink;
        }

        public bool SetDefaultAudioPlaybackDevice(string symbolicLink)
        {
            mChosenDevs[MediaDevTypeManaged.AUDIO_RENDER] = symbolicLink;
            return true;
        }

        // volumes and mute flags
        public void SetSpeakerVolume(int volume) { mSpeakerVolume = volume; }
        public int GetSpeakerVolume() { return mSpeakerVolume; }
        public void SetSpeakerMute(bool mute) { mSpeakerMute = mute; }
        public void SetMicMute(bool mute) { mMicMute = mute; }
        public float GetSpeakerEndpointVolumeScaler() { return mSpeakerScaler; }
        public void SetSpeakerEndpointVolumeScaler(float level) { mSpeakerScaler = level; }
        public float GetMicEndpointVolumeScaler() { return mMicScaler; }
        public void SetMicEndpointVolumeScaler(float level) { mMicScaler = level; }
        public void SetMicEndpointVolume(float volumeDB) { }
        public int GetMicOutEnergy() { return 0; }
        public float GetCapturePeakMeter(AudioEndpointOrdinalManaged ordinal) { return 0f; }
        public float GetRenderPeakMeter() { return 0f; }

        // camera controls: no range is reported (no camera), values set are handed back
        public bool CameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, ref int minVal, ref int maxVal,
            ref int step, ref int defaultVal, ref bool supportAuto) { return false; }
        public bool CameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, ref int val, ref bool isAuto)
        {
            return GetValue("cc" + ordinal + prop, ref val, ref isAuto);
        }
        public bool CameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, int val, bool isAuto)
        {
            return SetValue("cc" + ordinal + prop, val, isAuto);
        }
        public bool CameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, ref int minVal, ref int maxVal,
            ref int step, ref int defaultVal, ref bool supportAuto) { return false; }
        public bool CameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, ref int val, ref bool isAuto)
        {
            return GetValue("pa" + ordinal + prop, ref val, ref isAuto);
        }
        public bool CameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, int val, bool isAuto)
        {
            return SetValue("pa" + ordinal + prop, val, isAuto);
        }

        private bool GetValue(string key, ref int val, ref bool isAuto)
        {
            if (!mCameraValues.TryGetValue(key, out int v))
                return false;
            val = v;
            isAuto = mCameraAuto[key];
            return true;
        }

        private bool SetValue(string key, int val, bool isAuto)
        {
            mCameraValues[key] = val;
            mCameraAuto[key] = isAuto;
            return true;
        }

        public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip)
        {
            mFlipping[ordinal] = new[] { bMirror, bFlip };
            return true;
        }

        public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip)
        {
            if (!mFlipping.TryGetValue(ordinal, out bool[] f))
                return false;
            bMirror = f[0];
            bFlip = f[1];
            return true;
        }

        public void SetCameraCapabilityLimit(VideoCaptureOrdinalManaged ordinal, VideoCaptureCapabilityManaged cap) { mCapLimits[ordinal] = cap; }

        public VideoCaptureCapabilityManaged GetMaxCameraCapability(VideoCaptureOrdinalManaged ordinal)
        {
            return mCapLimits.TryGetValue(ordinal, out VideoCaptureCapabilityManaged cap) ? cap : null;
        }

        // capture, render and sharing: nothing to do without media
        public void StartCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void StopCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping) { }
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged input) { }
        public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged input, XYLinkVGAFormatManaged fmt) { }
        public void SetVideoCaptureLatency(VideoCaptureOrdinalManaged ordinal, int latency) { }
        public void SetVideoPreprocessorParam(VideoCaptureOrdinalManaged ordinal, VideoPreprocessorNameManaged name, VideoPreprocessorParamManaged param) { }
        public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool show) { }
        public void SetAudioSpeakerPosition(string position) { }
        public void AudioRenderLimitSourceKey(int sourceKey, bool enable, bool isContent) { }
        public void AudioCaptureLimitSourceKey(int sourceKey, bool enable, bool isContent) { }
        public void ClearAudioRenderLimitSourceKey(bool isContent) { }
        public void ClearAudioCaptureLimitSourceKey(bool isContent) { }
        public void StartAudioRender(AudioEndpointOrdinalManaged ordinal) { }
        public void StopAudioRender(AudioEndpointOrdinalManaged ordinal) { }
        public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal) { }
        public void StartAudioCapture(AudioEndpointOrdinalManaged ordinal) { }
        public void StopAudioCapture(AudioEndpointOrdinalManaged ordinal) { }
        public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal) { }
        public void DisableAudioEffect(bool disable) { }
        public void EnableMicStatusEstimate(bool enable) { }
        public void SetActiveContent(bool isLocal) { }
        public void UpdateTextureInfo(BadgeInfoManaged info) { }
        public void SetLoopbackCaptureAsContent(bool enable) { }
        public void StartScreenCapture() { }
        public void StopScreenCapture() { }
        public void PauseScreenCapture() { }
        public void SetNotIgnoreCaptureWnd(IntPtr hwnd) { }
        public void EnableReionalCapture(bool enable) { }
        public void UpdateRegionalCaptureArea(Rectangle rc) { }
        public void EnableFluentMode(bool enable) { }
        public IntPtr GetAppSharingWnd() { return IntPtr.Zero; }
        public void SelectMonitorToShare(string monitorName) { }
        public void SelectMonitorByRect(Rectangle rect) { }
        public bool SelectAppWindowToShare(IntPtr hAppMain) { return true; }
        public void AppSharingIgnoreCoveredWindow(IntPtr hCoveredWnd, bool bIgnore) { }
        public void GetAppWindowVisibleArea(IntPtr hAppMain, ref Rectangle rect) { }
        public IntPtr GetAppTopmostWindow(IntPtr hAppMain) { return hAppMain; }
        public void EnabelExternalMediaInput(bool peopleVideo, bool peopleAudio, bool contentVideo, bool contentAudio) { }
        public bool InputExternalVideoData(ExternalVideoData data) { return true; }
        public bool InputExternalAudioData(ExternalAudioData data) { return true; }
        public void SetVideoBkColor(byte r, byte g, byte b) { }
        public void SetVideoCapturePaused(VideoCaptureOrdinalManaged ordinal, bool paused) { }
        public void StartPlayRing(string wavFile, int loopTimes) { }
        public void StopPlayRing() { }
        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool listen) { }
        public void AddVideoCapRequest(string sourceId, bool isContent, int width, int height, int framerate) { }
        public void RemoveVideoCapRequest(string sourceId, bool isContent) { }
        public void AddAudioCaptureStream(string sourceId, bool isContent, int sourceKey) { }
        public void RemoveAudioCaptureStream(string sourceId, bool isContent, int sourceKey) { }
        public void AddAudioRenderStream(string sourceId, bool isContent, int sourceKey) { }
        public void RemoveAduioRenderStream(string sourceId, bool isContent, int sourceKey) { }
        public void UpdateVideoStreams(VideoStreamInfoManaged[] streams) { }
        public void StartMediafileRendering() { }
        public void StopMediafileRendering() { }

        // render elements: one blank element per source, made when first asked for
        public FrameworkElement GetVideoElement(string sourceId) { return Element("src:" + sourceId); }
        public FrameworkElement GetVideoElement4Camera(VideoCaptureOrdinalManaged ordinal) { return Element("cam:" + ordinal); }
        public FrameworkElement GetVideoElement4MediaFile() { return Element("mediafile"); }
        public FrameworkElement GetVideoElement4ExStream() { return Element("exstream"); }
        public FrameworkElement GetVideoElement4LocalDuplicate() { return Element("localdup"); }

        private VideoHWND Element(string key)
        {
            if (!mElements.TryGetValue(key, out object element))
            {
                element = new VideoHWND();
                mElements[key] = element;
            }
            return (VideoHWND)element;
        }
    }

    // the SDK's video render element; the stand-in draws nothing and owns no window
    public class VideoHWND : Border
    {
        public IntPtr GetHwnd() { return IntPtr.Zero; }

        public void ResetParent()
        {
            if (Parent is Decorator decorator)
                decorator.Child = null;
            (Parent as Panel)?.Children.Remove(this);
        }

        public void PrintInfo() { }
    }
}
