/*
 * Runs the engine's push, log-upload, whiteboard and annotation managers end to end against a
 * CloudServer process that CloudStandIn starts afresh for each test. Each test builds one or two
 * Device objects. A Device signs in over REST, fetches the server config and then wires a
 * LogUploader and an AccessMgr to CallRecorder proxies. Assertions read the engine's callbacks
 * back from those recorders with Take, which waits up to 20 s for a call to arrive. Console posts
 * to the server's console endpoint, and the server relays that message on the named user's push
 * channel. A manager is always connected or opened before anything is sent to it, since its
 * callbacks only arrive after that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using WinXYSDK;
using Xunit;

namespace BrinoVo.Tests
{
    // The engine's push channel (AccessMgr + NotificationMgr), log upload (LogUploader) and the whiteboard and
    // annotation channels (WhiteboardMgr, AnnotationMgr), built as NemoServiceImpl builds them, against stubs/CloudServer.
    public class PushAndUploadTests
    {
        /// <summary>
        /// One signed-in client: its RestAPI, the login answer, and recorders for the REST, push,
        /// log and database callbacks. It also owns a temporary app-data folder whose GUID name
        /// keeps folders of parallel tests apart. Dispose shuts both managers down and then removes
        /// the folder.
        /// </summary>
        private sealed class Device : IDisposable
        {
            public RestAPI Api;
            public LoginResponse Login;
            public CallRecorder<IRestAPICallBacks> RestCalls;
            public CallRecorder<IAccessMgrCallbacks> Push = new CallRecorder<IAccessMgrCallbacks>();
            public CallRecorder<ILogUploaderCallbacks> Logs = new CallRecorder<ILogUploaderCallbacks>();
            public CallRecorder<IDatabaseMgr> Db = new CallRecorder<IDatabaseMgr>();
            public string AppData = Path.Combine(Path.GetTempPath(), "brinovo-push-" + Guid.NewGuid().ToString("N"));
            public LogUploader LogMgr;
            public AccessMgr Access;

            public Device(string address, string account)
            {
                // Engine creates the RestCalls recorder through its out parameter, so it must be
                // assigned here before SignIn reads the login result from it.
                Api = RestApiTests.Engine(address, out RestCalls);
                Login = RestApiTests.SignIn(Api, RestCalls, account);
                // Taking onRestServerConfigChanged blocks until the config request has finished,
                // before any manager is built. It also removes that callback, so later Takes on
                // RestCalls cannot match it.
                Api.getServerConfig();
                RestCalls.Take("onRestServerConfigChanged");
                Directory.CreateDirectory(AppData);
                // The uploader gets the app-data folder. The tests write logs into its "log"
                // subfolder and watch its "full_log" subfolder, which disappears once an upload
                // has been handled.
                LogMgr = new LogUploader(Api, Logs.Proxy, AppData, WinDeviceType.PC_CLIENT);
                // AccessMgr is built around the same LogMgr; a console UPLOAD_LOG notice on the
                // push channel reaches it through this.
                Access = new AccessMgr(Api, LogMgr, Db.Proxy, Push.Proxy, WinDeviceType.PC_CLIENT);
            }

            public void ConnectPush()
            {
                // Connects to the push URI the server hands out and blocks on the first
                // connection-status callback. Tests that later assert no status change rely on
                // this Take having consumed that first one.
                Access.connect(Api.getPushServerUri(""));
                var status = (WSConnectionStatus)Push.Take("onAccessServerConnChanged")[0];
                Assert.True(status.IsConnected);
            }

            public void Dispose()
            {
                // AccessMgr holds LogMgr, so it is shut down first.
                Access.shutdown();
                LogMgr.shutdown();
                try
                {
                    // A folder that cannot be removed is left behind rather than failing a test
                    // that has already passed.
                    Directory.Delete(AppData, true);
                }
                catch (IOException)
                {
                }
            }
        }

        // what the administrator's console sends to a user's devices (the stand-in relays it on their push channel)
        private static void Console(CloudStandIn cloud, long userId, int component, string message)
        {
            // UTF-8 makes the message body go out as UTF-8 text.
            using (var http = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The user id in the path picks whose devices receive the message; the component
                // number goes as a query parameter.
                http.UploadString(cloud.Address + "/console/push/" + userId + "?component=" + component, message);
            }
        }

        [Fact]
        public void ChangedDeviceConfigIsPushedToAccessMgr()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            using (var device = new Device(cloud.Address, "alice"))
            {
                device.ConnectPush();

                // The change is written over REST, but the device learns of it only through its
                // push channel. That is why the result is awaited on the push recorder, not on the
                // REST one.
                device.Api.updateDeviceConfigToServer("{\"autoAnswer\":\"true\"}");

                // The notify callback's first argument is the parsed DeviceConfigs.
                var configs = (DeviceConfigs)device.Push.Take("onAccessServerDeviceConfigChangedNotify")[0];
                Assert.Equal("true", configs.config.autoAnswer);
                // the notification floor moves up to the notification's time
                Assert.True((long)device.Db.Take("updateNotificationFloor")[0] > 0);
            }
        }

        [Fact]
        public void PushChannelWithAStaleKeyReportsTheInvalidKey()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            using (var device = new Device(cloud.Address, "alice"))
            {
                // The push URI is read while the session is still valid; the logout below then
                // ends that session.
                Uri push = device.Api.getPushServerUri("");
                device.Api.Logout("alice");
                // Waiting for the logout result makes sure the server has dropped the key before
                // connect uses it.
                device.RestCalls.Take("onRestLogoutResult");

                // No ConnectPush here: it would assert a successful connection.
                device.Access.connect(push);

                // The predicate skips any other status callback and waits for a disconnected
                // status carrying E_INVALIDATE_SECURITY_KEY.
                device.Push.Take("onAccessServerConnChanged", a => !((WSConnectionStatus)a[0]).IsConnected
                    && ((WSConnectionStatus)a[0]).ErrorCode == WSError.E_INVALIDATE_SECURITY_KEY);
            }
        }

        // (business messages, component 2, are parsed by a method that also names WPF's Application: it does not run
        // under Mono, so the console's messages here are notification lists, component 3)
        [Fact]
        public void MalformedPushMessagesAreDroppedAndTheChannelStaysUp()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            using (var device = new Device(cloud.Address, "alice"))
            {
                device.ConnectPush();
                // The console addresses the user by profile id.
                long userId = device.Login.userProfile.id;

                Console(cloud, userId, 3, "[1,2");                                   // no notification list
                Console(cloud, userId, 3, "{\"count\":1,\"events\":[{\"type\":");     // cut short
                // The meeting is a JSON string that goes inside the event's content field as a
                // string, not as a nested object.
                string meeting = "{\"id\":\"m1\",\"title\":\"Weekly\",\"startTime\":1700000000000,\"endTime\":1700003600000}";
                // Its event timestamp, 1700000000123, is what the floor must move to; it is not
                // the meeting's startTime.
                Console(cloud, userId, 3, JsonConvert.SerializeObject(new
                {
                    count = 1,
                    events = new[] { new { type = "SCHEDULED_MEETING_CREATED", content = meeting, timestamp = 1700000000123L } }
                }));

                // The arguments are the parsed meeting content and the message type.
                object[] created = device.Push.Take("onAccessServerScheduleMeetingNotify");
                Assert.Equal("Weekly", ((ScheduleMeetingContent)created[0]).title);
                Assert.Equal(ScheduledMeetingMsgType.Create, created[1]);
                Assert.Equal(1700000000123L, device.Db.Take("updateNotificationFloor")[0]);
                // the malformed ones came first and left nothing: no other notice, no floor, the channel stayed up
                Assert.Equal(0, device.Push.Count("onAccessServerScheduleMeetingNotify"));
                // Zero counts after the Takes show that neither malformed message produced a
                // notice or a floor update.
                Assert.Equal(0, device.Db.Count("updateNotificationFloor"));
                // ConnectPush already took the connect status, so any count here would be a
                // dropped or restarted channel.
                Assert.Equal(0, device.Push.Count("onAccessServerConnChanged"));
            }
        }

        [Fact]
        public void LogUploaderZipsTheLogFolderAndTheCloudKeepsIt()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            using (var device = new Device(cloud.Address, "alice"))
            {
                // The uploader collects its files from the "log" folder under app data.
                string logFolder = Path.Combine(device.AppData, "log");
                Directory.CreateDirectory(logFolder);
                // 40000 random bytes cannot be compressed, so the kept zip can only exceed that
                // size if the file went into it.
                var noise = new byte[40000];
                new Random(6).NextBytes(noise);
                File.WriteAllBytes(Path.Combine(logFolder, "app.log"), noise);
                // A second, small file shows that the folder is zipped, not a single log.
                File.WriteAllText(Path.Combine(logFolder, "sdk.log"), "sdk started");
                // The log server address must be set before uploadLog.
                device.LogMgr.updateLogServer(device.Api.getLogServer());

                // The text given here comes back from the server as the log's "comments".
                device.LogMgr.uploadLog("no sound in the call");

                // The arguments are the log type, the success flag and the HTTP status.
                object[] result = device.Logs.Take("onLogUploadResult");
                Assert.Equal(LogType.LOG_TYPE_APP, result[0]);
                Assert.Equal(true, result[1]);
                Assert.Equal(200, result[2]);
                // Assert.Single fails if the server kept no log or more than one.
                JObject log = Assert.IsType<JObject>(Assert.Single(KeptLogs(cloud, device)));
                Assert.EndsWith("galvelio_desk.zip", (string)log["name"]);
                Assert.True((int)log["size"] > noise.Length);   // the zip holds the (incompressible) log
                Assert.Equal("no sound in the call", (string)log["comments"]);
                Assert.Equal("userSubmit", (string)log["dataType"]);
                // The "full_log" staging folder is gone once the upload has been handled.
                Assert.False(Directory.Exists(Path.Combine(device.AppData, "full_log")));
            }
        }

        /// <summary>
        /// Lists the logs the server kept for this session, using the login's security key, as a
        /// JSON array.
        /// </summary>
        private static JArray KeptLogs(CloudStandIn cloud, Device device)
        {
            using (var http = new WebClient())
            {
                return JArray.Parse(http.DownloadString(cloud.Address + "/api/rest/v1/log/standardLog?securityKey=" + device.Login.securityKey));
            }
        }

        [Fact]
        public void ConsoleAsksForTheLogAndTheDeviceSendsItUnasked()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            using (var device = new Device(cloud.Address, "alice"))
            {
                // The log file, the log server and the push channel are all set up before the
                // console asks, so the request finds the device ready.
                Directory.CreateDirectory(Path.Combine(device.AppData, "log"));
                File.WriteAllText(Path.Combine(device.AppData, "log", "app.log"), "call started");
                device.LogMgr.updateLogServer(device.Api.getLogServer());
                device.ConnectPush();

                // UPLOAD_LOG travels as an event in a notification list on component 3, like the
                // schedule notices.
                Console(cloud, device.Login.userProfile.id, 3, "{\"count\":1,\"events\":[{\"type\":\"UPLOAD_LOG\",\"timestamp\":1}]}");

                // The upload runs on its own with no callback to wait on, so the server is polled
                // every 100 ms for up to 20 s until a log shows up.
                JArray kept = KeptLogs(cloud, device);
                for (DateTime end = DateTime.UtcNow.AddSeconds(20); kept.Count == 0 && DateTime.UtcNow < end; kept = KeptLogs(cloud, device))
                {
                    System.Threading.Thread.Sleep(100);
                }
                JObject log = Assert.IsType<JObject>(Assert.Single(kept));
                Assert.Equal("serverTrigger", (string)log["dataType"]);
                Assert.Equal("Triggered by administrator", (string)log["comments"]);
                // the user did not ask: once the upload is handled (its folder removed), no result is shown
                for (DateTime end = DateTime.UtcNow.AddSeconds(20); Directory.Exists(Path.Combine(device.AppData, "full_log")) && DateTime.UtcNow < end; )
                {
                    System.Threading.Thread.Sleep(100);
                }
                // The extra 300 ms gives a late onLogUploadResult time to arrive before its
                // absence is asserted.
                System.Threading.Thread.Sleep(300);
                Assert.Equal(0, device.Logs.Count("onLogUploadResult"));
            }
        }

        private static string BoardUrl(CloudStandIn cloud, string kind)
        {
            return cloud.Address.Replace("http://", "ws://") + "/" + kind + "?board=9001";
        }

        // the segments of one line as the callback gives them (one by one, or gathered once it is whole)
        private static List<DrawLineResponseData> WholeLine<T>(CallRecorder<T> calls, string method)
        {
            // Takes callbacks one at a time until one reports IsLineEnd. Each Take waits up to 20
            // s, so a line that never ends fails the test.
            var segments = new List<DrawLineResponseData>();
            do
            {
                segments.Add((DrawLineResponseData)calls.Take(method)[0]);
            }
            while (!segments.Last().IsLineEnd());
            return segments;
        }

        [Fact]
        public void LineDrawnOnTheWhiteboardReachesTheOtherSide()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice", "bob:secret:Bob"))
            using (var alice = new Device(cloud.Address, "alice"))
            using (var bob = new Device(cloud.Address, "bob"))
            {
                var aliceCalls = new CallRecorder<IWhiteboardMgrCallbacks>();
                var bobCalls = new CallRecorder<IWhiteboardMgrCallbacks>();
                // Each manager reports to its own recorder, so what each side receives can be told
                // apart.
                var aliceBoard = new WhiteboardMgr(alice.Api, aliceCalls.Proxy, WinDeviceType.PC_CLIENT);
                var bobBoard = new WhiteboardMgr(bob.Api, bobCalls.Proxy, WinDeviceType.PC_CLIENT);
                // Both sides get the same start message with the same websocket URL.
                string start = "{\"action\":\"start\",\"url\":\"" + BoardUrl(cloud, "whiteboard") + "\"}";
                try
                {
                    // The two sides are opened with the flag true and false respectively.
                    aliceBoard.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = start }, true);
                    // Each opened callback reports the board size, 1280 by 720.
                    Assert.Equal(new object[] { 1280, 720 }, aliceCalls.Take("onWhiteboardOpened"));
                    bobBoard.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = start }, false);
                    Assert.Equal(new object[] { 1280, 720 }, bobCalls.Take("onWhiteboardOpened"));

                    // Two points start the line and one more ends it (the true), so the line has
                    // three points: x values 100, 150 and 300.
                    aliceBoard.startDrawing("#ff6666ff", 4, new List<Point> { new Point(100, 200), new Point(150, 250) });
                    aliceBoard.continueDrawing(new List<Point> { new Point(300, 350) }, true);

                    List<DrawLineResponseData> line = WholeLine(bobCalls, "onWhiteboardLineDrawed");
                    // Each segment carries the drawer's profile id followed by "@DESK".
                    Assert.All(line, segment => Assert.Equal(alice.Login.userProfile.id + "@DESK", segment.id));
                    Assert.Equal(new[] { 100.0, 150, 300 }, line.SelectMany(s => s.p).Select(p => p.x));
                    Assert.Equal(new[] { 200.0, 250, 350 }, line.SelectMany(s => s.p).Select(p => p.y));
                    // Colour and width come on the first segment.
                    Assert.True(line[0].IsColorAndWidthDefined(out string color, out int width));
                    Assert.Equal("#ff6666ff", color);
                    Assert.Equal(4, width);
                }
                finally
                {
                    // Shutting down in finally closes both websockets even when an assertion
                    // fails.
                    aliceBoard.shutdown();
                    bobBoard.shutdown();
                }
            }
        }

        /// <summary>
        /// Builds a fresh started state for each call that points at the annotation websocket URL
        /// of board 9001.
        /// </summary>
        private static AnnotationStateInfoManaged AnnotationStarted(CloudStandIn cloud)
        {
            return new AnnotationStateInfoManaged { isStart = true, annotationState = AnnotationStateManaged.ANNOTATION_STATE_STARTED, url = BoardUrl(cloud, "annotation") };
        }

        [Fact]
        public void AnnotationLineReachesTheSharerAndItsReceiptGoesBack()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice", "bob:secret:Bob"))
            using (var alice = new Device(cloud.Address, "alice"))
            using (var bob = new Device(cloud.Address, "bob"))
            {
                var sharerCalls = new CallRecorder<IAnnotationMgrCallbacks>();
                var viewerCalls = new CallRecorder<IAnnotationMgrCallbacks>();
                var sharer = new AnnotationMgr(alice.Api, sharerCalls.Proxy, WinDeviceType.PC_CLIENT);
                var viewer = new AnnotationMgr(bob.Api, viewerCalls.Proxy, WinDeviceType.PC_CLIENT);
                try
                {
                    // The sharer opens with the flag true and the viewer with false.
                    sharer.onAnnotationStateChanged(AnnotationStarted(cloud), true);
                    Assert.Equal(new object[] { 1280, 720 }, sharerCalls.Take("onAnnotationOpened"));
                    viewer.onAnnotationStateChanged(AnnotationStarted(cloud), false);
                    viewerCalls.Take("onAnnotationOpened");

                    // The viewer gives the line the id "line-1"; the continuation and the receipt
                    // later use the same id.
                    viewer.startDrawing("#2081bfff", 3, new List<Point> { new Point(10, 20) }, "line-1");
                    viewer.continueDrawing(new List<Point> { new Point(30, 40) }, true, "line-1");

                    // The line is read from the sharer's callbacks, which shows it crossed to the
                    // other side.
                    List<DrawLineResponseData> line = WholeLine(sharerCalls, "onAnnotationLineDrawed");
                    Assert.All(line, segment => Assert.Equal(bob.Login.userProfile.id + "@DESK", segment.id));
                    Assert.Equal(new[] { 10.0, 30 }, line.SelectMany(s => s.p).Select(p => p.x));

                    // the sharer tells that it got the line; the viewer hears it
                    sharer.notifyAnnotationRecved("line-1");
                    // The receipt reaches the viewer with the line's id in cid.
                    var receipt = (NotifyRecvedCommandMetaData)viewerCalls.Take("onAnnotationNotifyLineRecved")[0];
                    Assert.Equal("line-1", receipt.cid);

                    // the annotation stops: closed, the websocket is let go
                    sharer.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = false }, true);
                    // A stop state given to the sharer produces onAnnotationClosed.
                    sharerCalls.Take("onAnnotationClosed");
                }
                finally
                {
                    sharer.shutdown();
                    viewer.shutdown();
                }
            }
        }

        [Fact]
        public void AnnotationStartedWithClearDropsTheLinesDrawnBefore()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice", "bob:secret:Bob"))
            using (var alice = new Device(cloud.Address, "alice"))
            using (var bob = new Device(cloud.Address, "bob"))
            {
                // Here the viewer opens alone and draws before the sharer has joined.
                var viewerCalls = new CallRecorder<IAnnotationMgrCallbacks>();
                var sharerCalls = new CallRecorder<IAnnotationMgrCallbacks>();
                var viewer = new AnnotationMgr(bob.Api, viewerCalls.Proxy, WinDeviceType.PC_CLIENT);
                var sharer = new AnnotationMgr(alice.Api, sharerCalls.Proxy, WinDeviceType.PC_CLIENT);
                try
                {
                    viewer.onAnnotationStateChanged(AnnotationStarted(cloud), false);
                    viewerCalls.Take("onAnnotationOpened");
                    viewer.startDrawing("#2081bfff", 3, new List<Point> { new Point(10, 20), new Point(30, 40) }, "line-1");
                    viewer.continueDrawing(new List<Point> { new Point(50, 60) }, true, "line-1");
                    // The viewer's own callbacks report the line, so it has gone through the board
                    // before the sharer opens.
                    WholeLine(viewerCalls, "onAnnotationLineDrawed");

                    // NeedClearLine is set before the sharer opens, so the clear goes with its
                    // start.
                    sharer.NeedClearLine = true;
                    sharer.onAnnotationStateChanged(AnnotationStarted(cloud), true);

                    // Both sides report the clear: the sharer that asked for it and the viewer.
                    sharerCalls.Take("onAnnotationOpened");
                    sharerCalls.Take("onAnnotationAllLinesCleared");
                    viewerCalls.Take("onAnnotationAllLinesCleared");
                    // the line drawn before did not come to the sharer
                    Assert.Equal(0, sharerCalls.Count("onAnnotationLineDrawed"));
                }
                finally
                {
                    // Shutting down in finally releases both websockets even if an assertion
                    // fails.
                    sharer.shutdown();
                    viewer.shutdown();
                }
            }
        }
    }
}
