/*
 * Declares the callbacks for an annotation session: connection-state changes, the session opening
 * with a width and height, closing, each drawn line, a clear-all, and received-line notifications.
 */
using WebSocket4Net;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.WebSocket;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.WebSocket {
    // All callbacks
    public interface IAnnotationMgrCallbacks {
        // Websocket connection
        void onAnnotationServerConnChanged(Service.Types.WSConnectionStatus status);
        void onAnnotationOpened(int width, int height);
        void onAnnotationClosed();
        void onAnnotationLineDrawed(DrawLineResponseData data);
        void onAnnotationAllLinesCleared();
        void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data);
    }
}
