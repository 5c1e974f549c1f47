using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using Xunit;

namespace BrinoVo.Tests
{
    // The program's own rules that run without WPF: the start link (AppService/LinkStart and the token-login
    // parameters App hands to AppUIState), the dialed number of a call URL, the annotation switch of a share,
    // UpgradeService's version comparison.
    public class ProgramRulesTests
    {
        [Fact]
        public void StartLinkKinds()
        {
            AppService links = AppService.GetService();

            links.OnReceiveLink("torrera-obnenia://joinMeeting?number=9001&pwd=MTIzNDU2&displayName=Bob");
            Assert.True(links.IsJoinMeetingLink());
            Assert.True(links.IsPubLink());
            Assert.False(links.IsTokenLogin());
            Assert.Equal("9001", links.Link.Number);
            Assert.Equal("MTIzNDU2", links.Link.Pwd);

            links.OnReceiveLink("torrera-obnenia://thridAuth?code=x1");
            Assert.True(links.IsThirdAuthLink());
            Assert.False(links.IsJoinMeetingLink());

            links.OnReceiveLink("torrera-obnenia://annoCall?code=777");
            Assert.True(links.IsAnnoCallLink());

            // a link of another scheme is not taken: the last start link stays
            links.OnReceiveLink("https://example.com/joinMeeting?number=1");
            Assert.Equal("torrera-obnenia://annoCall?code=777", links.LinkUrl);
            Assert.True(links.IsAnnoCallLink());

            // the private client's link is a start link too
            Assert.True(links.IsTorreRa("torrera-private-obnenia://joinMeeting?number=9002"));
            links.OnReceiveLink("torrera-private-obnenia://joinMeeting?number=9002");
            Assert.True(links.IsPriJoinMeetingLink());
            Assert.Equal("9002", links.Link.Number);
        }

        [Fact]
        public void TokenLoginLinkGivesTheLoginParameters()
        {
            const string url = "torrera-obnenia://login?loginType=login&loginPath=/sso/ent1&loginToken=tk-42&withMcuDetect=true";
            AppService.GetService().OnReceiveLink(url);
            Assert.True(AppService.GetService().IsTokenLogin());

            // as App.DispatchStartLink does before AppUIState.LinkTokenLoginStart
            string baseUrl;
            AccountService.GetService().NameValueCollection = AppUtils.ParseUrl(url, out baseUrl);
            Assert.Equal("torrera-obnenia://login", baseUrl);
            Assert.True(AccountService.GetService().IsTokenLogin);
            var param = AccountService.GetService().LinkTokenLoginParam;
            Assert.Equal("/sso/ent1", param.loginPath);
            Assert.Equal("tk-42", param.loginToken);
            Assert.True(param.withMcuDetect);

            // a token link that also names a meeting number is a join, not a login
            AccountService.GetService().NameValueCollection = AppUtils.ParseUrl(url + "&number=9001", out baseUrl);
            Assert.False(AccountService.GetService().IsTokenLogin);
        }

        // the number a join records in the call history (MainViewModel -> CallService.MakeCall trueNumber);
        // CallService itself holds WPF-typed fields and cannot load under Mono
        [Fact]
        public void DialedNumberShownForACallUrl()
        {
            Assert.Equal("9001", CallUrlInfoUtil.GetDisplayNumber(new CallUrlInfoResponse { callNumber = "9001", number = "55", callUrl = "x@CONFNO" }));
            Assert.Equal("55", CallUrlInfoUtil.GetDisplayNumber(new CallUrlInfoResponse { number = "55", callUrl = "x@CONFNO" }));
            Assert.Equal("7788", CallUrlInfoUtil.GetDisplayNumber(new CallUrlInfoResponse { callUrl = "7788@CONFNO" }));
        }

        // the annotation switch that a share hands to the media SDK (dualStreamStart): none while a media file,
        // local or from a link, is shared
        [Fact]
        public void NoAnnotationWhileAMediaFileIsShared()
        {
            ContentService content = ContentService.GetService();
            try
            {
                content.UIDualStreamType = UIDualStreamSharingType.Screen;
                Assert.True(AnnotationService.GetService().EnableAnnotation);
                content.UIDualStreamType = UIDualStreamSharingType.MediaLocal;
                Assert.False(AnnotationService.GetService().EnableAnnotation);
                content.UIDualStreamType = UIDualStreamSharingType.MediaUrl;
                Assert.False(AnnotationService.GetService().EnableAnnotation);
            }
            finally
            {
                content.UIDualStreamType = UIDualStreamSharingType.NONE;
            }
        }

        // UpgradeService registers for the push channel's upgrade notice on the engine: it runs in an AppDomain of
        // its own with an engine answering only AccessEvents(). There the running version is VellaLix's, 1.0.0.0.
        [Fact]
        public void NewVersionOnlyWhenTheServersIsHigher()
        {
            AppDomain domain = AppDomain.CreateDomain("upgrade", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                var runner = (DomainRunner)domain.CreateInstanceAndUnwrap(typeof(DomainRunner).Assembly.FullName, typeof(DomainRunner).FullName);
                runner.Run(CompareVersions, string.Empty);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void CompareVersions(string unused)
        {
            typeof(NemoServiceFactory).GetField("gNemoService", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new AccessEventsOnlyEngine().Proxy);
            Assert.Equal("1.0.0.0", VellaLix.Utils.Common.VersionUtil.getSoftwareVersion());

            UpgradeService upgrade = UpgradeService.GetService();
            Assert.True(upgrade.CheckNewVersionExists("1.0.0.1"));
            Assert.True(upgrade.CheckNewVersionExists("1.2.0"));      // the server's three-part form
            Assert.False(upgrade.CheckNewVersionExists("1.0.0"));     // the same version
            Assert.False(upgrade.CheckNewVersionExists("0.9.10.99"));
            Assert.False(upgrade.CheckNewVersionExists("v2"));        // not a version
        }

        // the engine as UpgradeService's constructor uses it: AccessEvents() only
        private sealed class AccessEventsOnlyEngine : RealProxy
        {
            private readonly AccessEvents mEvents = new AccessEvents();

            public AccessEventsOnlyEngine() : base(typeof(INemoService))
            {
            }

            public INemoService Proxy => (INemoService)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == "AccessEvents" ? mEvents : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
