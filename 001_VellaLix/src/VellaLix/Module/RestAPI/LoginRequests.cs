/*
 * Defines the JSON shapes that the REST layer sends and receives for the login flows, for server
 * configuration, routing and version checks, and for error replies. Newtonsoft.Json matches public
 * field and property names against the JSON keys, and members marked JsonIgnore are left out.
 * Hardware probing happens in two steps. CPUSpec reads processor data from WMI when it is
 * constructed, and that instance is passed to the Provision constructor. Provision turns it into a
 * performance tier, counts the screens and adds defaults for the device type, producing the media
 * and layout settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VellaLix.Utils;
using VellaLix;
using System.Windows;
using VellaLix.Service.Types;

using System.Runtime.Serialization.Json;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Management;
using System.Windows.Interop;
using System.Windows.Forms;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Shared constants plus two host properties; each property read calls
    /// ServerManager.GetManager() again, so nothing is cached here and the value follows the
    /// manager at the moment of the read.
    /// </summary>
    public sealed class GlobalDefs
    {
        public static readonly string LocalStr = "LocalPreview";
        public static readonly int ElectionDuration = 30000;
        /// <summary>
        /// Zone host passed through unchanged from the server manager.
        /// </summary>
        public static string TorreRaZoneServerAddress
        {
            get { return ServerManager.GetManager().ZoneHost; }
        }
        public static string ServerHost
        {
            get
            {
                return ServerManager.GetManager().GetBusinessHost();
            }
        }

        public GlobalDefs()
        {
        }
    }

    /// <summary>
    /// Account and password login body; every public field is sent under its own name as a JSON
    /// key, and unset string fields stay null.
    /// </summary>
    public class LoginRequest
    {

        public string account;
        public string password;
        public string deviceSn;
        public string deviceDisplayName;
        public int deviceType;
        public string model;
        /// <summary>
        /// Builds a log-friendly text of the request from account, device and model fields only;
        /// the password is not part of the output.
        /// </summary>
        public override string ToString()
        {
            return "LoginRequest [account=" + account + ", deviceSn=" + deviceSn + ", deviceDisplayName=" + deviceDisplayName + ", type=" + deviceType.ToString() + ", model=" + model + "]";
        }
    }

    /// <summary>
    ///  三方应用登录请求体
    /// </summary>
    public class ThirdLoginRequest
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string code = null;
        /// <summary>
        /// 三方登录平台
        /// </summary>
        public string thirdPlatform = null;
        /// <summary>
        /// 账户 账户和密码非必填项
        /// </summary>
        public string account = null;
        /// <summary>
        /// 设备 SN
        /// </summary>
        public string deviceSn = null;
        /// <summary>
        /// 设备类型 256
        /// </summary>
        public Int32 deviceType;
        /// <summary>
        /// 设备名称
        /// </summary>
        public string deviceDisplayName = null;
        /// <summary>
        /// 设备型号
        /// </summary>
        public string model = null;
        /// <summary>
        /// CPU 类型
        /// </summary>
        public string cpu = null;
        /// <summary>
        /// 核心数
        /// </summary>
        public Int32 cores;
        /// <summary>
        /// 频率
        /// </summary>
        public Int32 freq;
        /// <summary>
        /// APP 推送
        /// </summary>
        public string deviceToken = null;
        /// <summary>
        /// SDK 版本
        /// </summary>
        public string softVersion = null;
        /// <summary>
        /// 硬件
        /// </summary>
        public string hardVersion = null;
        /// <summary>
        /// app包名
        /// </summary>
        public string packageName = null;
        /// <summary>
        /// 密码
        /// </summary>
        public string password;

    }

    /// <summary>
    ///  LX登录请求体
    /// </summary>
    public class LXLoginRequest
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string code = null;
        /// <summary>
        /// 设备 SN
        /// </summary>
        public string deviceSn = null;
        /// <summary>
        /// 设备类型 256
        /// </summary>
        public string deviceType;
        /// <summary>
        /// 设备名称
        /// </summary>
        public string deviceDisplayName = null;
        /// <summary>
        /// 设备型号
        /// </summary>
        public string model = null;
        /// <summary>
        /// CPU 类型
        /// </summary>
        public string cpu = null;
        /// <summary>
        /// 核心数
        /// </summary>
        public Int32 cores;
        /// <summary>
        /// 频率
        /// </summary>
        public string freq;
        /// <summary>
        /// APP 推送
        /// </summary>
        public string deviceToken = null;
        /// <summary>
        /// SDK 版本
        /// </summary>
        public string softVersion = null;
        /// <summary>
        /// 硬件
        /// </summary>
        public string hardVersion = null;
        /// <summary>
        /// app包名
        /// </summary>
        public string packageName = null;
    }

    /// <summary>
    /// Assistant login body, carrying either a user name and password or a token next to the device
    /// serial.
    /// </summary>
    public class LoginAssistantRequest
    {
        public string userName;
        public string password;
        public string deviceSn;
        public string token;
        /// <summary>
        /// Writes only userName and deviceSn, so password and token never appear in logs built from
        /// this text.
        /// </summary>
        public override String ToString()
        {
            return "LoginRequest [userName=" + userName + ", deviceSn=" + deviceSn;
        }
    }

    /// <summary>
    /// QR code login body; the token stands in for account credentials, and the device description
    /// fields mirror those in LoginRequestBase.
    /// </summary>
    public class QrCodeLoginRequest
    {
        public String deviceSn;
        public String token;
        public String deviceDisplayName;
        public Int32 deviceType;
        public String model;
        public String cpu;
        public Int32 cores;
        public Int32 freq;
        public string softVersion;
        public string hardVersion;
        public string packageName;
    }

    /// <summary>
    /// Phone login adds an account and package name to the shared base fields, including the
    /// numeric verificationCode.
    /// </summary>
    public class PhoneLoginRequest : LoginRequestBase
    {
        public string account;
        public string packageName;
    }
    /// <summary>
    /// Register-then-login body: the base device fields plus a login identifier, a password and a
    /// nested user object holding phone and display name.
    /// </summary>
    public class PhoneRegisterAndLoginRequest : LoginRequestBase
    {
        public string loginIdentifier;
        public string password;
        public PhoneRegisterAndLoginUser user;
        public int hasActivityQualification;
        public string registerSource;
    }
    public class PhoneRegisterAndLoginUser
    {
        public string cellPhone;
        public string displayName;
    }


    /// <summary>
    /// Base for the phone requests; because verificationCode is an int, a code with leading zeros
    /// loses them when it is stored here.
    /// </summary>
    public class LoginRequestBase
    {
        public int verificationCode;
        public string deviceSn;
        public int deviceType;
        public string deviceDisplayName;
        public string model;
        public string cpu;
        public Int32 cores;
        public Int32 freq;
        public string deviceToken;
        public string softVersion;
        public string hardVersion;
        public string registerType;

    }

    /// <summary>
    /// Main login result, holding the user profile, the bound device, the session securityKey and
    /// the media limits.
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// Each entity just have one instance, so set its ID to 1 as a const value
        /// </summary>
        public const long STATIC_ID = 1;

        public long id;
        public UserProfile userProfile;
        public UserDevice userDevice;
        public string securityKey;
        public string resolution;
        public int frameRate;
        public string rxResolution;
        public int rxFrameRate;
        public string serverUrl;
        public string indentity;
        public string kickedOutPrompt;
        public string nemoNumber;//登录的时候返回的nemoNumber
        public bool userInEnterprise;
        public bool admin;
        /// <summary>
        /// Ticket data reuses a type from the service layer rather than one declared in this file.
        /// </summary>
        public VellaLix.Service.Types.ScanLoginTickets tickets;
        public bool enterpriseAdmin;
        public string callUri;

        /// <summary>
        /// 企业Table变化的时间[毫秒]
        /// </summary>
        public long enterpriseSecurityConfigTimeMillis;
    }

    /// <summary>
    /// Endpoint activation result; enterpriseId starts empty instead of null, so it stays empty
    /// when the reply has no such key.
    /// </summary>
    public class LoginEPResponse
    {
        public string securityKey;
        public string sn;
        public string number;
        public long id;
        public string name;
        public string expTime;
        public int effectiveDays;
        public string callUri;
        public bool probation;
        public string enterpriseId = string.Empty;
    }

    /// <summary>
    /// 企业设备管理激活码 response
    /// </summary>
    public class TouchLicenseActiveResp
    {
        /// <summary>
        /// Activation result: the success flag plus the expiry text and the remaining day count.
        /// </summary>
        public bool success;
        public string expTime;
        public int effectiveDays;
    }

    /// <summary>
    /// Envelope for third-party login replies, with a status code, an info text and the payload in
    /// data.
    /// </summary>
    public class ThirdLoginResponse
    {
        public string info { get; set; }
        public int status { get; set; }
        public ThirdLoginData data { get; set; }
    }

    /// <summary>
    /// Payload of the third-party login; it carries a subset of the LoginResponse fields as
    /// properties.
    /// </summary>
    public class ThirdLoginData
    {
        public UserProfile userProfile { get; set; }
        public UserDevice userDevice { get; set; }
        public string securityKey { get; set; }
        public string resolution { get; set; }
        public int framerate { get; set; }
        public string rxResolution { get; set; }
        public int rxFramerate { get; set; }
        public string nemoNumber { get; set; }
        public string indentity { get; set; }
        public bool userInEnterprise { get; set; }
        public string callUri { get; set; }
    }


    /// <summary>
    /// Result of the assistant login, keyed by a numeric userId plus enterprise and department ids.
    /// </summary>
    public class LoginAssistantResponse
    {
        public long userId;
        public string securityKey;
        public string enterpriseId;
        public string deptId;
        public string displayName;
    }

    /// <summary>
    /// Envelope for token login, where data carries the full LoginResponse.
    /// </summary>
    public class TokenLoginResponse
    {
        public int status;
        public string msg;

        public LoginResponse data;
    }

    /**
     * This class stores detailed spec of current PC hardware
     */
    public class CPUSpec
    {
        /// <summary>
        /// The logger is named after the class, so CPU probe errors can be told apart in the log
        /// output.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CPUSpec).Name);

        /// <summary>
        /// Defaults remain when WMI returns nothing or throws: the name "unknown" and zero for
        /// every count, which GetPCSpec then reads as the lowest tier.
        /// </summary>
        public string CPU_Name = "unknown";
        public int CPU_MaxClockSpeed = 0;
        public int CPU_NumberOfCores = 0;
        public int CPU_NumberOfLogicalProcessors = 0;

        /// <summary>
        /// Probes the processor while constructing, so creating an instance runs a WMI query;
        /// building it once and reusing it avoids querying again.
        /// </summary>
        public CPUSpec()
        {
            try
            {
                // Queries the standard Win32_Processor WMI class for only the four properties
                // copied below.
                SelectQuery query = new SelectQuery("select Name,MaxClockSpeed,NumberOfCores,NumberOfLogicalProcessors from Win32_Processor  ");
                ManagementObjectSearcher search = new ManagementObjectSearcher(query);
                // The query yields one object per processor; each pass overwrites the fields, so
                // on a multi-socket machine the last processor's values remain.
                foreach (ManagementObject info in search.Get())
                {
                    CPU_Name = info.Properties["Name"].Value.ToString();
                    // Each value goes through ToString and int.Parse; a null or non-numeric value
                    // throws, and any fields assigned earlier in that pass keep their new values.
                    CPU_MaxClockSpeed = int.Parse(info.Properties["MaxClockSpeed"].Value.ToString());
                    CPU_NumberOfCores = int.Parse(info.Properties["NumberOfCores"].Value.ToString());
                    CPU_NumberOfLogicalProcessors = int.Parse(info.Properties["NumberOfLogicalProcessors"].Value.ToString());

                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the constructor never throws and callers
                // get defaults or partially filled fields.
                log.Error("Failed to get CPU spec:ex=" + e.ToString());
            }
        }
    }

    /// <summary>
    /// Call and media settings for this client, built from the device type and the CPU tier and
    /// serialized with the field names below as keys.
    /// </summary>
    public class Provision
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(RestAPI).Name);

        /**
         * SEE:ConferenceService.ProvisionForConference()
         */

        public string id = string.Empty;

        /// <summary>
        /// The inline note says this default stays aligned with the server.
        /// </summary>
        public string uri = "@DESK";//跟服务器对齐
        public string displayName = "";

        public string softwareVersion = "";
        public string callMode = "AUDIO_VIDEO";
        public bool enableOpus = true;
        public bool enableDba = true;
        public string layoutMode = "1+N";
        public Int64 deviceId = 0;
        public bool enableIce = false;
        public string stunServer = "";

        public Int32 iceRto = 500;
        public Int32 iceRc = 5;
        public Int32 iceRm = 16;

        /// <summary>
        /// Starts at 1 and is overwritten by updateScreenCount from the typed constructor; the
        /// parameterless constructor keeps 1.
        /// </summary>
        public Int32 screenNum = 1;

        public string deviceType = string.Empty;

        /// <summary>
        /// Zero here is the starting value; the typed constructor sets a per-device cap, and any
        /// type it does not match keeps zero.
        /// </summary>
        public Int32 maxRecvVideo = 0;

        /// <summary>
        /// Uplink and downlink limits start at the same value, and neither constructor changes
        /// them.
        /// </summary>
        public long KEY_DBA_DOWN_LINK_LIMIT = 8192000L;
        public long KEY_DBA_UP_LINK_LIMIT = 8192000L;

        public Int32 maxFrameRateTx = 0;
        public Int32 maxFrameRateRx = 0;
        public string maxResolutionTx = "";
        public string maxResolutionRx = "";

        public Int32 maxFrameRateCVRx = 0;
        public Int32 maxFrameRateCVTx = 0;
        public string maxResolutionCVRx = "";
        public string maxResolutionCVTx = "";

        /// <summary>
        /// Layout mode starts as "1+N", so the inline rule on the next line applies whenever groups
        /// are added.
        /// </summary>
        public List<string> encoderGroups = new List<string>();// be careful: to add Encoder goup, must set layoutMode = LAYOUT_MODE_CUSTOM;
        public string maxResolutionPvtxCapture = "1920_1080";
        public Int32 maxFrameRatePvtxCapture = 60;

        public bool toggleCustomLayout = false;

        public bool uiNeedRoster = false;

        public bool enablePreLayout = false;

        public Int32 feccOri = 0;

        public string KEY_FORCE_MEDIA_REMOTE_ADDR = "";

        public string RemoteSDKConfig = "{}";

        public string mediaConfig = "{}";
        public string SocksProxyIp = "";
        public Int32 SocksProxyPort = 8888;
        public string SocksProxyUserName = "";
        public string SocksProxyPassword = "";
        public bool enableThumb360p = false;
        public string matrixApplicationServer = "";
        public bool enableFaceDetect = false;

        //For encrypton in microsoft Teams detachable meeting
        public string securityKey = "";

        // waiting room
        public bool enableWaitingRoom = true;

        /// <summary>
        /// Leaves every field at its declared default and does no hardware or screen probing.
        /// </summary>
        public Provision()
        {

        }

        /// <summary>
        /// Runs in three steps: count the screens, cap the CV rates from the CPU tier, then apply
        /// per-device values. A type not matched below keeps an empty deviceType and zero
        /// maxRecvVideo.
        /// </summary>
        public Provision(WinDeviceType type, CPUSpec cpuSpec)
        {
            updateScreenCount();

            // Only the two low tiers change anything; NormalSpec keeps the CV limits at 0 and "".
            PCPerfSpec spec = GetPCSpec(cpuSpec);
            switch (spec)
            {
                // The lowest tier also caps CV send resolution at 1280x720, while LowSpec caps
                // only the frame rates at 15.
                case PCPerfSpec.VeryLowSpec:
                    maxFrameRateCVRx = 15;
                    maxFrameRateCVTx = 15;
                    maxResolutionCVTx = "1280_720";
                    break;
                case PCPerfSpec.LowSpec:
                    maxFrameRateCVRx = 15;
                    maxFrameRateCVTx = 15;
                    break;
            }


            // This device type alone sets its own send and receive caps of 60 fps at 1920x1080 and
            // turns off the waiting room, which defaults to on.
            if (type == WinDeviceType.BRUCE)
            {
                maxFrameRateTx = 60;
                maxFrameRateRx = 60;
                maxResolutionTx = "1920_1080";
                maxResolutionRx = "1920_1080";
                deviceType = "BRUCE";
                maxRecvVideo = 32;
                displayName = "BRUCE";
                feccOri = 22;
                enableIce = false;
                toggleCustomLayout = true;
                uiNeedRoster = true;
                enableWaitingRoom = false;
            }
            else if (type == WinDeviceType.PC_CLIENT)
            {
                // PC client takes the largest receive count of the desk types (56) and is the only
                // type that enables the pre-layout.
                deviceType = "DESK";
                maxRecvVideo = 56;
                toggleCustomLayout = true;
                uiNeedRoster = true;
                enablePreLayout = true;
            }
            else if (type == WinDeviceType.DISPATCHER_CLIENT)
            {
                deviceType = "DESK";
                maxRecvVideo = 9;
                toggleCustomLayout = true;
                uiNeedRoster = true;
            }
            else if (type == WinDeviceType.APPSDK)
            {
                // The SDK type turns roster and custom layout off, matching the field defaults.
                deviceType = "DESK";
                maxRecvVideo = 10;
                toggleCustomLayout = false;
                uiNeedRoster = false;
            }
            else if (type == WinDeviceType.PC_ASSISTANT)
            {
                deviceType = "DESK";
                maxRecvVideo = 4;
                toggleCustomLayout = true;
                uiNeedRoster = true;
            }
        }

        /// <summary>
        /// Reads the screen list from Windows Forms; the null check keeps the previous count if no
        /// array is returned.
        /// </summary>
        public void updateScreenCount()
        {
            Screen[] allScreen = Screen.AllScreens;
            if (allScreen != null)
            {
                screenNum = allScreen.Length;
            }
        }

        /// <summary>
        /// Ranks the CPU by logical processors times max clock. With 2 at 2500, 5000 is below 6000,
        /// so VeryLowSpec; with 2 at 3200 the result is LowSpec. With 4 at 1500, 6000 is below
        /// 6400, so LowSpec; with 8 at 3000 the result is NormalSpec. Zeroed defaults give
        /// VeryLowSpec.
        /// </summary>
        private PCPerfSpec GetPCSpec(CPUSpec cpuSpec)
        {
            // CPU_Name defaults to "unknown", so ToUpper has a string even when the WMI probe
            // failed.
            string tempName = cpuSpec.CPU_Name.ToUpper();
            bool isIntel = tempName.Contains("INTEL");

            // The product is taken in int and then cast to unsigned, so the thresholds below
            // compare in that unsigned form.
            uint totalPower = (UInt32)(cpuSpec.CPU_NumberOfLogicalProcessors * cpuSpec.CPU_MaxClockSpeed);



            // Any machine below 4 logical processors goes down this branch and can never reach
            // NormalSpec.
            if (cpuSpec.CPU_NumberOfLogicalProcessors < 4) // Duel core
            {
                if (totalPower < 6000) return PCPerfSpec.VeryLowSpec;
                else return PCPerfSpec.LowSpec;
            }
            //Quad Core
            else if (totalPower < 6400)
            {

                // With 4 or more logical processors, a total below 6400 still counts as low.
                return PCPerfSpec.LowSpec;
            }
            else return PCPerfSpec.NormalSpec;
        }

    }

    /// <summary>
    /// Network test endpoint described in server configuration; port 0 and empty strings mean that
    /// no values were supplied.
    /// </summary>
    public class NetTestServer
    {
        public string name = string.Empty;
        public string ip = string.Empty;
        public UInt16 port = 0;
    }

    /// <summary>
    /// One selectable site path; only the properties travel in JSON.
    /// </summary>
    public class SitePath
    {
        public string id { get; set; }
        public string locationOfSitecode { get; set; }
        public string enterpriseOfSitecode { get; set; }
        /// <summary>
        /// isAdded is local state only: it is never serialized, and it starts false on every
        /// deserialized instance.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public bool isAdded = false;
        public string nettoolserver { get; set; }
        // 2020 ga8，新增
        public string displayName { get; set; }
        public string enterpriseid { get; set; }
        public string detail { get; set; }
    }
    public class testRest
    {
        public string result;
    }
    public class Accessories
    {
        public string bypassproxy_port;
        public string retry_count;
        public string retry_duration;
    }
    public class AccessoriesParse
    {
        /// <summary>
        /// Typed form of Accessories, whose JSON values arrive as strings; the defaults are false
        /// and zero.
        /// </summary>
        public bool bypassproxy = false;
        public Int32 retry_count = 0;
        public Int32 retry_duration = 0;
    }
    /// <summary>
    /// Connection test entry from server configuration, holding the raw test and accessory strings
    /// plus the address and timeout.
    /// </summary>
    public class connectionTestInfo
    {
        public testRest test;
        public Accessories accessories;
        public string addr;
        public int timeout;
        /// <summary>
        /// accessoriesParse is skipped by JSON and starts null, so code reading it must check for
        /// null first.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public AccessoriesParse accessoriesParse = null;
    }

    public class ErrorCodeResource
    {
        public string version = string.Empty;
        public string link = string.Empty;
    }

    /// <summary>
    /// Server configuration reply; each string is one service URL or value, and missing keys stay
    /// null.
    /// </summary>
    public class ServerConfigResponse
    {
        /* pc的新配置信息(产线信息,官网信息等) */
        public string serviceLine;
        public string vodBroker;
        public string vodPub;
        public string logServer;
        public string appDownload;
        public string officialSite;
        public string bbs;
        public string shopping;
        public string accessServer;
        public string vodUpload;
        public string aiUpload;
        public string albumServerPrefix;
        public string albumServerClearPrefix;
        public string stunserver;
        public string emptyAlbumImage;
        public string contentSourceServer;
        public string semanticServer;
        public string serviceNumber;
        public string vodBrokerHost;
        public string nemoPublicnemo;
        public string customerServiceNemo;
        public string yellowPageUrl;
        public string conferenceControlUrl;
        public string meetingControl;
        public string shareCenterUrl;
        public string pcclientLiveEntryUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcContactUrl;
        public string webServerUrl;
        public string clientDownloadUrl;
        public string hardwareLiveUrl;
        public string pcMeetingDetailUrl;
        public string meetingControlMemebersUrl;
        public string commandClientCurrentUrl;
        /// <summary>
        /// The nested collections also stay null when the reply omits them, so code reading them
        /// must check for null first.
        /// </summary>
        public connectionTestInfo[] connectionTest;
        public NetTestServer netTestServer;
        public List<SitePath> sitePath;
        public ErrorCodeResource errorCode;

        public string matrixApplicationServer;

        public string shortConnectUrl;

        public string deviceSettingsWebViewPrefix;

        public string commandClientPrefix;

        public string educlient;
        public string eduFolderUrl;
        public string commandClientPrefixHTTP;

        public string whiteBoard;
        public string joinEntQRCodeUrl;
        //新增
        public string clientIm;
        public string displayNameSupportCharacters;


    }

    public class PathItem
    {
        public string sitePathId;
        public string provider;
        public string networkType;
    }

    /// <summary>
    /// Site entry holding its path options; pathList is a field, not a property, but Newtonsoft
    /// still maps it by name.
    /// </summary>
    public class SiteItem
    {
        public string displayName { get; set; }
        public string enterpriseId { get; set; }
        public string enterpriseOfSiteCode { get; set; }
        public string locationOfSiteCode { get; set; }
        public string sublocationOfSiteCode { get; set; }
        public List<PathItem> pathList;
        /// <summary>
        /// The chosen path id is local to the client and is excluded from JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public string currentSitePathId;
    }

    public class RouteItem
    {
        public string displayName { get; set; }
        public string currentSitePathId { get; set; }

        public string locationOfSiteCode { get; set; }
    }

    /// <summary>
    /// Route options reply, giving the currently selected path id and the list of sites to choose
    /// from.
    /// </summary>
    public class RouteOptionsResponse
    {
        public string currentSitePathId;

        public List<SiteItem> siteList;
    }

    public class NetToolServerResponse
    {
        public string netTestServer;
    }

    /// <summary>
    /// UserDevice 类
    /// </summary>
    public class UserDevice
    {
        /// <summary>
        /// The constants are not serialized: the *_FIELD strings equal the names of the matching
        /// fields below, and TYPE_APP and TYPE_NEMO are values for type.
        /// </summary>
        public Config config { get; set; }
        public const string PRIVILEGE_FIELD = "privilege";
        public const string USERPROFILEID_FIELD = "userProfileID";
        public const string TYPE_FIELD = "type";
        public const string AVATAR_FIELD = "avatar";
        public const string NEMO_NUMBER_FIELD = "nemoNumber";
        public const int TYPE_APP = 1;
        public const int TYPE_NEMO = 2;
        public long id;
        public int type;
        public string nemoNumber;
        public long userProfileID;
        public string displayName;
        public string avatar;
        public string deviceSN;
        public string securityKey;
        public long expirationTime;
        public int privilege;
        public bool privacy;
        public string presence;
        public bool seenDevice;
        public bool isPublicNemo;
        public string enterpriseId;
        public long bindTimestamp;
        public string deviceModel;
        public string adminDisplayName;
        public long firstBindTime;
        public bool autoBound;
        public string fingerprint;
        public int subType;
        public string category;
        public string departmentId;
        public string officeDevice;
    }
    /// <summary>
    /// user data
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// The field-name constant equals the name of the profilePicture field.
        /// </summary>
        public const string PROFILE_PICTURE_FIELD = "profilePicture";

        public long id;
        public string displayName;
        public string cellPhone;
        public string profilePicture;
        public string roundPicture;
        public bool debug;
        public bool privacy;
        public bool hasObserverPermission;
        public string email;
        public bool validate;
        public long passwordExpireTime;
        public int type;
        public int requestTimestamp;
        public string userId;
        public string countryCode;
        public long userCreateTime;
        public string identityKey;
        public string enterpriseId;
        public string departmentId;
        public string callNum;
        public string userFlag;

    }

    /// <summary>
    /// response for version check
    /// </summary>
    public class VersionResponse
    {

        /// <summary>
        /// Version check reply; latestVersion, minSupportVersion and versionCode are ints, so
        /// version comparisons can be done numerically.
        /// </summary>
        public string appUrl;
        public string platform;
        public int latestVersion;
        public string releaseNote;
        public long releaseTime;
        public int minSupportVersion;
        public string versionName;
        public int versionCode;
        public int devRevision;
        public string type;
        public string md5;
    }

    /// <summary>
    /// Extra detail attached to a REST error; the strings default to empty, so they are never null
    /// even when absent.
    /// </summary>
    public class RestAPIExecptionDetail
    {
        public long limitTime;
        public string account = string.Empty;
        public string loginType = string.Empty;
        public string needLoginType = string.Empty;
    }
    /// <summary>
    /// Error reply body, which can carry separate user and developer messages, a numeric code and
    /// an optional detail object that may be null.
    /// </summary>
    public class RestAPIExecptionResponse
    {
        public string moreInfo;
        public string userMessage;
        public string developerMessage;
        public int errorCode;
        public RestAPIExecptionDetail detail;
    }
}
