/*
 * Acts as the one façade between the UI and the conferencing stack. The constructor builds the
 * database, REST, log-upload, whiteboard, annotation and access managers, the native SDK and the
 * native media engine, and most public methods then pass straight through to one of them. It is
 * also the callback target of both native layers, and it turns their callbacks into UI events
 * through the converter objects that the accessor methods at the end hand out. Call signaling
 * passes through here in both directions: the SDK's outgoing messages go to the access manager,
 * and received messages come back in through notifyCallMsgReceived. The REST provision is the
 * shared configuration, and methods that change it finish with updateConfig, which pushes the
 * whole provision JSON into the SDK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Newtonsoft.Json;
using VellaLix.Utils.Common;
using VellaLix.Module.Log;
using VellaLix.Utils;
using WebSocket4Net;
using System.Runtime.InteropServices;
using VellaLix.Module;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils.http;
using WinXYSDK;
using UdpConn = System.UInt32;
using System.Timers;

namespace VellaLix.Service
{
  /// <summary>
  /// Besides the service interface it implements the SDK and native-media callback interfaces, so
  /// the public "on..." methods below are entry points called by those native layers rather than by
  /// the UI. Most of them forward to one of the event converters, and some first adjust native
  /// media or REST state.
  /// </summary>
  internal class NemoServiceImpl : INemoService, IWinXYSDKCallbacks, INativeMediaCallbacks
  {
    /// <summary>
    /// REST facade shared by nearly every manager built in the constructor; it also owns the
    /// Provision object whose JSON updateConfig pushes into the SDK.
    /// </summary>
    private VellaLix.Module.RestAPI.RestAPI mRestAPI;
    private AccessMgr mAccessMgr;
    private readonly AccessEventConverter accessEventConverter;
    private WinXYSDK.WinXYSDK mXYSDK;
    private readonly WinXYSDKEventConverter sdkEventConverter;
    /// <summary>
    /// Given to the access manager at construction; restUploadLog and restUploadAudioEnhancement
    /// drive it directly, and restNemoRoomlogin writes its mDeviceType.
    /// </summary>
    private LogUploader mLogMgr;
    private readonly LogUploadEventConverter logUploadEventConverter;
    private NativeMedia mNativeMedia;
    private readonly NativeMediaEventConverter nativeMediaEventConverter;
    private IDatabaseMgr mDbMgr;
    private INemoServiceObserver mUIObserver;
    private WhiteboardMgr mWhiteboardMgr;
    private readonly WhiteboardEventConverter whiteboardEventConverter;
    private AnnotationMgr mAnnotationMgr;
    private readonly AnnotationEventConverter annotationEventConverter;
    /// <summary>
    /// Bitmask of audio features that is always sent whole, together with domain 1u and
    /// mAudioInitDelay. setAudioFeatures seeds it, enableAGC and enbaleEchoSuppressDT flip single
    /// bits, and each change resends the full value, so a toggle keeps every other bit.
    /// </summary>
    private uint mAudioFeatures = 0;
    /// <summary>
    /// Third argument of every setAudioFeatures call built from mAudioFeatures; setAudioInitDelay
    /// changes it and resends the current feature mask with it.
    /// </summary>
    private int mAudioInitDelay = 0;
    /// <summary>
    /// Captured once from the SDK in the constructor and used both times a push-server URI has to
    /// be derived: in accessServerConnect and in the reconnect after a call ends.
    /// </summary>
    private String mSigVersion = "";
    /// <summary>
    /// The last URL given to accessServerConnect, including null. When a call ends with the
    /// reconnect reason, a non-null value here is used in place of the REST-derived push-server
    /// URI.
    /// </summary>
    private System.Uri mExternalWSUrl = null;
    /// <summary>
    /// Audio configuration JSON received through setDeviceConfig. An empty string makes
    /// SetAudioConfig start from a default AudioConfig object instead of deserializing.
    /// </summary>
    private String mAudioConfig = string.Empty;
    private bool mIsAoniAudioCapture = false;//是否是傲尼耳机
    private WinDeviceType mWinDeviceType = WinDeviceType.PC_CLIENT;//新添加一个字段用来查看当前运行机器的类型，用以区分各个机器能力上的拆别，主要针对bruce设备
    /// <summary>
    /// Holds -1 until startCall generates an index or an established-call callback reports one;
    /// both write to it.
    /// </summary>
    private int mCallIndex = -1;
    /// <summary>
    /// True between startWhiteboard and stopWhiteboard, and passed to the whiteboard manager on
    /// every whiteboard state callback so it can tell a board opened here from one opened by a
    /// remote party.
    /// </summary>
    private bool mWhiteboardOpenBySelf = false;

    /// <summary>
    /// Becomes true only at the very end of shutdown, after every manager's shutdown call has
    /// returned.
    /// </summary>
    public bool IsShutdown { get; private set; }=false;
    /// <summary>
    /// Camera ordinal treated as the main video source. SelectVideoInput changes it for VIDEO_MAIN,
    /// and ChooseMediaDev and UpdatePeopleVideoMaxCapture compare against or query it.
    /// </summary>
    VideoCaptureOrdinalManaged mPeopleCameraOrdinal = VideoCaptureOrdinalManaged.VID_CAP_ORD_1;
    private static log4net.ILog mLogger = log4net.LogManager.GetLogger(typeof(NemoServiceImpl).Name);
    /// <summary>
    /// The order of construction matters: each event converter is created before the manager or
    /// native layer that receives it, and the SDK must exist before audio features, layout and
    /// codec settings are applied to it. A maxRecvVideoStreams of 0 or less leaves the provision's
    /// receive limit as it is.
    /// </summary>
    public NemoServiceImpl(INemoServiceObserver nemoObServer, String appDataPath, bool bDevEnv, WinDeviceType winClientType, int maxRecvVideoStreams = 0, bool useHwCodec = true, bool forceBaseRender = false)
    {
      mWinDeviceType = winClientType;
     
      mUIObserver = nemoObServer;
      // APPSDK builds a FakeDatabase instead of the on-disk DatabaseMgr; every db* method below
      // goes through whichever one was chosen here.
      if(WinDeviceType.APPSDK == winClientType)
          mDbMgr = new FakeDatabase();
      else
          mDbMgr = new DatabaseMgr(mUIObserver, appDataPath);
      // Runs before the REST facade and the managers are built, so the HTTP server-auth callback
      // is in place before any of them can make a request.
      HttpConnector.initServerAuthCallback();

      //rest
      mRestAPI = new VellaLix.Module.RestAPI.RestAPI(mUIObserver, mDbMgr, winClientType);
      
      //loguploader
      logUploadEventConverter = new LogUploadEventConverter(mUIObserver);
      // The log uploader is built before the access manager because AccessMgr takes it as a
      // constructor argument.
      mLogMgr = new VellaLix.Module.Log.LogUploader(mRestAPI, logUploadEventConverter, appDataPath, winClientType);

      whiteboardEventConverter = new WhiteboardEventConverter(mUIObserver);
      
      mWhiteboardMgr = new WhiteboardMgr(mRestAPI, whiteboardEventConverter,winClientType, "");
      annotationEventConverter = new AnnotationEventConverter(mUIObserver);
      
      mAnnotationMgr = new AnnotationMgr(mRestAPI, annotationEventConverter,winClientType);
      //access
     
      accessEventConverter = new AccessEventConverter(mUIObserver);
      // Needs the REST facade, log uploader, database and its converter, so it is built last among
      // the managers.
      mAccessMgr = new AccessMgr(mRestAPI, mLogMgr, mDbMgr, accessEventConverter, winClientType);
      WinXYSDKParamManaged param = new WinXYSDKParamManaged();
      // APPSDK writes SDK logs straight into appDataPath, while every other device type uses a
      // "log" subfolder, e.g. "C:\data" becomes "C:\data\log".
      if(winClientType == WinDeviceType.APPSDK) {
          param.logpath = appDataPath;
      } else {
          param.logpath = appDataPath + "\\log";
      }
      param.logLevel = 3;
      // The chosen sysType is stored as an int in param and cast back later for
      // NativeMedia.Startup, so both native layers get the same system type: BRUCE maps to
      // SOFT_MC, APPSDK to SOFT_SDK, everything else to SOFT_NEMO.
      switch(winClientType) {
        case WinDeviceType.BRUCE:
            param.sysType = (int)SoftSysTypeManaged.SOFT_MC;
            break;
        case WinDeviceType.APPSDK:
            param.sysType = (int)SoftSysTypeManaged.SOFT_SDK;
            break;
        default:
            param.sysType = (int)SoftSysTypeManaged.SOFT_NEMO;
            break;
      }
      // Only the dispatcher and assistant clients report their own machine type string; all other
      // device types, BRUCE and APPSDK included, report "PC".
      if(winClientType == WinDeviceType.DISPATCHER_CLIENT) {
          param.nemoMachineType = "WinDispatcherClient";
      } else if( winClientType == WinDeviceType.PC_ASSISTANT) {//匹配助理客户端
          param.nemoMachineType = "WinAssistantClient";
      } else {
          param.nemoMachineType = "PC";
      }
      param.deviceModel = "PC";
      param.osVersion = Environment.OSVersion.VersionString;
      param.swVersion = VersionUtil.getSoftwareVersion();
      param.hwVersion = "PC";
      param.mpDebugFodler = appDataPath;
      param.mpDebugMask = 0;
      param.recordingStorageFolder = ".";
      param.sdkFolder = ".";
      // Assigned before the SDK is created with this object as its callback target, so the
      // converter field that the callbacks forward to is already set.
      sdkEventConverter = new WinXYSDKEventConverter(mUIObserver);
      mXYSDK = new WinXYSDK.WinXYSDK(param, this, new LoggerDelegate(SdkLog.log));
      // Read once here and reused for every push-server URI; getSigVersion below asks the SDK
      // again each time it is called.
      mSigVersion = (mXYSDK.getSigVersion());
      mXYSDK.setContentSupport(false);     
      mXYSDK.setAudioLpbSupported(true);
      mXYSDK.setDualStreamSupport(true);
      // Peak metering is switched on only for APPSDK at startup; other device types can switch it
      // on later through setAudioPeakMeterEnabled.
      if(winClientType == WinDeviceType.APPSDK) {
          mXYSDK.setAudioPeakMeterEnabled(true);
      }
      mXYSDK.setAudioConfigPath(appDataPath);
      if(winClientType == WinDeviceType.BRUCE) {
          mXYSDK.setAELoggingFolder("d:\\");
      }
      // Called only after mXYSDK exists because it sends the initial feature mask to the SDK right
      // away.
      setAudioFeatures();
      
      mNativeMedia = NativeMedia.GetInstance();

      // Clamps a positive request to at most 56 before it goes into the provision, e.g. 80 becomes
      // 56 and 9 stays 9. The provision value is then passed to NativeMedia.Startup and later
      // checked by customLayout.
      if (maxRecvVideoStreams > 0)
      {
          if (maxRecvVideoStreams > 56)
                maxRecvVideoStreams = 56;
          mRestAPI.getProvision().maxRecvVideo = maxRecvVideoStreams;
      }
      // Hardware encoding is used only when the native media layer reports Intel Media SDK support
      // and the caller allowed it through useHwCodec.
      bool bHwEncoding = mNativeMedia.IsIntelMediaSDKAvailable() & useHwCodec;
      mLogger.Info(String.Format("hwEncoding: {0}, useHwCodec: {1}",bHwEncoding, useHwCodec));

      //Icon 
            IconDataManaged iconData = null;

      //native media
      nativeMediaEventConverter = new NativeMediaEventConverter(mUIObserver);
      // Startup receives this object as its callback target, the possibly clamped receive limit,
      // the hardware-encoding decision and the same system type given to the SDK.
      bool mediaInited = mNativeMedia.Startup(this, true, mRestAPI.getProvision().maxRecvVideo, bHwEncoding, iconData, (SoftSysTypeManaged)param.sysType, forceBaseRender);

      if (iconData != null && iconData.data != IntPtr.Zero) 
          Marshal.FreeHGlobal(iconData.data);

      //set layout 
      LayoutModeManaged layoutMode = LayoutModeManaged.NORMAL;
      // Each render handle from native media is wrapped in a layout resource whose viewId is the
      // handle, and the full set goes to the SDK as its layout pool, so the pool size is the
      // number of views the SDK can fill.
      IntPtr[] renderPool = mNativeMedia.GetRenderPool();
      UILayoutResourceManaged[] res = new UILayoutResourceManaged[renderPool.Length];
      for (int i = 0; i < renderPool.Length; i++)
      {
          UILayoutResourceManaged uiRes = new UILayoutResourceManaged();
          uiRes.viewId = renderPool[i];
          res[i] = uiRes;
      }

      mXYSDK.setLayoutConfig(layoutMode, res);

      //non-content stream
      if (winClientType == WinDeviceType.BRUCE) {
          // Only BRUCE wires a separate render target for the extra, non-content stream into the
          // SDK.
          IntPtr exStreamRender = mNativeMedia.GetExStreamRender();
          mXYSDK.setExStreamUIResource(exStreamRender);
      }

      //setVA Processor pool
      IntPtr[] processorPool = mNativeMedia.GetVAProcessorPool();
      // A null processor pool skips this step and leaves the SDK's encoder processors unset.
      if (processorPool != null)
      {
          mXYSDK.setVAProcessor4Encoder(processorPool);
      }

      // Matches the bHwEncoding decision, so the SDK's codec framework is switched to MSDK only
      // when native media was started with hardware encoding.
      if (bHwEncoding)
      {
          mXYSDK.setVideoCodecFramework(HWCodecFrameworkManaged.MSDK);
      }
    }

    ~NemoServiceImpl()
    {
    }

    public void setAudioMusicMode(bool musicModeEnabled) {
        mXYSDK.setAudioMusicMode(musicModeEnabled);
    }

    private void enableAEStreamAliNew(bool enable)
    {
    }
    //feature 
    public void setAudioInitDelay(int delay)
    {
        // Keeps the delay in the field so later feature toggles resend it, then resends the
        // current mask at once with domain 1u.
        mAudioInitDelay = delay;
        mXYSDK.setAudioFeatures(1u, mAudioFeatures, (uint)mAudioInitDelay);
    }
    public void enableAGC(bool enable)
    {
        // Sets or clears the bit worth 2 in the stored mask and resends it. With the non-BRUCE
        // seed 974, enabling leaves 974 because that bit is already set, and disabling gives 972.
        if (enable)
        {
            mAudioFeatures |= 2u;
        }
        else
        {
            mAudioFeatures = mAudioFeatures & ~2u;
        }
        mXYSDK.setAudioFeatures(1u, mAudioFeatures, (uint)mAudioInitDelay);
		 
    }
    public void enbaleEchoSuppressDT(bool enable)
    {
        // Sets or clears the bit worth 65536 and resends the mask, e.g. 974 becomes 66510 when
        // enabled and goes back to 974 when disabled.
        if (enable)
        {
            mAudioFeatures |= 65536u;
        }
        else
        {
            mAudioFeatures = mAudioFeatures & ~65536u;
        }
        mXYSDK.setAudioFeatures(1u, mAudioFeatures, (uint)mAudioInitDelay);
    }
   
    public void EnableCurrentSpeakers(bool enabled)
    {
        // The bool is written as a quoted string from bool.ToString, so the SDK receives
        // {"uiNeedSpeakers":"True"} or {"uiNeedSpeakers":"False"}, not a JSON boolean.
        string json = "{\"uiNeedSpeakers\":\"" + enabled.ToString() + "\"}";
        mXYSDK.setConfig(json);
    }
   public void EnableLocalAs(bool enabled)
   {
       // Same quoted-string form as EnableCurrentSpeakers, e.g. {"enableLocalAS":"True"}.
       string json = "{\"enableLocalAS\":\"" + enabled.ToString() + "\"}";
       mXYSDK.setConfig(json);
    }
    public void setMicDataByAEEnabled(bool enabled)
    {
        mXYSDK.setMicDataByAEEnabled(enabled);
    }

    public void setAudioDeviceSources(List<AudioDeviceSourceManaged> devSource, bool isContent) {
        // The list is copied into an array for the SDK call; isContent selects which stream,
        // content or people, the sources belong to.
        mXYSDK.setAudioDeviceSources(devSource.ToArray(), isContent);
    }
    /// <summary>
    /// Seeds the mask by device type, 1870 for BRUCE and 974 otherwise, replacing any bits set
    /// earlier. It is called once from the constructor, so later toggles start from this seed.
    /// </summary>
    private void setAudioFeatures()
    {
        if (mWinDeviceType == WinDeviceType.BRUCE)
        {
            mAudioFeatures = 1870u;
        }
        else
        {
            mAudioFeatures = 974u;
        }
        mXYSDK.setAudioFeatures(1u, mAudioFeatures, (uint)mAudioInitDelay);
    }

    public void setMicFixedGain(int gain)
    {
        // Clamps the gain to the range -20 to 20 before sending it, e.g. 35 becomes 20, -27
        // becomes -20 and 6 is sent unchanged.
        gain = (gain > 20) ? 20 : ((gain < -20) ? -20 : gain);
        mXYSDK.setMicFixedGain(gain);
        
    }
    private void enableBestMicSelect(bool isEnable)
    {
        {
            mLogger.Info($"---UI--- isEnable: {isEnable}");
            // Disabled means MAP_NULL and enabled means MAP_RANDOM; the parameter is always -1.
            // setDeviceConfig calls this only for device types other than PC_CLIENT.
            MicArrayProcessManaged processingMode = MicArrayProcessManaged.MAP_NULL;
            int param = -1;
            if (isEnable) processingMode = MicArrayProcessManaged.MAP_RANDOM;
            mXYSDK.setMicArrayProcess(processingMode, param);
        }
    }
    public void setMicArrayProcess(MicArrayProcessManaged processingMode, int param)
    {
        mXYSDK.setMicArrayProcess(processingMode, param);
    }
    public void setFilterBankDelayMode(uint mode)
    {
        mXYSDK.setFilterBankDelayMode(mode);
    }

    public bool cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
    {
        return mNativeMedia.CameraControl_GetRange(ordinal, camCtrlProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
    }

    public bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto)
    {
        return mNativeMedia.CameraControl_GetValue(ordinal, camCtrlProperty, ref val, ref isAuto);
    }

    public bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto)
    {
        return mNativeMedia.CameraControl_SetValue(ordinal, camCtrlProperty, val, isAuto);
    }

    public void setAudioInDRCParam(int gain)
    {
      mXYSDK.setAudioInDRCParam(gain);
    }

    public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip)
    {
      return mNativeMedia.CameraControl_SetFlipping(ordinal, bMirror, bFlip);
    }

    public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip)
    {
        return mNativeMedia.CameraControl_GetFlipping(ordinal, ref bMirror, ref bFlip);
    }

    public bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
    {
        return mNativeMedia.CameraVideoProcAmp_GetRange(ordinal, procAmpProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
    }

    public bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto)
    {
        return mNativeMedia.CameraVideoProcAmp_GetValue(ordinal, procAmpProperty, ref val, ref isAuto);
    }

    public bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto)
    {
        return mNativeMedia.CameraVideoProcAmp_SetValue(ordinal, procAmpProperty, val, isAuto);
    }
    public void enableAEDumper(String path, uint capacityInMB)
    {
        mXYSDK.enableAEDumper(path, capacityInMB);
    }

    public void disableAEDumper()
    {
        mXYSDK.disableAEDumper();

    }

    public void markAEDumper()
    {
        mXYSDK.markAEDumper();
    }

    public void enableAudioDecisionDump(bool enabled, bool enableTerminalLifeCycleLoop = false)
    {
        mXYSDK.enableAudioDecisionDump(enabled, enableTerminalLifeCycleLoop);
    }
    public void setMediaDumpMask(uint dumpMask)
    {
        mXYSDK.setMediaDumpMask(dumpMask);
    }
    //
    public void SetVideoMute(int callIndex, bool bMute)
    {
        
        mLogger.Info(String.Format("---UI--- SetVideoMute bMute is : {0}", bMute));
        mXYSDK.mute(callIndex, MediaMuteTypeManaged.VIDEO, bMute);
    }

    public void StartCamera(VideoCaptureOrdinalManaged ordinal)
    {
        mLogger.Info("---UI---StartCamera:" + ordinal);
        mNativeMedia.StartCamera(ordinal);
    }

    public void StopCamera(VideoCaptureOrdinalManaged ordinal)
    {
        mNativeMedia.StopCamera(ordinal);
    }

    public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
    {
        mNativeMedia.SetLocalPreviewFlipping(ordinal, flipping);
    }

    public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput)
    {
        mNativeMedia.SelectVideoInput(streamType, videoInput);

        // Only a change of the main stream's input moves the people-camera ordinal and recomputes
        // the advertised capture limits; content inputs leave both alone.
        if (streamType == VideoStreamTypeManaged.VIDEO_MAIN)
        {
            this.mPeopleCameraOrdinal = videoInput;
            UpdatePeopleVideoMaxCapture();
        }
    }

    public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged videoInput, XYLinkVGAFormatManaged fmt)
    {
        mNativeMedia.SetXYLinkVGA_DVIFormat(videoInput, fmt);
    }
    public void SetCameraCapabilityLimit(VideoCaptureOrdinalManaged ordinal, VideoCaptureCapabilityManaged cap)
    {
        mNativeMedia.SetCameraCapabilityLimit(ordinal, cap);
    }

    public VideoCaptureCapabilityManaged GetMaxCameraCapability(VideoCaptureOrdinalManaged ordinal)
    {
        return mNativeMedia.GetMaxCameraCapability(ordinal);
    }
    public void SetVideoCaptureLatency(VideoCaptureOrdinalManaged ordinal, int latency)
    {
        mNativeMedia.SetVideoCaptureLatency(ordinal, latency);
    }

    public void SetVideoPreprocessorParam(VideoCaptureOrdinalManaged ordinal, VideoPreprocessorNameManaged name, VideoPreprocessorParamManaged param)
    {
        mNativeMedia.SetVideoPreprocessorParam(ordinal, name, param);
    }


    public void SetSpeakerVolume(int volume)
    {
        mLogger.Debug(String.Format("---UI--- SetSpeakerVolume value is : {0}", volume));

        mNativeMedia.SetSpeakerVolume(volume);
    }

    public void SetSpeakerMute(bool bMute)
    {
        mNativeMedia.SetSpeakerMute(bMute);
    }

    public void SetSysMicMute(bool bMute) {
        mNativeMedia.SetMicMute(bMute);
    }
    /// <summary>
    /// The generic mute path; SetMicMute and SetVideoMute both end in the SDK's mute call with a
    /// fixed media type.
    /// </summary>
    public void SetMute(int callIndex, bool bMute, MediaMuteTypeManaged type)
    {
        mLogger.Debug(String.Format("---UI--- SetMute mute is : {0}, type: {1}", bMute, type));
        mXYSDK.mute(callIndex, type, bMute);
    }
    public void SetMicMute(int callIndex, bool bMute)
    {
        // Mutes audio in the SDK first and then updates the mute icon on the first camera's local
        // preview, so the preview follows the call state.
        mLogger.Info(String.Format("---UI--- SetMute mute is : {0} mute {1}", callIndex,bMute));
        SetMute(callIndex, bMute, MediaMuteTypeManaged.AUDIO);
        ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged.VID_CAP_ORD_1, bMute);
    }
    public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool bShowMuteIcon)
    {
        mNativeMedia.ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged.VID_CAP_ORD_1, bShowMuteIcon);
    }

    public void SetAudioSpeakerPosition(String position)
    {
        mLogger.Debug(String.Format("---UI--- SetAudioSpeakerPosition position is : {0}", position));
        mNativeMedia.SetAudioSpeakerPosition(position);
    }

    public float GetSpeakerEndpointVolumeScaler()
    {
        return mNativeMedia.GetSpeakerEndpointVolumeScaler();
    }

    public void SetSpeakerEndpointVolumeScaler(float level)
    {
        mNativeMedia.SetSpeakerEndpointVolumeScaler(level);
    }

    public float GetMicEndpointVolumeScaler()
    {
        return mNativeMedia.GetMicEndpointVolumeScaler();
    }

    public void SetMicEndpointVolumeScaler(float level)
    {
        mNativeMedia.SetMicEndpointVolumeScaler(level);
    }

    public int GetSpeakerVolume()
    {
        return mNativeMedia.GetSpeakerVolume();
    }

    public int GetMicOutEnergy()
    {
        return mNativeMedia.GetMicOutEnergy();
    }

    /// <summary>
    /// Non-video device lists are returned as native media gives them. Video capture entries are
    /// patched in place so that each one has a description, a device id and a location before the
    /// caller sees them.
    /// </summary>
    public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t)
    {
      MediaDevInfoManaged[] res = mNativeMedia.GetDevList(t);
      if(t != MediaDevTypeManaged.VIDEO_CAPTURE)
      {
        return res;
      }
      else
      {
      //PC UC上摄像机有可能会上报不全各种字段，需让PC UC 底层有默认值以便正常匹配MT摄像机，以便开启缓暂优化等特色功能
      //底层API确保摄像机列表返回顺序稳定，每次返回一样，给每个摄像机添加经纬度， 从"0001.0014.0001.010.000.000.000.000.001"开始分别在最后一位分别添加数字 2 3 .....
        int locationLastInt = 0;
        foreach (MediaDevInfoManaged info in res)
        {
          // A blank bus-reported description is replaced by the friendly name, and a blank device
          // id by the symbolic link, so later matching by either field has a value to use.
          if (string.IsNullOrEmpty(info.busReportedDeviceDesc.Trim()))
          {
            info.busReportedDeviceDesc = info.devFriendlyName;
          }
          if(string.IsNullOrEmpty(info.deviceId.Trim()))
          {
            info.deviceId = info.symbolicLink;
          }
          // Only entries with no location get one, and the counter advances only for those, so the
          // first such camera ends in "001", the second in "002", and a tenth would end in "0010".
          // This relies on native media returning the cameras in the same order on every call, so
          // each camera keeps the same generated location.
          if(string.IsNullOrEmpty(info.location))
          {
            String locationFormat = "0001.0014.0001.010.000.000.000.000.00{0}";
            info.location = string.Format(locationFormat, ++locationLastInt);
          }
        }
        return res;
      }
    }

    public void AudioRenderLimitSourceKey(int sourceKey, bool enable, bool isContent)
    {
       mNativeMedia.AudioRenderLimitSourceKey(sourceKey, enable, isContent);
    }

    public void AudioCaptureLimitSourceKey(int sourceKey, bool enable, bool isContent)
    {
       mNativeMedia.AudioCaptureLimitSourceKey(sourceKey, enable, isContent);
    }

    public void ClearAudioRenderLimitSourceKey(bool isContent)
    {
       mNativeMedia.ClearAudioRenderLimitSourceKey(isContent);
    }

    public void ClearAudioCaptureLimitSourceKey(bool isContent)
    {
       mNativeMedia.ClearAudioCaptureLimitSourceKey(isContent);
    }

    public DisplayDevInfoManaged[] GetDisplayDevList()
    {
        DisplayDevInfoManaged[] displayDevInfos = mNativeMedia.GetDisplayDevList();
        // Only PC_CLIENT pushes a screen count, and only when the display list is not null; other
        // device types just get the list back.
        if (WinDeviceType.PC_CLIENT == mWinDeviceType)//只有PC客户端需要设置 screenCount
        {
            if(null != displayDevInfos)
            {
                ScreenCountCofig countConfig = new ScreenCountCofig();
                // The count reported to the SDK is capped at two, e.g. three monitors give
                // screenNum 2, one monitor gives 1, and an empty array gives 0.
                countConfig.screenNum = displayDevInfos.Length > 2 ? 2 : displayDevInfos.Length;
                string screenCountJson = JsonUtil.toJson(countConfig);
                mLogger.Info($"GetDisplayDevList: {displayDevInfos.Length}, screenCountJson: {screenCountJson}");
                mXYSDK.setConfig(screenCountJson);
            }
        }
        return displayDevInfos;
    }

    public void SetPairDeviceUri(string uri)
    {
        if (null != uri)
        {
            // A null URI sends nothing; any other value is placed between quotes as it is, e.g.
            // {"deviceParingId":"abc"}.
            string json = "{\"deviceParingId\":\"" + uri + "\"}";
            mXYSDK.setConfig(json);
        }
    }
    /// <summary>
    /// 客户端与SDK对接时需要设置初始的配置参数
    /// 注意，设置的字典需满足setConfig限制的格式（1层深，包含两个字符串）
    /// </summary>
    public void SetJsonConfig(string json)
    {
        // Null and empty strings are ignored; any other string is logged and handed to the SDK
        // unchanged.
        if (null!=json&&json.Length>0)
        {
            mLogger.Info($"SetJsonConfig: {json}");
            mXYSDK.setConfig(json);
        }
    }
    //设备管理
    public void StartAudioRender(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.StartAudioRender(ordinal);
    }

    public void StopAudioRender(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.StopAudioRender(ordinal);
    }

    public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.ResetAudioRender(ordinal);
    }

    public void StartAudioCapture(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.StartAudioCapture(ordinal);
    }

    public void StopAudioCapture(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.StopAudioCapture(ordinal);
    }

    public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal)
    {
        mNativeMedia.ResetAudioCapture(ordinal);
    }

    /// <summary>
    /// Reads the largest capability of the current people camera and writes it into the Provision
    /// from restGetProvision as a 60 fps limit and a "width_height" string, e.g. 1920 by 1080
    /// becomes "1920_1080". It then calls updateConfig so the SDK sees the new limits. A null
    /// capability changes nothing and pushes nothing.
    /// </summary>
    private void UpdatePeopleVideoMaxCapture()
    {
        Provision provision = restGetProvision();
        VideoCaptureCapabilityManaged cap = mNativeMedia.GetMaxCameraCapability(mPeopleCameraOrdinal);
        if (cap != null)
        {
            provision.maxFrameRatePvtxCapture = 60;
            provision.maxResolutionPvtxCapture = cap.width.ToString() + "_" + cap.height.ToString();
            updateConfig();
        }
    }

    /// <summary>
    /// Selects the device in native media and then starts the matching audio endpoint, so a newly
    /// chosen microphone or speaker is active at once. Video devices are not started here.
    /// </summary>
    public void ChooseMediaDev(ChooseDevParamManaged chooseDevParams)
    {
        mLogger.Info($"---UI--- chooseDevParams devType: {chooseDevParams.devType}, symbolicLink: {chooseDevParams.symbolicLink}");
        mNativeMedia.ChooseDev(chooseDevParams);
        if (chooseDevParams.devType == MediaDevTypeManaged.AUDIO_CAPTURE)
        {
            StartAudioCapture(chooseDevParams.audioEndpointOrdinal);
        }
        else if(chooseDevParams.devType == MediaDevTypeManaged.AUDIO_RENDER)
        {
            StartAudioRender(chooseDevParams.audioEndpointOrdinal);
        }

        // Capture limits are recomputed only when the chosen video device sits on the ordinal
        // currently used as the people camera.
        if (chooseDevParams.devType == MediaDevTypeManaged.VIDEO_CAPTURE && chooseDevParams.vidCapOrdinal == this.mPeopleCameraOrdinal)
        {
            UpdatePeopleVideoMaxCapture();
        }
        //添加根据麦克风类型，声音播放类型得到的在回声抑制和查准率的优化配置
        if(chooseDevParams.devType == MediaDevTypeManaged.AUDIO_CAPTURE)
        {
            // The flag is cleared before the search, so a microphone that is not found, or that
            // does not match the id substring, falls back to the default audio settings.
            mIsAoniAudioCapture = false;
            MediaDevInfoManaged[] audioCaptures = mNativeMedia.GetDevList(MediaDevTypeManaged.AUDIO_CAPTURE);
            foreach (MediaDevInfoManaged info in audioCaptures)
            {
                if(info.symbolicLink == chooseDevParams.symbolicLink)
                {
                    // Devices other than PC_CLIENT register the chosen microphone with the SDK as
                    // the single local people-audio source, using its device id and weight 1.
                    if (WinDeviceType.PC_CLIENT != mWinDeviceType)
                    {
                        List<AudioDeviceSourceManaged> devSources = new List<AudioDeviceSourceManaged>();
                        devSources.Add(new AudioDeviceSourceManaged()
                        {
                            aeCase = AECaseManaged.PEOPLE_IN,
                            bLocal = true,
                            channelID = -1,
                            decisionType = AudioDecTypeManaged.ONPERMISSION,
                            deviceId = info.deviceId,
                            energyThreshold = 0,
                            weight = 1,
                        });
                        setAudioDeviceSources(devSources, false);
                    }
                    // The match is a case-insensitive substring search in the device id; a hit
                    // sets the flag that SetAudioConfig reads. The search loop stops at the first
                    // device whose symbolic link matches.
                    if (-1 != info.deviceId.ToLower().IndexOf("vid_05a3&pid_9422"))
                    {
                        mIsAoniAudioCapture = true;
                    }
                    break;
                }
            }
            // Runs on every audio-capture selection, even when no device matched, so the SDK audio
            // config always reflects the current flag.
            SetAudioConfig();
        }

    }

    /// <summary>
    /// Builds the audio settings from mAudioConfig, or from a default AudioConfig when it is empty.
    /// It then tells native media whether to disable audio effects and passes the configuration
    /// string to the SDK.
    /// </summary>
    private void SetAudioConfig()
    {
        String audioConfig = mAudioConfig;
        AudioConfig objAudicConfig = string.IsNullOrEmpty(audioConfig) ? new AudioConfig() : JsonUtil.toObject(audioConfig, typeof(AudioConfig)) as AudioConfig;
        // Effects are disabled when the parsed object's disableAudioEffect field is non-zero, and
        // also when deserialization returned null.
        mNativeMedia.DisableAudioEffect(objAudicConfig != null ? objAudicConfig.disableAudioEffect != 0 : true);
        // When the flagged microphone is in use, five fields are overwritten with fixed values and
        // the object is serialized again, so the SDK receives the overridden JSON. Otherwise the
        // stored string is passed unchanged, and that can be the empty string.
        if (mIsAoniAudioCapture)
        {
            objAudicConfig.initDelay = 60;
            objAudicConfig.echoSuppressLevel = 2;
            objAudicConfig.streamAlignment = 0;
            objAudicConfig.spkHistoryLen = 320;
            objAudicConfig.initDelayOption = 1;
            audioConfig = JsonUtil.toJson(objAudicConfig);
        }
        mXYSDK.setNConsoleAudioConfig(audioConfig);
    }

    public System.Windows.FrameworkElement getVideoElement(String videoSourceId)
    {
      return mNativeMedia.GetVideoElement(videoSourceId);
    }

    public System.Windows.FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal) {
      return mNativeMedia.GetVideoElement4Camera(ordinal);
    }

    public System.Windows.FrameworkElement getVideoElement4MediaFile() {
      return mNativeMedia.GetVideoElement4MediaFile();
    }

    public System.Windows.FrameworkElement getVideoElement4ExStream() {
      return mNativeMedia.GetVideoElement4ExStream();
    }

    public System.Windows.FrameworkElement getVideoElement4LocalDuplicate() {
        return mNativeMedia.GetVideoElement4LocalDuplicate();
    }

    public void EnableMicStatusEstimate(bool enable)
    {
        mNativeMedia.EnableMicStatusEstimate(enable);
    }

    public bool SetDefaultAudioPlaybackDevice(String symbolicLink)
    {
      return mNativeMedia.SetDefaultAudioPlaybackDevice(symbolicLink);
    }
    
    public void setActiveContent(bool isLocal)
    {
      mNativeMedia.SetActiveContent(isLocal);
    }

    public void setLayoutForceTarget(uint partId)
    {
      mXYSDK.setLayoutForceTarget(partId);
    }

    public void requestLayoutInfo()
    {
      mXYSDK.requestLayoutInfo();
    }

    public void toggleCustomLayout(bool enabled, bool needRoster)
    {
      mXYSDK.toggleCustomLayout(enabled, needRoster);
    }

    public void customLayout(CustomLayoutInfoManaged layoutInfo)
    {
	  // A layout that asks for more streams than the provision's receive limit is only logged and
	  // never reaches the SDK. When layoutInfo or its element array is null the lifted comparison
	  // is false, so the call goes to the SDK.
	  if (layoutInfo?.layoutElements?.Length > mRestAPI.getProvision().maxRecvVideo)
          mLogger.Error($"customLayout, request streams cnt: {layoutInfo?.layoutElements?.Length}, beyond maxRecvVideo: {mRestAPI.getProvision().maxRecvVideo}");
	  else
        mXYSDK.customLayout(layoutInfo);
    }

    public void requestLayout(UILayoutReqManaged req)
    {
      mXYSDK.requestLayout(req);
    }

    public void setManualPollingMode(bool enable)
    {
      mXYSDK.setManualPollingMode(enable);
    }

    public void enableImmediateRoster(bool enable)
    {
      mXYSDK.enableImmediateRoster(enable);
    }

    public void requestRoster(int startIndex, int length,uint seqId = 1)
    {
        // Both roster calls default the sequence id to 1; onRosterChanged logs the id it receives
        // so a request can be matched to its response.
        mLogger.Info($"requestRoster=====>seqId:{seqId},startIndex:{startIndex},length:{length}");
      mXYSDK.requestRoster(startIndex, length, seqId);
    }

    public void subscribeRoster(List<String> devices, uint seqId = 1)
    {
        mLogger.Info($"subscribeRoster=====>seqId:{seqId},devices:");
        // Each requested device is logged on its own line before the list is converted to an array
        // for the SDK.
        foreach (var sub in devices)
        {
            mLogger.Info($"subscribeRoster=====>{sub}");
        }
      mXYSDK.subscribeRoster(devices.ToArray(), seqId);
    }

    public void getStatistics(XYSDKStatisticsManaged sta)
    {
      mXYSDK.getStatistics(sta);
    }

    public StatisticsInfo getStatisticsInfo()
    {
        StatisticsInfo info = null;
        // A null or empty JSON string from the SDK gives a null result; otherwise the JSON is
        // deserialized and the raw text is logged.
        String json = mXYSDK.getStatisticsInfo();
        if ((null != json) && (json.Length > 0))
        {
            info = (StatisticsInfo)JsonUtil.toObject(json, typeof(StatisticsInfo));
            mLogger.Info("StatisticsInfo:" + json);
        }
        return info;
    }

    public void setHiddenWatermark(bool enabled, int level, String watermarkStr)
    {
      mXYSDK.setHiddenWatermark(enabled, level, watermarkStr);
    }

    public void enableLocalFD(bool enabled)
    {
      mXYSDK.enableLocalFD(enabled);
    }

    public void silenceSign(bool beLast)
    {
      mXYSDK.silenceSign(beLast);
    }

    public void fdService(Int32 type, bool isStart)
    {
      mXYSDK.fdService(type, isStart);
    }

    public void UpdateBadgeInfo(BadgeInfoManaged info)
    {
      mNativeMedia.UpdateTextureInfo(info);
    }

    //one key bug可能用到
    public void saveDump()
    {
      mXYSDK.saveDump();
    }

    public void restGetContactPresence(String uris)
    {
        mRestAPI.QueryContactOnline(uris);
    }

    public void restGetContactZip(String version, string entId, Action<HttpResponse> onResponse, Action<Exception> onError)
    {
      mRestAPI.GetContactZip(version,entId, onResponse, onError);
    }
    /// <summary>
    /// 匿名用户登陆
    /// </summary>
    public void restAnonymousLogin(String displayName)
    {
        mRestAPI.anonymousLogin(displayName);
    }
    /// <summary>
    /// 企业微信匿名登陆
    /// </summary>
    public void restAnonymousWXworkLogin(String number, String code, String personid, String displayName)
    {
        mRestAPI.anonymousWXworkLogin(number, code, personid, displayName);
    }

    public void restAnonymousCallInfo(String shareCode)
    {
        mRestAPI.anonymousCallInfo(shareCode);
    }

    public void restAnonymousLogout()
    {
        // The access connection is dropped before the REST logout is sent, the opposite order from
        // restLogout.
        mAccessMgr.disconnect();
        mRestAPI.anonymousLogout();

    }

    public void restLogin(String user, String password, LoginResponse loginRep = null)
    {
      mRestAPI.Login(user, password, loginRep);
    }
    public void restLoginAssistant(String user, String password, String version,LoginAssistantResponse response = null)
    {
        mRestAPI.LoginAssistant(user, password, response, version);
    }
    public void restLoginAssistantQR(String token, String version)
    {
        mRestAPI.LoginAssistantQR(token, version);
    }
    public void restGetEduClasses(Int64 userId, string securityKey, DateTime desDt, string devUri, String version)
    {
        mRestAPI.GetEduClasses(userId, securityKey, desDt, devUri, version);

    }
    public void restGetEduRole(string securityKey, string classConfId, string devUri, String version)
    {
        mRestAPI.GetEduRole(securityKey, classConfId, devUri, version);
    }
    public void restGetHYCloudRoomNo(string securityKey, string courseId, String version)
    {
        mRestAPI.GetHYCloudRoomNo(securityKey, courseId, version);
    }

    public void restGetDeviceIpByDN(string deviceNum, string version)
    {
        mRestAPI.GetDeviceIpByDN(deviceNum, version);
    }
    public void restClearHands(string securityKey, string classConfId, string meetingId, string version)
    {
        mRestAPI.ClearHands(securityKey, classConfId, meetingId, version);
    }
    public void restVerify(string securityKey, string classConfId, string liveVideoId, string password, String version)
    {
        mRestAPI.Verify(securityKey, classConfId, liveVideoId, password, version);
    }
    
    public void restSdkEduLogin(string enterpriseId, string disPlayName, string externalUserId, int deviceType)
    {
        mRestAPI.sdkEduLogin(enterpriseId, disPlayName, externalUserId, deviceType);
    }
    public void restEduBindSdkAccount(string securityKey, string sdkAccount, string userId, String version)
    {
        mRestAPI.EduBindSdkAccount(securityKey, sdkAccount, userId, version);
    }
    public void restEduCreateLive(string securityKey, string courseItemId, string cloudConfNo, string version)
    {
        mRestAPI.EduCreateLive(securityKey, courseItemId, cloudConfNo, version);
    }
    public void restEduLiveControl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, String version)
    {
        mRestAPI.EduLiveControl(securityKey, courseItemId, cloudConfNo, isStart, version);

    }
    public void restGetDepartmentTree(string securityKey, string enterpriseId)
    {
        mRestAPI.GetDepartmentTree(securityKey, enterpriseId);
    }

    public void restGetMemberByDepartment(string securityKey, string enterpriseId, string departmentId, int pageSize, double destDt)
    {
        mRestAPI.GetMemberByDepartment(securityKey, enterpriseId, departmentId, pageSize, destDt);
    }

    public void restGetMemberByGroup(string securityKey, string enterpriseId, string groupId, int pageSize)
    {
        mRestAPI.GetMemberByGroup(securityKey, enterpriseId, groupId, pageSize);
    }

    public void restGetMemberByParam(string securityKey, string enterpriseId, string condition, int pageSize)
    {
        mRestAPI.GetMemberByParam(securityKey, enterpriseId, condition, pageSize);
    }
    public void restGetPairedMemberByUserId(string securityKey, string enterpriseId, string userId, String version)
    {
        mRestAPI.GetPairedMemberByUserId(securityKey, enterpriseId, userId, version);
    }
    public void restGetEnterpriseConferenc(string securityKey, string number, String version)
    {
        mRestAPI.GetEnterpriseConferenc(securityKey, number, version);
    }
    public void restAddPairedMember(string securityKey, string enterpriseId, AddPairedMemberData data, string version)
    {
        mRestAPI.AddPairedMember(securityKey, enterpriseId, data, version);
    }
    public void restDeletePairedMember(string securityKey, List<string> data, String version)
    {
        mRestAPI.DeletePairedMember(securityKey, data, version);
    }
    public void restQuickClasses(string securityKey, string enterpriseId, string userId, string number, string version)
    {
        mRestAPI.QuickClasses(securityKey, enterpriseId, userId, number, version);
    }

    public void restInvite2Class(InviteData inviteData, String version)
    {
        mRestAPI.Invite2Class(inviteData, version);
    }
    public void restGetEduCallHistory()
    {
        mRestAPI.GetEduCallHistory();
    }
    public void restFindCurCmaeraVersion(String cameraIp,String displayname)
    {
        mRestAPI.FindCurCmaeraVersion(cameraIp, displayname);
    }
    public void restLatestCameraVersion(String platform, String cameraVersion, String cameraIp, String displayname)
    {
        mRestAPI.getLatestCameraVersion(platform, cameraVersion, cameraIp, displayname);
    }

    public void restUploadCameraUpgradeFile(String cameraIp, String cameraFilePath)
    {
        mRestAPI.UploadCameraUpgradeFile(cameraIp, cameraFilePath);
    }
    public void restGetPairDiskSpace(String pairIp)
    {
        mRestAPI.GetPairDiskSpace(pairIp);
    }
    public void restSpeakerStopListenerContent(string classNum, string securityKey)
    {
        mRestAPI.SpeakerStopListenerContent(classNum, securityKey);
    }
    public void restGetCurConferenceMettingId(string conferenceNumber, string securityKey, String version)
    {
        mRestAPI.GetCurConferenceMettingId(conferenceNumber, securityKey, version);
    }

    public void restSilenceSignFinished(SignVo vo)
    {
      //Dont' care any more
    }

    public void restFaceSign(string data, Int32 userId, bool isSilence, Action<int, string> cbFun)
    {
      mRestAPI.FaceSign(data, userId, isSilence, cbFun);
    }

    /// <summary>
    /// 获取全局域名配置接口
    /// </summary>
    /// <param name="callUrl"></param>
    public void restGetDefaultSite(String callUrl)
    {
        mRestAPI.GetDefaultSite(callUrl);
    }

    //Nemo room 
    public void restNemoRoomlogin(string sn, string model, LoginEPResponse lastLoginResp)
    {
        // The device model is handed to the log uploader after the login request is issued, so
        // later log uploads carry it.
        mRestAPI.NemoRoomlogin(sn, model, lastLoginResp);
        mLogMgr.mDeviceType = model;
    }

    public void restGetAiUserInfo(int userId)
    {
        mRestAPI.getAiUserInfo(userId);
    }

    public void restGetAiProfile(int userId, string imageId)
    {
        mRestAPI.GetAIUserProfile(userId, imageId);
    }

    public void restNemoRoomTouchlogin(string machineCode, string model, LoginEPResponse lastLoginResp)
    {
        mRestAPI.NemoRoomTouchlogin(machineCode, lastLoginResp);
        // The model is stored on the log uploader in the same way as for restNemoRoomlogin.
        mLogMgr.mDeviceType = model;
    }
    public void restGetVoteShortUrl(String longUrl)
    {
        mRestAPI.getVoteShortUrl(longUrl);
      }
    public void restNemoRoomTouchLicenseActive(string machineCode, string activationCode)
    {
        mRestAPI.NemoRoomTouchLicenseActive(machineCode, activationCode);
    }
    public void restNemoRoomlogout(string sn)
    {
        
    }
    public void restGetErrorCode()
    {
        mRestAPI.getErrorCodePath();
    }
 
    public void restSendDeviceState(string stateMsg, double delay = 0)
    {
        mRestAPI.sendDeviceState(stateMsg, delay);
    } 
     public void restGetVoteBusiCallback(int type, string action, ConfMgmtVoteSignature oriObject)
    {
        mRestAPI.getVoteBusiCallback(type, action, oriObject);
    }
 
    public void restNemoRoomReset()
    {
        mRestAPI.NemoRoomReset();
    }

     public void restGetShareCodeInfo(string num)
    {
        mRestAPI.restGetShareCodeInfo(num);
    }

    public void restGetPortExpire()
    {
        mRestAPI.getPortExpire();
    }
 
    public void restLogout(string user)
    {
      // Sends the REST logout first and then closes the access, whiteboard and annotation
      // connections.
      mRestAPI.Logout(user);
      mAccessMgr.disconnect();
      mWhiteboardMgr.disconnect();
      mAnnotationMgr.disconnect();
    }

    public void restGetFaceDetectAbility(string entId)
    {
      mRestAPI.GetEntFaceDetectAbility(entId);
    }

    public void restGetScheduledEvents(Int64 startTime = 0, int days = 30)
    {
      mRestAPI.getScheduledEvents(startTime, days);
    }

    public void restGetThirdAppDownloadUrl(String url, String sn, String number, String mac)
    {
        mRestAPI.GetThirdAppDownloadUrl(url, sn, number, mac);
    }
    public void restMakeCallBaseInfo()
    {
        mRestAPI.GetMakeCallBaseInfo();
    }

    /// <summary>
    /// Applies a device configuration in a fixed order. The light-enhancement switch goes straight
    /// to the SDK, provision changes are collected so updateConfig runs at most once, the audio
    /// config is applied through SetAudioConfig, and microphone handling then depends on the device
    /// type.
    /// </summary>
    public void setDeviceConfig(DeviceConfigs deviceConfigs)
    {
        bool isChange = false;//配置有效性标识
        // Only the exact strings "true" and "false" send a setting, as a real JSON boolean; any
        // other value leaves the SDK's current setting unchanged.
        if (deviceConfigs.config.enableLightEnhancement == "true")
        {
            mXYSDK.setConfig("{\"enableLightEnhancement\":true}");
        }
        else if (deviceConfigs.config.enableLightEnhancement == "false")
        {
            mXYSDK.setConfig("{\"enableLightEnhancement\":false}");
        }
        // Any value other than the empty string, including null, is handed to the provision and
        // marks it for a push.
        if (deviceConfigs.config.mediaConfig != string.Empty)
        {
            isChange = true;
            mRestAPI.setProvisionMediaConfig(deviceConfigs.config.mediaConfig);
        }
        // Only a non-empty audio config replaces the stored one, and it is applied at once instead
        // of waiting for the next microphone selection.
        if (!string.IsNullOrEmpty(deviceConfigs.config.audioConfig))
        {
            mAudioConfig = deviceConfigs.config.audioConfig;            
            SetAudioConfig();
        }
        if (deviceConfigs.config.RemoteSDKConfig != string.Empty)
        {
            isChange = true;
            mRestAPI.setProvisionRemoteSDKConfig(deviceConfigs.config.RemoteSDKConfig);
        }
        // setEnableIce reports whether it changed anything, and only a change marks the provision
        // for a push.
        if (mRestAPI.setEnableIce(deviceConfigs.config.enableIce))
        {
            isChange = true;
        }
        // One updateConfig call covers the media, remote-SDK and ICE changes, so the SDK gets one
        // provision JSON instead of one per field.
        if (isChange) { updateConfig(); }
        if (deviceConfigs.config.audio_spkpos != string.Empty)
            SetAudioSpeakerPosition(deviceConfigs.config.audio_spkpos);
        // Devices other than PC_CLIENT switch best-mic selection from the config; PC_CLIENT sets
        // the filter-bank delay mode to 1 instead.
        if (WinDeviceType.PC_CLIENT != mWinDeviceType)
        {
            enableBestMicSelect(deviceConfigs.config.audio_bestmicselect);
        }
        else 
            setFilterBankDelayMode(1);
        enableAEStreamAliNew(deviceConfigs.config.enableAEStreamAliNew);

    }

    public void setDisplayName(String name)
    {
      // Like setSOCKS5ProxyParm, enableFecc and setMediaProxy, it changes the provision first and
      // then calls updateConfig, because the SDK only sees provision values through that push.
      mRestAPI.setDisplayName(name);
      updateConfig();
    }

    public void setSOCKS5ProxyParm(String ip, int port, string username,string pwd)
    {
        mRestAPI.setSOCKSProxyParam(ip, port, username, pwd);
        updateConfig();
    }

    public void enableFecc(bool enabled) {
        if(enabled) {
            // 22 is written when enabled and 0 when disabled, then the provision is pushed.
            mRestAPI.setFeccOri(22);
        }else {
            mRestAPI.setFeccOri(0);
        }

        updateConfig();
    }

    /// <summary>
    /// Serializes the whole provision and sends it in one setConfig call, so each push carries
    /// every provision field, not just the one that changed.
    /// </summary>
    public void updateConfig()
    {
        String content = mRestAPI.getProvisionConfigJson();
        mXYSDK.setConfig(content);
    }

    public void orientationChanged(int orientation)
    {
      mXYSDK.orientationChanged(orientation);
    }

    public int getActiveCallIndex()
    {
      return mXYSDK.getActiveCallIndex();
    }

    public Int32 startCall(MakeCallInfo info)
    {
      // The SDK generates the call index, which is stored in mCallIndex, written into the request
      // and returned, so the caller can use it for hangup, mute and other per-call methods.
      mCallIndex = mXYSDK.generateCallIndex();
      info.call_index = mCallIndex;
      // PC_CLIENT sends local_type "BRUCE" and every other device type sends "DESK"; the request
      // object is then serialized to JSON for the SDK.
      info.local_type = mWinDeviceType == WinDeviceType.PC_CLIENT ? "BRUCE" : "DESK";
      String content = VellaLix.Utils.Common.JsonUtil.toJson(info);
      mXYSDK.startCall(content);

      return mCallIndex;
    }

    //传入的参数和bruce差不多，大部分参数都是默认的
    public void acceptCall(AcceptCallInfo info)
    {
        mXYSDK.acceptCall(VellaLix.Utils.Common.JsonUtil.toJson(info));
    }

    public void addOtherCallee(AddOtherCalleeInfo info)
    {
        mXYSDK.addOtherCallee(VellaLix.Utils.Common.JsonUtil.toJson(info));
    }

    public void cancelAddCallee(CancelAddCallee info)
    {
        mXYSDK.cancelAddCallee(VellaLix.Utils.Common.JsonUtil.toJson(info));
    }

    public void hangup(Int32 callIndex, string reason)
    {
      mXYSDK.endCall(callIndex, reason);
    }

    public void endMeeting(string meetingId, string callUri, string conferenceNo)
    {
      mRestAPI.EndMeeting(meetingId, callUri, conferenceNo);
    }

    public void restGetMultiConfig(string userId, Int64 updateTimeMillis, string configType = "all")
    {
      mRestAPI.GetMultiConfig(userId, updateTimeMillis, configType);
    }

    public void restEnhancePasswordConfig(string account)
    {
        mRestAPI.GetEnhancePasswordConfig(account);
    }

    public void changeCallMode(Int32 callIndex, CallModeManaged callMode, bool audioMute = false, bool videoMute = false)
    {
        mLogger.Info($"changeCallMode:{callIndex},{callMode},{audioMute},{videoMute}");
      mXYSDK.changeCallMode(callIndex, (Int32)callMode, audioMute, videoMute);
    }

    public void setForcedFocus(int callIndex, bool isFocus)
    {
        mXYSDK.setForcedFocus(callIndex, isFocus);
    }

    public void sendInformation(int callIndex, List<String> uriList, Information info)
    {
        // The URI list is copied into an array and the Information object is serialized to JSON
        // before it is handed to the SDK.
        mXYSDK.sendInformation(callIndex, uriList.ToArray(), JsonUtil.toJson(info));
    }

    public void onInformation(Int32 callIndex, string information)
    {
      sdkEventConverter.onInformation(callIndex, information);
    }

    public void requestStartRecording(Int32 callIndex, string remoteUri, bool isLocal)
    {
      mXYSDK.requestStartRecording(callIndex, remoteUri, isLocal);
    }

    public void requestPauseRecording(Int32 callIndex, string remoteUri)
    {
      // Pause and resume share one SDK call and differ only in the command string, "PAUSE_RECORD"
      // or "RESUME_RECORD".
      mXYSDK.requestOperateRecording(callIndex, remoteUri, "PAUSE_RECORD");
    }

    public void requestResumeRecoring(Int32 callIndex, string remoteUri)
    {
      mXYSDK.requestOperateRecording(callIndex, remoteUri, "RESUME_RECORD");
    }

    public void requestStopRecording(Int32 callIndex, string remoteUri)
    {
      mXYSDK.requestStopRecording(callIndex, remoteUri);
    }

    public void dualStreamStart(Int32 callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool bEnableAnnotation)
    {
        //Bruce端用来对端共享的内容源位于本地另外一个设备，开启第三方摄像机源
        if ((DualStreamModeManaged.REMOTE == mode) && (DualStreamTypeManaged.VGA == type) &&  mWinDeviceType != WinDeviceType.PC_CLIENT)
        {
            mNativeMedia.SetLoopbackCaptureAsContent(true);
        }
        else
        {
            mNativeMedia.SetLoopbackCaptureAsContent(false);
        }
        mXYSDK.dualStreamStart(callIndex, mode, type, bEnableAnnotation);
    }

    public void dualStreamStop(Int32 callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
    {
      // The SDK stream is stopped first, and loopback capture as content is then always switched
      // off, whatever mode or type was stopped.
      mXYSDK.dualStreamStop(callIndex, mode, type);
      mNativeMedia.SetLoopbackCaptureAsContent(false);
    }

    public void setDualStreamSupport(bool dualStreamSupport)
    {
        mXYSDK.setDualStreamSupport(dualStreamSupport);
    }

    public void dialDtmf(Int32 callIndex, String peerUri, string content)
    {
      mXYSDK.dialDtmf(callIndex, peerUri, content);
    }

    public string getSigVersion()
    {
      return mXYSDK.getSigVersion();
    }

    public void startScreenCapture()
    {
      mNativeMedia.StartScreenCapture();
    }
    public void stopScreenCapture()
    {
      mNativeMedia.StopScreenCapture();
    }

    public void pauseScreenCapture()
    {
      mNativeMedia.PauseScreenCapture();
    }

    //内部使用的API接口
    public void SetNotIgnoreCaptureWnd(IntPtr hwnd)
    {
        mNativeMedia.SetNotIgnoreCaptureWnd(hwnd);
    }
    //内部使用的API接口
    public void EnableReionalCapture(bool enable)
    {
        mNativeMedia.EnableReionalCapture(enable);
    }
    //内部使用的API接口
    public void UpdateRegionalCaptureArea(Rectangle rc)
    {
        mNativeMedia.UpdateRegionalCaptureArea(rc);
    }
    //内部使用的API接口
    public void EnableFluentMode(bool enable)
    {
      mNativeMedia.EnableFluentMode(enable);
    }

    public IntPtr GetAppSharingWnd()
    {
      return mNativeMedia.GetAppSharingWnd();
    }

    public void setAudioPeakMeterEnabled(bool enabled)
    {
        mXYSDK.setAudioPeakMeterEnabled(enabled);
    }

    public void enableVideoInputAbnormalCheck(bool enabled)
    {
      mXYSDK.enableVideoInputAbnormalCheck(enabled);
    }

    //SDK的桌面共享接口
    public MonitorInfoManaged[] getMonitorList()
    {
        return mNativeMedia.GetMonitorList();
    }

    public void selectMonitorToShare(String monitorName)
    {
        mNativeMedia.SelectMonitorToShare(monitorName);
    }

    //SDK的应用程序指定窗口共享
    public AppInfoManaged[] GetTopLevelAppList()
    {
        return mNativeMedia.GetTopLevelAppList();
    }
    public bool SelectAppWindowToShare(IntPtr hAppMain)
    {
        return mNativeMedia.SelectAppWindowToShare(hAppMain);
    }
    public void AppSharingIgnoreCoveredWindow(IntPtr hCoverdWnd, bool bIgnore)
    {
        mNativeMedia.AppSharingIgnoreCoveredWindow(hCoverdWnd, bIgnore);
    }

    public void GetAppWindowVisibleArea(IntPtr hAppMain, ref Rectangle rect)
    {
        mNativeMedia.GetAppWindowVisibleArea(hAppMain, ref rect);
    }

    public IntPtr GetAppTopmostWindow(IntPtr hAppMain)
    {
        return mNativeMedia.GetAppTopmostWindow(hAppMain);
    }
    public void startWhiteboard(Int32 callIndex, String data)
    {
      // The flag is set before the SDK starts the board, so a state callback arriving during the
      // start already sees it as opened here.
      mWhiteboardOpenBySelf = true;
      mXYSDK.whiteboardStart(callIndex, data);
    }

    public void stopWhiteboard(Int32 callIndex)
    {
      // Stops the SDK board, closes the whiteboard connection and then clears the flag.
      mXYSDK.whiteboardStop(callIndex);
      mWhiteboardMgr.disconnect();
      mWhiteboardOpenBySelf = false;
    }

    public void startAnnotation(Int32 callIndex)
    {
      mXYSDK.annotationStart(callIndex);
    }

    public void stopAnnotation(Int32 callIndex)
    {
      mXYSDK.annotationStop(callIndex);
    }
    public void disconnectAnnotationWs() {
      mAnnotationMgr.disconnect();
    }

    public void validateSocksProxy(string ip, int port, string username, string password)
    {
      mXYSDK.validateSocksProxy(ip, port, username, password);
    }


    public void startExStreamManager(string ip, int port)
    {
      mXYSDK.startExStreamManager(ip, port);
    }

    public void stopExStreamManager()
    {
      mXYSDK.stopExStreamManager();
    }

    public void stopActiveExStream()
    {
      mXYSDK.stopActiveExStream();
    }

    //补充拓展流新接口
    public void openExtraMediaSession(AVSessionParamManaged param)
    {
      mXYSDK.openExtraMediaSession(param);
    }

    public void closeExtraMediaSession(Int32 sessionId)
    {
      mXYSDK.closeExtraMediaSession(sessionId);
    }

    public void updateExtraMediaSession(AVSessionParamManaged param)
    {
      mXYSDK.updateExtraMediaSession(param);
    }

    public void switchMajorMediaSession(Int32 sessionId)
    {
      mXYSDK.switchMajorMediaSession(sessionId);
    }

    //新增健壮性接口
    public void subscribeInOutReminder(bool isSubscribe)
    {
      mXYSDK.subscribeInOutReminder(isSubscribe);
    }
    //客户端对接补充接口
    public void restSlienceSignFinished(String checkInId, String deviceId)
    {
      mRestAPI.DoSlienceSignFinished(checkInId, deviceId);
    }

    [Obsolete]
    public void restSoftSign(SignVo vo)
    {
      mRestAPI.GetSoftSign(vo);
    }

    public void restGetcloudMeetingNum(String meetingNum)
    {
     mRestAPI.GetcloudMeetingNum(meetingNum);
    }

    public void restGetIncomingCallUrlInfo(String callUrl, Boolean isConfReplace)
    {
      mRestAPI.getIncomingCallUrlInfo(callUrl, isConfReplace);
    }

    public void restGetMeetingUserUrlInfo(String callUrl)
    {
      mRestAPI.getMeetingUserUrlInfo(callUrl);
    }

    public void restGetCallUrlInfo(String number)
    {
      mRestAPI.getCallUrlInfo(number);
    }
    public void getCallUrlInfoFromPairDev(String number)
    {
        mRestAPI.getCallUrlInfoFromPairDev(number);
    }
    public void restGetCloudMeetingConfig(String number)
    {
      mRestAPI.getCloudMeetingConfig(number);
    }

    public void restGetUserIdCallUrlInfo(String userId)
    {
      mRestAPI.getUserIdCallUrlInfo(userId);
    }

    public void restSDKGetCallUrlInfo(String number)
    {
      mRestAPI.sdkGetCallUrlInfo(number);
    }

    public void restSDKLoginSN(String extId, String sn)
    {
      mRestAPI.sdkLoginSN(extId, sn);
    }

    public void restSDKActivateSN(String activateCode, String sn)
    {
      mRestAPI.sdkActivateSN(activateCode, sn);
    }

    public void restValidateCalleePassword(String number, String password, String scheduledEventId = null)
    {
      mRestAPI.validateCalleePassword(number, password, scheduledEventId);
    }

    public void restGetEnterpriseContacts()
    {
      mRestAPI.getEnterpriseContacts();
    }

    public void restSetDeviceConfig(String configJson)
    {
      mRestAPI.updateDeviceConfigToServer(configJson);
    }

    public void restSetRouteSelectedOption(String sitePathId)
    {
      mRestAPI.SetRouteSelectedOption(sitePathId);
    }

    public void restSetDefaultRouteOption()
    {
      mRestAPI.SetDefaultRouteOption();
    }

    public void restGetRouteOptions()
    {
      mRestAPI.GetRouteOptions();
    }

    public void restGetNetToolServer()
    {
      mRestAPI.GetNetToolServer();
    }

    public void restCheckRecordAuth(String conferenceNo)
    {
      mRestAPI.checkRecordAuth(conferenceNo);
    }

    public void restCheckChargeStorage(String recordingUrl)
    {
      mRestAPI.checkChargeStorage(recordingUrl);
    }

    //wxwork added
    public void restSetDisplayName(String name, Boolean isManualSet = false)
    {
      mRestAPI.SetDisplayName(name, isManualSet);
    }

    public void restHandsup(String conferenceNo)
    {
      mRestAPI.handsUp(conferenceNo);
    }

    public void restHandsdown(String conferenceNo)
    {
      mRestAPI.handsDown(conferenceNo);
    }

    public void restEndSpeaking(string conferenceNo)
    {
      mRestAPI.endSpeaking(conferenceNo);
    }

    public void restModifyPassword(String password, String newPassword, String phone, String verficationCode)
    {
      mRestAPI.changePassword(password, newPassword, phone, verficationCode);
    }

    public void restVerficationCode(String cellphone, bool isRegister)
    {
      mRestAPI.getVerficationCode(cellphone, isRegister);
    }
    
    public void restVerifyVerficationCode(String cellphone, string vertificationCode)
      {
      mRestAPI.vertifyVerficationCode(cellphone, vertificationCode);
    }

     public void restRegisterAccountCode(String cellphone, String displayName, String password, String email, String vertificationCode)
     {
      mRestAPI.registerAccount(cellphone, displayName, password, email, vertificationCode);
    }

    public void restBindEmail(string email)
    {
      mRestAPI.bindEmail(email);
    }

    public void restUploadProfilePicture(byte[] image)
    {
      mRestAPI.UploadProfilePicture(image);
    }

    public void restCheckRegisterFormat(Int32 type, string validateStr)
    {
      mRestAPI.checkRegisterFormat(type, validateStr);
    }

    public void restModifyCloudMeeting(CloudMeetingRoom meeting)
    {
      mRestAPI.modifyCloudMeeting(meeting);
    }

    public void restCheckWssTime()
    {
      mRestAPI.checkWssTime();
    }

	 //log
    public void restUploadLog(string comments)
    {
      mLogMgr.uploadLog(comments, false);
    }

	//log
    public void restUploadAudioEnhancement(String path, string comment)
    {
      mLogMgr.uploadAudioEnhancement(path, comment);
    }
	//address
    public void setServerAddress(DBAddressInfo info)
    {
        mRestAPI.setServerAddress(info);
    }

    //updateCustomerKey
    public void setCustomerKey(String customerKey)
    {
        mRestAPI.setCustomerKey(customerKey);
    }

    public void enableDSCP4IP(bool enabled)
    {
        string json = "{\"enableDSCPtosMode\":\"" + enabled.ToString() + "\"}";
        mXYSDK.setConfig(json);
    }

    public void restGetLatestVersion(String platform)
    {
        mRestAPI.getLatestVersion(platform);
    }

    public void restGetCustomConfig()
    {
        mRestAPI.getCustomConfig();
    }
    public void RestSetCallHistory2Server(CallHistory callHistory)
    {
        mRestAPI.SetCallHistory2Server(callHistory);
    }

    public String restGetNemoRoomLiveUrl()
    {
        return  mRestAPI.getNemoRoomLiveUrl();
    }

    public String restGetSitPathUrl()
    {
        return mRestAPI.getSitPathUrl();
    }

    public void restGetShareConference(string number)
    {
        mRestAPI.getShareConferenceInfo(number);
    }

    public void restReportInspectionResult(int type, string result)
    {
        mRestAPI.reportInspectionResult(type, result);
    }
    public void restgetEnterpriseInfo()
    {
      mRestAPI.getEnterpriseInfo();
    }
    /// <summary>
    /// 重新创建数据表
    /// </summary>
    public void dbReCreate()
    {
        mDbMgr.ReCreateDB();
    }
    /// <summary>
    /// 获取服务器地址信息
    /// </summary>
    /// <returns></returns>
    public DBAddressInfo dbGetServerAddress()
    {
        return mDbMgr.getServerAddress();
    }
    /// <summary>
    /// 恢复出厂设置
    /// </summary>
    public void dbRestoreFactory()
    {
        mDbMgr.RestoreFactory();
    }
    /// <summary>
    /// 更新本地服务器地址
    /// </summary>
    /// <param name="address"></param>
    public void dbUpdateServerAddress(DBAddressInfo address)
    {
        mDbMgr.updateServerAddress(address, false);
    }
    /// <summary>
    /// 获取NemoRoom配置
    /// </summary>
    /// <returns></returns>
    public DBNemoRoomConfig dbGetNemoRoomConfig()
    {
        return mDbMgr.getNemoRoomConfig();
    }
    /// <summary>
    /// 更新NemoRoom配置
    /// </summary>
    /// <param name="config"></param>
    /// <param name="waitDone"></param>
    public void dbUpdateNemoRoomConfig(DBNemoRoomConfig config, Boolean waitDone = false)
    {
        mDbMgr.updateNemoRoomConfig(config, waitDone);
    }
    /// <summary>
    /// 获得自定义配置
    /// </summary>
    /// <returns></returns>
    public string dbGetCustomerConfig()
    {
        return mDbMgr.getCustomerConfig();
    }
    /// <summary>
    /// 更新自定义配置
    /// </summary>
    /// <param name="info"></param>
    public void dbUpdateCustomerConfig(DBCustomerInfo info)
    {
        mDbMgr.updateCustomerConfig(info);

    }
    /// <summary>
    /// 清除预制位置
    /// </summary>
    public void dbClearCameraPreset()
    {
        mDbMgr.clearCameraPreset();
    }
    /// <summary>
    ///删除预置位
    /// </summary>
    /// <param name="location"></param>
    /// <param name="index"></param>
    public void dbDelCameraPreSet(String location, int index = -1)
    {
        mDbMgr.delCameraPreSet(location, index);
    }
    /// <summary>
    /// 更新预置位
    /// </summary>
    /// <param name="location"></param>
    /// <param name="index"></param>
    /// <param name="config"></param>
    public void dbUpdateCameraPreset(String location, int index, DBCameraPresetInfo config)
    {
        mDbMgr.updateCameraPreset(location, index, config);
    }
    /// <summary>
    /// 获得预置位字典
    /// </summary>
    /// <returns></returns>
    public Dictionary<String, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict()
    {
        return mDbMgr.getCameraPresetDict();
    }
    /// <summary>
    /// 清除摄像机设置
    /// </summary>
    public void dbClearAllCameraSetting()
    {
        mDbMgr.clearAllCameraSetting();
    }
    /// <summary>
    /// 删除摄像机设置
    /// </summary>
    /// <param name="KeyId"></param>
    public void dbDelCameraSetting(string KeyId)
    {
        mDbMgr.delCameraSetting(KeyId);
    }
    /// <summary>
    /// 更新摄像机设置
    /// </summary>
    /// <param name="config"></param>
    public void dbUpdateCameraSetting(DBCameraParamSettingInfo config)
    {
        mDbMgr.updateCameraSetting(config);
    }
    /// <summary>
    /// 获得摄像机列表
    /// </summary>
    /// <returns></returns>
    public List<DBCameraParamSettingInfo> dbGetAllCameraSetting()
    {
        return mDbMgr.getAllCameraSetting();
    }
    /// <summary>
    /// 清除摄像机自动切换配置
    /// </summary>
    public void dbClearCameraAutoSwitchConfig()
    {
        mDbMgr.clearCameraAutoSwitchConfig();
    }
    /// <summary>
    /// 删除摄像机自动切换配置
    /// </summary>
    /// <param name="location"></param>
    /// <param name="micChannel"></param>
    public void dbDelCameraAutoSwitch(string location, Int32 micChannel)
    {
        mDbMgr.delCameraAutoSwitch(location, micChannel);
    }
    public void dbUpdateCameraAutoSwitch(string location, Int32 micChannel, DBCameraAutoSwitchInfo info)
    {
        mDbMgr.updateCameraAutoSwitch(location, micChannel, info);
    }
    public Dictionary<string, Dictionary<Int32, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict()
    {
        return mDbMgr.getCameraAutoSwitchDict();
    }

    /// <summary>
    /// 获得登录账号列表
    /// </summary>
    public void dbGetLoginUserList()
    {
        mDbMgr.getLoginUserList();
    }
    /// <summary>
    /// 同步获得登录账号列表
    /// </summary>
    /// <returns></returns>
    public List<DBLoginUserInfo> dbSyncGetLoginUserList()
    {
        return mDbMgr.getLoginUserListSync();
    }
    /// <summary>
    /// 更新登录账号
    /// </summary>
    /// <param name="userInfo"></param>
    public void dbUpdateLoginUser(DBLoginUserInfo userInfo)
    {
        mDbMgr.updateLoginUser(userInfo);
    }
    /// <summary>
    /// 删除登录账号
    /// </summary>
    /// <param name="userID"></param>
    public void dbDeleteLoginUser(string userID)
    {
        mDbMgr.deleteLoginUser(userID);
    }
    public void dbClearAllLoginUser()
    {
        mDbMgr.clearAllLoginUser();
    }
    public void dbGetLoginUser(string userID)
    {
        mDbMgr.getLoginUser(userID);
    }

    public void dbGetScheduleInfoList(string yearWeek)
    {
        mDbMgr.getScheduleInfoList(yearWeek);
    }
    public bool dbHasScheduleById(string id)
    {
        return mDbMgr.hasScheduleById(id);
    }

    public void dbUpdateScheduleInfo(DBScheduleInfo info)
    {
        mDbMgr.updateScheduleInfo(info);
    }
    public void dbDeleteScheduleInfo(string id)
    {
        mDbMgr.deleteScheduleInfo(id);
    }

    public void dbGetCallRecordInfoList(string userID)
    {
        mDbMgr.getCallRecordInfoList(userID);
    }
    public void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo)
    {
        mDbMgr.updateCallRecordInfo(callInfo);
    }
    public void dbDeleteCallRecordInfo(string recordID)
    {
        mDbMgr.deleteCallRecordInfo(recordID);
    }
    public void dbClearCallRecordInfoByUser(string userID)
    {
        mDbMgr.clearCallRecordInfoByUser(userID);
    }
    public void dbClearAllCallRecordInfo(Boolean waitDone = false)
    {
        // Passes false to the database, so the waitDone argument does not change the call.
        mDbMgr.clearAllCallRecordInfo(false);
    }
    public void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo)
    {
        mDbMgr.updateAppSettingsInfo(appSettingsInfo);
    }

    public DBAppSettingsInfo dbGetAppSettings(string userID)
    {
        return mDbMgr.getAppSettingsInfo(userID);
    }

    public void dbUpdateContactsVersion(EnterpriseContactVersion info)
    {
        mDbMgr.updateContactsVersion(info);
    }

    public void dbUpdateEntContactInfo(DBEnterpriseContactInfo info)
    {
        mDbMgr.updateEntConInfo(info);
    }

    public void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList)
    {
        mDbMgr.updateEntConInfo(contactList);
    }

    public List<DBEnterpriseContactInfo> dbGetEntContactInfo(string deviceType)
    {
        return mDbMgr.getEntConInfo(deviceType);
    }
    public Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(string[] deviceTypes)
    {
        return mDbMgr.getEntConInfo(deviceTypes);
    }
    
    public void dbClearEntContactInfo()
    {
        mDbMgr.clearAllEntConInfo();
    }

    public void dbDeleteEntContactInfo(string Id)
    {
        mDbMgr.deleteEntConInfo(Id);
    }


    public void dbDeleteEntContactInfoWithIds(List<string> Ids)
    {
        mDbMgr.deleteEntConInfo(Ids);
    }
    public string dbGetProxyInfo()
    {
        return mDbMgr.getProxyInfo();
    }
    public void dbUpdateProxyInfo(string proxyInfo)
    {
        mDbMgr.updateProxyInfo(proxyInfo,false);
    }

    public List<string> dbGetEntGroupConInfo(string groupId)
    {
        return mDbMgr.getEntGroupConInfo(groupId);
    }

    public void dbUpdateEntGroupConInfo(string groupId, List<string> userIds)
    {
        mDbMgr.updateEntGroupConInfo(groupId,userIds);
    }

    public void dbDeleteEntGroupConInfo(string groupId, List<string> userIds)
    {
        mDbMgr.deleteEntGroupConInfo(groupId, userIds);
    }

    public void dbClearAllEntGroupConInfo()
    {
        mDbMgr.clearAllEntGroupConInfo();
    }

    public void dbUpdateAutoRecallInfo(DBAutoRecallInfo info)
    {
        mDbMgr.updateAutoRecallInfo(info,false);
    }

    public DBAutoRecallInfo dbGetAutoRecallInfo()
    {
        return mDbMgr.getAutoRecallInfo();
    }

    public void dbUpdateServerRouteInfo(DBServerRouteConfig info)
    {
        mDbMgr.updateServerRouteInfo(info, false);
    }

    public void dbDeleteServerRouteInfo()
    {
        mDbMgr.deleteServerRouteInfo();
    }

    public DBServerRouteConfig dbGetServerRouteInfo()
    {
        return mDbMgr.getServerRouteInfo();
    }

    public void dbUpdateCommonStringInfo(string key, string value)
    {
        mDbMgr.updateCommonStringInfo(key, value, false);
    }

    public string dbGetCommonStringInfo(string key)
    {
        return mDbMgr.getCommonStringInfo(key, false);
    }
    /// <summary>
    ///  更新联系人成员
    /// </summary>
    /// <param name="infos"></param>
    public void dbUpdateContactMembers(List<ContactMemberTable> infos)
    {
        mDbMgr.UpdateContactMembers(infos);
    }
    /// <summary>
    ///  更新联系人部门
    /// </summary>
    /// <param name="infos"></param>
    public void dbUpdateContactDepartments(List<DepartmentTable> infos)
    {
        mDbMgr.UpdateContactDepartments(infos);
    }
    /// <summary>
    ///  更新联系人群组
    /// </summary>
    /// <param name="infos"></param>
    public void dbUpdateContactGroups(List<GroupTable> infos)
    {
        mDbMgr.UpdateContactGroups(infos);
    }
    /// <summary>
    ///  更新联系人会议室
    /// </summary>
    /// <param name="infos"></param>
    public void dbUpdateContactRooms(List<RoomTable> infos)
    {
        mDbMgr.UpdateContactRooms(infos);
    }
    /// <summary>
    /// 读取联系人屏蔽终端列表
    /// </summary>
    /// <returns></returns>
    public List<ContactItemVo> dbGetContactHidedEndponits()
    {
        return mDbMgr.GetContactAllHidedEndpoints();
    }
    /// <summary>
    /// 获取数据库通讯录主界面数据
    /// </summary>
    /// <param name="dId"></param>
    /// <param name="pageIndex"></param>
    /// <returns></returns>
    public List<ContactItemVo> dbGetContactMainListData(int dId = 0, int pageIndex = 0)
    {
        return mDbMgr.GetContactMainListData(dId, pageIndex);
    }

    /// <summary>
    /// 获取第一个元素是群组的数据库通讯录主界面数据
    /// </summary>
    /// <param name="orderFirst"></param>
    /// <param name="dId"></param>
    /// <param name="pageIndex"></param>
    /// <returns></returns>
    public List<ContactItemVo> dbGetContactMainListDataEx(string orderFirst, int dId = 0, int pageIndex = 0)
    {
        return mDbMgr.GetContactMainListDataEx(orderFirst, dId, pageIndex);
    }

    /// <summary>
    /// 清空界面级通讯录数据
    /// </summary>
    public void ClearCurContactPageResource()
    {
        mDbMgr.ClearCurContactPageResource();
    }
    /// <summary>
    /// 获取联系人所属部门
    /// </summary>
    /// <param name="uid">联系人的UID</param>
    /// <returns></returns>
    public string dbGetDepartmentsStringByUid(string uid)
    {
        return mDbMgr.GetDepartmentsStringByUid(uid);
    }
    /// <summary>
    /// 添加搜索内容
    /// </summary>
    /// <param name="key">关键字</param>
    /// <param name="pageIndex">起始页</param>
    /// <param name="pageNum">搜搜数量</param>
    /// <returns></returns>
    public List<ContactItemVo> dbGetContact4Search(string key, int pageIndex, int pageNum)
    {
        return mDbMgr.GetContactPage4Search(key, pageIndex, pageNum);
    }
    public List<ContactItemVo> dbGetContactGroup()
    {
        return mDbMgr.GetContactGroup();
    }
    public List<ContactItemVo> dbGetContactRooms()
    {
        return mDbMgr.GetContactRooms();
    }
    public List<ContactItemVo> dbGetContactGroupMember(string groupId)
    {
        return mDbMgr.GetContactGroupMember(groupId);
    }
    public void dbResetAllContactTable()
    {
        mDbMgr.ResetAllContactDB();
    }

    public string dbGetAssistantPairDeviceAddr()
    {
        return mDbMgr.getPairDeviceAddr();
    }

    public void dbUpdateAssistantPairDeviceAddr(string sAddr)
    {
        mDbMgr.updatePairDeviceAddr(sAddr);
    }

    public string getDbAnnotateInfo()
    {
        return mDbMgr.getDbAnnotateInfo();
    }
    public void dbUpdateAnnotateInfo(string info)
    {
        mDbMgr.UpdateAnnotateInfo(info,false);
    }

    /// <summary>
    /// Tears down in a fixed order: access, log uploader, database, the static HTTP connector,
    /// native media, the SDK, whiteboard, annotation, and finally the static WebSocket handler.
    /// </summary>
    public void shutdown()
    {
      //dispose resources
      mAccessMgr.shutdown();
      mLogMgr.shutdown();
      mDbMgr.shutdown();
      HttpConnector.shutdown();
      mNativeMedia.Shutdown();
      mXYSDK.shutdown();
      mWhiteboardMgr.shutdown();
      mAnnotationMgr.shutdown();
      WebSocketBase.ShutDownStaticHandler();
      // Set last, so it is true only if none of the shutdown calls above threw.
      IsShutdown = true;
    }

    public void restSDKLogin(string extId, string username, string password)
    {
        mRestAPI.sdkLogin(extId, username, password);
    }

    public void restSDKLogout()
    {
        mRestAPI.sdkLogout();
    }

    public void restSDKGetUser(string extId, string displayName, string extUserId)
    {
        mRestAPI.sdkGetUser(extId, displayName, extUserId);
    }

    public void restSDKGetConference(string extId, SDKConferenceRequest request)
    {
        mRestAPI.sdkGetConference(extId, request);
    }

    /************************************SDK相关接口****************/
    /// <summary>
    /// 根据矩形来选择共享范围 for bruce and xx sdk
    /// </summary>
    /// <param name="rect"></param>
    public void setSeleteScreenRect(Rectangle rect)
    {
        mNativeMedia.SelectMonitorByRect(rect);
    }

    public Provision restGetProvision()
    {
      return mRestAPI.getProvision();
    }

    public void farEndHardwareControl(Int32 participantId, FECCCommandMananged command, Int32 angle)
    {
      mXYSDK.farEndHardwareControl(participantId, command, angle);
    }

    public void farEndHardwareControl(string callUri, FECCCommandMananged command, Int32 angle)
    {
      mXYSDK.farEndHardwareControl(callUri, command, angle);
    }

    public void audioDiagnoseProcess(String wavPath, out String sRet, bool isReverbEn, bool isClockDriftEn, bool isInitDelayEn)
    {
      sRet = mXYSDK.audioDiagnoseProcess(wavPath, isReverbEn, isClockDriftEn, isInitDelayEn);
    }

    public void setSpkSampleRate(Int32 sampleRate)
    {
        mXYSDK.setSpkSampleRate(sampleRate);
    }

    public void mediaFilePrepare(string fileName, float volume)
    {
      mXYSDK.mediaFilePrepare(fileName, volume);
    }

    public void mediaFileStart()
    {
      mXYSDK.mediaFileStart();
    }

    public void mediaFilePause()
    {
      mXYSDK.mediaFilePause();
    }

    public void mediaFileStop()
    {
      mXYSDK.mediaFileStop();
    }

    public void mediaFileSeek(Int64 postion)
    {
      mXYSDK.mediaFileSeek(postion);
    }

    public void mediaFileAdjustVolume(float volume)
    {
      mXYSDK.mediaFileAdjustVolume(volume);
    }

    public void mediaFileRelease()
    {
      mXYSDK.mediaFileRelease();
    }

    public void setMediaFileShareOnlyMode()
    {
      mXYSDK.setMediaFileShareOnlyMode();
    }

    public MediaFileInfoManaged getMediaFileType(string fileName)
    {
      // A fresh info object is created for each call, and the SDK fills it in before it is
      // returned.
      MediaFileInfoManaged info = new MediaFileInfoManaged();
      mXYSDK.getMediaFileType(fileName, info);
      return info;
    }

    //for SDK
    public void setWebProxy(String host, int port, int recvBufferSize = 1024)
    {
        mLogger.Info($"setWebProxy host {host} port {port} recvBuffSize {recvBufferSize}");
      // The proxy goes to the access, whiteboard and annotation WebSocket managers with the
      // receive buffer size, and to the HTTP connector with only host and port.
      mAccessMgr.setWebProxy(host, port, recvBufferSize);
      HttpConnector.SetProxy(host, port);
      mWhiteboardMgr.setWebProxy(host, port, recvBufferSize);
      mAnnotationMgr.setWebProxy(host, port, recvBufferSize);
    }

    //for SDK
    public void setMediaProxy(string host, int port)
    {
        // The media proxy lives in the provision, so updateConfig must follow for the SDK to use
        // it.
        mRestAPI.setMediaProxy(host, port);
        updateConfig();
    }

    //for SDK
    public void setAppVideoParam(AppVideoParam param)
    {
        VideoCaptureCapabilityManaged cap = new VideoCaptureCapabilityManaged();
        // Only the two listed resolution strings set a capture limit on the first camera, both at
        // 60 fps; any other value sets no limit.
        if (param.MaxTxResolution == "640_360")
        {
            cap.frameRate = 60;
            cap.width = 640;
            cap.height = 480;
            mNativeMedia.SetCameraCapabilityLimit(VideoCaptureOrdinalManaged.VID_CAP_ORD_1, cap);
        }
        else if (param.MaxTxResolution == "1280_720")
        {
            cap.frameRate = 60;
            cap.width = 1280;
            cap.height = 720;
            mNativeMedia.SetCameraCapabilityLimit(VideoCaptureOrdinalManaged.VID_CAP_ORD_1, cap);
        }
        // The parameters go to the REST facade for every value, whether or not a camera limit was
        // set above.
        mRestAPI.setAppVideoParam(param);
    }

    public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio)
    {
        // Starts from the fixed mask 974 with domain 1. If either external audio input is on, it
        // switches to domain 0 and clears the bit worth 128, e.g. 974 becomes 846. The init delay
        // sent is always 0.
        uint audioFeatures = 974u;
        uint audioDomain = 1u;
        if (externalContentAudio | externalPeopleAudio)
        {
            audioDomain = 0;
            audioFeatures &= ~128u;
        }
        // mAudioFeatures and mAudioInitDelay are left untouched, so a later enableAGC,
        // enbaleEchoSuppressDT or setAudioInitDelay call sends the stored mask with domain 1
        // again.
        mXYSDK.setAudioFeatures(audioDomain, audioFeatures, 0);

        mNativeMedia.EnabelExternalMediaInput(externalPeopleVideo, externalPeopleAudio, externalContentVideo, externalContentAudio);
    }

    public bool InputExternalVideoData(ExternalVideoData videoData)
    {
        return mNativeMedia.InputExternalVideoData(videoData);
    }

    public bool InputExternalAudioData(ExternalAudioData audioData)
    {
        return mNativeMedia.InputExternalAudioData(audioData);
    }
    public void SetVideoBkColor(byte r, byte g, byte b)
    {
        mNativeMedia.SetVideoBkColor(r, g, b);
    }
    public AudioMeterInfoManaged[] GetRemoteAudioMeters()
    {
        return mNativeMedia.GetRemoteAudioMeters();
    }

    public void SetVideoCapturePaused(VideoCaptureOrdinalManaged ordinal,bool bPaused)
    {
        mNativeMedia.SetVideoCapturePaused(ordinal, bPaused);
    }
    /// <summary>
    /// 连接到指定WebsocketUrl， 
    /// </summary>
    /// <param name="url"></param>
    public void accessServerConnect(System.Uri url)
    {
      // The argument is stored even when it is null, so a later reconnect after a call ends can
      // tell whether an external URL was given.
      mExternalWSUrl = url;
      if (url == null)
      {
        // With no URL, the push-server URI is derived from the signaling version captured in the
        // constructor.
        url = mRestAPI.getPushServerUri(mSigVersion);
      }

      mAccessMgr.connect(url);
    }

    public void accessServerDisconnect()
    {
      mAccessMgr.disconnect();
    }

    public void logMgrUpdateLogServer()
    {
      mLogMgr.updateLogServer(mRestAPI.getLogServer());
    }

    public void notifyCallMsgReceived(byte[] sigMsg, bool isSurv)
    {
      mXYSDK.notifyCallMsgReceived(sigMsg, isSurv);
    }

    public void notifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, String netKey)
    {

        // An empty or null address is reported as a disconnect: the SDK gets an empty address,
        // type 0 and an empty key, and nothing else is refreshed.
        if (string.IsNullOrEmpty(ipAddr))
        {
            mXYSDK.notifyNetworkChanged("", 0, "");    //网络断开置空ip地址
        }
        else
        {
            // On a real network change the provision is pushed again first, before the server
            // address is resolved and the SDK is told about the new network.
            updateConfig();
            //解决修改别名后无法选路问题
            DBAddressInfo mDBAddressInfo = mRestAPI.ServerAddress();
            // The configured server name is resolved with a blocking DNS lookup, and the first
            // address returned goes to the SDK as cloudIPAddress. An empty result sends nothing.
            try
            {
                //修改后是重新获取配置的ip opendns返回的是别名，需要手动获取ip地址
                IPAddress[] serIP = Dns.GetHostAddresses(mDBAddressInfo.mServerAddress);
                if (null != serIP && serIP.Length > 0)
                {
                    string json = "{\"cloudIPAddress\":\"" + serIP[0].ToString() + "\"}";
                    mXYSDK.setConfig(json);
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged; the network change is still reported to the SDK
                // below.
                mLogger.Error(ex);
            }
            mXYSDK.notifyNetworkChanged(ipAddr, (int)networkType, netKey);
        }
    }

    public void StartPlayRing(String wavfile, Int32 loopTimes)
    {
      mNativeMedia.StartPlayRing(wavfile, loopTimes);
    }

    public void StopPlayRing()
    {
      mNativeMedia.StopPlayRing();
    }

    public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool bListen)
    {
      mNativeMedia.EnableListenTest(ordinal, bListen);
    }

    //pvconf
    public void reportVersionInfo(RegisterVersionInfo info)
    {
      mAccessMgr.register(info);
    }

    public void startDrawing(String color, Int32 width, List<System.Windows.Point> pointList)
    {
      // Whiteboard strokes go out with an empty id string, while the annotation methods below pass
      // the caller's cid.
      mWhiteboardMgr.startDrawing(color, width, pointList,"");
    }

    public void continueDrawing(List<System.Windows.Point> pointList, bool isComplete)
    {
      mWhiteboardMgr.continueDrawing(pointList, isComplete,"");
    }

    public void clearWhiteboard()
    {
      mWhiteboardMgr.clearAllLines();
    }
    
    public void updateAnnotation(AnnotationStateInfoManaged info,bool mIsOpenBySelf)
    {
      // The annotation manager gets the state together with the caller's own flag, because
      // onAnnotationStateChanged below only raises the UI event.
      mAnnotationMgr.onAnnotationStateChanged(info, mIsOpenBySelf);
    }

    public void startAnnotationDrawing(String color, Int32 width, List<System.Windows.Point> pointList,string cid)
    {
      mAnnotationMgr.startDrawing(color, width, pointList,cid);
    }

    public void continueAnnotationDrawing(List<System.Windows.Point> pointList, bool isComplete,string cid)
    {
      mAnnotationMgr.continueDrawing(pointList, isComplete,cid);
    }

    public void notifyAnnotationRecved(string cid)
    {
      mAnnotationMgr.notifyAnnotationRecved(cid);
    }


    public void SetStartAnnotationWithClear(bool clear)
    {
        // Only stores the setting on the annotation manager; it applies when the manager next
        // starts drawing.
        mAnnotationMgr.NeedClearLine = clear;
    }
    public void clearAnnotation()
    {
      mAnnotationMgr.clearAllLines();
    }
        //servellance

    public void startSurveillances(String ipcJsonStr)
    {
      mXYSDK.startSurveillances(ipcJsonStr);
    }

    public void stopSurveillances(String ipcJsonStr)
    {
      mXYSDK.stopSurveillances(ipcJsonStr);
    }

    public StatisticsInfo getSurvStatistics()
    {
        StatisticsInfo info = null;
        // Same parsing as getStatisticsInfo: null or empty JSON gives null, but the raw text is
        // not logged.
        String json = mXYSDK.getSurvStatistics();
        if ((null != json) && (json.Length > 0))
        {
            info = (StatisticsInfo)JsonUtil.toObject(json, typeof(StatisticsInfo));
        }
        return info;
    }

    //callback
    public void onCallMsgSendRequest(byte[] info, bool isSurv)
    {
      // The SDK asks to send a signaling message and the bytes go out over the access connection;
      // the reverse direction enters through notifyCallMsgReceived.
      mAccessMgr.sendSignalMessage(info, isSurv);
    }

    public void onCallException(CallExceptionInfoManaged info)
    {
      sdkEventConverter.onCallException(info);
    }

    public void onCallStateUpdated(CallStateChangedInfoManaged info)
    {
        // An established call records its index and hands the call details to the REST facade.
        if (info.state == CallStateManaged.CS_ESTABLISHED)//呼叫成功
        {
            mCallIndex = info.callIndex;
            mRestAPI.UpdateCallInfo(info);
        }
        else if (info.state == CallStateManaged.CS_ENDED )
        {
            // Only this exact end reason triggers a new access connection, to the stored external
            // URL if there is one and otherwise to the derived push-server URI.
            if("SIG:497" == info.reason)
            {
                System.Uri url = (mExternalWSUrl != null) ? mExternalWSUrl : mRestAPI.getPushServerUri(mSigVersion);
                mAccessMgr.connect(url);
            }
            // Any ended call clears the call info held by the REST facade.
            mRestAPI.UpdateCallInfo(null);
        }      
        // Every state change reaches the UI converter, including states other than established and
        // ended, after the handling above.
        sdkEventConverter.CallStateUpdatedToEvent(info);
    }

    public void onOperateRecordAck(string ackData)
    {
      sdkEventConverter.onOperateRecordAck(ackData);
    }

    public void onRecordingStateChanged(RecordStateChangedManaged info)
    {
      sdkEventConverter.onRecordingStateChanged(info);
    }

    public void onRecordingStateNotification(RecordStateNotifyManaged info)
    {
      sdkEventConverter.onRecordingStateNotification(info);
    }

    public void onIMNotification(IMNotificationManaged info)
    {
      sdkEventConverter.onIMNotification(info);
    }

    public void onCallInvitation(IncomingCallInfoManaged info)
    {
        // The remote name is expected to be Base64 of UTF-8 text and is decoded in place. If
        // decoding fails the text is retried with one and then two "=" added, e.g. "YWI" fails but
        // "YWI=" decodes to "ab".
        try
        {
            Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim());
            UTF8Encoding utf8 = new UTF8Encoding(false);
            info.callInfo.remoteName = utf8.GetString(bytes);
         }
        catch (Exception)
        {
            try
            {
                //未知情况重试
                Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "=");
                UTF8Encoding utf8 = new UTF8Encoding(false);
                info.callInfo.remoteName = utf8.GetString(bytes);
            }
            catch (Exception)
            {
                try
                {
                    //未知情况重试
                    Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "==");
                    UTF8Encoding utf8 = new UTF8Encoding(false);
                    info.callInfo.remoteName = utf8.GetString(bytes);
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {

        }
        // The invitation is forwarded whether or not the name could be decoded.
        sdkEventConverter.CallInvitationToEvent(info);
    }

    public void onVideoInputException(VideoExceptionInfoManaged info)
    {
      sdkEventConverter.onVideoInputException(info);
    }

    public void onConfCall(IncomingCallInfoManaged info)
    {
        // Uses the same three-step Base64 decoding of the remote name as onCallInvitation, padding
        // with "=" and then "==", and forwards the call even if every attempt fails.
        try
        {
            Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim());
            UTF8Encoding utf8 = new UTF8Encoding(false);
            info.callInfo.remoteName = utf8.GetString(bytes);
        }
        catch (Exception)
        {
            try
            {
                //未知情况重试
                Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "=");
                UTF8Encoding utf8 = new UTF8Encoding(false);
                info.callInfo.remoteName = utf8.GetString(bytes);
            }
            catch (Exception)
            {
                try
                {
                    //未知情况重试
                    Byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "==");
                    UTF8Encoding utf8 = new UTF8Encoding(false);
                    info.callInfo.remoteName = utf8.GetString(bytes);
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {

        }
        sdkEventConverter.ConfCallToEvent(info);
    }

    public void onLiveStatusNotification(Int32 callIndex, bool isStart, string uri)
    {
      sdkEventConverter.onLiveStatusNotification(callIndex, isStart, uri);
    }

    public void onConfereeStateChanged(ConfereeStateInfoManaged info)
    {
      sdkEventConverter.onConfereeStateChanged(info);
    }

    public void onCallEventReport(CallEventReportInfoManaged info)
    {
      sdkEventConverter.onCallEventReport(info);
    }

    public void onCallReplace(CallReplaceInfoManaged info)
    {
      sdkEventConverter.onCallReplace(info);
    }

    public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
    {
      // The UI converter hears the new state first, and then the whiteboard manager gets it along
      // with whether the board was opened here.
      sdkEventConverter.WhiteboardStateChangedToEvent(info);
      mWhiteboardMgr.onWhiteboardStateChanged(info,mWhiteboardOpenBySelf);
    }

    public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
    {
      // Only the UI event is raised here; the annotation manager is updated when a caller passes
      // the state back through updateAnnotation.
      sdkEventConverter.AnnotationStateChangedToEvent(info);
    }

    public void onSocksProxyValidateCompleted(string errorCode)
    {
      sdkEventConverter.onSocksProxyValidateCompleted(errorCode);
    }

    public void onMicDataByAEReady(bool isFloat, uint samplesPerSec, uint numChannels, uint bitsPerSample, uint containerSize, UInt64 timeStamp, IntPtr dataPtr, uint dataLen)
    {
      sdkEventConverter.onMicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
    }
    public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
    {
      sdkEventConverter.onConfMgmtStateChanged(info);
    }

    //UI
    public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
    {
      //底层API中对分辨率有修正，这里需转换得到最终大小
      mNativeMedia.AddVideoCapRequest(info.sourceId, info.isContent, info.width, info.height, (int) info.framerate);
      // The capture request is registered with native media before the UI is told about it, so the
      // source is already known when the event is handled.
      sdkEventConverter.VideoSourceRequestedToEvent(info);
    }

    public void onVideoSourceReleased(SourceIDInfoManaged info)
    {
      // The capture request is removed before the UI hears of the release, the reverse of
      // onVideoSourceRequested.
      mNativeMedia.RemoveVideoCapRequest(info.sourceId, info.isContent);
      sdkEventConverter.VideoSourceReleasedToEvent(info);
    }

    public void onAudioSourceRequested(SourceIDInfoManaged info)
    {
      // Audio sources raise UI events after native media is updated; the sink callbacks below only
      // update native media and raise no event.
      mNativeMedia.AddAudioCaptureStream(info.sourceId, info.isContent, info.sourceKey);
      sdkEventConverter.AudioSourceRequestedToEvent(info);
    }

    public void onAudioSourceReleased(SourceIDInfoManaged info)
    {
      mNativeMedia.RemoveAudioCaptureStream(info.sourceId, info.isContent, info.sourceKey);
      sdkEventConverter.AudioSourceReleasedToEvent(info);
    }

    public void onAudioSinkRequested(SourceIDInfoManaged info)
    {
      mNativeMedia.AddAudioRenderStream(info.sourceId, info.isContent, info.sourceKey);
    }

    public void onAudioSinkReleased(SourceIDInfoManaged info)
    {
      mNativeMedia.RemoveAduioRenderStream(info.sourceId, info.isContent, info.sourceKey);
    }

    public void onCDRReport(CDREventInfoManaged info)
    {
      // Call detail records and event reports from the SDK are handed to the REST facade and not
      // shown to the UI.
      mRestAPI.sendCDRReport(info);
    }

    public void onEventReport(EventReportInfoManaged info)
    {
      mRestAPI.sendEventReport(info);
    }


    public void onVideoStreamChanged(LayoutChangedInfoManaged info)
    {
      int i = 0;

      // A null layout ends the callback at once, so neither native media nor the UI hears about
      // it.
      if (null == info)
        return;

      List<VideoStreamInfoManaged> vidStreams = new List<VideoStreamInfoManaged>();
      for (i = 0; i < info.layoutInfos.Length; i++)
      {
        // Only entries in the paused state become stream records for native media; entries in any
        // other state are left out of the list.
        if (info.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.LVS_PAUSED)//与ios保持一致 降为一个常量
        {
          VideoStreamInfoManaged stream = new VideoStreamInfoManaged();
          stream.sourceID = info.layoutInfos[i].dataSourceID;
          stream.bAudioMuted = info.layoutInfos[i].isAudioMute;
          stream.viewHandle = info.layoutInfos[i].layoutUIResources.viewId;
          // Only PC_CLIENT decodes the Base64 remote name into a display name; other device types
          // always get an empty name.
          if (mWinDeviceType == WinDeviceType.PC_CLIENT)//只有PC端使用用户名和dataSrcId组合展示，Bruce端接口不会传userNameBase64。
          {
              try
              {
                  Byte[] bytes = Convert.FromBase64String(info.layoutInfos[i].remoteName);
                  UTF8Encoding utf8 = new UTF8Encoding(false);
                  stream.displayName = utf8.GetString(bytes);
              }
              catch (FormatException ex)
              {
                  // Only a malformed Base64 string is caught here; it is logged and the stream
                  // keeps an empty display name.
                  mLogger.Error(ex);
                  stream.displayName = "";
              }
          }
          else
              stream.displayName = "";
          vidStreams.Add(stream);
        }
      }
      // The whole list is sent every time, even when it is empty, so native media always gets the
      // full set of paused streams from the latest layout.
      mNativeMedia.UpdateVideoStreams(vidStreams.ToArray());

      sdkEventConverter.VideoStreamChangedToEvent(info);
    }

    /// <summary>
    /// Same processing as the LayoutChangedInfoManaged overload, reading layoutState and uiResource
    /// instead, and raising the UI-specific layout event at the end.
    /// </summary>
    public void onVideoStreamChanged(UILayoutResultManaged info)
    {
        int i = 0;

        if (null == info)
            return;

        List<VideoStreamInfoManaged> vidStreams = new List<VideoStreamInfoManaged>();
        for (i = 0; i < info.layoutInfos.Length; i++)
        {
            if (info.layoutInfos[i].layoutState == LayoutVideoStateManaged.LVS_PAUSED)
            {
                VideoStreamInfoManaged stream = new VideoStreamInfoManaged();
                stream.sourceID = info.layoutInfos[i].dataSourceID;
                stream.bAudioMuted = info.layoutInfos[i].isAudioMute;
                stream.viewHandle = info.layoutInfos[i].uiResource.viewId;
                if (mWinDeviceType == WinDeviceType.PC_CLIENT)//只有PC端使用用户名和dataSrcId组合展示，Bruce端接口不会传userNameBase64。
                {
                    try
                    {
                        Byte[] bytes = Convert.FromBase64String(info.layoutInfos[i].remoteName);
                        UTF8Encoding utf8 = new UTF8Encoding(false);
                        stream.displayName = utf8.GetString(bytes);
                    }
                    catch (FormatException ex)
                    {
                        mLogger.Error(ex);
                        stream.displayName = "";
                    }
                }
                else
                    stream.displayName = "";
                vidStreams.Add(stream);
            }
        }
        mNativeMedia.UpdateVideoStreams(vidStreams.ToArray());

        sdkEventConverter.VideoStreamChangedUIToEvent(info);
    }

    public void onConfInfoChanged(ConfInfoManaged info)
    {
      sdkEventConverter.onConfInfoChanged(info);
    }

    public void onHoldMedia(Int32 callIndex, bool onHold)
    {
      sdkEventConverter.onHoldMedia(callIndex, onHold);
    }

 
    public void onNetworkIndicatorLevel(Int32 level)
    {
      sdkEventConverter.onNetworkIndicatorLevel(level);
    }

    public void onRosterChanged(RosterInfoManaged rosterInfo)
    {
        mLogger.Info($"onRosterChanged=====>seqId:{rosterInfo.seqId}");
      sdkEventConverter.onRosterChanged(rosterInfo);
    }

    public void onFileReady()
    {
    }

    public void onRecordExpired()
    {
    }

    //surveillancesdk无以下回调
    public void onFaceDetected() {
    }

    public void onMotionDetected()
    {
    }

    public void onHowlingDetected() {
    }

    public void onAiFaceRecv(AIParamManaged info) {
      sdkEventConverter.onAiFaceRecv(info);
    }

    public void onBroadcastRecv(String info)
    {
      sdkEventConverter.onBroadcastRecv(info);
    }

    public void onInspectionInfoChange(InspectionInfoManaged info)
    {
      sdkEventConverter.onInspectionInfoChange(info);
    }

    public void onMicClippingDetected()
    {
      sdkEventConverter.onMicClippingDetected();
    }
    public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
    {
        // The SDK's requested level is applied straight to the microphone endpoint volume, without
        // a UI event.
        mNativeMedia.SetMicEndpointVolume(info.volumeDB);
    }

    public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
    {
        sdkEventConverter.onMicArrayBestMicChanged(info);
    }

    public void onUdpBlockReport()
    {
        sdkEventConverter.onUdpBlockReport();
    }

    public void onStartMotor(CameraOperateManaged info)
    {
      sdkEventConverter.onStartMotor(info);
    }

    public void onStopMotor()
    {
      sdkEventConverter.onStopMotor();
    }

    public void onStopTiltCamera()
    {
      sdkEventConverter.onStopTiltCamera();
    }

    public void onStopZoom()
    {
      sdkEventConverter.onStopZoom();
    }

    public void onUploadFile()
    {
    }

    public void onEVBiasChange()
    {
    }

    public void onEVBiasReset()
    {
    }
    /// <summary>
    /// sdk桌面共享主源回调消息提示:不可用状态，状态恢复
    /// </summary>
    /// <param name="status"></param>
    public void onVideoStatusChange(int status) {
        sdkEventConverter.onVideoStatusChange(status);
    }

    public void onRelayInfoChanged()
    {
    }

    public void onMediaException()
    {
    }

    public void onDummyKeyFrameRequest()
    {

    }

    public void onMediaFileEvent(MediaFileEventArgMananged arg)
    {
      mLogger.Info(
                $@"onMediaFileEvent: event type {arg.eventType} error code {arg.errorCode} progress {arg.position} hasAudio {arg.hasAudio} hasVideo {
                  arg.hasVideo
                } width {arg.videoWidth} height {arg.videoHeight} aw {arg.aspectRatioW} ah {arg.aspectRatioH} duration {
                  arg.duration
                }");

      // Starting playback starts rendering the media file, and an error or completion stops it;
      // all other event types only reach the UI.
      switch (arg.eventType)
      {
        case MediaFileEventTypeMananged.StartPlayed:
          mNativeMedia.StartMediafileRendering();
          break;
        case MediaFileEventTypeMananged.Error:
          mNativeMedia.StopMediafileRendering();
          break;
        case MediaFileEventTypeMananged.Completed:
          mNativeMedia.StopMediafileRendering();
          break;
      }

      // Every media-file event is forwarded, after any rendering change above.
      sdkEventConverter.MediaFileEventToEvent(arg);
    }

    public void onDualStreamStateChanged(Int32 callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
    {
      sdkEventConverter.onDualStreamStateChanged(callIndex, state, mode, reason);
    }

    //extra 
    public void onExStreamStateChanged(ExStreamStateManaged info)
    {
      sdkEventConverter.onExStreamStateChanged(info);
    }

    public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
    {
      sdkEventConverter.onExStreamVideoReceived(info);
    }

    public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
    {
      sdkEventConverter.onExStreamVideoRemoved(info);
    }

    //extra 
    public void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available)
    {
    }

    //extra 
    public void onAudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf)
    {
      // Only changes made outside this program reach the UI; changes made here skip the event but
      // still go to the SDK below.
      if (!changedBySelf)
      {
        nativeMediaEventConverter.AudioVolumeChangedToEvent(type, changedBySelf);
      }
      AudioDeviceTypeManaged ty;
      AudioDeviceEventManaged evt = null;
      // For local render or local capture the current volume is read from native media and passed
      // to the SDK when one is available; other device types stop here.
      if (type == AudioDeviceTypeManaged.LOCAL_RENDER)
      {
        ty = AudioDeviceTypeManaged.LOCAL_RENDER;
        evt = mNativeMedia.GetAudioDeviceVolume(ty);
        if (null != evt)
          mXYSDK.notifyAudioDeviceEvent(ty, evt);
      }
      if (type == AudioDeviceTypeManaged.LOCAL_CAPTURE)
      {
        ty = AudioDeviceTypeManaged.LOCAL_CAPTURE;
        evt = mNativeMedia.GetAudioDeviceVolume(ty);
        if (null != evt)
          mXYSDK.notifyAudioDeviceEvent(ty, evt);
      }
    }

    public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
    {
      nativeMediaEventConverter.onMediaDeviceChanged(evtParam);
    }

    public void onCameraCardHasContent(bool hasContent)
    {
      nativeMediaEventConverter.onCameraCardHasContent(hasContent);
    }

    public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
    {
      nativeMediaEventConverter.onMediaDeviceError(errParam);
    }

    public void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
    {
      nativeMediaEventConverter.onAudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
    }

    public void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
    {
      // A reset device's parameters go straight to the SDK so it can continue with the new format.
      mXYSDK.setAudioDeviceParam(type, param);
    }

    public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
    {
      nativeMediaEventConverter.onMicConnectionStatusChanged(statusParam);
    }

    public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
    {
      nativeMediaEventConverter.onVideoCaptureEvent(evt, param);
    }

    public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
    {
      nativeMediaEventConverter.OnAppWindowCaptureState(isClosed, isOccluded, isPaused);
    }

    public void onSurveillanceLayoutInfoChanged(string layoutStr)
    {
      // The layout JSON is parsed first, and a null result returns before either native media or
      // the UI is told.
      SurResp response = (SurResp)JsonUtil.toObject(layoutStr, typeof(SurResp));
      if (null == response)
        return;
      List<VideoStreamInfoManaged> vidStreams = new List<VideoStreamInfoManaged>();
      for (int i = 0; i < response.layoutList.Count; i++)
      {
        SurRespItemModel item = response.layoutList[i];
        // Only items whose stream has been received become stream records, always unmuted and with
        // an empty display name.
        if (item.status == SurveillanceStatus.SURVEILLANCE_STATUS_STREAM_RECEIVED)
        {
          VideoStreamInfoManaged stream = new VideoStreamInfoManaged();
          stream.sourceID = item.dataSourceID;
          stream.bAudioMuted = false;
          // The numeric view handler from the JSON is cast to a window handle for native media.
          stream.viewHandle = (IntPtr)item.viewHandler;
          stream.displayName = "";
          vidStreams.Add(stream);
        }
      }

      mNativeMedia.UpdateVideoStreams(vidStreams.ToArray());
      // Native media gets the updated stream list before the UI converter gets the raw layout
      // string.
      sdkEventConverter.onSurveillanceLayoutInfoChanged(layoutStr);
    }

    public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
    {
      sdkEventConverter.onVideoInputAbnormalDetected(bFrozen, bPureColor);
    }

    public void restGetThirdPlatform()
    {
        mRestAPI.GetThirdPlatform();
    }
    public void restThirdLogin(String type, String code, String personid)
    {
        mRestAPI.restThirdLogin(type, code, personid);
    }

    public void restGetCallHistory()
    {
        mRestAPI.GetCallHistory();
    }
    public void setWhiteBordUrlPrefix(string prefix)
    {
        // One prefix is set on both the whiteboard and the annotation managers.
        mWhiteboardMgr.setHostUrlPrefix(prefix);
        mAnnotationMgr.setHostUrlPrefix(prefix);
    }

    public void getCloudMeetingList(int uid = -1)
    {
       mRestAPI.getCloudMeetingList(uid);
    }




    public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info)
    {
      sdkEventConverter.onVideoStreamInfo(info);
    }

    public void restGetVodFolderInfo()
    {
       mRestAPI.GetVodFolderListinfo();
    }

    /// <summary>
    /// SDK获取登录二维码
    /// </summary>
    public void getLoginQRInfo()
    {
      mRestAPI.GetLoginQRInfo();
    }

    public void getLoginQRcodeStatus()
    {
      mRestAPI.GetLoginQRcodeStatus();
    }
    public void QRLogin()
    {
        mRestAPI.QRlogin();
    }

    public void RestCheckAutoScanLogin(ScanLoginTickets ticket)
    {
      mRestAPI.CheckAutoScanLogin(ticket);
    }

    public string dbGetQRloginConfig()
    {
      return mDbMgr.GetQRloginConfigr();
    }

    public void updateQRloginConfig(DBQRloginConfig config)
    {
      mDbMgr.updateQRloginConfig(config, false);
    }

    public void getmeetingSchduler(double starttime)
    {
       mRestAPI.getmeetingSchduler(starttime);
    }

    public void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain)
    {
      mDbMgr.UpdateEnterpriseDomain(domain);
    }

    public DBEnterpriseDomain getEnterpriseDomain()
    {
      return mDbMgr.GetEnterpriseDomain();
    }

    public void getLdapEnterpriseDomain(string emailOrDomain)
    {
       mRestAPI.GetLdapEnterpriseDomain(emailOrDomain);
    }

    public bool getEnteringTone()
    {
      return mDbMgr.GetEnteringTone();
    }

    public void dbUpdateEnteringTone(bool flag)
    {
      mDbMgr.UpdateEnteringTone(flag);
    }

    public void restVerifyCodeLogin(String cellphone, string verifyCode, string displayname)
    {
        mRestAPI.restVerifyCodeLogin(cellphone, verifyCode, displayname);
    }
    public void restAnonymousVerficationCode(String cellphone ,bool annoymous = false)
    {
      mRestAPI.restGetAnonymousVerficationCode(cellphone, annoymous);
    }

    public bool getUserFirstExperience(string userID)
    {
      return mDbMgr.getUserFirstExperience(userID);
    }

    public void AddUserFirstExperience(string userID)
    {
      mDbMgr.AddUserFirstExperience(userID);
    }

    public void RestRegisterAndLoginSetInfo(String mAnonymousNewUserDisplayname, String mAnonymousNewUserPassword,string AnonymousName)
    {
      mRestAPI.RestRegisterAndLoginSetInfo(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword, AnonymousName);
    }

    public UserLoginAutoInfo getUserAutoLoginInfo(string username, string pwd)
    {
      // A blank user name or password returns null without a database query.
      if (String.IsNullOrWhiteSpace(username) || String.IsNullOrWhiteSpace(pwd))
        return null;
      return mDbMgr.getUserAutoLoginInfo(username, pwd);
    }

    public void updateOrAddUserAutoLoginInfo(string username, string pwd, DateTime startTime, string loginResponseInfo)
    {
      // Nothing is written unless user name, password and login response are all non-blank and the
      // start time is not DateTime.MinValue.
      if (!(!String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(pwd) && !String.IsNullOrWhiteSpace(loginResponseInfo))
        || startTime == DateTime.MinValue)
        return;
      mDbMgr.updateOrAddUserAutoLoginInfo(username, pwd, startTime, loginResponseInfo);
    }

    public void DelteAllUserLoginAutoInfo()
    {
      mDbMgr.DelteAllUserLoginAutoInfo();
    }

    public void restGetZoneDomain(Action action, Dictionary<string, object> paramMap)
    {
      mRestAPI.QueryZoneDomain(action, paramMap);
    }

    public void onInOutReminder(InOutReminderManaged inOutObj)
    {
      sdkEventConverter.onInOutReminder(inOutObj);
    }

    public void OnNeedChangeCallMode(CallModeInfoManaged info)
    {
      sdkEventConverter.OnNeedChangeCallMode(info);
    }

    public void SetLoginPath(String loginPath, String loginToken, bool detect)
    {
      mRestAPI.SetLoginPath(loginPath, loginToken, detect);
    }

    public void LXLogin(String token, String path)
    {
      mRestAPI.LXlogin(token, path);
    }

    //localAudioShareContent
    public void suspendAudioShareContent(bool isSuspended)
    {
        // The argument is inverted: suspending turns loopback capture as content off, and resuming
        // turns it back on.
        mNativeMedia.SetLoopbackCaptureAsContent(!isSuspended);
    }

    public void restGetOnlyScheduledCall(String meetingNumber)
    {
      mRestAPI.restGetOnlyScheduledCall(meetingNumber);
    }

    public void restModifyConferenceConfig(String meetingNumber, bool flag)
    {
      mRestAPI.restModifyConferenceConfig(meetingNumber, flag);
    }

    public void ResetData()
    {
        mRestAPI.ResetData();
    }

    /// <summary>
    /// 请求手机重连ws的回调接口
    /// </summary>
    public void OnReconnectWsReq()
    {
        // Asks the access manager to reconnect its WebSocket at once, and does nothing if no
        // access manager exists.
        if (mAccessMgr != null) mAccessMgr.ReconnectWsNow();
    }

    public InitRestAPI InitAPI()
    {
        return mRestAPI.InitAPI;
    }

    public AccountRestAPI AccountAPI()
    {
        return mRestAPI.AccountAPI;
    }

    public MeetingRestAPI MeetingAPI()
    {
        return mRestAPI.MeetingAPI;
    }

    public AppRestAPI AppAPI()
    {
        return mRestAPI.AppAPI;
    }


    public void restGetMeetingConflictInfo(Action action)
    {
        mRestAPI.GetMeetingConflictInfo(action);
    }

    public void restFinishConflictConference(Action action, string meetingId)
    {
        mRestAPI.restFinishConflictConference(action,meetingId);
    }

    public void endDynamicGroup(string meetingId, string conferenceNo, string di)
    {
        mRestAPI.endDynamicGroup(meetingId, conferenceNo, di);
    }


    public void restCheckIfHost(String userId, String number, String id="")
    {
        mRestAPI.CheckIfHost(userId, number,id);
    }

    public void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
    {
        sdkEventConverter.onCurrentSpeakers(speakersList);
    }
    /// <summary>
    /// These accessors hand out the converter objects through their event interfaces, so the UI can
    /// subscribe to events that the callbacks above raise.
    /// </summary>
    public WinXYSDKEvents WinXYSDKEvents()
    {
      return sdkEventConverter;
    }

    public NativeMediaEvents NativeMediaEvents()
    {
      return nativeMediaEventConverter;
    }

    public LogUploadEvents LogUploadEvents()
    {
      return logUploadEventConverter;
    }

    public AccessEvents AccessEvents()
    {
      return accessEventConverter;
    }

    public DrawingBoardEvents AnnotationEvents()
    {
      return annotationEventConverter;
    }

    public DrawingBoardEvents WhiteboardEvents()
    {
      return whiteboardEventConverter;
    }
  }
}
