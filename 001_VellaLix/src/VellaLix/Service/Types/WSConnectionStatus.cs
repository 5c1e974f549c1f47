/*
 * Reports a WebSocket connection's state: whether it is connected, its error code and its local
 * IP.
 */
using System;

namespace VellaLix.Service.Types
{
    public class WSConnectionStatus
    {
        public bool IsConnected { get; set; }
        public WSError ErrorCode { get; set; }
        public String LocalIP { get; set; }

        /// <summary>
        /// This is the only constructor, so each instance starts with all three values given,
        /// though the public setters allow later changes.
        /// </summary>
        public WSConnectionStatus(bool isConnected, WSError errorCode, String localIP)
        {
            IsConnected = isConnected;
            ErrorCode = errorCode;
            LocalIP = localIP;
        }
    }
}
