using System;
using System.Net;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Arguments of a websocket's Opened event: the local address the connection goes out from
    /// (AccessMgr registers it as the device's inner ip). WebSocket4Net raises Opened with
    /// EventArgs.Empty, so WebSocketBase builds these from the socket's local end point.
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        public string LocalAddress { get; private set; }

        public ConnectedEventArgs(EndPoint localEndPoint)
        {
            IPEndPoint ipEndPoint = localEndPoint as IPEndPoint;
            LocalAddress = ipEndPoint != null ? ipEndPoint.Address.ToString() : string.Empty;
        }
    }
}
