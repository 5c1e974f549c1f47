/*
 * Holds one shared instance of face-detection and AI state and forwards badge, user-info and
 * face-detection service calls to the object from NemoServiceFactory.getNemoService(). Three flags
 * live in the low bits of the shared LocalSetting.mFaceDetectSetting byte: bit 0 is badge
 * broadcast, bit 1 is remote face info and bit 2 is the display mode. The bit 0 and bit 1 setters
 * stop the running face-detection service type, start a new one based on both flags, then save the
 * settings through StringDbManager. User info and AI parameters are plain dictionaries keyed by
 * user id and call URI.
 */
using log4net;
using FenmeVex.Common;
using FenmeVex.View;
using FenmeVex.ViewModel;
using FenmeVex.Locator;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Windows;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class AiService
    {
        private static readonly ILog Log = LogManager.GetLogger("AiService");
        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory uses thread-safe initialization, so concurrent
        /// first calls to GetService still create a single instance.
        /// </summary>
        private static readonly Lazy<AiService> Lazy = new Lazy<AiService>(() => new AiService());

        public static AiService GetService()
        {
            return Lazy.Value;
        }

        private AiLayoutMode mAiMode = AiLayoutMode.NONE;
        public AiLayoutMode AiMode
        {
            get { return mAiMode; } 
            // An unchanged value returns at once, so no badge update or log is produced. Switching
            // to LECTURE first pushes a badge whose sourceId is "LocalPreview", then stores the
            // mode.
            set
            {
                if (mAiMode == value)
                    return;
                if(value == AiLayoutMode.LECTURE)
                {
                    BadgeInfoManaged mInfo = new BadgeInfoManaged();
                    mInfo.sourceId = "LocalPreview";
                    UpdateBadgeInfo(mInfo);
                }
                Log.Info("[FD] aimode change clear badge texs");
                mAiMode = value;
            }
        }
        public bool IsCallLayoutAiOn { get; set; } = false;
        public Dictionary<int, AiUserInfoResponse> AiUserInfoDict { get; set; } = new Dictionary<int, AiUserInfoResponse>();
        public Dictionary<string, AIParamManaged> AiParamDict { get; set; } = new Dictionary<string, AIParamManaged>();
        public Dictionary<string, AIParamManaged> ElecBadgePidAiParamDict { get; set; } = new Dictionary<string, AIParamManaged>();

        /// <summary>
        /// Stays -1 until UpdateFDService starts a service, then becomes 2 (badge) or 0 (remote
        /// info). If neither flag is set it keeps the type that was just stopped.
        /// </summary>
        public int FDServiceBusiType { get; set; } = -1;
        private AiService()
        {
        }

        public void ResetAllELectronicBadge()
        {
            // Drops every per-pid entry, then passes null on to the Nemo service's
            // UpdateBadgeInfo.
            ElecBadgePidAiParamDict.Clear();
            UpdateBadgeInfo(null);
        }

        public AiUserInfoResponse FindAiUserInfo(int userId)
        {
            // A missing id yields null instead of the KeyNotFoundException the indexer would
            // throw; FindAiParam does the same for call URIs.
            if (AiUserInfoDict.ContainsKey(userId))
            {
                return AiUserInfoDict[userId];
            }
            return null;
        }

        public AIParamManaged FindAiParam(string calluri)
        {
            if (AiParamDict.ContainsKey(calluri))
            {
                return AiParamDict[calluri];
            }
            return null;
        }

        public void UpdateAiUserInfo(AiUserInfoResponse info)
        {
            if (info == null || AiUserInfoDict == null)
                return;
            // The indexer adds or replaces, so a second response for the same userId overwrites
            // the first.
            AiUserInfoDict[info.userId] = info;
        }
        
        //See FaceInfoDisplayMode
        public void SetFaceDetectDisplayMode(FaceInfoDisplayMode mode)
        {
            // Sets or clears only bit 2 (value 4) and leaves bits 0 and 1 alone. It changes only
            // the in-memory setting and does not restart the service or save.
            if ((mode == FaceInfoDisplayMode.BADGE))
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting | 4);
            else
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting & ~4);

        }

        public FaceInfoDisplayMode GetFaceDetectDisplayMode()
        {
            // Shift and mask give only 0 or 1. For example, a setting of 5 (binary 101) gives 1,
            // which is BADGE.
            int mode = (ConfigService.GetService().LocalSetting.mFaceDetectSetting >> 2) & 0x1;
            if (mode == 0)
            {
                return FaceInfoDisplayMode.SCAN;
            }
            else if (mode == 1)
            {
                return FaceInfoDisplayMode.BADGE;
            }
            return FaceInfoDisplayMode.BADGE;//默认为badge
        }

        public void SetFaceDetectRemoteFaceInfo(bool opened)
        {
            if (opened)
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting | 0x2);
            else
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting & ~0x2);

            // The service is restarted from the new flags before the setting is written to
            // storage.
            UpdateFDService();
            StringDbManager.GetInstance().UpdateLocalSetting();
        }

        public bool GetFaceDetectBroadcastBadge()
        {
            return (ConfigService.GetService().LocalSetting.mFaceDetectSetting & 0x1) == 0x1;
        }
        public bool GetFaceDetectRemoteFaceInfo()
        {
            return (ConfigService.GetService().LocalSetting.mFaceDetectSetting & 0x2) == 0x2;
        }

        public void SetFaceDetectBroadcastBadge(bool opened)
        {
            if (opened)
            {
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting | 0x1);
                // Only enabling calls EnableLocalFD. The disable branch below pushes the JSON flag
                // but leaves local face detection as it is.
                EnableLocalFD(true);
                ConfigService.GetService().SetJsonConfig("{\"electronicBadge\":True}");
                Log.Info("[fd] set electronicBadge : true");
            }

            else
            {
                ConfigService.GetService().LocalSetting.mFaceDetectSetting = (byte)(ConfigService.GetService().LocalSetting.mFaceDetectSetting & ~0x1);
                ConfigService.GetService().SetJsonConfig("{\"electronicBadge\":False}");
                Log.Info("[fd] set electronicBadge : false");
            }
              
            UpdateFDService();
            StringDbManager.GetInstance().UpdateLocalSetting();
        }

        private void UpdateFDService()
        {
            // Stops the current type first, even -1 on the very first call, so that two service
            // types never run together.
            int mMode = FDServiceBusiType;
            SetFd(mMode,false);
            Log.Info(string.Format("[fd] stop service type: {0}", mMode));

            bool bBadge = GetFaceDetectBroadcastBadge();
            bool bRemote = GetFaceDetectRemoteFaceInfo();
            // Badge takes priority. With both bits set, type 2 starts. With only bit 1 set, type 0
            // starts. With neither set, nothing starts.
            if (bBadge)
            {
                FDServiceBusiType = 2;
                // GetService() returns this same instance, so this is the same as calling SetFd
                // directly.
                GetService().SetFd(2, true);
                Log.Info(string.Format("[fd] start service type: {0}", FDServiceBusiType));
            }
            else if (bRemote)
            {
                FDServiceBusiType = 0;
                GetService().SetFd(0, true);
                Log.Info(string.Format("[fd] start service type: {0}", FDServiceBusiType));
            }
        }

        public void UpdateBadgeInfo(BadgeInfoManaged info)
        {
            NemoServiceFactory.getNemoService().UpdateBadgeInfo(info);
        }
        

        public void GetAiUserInfo(int userId)
        {
            // Returns nothing; it only issues restGetAiUserInfo. The ?. skips the request when the
            // factory returns null, unlike the neighbouring wrappers.
            NemoServiceFactory.getNemoService()?.restGetAiUserInfo(userId);
        }


        public void EnableLocalFD(bool enabled)
        {
            NemoServiceFactory.getNemoService().enableLocalFD(enabled);
        }

        public void SetFd(int type, bool isStart)
        {
            NemoServiceFactory.getNemoService().fdService(type, isStart);
        }
    }
}
