/*
 * Wraps three REST calls: reporting device state, fetching base info, and fetching make-call base
 * info. Each call builds its URL from mUris and hands the request to HttpConnector with a handler.
 * The handler first turns the HTTP response into a RestAPIResults through
 * GetRestResponseStatusCode. When that result is NoError, it decodes the UTF-8 JSON body. It
 * always ends by reporting to mCallbacks, so callers get exactly one callback per completed
 * request.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using VellaLix.Utils.Common;
using log4net;
using VellaLix.Service.Types;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Static and shared by every RestAPI instance and by all parts of this partial class, so
        /// every REST log line goes to the same "RestAPI" logger.
        /// </summary>
        private static ILog log = LogManager.GetLogger("RestAPI");

        /// <summary>
        /// Sends stateMsg as the raw POST body, without re-serializing it. The request runs through
        /// postExecuteOnSecondThread, which is passed the delay along with the fixed argument 5.
        /// The reply is routed to handleSendDeviceStateResponse.
        /// </summary>
        public void sendDeviceState(string stateMsg, double delay = 0)
        {
            log.Info("<-- sendDeviceState -->: " + stateMsg);
            Uri urlWithQuery = mUris.getDeviceStateUrl();

            HttpPost request = new HttpPost(urlWithQuery);
            request.setData(stateMsg);
            HttpConnector.postExecuteOnSecondThread(request, handleSendDeviceStateResponse, 5, delay);
        }

        /// <summary>
        /// Passes only the mapped status to onRestDeviceStateResponse, without reading the response
        /// body.
        /// </summary>
        private void handleSendDeviceStateResponse(HttpResponse httpResponse)
        {
            RestAPIResults results = GetRestResponseStatusCode(httpResponse);
            log.Info("handleSendDeviceStateResponse result: " + results.ToString());
            mCallbacks.onRestDeviceStateResponse(results);
        }

        public void GetBaseInfo()
        {
            Uri url = mUris.GetBaseInfoUri();
            HttpGet request = new HttpGet(url);
            // The callback fires even when the request fails. In that case the flag keeps its
            // false default, so callers cannot tell a failed request from a server that reports no
            // virtual cell phone.
            HttpConnector.postExecute(request, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("GetBaseInfo result: {0}", result));
                bool isVirtualCellPhone = false;
                if (result == RestAPIResults.NoError)
                {
                    // The body is the BaseInfo object itself. The JSON is not wrapped in an
                    // envelope, unlike the make-call info below.
                    BaseInfo info = JsonUtil.toObject<BaseInfo>(Encoding.UTF8.GetString(response.Data));
                    if (info != null)
                    {
                        isVirtualCellPhone = info.virtualCellPhone;
                    }
                }

                mCallbacks.onRestBaseInfo(isVirtualCellPhone);
            }, 3, null, true);
        }

        public void GetMakeCallBaseInfo()
        {
            Uri url = mUris.GetMakeCallBaseInfoUri();
            HttpGet request = new HttpGet(url);
            // The result is forwarded alongside the info. On any failure the info is null, and the
            // result lets the callback tell why.
            HttpConnector.postExecute(request, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("GetMakeCallBaseInfo result:{0}", result));
                MakeCallBaseInfo info = null;
                if (result == RestAPIResults.NoError)
                {
                    // This body is wrapped in a RestBaseResult envelope, so the payload is taken
                    // from its data member. A NoError reply whose envelope fails to parse still
                    // yields a null info, with the result left as NoError.
                    RestBaseResult<MakeCallBaseInfo> data = JsonUtil.toObject<RestBaseResult<MakeCallBaseInfo>>(Encoding.UTF8.GetString(response.Data));
                    if (data != null)
                    {
                        info = data.data;
                    }
                }

                mCallbacks.onRestMakeCallBaseInfo(info, result);
            }, 3, null, true);
        }
    }
}
