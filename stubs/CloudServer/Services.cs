// Stand-in for the vendor's cloud (see Program.cs): what a signed-in client asks. Server and device
// configs, call-URL info and call history, meeting rooms, contacts and presence, the profile, the
// network line (route options, net tool server), billing (always unpaid), telemetry (kept and
// listed on a GET, as the log uploads are), and the plain pages the server config points at.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace CloudServer
{
    internal partial class Program
    {
        private static readonly Dictionary<long, JsonObject> sDeviceConfigs = new Dictionary<long, JsonObject>();
        private static readonly Dictionary<long, JsonArray> sCallHistory = new Dictionary<long, JsonArray>();
        private static readonly Dictionary<long, string> sSitePath = new Dictionary<long, string>();
        private static readonly Dictionary<string, JsonObject> sRooms = new Dictionary<string, JsonObject>();    // meeting number -> cloud meeting room
        private static readonly Dictionary<string, string> sShareCodes = new Dictionary<string, string>();       // share code -> meeting number
        private static readonly Dictionary<string, JsonArray> sKept = new Dictionary<string, JsonArray>();       // telemetry path -> what was sent
        private static readonly List<JsonObject> sUploadedLogs = new List<JsonObject>();

        private const string EnterpriseName = "CloudServer";

        // the UI customization switches of MultiConfig: every job the stand-in serves is shown
        private const string UiSwitches = "showLive showShareCenter showJoinMeeting showInviteMeeting showHostMeeting showScheduleMeeting "
            + "showCalendar showRecordInCall showInviteCall showWhiteboard showImageShare showUserName showPassword showMailbox enableChangeName "
            + "enableChangePassword enableChangeMail enableCreateLive enableCreateMeeting enableHrRecord enableWindowSizeFollowup showFaceDetect "
            + "showSelfTest showEnableSitePath showVideoCompensate showMarkTool showSubtitle enableShow2DimensionalBarcode";

        private static void ServiceRoutes()
        {
            On("^/api/rest/clientConfg/v3/getDefaultServerConfig$", false, r => Json(ServerConfig()));
            On("^/api/rest/(clientConfg/v3/(getUserServerConfig|getDeviceServerConfig)|v3/en/getServerConfig)$", true, r => Json(ServerConfig()));
            On("^/api/rest/v3/en/clientcustomization$", false, r => Json(new JsonObject
            {
                ["customerServiceNemo"] = "", ["officialSite"] = sBase, ["customerServicePhone"] = "", ["enableShareCenter"] = true, ["enableLive"] = true
            }));
            On("^/api/rest/css/v1/client/configs$", true, r =>
            {
                var ui = new JsonObject { ["customizedEnterpriseName"] = r.Me.Member ? EnterpriseName : r.Me.DisplayName };
                foreach (string name in UiSwitches.Split(' '))
                {
                    ui[name] = true;
                }
                return Json(new JsonObject { ["uicustomization"] = ui });
            });
            On("^/api/rest/iauth/v5/en/user/base/info$", true, r => Json(new JsonObject { ["virtualCellPhone"] = false }));
            On("^/api/rest/v3/contact/loadUserInfo$", true, r => Json(new JsonObject
            {
                ["info"] = "SUCCESS", ["status"] = 0,
                ["data"] = new JsonObject { ["name"] = r.Me.DisplayName, ["phone"] = r.Me.Name, ["mail"] = r.Me.Email, ["callNum"] = r.Me.UserId.ToString(), ["hide"] = "" }
            }));
            On("^/api/rest/external/v1/en/exbuffet/device/enterpriseInfo$", true, r => Json(!r.Me.Member ? new JsonObject() : new JsonObject
            {
                ["id"] = EnterpriseId, ["enterpriseName"] = EnterpriseName, ["buffetDomain"] = "127.0.0.1", ["verified"] = true,
                ["adminName"] = sAccounts.Values.First(a => a.Member).DisplayName
            }));
            On("^/api/rest/v3/en/device/(\\d+)/configs$", true, r =>
            {
                long deviceId = long.Parse(r.Match.Groups[1].Value);
                if (deviceId != r.Me.DeviceId)
                {
                    return Error(403, 2008, "not your device");
                }
                if (!sDeviceConfigs.TryGetValue(deviceId, out JsonObject config))
                {
                    config = new JsonObject();
                    sDeviceConfigs[deviceId] = config;
                }
                if (r.Method == "PUT" || r.Method == "POST")
                {
                    // properties not sent are not changed
                    foreach (var pair in r.Json ?? new JsonObject())
                    {
                        config[pair.Key] = pair.Value?.DeepClone();
                    }
                    // the device hears of its new config on its push channel
                    PushNotification(a => a.DeviceId == deviceId, "DEVICE_CONFIG_CHANGED", new JsonObject { ["deviceId"] = deviceId.ToString(), ["config"] = config.DeepClone() });
                }
                return Json(config.DeepClone());
            });
            On("^/api/rest/v3/en/user/(\\d+)/nemos$", true, r => Json(new JsonArray()));   // no hardware is bound to a user here
            // call history: a call that is PUT ({callUrl, target, callType}) becomes a record in the form the client
            // lists (number, displayName, numberType, callTime), newest first, one per number
            On("^/api/rest/v3/en/user/(\\d+)/callhistory$|^/page/client/callhistory(BySk)?/(\\d+)$", true, r =>
            {
                if (!sCallHistory.TryGetValue(r.Me.UserId, out JsonArray list))
                {
                    list = new JsonArray();
                    sCallHistory[r.Me.UserId] = list;
                }
                if (r.Method == "PUT" || r.Method == "POST")
                {
                    JsonObject info = CallUrlInfo(r["target"] ?? (r["callUrl"] ?? "").Split('@')[0]);
                    foreach (JsonNode old in list.Where(h => Str(h["number"]) == Str(info["number"])).ToList())
                    {
                        list.Remove(old);
                    }
                    list.Insert(0, new JsonObject
                    {
                        ["id"] = Guid.NewGuid().ToString("N"), ["number"] = Str(info["number"]), ["displayName"] = Str(info["displayName"]),
                        ["numberType"] = Str(info["numberType"]), ["avatar"] = "", ["callTime"] = Now()
                    });
                    return Json(JsonValue.Create(true));
                }
                return Json(list.DeepClone());
            });
            // call-URL info: a number dialled or asked for (a user, a room device, else a meeting number), the caller of
            // an incoming call, a share code, the meeting room of a user
            On("^/api/rest/v4/en/(callUrlInfoV2|incomingcallUrlInfo)$|^/api/rest/v3/en/(sdk/callUrlInfo|meetingrooms/([^/]+)/callUrlInfo|user/(\\d+)/meetingroom/callurl)$", true, r =>
            {
                string number = r.Query["number"] ?? r.Query["callUrl"]?.Split('@')[0];
                if (r.Match.Groups[3].Success)
                {
                    string code = r.Match.Groups[3].Value;
                    number = sShareCodes.TryGetValue(code, out string shared) ? shared : code;
                }
                else if (r.Match.Groups[4].Success)
                {
                    Account user = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == r.Match.Groups[4].Value);
                    if (user == null)
                    {
                        return Error(404, 2036, "no such user");
                    }
                    number = Str(RoomOf(user)["meetingNumber"]);
                }
                return Json(CallUrlInfo(number ?? ""));
            });
            On("^/api/rest/v3/en/buffet/contacts3$", true, r =>
            {
                var users = new JsonArray();
                foreach (Account a in sAccounts.Values.Where(a => a.Member))
                {
                    users.Add(new JsonObject { ["id"] = a.UserId.ToString(), ["name"] = a.DisplayName, ["phone"] = "" });
                }
                return Json(new JsonObject { ["enterprises"] = new JsonArray(new JsonObject { ["id"] = EnterpriseId, ["vs"] = 1, ["syncType"] = 0, ["add"] = new JsonObject { ["users"] = users } }) });
            });
            On("^/api/rest/v6/contact/client/contact$", true, r =>
            {
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry("contacts.json").Open()))
                {
                    var contacts = new JsonArray();
                    foreach (Account a in sAccounts.Values.Where(a => a.Member))
                    {
                        contacts.Add(new JsonObject { ["id"] = a.UserId, ["name"] = a.DisplayName });
                    }
                    writer.Write(contacts.ToJsonString());
                }
                return new Answer { Body = zip.ToArray(), Type = "application/zip" };
            });
            // presence of call URLs ("1001@DESK,..."): online while the user's push channel is open
            On("^/api/rest/v3/en/presence/query$", false, r =>
            {
                var list = new JsonArray();
                foreach (string uri in (r.Query["number"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    bool online = sPushPeers.Any(p => p.Account.UserId.ToString() == uri.Split('@')[0]);
                    list.Add(new JsonObject { ["id"] = uri, ["state"] = online ? "online" : "offline" });
                }
                return Json(new JsonObject { ["PresenceInfoList"] = list });
            });
            On("^/api/rest/(v3/en/debugLogUpload|v1/log/standardLog)$", true, r =>
            {
                if (r.Method == "GET")
                {
                    return Json(new JsonArray(sUploadedLogs.Where(l => Str(l["account"]) == r.Me.Name).Select(l => (JsonNode)l.DeepClone()).ToArray()));
                }
                JsonObject log = StoreLog(r.Raw, r.ContentType, r.Query);
                log["account"] = r.Me.Name;
                sUploadedLogs.Add(log);
                Console.WriteLine("log uploaded: " + log.ToJsonString());
                return Json(log.DeepClone());
            });
            // the network line: one site of this listener's address, a path on the local network ("0"); a path chosen
            // is kept, DELETE goes back to the default line
            On("^/api/rest/v3/en/userDeviceSitePathConfig$", true, r =>
            {
                if (r.Method == "DELETE")
                {
                    sSitePath.Remove(r.Me.UserId);
                    return Ok();
                }
                if (r.Method == "POST" || r.Method == "PUT")
                {
                    if (r["sitePathId"] != "local-1")
                    {
                        return Error(400, 400, "no such site path");
                    }
                    sSitePath[r.Me.UserId] = r["sitePathId"];
                    return Ok();
                }
                sSitePath.TryGetValue(r.Me.UserId, out string current);
                var site = new JsonObject
                {
                    ["displayName"] = "127.0.0.1", ["enterpriseId"] = "default", ["enterpriseOfSiteCode"] = "", ["locationOfSiteCode"] = "local", ["sublocationOfSiteCode"] = "",
                    ["pathList"] = new JsonArray(new JsonObject { ["sitePathId"] = "local-1", ["provider"] = "127.0.0.1:" + sPort, ["networkType"] = "0" })
                };
                return Json(new JsonObject { ["currentSitePathId"] = current ?? "", ["siteList"] = new JsonArray(site) });
            });
            On("^/api/rest/v3/en/(auto/)?netToolServer$", true, r => Json(new JsonObject { ["netTestServer"] = "127.0.0.1:" + sPort }));
            // the net-tool server named there (this listener): takes the test's upload, answers the download it asks for
            On("^/nettool$", false, r => new Answer { Body = new byte[int.Parse(r.Query["download"] ?? "0")], Type = "application/octet-stream" });
            On("^/api/rest/v3/en/page/client/shareConference/infomation$", true, r =>
            {
                string number = r.Query["conferenceNumber"] ?? "";
                return Json(new JsonObject
                {
                    ["number"] = number,
                    ["displayName"] = r.Me.DisplayName + " - " + number,
                    ["shareUrl"] = sBase + "/page/join/" + number,
                    ["inviteUrl"] = sBase + "/page/invite/" + number
                });
            });
            On("^/api/rest/v3/en/recording/authorization$", true, r =>
            {
                string number = r.Query["confNumber"] ?? "";
                return Json(new JsonObject { ["authorize"] = number.Length > 0, ["recordingUrl"] = number.Length > 0 ? sBase + "/recording/" + number : null });
            });
            On("/charge/|^/api/rest/v1/en/bill/", false, Unpaid);

            // meeting rooms: each user's permanent room (its number "9" + user id), changed by its owner
            On("^/api/rest/v3/en/user/(\\d+)/cloudMeetingRooms$", true, r =>
            {
                string uid = r.Match.Groups[1].Value;
                Account owner = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == uid && a.Member);
                if (owner != null)
                {
                    RoomOf(owner);
                }
                return Json(new JsonArray(sRooms.Values.Where(room => Str(room["adminUserId"]) == uid).Select(room => (JsonNode)room.DeepClone()).ToArray()));
            });
            On("^/api/rest/v3/en/cloudMeetingRooms/number/([^/]+)$", true, r => sRooms.TryGetValue(r.Match.Groups[1].Value, out JsonObject room)
                ? Json(room.DeepClone()) : Error(404, 3001, "no such meeting room"));
            On("^/api/rest/v3/en/cloudMeetingRooms/([^/]+)$", true, r =>
            {
                JsonObject room = sRooms.Values.FirstOrDefault(m => Str(m["id"]) == r.Match.Groups[1].Value);
                if (room == null || Str(room["adminUserId"]) != r.Me.UserId.ToString())
                {
                    return Error(403, 3002, "not your meeting room");
                }
                // what is sent changes, except the room's identity
                foreach (var pair in r.Json ?? new JsonObject())
                {
                    if (pair.Key != "id" && pair.Key != "meetingNumber" && pair.Key != "adminUserId" && pair.Key != "permanent")
                    {
                        room[pair.Key] = pair.Value?.DeepClone();
                    }
                }
                return Ok();
            });
            // the password of a meeting room (or a scheduled meeting of that number) before joining it
            On("^/api/rest/v3/en/cloudmeeting/validation$", true, r =>
            {
                string number = r["number"] ?? "";
                sRooms.TryGetValue(number, out JsonObject room);
                string password = Str(room?["password"]) ?? "";
                bool scheduled = r["scheduledEventId"] != null && sEvents.Any(e => Str(e["id"]) == r["scheduledEventId"] && Str(e["conferenceNumber"]) == number);
                return password.Length == 0 || password == (r["passwd"] ?? r["password"]) || scheduled ? Ok() : Error(400, 3080, "invalid meeting password");
            });
            On("^/api/rest/css/v1/host$", true, r =>
            {
                sRooms.TryGetValue(r.Query["conferenceNo"] ?? "", out JsonObject room);
                return Json(new JsonObject { ["host"] = room != null && Str(room["adminUserId"]) == r.Query["userId"] });
            });
            // the next meeting scheduled (through the app SDK) after startTime
            On("^/meetingSchduler/getNewScheduledEvent$", true, r =>
            {
                double.TryParse(r.Query["startTime"], out double start);
                JsonObject next = sEvents.Where(e => Str(e["owner"]) == r.Me.UserId.ToString() && (long)e["startTime"] >= start).OrderBy(e => (long)e["startTime"]).FirstOrDefault();
                return Json(new JsonObject { ["code"] = 200, ["msg"] = "SUCCESS", ["data"] = next?.DeepClone() });
            });
            // a user's share code: others call the user's meeting room by it
            On("^/api/rest/v1/en/activity/nemo/shareCode$", false, r =>
            {
                if (!sAccounts.TryGetValue(r.Query["number"] ?? "", out Account user))
                {
                    return Error(400, 2030, "phone number error");
                }
                string number = Str(RoomOf(user)["meetingNumber"]);
                string code = sShareCodes.FirstOrDefault(c => c.Value == number).Key;
                if (code == null)
                {
                    code = sRandom.Next(100000, 1000000).ToString();
                    sShareCodes[code] = number;
                }
                return Json(new JsonObject { ["content"] = code, ["leftTime"] = 3600 });
            });
            // the profile: picture (its address is the answer), display name, mail
            On("^/api/rest/v3/en/profilePicture/(\\d+)$", true, r =>
            {
                if (r.Match.Groups[1].Value != r.Me.UserId.ToString())
                {
                    return Error(403, 2008, "not your profile");
                }
                r.Me.Picture = r.Raw;
                return Text(Str(Profile(r.Me)["profilePicture"]), "text/plain");
            });
            On("^/profilePicture/(\\d+)\\.png$", false, r =>
            {
                Account user = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == r.Match.Groups[1].Value && a.Picture != null);
                return user != null ? new Answer { Body = user.Picture, Type = "image/png" } : Error(404, 404, "no picture");
            });
            On("^/api/rest/v3/en/userprofile/?$", true, r =>
            {
                foreach (JsonNode field in r.Json?["fields"]?.AsArray() ?? new JsonArray())
                {
                    if (Str(field["name"]) == "displayName")
                    {
                        r.Me.DisplayName = Str(field["value"]);
                    }
                }
                return Ok();
            });
            On("^/api/rest/v3/en/email/bind$", true, r =>
            {
                r.Me.Email = r["mail"] ?? "";
                return Ok();
            });
            On("^/api/rest/v3/vods/folder/user/entrance$", true, r => Json(new JsonObject
            {
                ["code"] = 200, ["msg"] = "SUCCESS",
                ["data"] = new JsonObject { ["cloudDomainName"] = sBase, ["nemos"] = new JsonArray(), ["userProfileId"] = r.Me.UserId, ["enterpriseShareCenterId"] = r.Me.Member ? EnterpriseId : "", ["ownerType"] = 0 }
            }));
            // live: the list page creates a live of the user's meeting room and links to its management path, where
            // the program's live page opens the host-live window; that window's page (pcclientLiveEntryUrl + manage)
            // links to starting the live's call and to its control, filled from the live (its number is its id)
            On("^/page/live/list$", true, r =>
            {
                string number = Str(RoomOf(r.Me)["meetingNumber"]);
                sLives.TryAdd(number, "Ready");
                return Text("<html><body><a href=\"/live/liveVideo/pcclient/manage?liveId=" + number + "&amp;confNo=" + number + "\">"
                    + WebUtility.HtmlEncode(r.Me.DisplayName) + " - " + number + "</a></body></html>", "text/html");
            });
            On("^/live/liveVideo/pcclient/manage$|^/page/live/manage$", false, r =>
            {
                string number = r.Query["confNo"] ?? "", query = "livingNo=" + WebUtility.UrlEncode(number) + "&amp;liveId=" + WebUtility.UrlEncode(r.Query["liveId"] ?? "");
                return sLives.TryGetValue(number, out string status)
                    ? Text("<html><body><h1>live " + WebUtility.HtmlEncode(number) + ": " + status + "</h1><a href=\"obnerex-call://live?" + query + "&amp;action=start\">start</a> "
                        + "<a href=\"obnerex-controllive://live?" + query.Replace("livingNo=", "confNo=") + "\">control</a></body></html>", "text/html") : Error(404, 3001, "no such live");
            });
            // the call-end reasons explained: the stand-in ends no call itself, so its file explains none
            On("^/api/rest/css/errorCode$", true, r => Json(new JsonObject { ["version"] = "1", ["link"] = sBase + "/errorCode.json" }));
            On("^/errorCode\\.json$", false, r => Json(new JsonObject { ["version"] = "1", ["zh_CN"] = new JsonObject(), ["zh_TW"] = new JsonObject(), ["en_US"] = new JsonObject() }));
            // AI face recognition (matrixApplicationServer): who a face's user id is, and the user's profile
            On("^/ai/face/(user-info|v2/tourUserDetail)$", false, r =>
            {
                string id = r["id"] ?? r["userId"];
                Account user = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == id);
                return Json(new JsonObject
                {
                    ["userId"] = long.TryParse(id, out long n) ? n : 0, ["userName"] = user?.Name ?? "", ["userNickName"] = user?.DisplayName ?? "",
                    ["userPhone"] = user?.Name ?? "", ["userStatus"] = user != null && user.Member ? 1 : 0, ["voteSuccess"] = false,
                    ["userCompanyName"] = user != null && user.Member ? EnterpriseName : "", ["userThumbNailUrl"] = user != null ? Str(Profile(user)["profilePicture"]) : ""
                });
            });
            // a sign-in to a meeting's vote (soft or face): the first of a voter counts, again is a repeat
            On("^/api/rest/v1/en/vote/sign$", false, r =>
            {
                string voter = (r["questionnaireId"] ?? "") + "/" + (r["number"] ?? r["deviceId"] ?? r["userId"] ?? "");
                bool repeat = Kept(r.Path).Any(v => Str(v["voter"]) == voter);
                Kept(r.Path).Add(new JsonObject { ["voter"] = voter, ["body"] = r.Body, ["time"] = Now() });
                return Json(new JsonObject { ["status"] = repeat ? "VOTE_REPEAT" : "SUCCESS", ["data"] = r["questionnaireId"] });
            });
            // status-only callers: hands up/down, end speaking, end dynamic layout, end meeting
            On("^/api/rest/v2/page/(handup|handdown|mute)$|^/page/api/rest/v2/(endDynamicGroup|endMeeting)$", true, r => Ok());
            // telemetry: what is sent is kept; a GET lists it
            On("^/api/rest/v3/en/eventReport$|^/api/rest/v1/en//?vote/sign/faceScanEnd$", false, Keep);
            On("^/api/rest/v3/device/states$|^/api/rest/v1/inspection/.+$|^/api/rest/v3/en/networktopology$", true, Keep);
            // what the server config points at: the connection test, and plain pages (meeting control, share center,
            // live, chat, join/invite links)
            On("^/connectionTest$", false, r => Text("OK", "text/plain"));
            On("^/page/(?!api/|client/)", false, r => Text("<html><head><title>" + WebUtility.HtmlEncode(r.Path) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(r.Path) + "</h1><pre>" + WebUtility.HtmlEncode(string.Join("\n", r.Query.AllKeys.Select(k => k + " = " + r.Query[k]))) + "</pre></body></html>", "text/html"));
        }

        private static JsonArray Kept(string path)
        {
            if (!sKept.TryGetValue(path, out JsonArray list))
            {
                list = new JsonArray();
                sKept[path] = list;
            }
            return list;
        }

        private static Answer Keep(Request r)
        {
            if (r.Method == "GET")
            {
                return Json(Kept(r.Path).DeepClone());
            }
            JsonNode body = null;
            try
            {
                body = JsonNode.Parse(r.Body);
            }
            catch (Exception)
            {
                body = r.Body;
            }
            Kept(r.Path).Add(new JsonObject { ["account"] = r.Me?.Name, ["query"] = r.Query.ToString(), ["body"] = body, ["time"] = Now() });
            return Ok();
        }

        // billing: nothing is paid for here; no conflicting meeting holds a number
        private static Answer Unpaid(Request r)
        {
            if (r.Path.EndsWith("/charge/storage"))
            {
                return Json(new JsonObject { ["available"] = false, ["total"] = 0, ["used"] = 0, ["owner"] = r.Me?.Name });
            }
            if (r.Path.EndsWith("/resource/session"))
            {
                string number = r.Path.Split('/')[^3];
                return Json(new JsonObject
                {
                    ["code"] = 200, ["msg"] = "unpaid",
                    ["data"] = new JsonObject { ["number"] = number, ["type"] = 0, ["fixedSession"] = 0, ["total"] = 0, ["depAllocated"] = 0, ["selfAllocated"] = 0, ["count"] = 0, ["chargeType"] = "unpaid" }
                });
            }
            if (r.Path.Contains("/charge/conference/config/"))
            {
                return r.Method == "GET"
                    ? Json(new JsonObject { ["onlyScheduledCall"] = "false", ["disableUserUpdateOnlyScheduledCall"] = "true", ["disableUserUpdateOSCReason"] = "unpaid" })
                    : Error(402, 402, "not paid for");
            }
            if (r.Path.EndsWith("/conflictInfo") || r.Path.EndsWith("/finishConflictInfo"))
            {
                return Ok();
            }
            if (r.Path.EndsWith("ai-count"))
            {
                return Text("0", "application/json");
            }
            if (r.Path.EndsWith("/left-time"))
            {
                return Json(new JsonObject { ["deviceSN"] = r.Path.Split('/')[^3], ["expire"] = 0, ["showTip"] = false });
            }
            return Error(402, 402, "not paid for");
        }

        private static JsonObject RoomOf(Account account)
        {
            string number = "9" + account.UserId;
            if (!sRooms.TryGetValue(number, out JsonObject room))
            {
                room = new JsonObject
                {
                    ["id"] = "room-" + number, ["meetingNumber"] = number, ["displayName"] = account.DisplayName, ["password"] = "", ["meetingControlPassword"] = "",
                    ["adminUserId"] = account.UserId, ["adminDisplayName"] = account.DisplayName, ["permanent"] = true, ["autoMute"] = 0
                };
                sRooms[number] = room;
            }
            return room;
        }

        // the call-URL info of a number as the client reads it (numberType, deviceType, callUrl, ...)
        private static JsonObject CallUrlInfo(string number)
        {
            Account callee = sAccounts.Values.FirstOrDefault(a => a.UserId.ToString() == number);
            sRooms.TryGetValue(number, out JsonObject room);
            string type = callee == null ? "CONFNO" : callee.Sn != null ? "BRUCE" : "APP";
            return new JsonObject
            {
                ["number"] = number,
                ["callNumber"] = number,
                ["dialNumber"] = number,
                ["numberType"] = type,
                ["deviceType"] = type == "APP" ? "SOFT" : type,
                ["callUrl"] = number + "@" + (type == "APP" ? "DESK" : type),
                ["displayName"] = callee?.DisplayName ?? Str(room?["displayName"]) ?? "Meeting " + number,
                ["deviceId"] = callee?.DeviceId ?? 0,
                ["enablePwd"] = (Str(room?["password"]) ?? "").Length > 0,
                ["avatar"] = ""
            };
        }

        // addresses the client reads from the server config: all point back at this stand-in
        private static JsonObject ServerConfig()
        {
            return new JsonObject
            {
                ["accessServer"] = "ws://127.0.0.1:" + sPort,
                ["logServer"] = sBase,
                ["whiteBoard"] = "127.0.0.1:" + sPort,   // host of the boards, put in place of the SDK's board url host
                ["stunserver"] = "127.0.0.1",
                ["webServerUrl"] = sBase,
                ["contentSourceServer"] = sBase,
                ["meetingControl"] = sBase + "/page/meetingControl",
                ["meetingControlMemebersUrl"] = sBase + "/page/meetingControl/members",
                ["shareCenterUrl"] = sBase + "/page/shareCenter",
                ["pcclientLiveEntryUrl"] = sBase + "/page/live/",
                ["clientIm"] = sBase + "/page/im",
                ["matrixApplicationServer"] = sBase,
                ["netTestServer"] = new JsonObject { ["name"] = "nettest", ["ip"] = "127.0.0.1", ["port"] = sPort },
                ["connectionTest"] = new JsonArray(new JsonObject
                {
                    ["addr"] = sBase + "/connectionTest", ["test"] = new JsonObject { ["result"] = "OK" }, ["timeout"] = 5000,
                    ["accessories"] = new JsonObject { ["retry_count"] = "1", ["retry_duration"] = "0" }
                })
            };
        }
    }
}
