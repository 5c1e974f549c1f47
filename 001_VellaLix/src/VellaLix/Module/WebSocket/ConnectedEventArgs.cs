using System;
using System.Net;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// websocket 的 Opened 事件参数: 连接出去的本地地址 (AccessMgr 把它登记为设备的内网 ip).
    /// WebSocket4Net 的 Opened 只带 EventArgs.Empty, 所以由 WebSocketBase 按 socket 的本地端点生成.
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
