using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using VellaLix.Utils.Common;

namespace VellaLix.Utils {
  public class ServerManager {
    private static readonly ILog Log = LogManager.GetLogger("ServerManager");

    public const string SchemeHttp = "http";
    public const string SchemeHttps = "https";

    public const int PortHttpDefault = 80;
    public const int PortHttpsDefault = 443;

    public const int PortMin = 0;
    public const int PortMax = 65535;

    public const string HostDev = "dev.meetcloud.example";
    public const string HostTestDev = "testdev.meetcloud.example";
    public const string HostCloud = "cloud.meetcloud.example";
    public const string HostZone = "zone.meetcloud.example";
    public const string HostZoneDev = "zonedev.meetcloud.example";
    public const string HostEducation = "education.meetcloud.example";
    public const string HostMitaRo = "portal.partnerlab.example";

    public const string UrlCustomScheduleMeeting =
      "https://cdn.meetcloud.example/h5/CustomVersion/generic32/meetingSchedule/index.html";

    public const string UrlCustomMyFolder = "http://cdn.meetcloud.example/h5/CustomVersion/generic32/myFolder/index.html";

    /// <summary>
    /// Lazy&lt;T&gt; with its default thread-safe mode runs the private constructor at most once,
    /// even when several threads make the first GetManager call at the same time.
    /// </summary>
    private static readonly Lazy<ServerManager> Lazy = new Lazy<ServerManager>(() => new ServerManager());

    public static ServerManager GetManager() { return Lazy.Value; }

    /// <summary>
    /// IsPrdEnv is false until Init(true) is called, so before that this returns the zone dev host.
    /// </summary>
    public string ZoneHost {
      get { return IsPrdEnv ? HostZone : HostZoneDev; }
    }

    public string UpgradeType {
      get { return IsPrdEnv ? "release" : "adhoc"; }
    }

    public bool IsCustomServer { get; private set; }
    public bool IsShowCustomServerName { get; private set; }
    public bool ServerHostEditable { get; private set; }
    public bool ServerPortEditable { get; private set; }
    public List<CustomServer> CustomServers { get; private set; }
    public bool IsPrdEnv { get; private set; }
    public string ScheduleMeetingUrl { get; private set; }
    public string MyFolderUrl { get; private set; }

    /// <summary>
    /// Each access builds a new CustomServer, so a caller that changes the returned object does not
    /// affect later reads.
    /// </summary>
    public static CustomServer PrdServer {
      get {
        return new CustomServer {
          Name     = "Prd",
          Host     = HostCloud,
          HttpPort = PortHttpsDefault,
          HttpsPort = PortHttpsDefault
        };
      }
    }

    public static CustomServer DevServer {
      get { return new CustomServer { Name = "Dev", Host = HostDev, HttpPort = PortHttpDefault, HttpsPort = PortHttpsDefault }; }
    }

    public static CustomServer TestDevServer {
      get {
        return new CustomServer {
          Name      = "TestDev",
          Host      = HostTestDev,
          HttpPort  = PortHttpDefault,
          HttpsPort = PortHttpsDefault,
        };
      }
    }

    public static CustomServer Qa39Server {
      get {
        return new CustomServer {
          Name      = "QA39",
          Host      = "qa39.meetcloud-qa.example",
          HttpPort  = 8081,
          HttpsPort = 9443,
        };
      }
    }

    /// <summary>
    /// Only the two page URLs are set here; the environment flag and the custom server settings
    /// keep their defaults (false and a null list) until Init and UpdateAppFunConfig run.
    /// </summary>
    private ServerManager() {
      ScheduleMeetingUrl = GetScheduleMeetingUrl();
      MyFolderUrl        = GetMyFolderMeetingUrl();
    }

    /// <summary>
    /// The result begins with '&amp;' so it can be appended to a URL that already has a query; for
    /// example, true gives "&amp;hidePublicShare=false".
    /// </summary>
    public String GetMyFolderPublicShareParam(bool isShowShare) {
      return "&hidePublicShare=" + (isShowShare ? "false" : "true");
    }

    /// <summary>
    /// Each flag is inverted into a hide parameter; for example, (true, false) gives
    /// "&amp;hideScheduleShare=false&amp;hidePhoneJoin=true".
    /// </summary>
    public String GetScheduleShareParam(bool isShowShare, bool isShowPhoneJoin) {
      return "&hideScheduleShare=" + (isShowShare ? "false" : "true") + "&hidePhoneJoin=" + (isShowPhoneJoin ? "false" : "true");
    }
    
    private static string GetScheduleMeetingUrl() {
      return UrlCustomScheduleMeeting;
    }

    private static string GetMyFolderMeetingUrl() {
      return UrlCustomMyFolder;
    }

    public void Init(bool isPrd) { IsPrdEnv = isPrd; }

    /// <summary>
    /// The list itself is stored rather than a copy, so later changes the caller makes to it show
    /// up in the host and port lookups.
    /// </summary>
    public void UpdateAppFunConfig(bool isCustomServer,
                                   List<CustomServer> servers,
                                   bool isShowServerName,
                                   bool hostEditable,
                                   bool portEditable) {
      IsCustomServer = isCustomServer;
      CustomServers = servers;
      IsShowCustomServerName = isShowServerName;
      ServerHostEditable = hostEditable;
      ServerPortEditable = portEditable;
    }

    /// <summary>
    /// In the production environment, the checks are: the "mitaro" key wins, then the first custom
    /// server if custom mode is on and the list is non-empty, then the zone host. Outside
    /// production, only the entry assembly name decides.
    /// </summary>
    public string GetBusinessHost() {
      if (IsPrdEnv) {
        if (IsMitaRoApp()) {
          return HostMitaRo;
        } else if (IsCustomServer && CustomServers?.Count > 0) {
          return CustomServers[0].Host;
        } else {
          return HostZone;
        }
      } else {
        return IsXyDispatcher() ? HostDev : HostTestDev;
      }
    }

    /// <summary>
    /// Unlike GetBusinessHost, this also needs a non-empty customer key. The custom-server flag
    /// alone still yields the default port 80.
    /// </summary>
    public int GetHttpPort() {
      if (IsCustomApp() && IsCustomServer && CustomServers?.Count > 0) {
        return CustomServers[0].HttpPort;
      } else {
        return PortHttpDefault;
      }
    }

    public int GetHttpsPort() {
      if (IsCustomApp() && IsCustomServer && CustomServers?.Count > 0) {
        return CustomServers[0].HttpsPort;
      } else {
        return PortHttpsDefault;
      }
    }

    /// <summary>
    /// A null or empty customer key means the standard build.
    /// </summary>
    public static bool IsCustomApp() { return !string.IsNullOrEmpty(VersionUtil.CustomerizedKey); }

    /// <summary>
    /// Ordinal, case-sensitive comparison; a null key gives false rather than throwing.
    /// </summary>
    public static bool IsMitaRoApp() { return "mitaro".Equals(VersionUtil.CustomerizedKey); }

    public static bool IsXyDispatcher() {
      // GetEntryAssembly can return null, for example when the code is hosted from unmanaged code,
      // so the null-conditional keeps this check from throwing. Contains here is case-sensitive.
      String name = Assembly.GetEntryAssembly()?.FullName;
      return !string.IsNullOrEmpty(name) && name.Contains("Dispatcher");
    }

    /// <summary>
    /// TryParse writes 0 on failure, and that is then replaced with the default; for example,
    /// "8443" gives 8443, while null or "abc" gives defaultPort. Values outside PortMin..PortMax,
    /// such as "70000", are returned as parsed.
    /// </summary>
    public static void ParsePort(out int port, string data, int defaultPort) {
      if (!int.TryParse(data, out port)) {
        port = defaultPort;
      }
    }
  }

  public class CustomServer {
    public string Name { get; set; }
    public string Host { get; set; }
    public int    HttpPort  { get; set; }
    public int    HttpsPort { get; set; }
  }

  /// <summary>
  /// <code>URLUtil</code>包含了处理URL对象及相应方法的工具
  /// </summary>
  public class URLUtil {
    public static System.Uri httpUri(string host, string path, string query) {
      string strURL = string.Empty;

      if (host.IndexOf("//") == -1) {
        strURL = "https://" + host + path;
      } else {
        strURL = host + path;
      }

      // A null or empty query adds nothing. Otherwise it is joined with '&' if path already
      // carries a '?', and with '?' if not; for example, path "/x?a=1" with query "b=2" gives
      // ".../x?a=1&b=2".
      if (query != null && query != "") {
        if (strURL.Contains("?")) {
          strURL += "&" + query;
        } else {
          strURL += "?" + query;
        }
      }
      return ResourceHelper.CreateUri(strURL);
    }
  }
}
