/*
 * Turns the current conference state into a list of per-stream receive requests and hands it to
 * the Nemo service, so that only the streams the layout can show are requested.
 * UpdateRequiredStream does the work, and UpdateLayoutList, OnConfInfoChanged and
 * TriggerFaceDetectRequest all call it. It picks one branch (forced layout, another chairman's
 * session, local sharing, gallery paging, content present, or plain video) and sets each request's
 * displayArea as a fraction of the area last given to SetLayoutSize.
 * CheckIfNeedSendUpdateLayout2Sdk then flags face detection, compares the result with
 * CurLayoutRequestList and calls requestLayout only when they differ, after which a pending
 * one-shot callback may run. mConfInfo, mLayoutArea, CurPageIndex and the stored request list
 * persist between calls, so requests carry no useful areas until SetLayoutSize has run, and
 * nothing is built until OnConfInfoChanged has run.
 */
using log4net;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using WinXYSDK;
using FenmeVex;
using VellaLix.Service;
using System.Windows;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using FenmeVex.Service;

namespace FenmeVex.View.Utils
{
    public class CustomLayoutMgr
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CustomLayoutMgr).Name);
        /// <summary>
        /// Cast to uint and stored as uiSubViewInfo.quality, so the values sent are Low 0, Normal
        /// 1, High 2; reordering the members changes what is sent.
        /// </summary>
        protected enum VideoQuality
        {
            Low = 0,
            Normal,
            High,
        }

        /// <summary>
        /// Returns the layoutUriList object held by mLayoutList itself, not a copy, so callers that
        /// change it also change the order list sent with the next request.
        /// </summary>
        public List<string> OrderListFromConfMgmt
        {
            get
            {
                return mLayoutList.layoutUriList;
            }
        }
        /// <summary>
        /// Both counters are set to the size of the request list, and only when a changed list is
        /// actually sent; an unchanged recompute leaves them alone.
        /// </summary>
        public int LastRequestStreamCnt { get; private set; } = 0;
        public int LastExpectStreamCnt { get; private set; } = 0;
        /// <summary>
        /// Latest conference info, null until OnConfInfoChanged runs; while it is null,
        /// UpdateRequiredStream returns true at once and builds nothing.
        /// </summary>
        private ConfInfoManaged mConfInfo = null;
        private int mPrevRenderVideoStreamCount = 0;//上一个积累的video stream
        private int mUnMuteCount = 0;//取消静音的人数,多画面后帆布会用到
        public List<UIViewReqInfoManaged> CurLayoutRequestList { get; set; } = null;//裁剪流请求
        public Dictionary<string, CustomLayoutElementManaged> mPreLayoutCellList = new Dictionary<string, CustomLayoutElementManaged>();//布局cell信息
        /// <summary>
        /// One-shot callback passed to UpdateRequiredStream. It is cleared before it is invoked, so
        /// it runs at most once, and a newer non-null action replaces one that has not run yet.
        /// </summary>
        private Action mActionCb = null;//回调
        /// <summary>
        /// Starts as an empty LayoutList, so OrderListFromConfMgmt and the null checks in
        /// CheckIfNeedSendUpdateLayout2Sdk have an object to read before UpdateLayoutList is first
        /// called.
        /// </summary>
        private LayoutList mLayoutList = new LayoutList();
        /// <summary>
        /// In gallery mode this is 1-based. UpdateRequiredStream clamps it into 1..page count, and
        /// a value above 0 is sent as the request's pageIndex together with StreamCountPerPage.
        /// </summary>
        public int CurPageIndex { get; set; } = 0;//多视频流请求的页数

        /// <summary>
        /// Pixel area (width times height) from SetLayoutSize, used as the base for every
        /// displayArea. It stays 0 until SetLayoutSize is called, so every area computed before
        /// then is 0.
        /// </summary>
        private uint mLayoutArea = 0;
        /// <summary>
        /// Compares with the != operator of LayoutList. A list equal to the held one causes no
        /// recompute; any other list is stored and the requests are rebuilt with its order.
        /// </summary>
        public void UpdateLayoutList(LayoutList list)
        {
            if (mLayoutList != list)
            {
                mLayoutList = list;
                UpdateRequiredStream();
            }
        }
        
        /// <summary>
        /// Stores the info before recomputing, because every branch of UpdateRequiredStream reads
        /// mConfInfo for stream and endpoint counts.
        /// </summary>
        public void OnConfInfoChanged(ConfInfoManaged info)
        {
            mConfInfo = info;
            log.Info(string.Format("CustomLayoutMgr onConfInfoChanged:{0}", info.totalEpCount));
            // Annotation is offered on the roster only while content is present; with no content
            // the flag is forced to false, whatever isAnnotationEnable says.
            if(LayoutService.GetService().IsContentExist(info))
            {
                FenmeVex.Service.LayoutService.GetService().IsRosterEnableAnno = info.isAnnotationEnable;
            }
            else
            {
                FenmeVex.Service.LayoutService.GetService().IsRosterEnableAnno = false;
            }

            UpdateRequiredStream();
        }

        /// <summary>
        /// True only when conference info exists, chairman mode is on, the chairman URI known to
        /// CallService matches the conference's chairman, and that chairman is not this endpoint's
        /// own provisioned URI.
        /// </summary>
        public bool IsOtherChairManInMeeting()
        {
            bool isOtherChairMan = false;
            if (mConfInfo != null && CallService.GetService().IsChairmanMode && CallService.GetService().ChairmanCallUri.Equals(mConfInfo.chairManUrl)
                && !mConfInfo.chairManUrl.Equals(NemoServiceFactory.getNemoService()?.restGetProvision().uri))
            {
                isOtherChairMan = true;
            }
             return isOtherChairMan;
        }
        //重置请求
        public void ResetRequest()
        {
            // Empties the stored list in place rather than dropping it. The next non-empty list
            // then differs by count and is sent, while an empty new list matches the empty stored
            // one and is not sent.
            CurLayoutRequestList?.Clear();
        }
        //避免被FR多次进SDK
        private bool CheckIfNeedSendUpdateLayout2Sdk(List<UIViewReqInfoManaged> newList)
        {
            // With AI layout on, face detection is marked before the diff check, so the flag is
            // part of what is compared and sent. In gallery mode with at most three requests every
            // video request (sessionId 0) gets it; in other modes only the first video request
            // does.
            if (AiService.GetService().IsCallLayoutAiOn)
            {
                if (LayoutService.GetService().IsLayoutInGalleryMode)
                {
                    if (newList.Count <= 3)
                        foreach (var req in newList)
                        {
                            if (req.sessionId == 0)
                            {
                                req.uiSubViewInfo.reqFaceDetect = true;//圆桌需要,放开5x5 会断流
                            }
                        }
                
                }
                else
                {
                    foreach (var req in newList)
                    {
                        if (req.sessionId == 0)
                        {
                            req.uiSubViewInfo.reqFaceDetect = true;//圆桌需要,放开5x5 会断流
                            break;
                        }
                    }
                }
            }

            // The stored list is compared to the new one by count first, then element by element
            // with the != operator of UIViewReqInfoManaged. A null stored list never equals a
            // count, so the first call always sends.
            bool isDiff = false;
            if (newList.Count == CurLayoutRequestList?.Count)
            {
                for (int i = 0; i < newList.Count; i++)
                {
                    if (newList[i] != CurLayoutRequestList[i])
                    {
                        isDiff = true;
                        break;
                    }
                }
            }
            else
            {
                isDiff = true;
            }

            // Only a changed list reaches the service. The new list object itself becomes
            // CurLayoutRequestList, so later edits to it, such as ResetRequest clearing it, act on
            // what was sent.
            if (isDiff)
            {
                LastRequestStreamCnt = newList.Count;
                LastExpectStreamCnt = newList.Count;
                CurLayoutRequestList = newList;
                var req = new UILayoutReqManaged();
                req.isRealtime = false;
                req.layoutMode = 0;
                req.pageIndex = 0;
                req.commonReq = new UILayoutCommonReqManaged();
                req.commonReq.reqList = newList.ToArray();
                // The conference management order is attached only when a non-empty URI list
                // exists; otherwise callUriOrderListByConfMgmt is left unset.
                if (mLayoutList != null && mLayoutList.layoutUriList != null && mLayoutList.layoutUriList.Count > 0)
                {
                    req.commonReq.callUriOrderListByConfMgmt = mLayoutList.layoutUriList.ToArray();
                }

                // 强制布局
                if (LayoutService.GetService().ForcedLayoutElem.IsValid())
                {
                    // 清空分页信息
                    req.pageIndex = 0;
                    // A forced element is a single stream, so paging is zeroed. Paging is sent
                    // only in gallery mode past page 0; other modes keep pageIndex 0 and the
                    // default page size.
                    req.maxViewCountPerPage = 0;
                }
                else if (LayoutService.GetService().IsLayoutInGalleryMode && CurPageIndex > 0)
                {
                    // 设置分页信息
                    req.pageIndex = (UInt32)CurPageIndex;
                    req.maxViewCountPerPage = (UInt32)LayoutService.GetService().StreamCountPerPage;
                }
                // The ?. means that if the service factory returns null, no request goes out,
                // although CurLayoutRequestList and the counters have already been updated.
                NemoServiceFactory.getNemoService()?.requestLayout(req);
            }

            // In TWO_PIC_SYMMETRIC mode the callback is neither run nor cleared. It waits in
            // mActionCb until a later call made in another mode, unless a newer action replaces it
            // first.
            if (LayoutService.GetService().ContentRecvLayoutMode != UILayoutContentRecvMode.TWO_PIC_SYMMETRIC) //多画面未处理双流对称的情况
            {
                // Copied and cleared before invoking, so a callback that triggers
                // UpdateRequiredStream again does not run itself a second time.
                Action by = mActionCb;
                mActionCb = null;
                by?.Invoke();
            }
            return isDiff;
        }
        /// <summary>
        /// 创建布局请求元素
        /// </summary>
        /// <param name="sessionType">会话类型</param>
        /// <param name="resolution">分辨率</param>
        /// <param name="quality">视频质量</param>
        /// <returns>返回裁剪元素</returns>
        private UIViewReqInfoManaged CreateLayoutReqElement(AVSessionTypeManaged sessionType, VideoResolution resolution, VideoQuality quality, string callUri = "")
        {
            // Builds a request with face detection off and empty device and user data. Callers set
            // displayArea and, where needed, override callUri and sessionId.
            UIViewReqInfoManaged element = new UIViewReqInfoManaged();
            element.uiSubViewInfo = new UIViewBasicInfoManaged();
            element.callUri = callUri;
            // Video maps to sessionId 0 and content to sessionId 1, the same ids GetStreamCount
            // and the face-detect pass test for. Any other session type leaves sessionId at its
            // default.
            if (sessionType == AVSessionTypeManaged.eAVSessionType_Video)
            {
                element.sessionId = 0;
            }
            else if (sessionType == AVSessionTypeManaged.eAVSessionType_Content)
            {
                element.sessionId = 1;
            }
            element.uiSubViewInfo.quality = (uint)quality;
            element.uiSubViewInfo.renderDeviceId = "";
            element.uiSubViewInfo.reqFaceDetect = false;
            element.uiSubViewInfo.uiDefineData = "";
            element.uiSubViewInfo.resolution = (uint)resolution;
            return element;
        }
        /// <summary>
        /// 获取能够显示的最大视频路数
        /// </summary>
        /// <returns>布局面板能够同时展示的最大视频路数</returns>
        private int GetLayoutStreamCount()
        {
            // Caps how many remote streams may be requested: 3 while this endpoint shares content,
            // 7 in gallery with content or outside gallery, and otherwise one less than
            // MaxDisplayVideoCount (for example 9 gives 8).
            if (MainViewModel.GetInstance().SharingLocalContent)
            {
                return 3;
            }
            else
            {
                if (FenmeVex.Service.LayoutService.GetService().IsLayoutInGalleryMode)
                {
                    // The second test is always true here, because this branch is reached only
                    // when SharingLocalContent is false.
                    if (LayoutService.GetService().IsContentExist(mConfInfo) && !MainViewModel.GetInstance().SharingLocalContent)
                    {
                        return 7;
                    }
                    else
                    {
                        return FenmeVex.Service.LayoutService.GetService().MaxDisplayVideoCount - 1;//-1是方便计算有free面板
                    }
                }
                else
                {
                    return 7;
                }
            }
        }

        private void AddLayoutElementByCnt(int cnt, VideoResolution res, VideoQuality quality, ref List<UIViewReqInfoManaged> newList)
        {
            // Adds nothing without conference info, with one or fewer endpoints, or when cnt is 0.
            // A negative cnt also adds nothing, because the loop does not run.
            if (mConfInfo == null || (mConfInfo != null && mConfInfo.totalEpCount <= 1) || cnt == 0)
                return;
            for (int i = 0; i < cnt; i++)
            {
                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video, res, quality));
            }
        }
        /// <summary>
        /// 获取流的数量
        /// </summary>
        /// <param name="confInfo">参会信息</param>
        /// <returns>流的数量</returns>
        private int GetStreamCount(ConfInfoManaged confInfo)
        {
            int vedioCount = 0;
            // Sums endpointCount over video (0) and content (1) sessions; other session ids are
            // ignored. For example, 4 video endpoints plus 1 content endpoint gives 5.
            foreach (var item in confInfo.sessionInfos)
            {
                if (item.sessionId == 0 || item.sessionId == 1)
                {
                    vedioCount += (int)item.endpointCount;
                }
            }
            return vedioCount;
        }
        //获取分页请求数量
        private int GetTurningPageReqCount()
        {
            int peopleStreamCnt = FenmeVex.Service.LayoutService.GetService().GetPeopleStreamCount(mConfInfo);
            var requestCnt = 0;
            // Counts the streams the current gallery page needs. Pages before this one use
            // StreamCountPerPage each, and the rest is capped at one page, with page 1 one slot
            // smaller. Example with 20 people and 9 per page: page 1 gives 8, page 2 gives 9, page
            // 3 gives 20-18=2.
            if (CurPageIndex > 1)
            {
                requestCnt = (CurPageIndex - 1) * FenmeVex.Service.LayoutService.GetService().StreamCountPerPage;
            }
            int isLastPageStreamCnt = 0;
            isLastPageStreamCnt = peopleStreamCnt - requestCnt;
            if (isLastPageStreamCnt >= FenmeVex.Service.LayoutService.GetService().StreamCountPerPage)
            {
                isLastPageStreamCnt = FenmeVex.Service.LayoutService.GetService().StreamCountPerPage;
                // On page 1 a full page asks for one stream fewer than StreamCountPerPage; this
                // reduction applies only to page 1.
                if (CurPageIndex == 1)
                {
                    isLastPageStreamCnt--;
                }
            }

            return isLastPageStreamCnt;
        }
        public int GetPeopleStreamCount()
        {
            return FenmeVex.Service.LayoutService.GetService().GetPeopleStreamCount(mConfInfo);
        }
        public int GetTotalPageCount()
        {
            int peopleStreamCnt = GetPeopleStreamCount();
            double tCount = (double)peopleStreamCnt / (double)FenmeVex.Service.LayoutService.GetService().StreamCountPerPage;
            // Rounds up so a partial last page counts, for example 20 people at 9 per page gives
            // ceil(2.22) = 3 pages; 0 people gives 0 pages.
            int pageCount = (int)Math.Ceiling(tCount);
            return pageCount;
        }
        public bool UpdateRequiredStream(bool isVedioSizeChanged = false, Action action = null)
        {
            ///先简单处理个人联系会布局问题
            if (mConfInfo == null)
                return true;
            else if (CallService.GetService().DialType == UIDialType.ContentOnly && !LayoutService.GetService().IsContentExist(mConfInfo))
                return true;
            // These early returns report true without storing the action, so a callback passed
            // while there is no conference, or in a content-only call with no content, never runs.
            if (action != null)
            {
                mActionCb = action;
            }
            var newList = new List<UIViewReqInfoManaged>();
            // The cap is the smaller of the layout capacity and the remote stream total minus one.
            // For example, min(7, 5-1) = 4. A result of 0 or less skips every branch, and an empty
            // list goes to the diff check.
            int layoutStreamCnt = Math.Min(GetLayoutStreamCount(), GetStreamCount(mConfInfo) - 1);
            log.Info("GetLayoutStreamCount: " + layoutStreamCnt);
            log.Info("mConfInfo:" + JsonUtil.toJson(mConfInfo));
            // The branches are tried in order and only the first match builds the list: forced
            // layout, another chairman's session, local sharing, gallery, content present, then
            // plain video.
            if (mConfInfo != null && mConfInfo.totalEpCount > 1 && layoutStreamCnt > 0)
            {
                log.Info(string.Format("UpdateRequiredStream calc parameter mConfInfo.Count:{0},count{1},mForceId:sid={2} calluri={3}", mConfInfo.totalEpCount, layoutStreamCnt, LayoutService.GetService().ForcedLayoutElem.SessionId, LayoutService.GetService().ForcedLayoutElem.CallUri));
                if (LayoutService.GetService().ForcedLayoutElem.IsValid())
                {
                    // A forced element pointing at this endpoint itself leaves the list empty, so
                    // no remote stream is requested for it.
                    if (LayoutService.GetService().ForcedLayoutElem.CallUri == ForcedLayoutElement.SELF_URL)
                    {
                        newList.Clear();
                    }
                    else
                    {
                        if (LayoutService.GetService().ForcedLayoutElem.SessionType == AVSessionTypeManaged.eAVSessionType_Video)
                        {
                            // The forced stream gets the maximum receive resolution at the full
                            // layout area. Its callUri and sessionId are copied from the forced
                            // element so the service delivers that exact stream.
                            UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                LayoutService.GetService().MaxRecvReslution, VideoQuality.High);
                            ele.callUri = LayoutService.GetService().ForcedLayoutElem.CallUri;
                            ele.sessionId = LayoutService.GetService().ForcedLayoutElem.SessionId;
                            ele.uiSubViewInfo.displayArea = mLayoutArea;
                            newList.Add(ele);
                        }
                        else if (LayoutService.GetService().ForcedLayoutElem.SessionType == AVSessionTypeManaged.eAVSessionType_Content)
                        {
                            UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                VideoResolution.P1080, VideoQuality.High);
                            ele.callUri = LayoutService.GetService().ForcedLayoutElem.CallUri;
                            ele.sessionId = LayoutService.GetService().ForcedLayoutElem.SessionId;
                            ele.uiSubViewInfo.displayArea = mLayoutArea;
                            newList.Add(ele);
                        }
                    }
                }
                else if (IsOtherChairManInMeeting()      //本地无演示并且有主席并且是第二次接入的场景
                    && !MainViewModel.GetInstance().SharingLocalContent && CallService.GetService().ChairmanCallUri.Equals(mConfInfo.chairManUrl))
                {
                    // In another chairman's session only the content and that chairman's video are
                    // requested, whatever layoutStreamCnt allows.
                    log.Info("UpdateRequiredStream: IsLocalParallelSession && not SharingLocalContent");
                    if (LayoutService.GetService().IsContentExist(mConfInfo))
                    {
                        log.Info(string.Format("UpdateRequiredStream: recvingVideoContent,ContentRecvLayoutMode:{0}", LayoutService.GetService().ContentRecvLayoutMode));
                        // Area fractions in this mode: content 0.75 of the area and the chairman
                        // 0.75/9 = 1/12. For a 1920x1080 area (2073600) that is 1555200 and
                        // 172800.
                        if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                        {
                            if (LayoutService.GetService().IsContentExist(mConfInfo))
                            {
                                UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High);
                                ele.uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.75);
                                newList.Add(ele);
                            }
                            UIViewReqInfoManaged ele2 = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                    VideoResolution.P180, VideoQuality.High, mConfInfo.chairManUrl);
                            ele2.uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            newList.Add(ele2);

                        }
                        else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                        {
                            if (LayoutService.GetService().IsContentExist(mConfInfo))
                            {
                                UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P720, VideoQuality.High);
                                ele.uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.75);
                                newList.Add(ele);
                            }
                            UIViewReqInfoManaged ele2 = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                LayoutService.GetService().MaxRecvReslution, VideoQuality.High, mConfInfo.chairManUrl);
                            ele2.uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            newList.Add(ele2);
                        }
                        else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                        {
                            if (LayoutService.GetService().IsContentExist(mConfInfo))
                            {
                                UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High);
                                ele.uiSubViewInfo.displayArea = mLayoutArea;
                                newList.Add(ele);
                            }

                        }
                        else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                        {
                            // Picture-in-picture: content takes the whole area and the chairman a
                            // 1/16 inset at P180; the final else branch uses the same split but at
                            // the maximum receive resolution.
                            if (LayoutService.GetService().IsContentExist(mConfInfo))
                            {
                                UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High);
                                ele.uiSubViewInfo.displayArea = mLayoutArea;
                                newList.Add(ele);
                            }
                            UIViewReqInfoManaged ele2 = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                VideoResolution.P180, VideoQuality.High, mConfInfo.chairManUrl);
                            ele2.uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.25 * 0.25);
                            newList.Add(ele2);
                        }
                        else
                        {
                            if (LayoutService.GetService().IsContentExist(mConfInfo))
                            {
                                UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High);
                                ele.uiSubViewInfo.displayArea = mLayoutArea;
                                newList.Add(ele);
                            }
                            UIViewReqInfoManaged ele2 = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                LayoutService.GetService().MaxRecvReslution, VideoQuality.High, mConfInfo.chairManUrl);
                            ele2.uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.25 * 0.25);
                            newList.Add(ele2);
                        }
                    }
                    else
                    {
                        // Without content, the chairman's video alone fills the whole area at the
                        // maximum receive resolution.
                        UIViewReqInfoManaged ele = CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                            LayoutService.GetService().MaxRecvReslution, VideoQuality.High, mConfInfo.chairManUrl);
                        ele.uiSubViewInfo.displayArea = mLayoutArea;
                        newList.Add(ele);
                    }
                }
                else if (MainViewModel.GetInstance().SharingLocalContent)
                {
                    // Every requested stream is P360 at low quality with a quarter of the area
                    // each; layoutStreamCnt is at most 3 here because GetLayoutStreamCount caps it
                    // while sharing.
                    AddLayoutElementByCnt(layoutStreamCnt, VideoResolution.P360, VideoQuality.Low, ref newList);
                    foreach (var item in newList)
                    {
                        item.uiSubViewInfo.displayArea = (uint)((mLayoutArea * 1.0) / 4);
                    }
                }
                else if (LayoutService.GetService().IsLayoutInGalleryMode)
                {
                    log.Info("UpdateRequiredStream: IsLayoutIsGalleryMode");
                    // Clamps the page into 1..page count. When there are 0 pages the second test
                    // sets it back to 0, and GetTurningPageReqCount then returns the full people
                    // count (also 0).
                    if (CurPageIndex <= 0)
                    {
                        CurPageIndex = 1;
                    }
                    int totalPage = GetTotalPageCount();
                    if (CurPageIndex >= totalPage)
                    {
                        CurPageIndex = totalPage;
                    }


                    int isLastPageStreamCnt = GetTurningPageReqCount();
                    // The per-page count selects resolution and quality: 1 stream gets the maximum
                    // resolution, up to 3 get P360 High, more with at most 8 endpoints get P360
                    // Normal, and anything larger gets P180 Normal.
                    if (isLastPageStreamCnt == 1)//单独处理
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                LayoutService.GetService().MaxRecvReslution, VideoQuality.High));
                    }
                    else if (isLastPageStreamCnt <= 3)//全景最大4画面
                    {
                        AddLayoutElementByCnt(isLastPageStreamCnt, VideoResolution.P360, VideoQuality.High, ref newList);
                    }
                    else if (isLastPageStreamCnt > 3 && mConfInfo.totalEpCount <= 8)//全景最大9画面
                    {
                        AddLayoutElementByCnt(isLastPageStreamCnt, VideoResolution.P360, VideoQuality.Normal, ref newList);
                    }
                    else//超大会场
                    {
                        AddLayoutElementByCnt(isLastPageStreamCnt, VideoResolution.P180, VideoQuality.Normal, ref newList);
                    }

                    // Each tile gets the area divided by the smallest square grid that fits the
                    // count, with 56 as the last step; for example 5 to 9 tiles get one ninth
                    // each. These divisions are integer divisions on uint.
                    foreach (var item in newList)
                    {
                        if (newList.Count == 1)
                        {
                            item.uiSubViewInfo.displayArea = mLayoutArea;
                        }
                        else if (newList.Count == 2)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 2);
                        }
                        else if (newList.Count <= 4)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 4);
                        }
                        else if (newList.Count <= 9)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 9);
                        }
                        else if (newList.Count <= 16)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 16);
                        }
                        else if (newList.Count <= 25)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 25);
                        }
                        else if (newList.Count <= 36)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 36);
                        }
                        else if (newList.Count <= 49)
                        {
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 49);
                        }
                        else if (newList.Count <= 56)
                        {
                            // Lists longer than 56 match no case and keep the default displayArea.
                            item.uiSubViewInfo.displayArea = (uint)(mLayoutArea / 56);
                        }
                        else
                        {

                        }
                    }
                }
                else if (LayoutService.GetService().IsContentExist(mConfInfo))//narrow conf
                {
                    // Narrow layout with content: each mode adds its main streams and decrements
                    // layoutStreamCnt, so that any P180 fill streams use only the remaining
                    // budget.
                    log.Info(string.Format("UpdateRequiredStream: recvingVideoContent,ContentRecvLayoutMode:{0}", LayoutService.GetService().ContentRecvLayoutMode));

                    if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                    {
                        if (LayoutService.GetService().IsContentExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High));
                            // Example: a budget of 4 gives content plus 3 P180 fill streams. A
                            // content-only dial skips the fill, so only content is requested.
                            layoutStreamCnt--;
                        }
                        if (CallService.GetService().DialType != UIDialType.ContentOnly)
                        {
                            AddLayoutElementByCnt(layoutStreamCnt, VideoResolution.P180, VideoQuality.Normal, ref newList);
                        }
                        else
                        {
                            layoutStreamCnt = 0;
                        }

                    }
                    else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                    {
                        // Active speaker first at full resolution, then content at low quality.
                        // Since the area pass below treats the first element as the main tile,
                        // this order puts the speaker in it.
                        if (LayoutService.GetService().IsPeopleExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                            LayoutService.GetService().MaxRecvReslution, VideoQuality.High));
                            layoutStreamCnt--;
                        }

                        if (LayoutService.GetService().IsContentExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    LayoutService.GetService().MaxRecvReslution, VideoQuality.Low));
                            layoutStreamCnt--;
                        }

                        AddLayoutElementByCnt(layoutStreamCnt, VideoResolution.P180, VideoQuality.Normal, ref newList);
                    }
                    else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP) //双画面
                    {
                        // Two-picture modes request at most one content and one people stream and
                        // add no fill, so the layoutStreamCnt decrements here have no later
                        // effect.
                        if (LayoutService.GetService().IsContentExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High));
                            layoutStreamCnt--;
                        }

                        if (LayoutService.GetService().IsPeopleExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                        VideoResolution.P180, VideoQuality.Low));
                            layoutStreamCnt--;
                        }
                    }
                    else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                    {
                        if (LayoutService.GetService().IsContentExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High));
                            layoutStreamCnt--;
                        }

                    }
                    else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC) //多画面 双屏对称处理
                    {
                        if (LayoutService.GetService().IsContentExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                                    VideoResolution.P1080, VideoQuality.High));
                            layoutStreamCnt--;
                        }
                
                        if (LayoutService.GetService().IsPeopleExist(mConfInfo))
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                                            LayoutService.GetService().MaxRecvReslution, VideoQuality.High));
                            layoutStreamCnt--;
                        }
                        
                    }

                    // The first element is the main tile: 1 element gets the whole area; 2 or 3
                    // give the main 0.75 and each other 1/12; 4 or more give the main 0.5625 and
                    // each other 1/12. A mode that added nothing leaves the list empty.
                    if (newList.Count > 0)
                    {
                        if (newList.Count == 1)
                        {
                            newList[0].uiSubViewInfo.displayArea = mLayoutArea;
                        }
                        else if (newList.Count <= 3)
                        {
                            newList[0].uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.75);
                            for (int i = 1; i < newList.Count; i++)
                            {
                                newList[i].uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            }
                        }
                        else//四画面或五画面
                        {
                            newList[0].uiSubViewInfo.displayArea = (uint)((mLayoutArea * 0.75) * 0.75);
                            for (int i = 1; i < newList.Count; i++)
                            {
                                newList[i].uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            }
                        }
                    }
                }
                else
                {
                    // Plain layout: one main stream at Normal quality plus P180 Low fills. The
                    // fill count is layoutStreamCnt - 1 because the main stream already used one
                    // slot of the budget.
                    if (LayoutService.GetService().IsContentExist(mConfInfo))
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Content,
                            LayoutService.GetService().MaxRecvReslution, VideoQuality.Normal));
                    }
                    else
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.eAVSessionType_Video,
                            LayoutService.GetService().MaxRecvReslution, VideoQuality.Normal));
                    }
                    //减掉已经加入的从路，从层叠式改成智能平铺Normal-》全景式
                    AddLayoutElementByCnt(layoutStreamCnt - 1, VideoResolution.P180, VideoQuality.Low, ref newList);
                    // Example: a budget of 4 gives 1 main plus 3 fills, so 4 elements. With a
                    // 2073600 area the main tile gets 1166400 and each fill gets 172800. A budget
                    // of 1 gives only the main stream at the full area.
                    if (newList.Count > 0)
                    {
                        if (newList.Count == 1)
                        {
                            newList[0].uiSubViewInfo.displayArea = mLayoutArea;
                        }
                        else if (newList.Count <= 3)
                        {
                            newList[0].uiSubViewInfo.displayArea = (uint)(mLayoutArea * 0.75);
                            for (int i = 1; i < newList.Count; i++)
                            {
                                newList[i].uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            }
                        }
                        else//四画面或五画面
                        {
                            newList[0].uiSubViewInfo.displayArea = (uint)((mLayoutArea * 0.75) * 0.75);
                            for (int i = 1; i < newList.Count; i++)
                            {
                                newList[i].uiSubViewInfo.displayArea = (uint)(mLayoutArea * (1.0 / 3) * 0.25);
                            }
                        }
                    }
                }
            }
            // The return value is true when a changed list was sent and false when it matched the
            // stored one; the early returns above also give true.
            log.Debug("UpdateRequiredStream newList:" + JsonUtil.toJson(newList));
      
            return CheckIfNeedSendUpdateLayout2Sdk(newList);
        }

        /// <summary>
        /// 设置布局区域大小
        /// </summary>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        public void SetLayoutSize(int width, int height)
        {
            // Only stores the area; it does not rebuild the requests, so the new size takes effect
            // at the next UpdateRequiredStream. The product is computed in int before the cast, so
            // 1920x1080 gives 2073600.
            mLayoutArea = (uint)(width * height);
        }


        /// <summary>
        /// 重绘视频流区域大小
        /// </summary>
        /// <param name="newList">需要绘制的元素列表</param>
        private void UpdateVedioStreamSize(ref List<CustomLayoutElementManaged> newList)
        {
            // Copies the width and height of each previous cell to every new element with the same
            // participantId. Elements with no match keep their own size, and the whole list is
            // then sent as a custom layout with an empty layoutMode.
            if (mPreLayoutCellList != null && newList != null)
            {
                foreach (var pre in mPreLayoutCellList)
                {
                    foreach (var item in newList)
                    {
                        if (item.participantId == pre.Value.participantId)
                        {
                            item.width = pre.Value.width;
                            item.height = pre.Value.height;
                        }
                    }
                }
                CustomLayoutInfoManaged info = new CustomLayoutInfoManaged();
                info.layoutMode = string.Empty;
                info.layoutElements = newList.ToArray();
                NemoServiceFactory.getNemoService()?.customLayout(info);
                log.Info("UpdateVedioStreamSize -- " + VellaLix.Utils.Common.JsonUtil.toJson(info));
            }
        }

        /// <summary>
        /// 通过大小获取视频尺寸
        /// </summary>
        /// <param name="width">视频画面宽度</param>
        /// <param name="height">视频画面高度</param>
        /// <returns>画面尺寸</returns>
        public static VedioSize GetVedioSizeByWH(double width, double height)
        {
            // Either side alone can pick the smaller size, because the tests use OR. For example,
            // 1920x300 fails the P180 tests and returns P360 because 300 <= 360.
            if (width <= 320 || height <= 180)
            {
                return VedioSize.P180;
            }
            else if (width <= 640 || height <= 360)
            {
                return VedioSize.P360;
            }
            else if (width <= 1280 || height <= 720)
            {
                return VedioSize.P720;
            }
            else
            {
                return VedioSize.P1080;
            }
        }
        /// <summary>
        /// Set only while TriggerFaceDetectRequest runs; it reads true during that one
        /// UpdateRequiredStream call and false at all other times.
        /// </summary>
        private bool mForceUpdate = false;
        public void TriggerFaceDetectRequest()
        {
            // Recomputes the requests without changing the layout list or conference info, so the
            // face-detect flags are set again and the list is sent if it changed.
            mForceUpdate = true;
            UpdateRequiredStream();
            mForceUpdate = false;
        }
    }
}
