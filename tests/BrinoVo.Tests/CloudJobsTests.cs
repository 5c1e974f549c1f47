using System.Collections.Generic;
using System.Net;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using Xunit;

namespace BrinoVo.Tests
{
    // Jobs of the engine's RestAPI as its callers run them (the program after a sign-in, an app-SDK or room
    // device, the education assistant) against stubs/CloudServer.
    public class CloudJobsTests
    {
        // A password sign-in and what follows it, as the engine and the program ask it: nothing answers 401,
        // which the program would take as a logout.
        [Fact]
        public void PasswordSignInAndItsFollowUpsGetNo401()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                // calls records each callback the engine makes. Take returns that callback's
                // arguments: [0] the payload, [1] the result code.
                RestAPI api = RestApiTests.Engine(cloud.Address, out var calls);
                LoginResponse login = RestApiTests.SignIn(api, calls);
                // The cell phone is needed below as the argument of the share-code query.
                Assert.NotNull(login.userProfile.cellPhone);

                // the engine's own follow-ups (the customization is asked without a security key)
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestMultiConfig")[1]);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestMakeCallBaseInfo")[1]);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestUserDeviceListChanged")[1]);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestCloudMeetingListChanged")[1]);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestEnterpriseInfo")[1]);
                // These results are not checked here; only the ones above are asserted.
                calls.Take("onRestCustomConfigResponse");
                calls.Take("onRestBaseInfo");
                calls.Take("onRestDeviceConfigResponse");
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestServerConfigChanged")[1]);
                calls.Take("onRestGetRouteOptions");
                calls.Take("onRestGetNetTestServer");

                // the program's: share code, default line, face detection, and the connection test of each push connection
                api.restGetShareCodeInfo(login.userProfile.cellPhone);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestShareCodeInfo")[1]);
                // The default site is asked for the user's id with "@DESK" appended.
                api.GetDefaultSite(login.userProfile.id + "@DESK");
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestGetDefaultSite")[1]);
                api.GetEntFaceDetectAbility(login.userProfile.enterpriseId);
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestFaceDetectAbility")[1]);
                api.connectTestRun();
                // This callback carries its result in the first argument, not the second.
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestReportConnectionTestResponse")[0]);

                // Checked last so that it covers every request made above.
                Assert.Equal(0, calls.Count("onRestResponseWith401Error"));
            }
        }

        // A QR sign-in: the client shows a code, a phone confirms it, the client signs in with it; after the code
        // is shown anew, the new one is what the client signs in with.
        [Fact]
        public void QrSignInWithTheCodeShownLast()
        {
            using (var cloud = CloudStandIn.Start("alice:secret:Alice"))
            {
                RestAPI api = RestApiTests.Engine(cloud.Address, out var calls);
                // Before any phone has confirmed the code, the QR sign-in is refused as a wrong
                // account or password.
                api.GetLoginQRInfo();
                calls.Take("onRestLoginQRinfo");
                api.QRlogin();
                Assert.Equal(RestAPIResults.E_403_2001_InvalidAccountPsw, calls.Take("onRestLoginResult")[1]);

                // Showing the code again gives a new token. The client must sign in with this one,
                // not the first.
                api.GetLoginQRInfo();
                var shown = (LoginQRInfo)calls.Take("onRestLoginQRinfo")[0];
                using (var phone = new WebClient())
                {
                    // Only the last token is confirmed, so the success below shows the client used
                    // the code shown last.
                    phone.UploadString(cloud.Address + "/api/rest/v1/en/activity/qr/confirm?account=alice&password=secret&token=" + shown.token, "");
                }
                api.QRlogin();
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestLoginResult")[1]);
            }
        }

        // No licence is ever granted: the activation of an app SDK is refused.
        [Fact]
        public void LicenceActivationIsRefused()
        {
            // No accounts: an activation needs no sign-in to be refused.
            using (var cloud = CloudStandIn.Start())
            {
                RestAPI api = RestApiTests.Engine(cloud.Address, out var calls);

                api.sdkActivateSN("ACTIVATION-CODE", "SN-1");
                object[] sdk = calls.Take("onRestLicenseActiveResult");
                // A refusal comes with no payload, only the error code.
                Assert.Null(sdk[0]);
                Assert.Equal(RestAPIResults.E_400_700001_TouchLicenseInvalid, sdk[1]);
            }
        }

        // The education assistant pairs a member it found in the enterprise's contacts: listed after it is added,
        // gone after it is deleted.
        [Fact]
        public void EducationPairedMemberAddedIsListedUntilDeleted()
        {
            // The third part of each entry is the name the search and the pairing list show
            // ("Bob").
            using (var cloud = CloudStandIn.Start("alice:secret:Alice", "bob:pw:Bob"))
            {
                RestAPI api = RestApiTests.Engine(cloud.Address, out var calls);
                LoginResponse login = RestApiTests.SignIn(api, calls);
                string key = login.securityKey;
                string enterprise = login.userDevice.enterpriseId;
                string me = login.userProfile.id.ToString();

                api.GetMemberByParam(key, enterprise, "Bob", 10);
                object[] found = calls.Take("onRestGetSearchMember");
                Assert.Equal(RestAPIResults.NoError, found[1]);
                // Searching "Bob" must find exactly one member; its id and callUri are used below.
                DeviceItem bob = Assert.Single(((GetMemberResponse)found[0]).Newresp.data.content);

                var pair = new AddPairedMemberData { userId = me, memberInfos = new List<AddMemberInfo> { new AddMemberInfo { memberId = bob.id, type = "user" } } };
                api.AddPairedMember(key, enterprise, pair, "1");
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestAddPairedMemberResult")[1]);
                api.GetPairedMemberByUserId(key, enterprise, me, "1");
                object[] listed = calls.Take("onRestGetPairedMemberByUserIdResult");
                Assert.Equal(RestAPIResults.NoError, listed[1]);
                PairedMemberItem item = Assert.Single(((PairedMemberResponse)listed[0]).data);
                Assert.Equal("Bob", item.name);
                // A paired member's number is the callUri found by the search.
                Assert.Equal(bob.callUri, item.number);

                api.DeletePairedMember(key, new List<string> { bob.id }, "1");
                Assert.Equal(RestAPIResults.NoError, calls.Take("onRestDeletePairedMemberResult")[1]);
                api.GetPairedMemberByUserId(key, enterprise, me, "1");
                // After the delete, the list comes back empty rather than null.
                Assert.Empty(((PairedMemberResponse)calls.Take("onRestGetPairedMemberByUserIdResult")[0]).data);
            }
        }
    }
}
