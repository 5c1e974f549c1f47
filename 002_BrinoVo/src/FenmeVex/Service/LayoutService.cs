/*
 * Keeps the most recent layout result and the receive limits in one process-wide instance, and
 * answers questions about layout results and conference info. These cover whether content (the
 * second video session type) is present, whether a stream lacks a decoder, which data source
 * belongs to a call URI, and whether the dual stream's peer changed. Callers hold a new layout
 * result, compare it against CurrentLayoutResult, then store it, while EnsureLayoutAvatar and
 * IsReceivingContent read only the stored result. Receive-count and resolution settings are
 * normalized here from configured values, and the last region forwards layout requests to the
 * native service.
 */
using System;
using System.Linq;
using System.Windows;
using WinXYSDK;
using VellaLix.Module.RestAPI;
using FenmeVex.View.Common;
using FenmeVex.ViewModel;
using FenmeVex.View.Utils;
using System.Windows.Threading;
using VellaLix.Service;
using FenmeVex.ViewModel.Data;
using FenmeVex.View;
using VellaLix.Service.RestAPI;
using VellaLix.Service.Types;

namespace FenmeVex.Service
{
    public class LayoutService
    {
        /// <summary>
        /// Upper cap that UpdateMaxRecvCount applies to the display video count.
        /// </summary>
        public const int MAX_RECV_STREAM_LIMIT = 56;
        /// <summary>
        /// Fallback display count for zero or negative input, and the minimum page size.
        /// </summary>
        const int DEFAULT_STREAM_COUNT_PER_PAGE = 16;
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger("LayoutService");
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, thread-safely, on the
        /// first GetService call; the private constructor prevents any other instance.
        /// </summary>
        readonly static Lazy<LayoutService> Lazy = new Lazy<LayoutService>(() => new LayoutService());

        public static LayoutService GetService()
        {
            return Lazy.Value;
        }

        /// <summary>
        /// Holds the last layout result a caller stored; it starts as a newly constructed object
        /// rather than null.
        /// </summary>
        public UILayoutResultManaged CurrentLayoutResult { get; set; } = new UILayoutResultManaged();

        public VideoResolution MaxRecvReslution { get; set; } = VideoResolution.P720;
        public int StreamCountPerPage { get; set; } = DEFAULT_STREAM_COUNT_PER_PAGE;
        public int MaxDisplayVideoCount { get; set; } = DEFAULT_STREAM_COUNT_PER_PAGE;

        public UILayoutContentRecvMode ContentRecvLayoutMode { get; set; } = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
        public bool IsLayoutInGalleryMode { get; set; } = false;
        public bool IsRosterEnableAnno { get; set; } = false;

        public ForcedLayoutElement ForcedLayoutElem { get; set; } = new ForcedLayoutElement();

        private LayoutService()
        {
        }

        /// <summary>
        /// True only when the stored result has an element of the content session type; the length
        /// test repeats a non-empty check on the same array.
        /// </summary>
        public bool IsReceivingContent()
        {
            return (IsContentExist(CurrentLayoutResult) && CurrentLayoutResult?.layoutInfos?.Length > 0);
        }

        /// <summary>
        /// True when any element reports a nonzero feccOri, and the loop stops at the first one;
        /// the argument and its layoutInfos must be non-null.
        /// </summary>
        public bool IsFeccEnable(UILayoutResultManaged newLayoutResult)
        {
            bool result = false;
            foreach (var item in newLayoutResult.layoutInfos)
            {
                if (item.feccOri != 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 监听Dualstream是不是变了
        /// </summary>
        /// <param name="newLayoutResult"></param>
        public bool IsDualStreamChanged(UILayoutResultManaged newLayoutResult)
        {
            // Compares the call URI of the first sessionId 1 element in the stored result with
            // that of the new result. Example: stored "a" and new "b" give true, and if either
            // side has no sessionId 1 element the answer is false. Call it before replacing
            // CurrentLayoutResult, because it only reads the stored value.
            bool result = false;

            var currentElements = CurrentLayoutResult?.layoutInfos?.Where(b => b.sessionId == 1);
            var nextElements = newLayoutResult?.layoutInfos?.Where(b => b.sessionId == 1);
            if (currentElements != null && currentElements.Count() > 0 &&
                nextElements != null && nextElements.Count() > 0 &&
                currentElements.ElementAt(0).callUri != nextElements.ElementAt(0).callUri)
            {
                result = true;
            }

            return result;
        }

        public void EnsureLayoutAvatar()
        {
            // Iterates the stored result, so CurrentLayoutResult and its layoutInfos must be
            // non-null here.
            foreach (var stream in CurrentLayoutResult.layoutInfos)
            {
                // Streams in the local-video-muted state get no avatar request.
                if (stream.layoutState == LayoutVideoStateManaged.LAYOUT_VIDEO_STATE_LOCAL_VIDEO_MUTED)
                {
                    continue;
                }
                // A download is requested only when the avatar is neither cached nor already
                // downloading, so repeated layout updates do not start a second request for the
                // same call URI.
                if (!AvatarService.GetService().IsAvatarImgExist(stream?.callUri) && !AvatarService.GetService().IsAvatarDownloading(stream?.callUri))
                {
                    Log.Info("Query LayoutInfo people pic:" + stream?.callUri);
                    AvatarService.GetService().UpdateUrlUserAvatar(stream?.callUri);
                }
            }
        }

        /// <summary>
        /// A null result or a null layoutInfos array counts as having no element in the no-decoder
        /// state.
        /// </summary>
        public bool IsNoDecoderStateExist(UILayoutResultManaged streamInfo)
        {
            bool isNoDecoderState = false;
            if (streamInfo != null && streamInfo.layoutInfos != null)
            {
                foreach (var item in streamInfo.layoutInfos)
                {
                    if (item.layoutState == LayoutVideoStateManaged.LAYOUT_VIDEO_STATE_NO_DECODER)
                    {
                        isNoDecoderState = true;
                        break;
                    }
                }
            }
            return isNoDecoderState;
        }

        /// <summary>
        /// Content here means an element whose session type is AV_SESSION_TYPE_VIDEO_2, and a null
        /// result or array gives false; the conference-info overload below decides from session
        /// endpoint counts instead.
        /// </summary>
        public bool IsContentExist(UILayoutResultManaged streamInfo)
        {
            bool isContentExist = false;
            if (streamInfo != null && streamInfo.layoutInfos != null)
            {
                foreach (var item in streamInfo.layoutInfos)
                {
                    if (item.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_VIDEO_2)
                    {
                        isContentExist = true;
                        break;
                    }
                }
            }

            return isContentExist;
        }

        /// <summary>
        /// Returns the first content element, or null when there is none or the result itself is
        /// null.
        /// </summary>
        public UILayoutResultElementManaged GetContentElement(UILayoutResultManaged streamInfo)
        {
            if (streamInfo != null)
            {
                foreach (var item in streamInfo.layoutInfos)
                {
                    if (item.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_VIDEO_2)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public string FindDataSourceByCallUri(UILayoutResultManaged layoutResultStreamInfo, string callUri)
        {
            // The local marker is returned as its own data source without searching.
            if (callUri == GlobalDefs.LocalStr)
            {
                return GlobalDefs.LocalStr;
            }
            string dataSourceID = string.Empty;
            if (layoutResultStreamInfo?.layoutInfos?.Length > 0)
            {

                // The loop has no break, so when several elements share the call URI the last
                // one's dataSourceID is returned; with no match the result is the empty string.
                for (int i = 0; i < layoutResultStreamInfo.layoutInfos.Length; i++)
                {
                    if (layoutResultStreamInfo.layoutInfos[i].callUri == callUri)
                    {
                        dataSourceID = layoutResultStreamInfo.layoutInfos[i].dataSourceID;
                    }
                }
            }
            return dataSourceID;
        }

        public int GetLayoutCount(UILayoutResultManaged layoutResultStreamInfo)
        {
            // Returns one more than the element count, and 1 when there is nothing to count; three
            // elements give 4.
            if (layoutResultStreamInfo == null || layoutResultStreamInfo.layoutInfos == null)
            {
                Log.Info("UILayoutResultManaged info is null or info.layoutInfos is null");
                return 1;
            }
            return layoutResultStreamInfo.layoutInfos.Length + 1;
        }

        public bool IsContent(UILayoutResultElementManaged element)
        {
            if (element != null)
            {
                return element.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_VIDEO_2;
            }
            return false;
        }

        /// <summary>
        /// Maps "width_height" strings to resolutions, and any other string falls back to P720.
        /// </summary>
        public void UpdateMaxRecvReslution(string maxRecvResStr)
        {
            if (maxRecvResStr == "1920_1080")
            {
                MaxRecvReslution = VideoResolution.P1080;
            }
            else if (maxRecvResStr == "1280_720")
            {
                MaxRecvReslution = VideoResolution.P720;
            }
            else if (maxRecvResStr == "640_360")
            {
                MaxRecvReslution = VideoResolution.P360;
            }
            else if (maxRecvResStr == "320_180")
            {
                MaxRecvReslution = VideoResolution.P180;
            }
            else if (maxRecvResStr == "160_90")
            {
                MaxRecvReslution = VideoResolution.P90;
            }
            else
            {
                MaxRecvReslution = VideoResolution.P720;
            }
        }

        /// <summary>
        /// Clamps the received limit into 1..56, using 16 for zero or negative input, then makes
        /// the page size at least 16. Examples: 60 gives 56 with page size 56, 8 gives 8 with page
        /// size 16, and 0 gives 16 with 16.
        /// </summary>
        public void UpdateMaxRecvCount(int pvrxMaxRecvStream)
        {
            if (pvrxMaxRecvStream > MAX_RECV_STREAM_LIMIT)
            {
                MaxDisplayVideoCount = MAX_RECV_STREAM_LIMIT;
            }
            else if (pvrxMaxRecvStream <= 0)
            {
                MaxDisplayVideoCount = DEFAULT_STREAM_COUNT_PER_PAGE;
            }
            else
            {
                MaxDisplayVideoCount = pvrxMaxRecvStream;
            }
            StreamCountPerPage = Math.Max(MaxDisplayVideoCount, DEFAULT_STREAM_COUNT_PER_PAGE);
        }


        /// <summary>
        /// Returns 0 for null conference info, otherwise displayableEpCount converted to int.
        /// </summary>
        public int GetPeopleStreamCount(ConfInfoManaged confInfo)
        {
            int peopleCount = 0;
            if (confInfo != null)
            {
                peopleCount = (int)confInfo.displayableEpCount;
            }
            return peopleCount;
        }

        /// <summary>
        /// Only the first content-type session decides the result, which is whether its
        /// endpointCount is nonzero; later content sessions are not examined.
        /// </summary>
        public bool IsContentExist(ConfInfoManaged confInfo)
        {
            bool isContentEx = false;
            if (confInfo == null) { return false; }
            foreach (var item in confInfo.sessionInfos)
            {
                if (item.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_VIDEO_2)
                {
                    isContentEx = item.endpointCount != 0;
                    break;
                }
            }
            return isContentEx;
        }

        /// <summary>
        /// Unlike the content check, this keeps scanning until a people-video session has a nonzero
        /// endpoint count.
        /// </summary>
        public bool IsPeopleExist(ConfInfoManaged confInfo)
        {
            bool isPeopleEx = false;
            if (confInfo == null) { return false; }
            foreach (var item in confInfo.sessionInfos)
            {
                if (item.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_VIDEO)
                {
                    if (item.endpointCount != 0)
                    {
                        isPeopleEx = true;
                        break;
                    }
                }
            }
            return isPeopleEx;
        }

        #region DAL
        /// <summary>
        /// Passes the participant id straight to the native service and changes no local state.
        /// </summary>
        public void SetLayoutForceTarget(uint partId)
        {
            NemoServiceFactory.getNemoService().setLayoutForceTarget(partId);
        }

        /// <summary>
        /// Only issues the request; it returns nothing and does not touch CurrentLayoutResult.
        /// </summary>
        public void RequestLayoutInfo()
        {
            NemoServiceFactory.getNemoService().requestLayoutInfo();
        }

        #endregion
    }
}
