// Stand-in for the vendor's cloud (see Program.cs): the engine's own public calls beyond the program's
// jobs. A room device signs in by its serial number (a touch device or an app-SDK licence login needs a
// licence, which is never granted); the app SDK creates its users and conferences; the education
// assistant's paths (classes, roles, paired members, quick classes, the enterprise's departments and
// members). Lists start empty and hold what was added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace CloudServer
{
    internal partial class Program
    {
        private static readonly List<JsonObject> sEvents = new List<JsonObject>();                       // meetings scheduled through the app SDK
        private static readonly List<JsonObject> sClasses = new List<JsonObject>();                      // education classes (quick classes)
        private static readonly Dictionary<string, List<string>> sPaired = new Dictionary<string, List<string>>();   // user id -> paired member ids
        private static readonly Dictionary<string, string> sLives = new Dictionary<string, string>();    // cloud conference number -> live status
        private static int sNextMeeting = 8001;

        // a room device by its serial number: known from its first sign-in on
        private static Answer RoomLogin(Request r)
        {
            string sn = r["sn"];
            Account device = sAccounts.Values.FirstOrDefault(a => a.Sn == sn);
            if (device == null)
            {
                device = AddAccount("sn-" + sn, null, (r["model"] ?? "room") + " " + sn);
                device.Sn = sn;
            }
            return Json(new JsonObject
            {
                ["securityKey"] = Session(device), ["sn"] = sn, ["number"] = device.UserId.ToString(), ["id"] = device.DeviceId, ["name"] = device.DisplayName,
                ["callUri"] = device.UserId + "@BRUCE", ["expTime"] = "", ["effectiveDays"] = 0, ["probation"] = false, ["enterpriseId"] = ""
            });
        }

        private static JsonObject AssistantAnswer(Account account)
        {
            return new JsonObject { ["userId"] = account.UserId, ["securityKey"] = Session(account), ["enterpriseId"] = account.Member ? EnterpriseId : "", ["deptId"] = "1", ["displayName"] = account.DisplayName };
        }

        private static JsonObject EduResult(JsonNode data)
        {
            return new JsonObject { ["logId"] = Guid.NewGuid().ToString("N"), ["success"] = true, ["message"] = "SUCCESS", ["errorCode"] = 200, ["data"] = data };
        }

        // an enterprise user as the education contact lists give it
        private static JsonObject Member(Account a)
        {
            return new JsonObject
            {
                ["id"] = a.UserId.ToString(), ["name"] = a.DisplayName, ["phone"] = a.Name, ["email"] = a.Email, ["number"] = a.UserId.ToString(), ["type"] = 3,
                ["callUri"] = a.UserId + "@DESK", ["enterpriseId"] = EnterpriseId, ["departmentId"] = 1, ["departments"] = "1"
            };
        }

        private static Answer Members(IEnumerable<Account> accounts, Request r)
        {
            JsonNode[] content = accounts.Select(a => (JsonNode)Member(a)).ToArray();
            return Json(new JsonObject
            {
                ["info"] = "SUCCESS", ["status"] = 0,
                ["data"] = new JsonObject { ["pageIndex"] = 0, ["pageSize"] = int.TryParse(r.Query["size"], out int size) ? size : content.Length, ["totalPage"] = 1, ["totalElements"] = content.Length, ["content"] = new JsonArray(content) }
            });
        }

        private static JsonObject ClassOf(string classConfId)
        {
            return sClasses.FirstOrDefault(c => Str(c["classConfId"]) == classConfId);
        }

        private static void DeviceRoutes()
        {
            // ---- room device ----
            On("^/api/rest/v3/en/nemo/(\\d+)$", true, r =>
            {
                Account device = sAccounts.Values.FirstOrDefault(a => a.DeviceId.ToString() == r.Match.Groups[1].Value);
                return device == null ? Error(404, 2008, "no such device")
                    : Json(new JsonObject { ["id"] = device.DeviceId, ["sn"] = device.Sn, ["name"] = device.DisplayName, ["number"] = device.UserId.ToString() });
            });
            On("^/api/rest/v3/nemo/(\\d+)/customizedfeatures$", true, r => Json(new JsonArray()));   // no feature is customized for a device here
            // the device's features: its device config, item by item
            On("^/api/rest/v3/nemo/(\\d+)/nemoconfig$", true, r =>
            {
                sDeviceConfigs.TryGetValue(long.Parse(r.Match.Groups[1].Value), out JsonObject config);
                return Json(new JsonArray((config ?? new JsonObject()).Select(p => (JsonNode)new JsonObject { ["name"] = p.Key, ["value"] = Str(p.Value), ["reboot"] = false, ["type"] = "string" }).ToArray()));
            });
            On("^/api/rest/v3/en/devices/(\\d+)/reset$", true, r =>
            {
                if (r.Match.Groups[1].Value != r.Me.DeviceId.ToString())
                {
                    return Error(403, 2008, "not your device");
                }
                sDeviceConfigs.Remove(r.Me.DeviceId);
                return Ok();
            });
            // the meetings scheduled that are on in [startTime, startTime + queryDays)
            On("^/api/rest/v1/scheduledevents/getEventsByDay$", true, r =>
            {
                long.TryParse(r.Query["startTime"], out long start);
                long end = start + (int.TryParse(r.Query["queryDays"], out int days) ? days : 1) * 86400000L;
                return Json(new JsonArray(sEvents.Where(e => (long)e["endTime"] > start && (long)e["startTime"] < end).Select(e => (JsonNode)e.DeepClone()).ToArray()));
            });
            On("^/api/rest/v3/en/device/screensaver$", false, r => Json(new JsonObject { ["images"] = new JsonArray() }));

            // ---- app SDK: its users (a generated password to sign in with) and its conferences ----
            On("^/api/rest/v3/en/sdk/user$", false, r =>
            {
                string name = "sdk-" + r.Query["extId"] + "-" + (r.Query["externalUserId"] ?? r.Query["displayName"]);
                if (!sAccounts.TryGetValue(name, out Account user))
                {
                    user = AddAccount(name, Guid.NewGuid().ToString("N").Substring(0, 12), r.Query["displayName"] ?? name);
                }
                return Json(new JsonObject { ["userIdentifierId"] = user.UserId, ["userProfileId"] = user.UserId, ["userName"] = user.Name, ["password"] = user.Password });
            });
            On("^/api/rest/v3/en/sdk/conference$", false, r =>
            {
                string number = (sNextMeeting++).ToString();
                string password = r["requirePassword"] == "true" ? sRandom.Next(100000, 1000000).ToString() : "";
                long start = long.TryParse(r["startTime"], out long s) && s > 0 ? s : Now();
                long duration = long.TryParse(r["duration"], out long d) ? d : 3600000;
                sRooms[number] = new JsonObject
                {
                    ["id"] = "room-" + number, ["meetingNumber"] = number, ["displayName"] = r["meetingName"] ?? number, ["password"] = password,
                    ["adminUserId"] = r.Me?.UserId ?? 0, ["permanent"] = false, ["startTime"] = start, ["expireTime"] = start + duration
                };
                sEvents.Add(new JsonObject
                {
                    ["id"] = "event-" + number, ["startTime"] = start, ["endTime"] = start + duration, ["title"] = r["meetingName"] ?? number, ["conferenceNumber"] = number,
                    ["password"] = password, ["owner"] = r.Me?.UserId ?? 0, ["ownerName"] = r.Me?.DisplayName ?? "", ["type"] = 1
                });
                return Json(new JsonObject { ["meetingNumber"] = number, ["password"] = password, ["shareUrl"] = sBase + "/page/join/" + number });
            });

            // ---- education ----
            On("^/api/rest/v1/education/assistant/login$", false, r =>
            {
                string password;
                try
                {
                    password = Encoding.UTF8.GetString(Convert.FromBase64String(r["password"] ?? ""));
                }
                catch (FormatException)
                {
                    password = null;
                }
                return PasswordMatches(r["userName"], password, out Account account) ? Json(AssistantAnswer(account)) : Error(403, 2001, "invalid account or password");
            });
            On("^/api/rest/v1/education/qr/login$", false, r =>
            {
                string token = r["token"] ?? "";
                if (!sQrTokens.TryGetValue(token, out string who) || who.Length == 0)
                {
                    return Error(403, 2001, "qr code not confirmed");
                }
                sQrTokens.Remove(token);
                return Json(AssistantAnswer(sAccounts[who]));
            });
            // an education SDK user: a guest of the external user id
            On("^/api/rest/v1/en/sdk/edu/login$", false, r =>
            {
                string name = "edu-" + r["enterpriseId"] + "-" + r["externalUserId"];
                if (!sAccounts.TryGetValue(name, out Account user))
                {
                    user = AddAccount(name, null, r["disPlayName"] ?? name);
                }
                return Json(LoginAnswer(user, null));
            });
            // every device here runs on this machine
            On("^/api/rest/v1/education/device$", false, r => sAccounts.Values.Any(a => a.UserId.ToString() == r.Query["deviceNo"])
                ? Json(new JsonObject { ["innerIp"] = "127.0.0.1" }) : Error(404, 2008, "no such device"));
            On("^/api/rest/v1/education/classes$", true, r => Json(new JsonArray(sClasses
                .Where(c => Str(c["owner"]) == r.Query["userId"] && DateTimeOffset.FromUnixTimeMilliseconds((long)c["startTime"]).UtcDateTime.ToString("yyyy-MM-dd") == r.Query["day"])
                .Select(c => (JsonNode)c.DeepClone()).ToArray())));
            // the speaker is the one who opened the class, the others listen
            On("^/api/rest/v1/education/uri/role$", true, r =>
            {
                JsonObject cls = ClassOf(r.Query["classConfId"]);
                return cls == null ? Error(404, 3001, "no such class")
                    : Json(new JsonObject { ["role"] = (r.Query["uri"] ?? "").Split('@')[0] == Str(cls["owner"]) ? "speaker" : "listener" });
            });
            On("^/api/rest/v1/education/remote/class/courseVid$", true, r =>
            {
                JsonObject cls = ClassOf(r.Query["classNo"]);
                return cls == null ? Error(404, 3001, "no such class") : Json(new JsonObject { ["courseVid"] = Str(cls["classConfId"]), ["classNo"] = r.Query["classNo"] });
            });
            On("^/api/rest/v1/education/verify/([^/]+)$", true, r =>
            {
                string number = r.Match.Groups[1].Value;
                sRooms.TryGetValue(number, out JsonObject room);
                string password = Str(room?["password"]) ?? "";
                return Json(new JsonObject { ["classConfId"] = number, ["verifyResult"] = password.Length == 0 || password == r.Body, ["liveVideoId"] = r.Query["liveVideoId"], ["password"] = "" });
            });
            On("^/api/rest/v1/education/live/create$", true, r =>
            {
                string number = r.Query["cloudConfNo"] ?? "";
                sLives[number] = "Ready";
                return Json(new JsonObject { ["status"] = "Ready", ["reviewUrl"] = sBase + "/page/live/review/" + number });
            });
            On("^/api/rest/v1/education/live/control/(start|end)$", true, r =>
            {
                string number = r.Query["cloudConfNo"] ?? "";
                if (!sLives.ContainsKey(number))
                {
                    return Error(404, 3001, "no such live");
                }
                sLives[number] = r.Match.Groups[1].Value == "start" ? "OnLive" : "Closed";
                return Ok();
            });
            // status-only callers: clear the hands raised, bind an SDK account, stop a classroom's share
            On("^/api/rest/v1/education/([^/]+/hands/clear|sdkAccount|stop/[^/]+/share)$", true, r => Ok());
            On("^/api/rest/v1/education/query/schedule/meetingId$", true, r =>
            {
                JsonObject cls = ClassOf(r.Query["realMeetingId"]);
                return cls == null ? Error(404, 3001, "no such class") : Json(new JsonObject { ["meetingId"] = Str(cls["meetingId"]) });
            });
            On("^/api/rest/v1/en/education/query/conferenceNumber$", true, r => sRooms.TryGetValue(r.Query["number"] ?? "", out JsonObject room)
                ? Json(room.DeepClone()) : Error(404, 3001, "no such meeting room"));
            // paired members: added to a user's list, listed, deleted
            On("^/api/rest/v1/en/education/allGroupDepList$", true, r =>
            {
                sPaired.TryGetValue(r.Query["userId"] ?? "", out List<string> ids);
                return Json(EduResult(new JsonArray((ids ?? new List<string>()).Select(id =>
                {
                    Account a = sAccounts.Values.FirstOrDefault(m => m.UserId.ToString() == id);
                    return (JsonNode)new JsonObject { ["id"] = id, ["name"] = a?.DisplayName ?? (id == "1" ? EnterpriseName : id), ["number"] = a != null ? a.UserId + "@DESK" : "" };
                }).ToArray())));
            });
            On("^/api/rest/v1/en/education/groupUserDep$", true, r =>
            {
                if (r.Method == "DELETE")
                {
                    var gone = ((r.Body.Length > 0 ? JsonNode.Parse(r.Body) as JsonArray : null) ?? new JsonArray()).Select(Str).ToList();
                    foreach (List<string> ids in sPaired.Values)
                    {
                        ids.RemoveAll(gone.Contains);
                    }
                    return Json(EduResult(null));
                }
                string userId = r["userId"] ?? "";
                if (!sPaired.TryGetValue(userId, out List<string> list))
                {
                    list = new List<string>();
                    sPaired[userId] = list;
                }
                foreach (JsonNode info in r.Json?["memberInfos"]?.AsArray() ?? new JsonArray())
                {
                    string id = Str(info["memberId"]);
                    if (id != null && !list.Contains(id))
                    {
                        list.Add(id);
                    }
                }
                return Json(EduResult(null));
            });
            // a quick class on a meeting number with the user's paired members
            On("^/api/rest/v1/en/education/quickClasses$", true, r =>
            {
                string number = r.Query["number"] ?? "";
                sPaired.TryGetValue(r.Query["userId"] ?? "", out List<string> ids);
                JsonNode[] devices = (ids ?? new List<string>()).Select(id => (JsonNode)new JsonObject { ["number"] = id + "@DESK" }).ToArray();
                sClasses.RemoveAll(c => Str(c["classConfId"]) == number);
                sClasses.Add(new JsonObject
                {
                    ["id"] = "class-" + number, ["meetingId"] = Guid.NewGuid().ToString("N"), ["classConfId"] = number, ["topic"] = r.Me.DisplayName, ["speaker"] = r.Me.DisplayName,
                    ["owner"] = r.Query["userId"], ["startTime"] = Now(), ["endTime"] = Now() + 3600000, ["expired"] = false
                });
                return Json(new JsonObject { ["type"] = "quickClass", ["data"] = new JsonObject { ["classConfId"] = number, ["deviceList"] = new JsonArray(devices) } });
            });
            On("^/api/rest/v1/en/education/meeting/invitation$", true, r =>
            {
                int invited = (r.Json?["invitedUserFormList"]?.AsArray().Count ?? 0) + (r.Json?["depIds"]?.AsArray().Count ?? 0) + (r.Json?["groupIds"]?.AsArray().Count ?? 0);
                return Json(EduResult(invited));
            });
            // the enterprise's contacts: one department holding its users, no groups
            On("^/api/rest/v3/contact/departments$", true, r => Json(new JsonObject
            {
                ["info"] = "SUCCESS", ["status"] = 0,
                ["data"] = new JsonObject
                {
                    ["version"] = "1", ["isHidePhone"] = false, ["enterpriseld"] = EnterpriseId, ["groups"] = new JsonArray(), ["meetingRooms"] = new JsonArray(),
                    ["departments"] = new JsonObject { ["id"] = 1, ["name"] = EnterpriseName, ["order"] = 0, ["count"] = sAccounts.Values.Count(a => a.Member), ["parentId"] = "0", ["childs"] = new JsonArray() }
                }
            }));
            On("^/api/rest/v3/contact/getMemberByDepartmentId$", true, r => Members(sAccounts.Values.Where(a => a.Member && r.Query["departmentId"] == "1"), r));
            On("^/api/rest/v3/department/getMemberByGroup$", true, r => Members(Enumerable.Empty<Account>(), r));
            On("^/api/rest/v3/contact/getAllLimitByEnterpriseId$", true, r =>
            {
                string param = r.Query["param"] ?? "";
                return Members(sAccounts.Values.Where(a => a.Member && r.Query["enterpriseId"] == EnterpriseId && (a.DisplayName.Contains(param) || a.Name.Contains(param))), r);
            });
        }
    }
}
