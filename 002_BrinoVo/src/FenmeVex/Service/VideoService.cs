/*
 * Lazily created singleton that forwards camera, preview flip, video mute and device-list calls to
 * the Nemo service object. It also has a helper that matches a newly arrived device to a capture
 * entry. The forwarding methods use the null-conditional operator, so when the factory returns
 * null they do nothing and the list getters return null. IsLocalPreviewFlip is only a stored flag
 * here, and this class never passes it on.
 */
using System;
using System.Linq;
using log4net;
using VellaLix.Service;
using VellaLix.Utils.Common;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class VideoService
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger("VideoService");
        /// <summary>
        /// Lazy&lt;T&gt; builds the single instance on the first GetService call. Its default mode
        /// is thread-safe, so concurrent first calls share one instance.
        /// </summary>
        private static readonly Lazy<VideoService> Lazy = new Lazy<VideoService>(() => new VideoService());

        /// <summary>
        /// 本地预览视频镜像
        /// </summary>
        public bool IsLocalPreviewFlip { get; set; } = true;

        #endregion

        #region Constructors

        private VideoService()
        {
        }

        #endregion

        #region Methods

        private void RegisterEventHandler()
        {
            var nemoService = NemoServiceFactory.getNemoService();
            if (nemoService == null)
            {
                return;
            }

        }
        public static VideoService GetService()
        {
            return Lazy.Value;
        }


        /// <summary>
        /// Searches in three passes and returns on the first hit. First it checks whether the
        /// event's instance path contains the whole device ID, then whether it contains the suffix
        /// from GetLast(17), and otherwise it takes the last entry. Both sides go through
        /// RemoveSpecialCharacters and are lowercased, so an ID of ABCD matches a path containing
        /// abcd.
        /// </summary>
        public MediaDevInfoManaged GetArrivedDeviceinfo(MediaDevEventParamManaged evtParam, MediaDevInfoManaged[] VideoCaptureInfos)
        {
            Log.Info("Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:" + evtParam.devInstancePath);
            MediaDevInfoManaged mediaDevInfo = new MediaDevInfoManaged();
            bool isFounded = false;
            string evtParamdevInstancePath = evtParam.devInstancePath.RemoveSpecialCharacters();
            for (int i = 0; i < VideoCaptureInfos.Length; i++)
            {
                Log.Info(string.Format("Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:{0},VideoCaptureInfos[i] is:{1}", evtParam.devInstancePath,VideoCaptureInfos[i]));
                string deviceId = VideoCaptureInfos[i].deviceId.RemoveSpecialCharacters();
                // An ID that normalizes to an empty string matches any path, since Contains with
                // an empty string is true.
                if (evtParamdevInstancePath.ToLower().Contains(deviceId.ToLower()))
                {
                    isFounded = true;
                    mediaDevInfo = VideoCaptureInfos[i];
                    return mediaDevInfo;
                }
            }

            if (!isFounded)
            {
                for (int i = 0; i < VideoCaptureInfos.Length; i++)
                {
                    var length1 = VideoCaptureInfos[i].deviceId.Length;
                    // Runs only when no full ID matched, and accepts a path that contains just the
                    // tail of the device ID.
                    var deviceIdRight = VideoCaptureInfos[i].deviceId.GetLast(17).RemoveSpecialCharacters();
                    if (evtParamdevInstancePath.ToLower().Contains(deviceIdRight.ToLower()))
                    {
                        isFounded = true;
                        mediaDevInfo = VideoCaptureInfos[i];
                        return mediaDevInfo;
                    }
                }
            }

            if (!isFounded)
            {
                // Fallback when nothing matched. Last() throws InvalidOperationException on an
                // empty array, and a null array has already thrown at the Length check.
                mediaDevInfo = VideoCaptureInfos.Last();
            }

            return mediaDevInfo;
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        /// <param name="ordinal"></param>
        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            NemoServiceFactory.getNemoService()?.StopCamera(ordinal);
        }

        /// <summary>
        /// 打开视频
        /// </summary>
        /// <param name="ordinal"></param>
        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            NemoServiceFactory.getNemoService()?.StartCamera(ordinal);
        }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
        {
            NemoServiceFactory.getNemoService()?.SetLocalPreviewFlipping(ordinal, flipping);
        }

        public void SetVideoMute(int callIndex, bool bMute)
        {
            NemoServiceFactory.getNemoService()?.SetVideoMute(callIndex, bMute);
        }

        public MediaDevInfoManaged[] GetVideoCaptureDevList()
        {
            // Returns null, not an empty array, when the Nemo service is unavailable.
            return NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.XYMDT_VIDEO_CAPTURE);
        }

        public MediaDevInfoManaged[] GetVideoRenderDevList()
        {
            return NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.XYMDT_VIDEO_RENDER);
        }

        public void ChooseVideoDev(ChooseDevParamManaged chooseDevParams)
        {
            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParams);
        }

        #endregion
    }
}
