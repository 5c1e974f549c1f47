using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using Xunit;

namespace BrinoVo.Tests
{
    // The engine's push channel (AccessMgr + NotificationMgr), log upload (LogUploader) and the whiteboard and
    // annotation channels (WhiteboardMgr, AnnotationMgr), built as NemoServiceImpl builds them, against stubs/CloudServer.
    public class PushAndUploadTests
    {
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
                Api = RestApiTests.Engine(address, out RestCalls);
                Login = RestApiTests.SignIn(Api, RestCalls, account);
                Api.getServerConfig();
                RestCalls.Take("onRestServerConfigChanged");
                Directory.CreateDirectory(AppData);
                LogMgr = new LogUploader(Api, Logs.Proxy, AppData, WinDeviceType.PC_CLIENT);
                Access = new AccessMgr(Api, LogMgr, Db.Proxy, Push.Proxy, WinDeviceType.PC_CLIENT);
            }

            public void ConnectPush()
            {
                Access.connect(Api.getPushServerUri(""));
                var status = (WSConnectionStatus)Push.Take("onAccessServerConnChanged")[0];
                Assert.True(status.IsConnected);
            }

            public void Dispose()
            {
                Access.shutdown();
                LogMgr.shutdown();
                try
                {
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
            using (var http = new WebClient { Encoding = Encoding.UTF8 })
            {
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

                device.Api.updateDeviceConfigToServer("{\"autoAnswer\":\"true\"}");

                var configs = (DeviceConfigs)device.Push.Take("onAccessServerDeviceConfigChangedNotify")[0];
                Assert.Equal("true", configs.config.autoAnswer);
                // the notification floor moves up to the notification's time
                Assert.True((long)device.Db.Take("updateNotificationFloor")[0] > 0);
            }
        }
    }
}
