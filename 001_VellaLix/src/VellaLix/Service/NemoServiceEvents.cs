/*
 * Turns annotation and whiteboard manager callbacks into one shared set of drawing-board events,
 * and still passes each callback on to the service observer. DrawingBoardEvents holds six events
 * and protected raisers, which wrap the arguments in small EventArgs classes.
 * AnnotationEventConverter and WhiteboardEventConverter implement the manager callback interfaces.
 * In every callback they first raise the matching base event and then call the observer method of
 * the same kind. Each converter fixes its sender string at construction, so a handler subscribed
 * to both converters can tell the source from the sender argument. The EventArgs classes expose
 * public fields, not properties.
 */
using System;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using EventArgs = System.EventArgs;

namespace VellaLix.Service
{
    #region DrawingBoardEvent
    public class DrawingBoardEvents
    {
        /// <summary>
        /// Passed as the sender argument of every event a converter raises, so handlers can compare
        /// sender against these constants to tell annotation traffic from whiteboard traffic.
        /// </summary>
        public const string AnnotationSender  = "Annotation";
        public const string WhiteboardSender  = "Whiteboard";

        public event EventHandler<WsStatusEventArgs> ServerConnChangedEvent;
        public event EventHandler<DrawingBoardOpenedEventArgs> OpenedEvent;
        public event EventHandler ClosedEvent;
        public event EventHandler<DrawingBoardLineDrawedEventArgs> LineDrawedEvent;
        public event EventHandler AllLinesClearedEvent;
        public event EventHandler<DrawingBoardLineRecvedEventArgs> LineRecvedEvent;

        /// <summary>
        /// Fixed at construction and used as the sender object for all six events, in place of the
        /// converter instance itself.
        /// </summary>
        private readonly string sender;

        public DrawingBoardEvents(string sender)
        {
            this.sender = sender;
        }


        protected void DrawingBoardServerConnChanged(WSConnectionStatus status)
        {
            // When nothing is subscribed, the null-conditional invoke skips the whole call,
            // including building the args object; otherwise a new args object is built for each
            // raise.
            ServerConnChangedEvent?.Invoke(sender, new WsStatusEventArgs(status));
        }

        protected void DrawingBoardOpened(int width, int height)
        {
            OpenedEvent?.Invoke(sender, new DrawingBoardOpenedEventArgs(width, height));
        }

        protected void DrawingBoardClosed()
        {
            // Closed and all-lines-cleared carry no data, so they reuse EventArgs.Empty; the using
            // alias at the top binds EventArgs to System.EventArgs.
            ClosedEvent?.Invoke(sender, EventArgs.Empty);
        }

        protected void DrawingBoardLineDrawed(DrawLineResponseData data)
        {
            LineDrawedEvent?.Invoke(sender, new DrawingBoardLineDrawedEventArgs(data));
        }

        protected void DrawingBoardAllLinesCleared()
        {
            AllLinesClearedEvent?.Invoke(sender, EventArgs.Empty);
        }

        protected void DrawingBoardLineRecved(NotifyRecvedCommandMetaData data)
        {
            // The received-line callbacks of both converters end here, so annotation and
            // whiteboard receipts share LineRecvedEvent and differ only by sender.
            LineRecvedEvent?.Invoke(sender, new DrawingBoardLineRecvedEventArgs(data));
        }
    }

    public class WsStatusEventArgs : EventArgs
    {
        public WSConnectionStatus status;
        public WsStatusEventArgs(WSConnectionStatus status)
        {
            this.status = status;
        }
    }
    public class DrawingBoardOpenedEventArgs : EventArgs
    {
        public int width;
        public int height;
        public DrawingBoardOpenedEventArgs(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
    public class DrawingBoardLineDrawedEventArgs : EventArgs
    {
        public DrawLineResponseData data;
        public DrawingBoardLineDrawedEventArgs(DrawLineResponseData data)
        {
            this.data = data;
        }
    }
    public class DrawingBoardLineRecvedEventArgs : EventArgs
    {
        public NotifyRecvedCommandMetaData data;
        public DrawingBoardLineRecvedEventArgs(NotifyRecvedCommandMetaData data)
        {
            this.data = data;
        }
    }
    #endregion

    #region AnnotationEvent

    public class AnnotationEventConverter : DrawingBoardEvents, IAnnotationMgrCallbacks
    {
        private readonly INemoServiceObserver observer;

        /// <summary>
        /// Passes AnnotationSender to the base, so every event this converter raises carries that
        /// sender.
        /// </summary>
        public AnnotationEventConverter(INemoServiceObserver observer) : base(AnnotationSender)
        {
            // The observer is not checked for null; a null observer makes each callback throw, but
            // only after its event has already been raised.
            this.observer = observer;
        }
        /// <summary>
        /// Event subscribers run first, then the observer; an exception thrown by a subscriber
        /// propagates and the observer call is never reached.
        /// </summary>
        public void onAnnotationServerConnChanged(WSConnectionStatus status)
        {
            DrawingBoardServerConnChanged(status);
            observer.onAnnotationServerConnChanged(status);
        }
        public void onAnnotationOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onAnnotationOpened(width, height);
        }

        public void onAnnotationClosed()
        {
            DrawingBoardClosed(); 
            observer.onAnnotationClosed();
        }

        public void  onAnnotationLineDrawed(DrawLineResponseData data)
        {
             DrawingBoardLineDrawed(data);
             observer.onAnnotationLineDrawed(data);
        }
        public void onAnnotationAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onAnnotationAllLinesCleared(); ;
        }

        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data)
        {
            DrawingBoardLineRecved(data);
            observer.onAnnotationNotifyLineRecved(data);
        }
    }
    #endregion

    #region WhiteboardEvent
    public class WhiteboardEventConverter : DrawingBoardEvents, IWhiteboardMgrCallbacks
    {
        private readonly INemoServiceObserver observer;

        /// <summary>
        /// Passes WhiteboardSender to the base, so whiteboard events can be told apart from
        /// annotation events that have the same shape.
        /// </summary>
        public WhiteboardEventConverter(INemoServiceObserver observer) : base(WhiteboardSender)
        {
            this.observer = observer;
        }

        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
            DrawingBoardServerConnChanged(status);
            observer.onWhiteboardServerConnChanged(status);
        }
        public void onWhiteboardOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onWhiteboardOpened(width, height);
        }

        public void  onWhiteboardClosed()
        {
            DrawingBoardClosed();
            observer.onWhiteboardClosed();
        }
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            DrawingBoardLineDrawed(data);
            observer.onWhiteboardLineDrawed(data);
        }
        public void onWhiteboardAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onWhiteboardAllLinesCleared();
        }

        /// <summary>
        /// The whiteboard received-notification callback feeds the same LineRecvedEvent that
        /// annotation received lines use.
        /// </summary>
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            DrawingBoardLineRecved(data);
            observer.onWhiteboardNotifyRecved(data);
        }
    }
    #endregion

}
