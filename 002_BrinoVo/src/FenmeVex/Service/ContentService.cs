/*
 * Wraps the nemo service's content-sharing calls and keeps the sharing state the UI reads back:
 * screen capture, app and monitor selection, dual stream, regional capture and media file
 * playback. The single instance's constructor attaches handlers to the whiteboard and annotation
 * event sources. Each handler forwards to a private delegate field. The public Subscribe methods
 * add a caller's action to that field through Rx and deliver it on the subscribing thread's
 * dispatcher. Disposing the returned subscription removes the action again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reactive.Linq;
using log4net;
using FenmeVex.Model;
using FenmeVex.ViewModel;
using VellaLix.Service;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class ContentService
    {
        private static readonly ILog Log = LogManager.GetLogger("ContentService");
        /// <summary>
        /// Lazy&lt;T&gt; runs the constructor only once, so event wiring also happens only once per
        /// process.
        /// </summary>
        private static readonly Lazy<ContentService> Lazy = new Lazy<ContentService>(() => new ContentService());

        public static ContentService GetService() => Lazy.Value;

        public AppInfoManagedWrapped ShareAppSelectedItem { get; set; } = null;

        public bool WaitRestartDualStream { get; set; } = false;

        /// <summary>
        /// The same value is passed to both StartDualStream and StopDualStream. Changing it between
        /// a start and a stop changes what the stop call sends.
        /// </summary>
        public DualStreamModeManaged DualStreamMode { get; set; } = DualStreamModeManaged.DUALSTREAM_MODE_AUTO;

        /// <summary>
        /// Neither this nor IsNeedRestartTag is read or changed inside this class; both start at
        /// -1.
        /// </summary>
        public int CurrentShareCategory { get; set; } = -1;

        public string MediaSharingFileName { get; set; } = string.Empty;

        public string MediaSharingFilePath { get; set; } = string.Empty;

        public string SharingLocalCameraLink { get; set; } = string.Empty;

        public DualStreamStateManaged DualStreamState { get; set; } = DualStreamStateManaged.DUALSTREAM_NOT_IN_USING;

        /// <summary>
        /// Decides whether StartContentShareSending and PauseContentShareSending touch screen
        /// capture.
        /// </summary>
        public UIDualStreamSharingType UIDualStreamType { get; set; } = UIDualStreamSharingType.NONE;

        public int IsNeedRestartTag { get; set; } = -1;

        /// <summary>
        /// Records the last capture command issued here: true after Stop or Pause, false after
        /// Start. It is not a state reported back by the capture engine.
        /// </summary>
        public bool IsScreenCapturePaused { get; set; } = false;

        public bool IsContentSnd { get; set; } = false;

        public bool IsContentRecv { get; set; } = false;

        /// <summary>
        /// Called with the new list whenever MediaFilePlayList is assigned a non-null value.
        /// </summary>
        public Action<List<MediaFileInfo>> OnMediaFileInfoListChanged;

        List<MediaFileInfo> mMediaFilePlayList = new List<MediaFileInfo>();

        private ContentService()
        {
            RegisterEvent();
        }

        /// <summary>
        /// If no nemo service exists at construction, no handler is attached. Because the instance
        /// is created only once, whiteboard and annotation subscribers then never receive events.
        /// The first GetService call must therefore come after the nemo service is available.
        /// </summary>
        private void RegisterEvent()
        {
            INemoService nemoService = NemoServiceFactory.getNemoService();
            if (nemoService == null)
            {
                return;
            }
            // Each source event goes to a private forwarder that invokes the matching delegate
            // field. That field is what the Subscribe methods add to and remove from.
            nemoService.WhiteboardEvents().ServerConnChangedEvent += DrawingWhiteBoardOnServerConnChanged;
            nemoService.WhiteboardEvents().OpenedEvent += DrawingWhiteBoardOnOpened;
            nemoService.WhiteboardEvents().AllLinesClearedEvent += DrawingWhiteBoardOnAllLinesCleared;
            nemoService.WhiteboardEvents().LineDrawedEvent += DrawingWhiteBoardOnLineDrawed;
            nemoService.WhiteboardEvents().LineRecvedEvent += DrawingWhiteBoardOnLineRecved;
            nemoService.WhiteboardEvents().ClosedEvent += DrawingWhiteBoardOnClosed;

            nemoService.AnnotationEvents().ServerConnChangedEvent += DrawingAnnotationOnServerConnChanged;
            nemoService.AnnotationEvents().OpenedEvent += DrawingAnnotationOnOpened;
            nemoService.AnnotationEvents().AllLinesClearedEvent += DrawingAnnotationOnAllLinesCleared;
            nemoService.AnnotationEvents().LineDrawedEvent += DrawingAnnotationOnLineDrawed;
            nemoService.AnnotationEvents().LineRecvedEvent += DrawingAnnotationOnLineRecved;
            nemoService.AnnotationEvents().ClosedEvent += DrawingAnnotationOnClosed;
        }

        public List<MediaFileInfo> MediaFilePlayList
        {
            get
            {
                return mMediaFilePlayList;
            }
            set
            {
                // Null is ignored and the old list kept. Any non-null assignment fires the
                // callback, even reassigning the same list.
                if(value != null)
                {
                    mMediaFilePlayList = value;
                    OnMediaFileInfoListChanged?.Invoke(MediaFilePlayList);
                }
            }
        }

        public void StartScreenCapture()
        {
            // Unlike most calls here, this uses no null check on the service.
            NemoServiceFactory.getNemoService().startScreenCapture();
            IsScreenCapturePaused = false;
        }

        public void StopScreenCapture()
        {
            NemoServiceFactory.getNemoService().stopScreenCapture();
            // Stop and Pause both mark capture as paused, so the flag cannot tell them apart.
            IsScreenCapturePaused = true;
        }

        public void PauseScreenCapture()
        {
            NemoServiceFactory.getNemoService().pauseScreenCapture();
            IsScreenCapturePaused = true;
        }

        public void SetActiveContent(bool isEnable)
        {
            // The null-conditional call makes this and the similar forwarders below do nothing
            // when there is no nemo service.
            NemoServiceFactory.getNemoService()?.setActiveContent(isEnable);
        }

        public void StartDualStream(int callIndex, DualStreamTypeManaged type, bool bEnableAnnotation = false)
        {
            // Sends the current DualStreamMode; annotation stays off unless requested.
            NemoServiceFactory.getNemoService()?.dualStreamStart(callIndex, DualStreamMode, type, bEnableAnnotation);
        }

        public void StopDualStream(int callIndex, DualStreamTypeManaged type)
        {
            NemoServiceFactory.getNemoService()?.dualStreamStop(callIndex, DualStreamMode, type);
        }

        public void SetNotIgnoreCaptureWnd(IntPtr hwnd)
        {
            NemoServiceFactory.getNemoService()?.SetNotIgnoreCaptureWnd(hwnd);
        }

        public void EnableReionalCapture(bool enable)
        {
            NemoServiceFactory.getNemoService()?.EnableReionalCapture(enable);
        }

        public void UpdateRegionalCaptureArea(Rectangle rc)
        {
            NemoServiceFactory.getNemoService()?.UpdateRegionalCaptureArea(rc);
        }

        public void EnableFluentMode(bool enable)
        {
            NemoServiceFactory.getNemoService()?.EnableFluentMode(enable);
        }

        public IntPtr GetAppSharingWnd()
        {
            return NemoServiceFactory.getNemoService().GetAppSharingWnd();
        }

        /// <summary>
        /// Despite its name this only queries: it returns the monitor array, or null when there is
        /// no nemo service.
        /// </summary>
        public MonitorInfoManaged[] SetMonitorList()
        {
            return NemoServiceFactory.getNemoService()?.getMonitorList();
        }

        public void SelectMonitorToShare(string monitorName)
        {
            NemoServiceFactory.getNemoService()?.selectMonitorToShare(monitorName);
        }

        public AppInfoManaged[] GetTopLevelAppList()
        {
            return NemoServiceFactory.getNemoService()?.GetTopLevelAppList();
        }

        public bool? SelectAppWindowToShare(IntPtr hAppMain)
        {
            // Null when there is no nemo service; otherwise the service's own result.
            return NemoServiceFactory.getNemoService()?.SelectAppWindowToShare(hAppMain);
        }

        public void AppSharingIgnoreCoveredWindow(IntPtr hCoverdWnd, bool bIgnore)
        {
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(hCoverdWnd, bIgnore);
        }

        public void GetAppWindowVisibleArea(IntPtr hAppMain, ref Rectangle rect)
        {
            // The service fills rect. Without a service, rect keeps the caller's value.
            NemoServiceFactory.getNemoService()?.GetAppWindowVisibleArea(hAppMain, ref rect);
        }

        public IntPtr GetAppTopmostWindow(IntPtr hAppMain)
        {
            return (NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(hAppMain)).Value;
        }

        public void SuspendAudioShareContent(bool isSuspended)
        {
            NemoServiceFactory.getNemoService()?.suspendAudioShareContent(isSuspended);
        }

        public void PrepareMediaFile(string fileName, float volume)
        {
            // Start, Pause and Stop below take no file argument, so they act on whatever the
            // service last prepared here.
            NemoServiceFactory.getNemoService().mediaFilePrepare(fileName, volume);
        }

        public void StartMediaFile()
        {
            NemoServiceFactory.getNemoService().mediaFileStart();
        }

        public void PauseMediaFile()
        {
            NemoServiceFactory.getNemoService().mediaFilePause();
        }

        public void StopMediaFile()
        {
            NemoServiceFactory.getNemoService().mediaFileStop();
        }

        public void StartContentShareSending()
        {
            // Only screen, app and region sharing go through screen capture. For other types, such
            // as NONE, this does nothing.
            if (this.UIDualStreamType == UIDualStreamSharingType.Screen
                || this.UIDualStreamType == UIDualStreamSharingType.App 
                || this.UIDualStreamType == UIDualStreamSharingType.RegionScreen)
            {
                StartScreenCapture();
            }
        }

        public void PauseContentShareSending()
        {
            if (this.UIDualStreamType == UIDualStreamSharingType.Screen
                || this.UIDualStreamType == UIDualStreamSharingType.App 
                || this.UIDualStreamType == UIDualStreamSharingType.RegionScreen)
            {
                PauseScreenCapture();
            }
        }

        /// <summary>
        /// The returned IDisposable removes the handler. If it is never disposed, the action stays
        /// attached to this singleton, and everything it captures stays alive, for the process
        /// lifetime.
        /// </summary>
        public IDisposable SubscribeWhiteBoardOnClosed(Action<EventArgs> action)
        {
            return SubscribeEvent(action, h => whiteBoardOnClosed += h, h => whiteBoardOnClosed -= h);
        }
        /// <summary>
        /// Multicast delegate holding every current subscriber's action. It is null when there are
        /// none, so the forwarder skips the call.
        /// </summary>
        private Action<System.EventArgs> whiteBoardOnClosed = null;
        private void DrawingWhiteBoardOnClosed(object sender, System.EventArgs e)
        {
            whiteBoardOnClosed?.Invoke(e);
        }

        public IDisposable SubscribeWhiteBoardOnLineRecved(Action<DrawingBoardLineRecvedEventArgs> action)
        {
            return SubscribeEvent(action, h => WhiteBoardOnLineRecved += h, h => WhiteBoardOnLineRecved -= h);
        }
        private Action<DrawingBoardLineRecvedEventArgs> WhiteBoardOnLineRecved = null;
        private void DrawingWhiteBoardOnLineRecved(object sender, DrawingBoardLineRecvedEventArgs e)
        {
            WhiteBoardOnLineRecved?.Invoke(e);
        }

        public IDisposable SubscribeWhiteBoardOnLineDrawed(Action<DrawingBoardLineDrawedEventArgs> action)
        {
            return SubscribeEvent(action, h => whiteBoardOnLineDrawed += h, h => whiteBoardOnLineDrawed -= h);
        }
        private Action<DrawingBoardLineDrawedEventArgs> whiteBoardOnLineDrawed = null;
        private void DrawingWhiteBoardOnLineDrawed(object sender, DrawingBoardLineDrawedEventArgs e)
        {
            whiteBoardOnLineDrawed?.Invoke(e);
        }

        public IDisposable SubscribeWhiteBoardOnAllLinesCleared(Action<EventArgs> action)
        {
            return SubscribeEvent(action, h => whiteBoardOnAllLinesCleared += h, h => whiteBoardOnAllLinesCleared -= h);
        }
        private Action<System.EventArgs> whiteBoardOnAllLinesCleared = null;
        private void DrawingWhiteBoardOnAllLinesCleared(object sender, System.EventArgs e)
        {
            whiteBoardOnAllLinesCleared?.Invoke(e);
        }

        public IDisposable SubscribeWhiteBoardOnOpened(Action<DrawingBoardOpenedEventArgs> action)
        {
            return SubscribeEvent(action, h => WhiteBoardOnOpened += h, h => WhiteBoardOnOpened -= h);
        }
        private Action<DrawingBoardOpenedEventArgs> WhiteBoardOnOpened = null;
        private void DrawingWhiteBoardOnOpened(object sender, DrawingBoardOpenedEventArgs e)
        {
            WhiteBoardOnOpened?.Invoke(e);
        }

        public IDisposable SubscribeWhiteBoardOnServerConnChanged(Action<WsStatusEventArgs> action)
        {
            return SubscribeEvent(action, h => whiteBoardOnServerConnChanged += h, h => whiteBoardOnServerConnChanged -= h);
        }
        private Action<WsStatusEventArgs> whiteBoardOnServerConnChanged = null;
        private void DrawingWhiteBoardOnServerConnChanged(object sender, WsStatusEventArgs e)
        {
            whiteBoardOnServerConnChanged?.Invoke(e);
        }



        /// <summary>
        /// Same pattern as the whiteboard subscriptions above, fed by the annotation event source
        /// instead.
        /// </summary>
        public IDisposable SubscribeAnnotationOnClosed(Action<EventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnClosed += h, h => AnnotationOnClosed -= h);
        }
        private Action<System.EventArgs> AnnotationOnClosed = null;
        private void DrawingAnnotationOnClosed(object sender, System.EventArgs e)
        {
            AnnotationOnClosed?.Invoke(e);
        }

        public IDisposable SubscribeAnnotationOnLineRecved(Action<DrawingBoardLineRecvedEventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnLineRecved += h, h => AnnotationOnLineRecved -= h);
        }
        private Action<DrawingBoardLineRecvedEventArgs> AnnotationOnLineRecved = null;
        private void DrawingAnnotationOnLineRecved(object sender, DrawingBoardLineRecvedEventArgs e)
        {
            AnnotationOnLineRecved?.Invoke(e);
        }

        public IDisposable SubscribeAnnotationOnLineDrawed(Action<DrawingBoardLineDrawedEventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnLineDrawed += h, h => AnnotationOnLineDrawed -= h);
        }
        private Action<DrawingBoardLineDrawedEventArgs> AnnotationOnLineDrawed = null;
        private void DrawingAnnotationOnLineDrawed(object sender, DrawingBoardLineDrawedEventArgs e)
        {
            AnnotationOnLineDrawed?.Invoke(e);
        }

        public IDisposable SubscribeAnnotationOnAllLinesCleared(Action<EventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnAllLinesCleared += h, h => AnnotationOnAllLinesCleared -= h);
        }
        private Action<System.EventArgs> AnnotationOnAllLinesCleared = null;
        private void DrawingAnnotationOnAllLinesCleared(object sender, System.EventArgs e)
        {
            AnnotationOnAllLinesCleared?.Invoke(e);
        }

        public IDisposable SubscribeAnnotationOnOpened(Action<DrawingBoardOpenedEventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnOpened += h, h => AnnotationOnOpened -= h);
        }
        private Action<DrawingBoardOpenedEventArgs> AnnotationOnOpened = null;
        private void DrawingAnnotationOnOpened(object sender, DrawingBoardOpenedEventArgs e)
        {
            AnnotationOnOpened?.Invoke(e);
        }

        public IDisposable SubscribeAnnotationOnServerConnChanged(Action<WsStatusEventArgs> action)
        {
            return SubscribeEvent(action, h => AnnotationOnServerConnChanged += h, h => AnnotationOnServerConnChanged -= h);
        }
        private Action<WsStatusEventArgs> AnnotationOnServerConnChanged = null;
        private void DrawingAnnotationOnServerConnChanged(object sender, WsStatusEventArgs e)
        {
            AnnotationOnServerConnChanged?.Invoke(e);
        }

        /// <summary>
        /// FromEvent attaches a handler only on Subscribe and detaches it on dispose, one handler
        /// per subscription. ObserveOnDispatcher uses the dispatcher of the thread that subscribes.
        /// Subscribing from the UI thread therefore delivers events there, even when the source
        /// raises them on another thread.
        /// </summary>
        private IDisposable SubscribeEvent<T>(Action<T> action, Action<Action<T>> add, Action<Action<T>> remove)
        {
            return Observable
                .FromEvent<T>(add, remove)
                .ObserveOnDispatcher()
                .Subscribe(action);
        }
    }
}
