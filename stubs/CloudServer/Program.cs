// Stand-in for the vendor's cloud that the engine's RestAPI talks to: a plain stand-in for a
// sign-in service and for a server that commands devices (configs, call-URL info, contacts,
// versions, log upload, route options). For tests and tries only, on 127.0.0.1.
//
//   dotnet CloudServer.dll PORT [--version X.Y.Z.W] [--download FILE] [account:password[:displayName] ...]
//
// State is kept in memory; answers are computed from the request or from what was stored before:
// the account list given at start decides a login, what is PUT as a device config is what a GET
// returns, a call-URL info names the number asked for. A licence/activation path always refuses;
// every charge (billing) path answers unpaid. The REST paths are the ones RestUris builds (see
// README.md); a path that is not served answers 404, a served path that needs a session answers 401
// without a valid security key. --version publishes a release (default 0.0.0: nothing newer than
// the client) and --download the file its appUrl fetches.
// This file: the listener, the routing, the sign-in service. Services.cs: what a signed-in client
// asks (configs, meetings, contacts, billing, telemetry). Devices.cs: room devices, the app SDK and
// the education paths. Sockets.cs: the push channel and the boards, the stored log uploads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace CloudServer
{
    internal class Account
    {
        public string Name;
        public string Password;
        public string DisplayName;
        public long UserId;
        public long DeviceId;
        public string Email = "";
        public bool Member;       // one of the enterprise's users (given at start or registered), not a guest or a device
        public string Sn;         // a room device: its serial number
        public byte[] Picture;    // the profile picture uploaded
    }

    // one HTTP request as the routes see it
    internal class Request
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public string Body;
        public byte[] Raw;
        public string ContentType;
        public JsonObject Json;     // the body when it is a json object
        public Match Match;
        public Account Me;          // the session's account (the security key's)
        public string Key;

        // a parameter of the query, else of the json body
        public string this[string name] => Query[name] ?? Program.Str(Json?[name]);
    }

    internal partial class Program
    {
        private static readonly object sLock = new object();
        private static readonly Dictionary<string, Account> sAccounts = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> sSessions = new Dictionary<string, Account>();   // securityKey -> account
        private static readonly Dictionary<string, Account> sTickets = new Dictionary<string, Account>();    // access/refresh token of a QR sign-in -> account
        private static readonly Dictionary<string, Account> sCodes = new Dictionary<string, Account>();      // one-time code (SSO, token login) -> account
        private static readonly Dictionary<string, string> sSmsCodes = new Dictionary<string, string>();     // phone -> code
        private static readonly Dictionary<string, string> sQrTokens = new Dictionary<string, string>();     // token -> confirmed account ("" = waiting)
        private static readonly List<(Regex Path, bool Session, Func<Request, Answer> Serve)> sRoutes = new List<(Regex, bool, Func<Request, Answer>)>();
        private static readonly Random sRandom = new Random();
        private static long sNextUserId = 1001;
        private static string sBase;
        private static int sPort;
        private static string sVersion = "0.0.0";
        private static string sDownload;

        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out sPort))
            {
                Console.Error.WriteLine("usage: CloudServer PORT [--version X.Y.Z.W] [--download FILE] [account:password[:displayName] ...]");
                return 2;
            }
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--version" && i + 1 < args.Length)
                {
                    sVersion = args[++i];
                }
                else if (args[i] == "--download" && i + 1 < args.Length)
                {
                    sDownload = Path.GetFullPath(args[++i]);
                }
                else
                {
                    string[] parts = args[i].Split(':');
                    if (parts.Length >= 2)
                    {
                        AddAccount(parts[0], parts[1], parts.Length > 2 ? parts[2] : parts[0]).Member = true;
                    }
                }
            }
            sBase = "http://127.0.0.1:" + sPort;
            SignInRoutes();
            ServiceRoutes();
            DeviceRoutes();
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
            public string Location;
        }

        private static Answer Json(JsonNode node, int code = 200)
        {
            return new Answer { Code = code, Body = Encoding.UTF8.GetBytes(node.ToJsonString()) };
        }

        private static Answer Ok()
        {
            return Json(new JsonObject());
        }

        private static Answer Text(string text, string type)
        {
            return new Answer { Body = Encoding.UTF8.GetBytes(text), Type = type };
        }

        // the error body the client reads (RestAPIExecptionResponse)
        private static Answer Error(int httpCode, int errorCode, string message)
        {
            return Json(new JsonObject { ["errorCode"] = errorCode, ["userMessage"] = message, ["developerMessage"] = message }, httpCode);
        }

        internal static string Str(JsonNode node)
        {
            return node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static void On(string pattern, bool session, Func<Request, Answer> serve)
        {
            sRoutes.Add((new Regex(pattern), session, serve));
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
                var r = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.Url.AbsolutePath,
                    Query = ctx.Request.QueryString,
                    Raw = raw.ToArray(),
                    Body = Encoding.UTF8.GetString(raw.ToArray()),
                    ContentType = ctx.Request.ContentType
                };
                lock (sLock)
                {
                    answer = Route(r);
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
                if (answer.Location != null)
                {
                    ctx.Response.RedirectLocation = answer.Location;
                }
                ctx.Response.ContentLength64 = answer.Body.Length;
                ctx.Response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        // the first route whose path matches serves the request; a route that needs a session answers 401
        // without a valid security key, a path no route serves answers 404
        private static Answer Route(Request r)
        {
            if (r.Body.TrimStart().StartsWith("{"))
            {
                try
                {
                    r.Json = JsonNode.Parse(r.Body) as JsonObject;
                }
                catch (JsonException)
                {
                    r.Json = null;   // not json after all (a message the console relays as it is)
                }
            }
            r.Key = r["securityKey"];
            if (r.Key != null)
            {
                sSessions.TryGetValue(r.Key, out r.Me);
            }
            foreach (var route in sRoutes)
            {
                r.Match = route.Path.Match(r.Path);
                if (r.Match.Success)
                {
                    return route.Session && r.Me == null ? Error(401, 90002, "invalid token") : route.Serve(r);
                }
            }
            return Error(404, 404, "no such path");
        }

        private static bool PasswordMatches(string name, string password, out Account account)
        {
            return sAccounts.TryGetValue(name ?? "", out account) && account.Password != null && account.Password == password;
        }

        private static bool CodeMatches(string phone, string code)
        {
            return sSmsCodes.TryGetValue(phone ?? "", out string sent) && sent == code;
        }

        private static string NewCode(Account account)
        {
            string code = Guid.NewGuid().ToString("N");
            sCodes[code] = account;
            return code;
        }

        // ---- sign-in service ----
        private static void SignInRoutes()
        {
            On("^/api/rest/(iauth/v5/en/login|v3/en/loginwithauth|v3/bruce/loginv2|v1/education/login)$", false, r =>
            {
                if (r["account"] == null && r["sn"] != null)
                {
                    return RoomLogin(r);   // a room device signs in by its serial number
                }
                return PasswordMatches(r["account"], r["password"], out Account account) ? Json(LoginAnswer(account, r["deviceSn"])) : Error(403, 2001, "invalid account or password");
            });
            On("^/api/rest/v3/en/(sdk/)?(-?\\d+)/logout$", true, r =>
            {
                if (r.Me.UserId.ToString() != r.Match.Groups[2].Value)
                {
                    return Error(401, 90002, "invalid token");
                }
                sSessions.Remove(r.Key);
                return Ok();
            });
            // guests: anonymous join, the WeCom guest (its personid names it)
            On("^/api/rest/(v3/en/anonymous/login|iauth/v1/en/login)$", false, r =>
            {
                string display = r["deviceDisplayName"] ?? r["displayName"] ?? "guest";
                Account guest = AddAccount("anonymous-" + sNextUserId, null, display);
                return Json(LoginAnswer(guest, r["deviceSn"]));
            });
            On("^/api/rest/v3/(en|bruce)/verificationCode$", false, r =>
            {
                string phone = r["phone"]?.Replace(' ', '+');   // the check's query has the country code's '+' not encoded
                if (string.IsNullOrEmpty(phone))
                {
                    return Error(403, 2033, "phone number is empty");
                }
                if (r.Method == "GET")
                {
                    // a registration checks the code it was sent; the code stays for the registration itself
                    return CodeMatches(phone, r["verificationCode"]) ? Ok() : Error(403, 2034, "verification code error");
                }
                if (r.Query["action"] == "register" && sAccounts.ContainsKey(phone))
                {
                    return Error(403, 2032, "already registered");
                }
                if (r.Query["action"] == "resetpwd" && !sAccounts.ContainsKey(phone))
                {
                    return Error(403, 2036, "not registered");
                }
                string code = sRandom.Next(100000, 1000000).ToString();
                sSmsCodes[phone] = code;
                Console.WriteLine("SMS to " + phone + ": " + code);   // the stand-in's "phone network"
                return Ok();
            });
            // SMS-code sign-in (also the guest's, with a display name): a number not known yet becomes an account
            On("^/api/rest/v3/(en|bruce)/iauth/(phone/login|oauth/phone)$", false, r =>
            {
                string phone = r["account"] ?? "";
                if (!CodeMatches(phone, r["verificationCode"]))
                {
                    return Error(403, 2034, "verification code error");
                }
                sSmsCodes.Remove(phone);
                if (!sAccounts.TryGetValue(phone, out Account account))
                {
                    account = AddAccount(phone, null, r["deviceDisplayName"] ?? phone);
                }
                return Json(LoginAnswer(account, r["deviceSn"]));
            });
            On("^/api/rest/v3/(en|bruce)/(register|iauth/registerAndLogin)$", false, r =>
            {
                string phone = r["loginIdentifier"] ?? "";
                if (!CodeMatches(phone, r["verificationCode"]))
                {
                    return Error(403, 2034, "verification code error");
                }
                bool andLogin = r.Match.Groups[2].Value != "register";
                if (!andLogin && sAccounts.ContainsKey(phone))
                {
                    return Error(403, 2032, "already registered");
                }
                sSmsCodes.Remove(phone);
                if (!sAccounts.TryGetValue(phone, out Account account))
                {
                    account = AddAccount(phone, null, phone);
                }
                account.Member = true;
                account.Password = r["password"];
                account.DisplayName = Str(r.Json?["user"]?["displayName"]) ?? account.DisplayName;
                account.Email = r["email"] ?? account.Email;
                return andLogin ? Json(LoginAnswer(account, r["deviceSn"])) : Ok();
            });
            // is a phone number or mail still free: the client sends it in base64 (its '+' not encoded) and reads the body "true"
            On("^/api/rest/v3/en/account/info/validate$", false, r =>
            {
                string value = Encoding.UTF8.GetString(Convert.FromBase64String((r["validate"] ?? "").Replace(' ', '+')));
                return Text(sAccounts.Values.Any(a => a.Name == value || a.Email == value) ? "false" : "true", "application/json");
            });
            // a new password: with the old one, or with an SMS code (forgotten password)
            On("^/api/rest/v3/en/password/?$", false, r =>
            {
                string code = r["verificationCode"];
                bool allowed = !string.IsNullOrEmpty(code) ? CodeMatches(r["account"], code) : PasswordMatches(r["account"], r["password"], out _);
                if (!allowed || !sAccounts.TryGetValue(r["account"] ?? "", out Account account))
                {
                    return Error(403, 3080, "invalid password");
                }
                sSmsCodes.Remove(account.Name);
                account.Password = r["newPassword"];
                return Ok();
            });
            On("^/api/rest/v3/(en|bruce)/iauth/account/enterprise/config$", false, r => Json(new JsonObject { ["enhancePassword"] = false }));
            On("^/api/rest/crtt2$", false, r => Json(new JsonObject { ["time"] = Now() }));
            On("^/api/rest/version$", false, r =>
            {
                // the release published at start (default 0.0.0: not newer than the client), its file at /download/
                string file = sDownload != null ? Path.GetFileName(sDownload) : null;
                int[] parts = sVersion.Split('.').Select(p => int.TryParse(p, out int n) ? n : 0).ToArray();
                return Json(new JsonObject
                {
                    ["platform"] = r["platform"],
                    ["type"] = r["type"],
                    ["versionName"] = sVersion,
                    ["latestVersion"] = parts.Take(3).Aggregate(0, (code, n) => code * 100 + n),
                    ["minSupportVersion"] = 0,
                    ["appUrl"] = sBase + "/download/" + Uri.EscapeDataString(file ?? ""),   // no file given: the path answers 404
                    ["md5"] = file != null ? Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(sDownload))) : null,
                    ["releaseNote"] = "CloudServer " + sVersion,
                    ["releaseTime"] = Now()
                });
            });
            On("^/download/([^/]+)$", false, r =>
            {
                if (sDownload == null || Uri.UnescapeDataString(r.Match.Groups[1].Value) != Path.GetFileName(sDownload))
                {
                    return Error(404, 404, "no such file");
                }
                return new Answer { Body = File.ReadAllBytes(sDownload), Type = "application/octet-stream" };
            });
            On("^/currentDomain/(user|bruce|bruce/soft)$", false, r => Json(new JsonObject { ["domain"] = sBase }));
            On("^/api/rest/v3/bruce/soft/(activation|login)$|/license/(activation|login)$|/licenseActive$", false,
                r => Error(400, 700001, "licence refused"));   // a licence is never granted here, so nothing signs in by one either
            On("^/console/push/(\\d+)$", false, r =>
            {
                // the administrator's console commands a user's devices: the body goes out as it is
                // on their push channel, as a message of the given component (2 business, 3 notification)
                int component = int.TryParse(r.Query["component"], out int c) ? c : 2;
                string id = r.Match.Groups[1].Value;
                return Json(new JsonObject { ["delivered"] = Push(a => a.UserId.ToString() == id, component, r.Raw) });
            });
            // the administrator's console gives a user a one-time login token (the start link's token login)
            On("^/console/token/([^/]+)$", false, r => sAccounts.TryGetValue(r.Match.Groups[1].Value, out Account a)
                ? Json(new JsonObject { ["token"] = NewCode(a), ["loginPath"] = "/tokenLogin" }) : Error(404, 2036, "not registered"));
            On("^/tokenLogin$", false, r => sCodes.Remove(r["code"] ?? "", out Account a)
                ? Json(new JsonObject { ["status"] = 200, ["msg"] = "SUCCESS", ["data"] = LoginAnswer(a, r["deviceSn"]) }) : Error(403, 2001, "invalid token"));

            // QR sign-in: the client shows a code, a phone confirms it, the client signs in with the token
            On("^/api/rest/v1/en/activity/qr/show$", false, r =>
            {
                string token = Guid.NewGuid().ToString("N");
                sQrTokens[token] = "";
                return Json(new JsonObject { ["content"] = sBase + "/qr/" + token, ["token"] = token, ["expires"] = 120000 });
            });
            On("^/api/rest/v1/en/activity/qr/check$", false, r =>
            {
                // the client's codes: 201 waiting, 203 expired (stop asking), 204 confirmed (log in with the token)
                if (!sQrTokens.TryGetValue(r["token"] ?? "", out string who))
                {
                    return Json(new JsonObject { ["code"] = 203, ["message"] = "expired" });
                }
                return Json(new JsonObject { ["code"] = who.Length > 0 ? 204 : 201, ["message"] = who.Length > 0 ? "confirmed" : "waiting" });
            });
            On("^/api/rest/v1/en/activity/qr/confirm$", false, r =>
            {
                // the phone that scans the code: signs in with an account and confirms the token
                string token = r["token"] ?? "";
                if (!sQrTokens.ContainsKey(token) || !PasswordMatches(r["account"], r["password"], out Account account))
                {
                    return Error(403, 2001, "invalid account or password");
                }
                sQrTokens[token] = account.Name;
                return Ok();
            });
            On("^/api/rest/v3/(en|bruce)/iauth/qr/login$", false, r =>
            {
                string token = r["token"] ?? "";
                if (!sQrTokens.TryGetValue(token, out string who) || who.Length == 0)
                {
                    return Error(403, 2001, "qr code not confirmed");
                }
                sQrTokens.Remove(token);
                return Json(LoginAnswer(sAccounts[who], r["deviceSn"]));
            });
            // the next start signs in again with the tickets of a QR sign-in; a stale access token is refreshed
            On("^/api/rest/v3/(en|bruce)/iauth/oauth/check$", false, r => sTickets.TryGetValue(r["accessToken"] ?? "", out Account a)
                ? Json(LoginAnswer(a, null)) : Error(400, 90002, "invalid token"));
            On("^/api/rest/v3/(en|bruce)/iauth/oauth/refresh$", false, r => sTickets.Remove(r["refreshToken"] ?? "", out Account a)
                ? Json(Tickets(a)) : Error(400, 90003, "invalid grant"));

            // single sign-on: the platforms offered, the enterprise's page for a mail domain, the page itself
            // (a browser form that hands the client a one-time code through its start link), the code's sign-in
            On("^/api/rest/v1/thirdAuth/authorizationUrl$", false, r => Json(new JsonObject
            {
                ["data"] = new JsonArray(new JsonObject { ["platformCode"] = "cloudserver", ["platformName"] = "CloudServer", ["url"] = sBase + "/sso?type=cloudserver" })
            }));
            On("^/api/rest/v1/thirdAuth/ldap/returnUrl$", false, r =>
            {
                string domain = (r["identification"] ?? "").Split('@').Last();
                return Json(new JsonObject { ["data"] = new JsonObject { ["returnUrl"] = sBase + "/sso?type=ldap&domain=" + Uri.EscapeDataString(domain), ["domain"] = domain } });
            });
            On("^/sso$", false, r =>
            {
                NameValueCollection form = HttpUtility.ParseQueryString(r.Method == "POST" ? r.Body : "");
                string type = form["type"] ?? r.Query["type"] ?? "cloudserver";
                if (r.Method == "POST" && PasswordMatches(form["account"], form["password"], out Account account))
                {
                    string link = "torrera-obnenia://thridAuth?type=" + Uri.EscapeDataString(type) + "&code=" + NewCode(account)
                        + "&personId=" + Uri.EscapeDataString(account.Name) + "&displayName=" + Uri.EscapeDataString(account.DisplayName);
                    return new Answer { Code = 302, Location = link, Body = Encoding.UTF8.GetBytes(link), Type = "text/plain" };
                }
                return Text("<html><body><form method=\"post\" action=\"/sso\"><input type=\"hidden\" name=\"type\" value=\"" + WebUtility.HtmlEncode(type) + "\"/>"
                    + (r.Method == "POST" ? "<p>invalid account or password</p>" : "")
                    + "account <input name=\"account\"/> password <input type=\"password\" name=\"password\"/> <input type=\"submit\"/></form></body></html>", "text/html");
            });
            On("^/api/rest/v1/thirdAuth/([^/]+)/login$", false, r =>
            {
                if (!sCodes.Remove(r["code"] ?? "", out Account account))
                {
                    return Error(403, 2001, "invalid code");
                }
                JsonObject data = LoginAnswer(account, r["deviceSn"]);
                data["indentity"] = account.Name;
                return Json(new JsonObject { ["status"] = 0, ["info"] = "SUCCESS", ["data"] = data });
            });
        }

        private static JsonObject Tickets(Account account)
        {
            string access = Guid.NewGuid().ToString("N");
            string refresh = Guid.NewGuid().ToString("N");
            sTickets[access] = account;
            sTickets[refresh] = account;
            return new JsonObject { ["accessToken"] = access, ["refreshToken"] = refresh, ["expiresIn"] = 7200000, ["userId"] = account.UserId, ["userDeviceId"] = account.DeviceId, ["account"] = account.Name };
        }

        // the enterprise the users given at start (and those registered) belong to
        private const string EnterpriseId = "enterprise-1";

        // the user profile as the engine and the program read it (every field they read without a null check)
        private static JsonObject Profile(Account account)
        {
            string picture = account.Picture != null ? sBase + "/profilePicture/" + account.UserId + ".png" : "";
            return new JsonObject
            {
                ["id"] = account.UserId,
                ["displayName"] = account.DisplayName,
                ["userId"] = account.Name,
                ["cellPhone"] = account.Name,
                ["email"] = account.Email,
                ["callNum"] = account.UserId.ToString(),
                ["enterpriseId"] = account.Member ? EnterpriseId : "",
                ["profilePicture"] = picture,
                ["roundPicture"] = picture,
                ["countryCode"] = "",
                ["userFlag"] = ""
            };
        }

        // a new session of the account: its security key
        private static string Session(Account account)
        {
            string key = Guid.NewGuid().ToString("N");
            sSessions[key] = account;
            return key;
        }

        private static JsonObject LoginAnswer(Account account, string deviceSn)
        {
            string key = Session(account);
            return new JsonObject
            {
                ["securityKey"] = key,
                ["callUri"] = account.UserId + "@DESK",
                ["userInEnterprise"] = account.Member,
                ["admin"] = false,
                ["enterpriseSecurityConfigTimeMillis"] = 0,
                ["userProfile"] = Profile(account),
                ["userDevice"] = new JsonObject { ["id"] = account.DeviceId, ["type"] = 5, ["displayName"] = account.DisplayName, ["securityKey"] = key, ["deviceSN"] = deviceSn, ["enterpriseId"] = account.Member ? EnterpriseId : "" },
                ["tickets"] = Tickets(account)
            };
        }
    }
}
