/*
 * Fetches app-level settings over REST: the net tool server URL, and the custom configuration for
 * the device named by the provision passed in at construction.
 */
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.http;
using System;
using System.Reactive.Linq;
using VellaLix.Utils.Common;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AppRestAPI : RxRestAPI
    {
        /// <summary>
        /// 设备信息(包含sn deviceid 'productid') 整个服务只能有一套deviceid
        /// </summary>
        private Module.RestAPI.Provision mProvision = null;
        /// <summary>
        /// provision is stored without a null check; GetCustomConfig reads its deviceId, so a null
        /// provision fails only when that method is called.
        /// </summary>
        public AppRestAPI(RestUris uris,Module.RestAPI.Provision provision) : base(uris)
        {
            mProvision = provision;
        }

        /// <summary>
        /// get net tool server url
        /// </summary>
        public IObservable<RxHttpResult<NetToolServerResponse>> GetNetToolServer()
        {
            Log.Info("GetNetToolServer");
            Uri uri = uris.getNetToolServerUrl();
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<NetToolServerResponse>(request);
        }

        public IObservable<RxHttpResult<CustomConfigs>> GetCustomConfig()
        {
            Log.Info("<--get custom config -->");
            // The custom-config URI is keyed by the provision's deviceId.
            Uri uri = uris.getCustomConfigUri(mProvision.deviceId);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<CustomConfigs>(request);

        }


    }
}
