/*
 * Tests RestAPI's REST jobs against CloudServer, and holds the helpers the other test classes
 * share. Engine builds a RestAPI wired to CallRecorder proxies, and SignIn logs in and returns the
 * LoginResponse. CloudStandIn runs the server process on a free port, and MonoDisplay supplies an
 * X display when none is set. Callback-style methods report through IRestAPICallBacks, so a test
 * calls a method and then Takes the callback by name. The Rx-based MeetingAPI returns an
 * observable that the test waits on instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI;
using VellaLix.Service.Types;
using Xunit;

namespace BrinoVo.Tests
{
    // The engine's REST jobs through RestAPI, built as NemoServiceImpl builds it, against stubs/CloudServer.
    public class RestApiTests
    {
        /// <summary>
        /// Ensure has to run before the RestAPI constructor. The database recorder is thrown away
        /// because its calls are never inspected.
        /// </summary>
        internal static RestAPI Engine(string address, out CallRecorder<IRestAPICallBacks> calls)
        {
            MonoDisplay.Ensure();
            calls = new CallRecorder<IRestAPICallBacks>();
            var api = new RestAPI(calls.Proxy, new CallRecorder<IDatabaseMgr>().Proxy, WinDeviceType.PC_CLIENT);
            var uri = new Uri(address);
            api.setServerAddress(new DBAddressInfo { mServerAddress = address, mHttpPort = uri.Port, mHttpsPort = uri.Port });
            return api;
        }

        /// <summary>
        /// In onRestLoginResult, argument 1 is the result code and argument 0 the LoginResponse. A
        /// failed sign-in stops the calling test here.
        /// </summary>
        internal static LoginResponse SignIn(RestAPI api, CallRecorder<IRestAPICallBacks> calls, string account = "alice", string password = "secret")
        {
            api.Login(account, password, null);
            object[] result = calls.Take("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            return (LoginResponse)result[0];
        }

        [Fact]
        public void SignInWithRightAndWrongPasswordReachesOnRestLoginResult()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                RestAPI api = Engine(cloud.Address, out var calls);

                // A wrong password first, then the right one on the same engine, which shows a
                // refusal leaves the engine usable.
                api.Login("alice", "not-her-password", null);
                object[] refused = calls.Take("onRestLoginResult");
                Assert.Equal(RestAPIResults.E_403_2001_InvalidAccountPsw, refused[1]);

                api.Login("alice", "secret", null);
                object[] accepted = calls.Take("onRestLoginResult");
                Assert.Equal(RestAPIResults.NoError, accepted[1]);
                var login = Assert.IsType<LoginResponse>(accepted[0]);
                Assert.Equal("alice", login.indentity);
                Assert.Equal("Alice", login.userProfile.displayName);
                // The fourth argument of the profile callback is the session's security key.
                object[] profile = calls.Take("onRestUserProfileChanged");
                Assert.Equal(login.securityKey, profile[3]);
            }
        }

        [Fact]
        public void DeviceConfigWrittenIsReadBack()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                RestAPI api = Engine(cloud.Address, out var calls);
                SignIn(api, calls);

                // The write and the read are sent back to back. The predicate skips any config
                // response that does not yet show autoAnswer "true".
                api.updateDeviceConfigToServer("{\"autoAnswer\":\"true\",\"noDisturbIncall\":true}");
                api.getDeviceConfig();

                object[] read = calls.Take("onRestDeviceConfigResponse", a => ((DeviceConfigs)a[0]).config.autoAnswer == "true");
                Assert.True(((DeviceConfigs)read[0]).config.noDisturbIncall);
            }
        }

        [Fact]
        public void RxCallUrlInfoSendsTheNumberEncodedAndEmitsTheParsedAnswer()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                RestAPI api = Engine(cloud.Address, out var calls);
                SignIn(api, calls);

                // the engine URL-encodes the dialed string ('#' and ' ' reach the cloud whole) and parses the answer
                var result = api.MeetingAPI.GetCallUrlInfo("9001 #22").Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait();

                // Data holds the parsed answer, whose callNumber must be the dialed text exactly
                // as typed.
                Assert.True(result.IsNoError());
                Assert.Equal("9001 #22", result.Data.callNumber);
                // the sequence ends after its answer, so a caller that awaits it goes on
                Assert.True(api.MeetingAPI.GetCallUrlInfo("9001").ToTask().Wait(TimeSpan.FromSeconds(20)));
            }
        }

        [Fact]
        public void AfterLogoutTheOldSessionGets401AndTheRelogin()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                RestAPI api = Engine(cloud.Address, out var calls);
                SignIn(api, calls);

                // The logout result has its code as argument 0, unlike the login result.
                api.Logout("alice");
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestLogoutResult")[0]);

                // The old key is now refused. Callback-style jobs report this through
                // onRestResponseWith401Error.
                api.getDeviceConfig();
                calls.Take("onRestResponseWith401Error");
                // The Rx job reports the same refusal as a result code, not as an error of the
                // sequence.
                var result = api.MeetingAPI.GetCallUrlInfo("9001").Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait();
                Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, result.Code);
            }
        }

        [Fact]
        public void ServerNotReachableGivesNoResponse()
        {
            // Nothing is started on the port FreePort gives, so every request fails to connect.
            RestAPI api = Engine("http://127.0.0.1:" + HttpConnectorTests.FreePort(), out var calls);

            api.Login("alice", "secret", null);
            Assert.Equal(RestAPIResults.NoResponse, calls.Take("onRestLoginResult")[1]);

            // the Rx APIs report it as an error of the sequence
            var error = Assert.ThrowsAny<Exception>(() => api.MeetingAPI.GetCallUrlInfo("9001").Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait());
            Assert.Equal("response is null!", error.Message);
        }
    }

    // Starts stubs/CloudServer (built with this project) on a free port of 127.0.0.1 and stops it.
    internal sealed class CloudStandIn : IDisposable
    {
        /// <summary>
        /// The server process. Dispose kills it and releases it.
        /// </summary>
        private readonly Process mProcess;
        public string Address { get; }

        private CloudStandIn(Process process, string address)
        {
            mProcess = process;
            Address = address;
        }

        /// <summary>
        /// The server DLL's path comes from the CloudServerDll assembly metadata. Dotnet runs it
        /// with the port and each account as "user:password:display name".
        /// </summary>
        public static CloudStandIn Start(params string[] accounts)
        {
            string dll = typeof(CloudStandIn).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "CloudServerDll").Value;
            Assert.True(File.Exists(dll), "CloudServer not built: " + dll);
            int port = HttpConnectorTests.FreePort();
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " " + string.Join(" ", accounts))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The server announces itself with a line starting "CloudServer listening". Start
            // waits up to 30 s for it.
            var ready = new ManualResetEventSlim();
            var process = new Process { StartInfo = info };
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("CloudServer listening"))
                {
                    ready.Set();
                }
            };
            // Standard error is redirected, so it is read and discarded to keep its pipe from
            // filling.
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The instance is built before the wait so that a timeout can still kill the process
            // through Dispose.
            var standIn = new CloudStandIn(process, "http://127.0.0.1:" + port);
            if (!ready.Wait(TimeSpan.FromSeconds(30)))
            {
                standIn.Dispose();
                throw new TimeoutException("CloudServer did not start");
            }
            return standIn;
        }

        public void Dispose()
        {
            try
            {
                // The process can exit between this check and Kill; the catch below covers that.
                if (!mProcess.HasExited)
                {
                    mProcess.Kill();
                    // without a timeout it also waits for the end of its output: Mono's Dispose cancelling a read
                    // still pending on the pipe fails now and then with "Invalid handle"
                    mProcess.WaitForExit();
                }
            }
            catch (InvalidOperationException)
            {
                // already gone
            }
            // The process object is released even when Kill was skipped or failed.
            mProcess.Dispose();
        }
    }

    // RestAPI counts the screens (Provision, through WinForms): under Mono on Linux that needs an X display.
    // Without one, an Xvfb of this process serves it until the process ends.
    internal static class MonoDisplay
    {
        /// <summary>
        /// Serialises Ensure so that tests running in parallel start at most one Xvfb.
        /// </summary>
        private static readonly object sLock = new object();
        private static Process sXvfb;

        public static void Ensure()
        {
            lock (sLock)
            {
                // It returns at once off Unix or when DISPLAY is set, which includes every call
                // after the first one sets it.
                if (Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    return;
                }
                // Takes the first display number from 90 that has no lock file; if
                // "/tmp/.X90-lock" exists, it tries 91.
                int n = 90;
                while (File.Exists("/tmp/.X" + n + "-lock"))
                {
                    n++;
                }
                sXvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp -terminate") { UseShellExecute = false });
                // The Xvfb is killed when the test process exits.
                AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                {
                    try { sXvfb.Kill(); } catch (Exception) { }
                };
                // It waits up to 20 s for the display's socket, then sets DISPLAY whether or not
                // the socket appeared.
                DateTime end = DateTime.UtcNow.AddSeconds(20);
                while (!File.Exists("/tmp/.X11-unix/X" + n) && DateTime.UtcNow < end)
                {
                    Thread.Sleep(50);
                }
                Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            }
        }
    }

    // Stands in for AppUIState/DatabaseMgr behind an engine interface: records each call, returns defaults.
    internal sealed class CallRecorder<T> : RealProxy
    {
        /// <summary>
        /// Recorded calls in arrival order. The list also serves as the lock and monitor that Take
        /// waits on.
        /// </summary>
        private readonly List<KeyValuePair<string, object[]>> mCalls = new List<KeyValuePair<string, object[]>>();

        public CallRecorder() : base(typeof(T))
        {
        }

        public T Proxy => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            lock (mCalls)
            {
                mCalls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
                // PulseAll wakes every Take waiting for a new call.
                Monitor.PulseAll(mCalls);
            }
            Type type = ((MethodInfo)call.MethodBase).ReturnType;
            // Value-type returns get their default instance and everything else gets null: a bool
            // method returns false, a string method null.
            object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        // how many calls of that name were made so far and not taken
        public int Count(string method)
        {
            lock (mCalls)
            {
                return mCalls.Count(c => c.Key == method);
            }
        }

        // removes and returns the first call of that name (and matching) made so far or within 20 s
        public object[] Take(string method, Func<object[], bool> match = null)
        {
            // The deadline is fixed once, so being woken by calls that don't match does not extend
            // it.
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            lock (mCalls)
            {
                while (true)
                {
                    // It picks the earliest matching call; calls of the same name that don't match
                    // stay recorded.
                    int i = mCalls.FindIndex(c => c.Key == method && (match == null || match(c.Value)));
                    if (i >= 0)
                    {
                        object[] args = mCalls[i].Value;
                        mCalls.RemoveAt(i);
                        return args;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    // Once the deadline has passed, the test fails with the method's name.
                    Assert.True(left > TimeSpan.Zero, method + " was not called");
                    // Wait releases the lock so Invoke can add calls, and it wakes on a pulse or
                    // when the time left runs out.
                    Monitor.Wait(mCalls, left);
                }
            }
        }
    }
}
