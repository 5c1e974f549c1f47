// Stand-in for the vendor's cloud that the engine's RestAPI talks to: a plain stand-in for a
// sign-in service and for a server that commands devices (configs, call-URL info, contacts,
// versions, log upload, route options). For tests and tries only, on 127.0.0.1.
//
//   dotnet CloudServer.dll PORT [account:password[:displayName] ...]
//
// State is kept in memory; answers are computed from the request: the account list given at
// start decides a login, what is PUT as a device config is what a GET returns, a call-URL info
// names the number asked for. A licence/activation path always refuses; a charge (billing)
// path answers unpaid. The REST paths are the ones RestUris builds (see README.md).
// Websockets (Sockets.cs): the push channel at the address the server config names, which
// tells a device of its changed config and relays what the administrator's console sends;
// the whiteboard and annotation boards, which relay what one client draws to the others.
// Uploaded logs are kept in memory: a GET on the upload path lists their names and sizes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CloudServer
{
    internal class Account
    {
        public string Name;
        public string Password;
        public string DisplayName;
        public long UserId;
        public long DeviceId;
    }

    internal partial class Program
    {
        private static readonly object sLock = new object();
        private static readonly Dictionary<string, Account> sAccounts = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> sSessions = new Dictionary<string, Account>();   // securityKey -> account
        private static readonly Dictionary<long, JsonObject> sDeviceConfigs = new Dictionary<long, JsonObject>();
        private static readonly Dictionary<long, JsonArray> sCallHistory = new Dictionary<long, JsonArray>();
        private static readonly Dictionary<string, string> sSmsCodes = new Dictionary<string, string>();      // phone -> code
        private static readonly Dictionary<string, string> sQrTokens = new Dictionary<string, string>();      // token -> confirmed account ("" = waiting)
        private static readonly Dictionary<long, string> sSitePath = new Dictionary<long, string>();
        private static readonly List<JsonObject> sUploadedLogs = new List<JsonObject>();
        private static readonly Random sRandom = new Random();
        private static long sNextUserId = 1001;
        private static string sBase;

        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: CloudServer PORT [account:password[:displayName] ...]");
                return 2;
            }
            foreach (string spec in args.Skip(1))
            {
                string[] parts = spec.Split(':');
                if (parts.Length >= 2)
                {
                    AddAccount(parts[0], parts[1], parts.Length > 2 ? parts[2] : parts[0]);
                }
            }
            sBase = "http://127.0.0.1:" + port;
            var listener = new HttpListener();
            listener.Prefixes.Add(sBase + "/");
            listener.Start();
            Console.WriteLine("CloudServer listening on " + sBase + "/");
            Console.Out.Flush();
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                Task.Run(() => Serve(ctx));
            }
            return 0;
        }

        private static Account AddAccount(string name, string password, string displayName)
        {
            long id = sNextUserId++;
            var account = new Account { Name = name, Password = password, DisplayName = displayName, UserId = id, DeviceId = id + 1000000 };
            sAccounts[name] = account;
            return account;
        }

        private class Answer
        {
            public int Code = 200;
            public byte[] Body = Array.Empty<byte>();
            public string Type = "application/json;charset=UTF-8";
        }

        private static Answer Json(JsonNode node, int code = 200)
        {
            return new Answer { Code = code, Body = Encoding.UTF8.GetBytes(node.ToJsonString()) };
        }

        // the error body the client reads (RestAPIExecptionResponse)
        private static Answer Error(int httpCode, int errorCode, string message)
        {
            return Json(new JsonObject { ["errorCode"] = errorCode, ["userMessage"] = message, ["developerMessage"] = message }, httpCode);
        }

        private static void Serve(HttpListenerContext ctx)
        {
            if (ctx.Request.IsWebSocketRequest)
            {
                ServeWebSocket(ctx).GetAwaiter().GetResult();
                return;
            }
            Answer answer;
            try
            {
                var raw = new MemoryStream();
                ctx.Request.InputStream.CopyTo(raw);
                string body = Encoding.UTF8.GetString(raw.ToArray());
                lock (sLock)
                {
                    answer = Route(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ctx.Request.QueryString, body, raw.ToArray(), ctx.Request.ContentType);
                }
            }
            catch (Exception e)
            {
                answer = Error(500, 500, e.Message);
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + answer.Code);
            try
            {
                ctx.Response.StatusCode = answer.Code;
                ctx.Response.ContentType = answer.Type;
                ctx.Response.ContentLength64 = answer.Body.Length;
                ctx.Response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private static Answer Route(string method, string path, System.Collections.Specialized.NameValueCollection q, string body, byte[] raw, string contentType)
        {
            Match m = Match.Empty;
            JsonObject req = null;
            if (body.Length > 0 && body.TrimStart().StartsWith("{"))
            {
                try
                {
                    req = JsonNode.Parse(body) as JsonObject;
                }
                catch (JsonException)
                {
                    req = null;   // not json after all (a message the console relays as it is)
                }
            }

            // ---- sign-in service ----
            if (Regex.IsMatch(path, "^/api/rest/(iauth/v5/en/login|v3/en/loginwithauth|v3/bruce/loginv2)$"))
            {
                string name = (string)req?["account"];
                if (name != null && sAccounts.TryGetValue(name, out Account account) && account.Password != null && account.Password == (string)req["password"])
                {
                    return Json(LoginAnswer(account, (string)req["deviceSn"]));
                }
                return Error(403, 2001, "invalid account or password");
            }
            if ((m = Regex.Match(path, "^/api/rest/v3/en/(-?\\d+)/logout$")).Success)
            {
                string key = q["securityKey"] ?? "";
                if (!sSessions.TryGetValue(key, out Account account) || account.UserId.ToString() != m.Groups[1].Value)
                {
                    return Error(401, 90002, "invalid token");
                }
                sSessions.Remove(key);
                return Json(new JsonObject());
            }
            if (path == "/api/rest/v3/en/anonymous/login")
            {
                string display = (string)req?["deviceDisplayName"] ?? (string)req?["displayName"] ?? "guest";
                Account guest = AddAccount("anonymous-" + sNextUserId, null, display);
                return Json(LoginAnswer(guest, (string)req?["deviceSn"]));
            }
            if (Regex.IsMatch(path, "^/api/rest/v3/(en|bruce)/verificationCode$"))
            {
                string phone = (string)req?["phone"];
                if (string.IsNullOrEmpty(phone))
                {
                    return Error(403, 2033, "phone number is empty");
                }
                string code = sRandom.Next(100000, 1000000).ToString();
                sSmsCodes[phone] = code;
                Console.WriteLine("SMS to " + phone + ": " + code);   // the stand-in's "phone network"
                return Json(new JsonObject());
            }
            if (Regex.IsMatch(path, "^/api/rest/v3/(en|bruce)/iauth/phone/login$"))
            {
                string phone = (string)req?["account"] ?? "";
                string code = req?["verificationCode"]?.ToString();
                if (!sSmsCodes.TryGetValue(phone, out string sent) || sent != code)
                {
                    return Error(403, 2034, "verification code error");
                }
                sSmsCodes.Remove(phone);
                if (!sAccounts.TryGetValue(phone, out Account account))
                {
                    account = AddAccount(phone, null, (string)req["deviceDisplayName"] ?? phone);
                }
                return Json(LoginAnswer(account, (string)req["deviceSn"]));
            }
            if (path == "/api/rest/v1/en/activity/qr/show")
            {
                string token = Guid.NewGuid().ToString("N");
                sQrTokens[token] = "";
                return Json(new JsonObject { ["content"] = sBase + "/qr/" + token, ["token"] = token, ["expires"] = 120000 });
            }
            if (path == "/api/rest/v1/en/activity/qr/check")
            {
                string token = q["token"] ?? "";
                // the client's codes: 201 waiting, 203 expired (stop asking), 204 confirmed (log in with the token)
                if (!sQrTokens.TryGetValue(token, out string who))
                {
                    return Json(new JsonObject { ["code"] = 203, ["message"] = "expired" });
                }
                return Json(new JsonObject { ["code"] = who.Length > 0 ? 204 : 201, ["message"] = who.Length > 0 ? "confirmed" : "waiting" });
            }
            if (path == "/api/rest/v1/en/activity/qr/confirm")
            {
                // the phone that scans the code: signs in with an account and confirms the token
                string token = (string)req?["token"] ?? "";
                string name = (string)req?["account"];
                if (!sQrTokens.ContainsKey(token) || name == null || !sAccounts.TryGetValue(name, out Account account) || account.Password == null || account.Password != (string)req["password"])
                {
                    return Error(403, 2001, "invalid account or password");
                }
                sQrTokens[token] = name;
                return Json(new JsonObject());
            }
            if (Regex.IsMatch(path, "^/api/rest/v3/(en|bruce)/iauth/qr/login$"))
            {
                string token = (string)req?["token"] ?? "";
                if (!sQrTokens.TryGetValue(token, out string who) || who.Length == 0)
                {
                    return Error(403, 2001, "qr code not confirmed");
                }
                sQrTokens.Remove(token);
                return Json(LoginAnswer(sAccounts[who], (string)req["deviceSn"]));
            }
            if (Regex.IsMatch(path, "^/currentDomain/(user|bruce|bruce/soft)$"))
            {
                return Json(new JsonObject { ["domain"] = sBase });
            }
            if (Regex.IsMatch(path, "^/api/rest/v3/bruce/soft/activation$|/license/activation$|/licenseActive$"))
            {
                return Error(400, 700001, "licence refused");   // a licence is never granted here
            }
            if (path == "/api/rest/clientConfg/v3/getDefaultServerConfig")
            {
                return Json(ServerConfig());
            }
            if ((m = Regex.Match(path, "^/console/push/(\\d+)$")).Success && method == "POST")
            {
                // the administrator's console commands a user's devices: the body goes out as it is
                // on their push channel, as a message of the given component (2 business, 3 notification)
                int component = int.TryParse(q["component"], out int c) ? c : 2;
                return Json(new JsonObject { ["delivered"] = Push(a => a.UserId.ToString() == m.Groups[1].Value, component, raw) });
            }

            // ---- everything below needs a signed-in session ----
            Account me = null;
            string securityKey = q["securityKey"] ?? (string)req?["securityKey"];
            if (securityKey != null)
            {
                sSessions.TryGetValue(securityKey, out me);
            }
            if (me == null)
            {
                if (Known(path))
                {
                    return Error(401, 90002, "invalid token");
                }
                return Error(404, 404, "no such path");
            }

            if (Regex.IsMatch(path, "^/api/rest/(clientConfg/v3/(getUserServerConfig|getDeviceServerConfig)|v3/en/getServerConfig)$"))
            {
                return Json(ServerConfig());
            }
            if ((m = Regex.Match(path, "^/api/rest/v3/en/device/(\\d+)/configs$")).Success)
            {
                long deviceId = long.Parse(m.Groups[1].Value);
                if (deviceId != me.DeviceId)
                {
                    return Error(403, 2008, "not your device");
                }
                if (!sDeviceConfigs.TryGetValue(deviceId, out JsonObject config))
                {
                    config = new JsonObject();
                    sDeviceConfigs[deviceId] = config;
                }
                if (method == "PUT" || method == "POST")
                {
                    // properties not sent are not changed
                    foreach (var pair in req ?? new JsonObject())
                    {
                        config[pair.Key] = pair.Value?.DeepClone();
                    }
                    // the device hears of its new config on its push channel
                    PushNotification(a => a.DeviceId == deviceId, "DEVICE_CONFIG_CHANGED", new JsonObject { ["deviceId"] = deviceId.ToString(), ["config"] = config.DeepClone() });
                }
                return Json(config.DeepClone());
            }
            if ((m = Regex.Match(path, "^/api/rest/v3/en/user/(\\d+)/callhistory$|^/page/client/callhistoryBySk/(\\d+)$")).Success)
            {
                if (!sCallHistory.TryGetValue(me.UserId, out JsonArray list))
                {
                    list = new JsonArray();
                    sCallHistory[me.UserId] = list;
                }
                if (method == "PUT" || method == "POST")
                {
                    list.Add(req?.DeepClone() ?? new JsonObject());
                    return Json(JsonValue.Create(true));
                }
                return Json(list.DeepClone());
            }
            if (path == "/api/rest/v4/en/callUrlInfoV2" || path == "/api/rest/v4/en/incomingcallUrlInfo" || (m = Regex.Match(path, "^/api/rest/v3/en/meetingrooms/([^/]+)/callUrlInfo$")).Success)
            {
                string number = q["number"] ?? q["callUrl"]?.Split('@')[0] ?? m.Groups[1].Value;
                Account callee = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == number);
                return Json(new JsonObject
                {
                    ["number"] = number,
                    ["callNumber"] = number,
                    ["dialNumber"] = number,
                    ["numberType"] = callee != null ? "USER" : "CONFNO",
                    ["callUrl"] = number + (callee != null ? "@USER" : "@CONFNO"),
                    ["displayName"] = callee != null ? callee.DisplayName : "Meeting " + number,
                    ["deviceId"] = callee != null ? callee.DeviceId : 0,
                    ["enablePwd"] = false
                });
            }
            if (path == "/api/rest/v3/en/buffet/contacts3")
            {
                var users = new JsonArray();
                foreach (Account a in sAccounts.Values.Where(a => a.Password != null))
                {
                    users.Add(new JsonObject { ["id"] = a.UserId.ToString(), ["name"] = a.DisplayName, ["phone"] = "" });
                }
                return Json(new JsonObject { ["enterprises"] = new JsonArray(new JsonObject { ["id"] = "enterprise-1", ["vs"] = 1, ["syncType"] = 0, ["add"] = new JsonObject { ["users"] = users } }) });
            }
            if (path == "/api/rest/v6/contact/client/contact")
            {
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry("contacts.json").Open()))
                {
                    var contacts = new JsonArray();
                    foreach (Account a in sAccounts.Values.Where(a => a.Password != null))
                    {
                        contacts.Add(new JsonObject { ["id"] = a.UserId, ["name"] = a.DisplayName });
                    }
                    writer.Write(contacts.ToJsonString());
                }
                return new Answer { Body = zip.ToArray(), Type = "application/zip" };
            }
            if (path == "/api/rest/version")
            {
                // the stand-in publishes no release: its version 0.0.0 is older than the one the client runs
                return Json(new JsonObject { ["platform"] = q["platform"], ["latestVersion"] = 0, ["minSupportVersion"] = 0, ["versionName"] = "0.0.0", ["type"] = q["type"] });
            }
            if (path == "/api/rest/v3/en/debugLogUpload" || path == "/api/rest/v1/log/standardLog")
            {
                if (method == "GET")
                {
                    return Json(new JsonArray(sUploadedLogs.Where(l => (string)l["account"] == me.Name).Select(l => (JsonNode)l.DeepClone()).ToArray()));
                }
                JsonObject log = StoreLog(raw, contentType, q);
                log["account"] = me.Name;
                sUploadedLogs.Add(log);
                Console.WriteLine("log uploaded: " + log.ToJsonString());
                return Json(log.DeepClone());
            }
            if (path == "/api/rest/v3/en/userDeviceSitePathConfig")
            {
                if (method == "POST" || method == "PUT")
                {
                    sSitePath[me.UserId] = (string)req?["sitePathId"] ?? "";
                    return Json(new JsonObject());
                }
                sSitePath.TryGetValue(me.UserId, out string current);
                var site = new JsonObject
                {
                    ["displayName"] = "local",
                    ["pathList"] = new JsonArray(new JsonObject { ["sitePathId"] = "local-1", ["provider"] = "local", ["networkType"] = "lan" })
                };
                return Json(new JsonObject { ["currentSitePathId"] = current ?? "local-1", ["siteList"] = new JsonArray(site) });
            }
            if (path == "/api/rest/v3/en/netToolServer")
            {
                return Json(new JsonObject { ["netTestServer"] = "127.0.0.1" });
            }
            if (path == "/api/rest/v3/en/page/client/shareConference/infomation")
            {
                string number = q["conferenceNumber"] ?? "";
                return Json(new JsonObject
                {
                    ["number"] = number,
                    ["displayName"] = me.DisplayName + " - " + number,
                    ["shareUrl"] = sBase + "/page/join/" + number,
                    ["inviteUrl"] = sBase + "/page/invite/" + number
                });
            }
            if (path == "/api/rest/v3/en/recording/authorization")
            {
                string number = q["confNumber"] ?? "";
                return Json(new JsonObject { ["authorize"] = number.Length > 0, ["recordingUrl"] = number.Length > 0 ? sBase + "/recording/" + number : null });
            }
            if (path == "/api/rest/v3/en/charge/storage")
            {
                // billing: nothing is paid for here
                return Json(new JsonObject { ["available"] = false, ["total"] = 0, ["used"] = 0, ["owner"] = me.Name });
            }
            return Error(404, 404, "no such path");
        }

        private static bool Known(string path)
        {
            return path.StartsWith("/api/rest/") || path.StartsWith("/page/client/");
        }

        private static JsonObject LoginAnswer(Account account, string deviceSn)
        {
            string key = Guid.NewGuid().ToString("N");
            sSessions[key] = account;
            return new JsonObject
            {
                ["securityKey"] = key,
                ["callUri"] = account.UserId + "@USER",
                ["userInEnterprise"] = false,
                ["admin"] = false,
                ["enterpriseSecurityConfigTimeMillis"] = 0,
                ["userProfile"] = new JsonObject { ["id"] = account.UserId, ["displayName"] = account.DisplayName, ["userId"] = account.Name, ["callNum"] = account.UserId.ToString() },
                ["userDevice"] = new JsonObject { ["id"] = account.DeviceId, ["type"] = 5, ["displayName"] = account.DisplayName, ["securityKey"] = key, ["deviceSN"] = deviceSn, ["enterpriseId"] = "" }
            };
        }

        // addresses the client reads from the server config: all point back at this stand-in
        private static JsonObject ServerConfig()
        {
            return new JsonObject
            {
                ["accessServer"] = "ws://127.0.0.1:" + new Uri(sBase).Port,
                ["logServer"] = sBase,
                ["whiteBoard"] = "127.0.0.1:" + new Uri(sBase).Port,   // host of the boards, put in place of the SDK's board url host
                ["stunserver"] = "127.0.0.1",
                ["meetingControl"] = sBase + "/page/meetingControl",
                ["meetingControlMemebersUrl"] = sBase + "/page/meetingControl/members",
                ["shareCenterUrl"] = sBase + "/page/shareCenter"
            };
        }
    }
}
