/*
 * Drives an annotation session through the inherited whiteboard websocket logic. SDK annotation
 * state changes are rewritten as whiteboard state JSON and fed to the base handler. The base
 * class's callbacks land on this object's explicit interface methods, which forward each one to
 * the annotation callbacks.
 */
using System;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 批注: 在批注 websocket 上说白板的协议 (WhiteboardMgr), 结果以 IAnnotationMgrCallbacks 回调.
    /// 批注地址随 SDK 的批注状态 (AnnotationStateInfoManaged) 给出.
    /// </summary>
    class AnnotationMgr : WhiteboardMgr, IWhiteboardMgrCallbacks
    {
        private IAnnotationMgrCallbacks mAnnotationCallbacks;

        // 开始批注时是否清除已有的批注
        public bool NeedClearLine { get; set; } = false;

        /// <summary>
        /// The base gets null callbacks, and mCallbacks is then pointed at this object, so every
        /// base notification passes through the forwarders below.
        /// </summary>
        public AnnotationMgr(RestAPI.RestAPI restAPI, IAnnotationMgrCallbacks callbacks, WinDeviceType winClientType)
            : base(restAPI, null, winClientType, typeof(AnnotationMgr).Name)
        {
            mAnnotationCallbacks = callbacks;
            mCallbacks = this;
        }

        public void onAnnotationStateChanged(AnnotationStateInfoManaged info, bool isOpenBySelf)
        {
            // Not started means stop; started and in state STARTED means start; any other started
            // state leaves action null.
            string action = null;
            if (!info.isStart)
            {
                action = "stop";
            }
            else if (info.annotationState == AnnotationStateManaged.ANNOTATION_STATE_STARTED)
            {
                action = "start";
            }
            if (action == null)
            {
                // 有批注但未开始: 连接不变
                return;
            }
            // Packing action and url into WhiteboardUrlData lets the base whiteboard handler
            // process the change as if it were a whiteboard state change.
            WhiteboardUrlData urlData = new WhiteboardUrlData { action = action, url = info.url };
            onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = JsonUtil.toJson(urlData) }, isOpenBySelf);
        }

        void IWhiteboardMgrCallbacks.onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
            mAnnotationCallbacks.onAnnotationServerConnChanged(status);
        }

        void IWhiteboardMgrCallbacks.onWhiteboardOpened(int width, int height)
        {
            mAnnotationCallbacks.onAnnotationOpened(width, height);
            // When NeedClearLine is set, existing lines are cleared right after the opened
            // callback has been forwarded, once per open.
            if (NeedClearLine)
            {
                clearAllLines();
            }
        }

        void IWhiteboardMgrCallbacks.onWhiteboardClosed()
        {
            mAnnotationCallbacks.onAnnotationClosed();
        }

        void IWhiteboardMgrCallbacks.onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAnnotationCallbacks.onAnnotationLineDrawed(data);
        }

        void IWhiteboardMgrCallbacks.onWhiteboardAllLinesCleared()
        {
            mAnnotationCallbacks.onAnnotationAllLinesCleared();
        }

        void IWhiteboardMgrCallbacks.onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            mAnnotationCallbacks.onAnnotationNotifyLineRecved(data);
        }
    }
}
