using System;
using System.IO;
using System.Net;
using System.Reactive.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using WinXYSDK;
using Xunit;

namespace BrinoVo.Tests
{
    // The engine as the program uses it: NemoServiceFactory.createNemoService with an observer, then only the
    // INemoService facade, against stubs/CloudServer and the WinXYSDK stand-in.
    public class EngineFacadeTests
    {
        // The engine's shutdown ends the process-wide HTTP and websocket threads (HttpConnector, WebSocketBase
        // statics), as at the program's exit: the engine runs in an AppDomain of its own so other tests keep theirs.
        // The domain is not unloaded (Mono's unload aborts the engine's leftover threads, which can crash the host).
        private static void InOwnDomain(Action<string> run, string address)
        {
            MonoDisplay.Ensure();
            // The new domain loads the test assembly and the engine assemblies from this test
            // run's folder.
            AppDomain domain = AppDomain.CreateDomain("engine", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            // The delegate passed to Run is called inside the new domain, so the engine's statics
            // there are separate from the statics of every other test.
            var runner = (DomainRunner)domain.CreateInstanceAndUnwrap(typeof(DomainRunner).Assembly.FullName, typeof(DomainRunner).FullName);
            runner.Run(run, address);
        }

        [Fact]
        public void SignInCallEndAndShutdownThroughTheFacade()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                InOwnDomain(SignInCallEndAndShutdown, cloud.Address);
            }
        }

        // the engine as the program starts it, signed in through the facade
        private static INemoService SignedIn(string address, CallRecorder<INemoServiceObserver> observer)
        {
            // Each run gets a new data folder, so nothing an earlier engine stored carries over
            // into this one.
            string dataPath = Path.Combine(Path.GetTempPath(), "brinovo-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            INemoService engine = NemoServiceFactory.createNemoService(observer.Proxy, dataPath, false, WinDeviceType.APPSDK);
            Assert.Same(engine, NemoServiceFactory.getNemoService());

            var uri = new Uri(address);
            engine.setServerAddress(new DBAddressInfo { mServerAddress = address, mHttpPort = uri.Port, mHttpsPort = uri.Port });
            engine.restLogin("alice", "secret");
            // The login result arrives with the response at [0] and the result code at [1].
            object[] login = observer.Take("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, login[1]);
            Assert.Equal("Alice", ((LoginResponse)login[0]).userProfile.displayName);
            return engine;
        }

        private static void SignInCallEndAndShutdown(string address)
        {
            var observer = new CallRecorder<INemoServiceObserver>();
            INemoService engine = SignedIn(address, observer);

            // the program's dial: the number's call URL from the cloud, then the call
            var urlInfo = engine.MeetingAPI().GetCallUrlInfo("9001").Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait();
            // The call is placed to the URL the cloud returned for "9001", not to the bare number.
            // That URL comes back below as the remote URI "9001@CONFNO".
            int callIndex = engine.startCall(new MakeCallInfo { callee_uri = urlInfo.Data.callUrl });

            // connected reaches the observer with the call's index
            var connected = (CallStateChangedInfoManaged)observer.Take("onCallStateUpdated", a => ((CallStateChangedInfoManaged)a[0]).state == CallStateManaged.CS_ESTABLISHED)[0];
            Assert.Equal(callIndex, connected.callIndex);
            Assert.Equal("9001@CONFNO", connected.remoteURI);
            Assert.Equal(callIndex, engine.getActiveCallIndex());

            // in the call: the mic mute comes back as the call's conference management state
            engine.SetMicMute(callIndex, true);
            observer.Take("onConfMgmtStateChanged", a => ((ConfMgmtInfoManaged)a[0]).operation == "mute");

            engine.hangup(callIndex, "CANCEL");
            var ended = (CallStateChangedInfoManaged)observer.Take("onCallStateUpdated", a => ((CallStateChangedInfoManaged)a[0]).state == CallStateManaged.CS_ENDED)[0];
            // The reason given to hangup comes back unchanged in the ended state.
            Assert.Equal("CANCEL", ended.reason);

            engine.shutdown();
            // After shutdown the factory holds no engine, so the next use needs a new
            // createNemoService.
            Assert.Null(NemoServiceFactory.getNemoService());
        }

        [Fact]
        public void ACallEndedWithSig497ReconnectsThePushChannel()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                InOwnDomain(CallEndedWithSig497, cloud.Address);
            }
        }

        private static void CallEndedWithSig497(string address)
        {
            var observer = new CallRecorder<INemoServiceObserver>();
            INemoService engine = SignedIn(address, observer);
            // accessServerConnect(null) names no address. The test first waits for the server
            // configuration that follows the sign-in.
            observer.Take("onRestServerConfigChanged");
            engine.accessServerConnect(null);
            Assert.True(((WSConnectionStatus)observer.Take("onAccessServerConnChanged", a => ((WSConnectionStatus)a[0]).IsConnected)[0]).IsConnected);

            int callIndex = engine.startCall(new MakeCallInfo { callee_uri = "9001@CONFNO" });
            engine.hangup(callIndex, "SIG:497");

            observer.Take("onCallStateUpdated", a => ((CallStateChangedInfoManaged)a[0]).state == CallStateManaged.CS_ENDED);
            observer.Take("onAccessServerConnChanged", a => ((WSConnectionStatus)a[0]).IsConnected);
            engine.shutdown();
        }

        [Fact]
        public void AnInvitationPushedByTheCloudRingsTheObserver()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                InOwnDomain(InvitationPushedByTheCloud, cloud.Address);
            }
        }

        private static void InvitationPushedByTheCloud(string address)
        {
            var observer = new CallRecorder<INemoServiceObserver>();
            INemoService engine = SignedIn(address, observer);
            observer.Take("onRestServerConfigChanged");
            engine.accessServerConnect(null);
            observer.Take("onAccessServerConnChanged", a => ((WSConnectionStatus)a[0]).IsConnected);

            // the administrator's console rings alice with a call signal (component 1) on her push channel
            using (var http = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                http.UploadString(address + "/console/push/" + engine.restGetProvision().id + "?component=1",
                    "{\"type\":\"invite\",\"caller_uri\":\"1001@DESK\",\"caller_name\":\"Bob 李\"}");
            }
            // the program hands the call signals of the push channel to the SDK (AccessServerService.NotifyCallMsgReceived)
            object[] signal = observer.Take("onAccessServerCallMsgReceived");
            // The invitation comes only after the signal is handed back to the SDK; the call below
            // waits for it.
            engine.notifyCallMsgReceived((byte[])signal[0], (bool)signal[1]);

            var invitation = (IncomingCallInfoManaged)observer.Take("onCallInvitation")[0];
            Assert.Equal("1001@DESK", invitation.callInfo.remoteURI);
            Assert.Equal("Bob 李", invitation.callInfo.remoteName);
            engine.shutdown();
        }
    }

    // runs a test body in the AppDomain it was created in; xunit's assertion exceptions do not cross domains
    internal sealed class DomainRunner : MarshalByRefObject
    {
        public void Run(Action<string> run, string arg)
        {
            try
            {
                run(arg);
            }
            catch (Exception e)
            {
                // The new exception's message holds the original type, message and stack, so the
                // failure is still readable in the calling domain.
                throw new Exception(e.ToString());
            }
        }
    }
}
