/*
 * Holds one shared instance that wraps the audio functions of the Nemo service: device lists and
 * selection, endpoint volume, mute, ring playback, per-source-key render and capture limits, and
 * audio-engine dump folders. Creating the instance subscribes to the service's OnInDRCNotify and
 * routes each reported gain to SetAudioInDRCParam. IsAudioTesting exposes its changes as an
 * observable built over a private event.
 */
using log4net;
using FenmeVex.Common;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Windows.Interop;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class AudioService
    {
        private static readonly ILog Log = LogManager.GetLogger("AudioService");

        /// <summary>
        /// The constructor, and with it the DRC subscription, runs on the first GetService call.
        /// getNemoService() must return non-null then, since no ?. is used there.
        /// </summary>
        private static readonly Lazy<AudioService> Lazy = new Lazy<AudioService>(() => new AudioService());
        public static AudioService GetService()
        {
            return Lazy.Value;
        }

        private event Action<bool> mAudioTestChangedEvent;
        /// <summary>
        /// Subscribing attaches a handler to the private event and disposing detaches it; without
        /// subscribers the setter's ?.Invoke does nothing.
        /// </summary>
        public IObservable<bool> AudioTestChangedEvent => Observable.FromEvent<bool>(action => { mAudioTestChangedEvent += action; },
            action => { mAudioTestChangedEvent -= action; });


        private bool mIsAudioTesting = false;
        public bool IsAudioTesting
        {
            get
            {
                return mIsAudioTesting;
            }
            set
            {
                // Only real transitions reach subscribers; setting the same value twice raises the
                // event once.
                if (mIsAudioTesting == value)
                    return;
                mIsAudioTesting = value;
                mAudioTestChangedEvent?.Invoke(mIsAudioTesting);//see AudioTest.xaml.cs OnAudioTestChanged
            }
        }

        /// <summary>
        /// Starts null and is only stored here by outside code; GetRemoteAudioMeters returns a
        /// fresh array without touching this property.
        /// </summary>
        public AudioMeterInfoManaged[] AudioMeterInfos { get; set; } = null;
      
        //启停Audio Dump
        public bool EnabledAEDumper { get; set; } = true;
        public bool IsAEDump { get; set; } = false;

        private AudioService() {

            // Each notification builds a one-value sequence, so every gain leads to exactly one
            // SetAudioInDRCParam call. That call is scheduled through ObserveOnDispatcher instead
            // of running inside the handler.
            NemoServiceFactory.getNemoService().AccessEvents().OnInDRCNotify +=  notify => 
            {
                //自动增益抢占控制台滑动条缩放问题,必须将gain松耦合处理
                Observable.Return(notify.gain).ObserveOnDispatcher().XySubscribe(SetAudioInDRCParam);
            };
        }

        public string AEDumperPath => AppPathUtils.GetAppDataPath() + "\\AEDumper";
        public string AEDumperUploadPath => AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
        /// <summary>
        /// Concatenated with backslashes and given a trailing separator. It lies inside
        /// AEDumperPath, so the recursive delete in InitAEDumper also removes it.
        /// </summary>
        public string AEDumperSavePath => (AEDumperPath) + "\\audiodump.save\\";



        public void InitAEDumper()
        {
            Log.Info("InitAEDumper, enter, mEnabledAEDumper: " + EnabledAEDumper.ToString());

            if (EnabledAEDumper)
            {
                // Deletes any earlier folder recursively and recreates it empty. A failure, such
                // as a locked file, is only logged and InitAEDumper carries on.
                try
                {
                    if (Directory.Exists(AEDumperPath))
                    {
                        Directory.Delete(AEDumperPath, true);
                    }
                    Directory.CreateDirectory(AEDumperPath);
                }
                catch (Exception ex)
                {
                    Log.Warn("AEDumperPath e: " + ex);
                }

                Log.Info("InitAEDumper, not invoke enableAEDumper().");
            }
            else
            {
                // The disabled branch goes through ?. and skips the call when no service exists,
                // while DisableAEDumper below does not.
                NemoServiceFactory.getNemoService()?.disableAEDumper();
            }

            Log.Info("InitAEDumper, exit.");
        }

        public void EnableAEDumper(string path, uint capacityInMB)
        {
            NemoServiceFactory.getNemoService().enableAEDumper(path, capacityInMB);
        }

        public void DisableAEDumper()
        {
            NemoServiceFactory.getNemoService().disableAEDumper();
        }

        public void MarkAEDumper() => NemoServiceFactory.getNemoService().markAEDumper();


        /// <summary>
        /// 获取扬声器音量 0~100 %
        /// </summary>
        /// <returns></returns>
        public int GetSpeakerEndpointVolumeScaler()
        {
            // The float scaler is multiplied by 100 and the cast truncates, so 0.456 gives 45.6,
            // then 45. A null service makes the product null, and ?? turns it into 0.
            return (int?)(NemoServiceFactory.getNemoService()?.GetSpeakerEndpointVolumeScaler()
                * 100f) ?? 0;
        }
        /// <summary>
        /// 设置扬声器音量 0~100 %
        /// </summary>
        /// <param name="value"></param>
        public void SetSpeakerEndpointVolumeScaler(int value)
        {
            // Divides in double before narrowing, so 45 becomes 0.45f. The float overload further
            // down passes its level through unscaled: SetSpeakerEndpointVolumeScaler(50) selects
            // this int version, while 0.5f selects the float one.
            NemoServiceFactory.getNemoService()?.SetSpeakerEndpointVolumeScaler((float)(value / 100d));
        }


        /// <summary>
        /// 获取麦克风音量 0~100 %
        /// </summary>
        /// <returns></returns>
        public int GetMicEndpointVolumeScaler()
        {
            // Same scaling and truncation as the speaker getter; a null service gives 0.
            return (int?)(NemoServiceFactory.getNemoService()?.GetMicEndpointVolumeScaler()
                * 100f) ?? 0;
        }
        /// <summary>
        /// 设置麦克风音量 0~100 %
        /// </summary>
        /// <param name="value"></param>
        public void SetMicEndpointVolumeScaler(int value)
        {
            NemoServiceFactory.getNemoService()?.SetMicEndpointVolumeScaler((float)(value / 100d));
        }


        public void SetAudioPeakMeterEnabled(bool enabled) => NemoServiceFactory.getNemoService()?.setAudioPeakMeterEnabled(enabled);
        /// <summary>
        /// 音频放音
        /// </summary>
        /// <param name="wavfile">此处传递文件名,格式为相对资源目录</param>
        /// <param name="loopTimes">播放次数,填写负数,则为无限播放</param>
        public void StartPlayRing(string wavfile, int loopTimes = 0)
        {
            NemoServiceFactory.getNemoService()?.StartPlayRing(wavfile, loopTimes);
        }
        /// <summary>
        /// 停止放音
        /// </summary>
        public void StopPlayRing()
        {
            NemoServiceFactory.getNemoService()?.StopPlayRing();
        }

        /// <summary>
        /// 列出所有的录音设备
        /// </summary>
        /// <returns></returns>
        public MediaDevInfoManaged[] GetAudioCaptureDevList()
        {
            // Returns null instead of an empty array when the factory returns null; the render
            // list below behaves the same way.
            return NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.eAudioCapture);
        }
        /// <summary>
        /// 列出所有的放音设备
        /// </summary>
        /// <returns></returns>
        public MediaDevInfoManaged[] GetAudioRenderDevList()
        {
            return NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.eAudioRender);
        }

        /// <summary>
        /// 选择使用的录音/放音设备
        /// </summary>
        /// <param name="chooseDevParams">设备选择参数</param>
        public void ChooseAudioDev(ChooseDevParamManaged chooseDevParams)
        {
            NemoServiceFactory.getNemoService().ChooseMediaDev(chooseDevParams);
        }

        /// <summary>
        /// 重置录音/放音设备
        /// </summary>
        /// <param name="ordinal">设备序号</param>
        public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal)
        {
            NemoServiceFactory.getNemoService().ResetAudioCapture(ordinal);
        }
        public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal)
        {
            NemoServiceFactory.getNemoService().ResetAudioRender(ordinal);
        }


        /// <summary>
        /// 批量获取远端的音频电平差，每次调用取回一批音频电平，以便提升效率。
        /// </summary>
        /// <returns></returns>
        public AudioMeterInfoManaged[] GetRemoteAudioMeters()
        {
            return NemoServiceFactory.getNemoService().GetRemoteAudioMeters();
        }


        /// <summary>
        /// Forwards a limit on a single source key, kept separately for content and non-content
        /// audio by isContent. The Clear methods below remove limits for one of those two kinds.
        /// </summary>
        public void AudioRenderLimitSourceKey(int sourceKey, bool enable, bool isContent)
        {
            NemoServiceFactory.getNemoService().AudioRenderLimitSourceKey(sourceKey, enable, isContent);
        }


        public void AudioCaptureLimitSourceKey(int sourceKey, bool enable, bool isContent)
        {
            NemoServiceFactory.getNemoService().AudioCaptureLimitSourceKey(sourceKey, enable, isContent);
        }

        public void ClearAudioRenderLimitSourceKey(bool isContent)
        {
            NemoServiceFactory.getNemoService().ClearAudioRenderLimitSourceKey(isContent);
        }

        public void ClearAudioCaptureLimitSourceKey(bool isContent)
        {
            NemoServiceFactory.getNemoService().ClearAudioCaptureLimitSourceKey(isContent);
        }

        /// <summary>
        /// Passes the level through without scaling, unlike the int overload that divides by 100.
        /// </summary>
        public void SetSpeakerEndpointVolumeScaler(float level)
        {
            NemoServiceFactory.getNemoService().SetSpeakerEndpointVolumeScaler(level);
        }
        public void SetMicEndpointVolumeScaler(float level)
        {
            NemoServiceFactory.getNemoService().SetMicEndpointVolumeScaler(level);
        }

        public void SetSpeakerVolume(int volume)
        {
            NemoServiceFactory.getNemoService().SetSpeakerVolume(volume);
        }

        public void SetSpeakerMute(bool bMute)
        {
            NemoServiceFactory.getNemoService().SetSpeakerMute(bMute);
        }

        /// <summary>
        /// Callers that omit the type mute through eByProductMute.
        /// </summary>
        public void SetMute(int callIndex, bool bMute, MediaMuteTypeManaged type = MediaMuteTypeManaged.eByProductMute)
        {
            NemoServiceFactory.getNemoService().SetMute(callIndex, bMute, type);
        }




        //本端软静音，联动硬件静音
        public void SetMicMute(int callIndex, bool bMute)
        {
            NemoServiceFactory.getNemoService().SetMicMute(callIndex, bMute);
        }

        /// <summary>
        /// 设置mic硬静音
        /// </summary>
        /// <param name="bMute"></param>
        public void SetSysMicMute(bool bMute)
        {
            NemoServiceFactory.getNemoService().SetSysMicMute(bMute);
        }

        public int GetSpeakerVolume()
        {
            return NemoServiceFactory.getNemoService().GetSpeakerVolume();
        }

        public int GetMicOutEnergy()
        {
            return NemoServiceFactory.getNemoService().GetMicOutEnergy();
        }
        /// <summary>
        /// 设置扬声器自动增益输出加强强度
        /// </summary>        
        public void SetAudioInDRCParam(int gain)
        {
            NemoServiceFactory.getNemoService().setAudioInDRCParam(gain);
        }
    }
}
