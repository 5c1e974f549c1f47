/*
 * Builds the HTTP(S) endpoint addresses the client uses to reach its cloud service. Each method
 * combines three parts. The host is usually mServer, but some methods use a host from the
 * downloaded ServerConfigResponse or one passed by the caller. The path comes from prefixes the
 * constructor fixes by device type. The query carries session values such as mSecureKey, userid,
 * deviceId and mCustomerKey. Callers must set the server address and ports first and fill the
 * public session fields and mServerCofig later, because every builder reads them at call time.
 * Most Uri results go through the private httpUri helpers, which add scheme, default port and
 * query; several methods instead return string templates with {0} or {1} placeholders for the
 * caller's string.Format.
 */
using System;
using System.Diagnostics;
using System.Text;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System.Web;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Reflection;
using System.Security.Cryptography;
using VellaLix.Utils;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// One instance per device type holds both the fixed path prefixes and the mutable session
    /// values. Most members only build URLs. The stateful ones are getLogin (may rewrite mServer),
    /// getDispatchUrl (writes into mServerCofig) and the lazily cached ServerAddress.
    /// </summary>
    public class RestUris
    {
        /// <summary>
        /// Logger named after the class's short name; only the two server-address setters write to
        /// it.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(RestUris).Name);
        /// <summary>
        /// Set to the same CSS v1 prefix in both constructor branches; read by GetMultiConfigUri
        /// and GetCheckIfHostUri.
        /// </summary>
        private readonly string mRestCssV1Prefix;
        public WinDeviceType mDeviceType;
        /// <summary>
        /// Host name compared with mServer in getVersion; on a match the version query goes to
        /// ServerManager's business host instead of mServer.
        /// </summary>
        private const string selrozaServer = "videocloud.selroza.cn";
        /// <summary>
        /// Latest call state handed in by UpdateCallInfo; read only by GenerateExtendMeettingQuery
        /// and null until the first update.
        /// </summary>
        private WinXYSDK.CallStateChangedInfoManaged mCallInfoManaged;
        /// <summary>
        /// Default port the four-argument httpUri inserts for http hosts that carry none; 0 until
        /// set through HttpPort or SetServerAddress.
        /// </summary>
        private int mHttpPort;
        /// <summary>
        /// Default port for https and scheme-less hosts without an explicit port; like mHttpPort it
        /// stays 0 until assigned, so it must be set before the first URI is built.
        /// </summary>
        private int mHttpsPort;
        /// <summary>
        /// Backing store of ServerAddress: built lazily from mServer and the ports, or replaced
        /// wholesale by SetServerAddress.
        /// </summary>
        private DBAddressInfo address;
        /// <summary>
        /// Base of the scheduled-meeting template; SDMeetingCalendarUrl holds the same value, so
        /// getScheduledMeetingUrl and getMyCalendarUrl produce identical strings.
        /// </summary>
        private const string SDMeetingScheduledMeetingUrl = "https://cdn.torrera.com/h5/CustomVersion/elmerixBigData/meetingSchedule/index.html";
        private const string SDMeetingCalendarUrl = "https://cdn.torrera.com/h5/CustomVersion/elmerixBigData/meetingSchedule/index.html";
        /// <summary>
        /// Fixed base of the contact page template returned by getContactUrl.
        /// </summary>
        private const string SDMeetingContactUrl = "https://cdn.torrera.com/h5/CustomVersion/elmerixBigData/nop/contact.html";

        /// <summary>
        /// Path prefixes assigned by the constructor. Each ends with '/', so builders append
        /// relative segments such as 'nemostatus' directly. The exception is mExternalPrefix, a
        /// complete path used as is by getInqEnterpriseUrl.
        /// </summary>
        private string mApiRestV1Prefix = string.Empty;
        private string mLoginPathPrefix = string.Empty;
        private string mPathPrefix = string.Empty;
        private string mPathPrefixV4 = string.Empty;
        private string mPathPrefixV1 = string.Empty;
        private string mPathPrefix_contact = string.Empty;
        private string mPathChargeV1 = string.Empty;
        private string mApiRestV3Prefix = string.Empty;
        private string mExternalPrefix = string.Empty;
        private string mPageV2Prefix = string.Empty;
        private string mAuthPrefix = string.Empty;
        /// <summary>
        /// Session values that callers fill after login. Builders read them when called, so a
        /// change shows up in the next URI built; ResetData clears only enterpriseId.
        /// </summary>
        public string enterpriseId = string.Empty;
        public string model = string.Empty;
        public long userid = 0L;
        public long deviceId = 0L;
        /// <summary>
        /// Software version captured once at construction; sent as the version parameter of the H5
        /// page templates.
        /// </summary>
        public string mH5Version = VersionUtil.getSoftwareVersion();
        /// <summary>
        /// Session key appended as securityKey to most queries; while it is empty the parameter is
        /// still sent, with an empty value.
        /// </summary>
        public string mSecureKey = "";
        /// <summary>
        /// Host used only by the PC_ASSISTANT branches of the network-test builders, together with
        /// mSdkSecurity as the key.
        /// </summary>
        public string AssistantPublicServer = string.Empty;
        public string mSdkSecurity = string.Empty;
        /// <summary>
        /// Supplies alternate hosts (access, log, VOD, AI, content source) and H5 page bases. Null
        /// until assigned; most builders that depend on it return null or an empty string in that
        /// state.
        /// </summary>
        public ServerConfigResponse mServerCofig = null;
        /// <summary>
        /// Host for most REST calls. It may be a bare host, host:port or a full scheme URL, since
        /// httpUri handles each form. getLogin can overwrite it for dispatcher clients.
        /// </summary>
        private string mServer = string.Empty;
        /// <summary>
        /// Written only by SetServerAddress; SetDomainServerAddress leaves it unchanged.
        /// </summary>
        public string mDomainServer = string.Empty;
        private string mConfigPrefix = string.Empty;
        /// <summary>
        /// Serial read from the system once per instance; sent by GetLoginQRInfo and
        /// GetLoginQRcodeStatus.
        /// </summary>
        private string deviceSN = SysInfoUtil.getSystemSerial();
        /// <summary>
        /// Token read by GetLoginQRcodeStatus at call time, so it must hold the current token
        /// before the status check.
        /// </summary>
        public string QRloginToken = "";
        /// <summary>
        /// Set by SetCustomerKey and sent as customizedkey by the login, logout, version,
        /// verification, registration and page builders.
        /// </summary>
        private string mCustomerKey = "";
        /// <summary>
        /// Suffix appended verbatim to many queries. It starts with '&amp;' so it joins the
        /// preceding parameters; for example 'securityKey=K' becomes
        /// 'securityKey=K&amp;deviceType=5'.
        /// </summary>
        private string mUrlDeviceType = "";
        /// <summary>
        /// Custom login state written together by SetLoginPath and read by isRalvozoNetTest and
        /// isRalvozoLogin.
        /// </summary>
        private string mReplaceLoginPath = string.Empty;
        private string mLoginToken = string.Empty;
        private bool withMcuDetect = false;

        /// <summary>
        /// Default port for http hosts; see mHttpPort.
        /// </summary>
        public int HttpPort
        {
            get { return mHttpPort; }
            set { mHttpPort = value; }
        }

        /// <summary>
        /// Default port for https and scheme-less hosts; see mHttpsPort.
        /// </summary>
        public int HttpsPort
        {
            get { return mHttpsPort; }
            set { mHttpsPort = value; }
        }

        /// <summary>
        /// Returns "private" when the software version string starts with "10" and "public"
        /// otherwise; a version beginning "10.1" gives private, one beginning "9" gives public.
        /// </summary>
        private string Cloudsoftversion
        {
            get { return VersionUtil.getSoftwareVersion().StartsWith("10") ? "private" : "public"; }
        }

        /// <summary>
        /// Stores the call info that GenerateExtendMeettingQuery reads. The hand-up, hand-down,
        /// mute and education clear-hands URIs reflect this call until the next update.
        /// </summary>
        public void UpdateCallInfo(WinXYSDK.CallStateChangedInfoManaged callInfo)
        {
            mCallInfoManaged = callInfo;
        }

        /// <summary>
        /// The two branches differ only in mLoginPathPrefix (a bruce path vs the en path) and the
        /// device type suffix (7 vs 5); every other prefix is identical.
        /// </summary>
        public RestUris(WinDeviceType deviceType)
        {
            mDeviceType = deviceType;

            if (deviceType == WinDeviceType.BRUCE)
            {
                mApiRestV1Prefix = "/api/rest/v1/";
                mLoginPathPrefix = "/api/rest/v3/bruce/";
                mConfigPrefix = "/api/rest/v3/nemo/";
                mPathPrefix = "/api/rest/v3/en/";
                mPathPrefixV4 = "/api/rest/v4/en/";
                mPathPrefixV1 = "/api/rest/v1/en/";
                // Same number deviceType() returns for BRUCE, so BRUCE queries carry deviceType=7
                // unless setUrlDeviceType replaces the suffix.
                this.mUrlDeviceType = "&deviceType=7";
                mPathPrefix_contact = "/api/rest/v6/";
                mPathChargeV1 = "/api/rest/v1/charge/ent-to-user/";
                mApiRestV3Prefix = "/api/rest/v3/";
                mPageV2Prefix = "/page/api/rest/v2/";
                mAuthPrefix = "/api/rest/iauth/v5/en/";
                mExternalPrefix = "/api/rest/external/v1/en/exbuffet/device/enterpriseInfo";
                mRestCssV1Prefix = "/api/rest/css/v1/";
            }
            else
            {
                mApiRestV1Prefix = "/api/rest/v1/";
                mLoginPathPrefix = "/api/rest/v3/en/";
                mConfigPrefix = "/api/rest/v3/nemo/";
                mPathPrefix = "/api/rest/v3/en/";
                mPathPrefixV4 = "/api/rest/v4/en/";
                mPathPrefixV1 = "/api/rest/v1/en/";
                this.mUrlDeviceType = "&deviceType=5";
                mPathPrefix_contact = "/api/rest/v6/";
                mPathChargeV1 = "/api/rest/v1/charge/ent-to-user/";
                mApiRestV3Prefix = "/api/rest/v3/";
                mPageV2Prefix = "/page/api/rest/v2/";
                mAuthPrefix = "/api/rest/iauth/v5/en/";
                mExternalPrefix = "/api/rest/external/v1/en/exbuffet/device/enterpriseInfo";
                mRestCssV1Prefix = "/api/rest/css/v1/";
            }
        }

        /// <summary>
        /// Clears only enterpriseId; userid, deviceId, mSecureKey, mCustomerKey and mServerCofig
        /// keep their values.
        /// </summary>
        public void ResetData()
        {
            enterpriseId = string.Empty;
        }

        /// <summary>
        /// Replaces the whole suffix, so the argument must bring its own leading '&amp;' and
        /// parameter name, as in '&amp;deviceType=5'; deviceType() is not affected.
        /// </summary>
        public void setUrlDeviceType(string deviceType)
        {
            mUrlDeviceType = deviceType;
        }

        /// <summary>
        /// Derives the number from mDeviceType alone: BRUCE gives 7, every other type 5, whatever
        /// setUrlDeviceType stored.
        /// </summary>
        public int deviceType()
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return 7;
            }

            return 5;
        }

        private Uri httpUri(string host, string path, string query, string fragment)
        {
            var uriString = string.Empty;

            // Scheme detection only looks for '//'. A host written as 'srv:9000' without a scheme
            // takes this branch and keeps its own port.
            if (host.IndexOf("//") == -1) // no scheme
            {
                // Any ':' is taken as an explicit port, and the host is then used unchanged.
                if (host.IndexOf(":") == -1) //default add port
                {
                    host = host + ":" + mHttpsPort.ToString();
                }
                uriString = "https://" + host + path;
            }
            else
            {
                var hStartIndex = host.IndexOf("//");
                // Host and path are joined before parsing, so a path that already holds '?...'
                // stays part of the parsed address.
                var builder = new UriBuilder(host + path);

                if (host.IndexOf(":",hStartIndex) == -1)
                {
                    switch (builder.Scheme)
                    {
                        case "https":
                            {
                                builder.Port = mHttpsPort;
                            }
                            break;                       
                        case "http":
                            {
                                builder.Port = mHttpPort;
                            }
                            break;                        
                    }
                }

                uriString = builder.Uri.ToString();
            }
            // Null and empty both mean no query. Many callers build their query inside the path
            // and pass '' here. When a query is given and the path already has '?', it is joined
            // with '&': path 'x?a=1' plus query 'b=2' gives 'x?a=1&b=2'.
            if (null != query && query != "")
            {
                if (uriString.Contains("?"))
                {
                    uriString = uriString + "&" + query;
                }
                else
                {
                    uriString = uriString + "?" + query;
                }
            }
            return ResourceHelper.CreateUri(uriString);
        }

        private Uri httpUri(string host, string path, string query)
        {
            var uriString = string.Empty;

            if (host.IndexOf("//") == -1) // no scheme
            {
                uriString = "https://" + host + path;
            }
            else
            {
                uriString = host + path;
            }
            if (null != query && query != "")
            {
                if (uriString.Contains("?"))
                {
                    uriString = uriString + "&" + query;
                }
                else
                {
                    uriString = uriString + "?" + query;
                }
            }
            return ResourceHelper.CreateUri(uriString);
        }

        #region server config and address methods
        /// <summary>
        /// use for local mode
        /// </summary>
        /// <param name="info"></param>
        public void SetServerAddress(DBAddressInfo info)
        {
            // Logs the whole DBAddressInfo serialized to JSON before applying it.
            log.Info("SetServerAddress : " + JsonUtil.toJson(info));
            // Both mServer and mDomainServer take the address; a later SetDomainServerAddress
            // changes only mServer.
            this.mServer = info.mServerAddress;
            this.mDomainServer = info.mServerAddress;
            this.mHttpPort = info.mHttpPort;
            this.mHttpsPort = info.mHttpsPort;
            // Stores the same object in the ServerAddress cache, so the getter's lazy default is
            // not built after this call.
            this.ServerAddress = info;
        }

        public void SetDomainServerAddress(string addr)
        {
            // Redirects later URIs to addr. It leaves the ports, mDomainServer and the cached
            // ServerAddress unchanged.
            log.Info("SetDomainServerAddress : " + addr);
            this.mServer = addr;
        }

        /*clients can use this method for a quick check broker configurations */
        public DBAddressInfo ServerAddress
        {
            get
            {
                // Built on first read from the current mServer and ports, then cached. A later
                // SetDomainServerAddress or port change is not reflected until a new value is
                // assigned; assigning null makes the next read rebuild it.
                if (address == null)
                {
                    address = new DBAddressInfo { mServerAddress = mServer, mHttpPort = mHttpPort, mHttpsPort = mHttpsPort };
                }


                return address;
            }
            set
            {
                address = value;
            }
        }
        #endregion

        public void SetCustomerKey(String customerKey)
        {
            // Stored as given; every builder that sends customizedkey reads it at call time.
            mCustomerKey = customerKey;
        }

        #region server unique methods
        public Uri getPushServerUri(string sigVersion = "")
        {
            // Uses the config's access server as is, adding no scheme or port. For example, key K,
            // empty sigVersion, userid 42 and the non-BRUCE suffix give
            // '<accessServer>/websocket/message?securityKey=K&sigver=&userId=42&deviceType=5'.
            if (mServerCofig == null)
            {
                return null;
            }
            var queryString = string.Format("securityKey={0}&sigver={1}&userId={2}",
                mSecureKey, sigVersion, userid) + mUrlDeviceType;
            var fullUrl = mServerCofig.accessServer + "/websocket/message?" + queryString;
            return ResourceHelper.CreateUri(fullUrl);
        }

        public Uri getWaitActivate(string deviceSn)
        {
            // Same websocket endpoint as getPushServerUri, but identified only by the device
            // serial: no key, user or device type suffix.
            if (mServerCofig == null)
                return null;
            var queryString = string.Format("deviceSn={0}", deviceSn);
            var fullUrl = mServerCofig.accessServer + "/websocket/message?" + queryString;
            return ResourceHelper.CreateUri(fullUrl);
        }

        public Uri getDeviceConfigUri(long deviceId)
        {
            // For deviceId 12 the path is mPathPrefix + 'device/12/configs', followed by
            // securityKey and the device type suffix.
            var uri = string.Format(mPathPrefix + "device/{0}/configs", deviceId);
            var query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, uri, query, null);
        }

        public Uri getUICustomization(long deviceId)
        {
            var uri = string.Format(mPathPrefix + "devices/{0}/uicustomization", deviceId);
            var query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, uri, query, null);
        }

        public Uri getCustomConfigUri(long deviceId)
        {
            // Sends customizedkey from mCustomerKey instead of securityKey, plus the device type
            // suffix.
            var uri = string.Format(mPathPrefix + "clientcustomization", deviceId);
            var query = string.Format("customizedkey={0}", mCustomerKey) + mUrlDeviceType;
            return httpUri(mServer, uri, query, null);
        }

        public Uri getUserObserverPermission(long deviceId, long userId)
        {
            // Device and user ids both go in the path; the query carries only the key, without the
            // device type suffix.
            var uri = string.Format(mPathPrefix + "nemo/{0}/user/{1}/config", deviceId, userId);
            var syncQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, uri, syncQuery, null);
        }

        public Uri GetUploadProfilePicture()
        {
            // The userid field supplies the path segment; only the key goes in the query.
            var uri = string.Format("{0}profilePicture/{1}", mPathPrefix, userid);
            var syncQuery = "securityKey=" + mSecureKey;
            return httpUri(mServer, uri, syncQuery, null);
        }
        public Uri getUpdateNemoStatus()
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "nemostatus", query, null);
        }

        public Uri getNemoNumber()
        {
            // Reads the deviceId field. The query spells out deviceType=7 itself instead of
            // appending mUrlDeviceType.
            var query = string.Format("securityKey={0}&deviceType=7", mSecureKey);
            var uriStr = string.Format(mPathPrefix + "device/{0}/nemo_number", deviceId);
            return httpUri(mServer, uriStr, query, null);
        }
        public Uri getUnbind(long deviceId, string deviceSn)
        {
            var query = string.Format("deviceSn={0}&&securityKey={1}", deviceSn, mSecureKey);
            // The path segment is filled from the userid field, and the serial and key go in the
            // query.
            var uri = string.Format(mPathPrefix + "nemo/{0}/unbindItself", userid);
            return httpUri(mServer, uri, query, null);
        }
        public Uri getCommonConfig()
        {
            var query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "getServerConfig", query, null);
        }
        public Uri getUserConfig()
        {
            // The three clientConfg endpoints use an absolute path that does not depend on device
            // type. This one is user scope, keyed by userid and the session key.
            var query = string.Format("userId={0}&securityKey={1}", userid, mSecureKey) + mUrlDeviceType;

            return httpUri(mServer, "/api/rest/clientConfg/v3/getUserServerConfig", query, null);
        }
        public Uri getDefaultServerConfig(string configName)
        {
            // Default scope: only the configuration name is sent, with no key or device type.
            var query = "configName=" + configName;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getDefaultServerConfig", query, null);
        }
        public Uri getNemoRoomConfig()
        {
            // Device scope: deviceId, key and the device type suffix.
            var query = string.Format("deviceId={0}&securityKey={1}", deviceId, mSecureKey) + mUrlDeviceType;

            return httpUri(mServer, "/api/rest/clientConfg/v3/getDeviceServerConfig", query, null);
        }
        public Uri getAnonymousLoginUrl()
        {
            return httpUri(mServer, mPathPrefix + "anonymous/login", null, null);
        }
        public Uri getWXworkIAuthLoginUrl()
        {
            return httpUri(mServer, "/api/rest/iauth/v1/en/login", null, null);
        }
        public Uri getLogin()
        {
            // Chooses the login endpoint by device type: BRUCE uses loginv2 under its own
            // mLoginPathPrefix, and DISPATCHER_CLIENT uses loginwithauth. PC_ASSISTANT uses the
            // education login. PC_CLIENT and all other types use the iauth v5 login with
            // customizedkey.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return httpUri(mServer, mLoginPathPrefix + "loginv2", null, null);
            }
            else if (mDeviceType == WinDeviceType.DISPATCHER_CLIENT)
            {
                // For dispatcher clients two specific hosts are swapped for a third. The
                // assignment writes mServer itself, so every later URI from this instance also
                // goes to the replacement host.
                if (mServer == "zone.torrera.com" || mServer == "dev.torrera.com")
                {
                    mServer = "cloud.torrera.com";
                }
                return httpUri(mServer, "/api/rest/v3/en/loginwithauth", null, null);
            }
            else if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                return httpUri(mServer, "/api/rest/v1/education/login", null, null);
            }
            else if (mDeviceType == WinDeviceType.PC_CLIENT) {
                return httpUri(mServer, "/api/rest/iauth/v5/en/login", "customizedkey=" + mCustomerKey, null);
            }
            return httpUri(mServer, "/api/rest/iauth/v5/en/login", "customizedkey=" + mCustomerKey, null);
        }
        public Uri getDefaultSite(string callUrl)
        {
            // The call URL rides in the query next to the key.
            var path = mPathPrefix + "auto/netToolServer";
            var query = "securityKey=" + mSecureKey + "&callUrl=" + callUrl;
            return httpUri(mServer, path, query, null);
        }
        public Uri getcloudMeetingNum(string meetingNum)
        {
            var path = mPathPrefix + "buffet/room/cloudMeetingNum";
            var query = "meetingNum=" + meetingNum + "&securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }
        public Uri getCloudMeetingResource(string meetingnumber)
        {
            // Sends no key; the meeting number is a path segment, so number 123 gives
            // '/api/rest/v1/charge/ent-to-user/123/resource/session' on mServer.
            string path = mPathChargeV1 + meetingnumber + "/resource/session";
            return httpUri(mServer, path, null, null);
        }
        
        public Uri getSlienceSignFinishUrl(string checkInId, string deviceId)
        {
            // Check-in and device ids are sent as plain query values; no session key is added.
            string path = mPathPrefixV1 + "/vote/sign/faceScanEnd";
            string query = "checkInId=" + checkInId + "&deviceId=" + deviceId;
            return httpUri(mServer, path, query, null);
        }

        public Uri getSoftSignUri()
        {
			// Passing "" as query means httpUri appends nothing.
			string path = mPathPrefixV1 + "vote/sign";
			return httpUri(mServer, path, "", null);
		}

        public Uri getBruceTouchLogin()
        {
            // Fixed BRUCE soft-login path, independent of mLoginPathPrefix.
            return httpUri(mServer, "/api/rest/v3/bruce/soft/login", null, null);
        }

        public Uri getBruceTouchLicenseActive()
        {
            // Fixed BRUCE soft-activation path; no key.
            return httpUri(mServer, "/api/rest/v3/bruce/soft/activation", null, null);
        }

        public Uri getVoteCallbackUrl(int busiType, string action)
        {
            // The query puts mUrlDeviceType right after the version, and the suffix's own '&'
            // separates them. Version V, suffix '&deviceType=5', type 2 and action 'a' give
            // 'version=V&deviceType=5&businessType=2&action=a'. The three-argument httpUri adds no
            // default port.
            return httpUri(mServer, "/api/rest/vote/v1/business/dataCallback",
                string.Format("version={0}{1}&businessType={2}&action={3}",
                VersionUtil.getSoftwareVersion(),
                mUrlDeviceType, busiType, action));
        }
        
        public Uri GetNemoRoomDeviceInfo(string id)
        {
            // Absolute v3 en path used for every device type, with the room id appended directly.
            return httpUri(mServer, "/api/rest/v3/en/nemo/" + id, "securityKey=" + mSecureKey, null);
        }
        #endregion
        #region server user methods
        public Uri getLogout()
        {
            // userid becomes the path segment; both the session key and customizedkey are sent.
            string path = string.Format(mPathPrefix + "{0}/logout", userid);
            string query = string.Format("securityKey={0}&customizedkey={1}", mSecureKey, mCustomerKey);
            return httpUri(mServer, path, query, null);
        }
        public Uri getDevicesList()
        {
            var queryStr = string.Empty;
            // Lists the user's devices with the session key and device type suffix.
            queryStr = queryStr = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            var uristr = string.Format(mPathPrefix + "user/{0}/nemos", userid.ToString());
            return httpUri(mServer, uristr, queryStr, null);
        }
        public Uri getCloudMettingRoomsList(int uid = -1)
        {
            // PC_CLIENT alone adds all=true after the device type suffix.
            var query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType +
                (mDeviceType == WinDeviceType.PC_CLIENT ? "&all=true" : string.Empty);
            // uid -1, the default, means the session's userid; any other value, including 0, is
            // used as given.
            var path = string.Format(mPathPrefix + "user/{0}/cloudMeetingRooms", (uid == -1 ? userid.ToString() : uid.ToString()));
            return httpUri(mServer, path, query, null);
        }
        public Uri getCloudMettingRoomConfig(string number)
        {
            // The room number is a path segment under cloudMeetingRooms/number.
            var query = string.Format("securityKey={0}", mSecureKey);
            var path = string.Format(mPathPrefix + "cloudMeetingRooms/number/{0}", number);
            return httpUri(mServer, path, query, null);
        }

        public Uri getRemoteBindCode(string deviceSn)
        {
            // Identified by serial only; no session key.
            var query = string.Format("deviceSn={0}", deviceSn);
            return httpUri(mServer, mPathPrefix + "bindCode", query, null);
        }

        public Uri getCycleCallNotification()
        {
            // userid is the path segment under circleofnemo.
            var query = string.Format("securityKey={0}", mSecureKey);
            var uri = string.Format(mPathPrefix + "circleofnemo/{0}/callNotification", userid);
            return httpUri(mServer, uri, query, null);
        }
        public Uri getCircleOfNemo(string nemoId)
        {
            // The nemo id given by the caller is the path segment.
            var uriStr = string.Format(mPathPrefix + "circleofnemo/{0}", nemoId);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, uriStr, query, null);
        }
        public Uri getErrorCodeUrl()
        {
            // Absolute css errorCode path, the same for every device type.
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/css/errorCode", query, null);
        }
        public Uri getCustomizedFeatures()
        {
            // Uses the nemo config prefix with deviceId and sends the software version as
            // softVersion.
            var path = string.Format(mConfigPrefix + "{0}/customizedfeatures", deviceId);
            var query = string.Format("securityKey={0}&softVersion={1}", mSecureKey, VersionUtil.getSoftwareVersion());
            return httpUri(mServer, path, query, null);
        }
        public Uri getPortExpire(string deviceSN)
        {
            // The serial is a path segment under the v1 bill prefix.
            var path = string.Format(mPathPrefixV1 + "bill/device/{0}/access/left-time", deviceSN);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query, null);
        }
        public Uri getFeatureProvision()
        {
            // Sends the software version, a fixed hardware version, the model field and the fixed
            // os value 'Windows', plus the device type suffix. model is empty unless a caller set
            // it.
            var path = string.Format(mConfigPrefix + "{0}/nemoconfig", deviceId);
            var query = string.Format("securityKey={0}&softVersion={1}&hardVersion={2}&model={3}&os={4}",
                mSecureKey, VersionUtil.getSoftwareVersion(), "1.0.1", model, "Windows") + mUrlDeviceType;
            return httpUri(mServer, path, query, null);
        }
        public Uri getAiUserInfo()
        {
            // The host is mServerCofig.matrixApplicationServer, so mServerCofig must be assigned
            // before this call; no key is sent.
            var path = "/ai/face/user-info";
            return httpUri(mServerCofig.matrixApplicationServer, path, null, null);
        }
        public Uri getAiUserProfile(int uid)
        {
            // The query is written into the path and the query argument is null. httpUri keeps it
            // because host and path are joined before parsing. Needs mServerCofig like
            // getAiUserInfo.
            var path = string.Format("/ai/face/v2/tourUserDetail?userId={0}&securityKey={1}", uid, mSecureKey);
            return httpUri(mServerCofig.matrixApplicationServer, path, null, null);
        }

        public Uri getDebugLogUpload()
        {
            // Returns null before the config exists; otherwise it targets the log server.
            if (mServerCofig == null)
                return null;
            var query = "securityKey=" + mSecureKey;
            var host = mServerCofig.logServer;
            // Goes through the three-argument httpUri, so the log server's own port, if any, is
            // kept and none is added.
            return httpUri(host, mPathPrefix + "debugLogUpload", query);
        }
        public Uri GetStandardLogUri()
        {
            if (mServerCofig == null)
                return null;
            var query = "securityKey=" + mSecureKey;
            var host = mServerCofig.logServer;
            // Unlike getDebugLogUpload, uses the four-argument httpUri, so a log server host
            // without a port gets the default port for its scheme.
            return httpUri(host, mApiRestV1Prefix + "log/standardLog", query, null);
        }

        public Uri getAlbumOfNemo()
        {
            // userid is the path segment of the album record list.
            var path = string.Format(mPathPrefix + "album/records/{0}", userid);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        public Uri getVodMetadataOfNemo()
        {
            // userid is the path segment of the favorites list.
            var path = string.Format(mPathPrefix + "favorites/{0}", userid);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        public Uri getAlbumItem(string item_key)
        {
            // The caller's item key is the path segment.
            var path = string.Format(mPathPrefix + "albumitem/{0}", item_key);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        public Uri getRealtimePicture()
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            // Fixed nemoPicture path with the session key.
            return httpUri(mServer, mPathPrefix + "nemoPicture", query, null);
        }

        public Uri getCrashUpload()
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            // Prefers the config's log server, joined by plain concatenation without port
            // handling. Without config it falls back to mServer through httpUri and its
            // default-port rule.
            if (mServerCofig != null)
            {
                var fullUrl = mServerCofig.logServer + mPathPrefix + "crashLogUpload?" + query;
                return ResourceHelper.CreateUri(fullUrl);
            }
            return httpUri(mServer, mPathPrefix + "crashLogUpload", query, null);
        }

        public Uri getUploadRecordingFile()
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            // Same fallback pattern as getCrashUpload, using the config's vodUpload host.
            if (mServerCofig != null)
            {
                var fullUrl = mServerCofig.vodUpload + mPathPrefix + "upload?" + query;
                return ResourceHelper.CreateUri(fullUrl);
            }
            return httpUri(mServer, mPathPrefix + "upload", query, null);
        }

        public Uri getAIFeatureUploadUri()
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            // Same fallback pattern, using the config's aiUpload host and a fixed ai v2 path.
            if (mServerCofig != null)
            {
                var fullUrl = mServerCofig.aiUpload + "/ai/v2/upload?" + query;
                return ResourceHelper.CreateUri(fullUrl);
            }
            return httpUri(mServer, "/ai/v2/upload", query, null);
        }

        public String getDebuglogServer()
        {
            // Returns "" when no config exists, unlike getAlbumClearUriPrefix, which returns null.
            if (mServerCofig != null)
            {
                return mServerCofig.logServer;
            }
            return "";
        }
        public string getAlbumClearUriPrefix()
        {
            // Returns null when no config exists.
            if (mServerCofig != null)
            {
                return mServerCofig.albumServerClearPrefix;
            }
            return null;
        }

        public Uri getVersion(string platform, string queryStr)
        {
            // BRUCE sends the caller's serial as sn. Other types send customizedkey. Non-BRUCE
            // requests also send enterpriseId unless mServer matches selrozaServer; in that case
            // the request goes to ServerManager's business host and omits enterpriseId.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&sn=" + queryStr, null);
            }
            else
            {
                if (mServer.Equals(selrozaServer))
                {
                    return httpUri(ServerManager.GetManager().GetBusinessHost(), "/api/rest/version", "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey, null);

                }
                else
                {
                    return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey + "&enterpriseId=" + enterpriseId, null);
                }
            }
        }

        public Uri getScheduledEvents(Int64 startTime, int queryDays)
        {
            // Absolute v1 path; startTime and queryDays are formatted into the query as given.
            return httpUri(mServer, "/api/rest/v1/scheduledevents/getEventsByDay", string.Format("securityKey={0}&startTime={1}&queryDays={2}", mSecureKey, startTime, queryDays), null);
        }

        public Uri getVodThumbnailUri(string fileName, Int64 fileId, string secureKey)
        {
            // Uses the secureKey argument, not mSecureKey.
            var query = string.Format("fileName={0}&fileId={1}&securityKey={2}", fileName, fileId, secureKey);
            return httpUri(mServer, mPathPrefix + "thumbnail", query, null);
        }
        public Uri getVodPlayUrl(string cryptoKey, Int64 fid)
        {
            // Returns null before the config exists; the play link is concatenated onto the
            // config's vodBrokerHost with no port handling.
            if (mServerCofig == null)
                return null;
            var query = string.Format("fid={0}&cryptoKey={1}&securityKey={2}", fid, cryptoKey, mSecureKey);
            return ResourceHelper.CreateUri(mServerCofig.vodBrokerHost + "/vod/v3/en/play.link?" + query);
        }

        public Uri getPhoneAreaCode(string province, string city)
        {
            // Province and city are sent as base64 of their UTF-8 bytes rather than as plain text.
            string provinceEncode = null;
            try
            {
                // A null name makes GetBytes throw. The catch prints to the console, and the name
                // is then sent as an empty value.
                provinceEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(province));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Console.Write(e.StackTrace);
            }
            if (provinceEncode != null)
            {
                // Only '+' and '=' are percent-encoded; for example "ab" encodes to "YWI=" and is
                // sent as "YWI%3d", while '/' is left as is.
                provinceEncode = provinceEncode.Replace("+", "%2B");
                provinceEncode = provinceEncode.Replace("=", "%3d");
            }
            else
            {
                provinceEncode = "";
            }
            string cityEncode = null;
            try
            {
                // City follows the same path as province: a null city ends up as an empty
                // cityname.
                cityEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(city));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Console.Write(e.StackTrace);
            }
            if (cityEncode != null)
            {
                cityEncode = cityEncode.Replace("+", "%2B");
                cityEncode = cityEncode.Replace("=", "%3d");
            }
            else
            {
                cityEncode = "";
            }
            var query = string.Format("securityKey={0}&provincename={1}&cityname={2}", mSecureKey, provinceEncode, cityEncode);
            return httpUri(mServer, mPathPrefix + "cityinfo/areacode", query, null);
        }
        public Uri getPhoneAvailableTime()
        {
            // Fixed pstn path with the session key.
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "pstn/availabletime", query, null);
        }

        #endregion

        #region nemo unique methods
        public Uri getNemoInfo(string nemoNumber)
        {
            // The nemo number is a path segment.
            var uri = string.Format(mPathPrefix + "nemo_number/{0}", nemoNumber);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, uri, query, null);
        }

        public Uri getContactInfo(string phoneNumber)
        {
            // The variable named uri holds the query string: the phone number and the key.
            var uri = string.Format("phone={0}&securityKey={1}", phoneNumber, mSecureKey);
            return httpUri(mServer, mPathPrefix + "users/query", uri, null);
        }

        public Uri getAnonymousCallUriInfo(string shareCode)
        {
            // The share code is a path segment; the device type suffix follows the key.
            var query = string.Format("securityKey={0}", mSecureKey)+ mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "meetingrooms/" + shareCode + "/callUrlInfo", query, null);
        }

        public Uri getIncomingCallUriInfo(string callUrl)
        {
            // Uses the v4 prefix and also sends version=v4 explicitly, with the device type
            // suffix.
            var query = string.Format("securityKey={0}&callUrl={1}&version=v4", mSecureKey, callUrl) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", query, null);
        }

        public Uri getCallUriInfoWithUserId(string UserId)
        {
            var query = string.Format("securityKey={0}", mSecureKey);
            var path = mPathPrefix + "user/" + UserId + "/meetingroom/callurl";
            return httpUri(mServer, path, query, null);
        }
        public Uri getCallUriInfo(string inputNumber, string areaCode)
        {
            // No device type suffix here, unlike getSDKCallUriInfo, which calls a different
            // endpoint with the same parameters.
            var query = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4",
                mSecureKey, inputNumber, areaCode);
            return httpUri(mServer, mPathPrefixV4 + "callUrlInfoV2", query, null);
        }

        public Uri getSDKCallUriInfo(string inputNumber, string areaCode)
        {
            // Same parameters as getCallUriInfo plus the suffix, on the v3 sdk path.
            var query = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", 
                mSecureKey, inputNumber, areaCode) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "sdk/callUrlInfo", query, null);
        }

        public Uri getRemoteUriInfo(string uri)
        {
            // Same endpoint as getIncomingCallUriInfo, but without version=v4 or the device type
            // suffix.
            var query = string.Format("securityKey={0}&callUrl={1}", mSecureKey, uri);
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", query, null);
        }
        public Uri getSemanticsUnderstandUri()
        {
            // Returns null before the config exists; the fixed semantics path is appended to the
            // config's semanticServer.
            if (mServerCofig == null)
                return null;
            return ResourceHelper.CreateUri(mServerCofig.semanticServer + "/semantics/rest/v1/understand");
        }
        public Uri getContentSourceQueryUri()
        {
            // Both content-source builders use the config's contentSourceServer and return null
            // without config.
            if (mServerCofig == null)
                return null;
            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/query");
        }
        public Uri getContentSourceQuerySizeUri()
        {
            if (mServerCofig == null)
                return null;
            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/querySize");
        }
        public Uri getEnterpriseMode(string deviceSN)
        {
            // Identified only by serial, with no key, on an absolute path.
            var query = string.Format("nemoSN={0}", deviceSN);
            return httpUri(mServer, "/api/rest/enterprisenemos", query, null);
        }
        public Uri getNemoUseMode(string deviceSN, string profileId)
        {
            // The serial is the path segment; profileId and key go in the query.
            var path = string.Format(mPathPrefix + "enterprisenemos/{0}", deviceSN);
            var query = string.Format("profileId={0}&securityKey={1}", profileId, mSecureKey);
            return httpUri(mServer, path, query, null);
        }
        public Uri getValidatePwd()
        {
            // BRUCE adds deviceType=7 explicitly; other types send only the key, without the
            // device type suffix.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var query = string.Format("securityKey={0}&deviceType={1}", mSecureKey, "7");
                return httpUri(mServer, mPathPrefix + "cloudmeeting/validation", query, null);
            }
            var query1 = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "cloudmeeting/validation", query1, null);
        }

        /// <summary>
        /// Returns extra query parameters, each starting with '&amp;', taken from the last
        /// UpdateCallInfo. For example, commonStr {"mpvc":"1"} and vcnumber "900" give
        /// "&amp;mpvc=1&amp;conferenceNo=900". With no call info the result is empty.
        /// </summary>
        private string GenerateExtendMeettingQuery()
        {
            var extendQuery = string.Empty;
            var mpvc = "";
            var conferenceNo = "";
            if (mCallInfoManaged != null)
            {
                // commonStr is parsed as a flat JSON object of string values. A null result or a
                // missing 'mpvc' key leaves that parameter out.
                var commonInfo = JsonUtil.toObject<Dictionary<string, string>>(mCallInfoManaged.commonStr);
                if (commonInfo != null && commonInfo.ContainsKey("mpvc"))
                {
                    mpvc = commonInfo["mpvc"];
                    extendQuery = extendQuery + "&mpvc=" + mpvc;
                }
                // conferenceNo is added only when vcnumber is non-empty.
                if (!string.IsNullOrEmpty(mCallInfoManaged.vcnumber))
                {
                    conferenceNo = mCallInfoManaged.vcnumber;
                    extendQuery = extendQuery + "&conferenceNo=" + conferenceNo;
                }
            }
            return extendQuery;
        }

        public string getMeetingControlUrl()
        {
            // Returns a format string, not a finished address: {0} takes the conference number and
            // {1} the meeting id through the caller's string.Format. Returns an empty string when
            // the config or its meetingControl is missing or empty.
            if (mServerCofig != null && mServerCofig.meetingControl != null && mServerCofig.meetingControl.Length > 0)
            {
                string url = null;

                var query = string.Format(
                "version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                url = mServerCofig.meetingControl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + query;
                return url;
            }
            return string.Empty;
        }

        public string getParticipantControlUrl()
        {
            // Same template shape as getMeetingControlUrl, on the configured members page.
            if (mServerCofig != null && mServerCofig.meetingControlMemebersUrl != null && mServerCofig.meetingControlMemebersUrl.Length > 0)
            {
                string url = null;

                var query = string.Format(
                "version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                url = mServerCofig.meetingControlMemebersUrl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + query;
                return url;
            }
            return string.Empty;
        }
        public string getShareCenterUrl()
        {
            // {0} is a query fragment supplied by the caller. A custom app that is not a
            // private-cloud build uses ServerManager's MyFolderUrl as the base. The configured
            // shareCenterUrl must still be non-empty to reach this branch.
            if (mServerCofig != null && mServerCofig.shareCenterUrl != null && mServerCofig.shareCenterUrl.Length > 0)
            {
                string url = null;

                var query = string.Format(
                "&version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);

                string targetUrl = mServerCofig.shareCenterUrl;

                if (ServerManager.IsCustomApp() && !VersionUtil.IsPrivateCloudVersion())
                {
                    targetUrl = ServerManager.GetManager().MyFolderUrl;
                }
                url = targetUrl + "?{0}&platform=pc&" + query;

                return url;
            }
            return string.Empty;
        }
        public string getNemoLiveListUrl()
        {
            // The h parameter carries webServerUrl, or contentSourceServer when webServerUrl is
            // null or empty.
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return mServerCofig.pcclientLiveEntryUrl + "list?uid=" + userid.ToString() + "&version=" + mH5Version + "&customizedkey=" + mCustomerKey
                    + "&h=" +(string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securityKey=" + mSecureKey;
            }
            return string.Empty;
        }
        public string getNemoLiveInfoUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                // {0} follows 'control' directly, so the caller's formatted value supplies the
                // separator and first parameter.
                return mServerCofig.pcclientLiveEntryUrl + "control{0}&version=" + mH5Version + "&customizedkey=" + mCustomerKey
                    + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securityKey=" + mSecureKey;
            }
            return string.Empty;
        }
        public string getHostLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                // Returns only the base plus 'manage{0}', with no version or key.
                return mServerCofig.pcclientLiveEntryUrl + "manage{0}";
            }
            return string.Empty;
        }
        public string getScheduledMeetingUrl()
        {
            // Always returns a template, whether or not a config exists. {0} comes last, so the
            // caller's value must begin with '&' to stay a separate parameter.
            return SDMeetingScheduledMeetingUrl + "?version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey
                + "{0}";
            
        }
        public string getEditScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditScheduledMeetingUrl != null && mServerCofig.pcEditScheduledMeetingUrl.Length > 0)
            {
                // {0} sits right after the configured base, so the caller supplies the start of
                // the query; version, key and customizedkey follow.
                return mServerCofig.pcEditScheduledMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getJoinMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcJoinMeetingUrl != null && mServerCofig.pcJoinMeetingUrl.Length > 0)
            {
                // Same shape as getEditScheduledMeetingUrl, on the configured join page.
                return mServerCofig.pcJoinMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getInviteMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcInviteMeetingUrl != null && mServerCofig.pcInviteMeetingUrl.Length > 0)
            {
                // Same shape, on the configured invite page.
                return mServerCofig.pcInviteMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey  + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getHostMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcHostMeetingUrl != null && mServerCofig.pcHostMeetingUrl.Length > 0)
            {
                // Same shape, on the configured host page.
                return mServerCofig.pcHostMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getEditLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditLiveUrl != null && mServerCofig.pcEditLiveUrl.Length > 0)
            {
                // Same shape, on the configured live-edit page.
                return mServerCofig.pcEditLiveUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getMyCalendarUrl()
        {
            // Gives exactly the same string as getScheduledMeetingUrl, since both constants hold
            // the same base.
            return SDMeetingCalendarUrl + "?version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey
                + "{0}";
        }

        public string getContactUrl()
        {
            // Reads webServerUrl and contentSourceServer directly, so mServerCofig must be
            // assigned. {0} is the caller's leading query fragment, and h falls back to
            // contentSourceServer as in getNemoLiveListUrl.
            return SDMeetingContactUrl + "?{0}&h=" + 
                (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) 
                + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
        }

        public string getDispatchUrl()
        {
            // Makes sure the configured URL ends with '/'. The slash is written back into
            // mServerCofig, so later readers of that field see it too; '.../cmd' becomes
            // '.../cmd/'. Returns empty when missing.
            if (mServerCofig != null && mServerCofig.commandClientCurrentUrl != null && mServerCofig.commandClientCurrentUrl.Length > 0)
            {
                if (!(mServerCofig.commandClientCurrentUrl[mServerCofig.commandClientCurrentUrl.Length - 1] == '/'))
                {
                    mServerCofig.commandClientCurrentUrl += '/';
                }
                return mServerCofig.commandClientCurrentUrl;
            }
            return string.Empty;
        }
        public string getMeetingDetailUrl()
        {
            // Same template shape as the other configured meeting pages.
            if (mServerCofig != null && mServerCofig.pcMeetingDetailUrl != null && mServerCofig.pcMeetingDetailUrl.Length > 0)
            {
                return mServerCofig.pcMeetingDetailUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public Uri getSDKUser(String extId, String displayName, String extUserId)
        {
            // The query is built inside the path and '' is passed as query, so httpUri appends
            // nothing. externalUserId is added only when it is non-empty.
            var path = mPathPrefix + "sdk/user?extId={0}&displayName={1}";
            var uri = string.Format(path, extId, displayName);
            if (extUserId != null && extUserId.Length > 0)
            {
                uri += ("&externalUserId=" + extUserId);
            }
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSDKConference(String extId)
        {
            // Conference lookup by external id; no session key.
            var path = mPathPrefix + "sdk/conference?extId={0}";
            var uri = string.Format(path, extId);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSDKLogin(String extId)
        {
            // SDK login by external id; no session key.
            var path = mPathPrefix + "sdk/login?extId={0}";
            var uri = string.Format(path, extId);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSDKLogout()
        {
            // Logout puts userid in the path and sends both the session key and customizedkey.
            var path = mPathPrefix + "sdk/{0}/logout?securityKey={1}&customizedkey={2}";
            var uri = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSDKLoginSN(String extId)
        {
            // License login by external id under the sdk license path.
            var path = mPathPrefix + "sdk/license/login?extId={0}";
            var uri = string.Format(path, extId);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSDKActivateSN()
        {
            // License activation path with no query at all.
            var path = mPathPrefix + "sdk/license/activation";
            return httpUri(mServer, path, "", null);
        }
        public Uri getSetDisplayNameUrl()
        {
            // Display name change via the userDevice endpoint.
            var path = mPathPrefix + "userDevice?securityKey={0}";
            var uri = string.Format(path, mSecureKey);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getSetDisplayNameUserprofileUrl()
        {
            // Alternative display name endpoint via userprofile, with the same key handling.
            var path = mPathPrefix + "userprofile/?securityKey={0}";
            var uri = string.Format(path, mSecureKey);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getEnterContactUrl()
        {
            // type is fixed at 5 here whatever the device type.
            var path = mPathPrefix + "buffet/contacts3?securityKey={0}&type={1}";
            var uri = string.Format(path, mSecureKey, 5);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getShareConference(string mConferenceNumber)
        {
            var path = mPathPrefix + "page/client/shareConference/infomation";
            // Conference number, key and customizedkey are passed unencoded in the query.
            var queryStr = "securityKey=" + mSecureKey + "&conferenceNumber=" + mConferenceNumber + "&customizedkey=" + mCustomerKey;
            return httpUri(mServer, path, queryStr, null);
        }
        public Uri getHandsUpUrl(string meetingId)
        {
            // BRUCE identifies itself as '<userid>@BRUCE' and adds deviceType=7; other types use
            // '<userid>@DESK'. For meeting 'm1', userid 42, key K, no call info on a desk client
            // the path is '/api/rest/v2/page/handup?meetingId=m1&di=42@DESK&securityKey=K'. Call
            // parameters from GenerateExtendMeettingQuery are appended after the key.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, uri, "", null);
            }
            else
            {
                var path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, uri, "", null);
            }

        }
        public Uri getHandsDownUrl(string meetingId)
        {
            // Same identification and extended parameters as getHandsUpUrl, on the handdown
            // endpoint.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, uri, "", null);
            }
            else
            {
                var path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, uri, "", null);
            }

        }
        public Uri getEndSpeakingUrl(string meetingId)
        {
            // Same pattern again, on the mute endpoint.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, uri, "", null);
            }
            else
            {
                var path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                var uri = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, uri, "", null);
            }

        }
        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            // BRUCE adds deviceType=7 to the recording authorization query; others send only the
            // number and key.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}&deviceType={2}";
                var uri = string.Format(path, conferenceNo, mSecureKey, 7);
                return httpUri(mServer, uri, "", null);
            }
            else
            {
                var path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}";
                var uri = string.Format(path, conferenceNo, mSecureKey);
                return httpUri(mServer, uri, "", null);
            }
        }
        public Uri getChargeStorageUrl(string recordingUrl)
        {
            // Same BRUCE rule for the storage charge check, keyed by the recording URL.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                var path = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}&deviceType={2}";
                var uri = string.Format(path, recordingUrl, mSecureKey, 7);
                return httpUri(mServer, uri, "", null);
            }
            else
            {
                var path = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}";
                var uri = string.Format(path, recordingUrl, mSecureKey);
                return httpUri(mServer, uri, "", null);
            }
        }
        public Uri getPasswordModifyUrl()
        {
            // Only customizedkey is sent; the password data is not part of the URI.
            var uri = "/api/rest/v3/en/password/?customizedkey=" + mCustomerKey;
            return httpUri(mServer, uri, "", null);
        }
        public Uri getVertifyVertificationCodeUrl(string phone, string vertificationCode)
        {
            // Returns null when phone or code is null or empty; otherwise it checks the code with
            // action=register.
            if (phone != null && phone.Length > 0 && vertificationCode != null && vertificationCode.Length > 0)
            {
                var path = "/api/rest/v3/en/verificationCode?phone={0}&verificationCode={1}&action=register&customizedkey={2}";
                var uri = string.Format(path, phone, vertificationCode, mCustomerKey);
                return httpUri(mServer, uri, "", null);
            }
            else
                return null;
        }
        public Uri getVerificationCodeUrl(bool isRegister = true)
        {
            // isRegister true, the default, selects action register; false selects resetpwd. Both
            // use the sms channel.
            var uri = "/api/rest/v3/en/verificationCode?action=resetpwd&channel=sms&customizedkey=" + mCustomerKey;
            if (isRegister)
                uri = "/api/rest/v3/en/verificationCode?action=register&channel=sms&customizedkey=" + mCustomerKey;
            return httpUri(mServer, uri, "", null);
        }
        public Uri getRegisterUrl()
        {
            // Registration endpoint carrying only customizedkey.
            var uri = "/api/rest/v3/en/register?customizedkey=" + mCustomerKey;
            return httpUri(mServer, uri, "", null);
        }
        public Uri getBindEmailUrl()
        {
            // Email binding sends the session key and customizedkey.
            var path = "/api/rest/v3/en/email/bind?securityKey={0}&customizedkey={1}";
            var uri = string.Format(path, mSecureKey, mCustomerKey);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getCheckRegisterFormatUrl(int type, string validataStr)
        {
            // A type of -1 or an empty or null string returns null instead of a URI.
            if (type != -1 && validataStr != null && validataStr.Length > 0)
            {
                var path = "/api/rest/v3/en/account/info/validate?type={0}&validate={1}&customizedkey={2}";
                var uri = string.Format(path, type, validataStr, mCustomerKey);
                return httpUri(mServer, uri, "", null);
            }
            else
                return null;
        }
        public Uri getCloudMeetingModifyUrl(string id)
        {
            // The room id is a path segment; key and customizedkey follow.
            var path = "/api/rest/v3/en/cloudMeetingRooms/{0}?securityKey={1}&customizedkey={2}";
            var uri = string.Format(path, id, mSecureKey, mCustomerKey);
            return httpUri(mServer, uri, "", null);
        }
        public Uri getCheckWssTimeUrl()
        {
            // Fixed crtt2 path with no key or query.
            var uri = "/api/rest/crtt2";
            return httpUri(mServer, uri, "", null);
        }

        public Uri getEventReportUrl()
        {
            // Returns null before the config exists; the report path is appended to the log server
            // without port handling.
            if (mServerCofig == null)
            {
                return null;
            }
            return ResourceHelper.CreateUri(mServerCofig.logServer + "/api/rest/v3/en/eventReport");
        }
        #endregion

        public Uri getInspectionReportURl(int type)
        {
            // Type 0 to 3 selects the inspection endpoint; any other value leaves path empty,
            // giving only '?securityKey=...' at the server root.
            var path = string.Empty;
			switch(type)
			{
				case 0:
					path = "/api/rest/v1/inspection/updateInspectState";
					break;
				case 1:
					path = "/api/rest/v1/inspection/uploadMediaDevice";
					break;
				case 2:
					path = "/api/rest/v1/inspection/uploadNetwork";
					break;
				case 3:
					path = "/api/rest/v1/inspection/self/uploadInspectionAllData";
					break;
			}
            var uri = path + "?securityKey={0}";
            var uriStr = string.Format(uri, mSecureKey);
            return httpUri(mServer, uriStr, "", null);
        }


        public Uri getScreenSaverUrl(string sn, string model)
        {
            // Returns null when serial or model is null or empty; no session key is sent.
            if (sn != null && sn.Length > 0 && model != null && model.Length > 0)
            {
                var path = "/api/rest/v3/en/device/screensaver?sn={0}&model={1}";
                var uri = string.Format(path, sn, model);
                return httpUri(mServer, uri, "", null);
            }
            else
                return null;
        }

        public Uri getCallHistoryUrl()
        {
            // userid in the path, with both key and customizedkey.
            var path = "/api/rest/v3/en/user/{0}/callhistory?securityKey={1}&customizedkey={2}";
            var uri = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, uri, "", null);
        }

        #region nemoroom
        public string getNemoRoomLiveUrl()
        {
            // Returns a string: the configured hardwareLiveUrl plus the key. Otherwise mServer
            // plus a fixed live path, concatenated without scheme or port handling.
            if (mServerCofig != null && mServerCofig.hardwareLiveUrl != null && mServerCofig.hardwareLiveUrl.Length > 0)
            {
                return string.Format(mServerCofig.hardwareLiveUrl + "?securityKey={0}", mSecureKey);
            }
            return string.Format(mServer + "/live/liveVideo/nemo?securityKey={0}", mSecureKey);
        }

        public string getSitPathUrl()
        {
            var url = string.Empty;
            // Stays empty unless the config has a non-empty deviceSettingsWebViewPrefix.
            if (mServerCofig != null && mServerCofig.deviceSettingsWebViewPrefix != null && mServerCofig.deviceSettingsWebViewPrefix.Length > 0)
            {
                url = string.Format(mServerCofig.deviceSettingsWebViewPrefix + "sitePath.html?securityKey={0}", mSecureKey);
            }
            return url;
        }
        #endregion
        // Network Connect test function
        public Uri getConnectTestReportUrl()
        {
            if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                string path = string.Format(mPathPrefix + "networktopology?securityKey={0}", mSdkSecurity);
                string server = AssistantPublicServer.Replace("wss://", "");
                return httpUri(server, path, "", null);
            }
            string path2 = string.Format(mPathPrefix + "networktopology?securityKey={0}", mSecureKey);
            return httpUri(mServer, path2, "", null);
        }

        public Uri getVoteUrl()
        {
            // The whole address is the config's shortConnectUrl with empty path and query, so
            // mServerCofig must be assigned.
            return httpUri(mServerCofig.shortConnectUrl, "", "", null);
        }

        public Uri getThirdAppUrl(string url, string sn, string number, string mac)
        {
            // Host comes from the caller, so the four-argument port rules apply to it; serial,
            // number and mac go in the query.
            string query = string.Format("sn={0}&number={1}&mac={2}", sn, number, mac);
            return httpUri(url, "", query, null);
        }

        public Uri getBruceResetUrl()
        {
            // deviceId in the path and key in the query, both inside the path string.
            string path = string.Format(mPathPrefix + "devices/{0}/reset?securityKey={1}", deviceId, mSecureKey);
            return httpUri(mServer, path, "", null);
        }

        public Uri getRouteOptionUrl()
        {
            // Same PC_ASSISTANT routing as getConnectTestReportUrl, on the site path config
            // endpoint.
            if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                string query = string.Format("securityKey={0}", mSdkSecurity);
                string server = AssistantPublicServer.Replace("wss://", "");
                return httpUri(server, mPathPrefix + "userDeviceSitePathConfig", query, null);
            }
            string query2 = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "userDeviceSitePathConfig", query2, null);
        }
        public Uri getNetToolServerUrl()
        {
            // Same routing again, on the netToolServer endpoint.
            if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                string query = string.Format("securityKey={0}", mSdkSecurity);
                string server = AssistantPublicServer.Replace("wss://", "");
                return httpUri(server, mPathPrefix + "netToolServer", query, null);
            }
            string query2 = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "netToolServer", query2, null);
        }

        //第三方授权平台
        public Uri getThirdPlatform()
        {
            // Fixed third-party authorization path; no key.
            return httpUri(mServer, "/api/rest/v1/thirdAuth/authorizationUrl", "", null);
        }

        public Uri getThirdAuthLoginUrl(string type)
        {
            // The platform type is a path segment of the third-party login.
            string uri = string.Format("/api/rest/v1/thirdAuth/{0}/login", type);
            return httpUri(mServer, uri, null, null);
        }

        /******通讯录相关Uri******/
        public Uri GetContactZipUrl(string version, string entId, string zipEntryNum = "")
        {
            // Uses the v6 contact prefix. version and entId are appended only when non-empty.
            var path = string.Format(mPathPrefix_contact + "contact/client/contact?securityKey={0}",
                mSecureKey);
            if (!string.IsNullOrEmpty(version))
            {
                path = new StringBuilder(path).Append(string.Format("&version={0}", version)).ToString();
            }
            if (!string.IsNullOrEmpty(entId))
            {
                path = new StringBuilder(path).Append(string.Format("&enterpriseId={0}", entId)).ToString();
            }

            return httpUri(mServer, path, "", null);
        }

        public Uri GetQueryContactOnlineUrl(string uris)
        {
            // The numbers are sent as a single number value, formatted in as given.
            var path = string.Format(mPathPrefix + "presence/query?number={0}",
                uris);
            return httpUri(mServer, path, "", null);
        }

        /******历史记录相关Uri后面开放组会合用Sk的方式******/
        public Uri GetCallhistory()
        {
            // Call history page by userid, with customizedkey and the session key.
            var path = string.Format("/page/client/callhistory/{0}?customizedkey={1}&securityKey={2}",
                userid, mCustomerKey, mSecureKey);
            return httpUri(mServer, path, "", null);
        }

        public Uri GetCallhistoryEx()
        {
            // Same parameters as GetCallhistory, on the callhistoryBySk page.
            var path = string.Format("/page/client/callhistoryBySk/{0}?customizedkey={1}&securityKey={2}",
                userid, mCustomerKey, mSecureKey);
            return httpUri(mServer, path, "", null);
        }

        public Uri GetShareCodeUrlInfoUrl(string num)
        {
            // Only a '+' directly after 'number=' is replaced; any later '+' stays in the path.
            var path = mPathPrefixV1 + "activity/nemo/shareCode?number=" + num + "&customizedkey=" + mCustomerKey;
            path = path.Replace("number=+", "number=%2B");//当输入的号码以+开头时替换掉+号，否则后台无法解析
            return httpUri(mServer, path, "", null);
        }

        /******教育SDK相关Uri******/
        public Uri getAssistantLoginUrl(string version)
        {
            // The education assistant login carries only the version.
            var path = string.Format("/api/rest/v1/education/assistant/login?version={0}",version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduClsUrl(long userId, string securityKey, DateTime desDt, string devUri,string version)
        {
            // Uses the securityKey argument rather than mSecureKey, as most education builders
            // here do; the day is formatted as a four-digit year, month and day.
            var path = string.Format("/api/rest/v1/education/classes?userId={0}&securityKey={1}&day={2}&uri={3}&version={4}",
                userId, securityKey, desDt.ToString("yyyy-MM-dd"), devUri, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduRoleUrl(string securityKey, string classConfId, string devUri, string version)
        {
            // Class conference id, device uri, key and version are formatted into the role query.
            string path = string.Format("/api/rest/v1/education/uri/role?classConfId={0}&uri={1}&securityKey={2}&version={3}",
                classConfId, devUri, securityKey,version);
            return httpUri(mServer, path, null, null);
        }
        
        public Uri getEduHYCloudRoomNoUrl(string securityKey, string courseId, string version)
        {
            // Course id and key are formatted into the course video query.
            string path = string.Format("/api/rest/v1/education/remote/class/courseVid?classNo={0}&securityKey={1}&version{2}",
                courseId,securityKey, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduDeviceIpByDNUrl(string deviceNum, string version)
        {
            // Looks up a device by number; no key is sent.
            string path = string.Format("/api/rest/v1/education/device?deviceNo={0}&version={1}", deviceNum, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduClearHands(string securityKey, string classConfId, string meetingId,string version)
        {
            // Extended call parameters are appended to the template before formatting, so they
            // follow version.
            string path = string.Format("/api/rest/v1/education/{0}/hands/clear?securityKey={1}&meetingId={2}&version={3}"
                + GenerateExtendMeettingQuery(), classConfId, securityKey, meetingId, version);
            return httpUri(mServer, path, null, null);
        }
        public Uri getEduVerifyUrl(string securityKey, string classConfId,string liveVideoId, string version)
        {
            // classConfId is the path segment; live video id and key follow.
            string path = string.Format("/api/rest/v1/education/verify/{0}?securityKey={1}&liveVideoId={2}&version={3}",
                classConfId, securityKey, liveVideoId, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduQRLoginUrl(string version)
        {
            // Education QR login carries only the version.
            string path = string.Format("/api/rest/v1/education/qr/login?version={0}", version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduBindSdkAccountUrl(string securityKey, string sdkAccount, string userId, string version)
        {
            // Binds the SDK account to userId using the key given by the caller.
            string path = string.Format("/api/rest/v1/education/sdkAccount?securityKey={0}&sdkAccount={1}&userId={2}&version={3}",
                securityKey, sdkAccount, userId, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduSdkLoginUrl()
        {
            // Fixed education SDK login path with no query.
            string path = string.Format("/api/rest/v1/en/sdk/edu/login");
            return httpUri(mServer, path, null, null);
        }
        public Uri getEduCreateLiveUrl(string securityKey, string courseItemId,string cloudConfNo, string version)
        {
            // Course item, cloud conference number, key and version make up the query.
            string path = string.Format("/api/rest/v1/education/live/create?securityKey={0}&cloudConfNo={1}&version={2}&courseItemId={3}",
                securityKey, cloudConfNo, version, courseItemId);
            return httpUri(mServer, path, null, null);
        }

        public Uri getEduLiveControlUrl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, string version)
        {
            // isStart picks the 'start' or 'end' path segment.
            string mark = isStart ? "start" : "end";
            string path = string.Format("/api/rest/v1/education/live/control/{0}?securityKey={1}&cloudConfNo={2}&version={3}&courseItemId={4}",
                mark, securityKey, cloudConfNo, version, courseItemId);
            return httpUri(mServer, path, null, null);
        }

        public Uri getDepartmentTreeUrl(string securityKey, string enterpriseId)
        {
            // Enterprise id and key supplied by the caller, not read from the fields.
            string path = string.Format("/api/rest/v3/contact/departments?enterpriseId={0}&securityKey={1}",
                enterpriseId, securityKey);
            
            return httpUri(mServer, path, null, null);
        }

        public Uri getMemberByDepartmentUrl(string securityKey, string enterpriseId, string departmentId, int pageSize,double desDt)
        {
            // page is fixed at 0; desDt goes into timestamp with default double formatting.
            string path = string.Format("/api/rest/v3/contact/getMemberByDepartmentId?enterpriseId={0}&securityKey={1}&departmentId={2}&page=0&size={3}&timestamp={4}",
                enterpriseId, securityKey, departmentId, pageSize, desDt);
            return httpUri(mServer, path, null, null);
        }

        public Uri getMemberByGroupUrl(string securityKey, string enterpriseId, string groupId, int pageSize)
        {
            // Group members by group id; page fixed at 0.
            string path = string.Format("/api/rest/v3/department/getMemberByGroup?enterpriseId={0}&securityKey={1}&groupId={2}&page=0&size={3}",
                enterpriseId, securityKey, groupId, pageSize);
            return httpUri(mServer, path, null, null);
        }

        public Uri getMemberByParamUrl(string securityKey, string enterpriseId, string condition, int pageSize)
        {
            // The format indices are out of argument order: {2} is pageSize and {3} is condition,
            // so param receives condition and size receives pageSize.
            string path = string.Format("/api/rest/v3/contact/getAllLimitByEnterpriseId?enterpriseId={0}&securityKey={1}&showParentPath=true&param={3}&page=0&size={2}",
                enterpriseId, securityKey, pageSize, condition);
            return httpUri(mServer, path, null, null);
        }

        public Uri getPairedMemberByUserIdUrl(string securityKey, string enterpriseId, string userId, string version)
        {
            // Group and department list for a user; all values come from the arguments.
            string path = string.Format("/api/rest/v1/en/education/allGroupDepList?enterpriseId={0}&securityKey={1}&userId={2}&version={3}",
                enterpriseId, securityKey, userId, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getGetEnterpriseConferencUrl(string number, string securityKey, string version)
        {
            // Conference lookup by number with caller-supplied key and version.
            string path = string.Format("/api/rest/v1/en/education/query/conferenceNumber?number={0}&securityKey={1}&version={2}",
                number, securityKey, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getAddPairedMemberUrl(string securityKey, string enterpriseId, string version)
        {
            // Same groupUserDep endpoint as getDeletePairedMemberUrl, but this one also sends
            // enterpriseId.
            string path = string.Format("/api/rest/v1/en/education/groupUserDep?enterpriseId={0}&securityKey={1}&version={2}",
                enterpriseId, securityKey, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getDeletePairedMemberUrl(string securityKey, string version)
        {
            // Sends only key and version, without enterpriseId.
            string path = string.Format("/api/rest/v1/en/education/groupUserDep?securityKey={0}&version={1}",
                securityKey, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getQuickClassesUrl(string securityKey,string enterpriseId, string userId, string number,string version)
        {
            // All five values come from the arguments.
            string path = string.Format("/api/rest/v1/en/education/quickClasses?enterpriseId={0}&securityKey={1}&userId={2}&number={3}&version={4}",
                enterpriseId, securityKey, userId, number, version);
            return httpUri(mServer, path, null, null);
        }

        public Uri getInvite2ClassUrl(string conferenceNumber,string version)
        {
            // Unlike the other education builders, reads enterpriseId, mSecureKey and userid from
            // the instance fields.
            string path = string.Format("/api/rest/v1/en/education/meeting/invitation?enterpriseId={0}&securityKey={1}&userId={2}&conferenceNumber={3}&version={4}",
                this.enterpriseId, this.mSecureKey, this.userid, conferenceNumber, version);
            return httpUri(mServer, path, null, null);
        }
        
        public Uri getFindCurCmaeraVersion(string cameraIp)
        {
            string ip = cameraIp.Replace("rtsp://", "");
            string host = "http://" + ip;
            string path = string.Format("/cgi-bin/param.cgi?get_device_conf");
            return httpUri(host, path, null);
        }
        
        public Uri getUploadUpdateFile(string cameraIp)
        {
            // Same host handling as getFindCurCmaeraVersion, for the image upload cgi.
            string ip = cameraIp.Replace("rtsp://", "");
            string host = "http://" + ip;
            string path = string.Format("/cgi-bin/param.cgi?post_image_file");
            return httpUri(host, path, null);
        }

        //轨迹录制
        public Uri getPairDiskSpace(string pairIp)
        {
            // Fixed https port 8443 on the paired device. Passed through the three-argument
            // httpUri, so no other port is added.
            string host = "https://" + pairIp + ":8443";
            string path = string.Format("/api/rest/v1/localRecord/getDiskSpace");
            string query = "type=0";
            return httpUri(host, path, query);
        }

        /// <summary>
        /// Class number in the path and the caller's key in the query.
        /// </summary>
        public Uri getStopListenerContentUrl(string classNum,string securityKey)
        {
            string path = string.Format("/api/rest/v1/education/stop/{0}/share?securityKey={1}",
                   classNum, securityKey);
            return httpUri(mServer, path, null, null);
        }

        /******人员搜索相关******/
        public Uri getCurConferenceMettingId(string conferenceNumber, string securityKey, string version)
        {
            // Meeting id lookup by conference number with caller-supplied key and version.
            string path = string.Format("/api/rest/v1/education/query/schedule/meetingId?realMeetingId={0}&securityKey={1}&version={2}",
                conferenceNumber, securityKey, version);
            return httpUri(mServer, path, null, null);
        }

        /******点播相关******/
        public Uri GetVodFolderList()
        {
            // The t parameter is milliseconds since the Unix epoch in UTC; a time 1.5 seconds
            // after the epoch gives 1500.
            var tsp = DateTime.Now;
            tsp = tsp.ToUniversalTime();
            long millsec = (long)(tsp.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            var path = string.Format(mApiRestV3Prefix + "vods/folder/user/entrance");
            var query = string.Format("t={0}&securityKey={1}", millsec, mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        public Uri GetLoginQRInfo() 
        {
            // The QR display request identifies the device by the serial read at construction.
            var path = string.Format(mPathPrefixV1+"activity/qr/show");
            var query = string.Format("deviceSn={0}", deviceSN);
            return httpUri(mServer, path, query, null);
        }

        public Uri GetLoginQRcodeStatus()
        {
            var path = string.Format(mPathPrefixV1 + "activity/qr/check");
            // Status check pairs the same serial with QRloginToken.
            var query = string.Format("deviceSn={0}&token={1}", deviceSN, QRloginToken);
            return httpUri(mServer, path, query, null);
        }

        /******扫码登录******/
        public Uri getQRLogin()
        {
            // The QR and oauth paths sit under mLoginPathPrefix, so BRUCE uses its own login
            // prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/qr/login", null, null);
        }

        public Uri getQRAutoLogincheck()
        {
            // oauth check under the same device-dependent login prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/check", null, null);
        }

        public Uri getQRAutoRefreshToken()
        {
            // Token refresh under the same prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/refresh", null, null);
        }

        /******会议日程相关******/
        public Uri GetMeetingScheduler(double startTime) 
        {
            // startTime is formatted with default double formatting; key follows.
            var path = "/meetingSchduler/getNewScheduledEvent";
            var query = string.Format("startTime={0}&securityKey={1}", startTime, mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        /******课堂预约******/
        public Uri getDeviceStateUrl() 
        {
            // Fixed device states path; the key is the only parameter.
            var path = "/api/rest/v3/device/states";
            var query = string.Format("&securityKey={0}",mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        //外呼登录
        public Uri getInqEnterpriseUrl()
        {
            // mExternalPrefix is the complete path here, with nothing appended.
            var path = mExternalPrefix;
            var query = string.Format("&securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query, null);
        }

        /*******域适配相关API开始******/
        //根据邮箱（或domain）获取检测地址验证
        public Uri getLdapDomainUrl(string emailOrDomain)
        {
            // identification carries the email or domain as given.
            return httpUri(mServer, "/api/rest/v1/thirdAuth/ldap/returnUrl", "identification=" + emailOrDomain, null);
        }

        //人脸识签到
        public Uri GetFaceSignUrl()
        {
            // Face sign-in on the v1 en vote path; no key.
            var path = "/api/rest/v1/en/vote/sign";
            return httpUri(mServer, path, "", null);
        }
        /*******域适配相关API结束******/

        // 获取企业人脸算法合约数量
        public Uri GetEntFaceDetectAbilityUrl(string enterpriseId)
        {
            // Same bill path as GetEntFaceDetectAbilityUrlEx but without a key; the Ex variant
            // uses the sk-ai-count segment and adds securityKey.
            return httpUri(mServer, "/api/rest/v1/en/bill/enterprise/" + enterpriseId +"/ai-count", "", null);
        }
        public Uri GetEntFaceDetectAbilityUrlEx(string enterpriseId)
        {
            string query = string.Format("&securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/v1/en/bill/enterprise/" + enterpriseId + "/sk-ai-count", query, null);
        }

        #region Win环登录相关
        //手机验证码登录
        public Uri getPhoneVerifyCodeLogin()
        {
            // Phone code login under the device-dependent login prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/phone/login", null, null);
        }
        public Uri getAnomoPhoneVerifyCodeLogin()
        {
            // Anonymous phone login on the oauth phone path.
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/phone", null, null);
        }
        //匿名加入会议
        public Uri GetAnonymousVerficationCodeUrl()
        {
            // Relative path joined to mLoginPathPrefix; action loginOrRegister with the sms
            // channel.
            var path = "verificationCode?action=loginOrRegister&channel=sms&customizedkey=" + mCustomerKey;
            return httpUri(mServer, mLoginPathPrefix + path, null, null);
        }
        //注册
        public Uri getRegisterAndLoginUrl()
        {
            // Combined register-and-login under the login prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/registerAndLogin", null, null);
        }
        //压测服域名域名更改
        public Uri GetZoneDomainUrl(WinDeviceType winType, string sn, bool isTouch, string account = "", string machineCode_in ="")
        {
            // Always targets ServerManager's business host, not mServer. BRUCE sends machinecode
            // on the soft path when isTouch, else the serial. PC_CLIENT sends the account;
            // PC_ASSISTANT adds type=edu_assistant. Any other type leaves path and query empty.
            var path = string.Empty;
            var query = string.Empty;
            if (winType == WinDeviceType.BRUCE)
            {
                if (isTouch)
                {
                    path = "/currentDomain/bruce/soft";
                    query = "machinecode=" + machineCode_in;
                }
                else
                {
                    path = "/currentDomain/bruce";
                    query = "sn=" + sn;
                }
            }
            else if (winType == WinDeviceType.PC_CLIENT)
            {
                path = "/currentDomain/user";
                query = "account=" + account;
            }
            else if(winType == WinDeviceType.PC_ASSISTANT)
            {
                path = "/currentDomain/user";
                query = "account=" + account;
                query += "&type=edu_assistant";
            }
            return httpUri(ServerManager.GetManager().GetBusinessHost(), path, query, null);
        }
        #region Incoming Call Related
        //结束会议
        public Uri GetEndMeetingUrl(string meetingId, string callUri, string conferenceNo)
        {
            // Meeting id, call uri, conference number and key go unencoded into the page v2 query.
            var query = "meetingId=" + meetingId + "&callUri=" + callUri
                + "&conferenceNo=" + conferenceNo + "&securityKey=" + mSecureKey;
            var path = "endMeeting";
            return httpUri(mServer, mPageV2Prefix + path, query, null);
        }

        /**************************************************
         * 功能：    锁屏登录自定义协议相关设置
         * 描述：注：  登录协议如果使用自定义协议。那么登录不需要走旧协议 仅需要走自定义协议登录
        ***************************************************/
        public void SetLoginPath(string path, string token,bool detect)
        {
            // All three are set together. An empty path turns off both isRalvozoNetTest and
            // isRalvozoLogin.
            mReplaceLoginPath = path;
            mLoginToken = token;
            withMcuDetect = detect;
        }
        /// <summary>
        /// True only when a replacement path is set and detect was passed as true.
        /// </summary>
        public bool isRalvozoNetTest { get {
                return (!string.IsNullOrEmpty(mReplaceLoginPath) && withMcuDetect);
            } }
        /// <summary>
        /// True only when both the path and the token are non-empty; detect has no effect.
        /// </summary>
        public bool isRalvozoLogin { get
            {
                return (!string.IsNullOrEmpty(mReplaceLoginPath) && !string.IsNullOrEmpty(mLoginToken));
            }
        }

        public Uri getLXLogin(string path)
        {
            // The caller's path is used unchanged on mServer with no query.
            return httpUri(mServer, path, null, null);
        }
        #endregion
        #endregion

        public Uri GetMultiConfigUri(long clientTimeMillis, string configType)
        {
            // Sends enterpriseId and userid from the instance fields along with the caller's
            // client time and config type.
            string path = mRestCssV1Prefix + "client/configs";
            string query = string.Format("securityKey={0}&enterpriseId={1}&userId={2}&clientTimeMillis={3}&configType={4}",
                mSecureKey, this.enterpriseId, this.userid, clientTimeMillis, configType);
            return httpUri(mServer, path,query, null);
        }

        public Uri GetEnhancePasswordConfigUri(string account)
        {
            string path = mPathPrefix + "iauth/account/enterprise/config";
            // The account is URL-encoded here, unlike most builders, which insert values
            // unchanged; an '@' in the account is sent as '%40'.
            string query = "account=" + System.Web.HttpUtility.UrlEncode(account);
            return httpUri(mServer, path, query, null);
        }

        public Uri GetBaseInfoUri()
        {
            // Uses the iauth v5 prefix with the session key.
            string path = mAuthPrefix + "user/base/info";
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }
        public Uri GetMakeCallBaseInfoUri()
        {
            // Uses the plain v3 prefix for the contact user info.
            string path = mApiRestV3Prefix + "contact/loadUserInfo";
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }

        public Uri getOnlyScheduledCallUrl(string meetingNumber)
        {
            // Meeting number as a path segment under the charge config path.
            string path = "/api/rest/v1/charge/conference/config/" + meetingNumber;
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }
        //查询冲突会议信息
        public Uri GetMeetingConflictInfoUri()
        {
            // Fixed conflict info path with the session key.
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/conflictInfo";
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null); 
        }

        //结束冲突会议信息
        public Uri getFinishConflictConferenceUrl()
        {
            // Finish counterpart of the conflict info endpoint, same key handling.
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/finishConflictInfo";
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }
        //结束动态分屏的URI
        public Uri getEndDynamicGroupUri(string meetingId,string conferenceNo,string di)
        {
            // Same page v2 prefix as GetEndMeetingUrl, with di in place of the call uri.
            var query = "meetingId=" + meetingId + "&di=" + di
                + "&conferenceNo=" + conferenceNo + "&securityKey=" + mSecureKey;
            var path = "endDynamicGroup";
            return httpUri(mServer, mPageV2Prefix + path, query, null);
        }

        //判断元力是否为该会场的主人
        public Uri GetCheckIfHostUri(string userId, string number, string scheduledMeetingId)
        {
            // User, conference number and scheduled meeting id are sent on the css v1 host
            // endpoint.
            var query = "userId=" + userId + "&conferenceNo="  + number + "&scheduledMeetingId=" + scheduledMeetingId + "&securityKey=" + mSecureKey;
            string path = mRestCssV1Prefix + "host";
            return httpUri(mServer, path,query, null);
        }

        /** 
         *  这个接口是服务器统一给客户端提供过滤关键词的列表。
         *  接口名叫获取欺诈过滤的关键词
         */
        public Uri GetFraudKeysUri()
        {
            // Uses the iauth v5 prefix with the session key.
            var path = mAuthPrefix + "fraud/keys";
            var query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query, null);
        }
    }
}
