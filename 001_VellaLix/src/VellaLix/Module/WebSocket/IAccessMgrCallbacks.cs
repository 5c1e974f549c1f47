/*
 * Declares the callbacks an access-server websocket listener implements to receive pushed events.
 * These include call signaling bytes, device, config and feature changes, scheduled-meeting and
 * event notices, and device commands such as reboot, upgrade, hang-up and camera switch. They also
 * cover in-meeting vote, caption, co-chair and host-role updates, and connection-state changes.
 * Most members receive the pushed content as typed objects from the RestAPI namespace, while a few
 * receive plain strings or no arguments.
 */
using System;
using System.Web;
using WebSocket4Net;
using log4net;
using System.Runtime.InteropServices;  //For DllImport
using ICSharpCode.SharpZipLib.Checksum;
using VellaLix.Module.RestAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    public interface IAccessMgrCallbacks
    {
        /// <summary>
        /// Signaling arrives as raw bytes; a call through this interface that omits isSurv passes
        /// false.
        /// </summary>
        void onAccessServerCallMsgReceived(byte[] signalingMsg, bool isSurv=false);
        void onAccessServerUserDeviceChanged(Module.RestAPI.DeviceUpdateOp type, Module.RestAPI.UserDevice device);
        void onAccessServerConnChanged(VellaLix.Service.Types.WSConnectionStatus status);
        /// <summary>
        /// Meeting notices and event notices use two distinct enums, ScheduledMeetingMsgType and
        /// ScheduledEventType, that share the same 0 to 3 numbering.
        /// </summary>
        void onAccessServerScheduleMeetingNotify(VellaLix.Module.RestAPI.ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);
        void onAccessServerScheduleEventNotify(VellaLix.Module.RestAPI.ScheduledEvent smContent, ScheduledEventType type);
        void onAccessServerDeviceConfigChangedNotify(VellaLix.Module.RestAPI.DeviceConfigs configs);
        void onAccessServerFeatureProvisionChangedNotify(VellaLix.Module.RestAPI.FeatureProvision provision);
        void onAccessServerCustomedFeaturesChangedNotify(VellaLix.Module.RestAPI.CustomedFeatures features);
        void onAccessServerInviteCallNotify(VellaLix.Module.RestAPI.CallUrlInfoResponse callInfo);
        void onAccessServerUpdateProfilePicture(string pictureURL);

        void onAccessServerRebootNotify();
        void onAccessServerRecoveryNotify();
        void onAccessServerUpgradeNotify();

        /// <summary>
        /// The single flag selects start when true and stop when false for recording; content
        /// control below works the same way.
        /// </summary>
        void onAccessServerRecordControlNotify(Boolean isStart);
        void onAccessServerContentControlNotify(Boolean isStart);

        void onAccessServerCaptionNotify(VellaLix.Module.RestAPI.CaptionNotify caption);

        void onAccessServerInDRCNotify(VellaLix.Module.RestAPI.InDRCNotify inDRC);

        void onAccessServerDeltaTimeNotify(long deltaTime);

        //投票相关回调
        void onAccessServerVoteSignature(VellaLix.Module.RestAPI.ConfMgmtVoteSignature votesig);
        void onAccessServerVoteSignatureUser(VellaLix.Module.RestAPI.ConfMgmtVoteSignatureUser user);
        void onAccessServerAnswerPublish(VellaLix.Module.RestAPI.ConfMgmtAnswerPublish result);

        void onAccessServerCloseAnswerResult();
        void onAccessServerHandDownNotify();

        //验证账户绑定邮箱
        void onAccessServerValidateMailSuccessed();
        //账户有效期更新通知
        void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays);
        //UI状态更新通知
        void onAccessServerUIStateNotify(string uiStateInfo);
        //端口过期提示
        void onAccessServerPortExpireNotify();
        //注销企业
        void onAccessLeaveEnterprise();

        /// <summary>
        /// The flag tells whether the inspection starts, and the inspection id is passed alongside
        /// it.
        /// </summary>
        void  onAccessServerInspection (bool start,string inspectionid);

        //挂断通话
        void onAccessServerHangUp();

         //切换内外置摄像头
        void onAccessServerSwitchCamera();
        //网络变化
        void onNetWorkisAvailable();
        void onAccessServerQueryDomain(string content);

        void onAccessServerUserinfoUpdate(string content);//用户资料更新,非实时（仅静态信息）
        void onAccessServerLayoutList(Service.Types.LayoutList list); //获取所有的布局

        void onAccessServerStateReport(Module.RestAPI.StateReportRequest stateRequest);
        void onIMStatusChanged(Module.RestAPI.IMStatusInfo imStatusInfo);

        void onAccessServerTranslationSource(Module.RestAPI.TranslationSource source);
        void onAccessServerTranslator(Module.RestAPI.Translator translator);

        void onUpdateAggregateInterface();
        void onAccessServerCoChairInfo(VellaLix.Module.RestAPI.CoChairInfo coChairInfo);
        void onAccessServerHostRole(VellaLix.Module.RestAPI.ConfenrenceHostRole hostRole);
        void onAccessContentSndControlNotify(string deviceList);
    }

}
