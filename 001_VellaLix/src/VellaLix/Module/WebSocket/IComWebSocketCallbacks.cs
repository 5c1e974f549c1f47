/*
 * Callbacks for a general websocket: connection status changes, plus incoming messages delivered
 * either as text or as raw bytes.
 */
using System;
using System.Collections.Concurrent;
using WebSocket4Net;
using log4net;
using Newtonsoft.Json;


namespace VellaLix.Module.WebSocket
{
    public interface IComWebSocketCallbacks
    {
        // Websocket connection
        void onComWebSocketConnChanged(Service.Types.WSConnectionStatus status);

        void onComWebSocketRecvMsg(String msg);

        void onComWebSocketRecvData(byte[] data);
    };
}
