/*
 * Connects the client to the access server over the WebSocket connection inherited from
 * WebSocketBase and speaks a framed protocol on it. Outgoing text is wrapped as a component byte,
 * an extension byte of zero and UTF-8 JSON. Incoming binary frames are routed by their first byte:
 * either passed raw to IAccessMgrCallbacks as call or surveillance signalling, or decoded and
 * handed to NotificationMgr. Once a socket opens, the four supported device types register with
 * version, OS, location and MAC details, and then the callbacks learn the new connection state.
 * Sends are queued on CurHandler, the same handler that drives the connection state.
 */
using System;
using System.Device.Location;
using System.Management;
using System.Text;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using WebSocket4Net;
using VellaLix.Module.RestAPI;
using VellaLix.Module.Log;

namespace VellaLix.Module.WebSocket
{
    internal class AccessMgr : WebSocketBase
    {
        #region definitions
        /** Websocket message type, defination is same to iOS codes */
        public const int WS_MESSAGE_ECHO = 0;
        /// <summary>
        /// Values 1 and 4 are also tested as the first byte of incoming signalling and surveillance
        /// frames in onWebSocketDataReceived.
        /// </summary>
        public const int WS_MESSAGE_SIGNALING = 1;
        public const int WS_MESSAGE_BUSINESS = 2;
        public const int WS_MESSAGE_REAL_NOTIFICATION = 3;
        public const int WS_MESSAGE_SURV = 4;
        public const int WS_MESSAGE_BIND = 20;
        public const int WS_MESSAGE_DEBUG = 200;
        public const int WS_MESSAGE_AUTOTEST = 201;

        /// <summary>
        /// Written as the second byte of every text frame built by wsSendMessage; an incoming frame
        /// is decoded as JSON only when its second byte equals this value.
        /// </summary>
        private const byte NO_EXT = 0x0;

        private IAccessMgrCallbacks mCallbacks;
        private NotificationMgr mNotificationMgr;
        /// <summary>
        /// 使用数据库基础服务
        /// </summary>
        private IDatabaseMgr mDbMgr;
        private WinDeviceType mDevType;
        private RestAPI.RestAPI mRestAPI;
        /// <summary>
        /// Sent with each registration as the previous disconnect code and message.
        /// </summary>
        private WSError mLastDisconnectCode = WSError.E_INIT;
        private string mLastDisconnectMessage = String.Empty;
        /// <summary>
        /// Stays true until the first successful open; while it is set, getConnectUri adds the
        /// start flag to the URI.
        /// </summary>
        private bool mIsFirstConnect = true;
        #endregion


        public AccessMgr(RestAPI.RestAPI restAPI, LogUploader mLogMgr, IDatabaseMgr dbMgr, IAccessMgrCallbacks callbacks, WinDeviceType devType)
            : base("AccessMgr")
        {

            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mDevType = devType;
            mRestAPI = restAPI;
            // NotificationMgr shares the same REST client, callbacks and database service, so
            // notifications it handles update the floor that the ACKs below report.
            mNotificationMgr = new NotificationMgr(restAPI, callbacks, mLogMgr, mDbMgr);
        }

        ~AccessMgr()
        {

        }

        public void register(RegisterVersionInfo registerVerionInfo)
        {
            // Runs on CurHandler, so the registration is built and sent in order with other queued
            // socket work; the caller's object is filled in place.
            CurHandler.postAction(() =>
            {
                registerVerionInfo.version = VersionUtil.getSoftwareVersion();
                registerVerionInfo.floor = mDbMgr.getNotificationFloor();
                registerVerionInfo.osVersion = OperationSystem.getOSVersion();
                registerVerionInfo.appType = "office";
                registerVerionInfo.lastDisconnectCode = (int)mLastDisconnectCode;
                registerVerionInfo.lastDisconnectMessage = mLastDisconnectMessage;
                GeoCoordinate geoCoordinate = mRestAPI.GetGeoCoordinate();
                // Looks up the MAC of the adapter that owns the connection's local IP; it is empty
                // when no adapter lists that exact address.
                registerVerionInfo.macAddress = GetMacAddress(registerVerionInfo.innerIp);
                // Latitude and longitude are set only when a location is available and known;
                // otherwise the fields keep whatever the caller set.
                if (geoCoordinate != null && !geoCoordinate.IsUnknown)
                {
                    registerVerionInfo.latitude = geoCoordinate.Latitude;
                    registerVerionInfo.longitude = geoCoordinate.Longitude;
                }

                // Filled only when the caller left it empty; onWebSocketOpenedHandle passes an
                // empty string, so on that path the model name is always used.
                if (registerVerionInfo.hwVersion.Length <= 0)
                {
                    registerVerionInfo.hwVersion = SysInfoUtil.getModelName();
                }

                // Only PC_CLIENT devices send the customized key; every other type sends an empty
                // string.
                registerVerionInfo.cutsomKey = (mDevType == WinDeviceType.PC_CLIENT) ? VersionUtil.CustomerizedKey : string.Empty;

                logger.Info("handle BS_WS_REGISTER, versionInfos = " + LogUtil.Base64Log(JsonUtil.toJson(registerVerionInfo)));
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, JsonUtil.toJson(registerVerionInfo));
            });
        }

        /**
         *  send signal message. 
         */
        public void sendSignalMessage(byte[] message, bool isSurv)
        {
            // The array is sent unchanged, with no header added, so it must already carry its
            // frame header.
            CurHandler.postAction(() => { wsSendMessage(message); });
        }

        public void sendNotificationAck(string ack)
        {
            CurHandler.postAction(() => { wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, ack); });
        }

        protected override string getConnectUri()
        {
            String uri = base.getConnectUri();
            // Appended with an ampersand only before the first successful open, so a base URI
            // ending in ?id=1 becomes ?id=1&start=true; after onWebSocketOpenedHandle clears the
            // flag, reconnects use the plain URI.
            if (uri != null && mIsFirstConnect)
            {
                uri += "&start=true";
            }
            return uri;
        }

        /// <summary>
        /// Receives the first frame byte as the component and the JSON that follows the two header
        /// bytes; it runs on the socket's receive thread, while replies are queued through
        /// CurHandler.
        /// </summary>
        public void onMessage(int component, string message)
        {
            string sendMessage;
            logger.Info("onWSMessage, category(" + component + "), msg:" + LogUtil.Base64Log(message));
            switch (component)
            {
                case WS_MESSAGE_BUSINESS:
                    mNotificationMgr.handleBusinessNotification(message);
                    break;
                case WS_MESSAGE_REAL_NOTIFICATION:
                    mNotificationMgr.handleRealNotificaton(message);
                    // The ACK carries the floor read after NotificationMgr has handled the
                    // message; with floor 42 it is {"subtype":"ACK", "floor": 42 }.
                    sendMessage = "{\"subtype\":\"ACK\", \"floor\": " + mDbMgr.getNotificationFloor() + " }";
                    sendNotificationAck(sendMessage);
                    break;
                // These four components are accepted and dropped without logging.
                case WS_MESSAGE_ECHO:
                case WS_MESSAGE_BIND:
                case WS_MESSAGE_DEBUG:
                case WS_MESSAGE_AUTOTEST:
                    break;
                //不应该收到signaling类的消息
                case WS_MESSAGE_SIGNALING:
                // Signalling and unknown components are logged and then ignored.
                default:
                    logger.Info("ignore message because no message to support code=" + component);
                    break;
            }
        }

        private void wsSendMessage(int component, string s)
        {
            // A null message sends nothing.
            if (s == null)
            {
                return;
            }

            int index = -1;
            index = s.IndexOf("crypto");

            // Any message that contains the text crypto anywhere is sent without being logged.
            if (index < 0)
            {
                logger.Info(string.Format("send message component={0}, content={1}", component, LogUtil.Base64Log(s)));
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            // An empty string encodes to zero bytes, so nothing is sent.
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }

            // The frame is the payload plus two header bytes; component 3 with the text {} becomes
            // the four bytes 3, 0, 0x7B, 0x7D.
            byte[] data = new byte[bytes.Length + 2];
            data[0] = (byte)component;
            data[1] = NO_EXT;
            Array.Copy(bytes, 0, data, 2, bytes.Length);
            Send(data, 0, data.Length);
        }

        private void wsSendMessage(byte[] byteArray)
        {
            logger.Info(string.Format("====> send signal ByteArray length : {0}", byteArray.Length));
            if (byteArray == null || byteArray.Length == 0)
            {
                return;
            }
            // Send does nothing while no socket exists.
            Send(byteArray, 0, byteArray.Length);
        }

        /// <summary>
        /// Queries the WMI network adapter configurations and returns the MAC of the first
        /// IP-enabled adapter whose address list contains ip as an exact string match; otherwise it
        /// returns an empty string.
        /// </summary>
        private String GetMacAddress(string ip)
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"] == true)
                {
                    // The address list can hold both IPv4 and IPv6 strings, so ip matches in
                    // either form.
                    string[] ipAddress = mo["IPAddress"] as string[];

                    if(ipAddress != null)
                    {
                        foreach (string address in ipAddress)
                        {
                            if (address == ip)
                            {
                                return mo["MacAddress"].ToString();
                            }
                        }
                    }
                }
            }

            return String.Empty;
        }

        protected override void onWebSocketOpenedHandle(object sender, EventArgs args)
        {
            // This cast holds because the base class calls this hook only after checking that args
            // is a ConnectedEventArgs.
            ConnectedEventArgs connectedArgs = (ConnectedEventArgs)args;
            string ip = connectedArgs.LocalAddress;
            // Other device types skip registration but still report the connection and run the
            // connectivity test below.
            if (mDevType == WinDeviceType.PC_CLIENT ||
                mDevType == WinDeviceType.APPSDK ||
                mDevType == WinDeviceType.PC_ASSISTANT ||
                mDevType == WinDeviceType.DISPATCHER_CLIENT)
            {
                RegisterVersionInfo info = new RegisterVersionInfo();
                info.hwVersion = "";
                info.sysType = GetDevType(mDevType);
                info.innerIp = ip;
                // innerIp is what register uses to find the adapter's MAC address.
                info.address = ip;
                register(info);
            }
            WSConnectionStatus status = new WSConnectionStatus(true, WSError.E_NOERROR, ip);
            mCallbacks.onAccessServerConnChanged(status);
            // Runs after every open, including each reconnect.
            mRestAPI.connectTestRun();
            // Cleared after the first open, so later connection URIs no longer carry the start
            // flag.
            mIsFirstConnect = false;
        }

        /// <summary>
        /// Returns an empty string for any type that is not listed; the only caller passes the four
        /// types checked in onWebSocketOpenedHandle.
        /// </summary>
        private string GetDevType(WinDeviceType devType)
        {
            string type = string.Empty;
            switch (devType)
            {
                case WinDeviceType.PC_CLIENT:
                    type = "Windows-Client";
                    break;
                case WinDeviceType.APPSDK:
                    type = "Windows-SDK";
                    break;
                case WinDeviceType.DISPATCHER_CLIENT:
                    type = "Windows-Dispatcher";
                    break;
                case WinDeviceType.PC_ASSISTANT:
                    type = "Windows-Assistant";
                    break;
            }
            return type;
        }

        protected override void onWSDisconnectedHandle(WSError code, string reason)
        {
            // A disconnected status carries the close code and an empty IP.
            WSConnectionStatus status = new WSConnectionStatus(false, code, String.Empty);
            mCallbacks.onAccessServerConnChanged(status);
        }

        /// <summary>
        /// Raised on the socket's receive thread and not posted to CurHandler; expects frames of at
        /// least two bytes.
        /// </summary>
        protected override void onWebSocketDataReceived(object sender, DataReceivedEventArgs args)
        {
            // get component type
            byte[] message = args.Data;
            int firstByte = message[0] & 0xff;
            int secondByte = message[1] & 0xff;
            // Signalling and surveillance frames are passed whole, header included, and the
            // boolean tells the callback which kind it got.
            if (firstByte == 225 || firstByte == 1)
            {
                //is signal message
                mCallbacks.onAccessServerCallMsgReceived(message, false);
            }
            else if (firstByte == 4)
            {
                //is surv message
                mCallbacks.onAccessServerCallMsgReceived(message, true);
            }
            else if (secondByte == NO_EXT)
            {
                // Only frames whose second byte is NO_EXT are decoded as text; any other frame is
                // dropped without logging.
                try
                {
                    // Decodes everything after the two header bytes; the bytes 3, 0, 0x7B, 0x7D
                    // give component 3 and the text {}.
                    String json = System.Text.Encoding.UTF8.GetString(message, 2, message.Length - 2); ;
                    onMessage(firstByte, json);
                }
                catch (DecoderFallbackException e)
                {
                    logger.Error("ignore message because unsupported UTF8:", e);
                }
            }
        }

        protected override void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            //nothing need to do
        }

        /// <summary>
        /// Called from the base class after a network change finds an available physical adapter.
        /// </summary>
        protected override void onNetWorkisAvailable()
        {
            mCallbacks.onNetWorkisAvailable();
        }
    }
}
