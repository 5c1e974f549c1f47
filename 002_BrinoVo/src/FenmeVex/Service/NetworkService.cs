/*
 * Provides one shared service that applies proxy settings and runs network quality tests. Proxy
 * settings are read from the database as JSON into a DBProxyInfo and passed to the Nemo service,
 * which applies the web, media and SOCKS5 proxies. A system-wide proxy can be detected and written
 * back to the database. Quality tests go to a WinNetTool instance that calls back into this class
 * through IWinNetToolCallbacks. Those callbacks are raised again as .NET events, and a Rx
 * observable carries SOCKS proxy validation results.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using WinXYSDK;

namespace FenmeVex.Service
{
    /// <summary>
    /// Implements the SDK callback interface so the WinNetTool created in the constructor can
    /// deliver test results to this instance.
    /// </summary>
    public class NetworkService : IWinNetToolCallbacks
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor once, on the
        /// first GetService call, so the SDK event below is attached only once.
        /// </summary>
        private static readonly Lazy<NetworkService> Lazy = new Lazy<NetworkService>(() => new NetworkService());
        private static readonly ILog Log = LogManager.GetLogger("NetworkService");
        /// <summary>
        /// Network test engine; the constructor passes this service in as its callback target.
        /// </summary>
        private WinXYSDK.WinNetTool mNNT = null;

        /// <summary>
        /// When this is non-null, StartNetTest uses NetTestServer_auto instead of NetTestServer.
        /// </summary>
        public RouteOptionsResponse RouteOptions { get; set; } = null;

        /// <summary>
        /// 当前使用的代理信息
        /// </summary>
        public DBProxyInfo ProxyInfo { get; set; } = new DBProxyInfo();

        /// <summary>
        /// 网络质量检测服务器的ip信息
        /// </summary>
        public NetTestServer NetTestServer { get; set; } = new NetTestServer();

        /// <summary>
        /// 备用的网络质量检测服务器的ip信息
        /// </summary>
        public NetTestServer NetTestServer_auto { get; set; } = new NetTestServer();

        /// <summary>
        /// 真正使用的网络质量检测服务器的ip
        /// </summary>
        public String NetTestServerIp { get; set; } = String.Empty;

        public int NetWorkIndicateLevel { get; set; } = 0;

        /// <summary>
        /// Copied into the test parameters' isUdp flag each time StartNetTest runs.
        /// </summary>
        public bool EnableNettoolUdp { get; set; } = false;

        private NetworkService()
        {
            mNNT = new WinXYSDK.WinNetTool(this);
            // Forwards the SDK's SOCKS proxy validation result to the private event behind
            // SocksProxyValidateCompletedEventObs.
            NemoServiceFactory.getNemoService().WinXYSDKEvents().OnSocksProxyValidateCompleted += OnSocksProxyValidateCompleted;
        }

        public static NetworkService GetService()
        {
            return Lazy.Value;
        }

        //event for socket proxy test
        private event Action<string> SocksProxyValidateCompletedEvent;

        /// <summary>
        /// Each read builds a new cold observable: subscribing attaches a handler to the private
        /// event and disposing detaches it, so only current subscribers receive codes.
        /// </summary>
        public IObservable<string> SocksProxyValidateCompletedEventObs
        {
            get
            {
                return Observable.FromEvent<string>(
                action => this.SocksProxyValidateCompletedEvent += action,
                action => this.SocksProxyValidateCompletedEvent -= action);
            }
        }

        /// <summary>
        /// Runs when the SDK reports a SOCKS validation result and passes the code on unchanged;
        /// nothing happens if no one is subscribed.
        /// </summary>
        private void OnSocksProxyValidateCompleted(string errrorCode)
        {
            SocksProxyValidateCompletedEvent?.Invoke(errrorCode);
        }

        /// <summary>
        /// Copies the operating system's proxy into the stored config and pushes it to the web
        /// proxy. Returns true only when a system proxy is enabled and has a usable host and port.
        /// </summary>
        public bool AutoSetSystemProxy()
        {
            bool retVal = false;
            using (SystemProxy systemProxy = new SystemProxy())
            {
                string proxyStr = FenmeVex.Service.DatabaseService.GetService().GetProxyInfo();
                DBProxyInfo tmporg = JsonUtil.toObject<DBProxyInfo>(proxyStr);
                DBProxyInfo config = null;
                // A missing or unparsable stored value starts from a default DBProxyInfo, so the
                // fields set below always have an object to go into.
                if (string.IsNullOrEmpty(proxyStr) || tmporg == null)
                {
                    config = new DBProxyInfo();
                }
                else
                {
                    config = tmporg;
                }

                Log.Info(string.Format("System proxy status:{0}.", systemProxy.IsProxyEnabled));
                if (systemProxy.IsProxyEnabled)
                {
                    SystemProxy.ProxyInfo proxyInfoReal = systemProxy.GetProxyInfo();
                    // Returning here skips the database update and the ProxyInfo assignment below,
                    // so a bad system proxy leaves the stored settings untouched.
                    if (proxyInfoReal == null || string.IsNullOrEmpty(proxyInfoReal.Host.Trim()) || proxyInfoReal.Port == 0)
                    {
                        Log.Error("System proxy information error.");
                        return retVal;
                    }
                    else
                    {
                        // Records the detected system proxy as type 2 before the settings are
                        // saved.
                        config.type = 2;
                        config.host = proxyInfoReal.Host;
                        config.port = proxyInfoReal.Port;
                        NetworkService.GetService().SetWebProxy(config.host, config.port);
                        retVal = true;
                    }
                }
                else
                {
                    retVal = false;
                }

                // This runs even when no system proxy is enabled, so the stored config is written
                // back and becomes the current ProxyInfo in either case.
                FenmeVex.Service.DatabaseService.GetService().UpdateProxyInfo(config.ToString());
                this.ProxyInfo = config;
            }

            return retVal;
        }

        /// <summary>
        /// 检查网络代理设置
        /// </summary>
        public void CheckProxyConfig(){
            // Reapplies each stored proxy whose kind is marked 1 and whose address is filled in;
            // the web, UDP media and SOCKS5 settings are checked independently.
            string proxyStr = FenmeVex.Service.DatabaseService.GetService().GetProxyInfo();
            if (!string.IsNullOrEmpty(proxyStr))
            {
                ProxyInfo = (DBProxyInfo)JsonUtil.toObject(proxyStr, typeof(DBProxyInfo));
                if (ProxyInfo != null)
                {
                    if (ProxyInfo.type == 1 &&
                        ProxyInfo.host != null && ProxyInfo.host.Length > 0 &&
                        ProxyInfo.port > 0)
                    {
                        NetworkService.GetService().SetWebProxy(ProxyInfo.host, ProxyInfo.port);
                        AppUtils.SetWebbrowserProxy(ProxyInfo.host + ":" + ProxyInfo.port.ToString());
                    }

                    if (ProxyInfo.udpType == 1 &&
                        ProxyInfo.udpHost != null && ProxyInfo.udpHost.Length > 0 &&
                        ProxyInfo.udpPort > 0)
                    {
                        NetworkService.GetService().SetMediaProxy(ProxyInfo.udpHost, ProxyInfo.udpPort);
                    }

                    if (ProxyInfo.socks5Type == 1 &&
                         !String.IsNullOrEmpty(ProxyInfo.socks5Host) &&
                        !String.IsNullOrEmpty(ProxyInfo.socks5Port.ToString() ?? ""))
                    {
                        NetworkService.GetService().SetSocks5ProxyParm(ProxyInfo.socks5Host, ProxyInfo.socks5Port, ProxyInfo.username, ProxyInfo.password);
                    }
                }
                else
                {
                    // If the stored text does not parse, it is logged and replaced by defaults so
                    // the type check below still has an object.
                    Log.Error("The proxyStr from dbGetProxyInfo is" + proxyStr);
                    ProxyInfo = new DBProxyInfo();
                }
            }

            //check windows proxy config
            if (ProxyInfo.type == DBProxyInfo.ProxyTypeAutoSystem)
            {
                NetworkService.GetService().AutoSetSystemProxy();
            }
        }

        /// <summary>
        /// Sends one ping with a 1000 ms timeout. The result depends only on whether Send throws;
        /// the PingReply is not read.
        /// </summary>
        public bool IsPingIp(string strIp)
        {
            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                PingReply pingStatu = ping.Send(strIp, 1000);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取系统设置的网关ip
        /// </summary>
        /// <returns></returns>
        public string GetGateway()
        {
            // Walks every interface's gateways in order and returns the first one for which
            // IsPingIp is true; returns "" if there is none.
            string gwIp = "";
            NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface fNetworkInterface in fNetworkInterfaces)
            {
                IPInterfaceProperties fIPInterfaceProperties = fNetworkInterface.GetIPProperties();
                GatewayIPAddressInformationCollection gatewayIPAddress = fIPInterfaceProperties.GatewayAddresses;
                foreach (GatewayIPAddressInformation gi in gatewayIPAddress)
                {
                    if (IsPingIp(gi.Address.ToString()))
                    {
                        gwIp = gi.Address.ToString();
                        break;
                    }
                }
                // Stops at the first interface that yielded a gateway, so later interfaces are not
                // probed.
                if (gwIp.Length > 0)
                {
                    break;
                }
            }
            return gwIp;
        }

        /// <summary>
        /// 获取可用的网络质量检测的服务器地址
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<NetToolServerResponse>> GetNetToolServer()
        {
            // DispatcherScheduler.Current is taken on the calling thread, so results are observed
            // there, while the subscription itself starts on the task pool.
            return NemoServiceFactory
                        .getNemoService()
                        .AppAPI()
                        .GetNetToolServer()
                        .ObserveOn(DispatcherScheduler.Current)
                        .SubscribeOn(TaskPoolScheduler.Default);
        }

        public void ValidateSocksProxy(string ip, int port, string username, string password)
        {
            // Like the wrappers below, this does nothing if no Nemo service instance is available.
            NemoServiceFactory.getNemoService()?.validateSocksProxy(ip, port, username, password);
        }

        public void SetWebProxy(string host, int port, int recvBuffSize = 1024)
        {
            NemoServiceFactory.getNemoService()?.setWebProxy(host, port, recvBuffSize);
        }

        public void SetMediaProxy(string host, int port)
        {
            NemoServiceFactory.getNemoService()?.setMediaProxy(host, port);
        }

        public void SetAppVideoParam(AppVideoParam param)
        {
            NemoServiceFactory.getNemoService()?.setAppVideoParam(param);
        }

        public void SetSocks5ProxyParm(string ip, int port, string username, string pwd)
        {
            NemoServiceFactory.getNemoService()?.setSOCKS5ProxyParm(ip, port, username, pwd);
        }

        public void NotifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, string netKey)
        {
            NemoServiceFactory.getNemoService()?.notifyNetworkChanged(ipAddr, networkType, netKey);
        }

        public void RestCheckWssTime(){
            NemoServiceFactory.getNemoService()?.restCheckWssTime();
        }

        #region 网络质量检测
        public event EventHandler<BwTestResultManaged> onNetTestResult;
        public event EventHandler<BwTestExceptionManaged> onNetTestException;
        public event EventHandler onNetTestCompleted;

        /// <summary>
        /// Chooses the test server, clears the previous result from NetTestData, and starts the
        /// engine. Results come back through the callbacks further down.
        /// </summary>
        public void StartNetTest()
        {
            string ip = NetworkService.GetService().NetTestServer.ip;
            var port = NetworkService.GetService().NetTestServer.port;
            // With route options present, the backup server (NetTestServer_auto) replaces the
            // primary one, for both ip and port.
            if (RouteOptions != null)
            {
                ip = NetworkService.GetService().NetTestServer_auto.ip;
                port = NetworkService.GetService().NetTestServer_auto.port;
            }
            // Reset before starting so readers of NetTestData do not see results from an earlier
            // run while this one is in progress.
            NetTestData.GetInstance().NetTestCompleted = false;
            NetTestData.GetInstance().NetTestResult = null;

            // The gateway lookup pings each candidate, so this call can block for up to a second
            // for each gateway that is tried.
            string gwIp = NetworkService.GetService().GetGateway();
            Log.Info("net test NetTestStart serverip:"+ ip + ", gwIp: " + gwIp + ", serverPort: " + port);
            // Without a server ip and a non-zero port no test starts, and no completion callback
            // will follow.
            if (ip != String.Empty && port != 0)
            {
                WinXYSDK.ClientParamManaged param = new WinXYSDK.ClientParamManaged();
                param.serverIp = ip;
                param.serverPort = port;
                param.gwIp = gwIp;
                param.userId = (ulong)AccountService.GetService().UserDevice.id;
                // 2048 * 1024 gives 2,097,152. The upload and download rates below use 2048 *
                // 1000, which gives 2,048,000, and both use a packet size of 400.
                param.startBitrate = 2048 * 1024;
                param.uploadBitrate = 2048 * 1000;
                param.uploadPkgSize = 400;
                param.downloadBitrate = 2048 * 1000;
                param.downloadPkgSize = 400;
                param.isAutoDetect = true;
                param.isUdp = NetworkService.GetService().EnableNettoolUdp;
                mNNT.start(param);
            }
        }
        public void StopNetTest()
        {
            Log.Info("net test NetTestStop");

            // Stops the engine even when StartNetTest did not start a test.
            mNNT.stop();
        }
        /// <summary>
        /// Logs each receive and send detail entry only when both arrays are present, then forwards
        /// the result to subscribers even if it is null.
        /// </summary>
        public void oBwTestResult(BwTestResultManaged result)
        {
            Log.Info("net test oBwTestResult");
            if (result != null)
            {
                if (result.recvDetail != null && result.sendDetail != null)
                {
                    Log.Info("---net test result---: recvDetail.length: " + result.recvDetail.Length);
                    for (var i = 0; i < result.recvDetail.Length; i++)
                    {
                        Log.Info("---net test result--- recvDetail bandWidth: " + result.recvDetail[i].bandwidth
                            + ", setBandwidth: " + result.recvDetail[i].setBandwidth 
                            + ", jitter: " + result.recvDetail[i].jitter 
                            + ", lostRate: " + result.recvDetail[i].lostRate 
                            + ", missorder: " + result.recvDetail[i].missorder 
                            + ", pktNum: " + result.recvDetail[i].pktNum 
                            + ", rtt: " + result.recvDetail[i].rtt);
                    }
                    Log.Info("---net test result--- sendDetail.length: " + result.sendDetail.Length);
                    for (var i = 0; i < result.sendDetail.Length; i++)
                    {
                        Log.Info("---net test result---: sendDetail bandWidth: " + result.sendDetail[i].bandwidth
                            + ", setBandwidth: " + result.sendDetail[i].setBandwidth
                            + ", jitter: " + result.sendDetail[i].jitter
                            + ", lostRate: " + result.sendDetail[i].lostRate
                            + ", missorder: " + result.sendDetail[i].missorder
                            + ", pktNum: " + result.sendDetail[i].pktNum
                            + ", rtt: " + result.sendDetail[i].rtt);
                    }
                }
            }
            // Subscribers receive the SDK result object as it arrived.
            onNetTestResult?.Invoke(this, result);
        }
        public void onBwTestException(BwTestExceptionManaged exception)
        {
            Log.Info("net test onBwTestException");
            onNetTestException?.Invoke(this, exception);
        }
        public void onComplete()
        {
            Log.Info("net test onComplete");
            // A plain EventHandler is raised with null in place of EventArgs, so handlers must not
            // read the args.
            onNetTestCompleted?.Invoke(this, null);
        }
        /// <summary>
        /// The display, ping, stat and traceroute callbacks from here on are only logged; none of
        /// them raises an event.
        /// </summary>
        public void onDisplay(DisplayManaged display)
        {
            Log.Info("net test onDisplay");
        }
        public void onPingException(PingExceptionManaged exception)
        {
            Log.Info("net test onPingException");
        }
        public void onPingResult(PingResultManaged result)
        {
            Log.Info("net test onPingResult");
        }
        public void onStatInfo(StateInfoManaged stateInfo)
        {
            Log.Info("net test onStatInfo endpointId: "+ stateInfo.endpointId+ ", isSend: "+ stateInfo.isSend);
        }
        public void onTracerouteResult(TracerouteResultManaged result)
        {
            Log.Info("net test onTracerouteResult");
        }
        #endregion
    }
}
