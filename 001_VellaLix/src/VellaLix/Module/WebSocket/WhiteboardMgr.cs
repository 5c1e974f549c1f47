/*
 * Runs the client side of a whiteboard WebSocket session and turns server messages into
 * IWhiteboardMgrCallbacks calls. A "start" state change builds the socket URL (optional host
 * prefix, then uid) and connects. Once the socket is open, the owner sends a START_STOP request
 * and others ask for the page list. The first START_STOP or PAGE_LIST reply reports the board size
 * and requests existing lines, which switches on a three-second cache that merges DRAW_LINE
 * segments per stroke. Outgoing commands are posted to CurHandler, and mLatestCommandToServer
 * records the last one so that later replies do not repeat the opening sequence.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Collections.Generic;
using VellaLix.Utils.Common;
using System.Windows.Threading;
using System.Linq;
using log4net;

using WebSocket4Net;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Shape of the JSON carried in WhiteboardStateInfoManaged.data. Every member is optional;
    /// onWhiteboardStateChanged compares action against "start" and "stop", ignoring case.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class WhiteboardUrlData
    {
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
        public string action { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
        public string url { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
        public string ownerUri { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
        public string ownerName { get; set; }
    } 

    class WhiteboardMgr : WebSocketBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WhiteboardMgr).Name);

        protected IWhiteboardMgrCallbacks mCallbacks = null;
        /// <summary>
        /// Chooses the request openWhiteboard sends after connecting: START_STOP when true,
        /// GET_PAGES when false. It is set on "start" and reset on "stop".
        /// </summary>
        protected bool mIsOpenBySelf = false;

        private RestAPI.RestAPI mRestAPI;
        /// <summary>
        /// Written by each sending method on the handler thread. The START_STOP and PAGE_LIST
        /// handlers read it, and once it is GET_EXISTING_LINES they no longer report the board as
        /// opened or request lines again.
        /// </summary>
        private WhiteboardCommandType mLatestCommandToServer = WhiteboardCommandType.UNKNOWN;//当前命令类型

        /// <summary>
        /// Read only by GetCurrentUid to choose how the uid is built.
        /// </summary>
        private WinDeviceType mWinClientType; // 移植客户端类型，用于区分PC端和Bruce
        
        private DispatcherTimer mLineCacheTimer;
        //线段的缓存,当批注有撤销/清除之后，对于之前的apptool发送过来的线段数据需要缓存起来。缓存3秒钟后开始绘制，过滤掉撤销/清除的数据
       
        private bool mIsCacheLine = false;
        /// <summary>
        /// Key is the stroke id from GetLineId (uid plus seq). The value holds that stroke's
        /// segments in arrival order until its end segment arrives or the timer flushes them.
        /// </summary>
        private Dictionary<string,List<DrawLineResponseData>> mCachedLineDict = new Dictionary<string,List<DrawLineResponseData>>();

        public WhiteboardMgr(RestAPI.RestAPI restAPI, IWhiteboardMgrCallbacks callbacks, WinDeviceType winClientType,string name ="")
            :base(string.IsNullOrEmpty(name)? typeof(WhiteboardMgr).Name:name)
        {
            // Each instance gets its own handler thread, named after the base name; with an empty
            // name this gives "websocket_WhiteboardMgr_Thread".
            this.mDyncHandler = new Handler("websocket_"+ (string.IsNullOrEmpty(name) ? typeof(WhiteboardMgr).Name : name) +"_Thread");
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            this.mWinClientType = winClientType;
            mLineCacheTimer = new DispatcherTimer();
            // Three seconds. The Tick handler stops the timer, so each Start produces a single
            // flush.
            mLineCacheTimer.Interval = new TimeSpan(0,0,3);
            mLineCacheTimer.Tick += mLineCacheTimer_Tick;
        }

        /// <summary>
        /// 设置urlprefix
        /// </summary>
        /// <param name="prefix"></param>
        public void setHostUrlPrefix(string prefix)
        {
            // Ensures a trailing slash: "wb" becomes "wb/". Null or empty is stored as is, which
            // turns off the URL rewrite in onWhiteboardStateChanged.
            if(!string.IsNullOrEmpty(prefix) && !prefix.EndsWith("/")){
                prefix += "/";
            }
            this.mHostUrlPrefix = prefix;
        }

        /// <summary>
        /// Stops the timer and turns caching off before flushing, so segments arriving afterwards
        /// go straight to the callback. Segments of strokes whose end never arrived are then
        /// delivered one by one without merging, and the cache is emptied.
        /// </summary>
        void mLineCacheTimer_Tick(object sender, EventArgs e)
        {
            mLineCacheTimer.Stop();
            mIsCacheLine = false;
            if (mCachedLineDict.Count > 0)
            {
                foreach (var lineList in mCachedLineDict.Values.ToList())
                {
                    foreach (DrawLineResponseData lineAct in lineList.ToList())
                    {
                        this.mCallbacks.onWhiteboardLineDrawed(lineAct);
                    }
                }
            }
            mCachedLineDict.Clear();
        }

        // 可根据需要进行头部自定义
        protected override void socketInit(WebSocket4Net.WebSocket socket)
        {
            // Disables Nagle's algorithm so the many small drawing messages are sent without
            // delay.
            socket.NoDelay = true;
        }

         public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info, bool isOpenBySelf)
         {
             try
             {
                 logger.Info(string.Format("onWhiteboardStateChanged data: {0}", info.data));
                 // A payload that does not parse, or one without an action, throws at the
                 // comparison below and ends in the catch, which only logs.
                 WhiteboardUrlData urlData = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                 if (urlData.action.Equals("start", StringComparison.InvariantCultureIgnoreCase))
                 {
                     string url = urlData.url;
                     if (!string.IsNullOrEmpty(mHostUrlPrefix))
                     {
                         string httpStr = url.Substring(0, url.IndexOf("//") + 2);
                         url = httpStr + mHostUrlPrefix + url.Substring(url.IndexOf("/", url.IndexOf("//") + 2) + 1);
                     }

                     mIsOpenBySelf = isOpenBySelf;

                     // The uid is added with "&" as one more query parameter on the (possibly
                     // rewritten) URL.
                     string finalUri = string.Format("{0}&uid={1}", url, GetCurrentUid());
                     connect(ResourceHelper.CreateUri(finalUri));
                 }
                 else if (urlData.action.Equals("stop", StringComparison.InvariantCultureIgnoreCase))
                 {
                     // Disconnects, tells the UI the board closed, and clears the owner flag so a
                     // later start decides it afresh.
                     disconnect();
                     mCallbacks.onWhiteboardClosed();
                     mIsOpenBySelf = false;
                 }
             }
             catch (Exception e)
             {
                 logger.Error(e);
             }
         }

         #region 发送
         /// <summary>
         /// The first segment of a stroke carries color and width and is never marked complete. The
         /// work runs on CurHandler rather than the caller's thread, and cid is always assigned,
         /// even when empty.
         /// </summary>
         public void startDrawing(string color, int width, List<Point> pointList,string cid="")
         {
             this.CurHandler.postAction(() => 
             {
                 mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;
                 DrawLineRequestData requestData = new DrawLineRequestData(pointList, false, color, width);
                 requestData.cid = cid;
                 string jsonStr = requestData.ToJsonString();
                 Send(jsonStr);
             });
         }

         /// <summary>
         /// Later segments carry only points and the completion flag. cid is assigned only when
         /// non-empty; otherwise the request keeps whatever the constructor set.
         /// </summary>
         public void continueDrawing(List<Point> pointList, bool isComplete, string cid="")
         {
             this.CurHandler.postAction(() =>
             {
                 mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;
                 DrawLineRequestData requestData = new DrawLineRequestData(pointList, isComplete);
                 if (!string.IsNullOrEmpty(cid))
                 {
                     requestData.cid = cid;
                 }
                 string jsonStr = requestData.ToJsonString();
                 Send(jsonStr);
             });

         }

         /// <summary>
         /// Acknowledges an annotation by its cid. Unlike the other senders, it checks CurHandler
         /// for null and leaves mLatestCommandToServer unchanged.
         /// </summary>
         public void notifyAnnotationRecved(string cid)
         {
             if (this.CurHandler != null)
                 this.CurHandler.postAction(() =>
                 {
                     NotifyRecvedCommandMetaData requestData = new NotifyRecvedCommandMetaData();
                     requestData.type = (int)WhiteboardCommandType.NOTIFY_RECVED;
                     requestData.cid = cid;
                     string jsonStr = JsonUtil.toJson(requestData);
                     Send(jsonStr);
                 });
         }
         public void clearAllLines()
         {
             this.CurHandler.postAction(() => 
             {
                 // Recording CLEAR_ALL_LINES also means a later START_STOP or PAGE_LIST reply
                 // would reopen the board, since the guard only looks for GET_EXISTING_LINES.
                 mLatestCommandToServer = WhiteboardCommandType.CLEAR_ALL_LINES;
                 CommandTypeMetaData requestData = new CommandTypeMetaData();
                 requestData.type = (int)WhiteboardCommandType.CLEAR_ALL_LINES;
                 string jsonStr = JsonUtil.toJson(requestData);
                 Send(jsonStr);
             });
         }
         #endregion

         #region websocket 数据通信业务逻辑

         // 请求开启白板服务
         private void openWhiteboard()
         {
             this.CurHandler.postAction(() => 
             {
                 // The owner starts the board with the fixed arguments shown. A viewer instead
                 // asks for the page list, and that reply's size is used.
                 if (mIsOpenBySelf)
                 {    
                     StartOrStopData requestData = new StartOrStopData();
                     requestData.InitializeAsStartData("wb/0", 1, "1280x720");
                     string jsonStr = JsonUtil.toJson(requestData);
                     mLatestCommandToServer = WhiteboardCommandType.START_STOP;
                     Send(jsonStr);
                 }
                 else
                 {
                     CommandTypeMetaData requestData = new CommandTypeMetaData();
                     requestData.type = (int)WhiteboardCommandType.GET_PAGES;
                     string jsonStr = JsonUtil.toJson(requestData);
                     mLatestCommandToServer = WhiteboardCommandType.GET_PAGES;
                     Send(jsonStr);
                 }
             });
         }

         // 请求获取存储的线段
         private void getExistingLines()
         {
             this.CurHandler.postAction(() => 
             {
                 mLatestCommandToServer = WhiteboardCommandType.GET_EXISTING_LINES;
                 CommandTypeMetaData requestData = new CommandTypeMetaData();
                 requestData.type = (int)WhiteboardCommandType.GET_EXISTING_LINES;
                 string jsonStr = JsonUtil.toJson(requestData);
                 // Caching is switched on before sending so that replayed lines answering this
                 // request are buffered. The timer starts after the send, and its tick ends
                 // caching three seconds later.
                 mIsCacheLine = true;
                 Send(jsonStr);
                 mLineCacheTimer.Start();
             });
         }
         #endregion

         // 获取当前用户的UID信息
         protected string GetCurrentUid()
         {
             string uid = string.Empty;
             // PC_CLIENT and PC_ASSISTANT use the logged-in profile id plus "@DESK", so id 42
             // gives "42@DESK". BRUCE and every other type use the provision URI.
             if (mWinClientType == WinDeviceType.PC_CLIENT)
             {
                 uid = string.Format("{0}@DESK", mRestAPI.loginData.userProfile.id);
             }
             else if (mWinClientType == WinDeviceType.BRUCE)
             {
                 uid = mRestAPI.getProvision().uri;
             }
             else if (mWinClientType == WinDeviceType.PC_ASSISTANT)
             {
                 uid = string.Format("{0}@DESK", mRestAPI.loginData.userProfile.id);
             }
             else
             {
                 uid = mRestAPI.getProvision().uri;
             }
             return uid;
         }

         #region 处理websocket消息逻辑
         /// <summary>
         /// Acts only on a reply that parses and carries a url. It reports the size and requests
         /// existing lines unless that request was already the last command sent.
         /// </summary>
         private void processForStartStopResponse(string jsonStr)
         {
             StartOrStopData startOrStopData = WhiteboardJsonDataHelper.ConverterToStartOrStopData(jsonStr);
             if (startOrStopData!=null )
             {
                 if (startOrStopData.url!=null)
                 {
                     if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                     {
                         int width;
                         int height;
                         startOrStopData.GetSize(out width, out height);
                         mCallbacks.onWhiteboardOpened(width, height);
                         getExistingLines();
                     }                   
                 }
             }
         }

         private string GetLineId(string uid,int lineSeq)
         {
             // For example, uid "u" and seq 7 give "u&seq=7", the key that groups one stroke's
             // segments.
             return string.Format("{0}&seq={1}", uid, lineSeq);
         }

         private void processForDrawLineResponse(string jsonStr)
         {
             log.Debug(string.Format("processForDrawLineResponse,mIsCacheLine value:{0}.",mIsCacheLine));
             // While caching, segments are grouped per stroke. When a segment reports IsLineEnd,
             // the stroke is rebuilt and delivered once, so lines replayed during the three
             // seconds arrive whole.
             if (mIsCacheLine)//对于线段迟到消息的处理
             {
                 object jsonObj = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));        
                 if (jsonObj!=null )
                 {
                     DrawLineResponseData lineSegment = jsonObj as DrawLineResponseData;
                     //根据uid和seq生成唯一id
                     string lineSegmentId = GetLineId(lineSegment.id, lineSegment.seq);

                     if (mCachedLineDict.Keys.Contains(lineSegmentId))
                     {
                         mCachedLineDict[lineSegmentId].Add(lineSegment);
                     }
                     else
                     {
                         var list = new List<DrawLineResponseData>();
                         list.Add(lineSegment);
                         mCachedLineDict.Add(lineSegmentId, list);
                     }

                     if (lineSegment.IsLineEnd())
                     {
                         var lineList = mCachedLineDict[lineSegmentId];
                         // Count is at least one here, because the current segment was just added
                         // above.
                         if (lineList.Count > 0)
                         {
                             // The merged line takes type, id, seq and c from the first segment
                             // and concatenates the points of every segment in arrival order.
                             // Segments with 2, 3 and 1 points give one line of 6 points.
                             var lineInfo = new DrawLineResponseData();
                             lineInfo.type = lineList[0].type;
                             lineInfo.id = lineList[0].id;
                             lineInfo.seq = lineList[0].seq;
                             lineInfo.c = lineList[0].c;
                             var pointList = new List<WhiteboardPoint>();
                             foreach (var act in lineList)
                             {
                                 pointList.AddRange(act.p);
                             }
                             lineInfo.p = pointList.ToArray();
                             mCallbacks.onWhiteboardLineDrawed(lineInfo);
                             // Removing the entry keeps the timer flush from delivering this
                             // stroke a second time.
                             mCachedLineDict.Remove(lineSegmentId);
                         }
                         
                     }                     
                 }
                 else
                 {
                     log.Error(string.Format("processForDrawLineResponse,jsonObj is null,mIsCacheLine:{0}",mIsCacheLine));
                 }
             }
             else
             {
                 // Outside the cache window, each segment is passed through as received, with no
                 // merging.
                 object jsonObj = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));
                 if (jsonObj != null)
                 {
                     DrawLineResponseData lineSegment = jsonObj as DrawLineResponseData;                  
                     mCallbacks.onWhiteboardLineDrawed(lineSegment);                   
                 }
                 else
                 {
                     log.Error(string.Format("processForDrawLineResponse,jsonObj is null,mIsCacheLine:{0}", mIsCacheLine));                   
                 }
             }           
         }

         private void processForClearAllLinesResponse(string jsonStr)
         {
             // Any CLEAR_ALL_LINES message triggers the callback; the payload is not read.
             mCallbacks.onWhiteboardAllLinesCleared();
         }

         /// <summary>
         /// The viewer path of the opening sequence: a page list reply supplies the board size,
         /// then existing lines are requested, with the same guard as the START_STOP reply.
         /// </summary>
         private void processForPageListResponse(string jsonStr)
         {
             object jsonObj = JsonUtil.toObject(jsonStr, typeof(PageListData));
             if (jsonObj != null)
             {
                 PageListData pageListData = jsonObj as PageListData;
                 if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                 {
                     int width;
                     int height;
                     pageListData.GetSize(out width, out height);
                     mCallbacks.onWhiteboardOpened(width, height);
                     getExistingLines();
                 }
             }
         }
         #endregion
         #region override 方法

         protected override void onWebSocketOpenedHandle(object sender, EventArgs args)
         {
             // Opening the socket starts the exchange: START_STOP or GET_PAGES, chosen by
             // mIsOpenBySelf.
             openWhiteboard();
         }

         protected override void onWSDisconnectedHandle(WSError code,string reason)
         {
             // Reported as not connected, with the error code and an empty message.
             WSConnectionStatus status = new WSConnectionStatus(false, code, string.Empty);
             mCallbacks.onWhiteboardServerConnChanged(status);
         }

         protected override void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
         {
             try
             {
                 logger.Info("onWebSocketMessageReceived: " + args.Message);
                 if (!string.IsNullOrEmpty(args.Message))
                 {
                     // Dispatch is on the command type alone, and each handler parses the message
                     // again into its own type. Exceptions from any handler or callback are caught
                     // and logged below.
                     WhiteboardCommandType commandType = WhiteboardJsonDataHelper.ParseCommandType(args.Message);
                     switch (commandType)
                     {
                         case WhiteboardCommandType.NOTIFY_RECVED:
                             {
                                 NotifyRecvedCommandMetaData notifyRecved = (NotifyRecvedCommandMetaData)JsonUtil.toObject(args.Message, typeof(NotifyRecvedCommandMetaData));
                                 mCallbacks.onWhiteboardNotifyRecved(notifyRecved);
                             }
                             break;
                         case WhiteboardCommandType.START_STOP:
                             {
                                 processForStartStopResponse(args.Message);
                             }
                             break;
                         case WhiteboardCommandType.DRAW_LINE:
                             {
                                 processForDrawLineResponse(args.Message);
                             }
                             break;
                         case WhiteboardCommandType.CLEAR_ALL_LINES:
                             {
                                 processForClearAllLinesResponse(args.Message);
                             }
                             break;
                         // These types, and UNKNOWN through default, are received but cause no
                         // action.
                         case WhiteboardCommandType.GET_EXISTING_LINES: break;
                         case WhiteboardCommandType.UNDO:break;
                         case WhiteboardCommandType.REDO: break;
                         case WhiteboardCommandType.GET_PAGES: break;
                         case WhiteboardCommandType.PAGE_LIST:
                             {
                                 processForPageListResponse(args.Message);
                             }
                             break;
                         default: break;
                     }

                 }
             }
             catch (Exception ex)
             {
                 logger.Error(ex.Message,ex);
             }
         }

         protected override void onWebSocketDataReceived(object sender, DataReceivedEventArgs args)
         {
             // Binary frames are only logged; whiteboard commands are handled as text messages.
             logger.Info("onWebSocketMessageReceived: " + args.Data?.ToString());
         }
         protected override void onNetWorkisAvailable()
         {
         }

        #endregion
    }
}
