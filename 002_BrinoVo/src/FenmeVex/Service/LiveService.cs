/*
 * Holds live-broadcast query strings that other code sets on one process-wide instance, and builds
 * the live info page URL from them.
 */
using System;
using log4net;
using FenmeVex.ViewModel.Data;
using FenmeVex.View.Common;
using System.Runtime.Serialization.Json;
using VellaLix.Utils.Common;
using FenmeVex.View;
using FenmeVex.ViewModel;
using FenmeVex.View.Utils;
using VellaLix.Service;
using VellaLix.Module.Log;

namespace FenmeVex.Service
{
    public class LiveService
    {
        static readonly ILog Log = LogManager.GetLogger("LiveService");
        readonly static Lazy<LiveService> Lazy = new Lazy<LiveService>(() => new LiveService());

        public static LiveService GetService()
        {
            return Lazy.Value;
        }

        public string LiveInfoQuery { get; set; } = string.Empty;
        public string HostLiveQuery { get; set; } = string.Empty;
        public string NemoLiveId { get; set; } = string.Empty;
        public string LiveNumber { get; set; } = string.Empty;
        public string LiveAction { get; set; } = string.Empty;

        private LiveService()
        {
        }

        public string GetNemoLiveUrl()
        {
            // Returns the empty string when either the query or the configured liveInfoUrl
            // template is empty.
            if ((LiveInfoQuery.Length == 0) || (CallService.GetService().Html5Urls.liveInfoUrl.Length == 0))
            {
                return string.Empty;
            }

            // Random.Next excludes its upper bound, so the value lies in 1000..9998. It is joined
            // with the locale and the enterprise flag as extra query parameters, appended after
            // the template's {0} is filled with LiveInfoQuery.
            Random rd = new Random();
            int rm = rd.Next(1000, 9999);
            string key = string.Format("&random={0}&locale={1}&userInEnterprise={2}", rm, AppUtils.sH5Locale, AccountService.GetService().UserInEnterprise);

            return string.Format(CallService.GetService().Html5Urls.liveInfoUrl, LiveInfoQuery) + key;
        }

    }
}
