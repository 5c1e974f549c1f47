/*
 * Owns one WebSocket4Net client connection and keeps it alive: it connects through an optional
 * HTTP CONNECT proxy, watches network address changes and reschedules connects with growing delays
 * after failures. Socket events arrive on the library's threads. Open, close and error are
 * reposted onto CurHandler, which is a per-instance handler when one is set and otherwise one
 * static handler shared by every instance. mNeedWSRecovery gates every reconnection that
 * scheduleReconnection queues: connect, successful opens and a recovered network set it, while
 * disconnect, shutdown and two specific close codes clear it. Subclasses build frames, parse
 * received data and react through the abstract hooks.
 */
using System;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using log4net;
using VellaLix.Utils.Common;
using SuperSocket.ClientEngine;
using SuperSocket.ClientEngine.Proxy;
using WebSocket4Net;
using System.Collections.Generic;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace VellaLix.Module.WebSocket
{
    public abstract class WebSocketBase
    {
        #region Types
        protected enum WSState
        {
            WSDisconnected = 0,
            WSConnected = 1,
            WSConnecting = 2
        }
        #endregion

        #region Static member
        protected Uri mUri;
        /// <summary>
        /// Shared by every instance, created by the first constructor and released only by
        /// ShutDownStaticHandler.
        /// </summary>
        private static Handler mStaticHandler;
        protected abstract void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args);
        protected abstract void onWebSocketDataReceived(object sender, DataReceivedEventArgs args);
        protected abstract void onWSDisconnectedHandle(WSError code, string reason);
        protected abstract void onWebSocketOpenedHandle(object sender, EventArgs args);
        protected abstract void onNetWorkisAvailable();
        #endregion

        #region Members
        /// <summary>
        /// GUID and Description of each adapter that the WMI query counts as physical, rebuilt on
        /// every network address change.
        /// </summary>
        private List<Dictionary<string, string>> mPhysicalAdapters;
        #region members of websocket Handler
        /// <summary>
        /// The delegates are created once so that closeWebSocket can unsubscribe the same instances
        /// that wsConnect subscribed.
        /// </summary>
        private EventHandler mOpenHandler;
        private EventHandler<ErrorEventArgs> mErrorHandler; 
        private EventHandler mCloseHandler; 
        private string mProxyHost;
        private int mProxyPort;
        private int mProxyRecvBufferSize;
        #endregion
        protected ILog logger = null;
        /// <summary>
        /// Set to Connecting after Open returns, to Connected in the queued open callback and to
        /// Disconnected in handleWSDisconnected.
        /// </summary>
        private WSState mState = WSState.WSDisconnected;
        protected Handler mDyncHandler = null;
        /// <summary>
        /// Updated on every disconnect and printed by scheduleReconnection.
        /// </summary>
        private WSError mLastDisconnectCode = WSError.E_INIT;
        private string mLastDisconnectMessage = string.Empty;
        /// <summary>
        /// Index into getTimeOfDelay; reset to 0 by a successful open, by disconnect and by any
        /// connect-now schedule.
        /// </summary>
        private int mRetryCount = 0;
        /// <summary>
        /// Kept as one delegate so that hasAction, removeAction and postActionDelay all see the
        /// same instance, which lets scheduleReconnection queue at most one retry.
        /// </summary>
        private Action mReconnectionAction = null;
        /// <summary>
        /// Local address from the last successful open, compared against the current interface
        /// addresses after a network change.
        /// </summary>
        private string mLocalAddress = "";
        /// <summary>
        /// Reconnections are scheduled only while this is true.
        /// </summary>
        private bool mNeedWSRecovery = false;
        private WebSocket4Net.WebSocket mWebSocket = null;
        private EventHandler<MessageReceivedEventArgs> mMessageReceivedHandler = null;
        private EventHandler<DataReceivedEventArgs> mDataReceivedHandler = null;
        protected string mHostUrlPrefix = string.Empty;
        private object disconnectLock = new object();
        #endregion

        #region create and destroy
        public WebSocketBase(string module)
        {
            logger = LogManager.GetLogger("websocket_" + module);
            mProxyHost = string.Empty;
            // A port of -1 and an empty host leave the proxy disabled, because createProxyEndpoint
            // returns null for either.
            mProxyPort = -1;
            mProxyRecvBufferSize = 1024;
            if (mStaticHandler == null)
            {
                mStaticHandler = new Handler("WebsocketHandlerThread");
            }
            mReconnectionAction = wsConnect;

            // Subscribing to this static event keeps the instance reachable until shutdown
            // unsubscribes it.
            NetworkChange.NetworkAddressChanged += onNetworkAddressChanged;

            // Wraps the socket's local endpoint in ConnectedEventArgs; a sender that is not a
            // WebSocket4Net socket gives a null endpoint.
            mOpenHandler = (sender, args) => onWebSocketOpened(sender, new ConnectedEventArgs((sender as WebSocket4Net.WebSocket)?.LocalEndPoint));
            mErrorHandler = onWebSocketError;
            mCloseHandler = onWebSocketClosed;
            mDataReceivedHandler = onWebSocketDataReceived;
            mMessageReceivedHandler = onWebSocketMessageReceived;
        }

        /// <summary>
        /// Stops the shared handler for every instance that has no handler of its own.
        /// </summary>
        public static void ShutDownStaticHandler()
        {
            if (mStaticHandler != null)
            {
                mStaticHandler.shutdown();
                mStaticHandler = null;
            }
        }

        protected Handler CurHandler
        {
            // Falls back to the shared static handler when no per-instance handler is set.
            get { return mDyncHandler == null ? mStaticHandler : mDyncHandler; }
        }
        #endregion

        #region connect interfaces
        public void connect(Uri uri)
        {
            if (uri == null)
                return;
            logger.Info("connect to " + LogUtil.Base64Log(uri.ToString()));
            // Recovery is enabled before connecting, so later failures with reconnectable codes
            // are retried.
            CurHandler.postAction(() =>
                {
                    mUri = uri;
                    mNeedWSRecovery = true;
                    wsConnect();
                });
        }

        public void disconnect()
        {
            logger.Info("disconnect to " + LogUtil.Base64Log(mUri?.ToString()));
            CurHandler.postAction(() =>
            {
                // With no URI, getConnectUri returns null, so a retry that is already queued finds
                // nothing to connect to.
                mUri = null;
                // 重试归位
                mRetryCount = 0;
                mNeedWSRecovery = false;
                // E_INIT is not one of the reconnectable codes, so handleWSDisconnected schedules
                // no retry.
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
        }

        private void closeWebSocket()
        {
            if (mWebSocket != null)
            {
                // Detaching the handlers before Close keeps the old socket's Closed and Error
                // events away from handleWSDisconnected, so a deliberate close never triggers a
                // reconnect.
                mWebSocket.Opened -= mOpenHandler;
                mWebSocket.Error -= mErrorHandler;
                mWebSocket.Closed -= mCloseHandler;
                mWebSocket.MessageReceived -= mMessageReceivedHandler;
                mWebSocket.DataReceived -= mDataReceivedHandler;
                mWebSocket.Close("EOF");
                mWebSocket = null;
            }
        }

        public void shutdown()
        {
            // Cleared on the caller's thread before the queued disconnect runs, so
            // handleWSDisconnected cannot schedule a retry.
            mNeedWSRecovery = false; // not use websocket, disable auto recovery.
            NetworkChange.NetworkAddressChanged -= onNetworkAddressChanged;
            CurHandler.sendAction(() => { wsDisconnect(WSError.E_INIT, "normal stop websocket."); });
            // Only the per-instance handler is stopped here; the shared static one keeps running.
            if (mDyncHandler != null)
            {
                mDyncHandler.shutdown();
                mDyncHandler = null;
            }
        }
        #endregion

        /// <summary>
        /// Returns null when no URI is set, which stops wsConnect before it touches the current
        /// socket.
        /// </summary>
        protected virtual string getConnectUri()
        {
            return mUri?.ToString();
        }

        /// <summary>
        /// Hook that runs after the event handlers are attached and before Open.
        /// </summary>
        protected virtual void socketInit(WebSocket4Net.WebSocket socket)
        {

        }

        private void wsConnect()
        {
            // Drops any delayed retry that is still queued, because this attempt replaces it.
            CurHandler.removeAction(mReconnectionAction);
            // create ws connect
            String uri = getConnectUri();
            if (uri == null)
                return;
            // Any previous socket is detached and closed first, so at most one socket is live.
            closeWebSocket();
            logger.Info("websocket connect : " + LogUtil.Base64Log(uri));
            mWebSocket = new WebSocket4Net.WebSocket(uri, "", null, null, "", "", WebSocketVersion.None, null, SslProtocols.None,0);
            // The library sends pings on its own at an interval of 30.
            mWebSocket.EnableAutoSendPing = true;
            mWebSocket.AutoSendPingInterval = 30;
            // Only TLS 1.1 and 1.2 are enabled for secure connections.
            mWebSocket.Security.EnabledSslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
            EndPoint ep = createProxyEndpoint();
            // With a usable proxy setting, the socket tunnels through the proxy with the
            // configured receive buffer size; otherwise it connects directly.
            if(ep!=null)
            {
                HttpConnectProxy hp = new HttpConnectProxy(ep, mProxyRecvBufferSize, null);
                mWebSocket.Proxy = hp;
            }

            mWebSocket.Opened += mOpenHandler;
            mWebSocket.Error += mErrorHandler;
            mWebSocket.Closed += mCloseHandler;
            mWebSocket.MessageReceived += mMessageReceivedHandler;
            mWebSocket.DataReceived += mDataReceivedHandler;
            socketInit(mWebSocket);
            // Open only starts the handshake, and the outcome arrives later through Opened, Error
            // or Closed. If Open throws, the error is only logged and mState keeps its earlier
            // value.
            try
            {
                mWebSocket.Open();
                mState = WSState.WSConnecting;
            }
            catch (Exception e)
            {
                logger.Error("fail to connect " + e.Message, e);
            }
        }

        /// <summary>
        /// Applies a proxy setting on CurHandler and reconnects when any of host, port or buffer
        /// size differs from the current one.
        /// </summary>
        public void setWebProxy(string host, int port, int recvBufferSize)
        {
            CurHandler.postAction(() =>
            {
                // A null host becomes empty, which disables the proxy.
                if (host == null)
                {
                    host = string.Empty;
                }
                logger.Info("setWebProxy " + host + " " + port + " recv buffer size " + recvBufferSize);
                // An unchanged setting returns early, so calling this repeatedly with the same
                // values does not reconnect.
                if (host.Equals(mProxyHost) && port == mProxyPort && recvBufferSize == mProxyRecvBufferSize)
                {
                    return;
                }

                logger.Info("web socket proxy changed old " + mProxyHost + " " + mProxyPort + " " + mProxyRecvBufferSize);
                mProxyHost = host;
                mProxyPort = port;
                mProxyRecvBufferSize = recvBufferSize;

                // E_NOERROR schedules no automatic retry; wsConnect then reconnects at once
                // through the new setting, or does nothing when no URI is set.
                wsDisconnect(WSError.E_NOERROR, "proxy changed");
                wsConnect();
            });
        }

        /// <summary>
        /// Builds the proxy endpoint: a literal IP string gives an IPEndPoint, while a host name
        /// fails Parse and falls back to a DnsEndPoint; it returns null when the proxy is disabled
        /// or both attempts throw.
        /// </summary>
        private EndPoint createProxyEndpoint()
        {
            EndPoint ep = null;
            if (-1 == mProxyPort || mProxyHost.Length == 0)
            {
                return ep;
            }
            try
            {
                ep = new IPEndPoint(IPAddress.Parse(mProxyHost), mProxyPort);
                logger.Info("create ip ep");
            }
            catch (Exception err)
            {
                try
                {
                    ep = new DnsEndPoint(mProxyHost, mProxyPort);
                    logger.Info("create dns ep");
                }
                catch (Exception err2)
                {
                    ep = null;
                }
            }
            return ep;
        }

        private void updatePhysicalAdapters()
        {
            // physical network adapters detection
            mPhysicalAdapters = new List<Dictionary<string, string>>();
            // Leaves out adapters whose manufacturer is Microsoft and any whose PnP device ID
            // begins with ROOT\.
            SelectQuery query_physical = new SelectQuery(
@"SELECT * 
                                     FROM   Win32_NetworkAdapter 
                                     WHERE  Manufacturer != 'Microsoft' 
                                            AND NOT PNPDeviceID LIKE 'ROOT\\%'"
                );
            // If the query fails, the error is logged and the list holds only the adapters read so
            // far, so isPhysicalAdapter returns false for the rest.
            try
            {
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(query_physical);
                ManagementObjectCollection objCollection = objSearcher.Get();
                foreach (ManagementBaseObject obj in objCollection)
                {
                    var info = new Dictionary<string, string>();
                    info["GUID"] = obj["GUID"] as string;
                    info["Description"] = obj["Description"] as string;
                    mPhysicalAdapters.Add(info);
                }
            }
            catch (Exception e)
            {
                logger.Error("failed to query Win32_NetworkAdapter" + e.StackTrace);
            }
        }

        private void onNetworkAddressChanged(object sender, EventArgs e)
        {
            // The event is raised on a system thread, so the check is queued on CurHandler
            // together with the other socket work.
            CurHandler.postAction(handleNetworkAddressChanged);
        }

        private bool isPhysicalAdapter(string id)
        {
            if (mPhysicalAdapters == null)
                return false;
            foreach (var adpter in mPhysicalAdapters)
            {
                // Compares the WMI adapter GUID with NetworkInterface.Id as an exact,
                // case-sensitive string.
                if (adpter["GUID"] == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// available becomes true when an up interface that is not loopback or tunnel and belongs
        /// to a physical adapter has an IPv4 or IPv6 address; needReconnect stays true unless some
        /// scanned address equals the last local address.
        /// </summary>
        private void checkNetworkAvailable(ref bool available, ref bool needReconnect)
        {
            needReconnect = true;
            available = false;
            updatePhysicalAdapters();
            const string EnfoWifiAdapter = "TP-LINK Wireless USB Adapter";
            const string WiFi7AdapterMsi = "Realtek 8811CU Wireless LAN 802.11ac USB NIC";
            foreach (NetworkInterface inter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (inter.OperationalStatus != OperationalStatus.Up || inter.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                    inter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                // Adapters whose description contains either of these two names are skipped
                // entirely: they neither make the network available nor match the local address.
                if (inter.Description.Contains(EnfoWifiAdapter) || inter.Description.Contains(WiFi7AdapterMsi))
                {
                    continue;
                }
                bool isPhyAdp = isPhysicalAdapter(inter.Id);
                foreach (UnicastIPAddressInformation ipInfo in inter.GetIPProperties().UnicastAddresses)
                {
                    if (ipInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                        || ipInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        // Only physical adapters count toward available, but any scanned interface
                        // can clear needReconnect.
                        if (isPhyAdp)
                        {
                            available = true;
                        }
                        string addr = ipInfo.Address.ToString();
                        if (addr == mLocalAddress)
                        {
                            needReconnect = false;
                        }
                        logger.Info("NetworkChanged: available address:" + ipInfo.Address?.ToString());
                    }
                }
            }
        }

        private void wsDisconnect(WSError code, string reason)
        {
            // Logs the socket instance that is about to be closed.
            logger.Info("wsDisconnect " + mWebSocket?.ToString());
            closeWebSocket();
            handleWSDisconnected(code, reason);
        }

        private void handleNetworkAddressChanged()
        {
            bool needReconnect = true;
            bool available = false;
            checkNetworkAvailable(ref available, ref needReconnect);
            logger.Info($"NetworkChanged:handleNetworkAddressChanged,networkAvailable:{available} ,needReconnect:{needReconnect}");
            // A reconnect happens when no physical adapter is usable or the local address is gone;
            // with the address still present, the socket is left alone.
            if (!available || needReconnect)
            {
                logger.Info("handleNetworkAddressChangedCallback: Network changed, reconnect websocket");
                wsDisconnect(WSError.E_NO_NEWTWORK, "network disconnected.");
                // The E_NO_NEWTWORK disconnect above may already have queued a retry; this call
                // then does nothing, because scheduleReconnection skips when a retry is queued.
                if (available && needReconnect && (mState == WSState.WSDisconnected)) 
                {
                    scheduleReconnection(true);
                }
            }
            else if (available)
            {
                //掉线恢复 (有时网络恢复就握手不重连）
                if (mState == WSState.WSDisconnected)
                {
                    // Re-enables recovery and schedules a retry that starts at the shortest delay.
                    mNeedWSRecovery = true;
                    scheduleReconnection(true);
                }
            }
            // Posted rather than called, so the subclass hook runs after this handler action
            // finishes.
            if (available)
            {
                CurHandler.postAction(() =>
                {
                    onNetWorkisAvailable();
                });
            }
        }

        /// <summary>
        /// Raised on the library's thread; all state changes are queued onto CurHandler.
        /// </summary>
        private void onWebSocketOpened(object sender, EventArgs args)
        {
            if (EventArgs.Empty != args && args is ConnectedEventArgs)
            {
                var connectedArgs = args as ConnectedEventArgs;
                string localIP = connectedArgs.LocalAddress;
                logger.Info("websocket connected with ip " + localIP);
                CurHandler.postAction(() =>
                {
                    // By the time the queued action runs, the socket may have been replaced or
                    // closed; in that case the open is ignored.
                    if (mWebSocket == null || mWebSocket.State != WebSocketState.Open)
                    {
                        logger.Error("web socket is not existed or not opened.");
                        return;
                    }
                    mLocalAddress = localIP;
                    mRetryCount = 0;
                    // A successful open cancels any pending retry and resets the delay sequence.
                    CurHandler.removeAction(wsConnect);
                    mState = WSState.WSConnected;
                    mNeedWSRecovery = true;
                    onWebSocketOpenedHandle(sender, args);
                });
            }
        }

        /// <summary>
        /// Every socket error is treated as E_UNKOWN, which schedules a reconnection when recovery
        /// is enabled.
        /// </summary>
        private void onWebSocketError(object sender, SuperSocket.ClientEngine.ErrorEventArgs args)
        {
            var exception = args.Exception;
            logger.Error(@"onWebSocketError with exception ", exception);
            // handle on main thread
            CurHandler.postAction(() =>
            {
                handleWSDisconnected(WSError.E_UNKOWN, "Websocket exception");
            });
        }

        /// <summary>
        /// 对WS状态进行管理
        /// </summary>
        private void handleWSDisconnected(WSError code, string reason)
        {
            // The lock serializes disconnect handling between the handler thread and any other
            // caller.
            lock(disconnectLock)
            {
                logger.Info("onDisconnect, code =" + code.ToString() + "message = " + reason);
                WSState preState = mState;
                // update ws state before notify the subscribers
                mState = WSState.WSDisconnected;
                mLastDisconnectCode = code;
                mLastDisconnectMessage = reason;
                switch (code)
                {
                    case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                    case WSError.E_INVALIDATE_SECURITY_KEY:
                        // These two codes turn recovery off, so no retry is scheduled for them
                        // until connect or a network change turns it back on.
                        mNeedWSRecovery = false;
                        break;
                }
                if (WSError.E_UNKOWN == code //lastly has keep alive detection
                    || WSError.E_KEEPALIVE_TIMEOUT == code || WSError.E_NO_NEWTWORK == code)
                {
                    // Dropping an established connection restarts the delays at 1 s; a failed
                    // attempt while not connected moves on to the next, longer delay.
                    scheduleReconnection(preState == WSState.WSConnected);
                }
                // Dispose or update reference or clear other state
                onWSDisconnectedHandle(code, reason);
            }

        }

        /**
        * Should delay 1s, 3s, 5s, 9s, 15s, 20s
        *
        * @param retryCount
        */
        private long getTimeOfDelay(int retryCount)
        {
            // Maps the retry count to milliseconds: 0 gives 1000, 3 gives 9000, and 5 or more
            // gives 20000, while negative counts are treated as 0.
            int[] delayArr = { 1, 3, 5, 9, 15};
            if (retryCount < 0) retryCount = 0;
            if (retryCount > 4) return 20000;
            return delayArr[retryCount] * 1000;
        }

        /// <summary>
        /// Queues wsConnect after a delay chosen from the retry count; connectNow restarts the
        /// count and noDelay forces a zero delay.
        /// </summary>
        private void scheduleReconnection(bool connectNow, bool noDelay = false)
        {
            bool reconnectionInQue = CurHandler.hasAction(mReconnectionAction);
            logger.Info("scheduleReconnection: mNeedWSRecovery: " + mNeedWSRecovery +
                ", reconnectionInQue: " + reconnectionInQue +
                ", mLastDisconnectCode: " + mLastDisconnectCode +
                ", mState: " + mState.ToString());
            // Nothing is queued while recovery is off or a retry is already pending, so retries
            // never stack.
            if (mNeedWSRecovery && !reconnectionInQue)
            {
                if (connectNow)
                {
                    mRetryCount = 0;
                }
                else
                {
                    mRetryCount++;
                }
                long delayTime = getTimeOfDelay(mRetryCount);
                if (noDelay)
                {
                    // noDelay overrides the computed delay but still updates the retry count.
                    delayTime = 0;
                }
                logger.Info("delay " + delayTime + "ms to retry connect websocket");
                CurHandler.postActionDelay(mReconnectionAction, delayTime);
            }
        }

        private void onWebSocketClosed(object sender, EventArgs args)
        {
            // default reconnect
            var wscode = WSError.E_UNKOWN;
            String reason = "unknown";
            // A Closed event without ClosedEventArgs keeps E_UNKOWN with reason unknown, which
            // schedules a reconnect.
            if (EventArgs.Empty != args && args is ClosedEventArgs)
            {
                var closeArgs = args as ClosedEventArgs;
                reason = closeArgs.Reason;
                logger.Info("websocket Closed  code " + closeArgs.Code + " reason " + reason);
                // Close code 4003 maps to E_INVALIDATE_SECURITY_KEY, and 4001 or 4006 map to
                // E_LOGIN_FROM_OTHER_DEVICE; both stop automatic recovery, and every other code is
                // handled as E_UNKOWN.
                if (closeArgs.Code == 4003)
                {
                    logger.Info("WS INVALID SEC KEY received!");
                    wscode = WSError.E_INVALIDATE_SECURITY_KEY;
                }
                else if (closeArgs.Code == 4001 || closeArgs.Code == 4006)
                {
                    logger.Info("LOGIN FROM OTHER DEVICE received!");
                    wscode = WSError.E_LOGIN_FROM_OTHER_DEVICE;
                }
            }
            // Handled on CurHandler, in order with the other connection state changes.
            CurHandler.postAction(() =>
            {
                handleWSDisconnected(wscode, reason);
            });
        }

        public void Send(string msg)
        {
            // Logs the full text before sending; nothing is sent while no socket exists.
            logger.Info(string.Format("sendMessage: {0},mstate:{1}", msg, mState));
            if (mWebSocket != null)
            {
                mWebSocket.Send(msg);
            }
        }

        public void Send(byte[] data, int offset, int length)
        {
            // Sends nothing while no socket exists; the state of the socket is not checked.
            if (mWebSocket != null)
            {
                mWebSocket.Send(data, offset, length);
                logger.Debug(string.Format("websocket senddata length {0}", length));
            }
        }

        /**
         * In some special cases, it should reconnect immediately
         */
        public void ReconnectWsNow()
        {
            // Retries with zero delay and a reset count, but only while recovery is enabled and no
            // retry is already queued.
            logger.Info("ReconnectWsNow");
            scheduleReconnection(true, true);
        }
    }
}
