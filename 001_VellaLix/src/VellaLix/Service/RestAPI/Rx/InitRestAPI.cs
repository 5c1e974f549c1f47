/*
 * Issues start-up REST queries: third-party platform information returned as a raw string, and a
 * named default server configuration typed as ServerConfigResponse.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Utils.http;
using log4net;
using System;
using System.Reactive.Linq;
using VellaLix.Utils.Common;
using VellaLix.Utils;

namespace VellaLix.Service.RestAPI.Rx
{
    public class InitRestAPI : RxRestAPI
    {
        public InitRestAPI(RestUris uris) : base(uris)
        {
           
        }

        /// <summary>
        /// 获取生态sdk接入应用信息open id, app id, redirect url
        /// </summary>

        public IObservable<RxHttpResult<string>> GetThirdPlatform()
        {
            Uri uri = uris.getThirdPlatform();
            // The URI is logged through LogUtil.Base64Log, not as plain text;
            // GetStringResultObservable leaves the response body unparsed for the caller.
            Log.Info("GetThirdPlatform:" + LogUtil.Base64Log($"{uri}"));
            HttpRequest request = new HttpGet(uri);
            return GetStringResultObservable(request);
        }

        /*
        获取默认设备配置
        */
        public IObservable<RxHttpResult<ServerConfigResponse>> GetDefaultServerConfig(string ConfigName)
        {
            Log.Info("<--GetDefaultServerConfig--> ConfigName :" + ConfigName);
            // ConfigName is passed to uris.getDefaultServerConfig unchecked, after being logged as
            // plain text.
            Uri uri = uris.getDefaultServerConfig(ConfigName);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<ServerConfigResponse>(request);
        }
    }
}
