/*
 * Turns the call's stream and content-sharing state into a list of layout areas and keeps related
 * UI state in step with it. CalculateLayoutElemsPos reads the stream count, may trim it, and picks
 * a layout mode. Only when the mode or count changed does it rebuild mlayoutAreaList through
 * GetLayoutElemsPos, which resizes the video grid via UpdateVideoGridLayout and
 * ReCalcVideoGridRatio and adds fixed or computed areas. Other helpers remove cells that a content
 * layout no longer shows, update FECC and annotation state from a layout result, and turn a
 * disconnect reason into ErrorString and State. Shared state lives in service singletons and in
 * fields of this partial class such as mLayoutCount, mRatioTemplate and mlayoutAreaList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UICommons.Base;
using log4net;
using WinXYSDK;
using VellaLix.Utils.Common;
using FenmeVex.ViewModel.Data;
using FenmeVex.Util;
using FenmeVex.Model;
using System.Windows;
using System.Windows.Shell;


using LayoutInfo = WinXYSDK.UILayoutResultElementManaged;
using System.Windows.Controls;
using UICommons.Models;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.ViewModel;

namespace FenmeVex.ViewModel
{
    public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {
        /// <summary>
        /// Returns false when the base reset fails, and also after it has filled in ErrorString and
        /// State. It returns true only when the base reset succeeded and State is then none of the
        /// four listed call states; in that case no error text is built.
        /// </summary>
        public override bool Reset(String disconnectReason)
        {
            // The outgoing-call popup is closed before the base reset runs, so it is gone even
            // when the base reset returns false.
            CloseCallingPopWin();   // close child internal window first

            bool bRet = base.Reset(disconnectReason);
            if (!bRet)
            {
                return false;
            }

            // Only these four states lead on to building a reason text; any other state leaves
            // ErrorString and State untouched.
            if (!(State == CallSessionState.eCalling || State == CallSessionState.eCallConnected || State == CallSessionState.eAudioCalling || State == CallSessionState.eIncomingCall))
            {
                return true;
            }

            string notifyText = string.Empty;
            
            // Application.Current.FindResource throws ResourceReferenceKeyNotFoundException for a
            // missing key; the catch below then falls back to the error-code table text for the
            // same reason.
            try
            {
                if (disconnectReason.Equals("CHARGE:636") || disconnectReason.Equals("CHARGE:637")
                    || disconnectReason.Equals("CHARGE:638"))
                {
                    // For these three reasons the looked-up text is used as a composite format
                    // string, with the current call number filling its {0} slot.
                    notifyText = string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason), CallService.GetService().CurrentCallNumber);
                }
                else if (disconnectReason.Equals("STATE:200"))
                {
                    notifyText = (String)Application.Current.FindResource("STATUS_OK");
                }
                else if (disconnectReason.Equals("SIG:491"))
                {
                    notifyText = (String)Application.Current.FindResource("AnsweredOnAnotherDevice");
                }
                else
                {
                    notifyText = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
                }

                // This runs after the chain above, so for this reason the text from the final else
                // branch has its literal {Number} token replaced by the current call number.
                if (disconnectReason.Equals("CHARGE:633"))
                {
                    notifyText = notifyText.Replace("{Number}", CallService.GetService().CurrentCallNumber);
                }               
            }
            catch (ResourceReferenceKeyNotFoundException e)
            {
                log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);

                notifyText = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
            }

            // These two reasons set IsCmrNotSupportAnonymousCall and turn off AnonymousPhoneCall.
            // Every other reason clears IsCmrNotSupportAnonymousCall, so the flag reflects only
            // the latest disconnect.
            if (disconnectReason == "CHARGE:628" || disconnectReason == "CHARGE:627")
            {
                AccountService.GetService().IsCmrNotSupportAnonymousCall = true;
                AppUIState.getIntance().AnonymousPhoneCall = false;
            }
            else
            {
                AccountService.GetService().IsCmrNotSupportAnonymousCall = false;               
            }

            ErrorString = notifyText;
            // State is derived from the same reason string by CallService, after ErrorString has
            // been set.
            State = CallService.GetService().GetState(disconnectReason);

            return false;
        }

        private void CloseCallingPopWin ()
        {
            log.Info("CloseCallingPopWin");

            view.SetOutCallBorderChild(null);

            view.CloseOutCallPopupWindow();
        }

        /// <summary>
        /// Recomputes IsContentRecv from scratch: the flag is cleared first and set again if
        /// LayoutService reports any element of the result as content. ActiveLayoutInfo is cleared
        /// in every case.
        /// </summary>
        private void PreSortLayoutInfos(UILayoutResultManaged info)
        {
            ContentService.GetService().IsContentRecv = false;
            MainViewModel.GetInstance().ActiveLayoutInfo = null;

            // With a null info or null layoutInfos, the lifted int? comparison i < null is false,
            // so the loop is skipped and IsContentRecv stays false.
            for (int i = 0; i < info?.layoutInfos?.Length; i++)
            {               
                if (LayoutService.GetService().IsContent(info.layoutInfos[i]))
                {
                    ContentService.GetService().IsContentRecv = true;
                }
            }
        }

        /// <summary>
        /// Acts only while content is received and the result holds a content element. It copies
        /// that element's video and original sizes into AnnotationVideoStreamInfo and then calls
        /// UpdateAnnotationRect.
        /// </summary>
        private void AnalyzeContentAnnotationSize(UILayoutResultManaged info)
        {
            if (ContentService.GetService().IsContentRecv && LayoutService.GetService().IsContentExist(info))
            {
                LayoutInfo layoutInfo = LayoutService.GetService().GetContentElement(info);

                // Sizes are compared after the same ushort casts used when they are stored. An
                // unchanged original resolution therefore skips both the copy and the annotation
                // rectangle update.
                if (AnnotationService.GetService().AnnotationVideoStreamInfo != null
                    && AnnotationService.GetService().AnnotationVideoStreamInfo.originalWidth == (ushort)layoutInfo.oriWidth
                    && AnnotationService.GetService().AnnotationVideoStreamInfo.originalHeight == (ushort)layoutInfo.oriHeight)
                {
                    return;
                }

                AnnotationService.GetService().AnnotationVideoStreamInfo.width = (ushort)layoutInfo.videoWidth;
                AnnotationService.GetService().AnnotationVideoStreamInfo.height = (ushort)layoutInfo.videoHeight;
                AnnotationService.GetService().AnnotationVideoStreamInfo.originalWidth = (ushort)layoutInfo.oriWidth;
                AnnotationService.GetService().AnnotationVideoStreamInfo.originalHeight = (ushort)layoutInfo.oriHeight;

                UpdateAnnotationRect();
            }
        }

        /// <summary>
        /// Decides CallToolBarModel.IsFeccEnable from a layout result in stages, where later
        /// assignments override earlier ones. The first element's feccOri sets it, and then a
        /// content override or the LayoutService verdict may replace it.
        /// </summary>
        private void FeccCapProc(UILayoutResultManaged info)
        {
            if (info == null)
            {
                return;
            }

            if (info.layoutInfos.Length > 0)
            {
                // When a forced layout element is set, its IsVideoMute is synced from the result
                // element with the same sessionId and a case-insensitive callUri match. Without a
                // match the forced element is left unchanged.
                if (LayoutService.GetService().ForcedLayoutElem.IsValid())
                {
                    LayoutInfo layoutInfoElem = info.layoutInfos.ToList().Find(item => (item.sessionId == LayoutService.GetService().ForcedLayoutElem.SessionId && item.callUri.Equals(LayoutService.GetService().ForcedLayoutElem.CallUri, StringComparison.InvariantCultureIgnoreCase)));
                    if (layoutInfoElem != null)
                    {
                        LayoutService.GetService().ForcedLayoutElem.IsVideoMute = layoutInfoElem.isVideoMute;
                    }
                }

                // Only the first element's feccOri is checked, and a valid value enables FECC only
                // if mConfMgFeccEnable is also true.
                if (info.layoutInfos[0].feccOri != (uint)UILayoutFeccOri.CAN_FECC_ORI_INVALID)
                {
                    CallToolBarModel.IsFeccEnable = mConfMgFeccEnable;
                }
                else
                {
                    CallToolBarModel.IsFeccEnable = false;
                }
            }

			// Runs for every non-null result, including one with no elements.
			view.UpdatePidDevCapability();

            if (ContentService.GetService().IsContentRecv && LayoutService.GetService().IsContentExist(info))
            {
                //@ maybe content sender dont have fecc capability, so must disable here
                CallToolBarModel.IsFeccEnable = false;
            }
            else
            {
                // Outside chairman mode, with no content element and no forced element, the
                // LayoutService verdict replaces the value set from feccOri. In the remaining
                // cases that earlier value stays.
                if (!CallService.GetService().IsChairmanMode && !LayoutService.GetService().IsContentExist(info)
                    && !LayoutService.GetService().ForcedLayoutElem.IsValid())
                {
                    CallToolBarModel.IsFeccEnable = LayoutService.GetService().IsFeccEnable(info);
                }
            }
        }

        /// <summary>
        /// Either removes the local preview cell or draws it, depending on the content receive mode
        /// and the gallery page.
        /// </summary>
        public void UpdateCameraVideoLayout()
        {
            // Because && binds tighter than ||, TWO_PIC_PIP removes the preview even when no
            // content is received. CONTENT_ONLY, and TWO_PIC_SYMMETRIC with more than two layouts,
            // remove it only during content receive. Example: TWO_PIC_SYMMETRIC with mLayoutCount
            // 2 falls through to the next checks.
            if (ContentService.GetService().IsContentRecv && (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY ||
                (LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC && mLayoutCount > 2))
                || LayoutService.GetService().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
            {
                DeleteLayoutImageItem(LOCAL_PREVIEW_CELL_KEY_NAME);
            }
            else if (LayoutService.GetService().IsLayoutInGalleryMode && mCustomLayoutMgr.CurPageIndex > 1)
            {
                // In gallery mode, a page index above 1 also removes the preview cell.
                DeleteLayoutImageItem(LOCAL_PREVIEW_CELL_KEY_NAME);
            }
            else
                DrawCameraVideoLayout(false);   //@camera video first
        }

		/// <summary>
		/// Does nothing while mCustomLayoutMgr is null.
		/// </summary>
		public void ResetRequest()
		{
			mCustomLayoutMgr?.ResetRequest();
		}

        /// <summary>
        /// Order matters here. mLayoutCount is read and possibly trimmed before the mode is chosen,
        /// and mPreLayoutNumber is updated only at the end, so the change check compares against
        /// the count from the previous call.
        /// </summary>
        private void CalculateLayoutElemsPos()
        {
            mLayoutCount = LayoutService.GetService().GetLayoutCount(mCurrentStreamInfo);

            bool assistantMode = false;
            // Assistant mode applies when another chairman is in the meeting, more than two
            // layouts exist and this side is not sending content. The count is then cut to 3 with
            // content received or 2 without. Example: 6 streams while receiving content gives
            // mLayoutCount 3.
            if (mCustomLayoutMgr.IsOtherChairManInMeeting() && mLayoutCount > 2 && !ContentService.GetService().IsContentSnd)
            {
                assistantMode = true;
                mLayoutCount = ContentService.GetService().IsContentRecv ? 3 : 2;
            }

            if (assistantMode)
            {
                // Clears the remote cells above the trimmed count, taking a fresh count from
                // LayoutService as the upper bound. In the example above, cells 3 to 5 are
                // removed.
                for (int i = mLayoutCount, n = LayoutService.GetService().GetLayoutCount(mCurrentStreamInfo); i < n; i++)
                {
                    ClearRemoteElem(i);
                }
            }

            // The mode name comes from the possibly trimmed count. Names starting with "lecture"
            // (case-insensitive) hide the active speaker border, except names starting with
            // "LecturerMode_C"; all other modes show it.
            string layoutMode = GetLayoutMode(mLayoutCount);

            // show or hide active speaker border
            if (layoutMode.StartsWith("lecture", StringComparison.OrdinalIgnoreCase))
            {
                CommonLayoutCell.DrawActiveSpeakerBorder = false;
                if (layoutMode.StartsWith("LecturerMode_C", StringComparison.OrdinalIgnoreCase))
                {
                    CommonLayoutCell.DrawActiveSpeakerBorder = true;
                }
            }
            else
            {
                CommonLayoutCell.DrawActiveSpeakerBorder = true;
            }


            // Areas are rebuilt only on the first call (mLayoutMode null) or when the mode name or
            // the layout count differs from the last call. Otherwise mlayoutAreaList is kept as it
            // is.
            if (mLayoutMode != null)
            {
                if (!mLayoutMode.Equals(layoutMode, StringComparison.OrdinalIgnoreCase) || mPreLayoutNumber != mLayoutCount)
                {
                    mLayoutMode = layoutMode;

                    GetLayoutElemsPos();
                }
            }
            else
            {
                mLayoutMode = layoutMode;

                GetLayoutElemsPos();
            }

            log.Debug("End CacuLayoutElemsPos,mlayoutAreaList:" + VellaLix.Utils.Common.JsonUtil.toJson(mlayoutAreaList) + ",LayoutMode:" + layoutMode);

            // Stored after the comparison above so that the next call detects a count change.
            mPreLayoutNumber = mLayoutCount;
        }

        /// <summary>
        /// Deletes every remote cell up to MaxDisplayVideoCount plus the local preview, then
        /// empties mlayoutAreaList.
        /// </summary>
        public void InitClearLayout()
        {
            ClearLayout();

            mlayoutAreaList.Clear();
        }

        /// <summary>
        /// Recomputes the grid size only when the requested ratio differs exactly from
        /// mRatioTemplate, so repeated calls with the same ratio change nothing.
        /// </summary>
        private void UpdateVideoGridLayout(float ratio)
        {
            if (mRatioTemplate != ratio)
            {
                SetLayoutRatio(ratio);

                ReCalcVideoGridRatio();
            }
        }

        /// <summary>
        /// Calls UpdateAudioVolume(-1) on every cell in mLayoutCellDict and skips null entries.
        /// </summary>
        public void UpdateLayoutAudioVolume()
        {
            foreach (KeyValuePair<string, FenmeVex.View.Utils.LayoutCell> pair in mLayoutCellDict)
            {
                pair.Value?.UpdateAudioVolume(-1);
            }

        }

        /// <summary>
        /// Fits the video grid into the available space at the aspect ratio mRatioTemplate,
        /// shrinking only one axis. Example: 1920 wide by 800 high gives a ratio of 2.4, above 16/9
        /// (about 1.78), so the width becomes 800 × 1.78 ≈ 1422 while the height stays 800.
        /// </summary>
        private void ReCalcVideoGridRatio()
        {
            if (mLayoutGridRowDef != null)
            {
                double h = mLayoutGridRowDef.ActualHeight;
                double width = view.GetActualWidth();

                // In NemoLive mode with a normal window, 380 units are taken off the available
                // width before fitting.
                if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive && WinState == WindowState.Normal)
                {
                    width = view.GetActualWidth() - 380;
                }
                float ratio = (float)width / (float)h;

                float realWidth = (float)width;
                float realHeight = (float)h;

                if (ratio > mRatioTemplate)
                {
                    realWidth = (float)h * (float)mRatioTemplate;
                }
                else
                {
                    realHeight = (float)width / (float)mRatioTemplate;
                }

                mLayoutVideoGrid.Width = (double)realWidth;
                mLayoutVideoGrid.Height = (double)realHeight;

                // The layout manager receives the grid size as integers, truncated by the casts.
                mCustomLayoutMgr.SetLayoutSize((int)mLayoutVideoGrid?.ActualWidth, (int)mLayoutVideoGrid?.ActualHeight);
            }
        }

        private void SetLayoutRatio(float ratio)
        {
            mRatioTemplate = ratio;
        }

        /// <summary>
        /// Removes cells that the current content layout does not show.
        /// </summary>
        private void ContentLayoutInfoAdjust()
        {
            // With no content in either direction, the receive mode is set to
            // MULTI_PIC_CONTENT_HIGH_PRIORITY and nothing is cleared.
            if (!ContentService.GetService().IsContentSnd && !ContentService.GetService().IsContentRecv)
            {
                LayoutService.GetService().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                return;
            }

            // layoutNumber is the index from which remote cells are cleared. It is 4 while
            // sending; otherwise it comes from the receive mode, with 2 for any mode not listed.
            int layoutNumber = 0;
            if (ContentService.GetService().IsContentSnd)
            {
                layoutNumber = 4;
            }
            else
            {
                switch (LayoutService.GetService().ContentRecvLayoutMode)
                {
                    case UILayoutContentRecvMode.UNSET:
                    case UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY:
                        layoutNumber = 7;
                        break;
                    case UILayoutContentRecvMode.TWO_PIC_PIP:
                        layoutNumber = 2;
                        break;
                    case UILayoutContentRecvMode.CONTENT_ONLY:
                        layoutNumber = 1;
                        break;
                    default:
                        layoutNumber = 2;
                        break;
                }
            }

            int count = LayoutService.GetService().GetLayoutCount(mCurrentStreamInfo);
            // Clearing happens only when layoutNumber < count - 1, and it also removes the local
            // preview. Example: sending content with 6 layouts clears cells 4 and 5 and the
            // preview, while with 5 layouts nothing is cleared.
            if (layoutNumber < count - 1)
            {
                for (int i = layoutNumber; i < count; i++)
                {
                    ClearRemoteElem(i);
                }

                ClearLocalPreview();
            }
        }

        private void ClearRemoteElem(int i)
        {
            // Remote cells are keyed by REMOTE_CELL_KEY_NAME_PREFIX followed by their index, e.g.
            // index 3 gives the prefix plus "3".
            String imageKey = REMOTE_CELL_KEY_NAME_PREFIX + i;
            DeleteLayoutImageItem(imageKey);
        }

        private void ClearLocalPreview()
        {
            DeleteLayoutImageItem(LOCAL_PREVIEW_CELL_KEY_NAME);
        }

        /// <summary>
        /// Deletes remote cells 0 to MaxDisplayVideoCount − 1 and then the local preview.
        /// </summary>
        private void ClearLayout()
        {
            for (int i = 0; i < LayoutService.GetService().MaxDisplayVideoCount; i++)
            {
                ClearRemoteElem(i);
            }
            ClearLocalPreview();
        }

        private void ResetVideoLabItem(String labName)
        {
            FenmeVex.View.Utils.VideoLabel item = null;
            mVideoLabList.TryGetValue(labName, out item);
            // A name missing from mVideoLabList leaves item null, so nothing happens; a label that
            // is found is given a zero-size centered position.
            if (item != null)
            {
                item.SetPosition(0, 0, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center, null, false);
            }
        }
        /// <summary>
        /// Rebuilds mlayoutAreaList for the current mLayoutCount and content state; in this file
        /// only CalculateLayoutElemsPos calls it. Fixed areas pass startX, startY, width and
        /// height. Their numbers add up to 840 per side (630 + 210, 3 × 280, 2 × 420), and
        /// CommonMultiple is used for full-size spans. Several branches add the same areas in
        /// different orders, so an area's index differs between them.
        /// </summary>
        private void GetLayoutElemsPos()
        {
            mlayoutAreaList.Clear();

            // The grid ratio is first reset to 16:9, and branches that need another shape override
            // it afterwards.
            UpdateVideoGridLayout(16.0f / 9.0f);

            if (ContentService.GetService().IsContentSnd)
            {
                // While sending content, at most four streams are laid out in a computed grid.
                // Example: 6 layouts give lNum 4 and a 2×2 grid.
                int lNum = (mLayoutCount > 4) ? 4 : mLayoutCount;
                int col, row;
                GetVideoRank(lNum, out col, out row);
                CalcRowColumnDirection(lNum, row, col);
            }
            else if (ContentService.GetService().IsContentRecv)  //for content recv
            {
                // The receive mode picks between a content-priority arrangement with one large
                // area and small tiles, and the PIP, content-only or symmetric arrangements.
                UILayoutContentRecvMode mode = LayoutService.GetService().ContentRecvLayoutMode;

                if (mode == UILayoutContentRecvMode.UNSET || mode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                {
                    //content is big and other is small
                    switch (mLayoutCount)
                    {
                        case 1:
                            LayoutElemArea pos = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);//content
                            mlayoutAreaList.Add(pos);
                            break;
                        case 2:
                            // 16/9 × 4/3 ≈ 2.37 widens the grid to hold a 630-high main area above
                            // a 210-high strip of 280-wide tiles.
                            UpdateVideoGridLayout(16.0f / 9.0f * 4 / 3);
                            // The MULTI_PIC_CONTENT_HIGH_PRIORITY branch and its else add the same
                            // two areas in opposite orders.
                            if (mode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                            {
                                LayoutElemArea pos2 = new LayoutElemArea(0, 630, 280, 210);
                                mlayoutAreaList.Add(pos2);
                                LayoutElemArea pos3 = new LayoutElemArea(0, 0, CommonMultiple, 630);
                                mlayoutAreaList.Add(pos3);
                            }
                            else
                            {
                                LayoutElemArea pos3 = new LayoutElemArea(0, 0, CommonMultiple, 630);
                                mlayoutAreaList.Add(pos3);
                                LayoutElemArea pos2 = new LayoutElemArea(0, 630, 280, 210);
                                mlayoutAreaList.Add(pos2);
                            }
                            break;
                        // Three and four layouts share one arrangement of four areas: the 630-high
                        // main area and three 280×210 tiles at offsets 0, 280 and 560.
                        case 3:
                        case 4:
                            UpdateVideoGridLayout(16.0f / 9.0f * 4 / 3);
                            LayoutElemArea pos4 = new LayoutElemArea(0, 630, 280, 210);
                            mlayoutAreaList.Add(pos4);
                            if (mode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                            {
                                LayoutElemArea pos5 = new LayoutElemArea(0, 0, CommonMultiple, 630);
                                mlayoutAreaList.Add(pos5);
                                LayoutElemArea pos7 = new LayoutElemArea(280, 630, 280, 210);
                                mlayoutAreaList.Add(pos7);
                            }
                            else
                            {
                                LayoutElemArea pos7 = new LayoutElemArea(280, 630, 280, 210);
                                mlayoutAreaList.Add(pos7);
                                LayoutElemArea pos5 = new LayoutElemArea(0, 0, CommonMultiple, 630);
                                mlayoutAreaList.Add(pos5);
                            }
                            LayoutElemArea pos6 = new LayoutElemArea(560, 630, 280, 210);
                            mlayoutAreaList.Add(pos6);
                            // mBCameraMax exchanges the areas at index 0 and 1.
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                        // Five layouts get a 630 square offset by 105, beside a column of four 210
                        // squares at 630.
                        case 5:
                            LayoutElemArea pos8 = new LayoutElemArea(630, 0, 210, 210);
                            mlayoutAreaList.Add(pos8);

                            if (mode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                            {
                                LayoutElemArea pos9 = new LayoutElemArea(0, 105, 630, 630);
                                mlayoutAreaList.Add(pos9);
                                LayoutElemArea pos10 = new LayoutElemArea(630, 210, 210, 210);
                                mlayoutAreaList.Add(pos10);
                            }
                            else
                            {
                                LayoutElemArea pos10 = new LayoutElemArea(630, 210, 210, 210);
                                mlayoutAreaList.Add(pos10);
                                LayoutElemArea pos9 = new LayoutElemArea(0, 105, 630, 630);
                                mlayoutAreaList.Add(pos9);                               
                            }

                            LayoutElemArea pos11 = new LayoutElemArea(630, 420, 210, 210);
                            mlayoutAreaList.Add(pos11);
                            LayoutElemArea pos12 = new LayoutElemArea(630, 630, 210, 210);
                            mlayoutAreaList.Add(pos12);
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                        // Six or more layouts, and also zero, get one 630 square plus seven 210
                        // squares along the 630 column and the 630 row, eight areas in all.
                        default:
                            LayoutElemArea pos13 = new LayoutElemArea(630, 0, 210, 210);
                            mlayoutAreaList.Add(pos13);
                            if (mode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                            {
                                LayoutElemArea pos14 = new LayoutElemArea(0, 0, 630, 630);
                                mlayoutAreaList.Add(pos14);
                                LayoutElemArea pos17 = new LayoutElemArea(630, 210, 210, 210);
                                mlayoutAreaList.Add(pos17);
                            }
                            else
                            {
                                LayoutElemArea pos17 = new LayoutElemArea(630, 210, 210, 210);
                                mlayoutAreaList.Add(pos17);
                                LayoutElemArea pos14 = new LayoutElemArea(0, 0, 630, 630);
                                mlayoutAreaList.Add(pos14);
                            }
                            LayoutElemArea pos15 = new LayoutElemArea(630, 420, 210, 210);
                            mlayoutAreaList.Add(pos15);
                            LayoutElemArea pos16 = new LayoutElemArea(630, 630, 210, 210);
                            mlayoutAreaList.Add(pos16);
                            LayoutElemArea pos18 = new LayoutElemArea(420, 630, 210, 210);
                            mlayoutAreaList.Add(pos18);
                            LayoutElemArea pos19 = new LayoutElemArea(210, 630, 210, 210);
                            mlayoutAreaList.Add(pos19);
                            LayoutElemArea pos20 = new LayoutElemArea(0, 630, 210, 210);
                            mlayoutAreaList.Add(pos20);
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                    }
                }
                else
                {
                    ////content is symmetry
                    if (mode == UILayoutContentRecvMode.TWO_PIC_PIP)
                    {
                        // A PIP area is added first: a 105 square for exactly two layouts,
                        // otherwise a 210 square at (630, 0).
                        if (mLayoutCount == 2)
                        {
                            LayoutElemArea pipWindows = new LayoutElemArea(0, 0, 105, 105);
                            mlayoutAreaList.Add(pipWindows);//content pip right corner
                        }
                        else
                        {
                            LayoutElemArea pipWindows = new LayoutElemArea(630, 0, 210, 210);
                            mlayoutAreaList.Add(pipWindows);//content pip right corner
                        }

                        // One layout adds only the full area. Any other count adds the full area
                        // plus a 210 square at (630, 0), so the list then holds three areas
                        // whatever the count.
                        switch (mLayoutCount)
                        {
                            case 1:
                                LayoutElemArea pos1 = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                                mlayoutAreaList.Add(pos1);
                                break;
                            default:
                                LayoutElemArea pos21 = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                                mlayoutAreaList.Add(pos21);
                                LayoutElemArea pos22 = new LayoutElemArea(630, 0, 210, 210);
                                mlayoutAreaList.Add(pos22);
                                break;
                        }
                    }
                    else //CONTENT_ONLY or TWO_PIC_SYMMETRIC
                    {
                        // CONTENT_ONLY always yields two areas, a 105 square followed by the full
                        // area, regardless of mLayoutCount.
                        if (mode == UILayoutContentRecvMode.CONTENT_ONLY)
                        {
                            LayoutElemArea contentSm =  new LayoutElemArea(0, 0, 105, 105);
                            mlayoutAreaList.Add(contentSm);//content pip right corner

                            LayoutElemArea contentLg = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                            mlayoutAreaList.Add(contentLg);
                        }
                        else
                        {
                            // For the remaining modes, the 105 square is added for every count
                            // except 2.
                            if (mLayoutCount != 2)
                            {
                                LayoutElemArea pipWindows = new LayoutElemArea(0, 0, 105, 105);
                                mlayoutAreaList.Add(pipWindows);//content pip right corner
                            }
                            switch (mLayoutCount)
                            {
                                case 1:
                                    LayoutElemArea pos23 = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);
                                    mlayoutAreaList.Add(pos23);
                                    break;
                                default:
                                    // 16/9 × 2 ≈ 3.56 suits two stacked full-width areas of height
                                    // 420. For exactly two layouts the area at offset 420 comes
                                    // first; otherwise the one at 0 does.
                                    UpdateVideoGridLayout(16.0f / 9.0f * 2);
                                    if (mLayoutCount == 2)
                                    {
                                        LayoutElemArea pos24 = new LayoutElemArea(0, 420, CommonMultiple, 420);
                                        mlayoutAreaList.Add(pos24);
                                        LayoutElemArea pos25 = new LayoutElemArea(0, 0, CommonMultiple, 420);
                                        mlayoutAreaList.Add(pos25);
                                    }
                                    else
                                    {
                                        LayoutElemArea pos24 = new LayoutElemArea(0, 0, CommonMultiple, 420);
                                        mlayoutAreaList.Add(pos24);
                                        LayoutElemArea pos25 = new LayoutElemArea(0, 420, CommonMultiple, 420);
                                        mlayoutAreaList.Add(pos25);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without content, gallery mode uses computed grids: later pages are sized by
                // StreamCountPerPage and the first page by mLayoutCount.
                if (LayoutService.GetService().IsLayoutInGalleryMode)
                {
                    if (mCustomLayoutMgr.CurPageIndex > 1)
                    {
                        int count = LayoutService.GetService().StreamCountPerPage;
                        int col, row;
                        GetVideoRank(count, out col, out row);
                        CalcRowColumnDirection(count, row, col);
                    }
                    else
                    {
                        int count = mLayoutCount;
                        int col, row;
                        GetVideoRank(count, out col, out row);
                        CalcRowColumnDirection(count, row, col);
                    }
                }
                //@ hide active speaker border or not depend on layout mode
                else
                {
                    // Non-gallery fixed layouts can hold more areas than streams: 2, 3 and 4
                    // layouts all get four areas, and 6 to 8 all get eight.
                    switch (mLayoutCount)
                    {
                        case 1:
                            LayoutElemArea pos1 = new LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);                          
                            mlayoutAreaList.Add(pos1);
                            break;
                        case 2:
                        case 3:
                        case 4:
                            UpdateVideoGridLayout(16.0f / 9.0f * 4 / 3);
                            LayoutElemArea pos2 = new LayoutElemArea(0, 630, 280, 210);
                            mlayoutAreaList.Add(pos2);
                            LayoutElemArea pos3 = new LayoutElemArea(0, 0, CommonMultiple, 630);
                            mlayoutAreaList.Add(pos3);
                            LayoutElemArea pos4 = new LayoutElemArea(280, 630, 280, 210);
                            mlayoutAreaList.Add(pos4);
                            LayoutElemArea pos5 = new LayoutElemArea(560, 630, 280, 210);
                            mlayoutAreaList.Add(pos5);
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                        case 5:
                            LayoutElemArea pos6 = new LayoutElemArea(630, 0, 210, 210);
                            mlayoutAreaList.Add(pos6);
                            LayoutElemArea pos7 = new LayoutElemArea(0, 105, 630, 630);
                            mlayoutAreaList.Add(pos7);
                            LayoutElemArea pos8 = new LayoutElemArea(630, 210, 210, 210);
                            mlayoutAreaList.Add(pos8);
                            LayoutElemArea pos9 = new LayoutElemArea(630, 420, 210, 210);
                            mlayoutAreaList.Add(pos9);
                            LayoutElemArea pos10 = new LayoutElemArea(630, 630, 210, 210);
                            mlayoutAreaList.Add(pos10);
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                        case 6:
                        case 7:
                        case 8:
                            LayoutElemArea pos11 = new LayoutElemArea(630, 0, 210, 210);
                            mlayoutAreaList.Add(pos11);
                            LayoutElemArea pos12 = new LayoutElemArea(0, 0, 630, 630);
                            mlayoutAreaList.Add(pos12);
                            LayoutElemArea pos13 = new LayoutElemArea(630, 210, 210, 210);
                            mlayoutAreaList.Add(pos13);
                            LayoutElemArea pos14 = new LayoutElemArea(630, 420, 210, 210);
                            mlayoutAreaList.Add(pos14);
                            LayoutElemArea pos15 = new LayoutElemArea(630, 630, 210, 210);
                            mlayoutAreaList.Add(pos15);
                            LayoutElemArea pos16 = new LayoutElemArea(420, 630, 210, 210);
                            mlayoutAreaList.Add(pos16);
                            LayoutElemArea pos17 = new LayoutElemArea(210, 630, 210, 210);
                            mlayoutAreaList.Add(pos17);
                            LayoutElemArea pos18 = new LayoutElemArea(0, 630, 210, 210);
                            mlayoutAreaList.Add(pos18);
                            if (mBCameraMax)
                            {
                                LayoutElemArea tmpGrid = mlayoutAreaList[0];
                                mlayoutAreaList[0] = mlayoutAreaList[1];
                                mlayoutAreaList[1] = tmpGrid;
                            }
                            break;
                        // Zero or more than eight layouts give a 3×3 grid of 280 squares, nine
                        // areas, with (560, 0) first and no mBCameraMax swap.
                        default:
                            LayoutElemArea pos19 = new LayoutElemArea(560, 0, 280, 280);
                            mlayoutAreaList.Add(pos19);
                            LayoutElemArea pos20 = new LayoutElemArea(0, 0, 280, 280);
                            mlayoutAreaList.Add(pos20);
                            LayoutElemArea pos21 = new LayoutElemArea(0, 280, 280, 280);
                            mlayoutAreaList.Add(pos21);
                            LayoutElemArea pos22 = new LayoutElemArea(0, 560, 280, 280);
                            mlayoutAreaList.Add(pos22);
                            LayoutElemArea pos23 = new LayoutElemArea(280, 0, 280, 280);
                            mlayoutAreaList.Add(pos23);
                            LayoutElemArea pos24 = new LayoutElemArea(280, 280, 280, 280);
                            mlayoutAreaList.Add(pos24);
                            LayoutElemArea pos25 = new LayoutElemArea(280, 560, 280, 280);
                            mlayoutAreaList.Add(pos25);
                            LayoutElemArea pos26 = new LayoutElemArea(560, 280, 280, 280);
                            mlayoutAreaList.Add(pos26);
                            LayoutElemArea pos27 = new LayoutElemArea(560, 560, 280, 280);
                            mlayoutAreaList.Add(pos27);
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Picks a grid with at least v cells. A value of 2 gives 2 columns by 1 row, and a perfect
        /// square gives its root both ways. Otherwise columns are floor(sqrt v) + 1 and rows
        /// floor(sqrt v), plus one row if that is still too few. Examples: 5 gives 3×2 (6 cells), 7
        /// gives 3×3 after the extra row, 0 gives 0×0.
        /// </summary>
        private void CalcRowColumn(int v, out int column, out int row)
        {
            double sqrtNum = Math.Sqrt(v);
            if (v == 2)
            {
                column = 2;
                row = 1;
            }
            else if (sqrtNum % 1 == 0)
            {
                column = (int)sqrtNum;
                row = (int)sqrtNum;
            }
            else
            {
                int tmp = (int)Math.Floor(sqrtNum);
                column = tmp + 1;
                row = tmp;

                if (column * row < v)
                {
                    row++;
                }
            }
        }

        /// <summary>
        /// Sets the grid ratio to columns × 16 over rows × 9 so that each cell keeps 16:9. Example:
        /// 3 columns by 2 rows give 48/18 ≈ 2.67. Equal column and row counts give exactly 16:9,
        /// which GetLayoutElemsPos has already applied, so the update is skipped.
        /// </summary>
        private void GetVideoRank (int v, out int column, out int row)
        {
            CalcRowColumn(v, out column, out row);

            float ratio = (float)(column * 16.0) / (float)(row * 9.0);
            if (ratio != 16.0f / 9.0f)
            {
                UpdateVideoGridLayout(ratio);
            }
        }

        /// <summary>
        /// Adds one area per grid cell, each CommonMultiple/row by CommonMultiple/col using integer
        /// division, with startX taken from the row index i and startY from the column index j.
        /// </summary>
        private void CalcRowColumnDirection(int peopleNumber, int row, int col)
        {
            int startX, startY, width, height;
            // A 1×1 grid yields one full-size area.
            if (row == col && row == 1)
            {
                startX = startY = 0;
                width = height = CommonMultiple;
                LayoutElemArea pos = new LayoutElemArea(startX, startY, width, height);
                mlayoutAreaList.Add(pos);
            }
            else
            {
                for (int i = 0; i < row; i++)
                {
                    for (int j = 0; j < col; j++)
                    {
                        // For three people the first row gets a single half-size area offset by a
                        // quarter, and break skips that row's other columns. Example: 3 gives a
                        // 2×2 grid, so this area plus two from the second row make three.
                        if (peopleNumber == 3 && i == 0)
                        {
                            startX = 0;
                            startY = CommonMultiple / 4;
                            width = CommonMultiple / 2;
                            height = CommonMultiple / 2;
                            LayoutElemArea pos = new LayoutElemArea(startX, startY, width, height);
                            mlayoutAreaList.Add(pos);
                            break;
                        }
                        else
                        {
                            startX = i * CommonMultiple / row;
                            startY = j * CommonMultiple / col;
                            width = CommonMultiple / row;
                            height = CommonMultiple / col;
                            LayoutElemArea pos = new LayoutElemArea(startX, startY, width, height);
                            // The last row's first cell is inserted at index 0 instead of being
                            // appended, so it heads the list and is logged. Example: for 2 (1 row,
                            // 2 columns) the cell at j = 0 is this cell and goes first.
                            if (i + 1 == row && j == 0)
                            {
                                mlayoutAreaList.Insert(0, pos);
                                log.Info("CalcRowColumnDirection camare is " + VellaLix.Utils.Common.JsonUtil.toJson(pos));
                            }
                            else
                            {
                                mlayoutAreaList.Add(pos);
                            }
                        }
                    }
                }
            }
        }
    }
}
