/*
 * Turns the call's layout state into on-screen video cells: it picks a layout-mode key from the
 * content-sharing and layout state, places remote streams and the local preview into the layout
 * area list, and reorders each new layout result so participants already shown keep their slots.
 * The fields mlayoutAreaList, mCurrentStreamInfo, mLayoutCellDict, mMaxELemNum and
 * mContentRecvViewBorder are shared by all of these methods, and area 0 is normally the local
 * preview, so remote element i is drawn into area i+1. A double-click on a cell toggles between
 * one maximized cell and the full layout. It also tracks the cell showing received content, so the
 * annotation window can be sized to the visible part of that video whenever the cell resizes or
 * the window moves. Request-to-speak events and layout-list and layout-change callbacks are passed
 * on to the request-speak list, the custom layout manager and the general layout handler.
 */
namespace FenmeVex.ViewModel
{
    using log4net;
    using FenmeVex.Service;
    using FenmeVex.View;
    using FenmeVex.View.Utils;
    using FenmeVex.ViewModel.Data;
    using VellaLix.Service;
    using VellaLix.Service.Types;
    using VellaLix.Utils;
    using VellaLix.Utils.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Timers;
    using WinXYSDK;
    using FenmeVex;
    using System.Windows.Input;
    using UICommons;
    using FenmeVex.Service.Data;
    using UICommons.Base;

    public partial class CallSessionViewModel: BaseCallViewModel<ICallSessionView>
    {
        /// <summary>
        /// Builds a layout-mode key from the content state, the layout mode and layoutNumber, and
        /// may set the AI layout mode as a side effect. For example, receiving content in
        /// LECTURER_CONTENT mode with layoutNumber 3 yields "LecturerMode_C_2_3_4". Every branch
        /// sets a prefix, so the result is never empty.
        /// </summary>
        private string GetLayoutMode(int layoutNumber)
        {
            string layoutMode = string.Empty;
            // Sending content is checked before receiving it, so if both flags are set the
            // ContentSend_ keys win.
            if (ContentService.GetService().IsContentSnd)
            {
                {
                    layoutMode = "ContentSend_";
                    // Only numbers 1 to 3 get their own key here, so 2 gives "ContentSend_2" and 5
                    // gives "ContentSend_default".
                    switch (layoutNumber)
                    {
                        case 1:
                        case 2:
                        case 3:
                            layoutMode += layoutNumber.ToString();
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                    // While sending content, the AI mode is forced to gallery whatever the layout
                    // number is.
                    AiService.GetService().AiMode = AiLayoutMode.GALLARY;
                }
            }
            else if(ContentService.GetService().IsContentRecv)
            {
                
                layoutMode = "ContentRecv_";
                var r = LayoutService.GetService().ContentRecvLayoutMode;
                // Both modes replace the whole "ContentRecv_" prefix instead of appending to it.
                // They share the number grouping and differ only by the C or A letter.
                if ((r == UILayoutContentRecvMode.LECTURER_CONTENT)
                        || (r == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY))
                {
                    layoutMode = "LecturerMode_C_";
                    if (r == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                    {
                        layoutMode = "LecturerMode_A_";
                    }
                    switch (layoutNumber)
                    {
                        case 1:
                            layoutMode += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            layoutMode += "2_3_4";
                            break;
                        case 5:
                            layoutMode += layoutNumber.ToString();
                            break;
                        case 6:
                        case 7:
                        case 8:
                            layoutMode += "6_7_8";
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                }
                else if (r == UILayoutContentRecvMode.TWO_PIC_PIP)
                {
                    // Unlike the lecturer modes, this keeps the ContentRecv_ prefix, giving
                    // "ContentRecv_TWO_PIC_PIP_1" or "ContentRecv_TWO_PIC_PIP_default".
                    layoutMode += "TWO_PIC_PIP_";
                    switch (layoutNumber)
                    {
                        case 1:
                            layoutMode += layoutNumber.ToString();
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                }
                else if (r == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // Content-only mode ignores layoutNumber and always yields
                    // "ContentRecv_CONTENT_ONLY".
                    layoutMode += "CONTENT_ONLY";
                }
                else
                {
                    // Any other receive mode only tells one picture from many: "ContentRecv_1" or
                    // "ContentRecv_default".
                    switch (layoutNumber)
                    {
                        case 1:
                            layoutMode += layoutNumber.ToString();
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                }
            }
            else
            {
                // No content is being sent or received, so the key depends only on gallery versus
                // lecturer layout.
                if ((LayoutService.GetService().IsLayoutInGalleryMode))
                {
                    layoutMode = "GalleryMode_";
                    switch (layoutNumber)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            // The AI mode is set to gallery only for 1 to 4 pictures. For 5, 6 or
                            // any other count it keeps whatever value it had before.
                            layoutMode += layoutNumber.ToString();
                            AiService.GetService().AiMode = AiLayoutMode.GALLARY;
                            break;
                        case 5:
                        case 6:
                            layoutMode += "5_6";
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                    
                }
                else
                {
                    layoutMode = "LecturerMode_";
                    // In lecturer mode the AI mode is set to LECTURE before the switch, so this
                    // applies to every layout number.
                    AiService.GetService().AiMode = AiLayoutMode.LECTURE;

                    switch (layoutNumber)
                    {
                        case 1:
                            layoutMode += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            layoutMode += "2_3_4";
                            break;
                        case 5:
                            layoutMode += "5";
                            break;
                        case 6:
                        case 7:
                        case 8:
                            layoutMode += "6_7_8";
                            break;
                        default:
                            layoutMode += "default";
                            break;
                    }
                }
            }
            return layoutMode;
        }

        /// <summary>
        /// Draws every remote cell that fits into both the area list and the layout count, then
        /// makes a second pass that updates each cell's tip overlay (name, mute, watermark, content
        /// flag) from the current stream info.
        /// </summary>
        private void DrawRemoteVideoLayout()
        {
            if (mlayoutAreaList == null || mCurrentStreamInfo == null)
            {
                log.Info("---layout---: mlayoutAreaList is null or mStreamInfo is null ");
                return;
            }
            if ((mlayoutAreaList.Count <= 0) || (mCurrentStreamInfo?.layoutInfos == null) || (mCurrentStreamInfo.layoutInfos.Length == 0))
            {
                log.Info("---layout---: DrawRemoteVideoLayout layoutAreaList or layoutStreamInfo.layoutInfos not allow ");
                return;
            }

            // This is always true here, so cell drawing is told to delay pop windows and the tip
            // pass below always runs.
            bool delayPopWin = true;
            int criticalValue = 0;
            // mLayoutCount includes the local preview cell, so one is subtracted to get the number
            // of remote cells.
            int realLayoutNum = mLayoutCount - 1;
            // Gallery pages after the first have no preview, so every area can hold a remote
            // stream. Otherwise one area stays reserved for the preview.
            if (LayoutService.GetService().IsLayoutInGalleryMode && mCustomLayoutMgr.CurPageIndex > 1)
            {
                criticalValue = mlayoutAreaList.Count;                                                        
            }
            else
            {
                criticalValue = mlayoutAreaList.Count - 1;
            }

            // For example, with 5 areas and mLayoutCount 5 on the first page, min(4, 4) gives 4
            // remote cells, drawn into areas 1 to 4.
            int layoutCount = Math.Min(criticalValue, realLayoutNum);

            for (int i = 0; i < layoutCount; i++)
            {
                DrawRemoteVideoLayoutElem(i, delayPopWin);
            }

            UILayoutResultManaged layoutStreamInfo = mCurrentStreamInfo;
            if (delayPopWin)
            {
                for (int i = 0; i < layoutCount; i++)
                {
                    // The key must match the REMOTE_CELL_KEY_NAME_PREFIX + index scheme that
                    // DrawRemoteVideoLayoutElem uses, or the tip update finds no cell.
                    string key = REMOTE_CELL_KEY_NAME_PREFIX + i;
                    if (!(layoutStreamInfo.layoutInfos.Length > i))
                    {
                        continue;
                    }
                    // The remote name is shown only while the slot is receiving video. Otherwise
                    // null is passed in place of the name.
                    bool isRemoteAlive = layoutStreamInfo.layoutInfos[i].layoutState == LayoutVideoStateManaged.RECVING;
                    // A cell is flagged as content only in the two-picture picture-in-picture
                    // receive mode.
                    bool isContent = LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP && LayoutService.GetService().IsContent(layoutStreamInfo.layoutInfos[i]);
                    LayoutCell value = FindLayoutCellByKey(mLayoutCellDict, key);
                    string remoteName = Utils.DecodeBase64String(layoutStreamInfo.layoutInfos[i].remoteName);

                    // 添加会场侧显示水印
                    bool showWatermark = layoutStreamInfo.layoutInfos[i].sessionType == AVSessionTypeManaged.CAMERA &&
                         (CallService.GetService().Watermark == "1" || CallService.GetService().Watermark == "3");
                    // Watermark text stays empty unless the slot is a camera session and the
                    // call's Watermark setting is "1" or "3".
                    string watermarkText = string.Empty;
                    if (showWatermark)
                    {
                        watermarkText = FenmeVex.Util.WatermarkUtil.GetApparentWatermarkText(true);
                    }
                    // A missing cell is skipped silently through the null-conditional call.
                    value?.UpdateTipState(false, isRemoteAlive ? remoteName : null, layoutStreamInfo.layoutInfos[i].isAudioMute, watermarkText, isContent);
                }
            }
        }

        /// <summary>
        /// Draws remote element i: it validates the index against the content mode, the area list
        /// and the layout infos, updates the cell's video in a normal window, registers the cell as
        /// the content view if it is receiving content, and then positions it in its layout area.
        /// </summary>
        private void DrawRemoteVideoLayoutElem(int i, bool delayPopWin = false)
        {
            if (ContentService.GetService().IsContentSnd && i >= 3)
            {
                //当前本端共享内容时，布局只有3个
                log.Error($"-------layout------: DrawRemoteVideoLayoutElem out of range i: { i }");
                return;
            }
            if (mlayoutAreaList == null || mCurrentStreamInfo == null)
            {                               
                log.Error($"-------layout------: DrawRemoteVideoLayoutElem - mlayoutAreaList is null or mStreamInfo is null");
                return;
            }
            log.Info($"-------layout------: drawremotelayout[{i}], mlayoutAreaList.Count={mlayoutAreaList.Count}");
                        
            // Index i must exist in mlayoutAreaList. Without this check the area lookup below
            // could go out of range.
            if ((mlayoutAreaList.Count - 1) < i)
            {
                log.Error($"-------layout------: mlayoutAreaList count < index");
                return;
            }
            if (ContentService.GetService().IsContentRecv)
            {
                //当前为双流模式下,content recv时,布局有7个
                if (i >= 7)
                {
                    log.Info($"---layout---: content recv DrawRemoteVideoLayoutElem out of range i: { i }");
                    return;
                }
                //当前为双流模式下,content only时,布局只有1个
                if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY && i >= 1)
                {
                    log.Info($"---layout---: content recv DrawRemoteVideoLayoutElem out of range i: { i }");
                    return;
                }
            }
            // Every later access uses layoutInfos[i], so an index past the stream list stops
            // drawing here.
            if (!(mCurrentStreamInfo.layoutInfos.Length > i))
            {
                log.Error(String.Format($"---layout---: layoutInfos.Length:{mCurrentStreamInfo.layoutInfos.Length} <= {i}"));
                return;
            }
            string remoteName=string.Empty;
            
            if (mCurrentStreamInfo.layoutInfos!=null&&mCurrentStreamInfo.layoutInfos.Length!=0&& !string.IsNullOrEmpty(mCurrentStreamInfo.layoutInfos[i].remoteName))
            {
                remoteName = Utils.DecodeBase64String(mCurrentStreamInfo.layoutInfos[i].remoteName);
            }

            // Cells are looked up by REMOTE_CELL_KEY_NAME_PREFIX followed by the element index.
            string key = REMOTE_CELL_KEY_NAME_PREFIX + i;

            LayoutCell value = FindLayoutCellByKey(mLayoutCellDict, key);
            if(mCurrentStreamInfo.layoutInfos == null || mCurrentStreamInfo.layoutInfos.Length == 0)
            {
                log.Error("---layout---: layoutInfos is null or length is less then 0.");
                return;
            }
            // Only a normal window refreshes the cell's video. In other window modes the cell is
            // still positioned below, but its content is not updated.
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                // In two-picture picture-in-picture mode, the non-content and content slots pass
                // different flag patterns to UpdateLayoutCell. All other modes use the
                // three-argument form.
                if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP && !LayoutService.GetService().IsContent(mCurrentStreamInfo.layoutInfos[i]))
                {                    
                    value?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], true, delayPopWin, true, false);                    
                }
                else if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP && LayoutService.GetService().IsContent(mCurrentStreamInfo.layoutInfos[i]))
                {
                    value?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], WindowShowMode == WindowMode.MiniWindow, delayPopWin, false, true);
                }
                else
                {
                    value?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], WindowShowMode == WindowMode.MiniWindow, delayPopWin);
                }
            }
            else
            {
                log.Info($"---layout---: WindowShowMode：{WindowShowMode}.");
            }
            // A receiving content slot becomes mContentRecvViewBorder, which GetContentWindowRect
            // measures for the annotation window.
            if(mCurrentStreamInfo.layoutInfos[i].layoutState == LayoutVideoStateManaged.RECVING)
            {
                if(value != null && LayoutService.GetService().IsContent(mCurrentStreamInfo.layoutInfos[i]))
                {
                    mContentRecvViewBorder = value;
                    // The handlers are removed before being added so that redrawing the same cell
                    // does not subscribe them more than once.
                    value.SizeChanged -= ContentBdVideoCell_SizeChanged;
                    value.SizeChanged += ContentBdVideoCell_SizeChanged;

                    mSrcWin.LocationChanged -= CallSessionWindow_LocationChanged;
                    mSrcWin.LocationChanged += CallSessionWindow_LocationChanged;

                    // The annotation rectangle is recomputed right away so that it follows the
                    // newly assigned content cell.
                    OnContentRecvViewChanged();
                }
            }

            LayoutElemArea areaInfo;

            // Gallery pages after the first have no preview in area 0, so the area index is
            // remapped. If GetVideoRank returns 3 and 3, stageValue is 3*(3-1)=6: elements 0 to 5
            // use areas 1 to 6, element 6 uses area 0, and elements 7 and up use area i.
            if (LayoutService.GetService().IsLayoutInGalleryMode && mCustomLayoutMgr.CurPageIndex > 1)
            {
                GetVideoRank(LayoutService.GetService().StreamCountPerPage, out int videoCol, out int videoColCount);
                int stageValue = videoCol * (videoColCount - 1);
                int indexAreaIndex = 0;
                if( i < stageValue)
                {
                    indexAreaIndex = i + 1;
                }
                else if( i == stageValue)
                {
                    indexAreaIndex = 0;
                }
                else
                {
                    indexAreaIndex = i;
                }
                areaInfo = mlayoutAreaList[indexAreaIndex];
            }
            else
            {
                //第0格是预览，所以第i格内容，从area中获得其第i+1个单位的位置
                areaInfo = i + 1 >= mlayoutAreaList.Count ? mlayoutAreaList[i] : mlayoutAreaList[i + 1];
            }
            // Positions the cell (or creates it under this key) in the chosen area.
            UpdateLayoutImageItem(value, key, areaInfo);
        }

        /// <summary>
        /// Reorders newLayoutInfo.layoutInfos in place so that a participant with the same callUri
        /// and sessionId keeps the slot it had in mCurrentStreamInfo. It then clears cells that the
        /// shorter new layout no longer uses and resets tips after a large change in size.
        /// </summary>
        private void AnalyzeLayoutChangedInfo(UILayoutResultManaged newLayoutInfo)
        {
            if(newLayoutInfo == null || newLayoutInfo.layoutInfos == null || mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos == null)
            {
                log.Info("AnalyzeLayoutChangedInfo new/old layoutStreamInfo is null ");
                return;
            }

            //保证优先分配相同的Uri
            //当前orderList不存在，才优先分配相同的Uri
            if(mCustomLayoutMgr.OrderListFromConfMgmt.Count <= 0)
            {
                 // step 1: 对比当前信息和新返回的信息，将相同会场统一放在同一位置，避免摄像头切换会场闪屏(主会场会优先分配到第一位)
                int newStart = 0;
                // Maps a target slot index to the new element that should occupy it.
                Dictionary<int, UILayoutResultElementManaged> order2NewDic = new Dictionary<int, UILayoutResultElementManaged>();

                // In gallery mode every slot can be matched. Otherwise slot 0 is pinned to the
                // first new element and matching starts at 1.
                if(LayoutService.GetService().IsLayoutInGalleryMode)
                {
                    newStart = 0;
                }
                else if(newLayoutInfo.layoutInfos.Length != 0)
                {
                    order2NewDic.Add(0, newLayoutInfo.layoutInfos[0]);
                    newStart = 1;
                }

                List<UILayoutResultElementManaged> remainList = new List<UILayoutResultElementManaged>();
                for (int i = newStart; i < newLayoutInfo.layoutInfos.Length; i++)
                {
                    bool isMatch = false;
                    // Matching only looks at old slots that also exist in the new array, so a
                    // participant cannot be moved past its end.
                    int oldLength = Math.Min(newLayoutInfo.layoutInfos.Length, mCurrentStreamInfo.layoutInfos.Length);
                    for (int j = newStart; j < oldLength; j++)
                    {
                        if (newLayoutInfo.layoutInfos[i].callUri == mCurrentStreamInfo.layoutInfos[j].callUri
                            && (newLayoutInfo.layoutInfos[i].sessionId == mCurrentStreamInfo.layoutInfos[j].sessionId))
                        {
                            order2NewDic[j] = newLayoutInfo.layoutInfos[i];
                            isMatch = true;
                            break;
                        }
                    }

                    if (!isMatch)
                    {
                        remainList.Add(newLayoutInfo.layoutInfos[i]);
                    }
                }

                // Unmatched elements fill the free slots in order. For example, in lecturer mode
                // with old [A,B,C] and new [A,C,D]: A stays in slot 0, C matches old slot 2, D
                // fills free slot 1, giving [A,D,C].
                if (remainList.Count > 0)
                {
                    int j = 0;
                    for (int i = newStart; i < newLayoutInfo.layoutInfos.Length; i++)
                    {
                        if (!order2NewDic.ContainsKey(i))
                        {
                            order2NewDic[i] = remainList[j];
                            j++;
                        }

                        if (j >= remainList.Count)
                        {
                            break;
                        }
                    }
                }

                // This writes back into the caller's array, so the reordered order is what later
                // drawing sees.
                for (int i = 0; i < newLayoutInfo.layoutInfos.Length; i++)
                {
                    if (order2NewDic.ContainsKey(i))
                    {
                        newLayoutInfo.layoutInfos[i] = order2NewDic[i];
                    }
                }
            }

            // step2: 将多余的LayoutCell值置为默认为空
            int newLength = newLayoutInfo.layoutInfos.Length;
            int oldLength1 = mCurrentStreamInfo.layoutInfos.Length;
            // Cells for slots that exist in the old layout but not in the new one are cleared, for
            // example slots 4 to 8 when going from 9 elements to 4.
            if (newLength < oldLength1)
            {
                for (int j = newLength; j < oldLength1; j++)
                {
                    ClearRemoteElem(j);
                }
            }

            // step3: 布局切换过大需要将预览置空作为背景（4分屏切9分屏）
            if (Math.Abs(oldLength1 - newLength) > 10)
            {
                // 如果有预览界面移除
                DeleteLayoutImageItem(LOCAL_PREVIEW_CELL_KEY_NAME);
                // After removing the preview, each remaining remote cell gets its tip state reset
                // with a true flag.
                for (int i = 0; i < newLength; i++)
                {
                    string key = REMOTE_CELL_KEY_NAME_PREFIX + i;
                    LayoutCell value = FindLayoutCellByKey(mLayoutCellDict, key);
                    value?.UpdateTipState(true);
                }
            }
        }
             
        /// <summary>
        /// Looks up a cell by key and returns null when the key is absent, logging a warning. A
        /// null dictionary or null key throws inside the try and is logged at debug level, so
        /// callers must always allow for null.
        /// </summary>
        private LayoutCell FindLayoutCellByKey(Dictionary<string, LayoutCell> layoutCellDict, string key)
        {
            LayoutCell value = null;

            try
            {
                layoutCellDict.TryGetValue(key, out value);

                LayoutCell cell = value;
                if (cell != null)
                {
                    return cell;
                }

                log.Warn("FindLayoutCellByKey,cell is null");
            }
            catch (Exception ex)
            {
                log.Debug($"---layout---: FindLayoutCellByKey key: { key }" + "exception: " + ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Places and refreshes the local preview cell in area 0, unless the current mode leaves no
        /// preview slot.
        /// </summary>
        private void DrawCameraVideoLayout(bool UpdateVideoIconNow = false)
        {
            // 双流的时候不用画这个
            if (ContentService.GetService().IsContentRecv)
            {
                //双流在两画面对称时，第一行第0格作为主流视频显示                
                if (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY
                    || (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC && mLayoutCount>2))
                {
                    // Content-only mode, and symmetric two-picture mode with more than two cells,
                    // give area 0 to other video, so the preview is not drawn.
                    return;
                }
            }
            if (LayoutService.GetService().IsLayoutInGalleryMode && mCustomLayoutMgr.CurPageIndex > 1)
            {
                // Gallery pages after the first use area 0 for a remote stream (see the remapping
                // in DrawRemoteVideoLayoutElem), so there is no preview there.
                return;
            }
            string key = LOCAL_PREVIEW_CELL_KEY_NAME;
            log.Info($"---video elemt--- DrawCameraVideoLayout,mlayoutAreaList.count:{this.mlayoutAreaList?.Count}");
            LayoutCell value = FindLayoutCellByKey(mLayoutCellDict, key);
            // The cell is positioned only when at least one area exists. The preview content is
            // still updated below either way.
            if(mlayoutAreaList?.Count > 0)
            {
                UpdateLayoutImageItem(value, key, mlayoutAreaList[0]);
            }

            // With the camera muted, the preview gets no video element and the final flag is set
            // to true, alongside the display name and mic state.
            if (CallService.GetService().InCallVideoMute)
            {
                value?.UpdateLocalPreview(null, AccountService.GetService().DisplayName, 
                    CallService.GetService().InCallMicMute, true);
            }
            else
            {
                // Outside a normal window the preview content is left unchanged while the camera
                // is unmuted.
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    var camera = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_FIRST);
                    bool isHold = this.IsOnholdState || WindowShowMode != WindowMode.NormalWindow;
                    value?.UpdateLocalPreview(camera, AccountService.GetService().DisplayName, CallService.GetService().InCallMicMute, false, isHold);
                }
            }

        }

        /// <summary>
        /// Only a double-click acts. The cell index is the integer that follows the first 11
        /// characters of the border's Name, and Int32.Parse throws if that text is not a number.
        /// </summary>
        private void LayoutBorderMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Border b = sender as Border;
                int index = Int32.Parse(b.Name.Substring(11));
                HandleDoubleClickLayoutElem(index);
                log.Info("LayoutBorderMouseUp,the Border name is:" + b.Name);
            }
        }

        /// <summary>
        /// Toggles maximize. If a cell is already maximized (mMaxELemNum &gt;= 0), it restores the
        /// normal layout and recomputes far-end camera control. Otherwise index 0 maximizes the
        /// local preview and index n maximizes remote element n-1, which is swapped into slot 0 so
        /// DrawMaxLayoutElem can draw it.
        /// </summary>
        private void HandleDoubleClickLayoutElem(int index)
        {
            // 双击全屏后重置飞控状态为不可用，当收到2503后再更新状态
            CallToolBarModel.IsFeccEnable = false;
            // The forced layout element, AI pop windows and badges are cleared in both directions,
            // so the maximize branch starts from an empty forced element before setting it.
            LayoutService.GetService().ForcedLayoutElem.Clear();
            ClearAllAiPopWin();
            AiService.GetService().ResetAllELectronicBadge();
            if (mMaxELemNum >= 0)
            {
                view.UpdatePidDevCapability();
                // -1 marks that no cell is maximized, which makes the next double-click take the
                // maximize branch.
                mMaxELemNum = -1;
                // In chairman mode, camera control is enabled only if the chairman's entry in the
                // current layout has a non-zero feccOri.
                if (CallService.GetService().IsChairmanMode && LayoutService.GetService().CurrentLayoutResult?.layoutInfos.Length>0)
                {
                    string curruri = CallService.GetService().ChairmanCallUri;
                    UILayoutResultElementManaged curInfo = LayoutService.GetService().CurrentLayoutResult.layoutInfos.ToList().Find(item => item.callUri == curruri);
                    if (curInfo != null && curInfo.feccOri != 0)
                    {
                        CallToolBarModel.IsFeccEnable = this.mConfMgFeccEnable;
                    }

                }else if (LayoutService.GetService().CurrentLayoutResult?.layoutInfos.Length == 1)
                {   
                    foreach(var layout in LayoutService.GetService().CurrentLayoutResult.layoutInfos)
                    {
                        if(layout.feccOri != 0 )
                        {
                            CallToolBarModel.IsFeccEnable = this.mConfMgFeccEnable;
                        }
                    }
                }
                else if (MainViewModel.GetInstance().ActiveLayoutInfo!= null && MainViewModel.GetInstance().ActiveLayoutInfo.feccOri != 0)
                {   
                    CallToolBarModel.IsFeccEnable = this.mConfMgFeccEnable;
                }
                
                view.UpdateCaptionPosition(mFullScreenState);

                // Asks the layout manager to request streams again now that no element is forced.
                mCustomLayoutMgr.UpdateRequiredStream(false);
            }
            else
            {
                if (index == 0)
                {
                    mMaxELemNum = 0;
                    // Maximizing the preview forces the local self element, with session id 0 and
                    // a NULL session type.
                    LayoutService.GetService().ForcedLayoutElem.Set(0,AVSessionTypeManaged.NULL,ForcedLayoutElement.SELF_URL,0,false);
                                           
                    mCustomLayoutMgr.UpdateRequiredStream(false);
                }
                else if (index > 0)
                {
                    // Cell index n refers to layoutInfos[n-1], so n may equal the array length but
                    // not exceed it.
                    if ((this.mCurrentStreamInfo == null)||(index > this.mCurrentStreamInfo.layoutInfos.Length))
                    {
                        log.Error($"Error in handleDoubleClickLayoutElem,the index is{index},and the length of layoutInfos is{mCurrentStreamInfo?.layoutInfos?.Length}");
                        return;
                    }
                    this.mMaxELemNum = index;

                    //由仅限于数据通道端口时页面未加载完成时点击全屏可能会引起崩溃(ipsight:12754),此处做交叉验证以保证数据条数的正确性
                    if(index > this.mCurrentStreamInfo?.layoutInfos?.Length)
                    {
                        log.Info($"handleDoubleClickLayoutElem out of range:{index},{this.mCurrentStreamInfo?.layoutInfos?.Length}");
                        return;
                    }

                    // Border index 1 is the first remote element, because index 0 is the preview.
                    var curInfo = this.mCurrentStreamInfo.layoutInfos[index - 1];

                    LayoutService.GetService().ForcedLayoutElem.Set(
                        curInfo.sessionId, 
                        curInfo.sessionType,
                        curInfo.callUri,
                        curInfo.feccOri,
                        curInfo.isVideoMute);

                    this.mCustomLayoutMgr.UpdateRequiredStream(false);

                    // 如果返回窗键、桌面双流、softclient双流则飞控灰化
                    if (curInfo.callUri.Contains("DESK") || curInfo.callUri.Contains("APP") || curInfo.callUri.Contains("SOFT"))
                    {
                        CallToolBarModel.IsFeccEnable = false;
                    }
                    else
                    {
                        CallToolBarModel.IsFeccEnable = this.mConfMgFeccEnable;
                        if (curInfo.callUri.Contains("TVBOX") && LayoutService.GetService().CurrentLayoutResult != null)
                        {
                            UILayoutResultElementManaged curinfo = LayoutService.GetService().CurrentLayoutResult.layoutInfos.ToList().Find(item => item.callUri == this.mCurrentStreamInfo.layoutInfos[index - 1].callUri);
                            if (curinfo != null && curinfo.feccOri == 0)
                            {
                                CallToolBarModel.IsFeccEnable = false;
                            }

                        }
                    }
                                         
                    // Moves the chosen element into slot 0, because the maximized view draws
                    // element 0. For example, index 3 swaps layoutInfos[2] with layoutInfos[0].
                    if (index > 1)
                    {
                        
                        var temp = this.mCurrentStreamInfo.layoutInfos[index - 1];
                        this.mCurrentStreamInfo.layoutInfos[index - 1] = this.mCurrentStreamInfo.layoutInfos[0];
                        this.mCurrentStreamInfo.layoutInfos[0] = temp;
                    }
                }

                view.UpdatePidDevCapability();
                DrawMaxLayoutElem();
                view.UpdateCaptionPosition(mFullScreenState);
            }
        }

        /// <summary>
        /// Redraws a single maximized cell: it switches the grid to 16:9, clears the other remote
        /// cells, sets mLayoutMode to "MaxPreview", and stretches either area 0 (preview) or area 1
        /// (remote element 0) to full size before drawing it.
        /// </summary>
        private void DrawMaxLayoutElem()
        {
            if (mlayoutAreaList == null || mlayoutAreaList.Count < 1)
            {
                log.Error("DrawMaxLayoutElem - mlayoutAreaList is null or count=0");
                return;
            }

            UpdateVideoGridLayout(16f / 9f);
            // clear
            int start = mMaxELemNum == 0 ? 0 : 1;
            for (int i = start; i < mLayoutCount; i++)
            {
                ClearRemoteElem(i);
            }

            mLayoutMode = "MaxPreview";
            if (mMaxELemNum == 0)
            {
                // The area list entry is overwritten in place with a full-size area of
                // CommonMultiple by CommonMultiple.
                mlayoutAreaList[0] = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                DrawCameraVideoLayout();
            }
            else
            {
                // The preview is removed so that it does not cover the maximized remote cell.
                DeleteLayoutImageItem(LOCAL_PREVIEW_CELL_KEY_NAME);
                if (mlayoutAreaList.Count >= 2)
                {
                    mlayoutAreaList[1] = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                }
                // Element 0 lands in area 1, because DrawRemoteVideoLayoutElem maps element i to
                // area i+1 outside the later gallery pages.
                this.DrawRemoteVideoLayoutElem(0);
            }
        }

        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            OnContentRecvViewChanged();
        }

        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnContentRecvViewChanged();
        }

        /// <summary>
        /// Resizes the annotation window over the received content, but only while that window is
        /// visible and no local content is being shared.
        /// </summary>
        private void OnContentRecvViewChanged()
        {
            if (view.GetAnnotationWindowVisibility() != Visibility.Visible)
            {
                return;
            }

            if(MainViewModel.GetInstance().SharingLocalContent)
            {
                return;
            }

            Rect rect = GetContentWindowRect();
            view.SetAnnotationWindowSize(rect);
        }

        protected override void OnMicClippingDetected(EventArgs args)
        {
            base.OnMicClippingDetected(args);
        }

        /// <summary>
        /// Maintains the request-to-speak list for the current call. It ignores events while on
        /// hold, when the info is null, when the request-speak feature is hidden, or when they
        /// belong to another call index.
        /// </summary>
        protected override void OnRequestSpeakInfoChanged(RequestSpeakInformationEventArgs args)
        {
            if(IsOnholdState)
            {
                log.Info(string.Format("OnRequestSpeakInfoChanged,IsOnholdState:{0}", IsOnholdState));
                return;
            }

            if ((null == args.Info) || CallToolBarModel.RequestSpeakFunVisible == Visibility.Collapsed)
            {
                log.Error("OnRequestSpeakInfoChanged,information is null");
                return;
            }
            if (CallService.GetService().CallIndex == args.CallIndex)
            {
                if(args.Info?.type=="requestSpeak")
                {
                    // A "requestSpeak" from a URI already in the list is dropped, so each URI
                    // appears at most once.
                    for (int i = 0; i < DataModel.RequestSpeakInfos.Count; i++)
                    {
                        if (DataModel.RequestSpeakInfos[i]?.uri?.Equals(args.Info?.uri) == true)
                            return;
                    }
                    AddRequestSpeakInfo(args.Info);
                }
                if (args.Info?.type == "cancelSpeak")
                {
                    RemoveRequestSpeakInfo(args.Info);
                }
            }
        }

        /// <summary>
        /// Applies the content rectangle to the annotation window only when it has a non-zero size.
        /// </summary>
        public void UpdateAnnotationRect()
        {
            Rect rect = GetContentWindowRect();

            if ((rect.Width == 0) || (rect.Height == 0)) // has no content recv - just annotation mode.
            {
                return;
            }
            view.SetAnnotationWindowSize(rect);
        }

        /// <summary>
        /// Returns the screen rectangle of the visible content video inside mContentRecvViewBorder,
        /// letterboxed against 16:9 and centered. It stays all zeros if there is no content cell or
        /// stream info, or if an exception is caught.
        /// </summary>
        public override Rect GetContentWindowRect()
        {
            Rect rect = new Rect();
            rect.X = 0;
            rect.Y = 0;
            rect.Width = 0;
            rect.Height = 0;
            try
            {
                VideoStreamInfoManagedAnnotation videoInfo = AnnotationService.GetService().AnnotationVideoStreamInfo;
                if (mContentRecvViewBorder != null && videoInfo != null)
                {
                    // PointToScreen gives device pixels, while ActualWidth and ActualHeight are in
                    // device-independent units. The corner is converted back through the window's
                    // composition target so that both use the same units.
                    Point ptLeftTop = mContentRecvViewBorder.PointToScreen(new Point(0, 0));

                    //这里需要还原DPI
                    PresentationSource source = PresentationSource.FromVisual(mSrcWin);
                    Point ptLeftTopdpi = source.CompositionTarget.TransformFromDevice.Transform(ptLeftTop);

                    double dVideoWidthHeight = ((double)(videoInfo.originalWidth)) / ((double)(videoInfo.originalHeight));
                    double dBorderWidth = mContentRecvViewBorder.ActualWidth;
                    double dBorderHeight = mContentRecvViewBorder.ActualHeight;

                    rect.Width = mContentRecvViewBorder.ActualWidth;
                    rect.Height = mContentRecvViewBorder.ActualHeight;

                    // A ratio of exactly 16:9 matches neither branch and keeps the full border
                    // size.
                    if (dVideoWidthHeight > 16.0 / 9.0)
                    {
                        //video is shorter than the border.
                        if (videoInfo.originalWidth > dBorderWidth)
                        {
                            // For example, a 2560x1080 video in a 1600x900 border scales by
                            // 2560/1600 = 1.6, giving a height of 675 and a vertical offset of
                            // (900-675)/2 = 112.5.
                            dBorderHeight = videoInfo.originalHeight / (((double)(videoInfo.originalWidth)) / dBorderWidth);
                            rect.Height = dBorderHeight;
                        }
                        else
                        {
                            dBorderHeight = mContentRecvViewBorder.ActualWidth / dVideoWidthHeight;
                            rect.Height = dBorderHeight;
                        }
                    }
                    else if (dVideoWidthHeight < 16.0 / 9.0)
                    {
                        //video is shaper than the border.
                        if (videoInfo.originalHeight > dBorderHeight)
                        {
                            // For example, a 1280x1024 video in an 800x450 border scales by
                            // 1024/450, giving a width of 562.5 and a horizontal offset of
                            // (800-562.5)/2 = 118.75.
                            dBorderWidth = videoInfo.originalWidth / (((double)(videoInfo.originalHeight)) / dBorderHeight);
                            rect.Width = dBorderWidth;
                        }
                        else
                        {
                            dBorderWidth = mContentRecvViewBorder.ActualHeight * dVideoWidthHeight;
                            rect.Width = dBorderWidth;
                        }
                    }

                    // The rectangle is centered in the border by half of the unused width and
                    // height.
                    rect.X = (ptLeftTopdpi.X + (mContentRecvViewBorder.ActualWidth - dBorderWidth) / 2);
                    rect.Y = (ptLeftTopdpi.Y + (mContentRecvViewBorder.ActualHeight - dBorderHeight) / 2);
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }

            return rect;
        }

        public void UpdateRequiredStreams()
        {
            // Does nothing if the layout manager has not been created.
            mCustomLayoutMgr?.UpdateRequiredStream(false);
        }

        public void OnLayoutList(LayoutList layoutList)
        {
            mCustomLayoutMgr.UpdateLayoutList(layoutList);
        }

        /// <summary>
        /// Stores the element count in the static CommonLayoutCell.LayoutNum (0 when info or its
        /// list is null), logs the full result as JSON at debug level, and then passes it to
        /// HandleLayoutChanged.
        /// </summary>
        protected override void onVideoLayoutChanged(UILayoutResultManaged info)
        {
            CommonLayoutCell.LayoutNum = info?.layoutInfos?.Length ?? 0;
            log.Debug("onVideoLayoutChanged." + JsonUtil.toJson(info));
            log.Info($"onVideoLayoutChanged,LayoutNum:{CommonLayoutCell.LayoutNum}");
            this.HandleLayoutChanged(info);
        }
    }
}
