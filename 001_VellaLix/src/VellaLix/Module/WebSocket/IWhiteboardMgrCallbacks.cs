/*
 * Numbers the whiteboard command kinds and declares the callbacks for a whiteboard session, which
 * cover connection state, opening with a size, closing, drawn lines, clearing and received
 * notifications.
 */
using WebSocket4Net;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    public enum WhiteboardCommandType
    {
        START_STOP = 0, // StartRequest, StopRequest
        DRAW_LINE = 1, // DrawRequest, DrawLineRequest
        CLEAR_ALL_LINES = 2, // ClearPageRequest
        GET_EXISTING_LINES = 3, // GetPageRequest
        UNDO = 4, // UndoRequest
        REDO = 5, // RedoRequest
        GET_PAGES = 6, // GetPagesRequest
        PAGE_LIST = 7, // GetPagesResponse
        /// <summary>
        /// Values 8 to 11 have no member. Casting an unlisted number to this enum yields an unnamed
        /// value rather than UNKNOWN, unless the code maps such numbers to UNKNOWN itself.
        /// </summary>
        NOTIFY_RECVED = 12, // NOTIFY_RECVED

        UNKNOWN = 520
    }

    // All callbacks
    public interface IWhiteboardMgrCallbacks
    {
        // Websocket connection
        void onWhiteboardServerConnChanged(Service.Types.WSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
        void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data);
    }
}
