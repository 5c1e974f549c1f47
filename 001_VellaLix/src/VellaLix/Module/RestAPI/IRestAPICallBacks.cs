/*
 * Declares the callbacks through which REST request outcomes reach whatever class implements it.
 * Most methods pair a payload with a RestAPIResults value: NoError, which is also reachable as
 * Success, RequestOK and the other aliases, means the payload is usable, and any other member
 * names the failure. Payloads come as an untyped Object, as raw byte arrays or as typed response
 * classes, and a few methods carry no result code at all. A class implementing an interface must
 * supply every member, so adding a method here forces each implementer to change.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    public interface IRestAPICallBacks
    {
        /// <summary>
        /// Methods typed with Object leave the concrete response type unstated, so a handler has to
        /// check or cast the object itself before reading it.
        /// </summary>
        void onRestGetMeetingNum(Object resp, RestAPIResults result);
        void onRestGetDefaultSite(Object resp, RestAPIResults result);
        void onRestLoginResult(Object resp, RestAPIResults result);
        void onRestEduSdkLoginResult(Object resp, RestAPIResults result);
        void onRestLoginAssistantResult(Object resp, RestAPIResults result);
        void onRestQRLoginAssistantResult(Object resp, RestAPIResults result);
        void onRestGetEduClassesResult(Object resp, RestAPIResults result);
        void onRestGetEduRoleResult(Object resp, RestAPIResults result);
        void onRestGetEduHYCloudRoomNoResult(Object resp, RestAPIResults result);
        void onRestGetEduDeviceIpByDNResult(Object resp, RestAPIResults result);
        void onRestClearHandsResult(Object resp, RestAPIResults result);
        void onRestVerifyResult(Object resp, RestAPIResults result);
        void onRestEduBindSdkAccountResult(Object resp, RestAPIResults result);
        void onRestEduCreateLiveResult(Object resp, RestAPIResults result);
        void onRestEduLiveControlResult(Object resp, RestAPIResults result);
        void onRestGetDepartmentTree(Object resp, RestAPIResults result);
        void onRestGetMember(Object resp, RestAPIResults result);
        void onRestGetSearchMember(Object resp, RestAPIResults result);
        void onRestGetPairedMemberByUserIdResult(Object resp, RestAPIResults result);
        void onRestAddPairedMemberResult(Object resp, RestAPIResults result);
        void onRestDeletePairedMemberResult(Object resp, RestAPIResults result);
        void onRestQuikClassesResult(Object resp, RestAPIResults result);
        void onRestInvite2ClassResult(Object resp, RestAPIResults result);
        /// <summary>
        /// Along with the raw reply bytes, the camera's address and display name are passed, so the
        /// handler knows which camera the reply concerns.
        /// </summary>
        void onRestFindCurCmaeraVersion(byte[] data, RestAPIResults result, String cameraIp, string displayname);
        /// <summary>
        /// The server's VersionResponse arrives together with the camera's current version, address
        /// and display name, so both versions reach the handler in one call.
        /// </summary>
        void onRestCameraUpgradeEvent(VersionResponse version, RestAPIResults result, String cameraVersion, String cameraIp, String disaplyname);// camera upgrade
        /// <summary>
        /// Only the result code and a url string are passed here; there is no response object.
        /// </summary>
        void onRestUploadCameraUpgradeFile(RestAPIResults result, String url);// camera upgrade
        void onRestGetEnterpriseConferencResult(byte[] data, RestAPIResults result);
        void onRestCurConferenceMettingIdResult(byte[] data, RestAPIResults result);
        void onRestGetPairDiskSpace(PairDiskSpaceInfo space, RestAPIResults result);
        void onRestStopListenerContent(RestAPIResults result);
        void onRestLogoutResult(RestAPIResults result);
        void onRestLicenseActiveResult(Object resp, RestAPIResults result);
        /// <summary>
        /// The CallInfoType argument tells the handler what kind of request the url info answers,
        /// since this one callback serves several kinds.
        /// </summary>
        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestNemoNumberChanged(string number, RestAPIResults result);
        void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);
        void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);
        void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result);
        /// <summary>
        /// This method, like the route, net-test, device-config and custom-config callbacks,
        /// receives no RestAPIResults, so any failure has to be seen from the payload itself.
        /// </summary>
        void onRestHtml5UrlChanged(Html5Urls h5Urls);
        void onRestServerConfigChanged(ServerConfigResponse serverConfig, RestAPIResults result);
        void onRestGetRouteOptions(RouteOptionsResponse routeOptions);
        void onRestSetRouteSelectedOption(string _sitePathId);
        void onRestGetNetTestServer(NetToolServerResponse netTestServerResp);
        void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);
        /// <summary>
        /// Optional parameters apply at the call site: a call made through this interface that
        /// omits isAdmin and isThirdLogin passes false for both, whatever defaults the implementing
        /// class declares.
        /// </summary>
        void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice, string secureKey, bool isAdmin = false, bool isThirdLogin = false);
        void onRestValidatePasswordResult(RestAPIResults result);
        void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);
        void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);
        void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);
        void onRestCustomizedFeaturesResponse(CustomedFeatures features, RestAPIResults result);
        void onRestFeatureProvisionResponse(FeatureProvision provision, RestAPIResults result);
        void onRestPortExpireResponse(PortExpire expire, RestAPIResults result);
        void onRestLocalTimeError(RestAPIResults result);
        void onRestChangedPasswordResult(string newPass, RestAPIResults result);
        void onRestVerifyVerficationCodeResult(RestAPIResults result);
        void onRestGetVerficationCodeResult(RestAPIResults result);
        void onRestRegisterResult(RestAPIResults result);
        void onRestBindEmailResult(RestAPIResults result);
        void onRestUploadProfilePictureResult(RestAPIResults result, string url);
        void onRestCheckRegisterFormatResult(RestAPIResults result);
        /// <summary>
        /// The result parameter is named err here, but it has the same RestAPIResults type, so
        /// NoError still means success.
        /// </summary>
        void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err);
        void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err);
        void onRestDeviceConfigResponse(DeviceConfigs configs);
        void onRestCustomConfigResponse(CustomConfigs customCfg);
        void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg);
        void onRestReportConnectionTestResponse(RestAPIResults result);
        void onRestShareConferenceInfo(ShareConferenceInfoResponse result);
        void onRestAiUserInfo(AiUserInfoResponse aiUserInfo, RestAPIResults result);
        void onRestAiUserProfile(AiUserProfileResponse aiUserProfile, RestAPIResults result);
        /// <summary>
        /// Calls written against this member raise a compile-time obsolete warning, yet every
        /// implementer still has to provide it.
        /// </summary>
        [Obsolete]
        void onRestGetSoftSign(SignResponse rlt, RestAPIResults result);
        void onRestScheduledEventsResponse(ScheduledEvent[] scheduledEvent, RestAPIResults result);
        /// <summary>
        /// This carries no arguments, so the handler learns only that a response came back with
        /// HTTP status 401, not which request it answered.
        /// </summary>
        void onRestResponseWith401Error();
        void onRestVoteShortUrlResponse(VoteShortUrlResponse resp, RestAPIResults result);
        void onRestMeetingUserUrlInfo(CallUrlInfoResponse callUrlData, RestAPIResults result);
        void onRestThirdAppUrlResponse(ThirdAppUrlResponse resp, RestAPIResults result);
        void onRestNemoRoomResetResponse(RestAPIResults result);
        /// <summary>
        /// The response type is written with its full namespace because
        /// VellaLix.Service.RestAPI.Contact is not imported at the top of this file.
        /// </summary>
        void onRestQueryContactOnline(VellaLix.Service.RestAPI.Contact.ContactOnlineResponse resp, RestAPIResults result);
        void onRestThirdPlatformResult(Object response, RestAPIResults result);
		void onRestCallHistoryResult(Object response, RestAPIResults result);
        void onRestShareCodeInfo(Object response, RestAPIResults result);
        void onRestSaveDisplayName(RestAPIResults result, bool isManualSet);
        void onRestVodFolderInfoResult(Object response, RestAPIResults result);
        //给web登录使用的二维码
        void onRestLoginQRinfo(LoginQRInfo buf, RestAPIResults result);
        void onRestLoginQRCodeStatus(LoginQRstatus lqr, RestAPIResults result);
        void OnRestQRloginSuccessful();
        //请求日程信息
        void onRestSchedule(ScheduleResponse scheduleResponse,RestAPIResults  result);
        /// <summary>
        /// Besides the response and result, the ConfMgmtVoteSignature passed as voteOriObject is
        /// handed back, so the handler gets the vote data together with the reply.
        /// </summary>
        void onRestGetVoteBusiCallback(Object response, RestAPIResults results,ConfMgmtVoteSignature voteOriObject);
        void onRestGetNemoRoomDeviceInfo(Object response, RestAPIResults results);
        //获取刷新Token
        void onRestQRAutoLoginRefreshToken(ScanLoginTickets response, RestAPIResults result);
        //修改云会议接口
        void onRestModifyCloudMeetingResponse(RestAPIResults result);
        //企业信息
        void onRestEnterpriseInfo(EnterpriseInfo info, RestAPIResults result);
        void onEnterpriseDomainResponse(string buf, RestAPIResults result);
        //同域名获取zid
        void onRestGetZoneDomain(string buf, RestAPIResults result);
        //结束会议
        void onRestEndMeeting(EndMeetingResponse response, RestAPIResults results);

        //人脸识别能力
        void onRestFaceDetectAbility(string buf,RestAPIResults results);
        void onGetAnonymousVerficationCodeResult(RestAPIResults result);

        void onRestDeviceStateResponse(RestAPIResults result);

        void onRestMultiConfig(MultiConfig config,RestAPIResults results);
        //增强密码配置
        void onRestEnhancePasswordConfig(bool enhance);
        void onRestBaseInfo(bool virtualCellPhone);
        void onRestMakeCallBaseInfo(MakeCallBaseInfo userInfo, RestAPIResults results);
        /// <summary>
        /// This takes only the MeetingRoomScheduledCallData; no result code comes with it.
        /// </summary>
        void onOnlyAllowScheduledcall(MeetingRoomScheduledCallData meetingroomsData);
        //修改会议配置
        void onRestModifyConferenceConfig(RestAPIResults result);

        //检查冲突会议信息
        void onRestMeetingConflictInfo(Action action, string buf, RestAPIResults result);
        //检查会议室是否为主持人
        void onRestCheckIfHost(string buf, RestAPIResults result);
    }
}
