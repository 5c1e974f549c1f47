/*
 * Relays notifications about calls, devices, connection state, meetings, configuration and
 * conference control to two kinds of listener at once. AccessEvents pairs each notification with a
 * public multicast event and a protected method that raises it, so any holder of an instance can
 * subscribe while only derived classes can fire. AccessEventConverter implements
 * IAccessMgrCallbacks. Each of its callbacks first raises the matching event on itself, then
 * passes the same arguments, unchanged, to the one observer given at construction. Both steps run
 * synchronously within the callback, and the only state kept between calls is the subscriber lists
 * and that observer.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using System;

namespace VellaLix.Service
{
    /// <summary>
    /// Holds only event subscriber lists. Every raiser uses ?.Invoke, which reads the delegate
    /// once, so the call does nothing when there are no subscribers. A handler added or removed
    /// while a notification is being dispatched takes effect from the next notification, not this
    /// one.
    /// </summary>
    public class AccessEvents
    {
        /// <summary>
        /// Handlers receive the very array the raiser was given, so a handler that changes its
        /// bytes changes what later handlers and the forwarded observer see.
        /// </summary>
        public event Action<byte[], bool> OnCallMsgReceived;
        /// <summary>
        /// Handlers run in subscription order. If one throws, the remaining handlers are skipped
        /// and the exception leaves this method; the same holds for every raiser below.
        /// </summary>
        protected void CallMsgReceived(byte[] signalingMsg, bool isSurv)
        {
            OnCallMsgReceived?.Invoke(signalingMsg, isSurv);
        }

        public event Action<DeviceUpdateOp, UserDevice> OnUserDeviceChanged;
        protected void UserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            OnUserDeviceChanged?.Invoke(type, device);
        }

        /// <summary>
        /// Fires for every status handed in, including a repeat of the previous one, since nothing
        /// here remembers the last status.
        /// </summary>
        public event Action<WSConnectionStatus> OnWsConnChanged;
        protected void WsConnChanged(WSConnectionStatus status)
        {
            OnWsConnChanged?.Invoke(status);
        }

        /// <summary>
        /// Content and message type travel as a pair and nothing filters on the type here, so each
        /// subscriber has to branch on it itself.
        /// </summary>
        public event Action<ScheduleMeetingContent, ScheduledMeetingMsgType> OnScheduleMeetingNotify;
        protected void ScheduleMeetingNotify(ScheduleMeetingContent content, ScheduledMeetingMsgType type)
        {
            OnScheduleMeetingNotify?.Invoke(content, type);
        }

        public event Action<ScheduledEvent, ScheduledEventType> OnScheduleEventNotify;
        protected void ScheduleEventNotify(ScheduledEvent scheduledEvent, ScheduledEventType type)
        {
            OnScheduleEventNotify?.Invoke(scheduledEvent, type);
        }


        public event Action<DeviceConfigs> OnDeviceConfigChangedNotify;
        protected void DeviceConfigChangedNotify(DeviceConfigs configs)
        {
            OnDeviceConfigChangedNotify?.Invoke(configs);
        }

        public event Action<FeatureProvision> OnFeatureProvisionChangedNotify;
        protected void FeatureProvisionChangedNotify(FeatureProvision provision)
        {
            OnFeatureProvisionChangedNotify?.Invoke(provision);
        }

        public event Action<CustomedFeatures> OnCustomedFeaturesChangedNotify;
        protected void CustomedFeaturesChangedNotify(CustomedFeatures features)
        {
            OnCustomedFeaturesChangedNotify?.Invoke(features);
        }

        public event Action<CallUrlInfoResponse> OnInviteCallNotify;
        protected void InviteCallNotify(CallUrlInfoResponse info)
        {
            OnInviteCallNotify?.Invoke(info);
        }

        public event Action<string> OnUpdateProfilePicture;
        protected void UpdateProfilePicture(string pictureUrl)
        {
            OnUpdateProfilePicture?.Invoke(pictureUrl);
        }

        /// <summary>
        /// Parameterless notifications like this one carry no data, so subscribers can react only
        /// to the fact that one arrived; two calls fire two notifications.
        /// </summary>
        public event Action OnRebootNotify;
        protected void RebootNotify()
        {
            OnRebootNotify?.Invoke();
        }

        public event Action OnRecoveryNotify;
        protected void RecoveryNotify()
        {
            OnRecoveryNotify?.Invoke();
        }

        public event Action OnUpgradeNotify;
        protected void UpgradeNotify()
        {
            OnUpgradeNotify?.Invoke();
        }

        public event Action<bool> OnRecordControlNotify;
        protected void RecordControlNotify(bool isStart)
        {
            OnRecordControlNotify?.Invoke(isStart);
        }

        public event Action<bool> OnContentControlNotify;
        protected void ContentControlNotify(bool isStart)
        {
            OnContentControlNotify?.Invoke(isStart);
        }

        public event Action<CaptionNotify> OnCaptionNotify;
        protected void CaptionNotify(CaptionNotify caption)
        {
            OnCaptionNotify?.Invoke(caption);
        }

        public event Action<InDRCNotify> OnInDRCNotify;
        protected void InDRCNotify(InDRCNotify inDrc)
        {
            OnInDRCNotify?.Invoke(inDrc);
        }

        /// <summary>
        /// The long is passed on exactly as received, with no unit conversion or range check, so
        /// zero or negative values reach subscribers too.
        /// </summary>
        public event Action<long> OnDeltaTimeNotify;
        protected void DeltaTimeNotify(long deltaTime)
        {
            OnDeltaTimeNotify?.Invoke(deltaTime);
        }

        public event Action<ConfMgmtVoteSignature> OnVoteSignature;
        protected void VoteSignature(ConfMgmtVoteSignature signature)
        {
            OnVoteSignature?.Invoke(signature);
        }

        public event Action<ConfMgmtVoteSignatureUser> OnVoteSignatureUser;
        protected void VoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            OnVoteSignatureUser?.Invoke(user);
        }

        public event Action<ConfMgmtAnswerPublish> OnAnswerPublish;
        protected void AnswerPublish(ConfMgmtAnswerPublish publish)
        {
            OnAnswerPublish?.Invoke(publish);
        }

        public event Action OnCloseAnswerResult;
        protected void CloseAnswerResult()
        {
            OnCloseAnswerResult?.Invoke();
        }

        public event Action OnHandDownNotify;
        protected void HandDownNotify()
        {
            OnHandDownNotify?.Invoke();
        }

        public event Action OnValidateMailSuccessed;
        protected void ValidateMailSuccessed()
        {
            OnValidateMailSuccessed?.Invoke();
        }

        /// <summary>
        /// The date stays a string and is not parsed here. Subscribers get the text and the day
        /// count together, so any parsing or validation of either is left to them.
        /// </summary>
        public event Action<string, int> OnExpDateInfoUpdate;
        protected void ExpDateInfoUpdate(string expDate, int effectiveDays)
        {
            OnExpDateInfoUpdate?.Invoke(expDate, effectiveDays);
        }

        public event Action<string> OnUIStateNotify;
        protected void UIStateNotify(string uiState)
        {
            OnUIStateNotify?.Invoke(uiState);
        }

        public event Action OnPortExpireNotify;
        protected void PortExpireNotify()
        {
            OnPortExpireNotify?.Invoke();
        }

        public event Action<bool, string> OnInspection;
        protected void Inspection(bool start, string inSpectionId)
        {
            OnInspection?.Invoke(start, inSpectionId);
        }

        public event Action OnHangUp;
        protected void HangUp()
        {
            OnHangUp?.Invoke();
        }

        public event Action OnSwitchCamera;
        protected void SwitchCamera()
        {
            OnSwitchCamera?.Invoke();
        }

        public event Action OnNetWorkisAvailable;
        protected void NetWorkisAvailable()
        {
            OnNetWorkisAvailable?.Invoke();
        }

        public event Action<string> OnQueryDomain;
        protected void QueryDomain(string content)
        {
            OnQueryDomain?.Invoke(content);
        }

        public event Action<string> OnUserinfoUpdate;
        protected void UserinfoUpdate(string content)
        {
            OnUserinfoUpdate?.Invoke(content);
        }

        public event Action<LayoutList> OnLayoutList;
        /// <summary>
        /// The method shares its name with its parameter type; type positions still resolve to the
        /// type, because only type names are looked up there.
        /// </summary>
        protected void LayoutList(LayoutList layoutList)
        {
            OnLayoutList?.Invoke(layoutList);
        }

        public event Action<StateReportRequest> OnStateReport;
        protected void StateReport(StateReportRequest request)
        {
            OnStateReport?.Invoke(request);
        }

        public event Action<IMStatusInfo> OnIMStatusChanged;
        protected void IMStatusChanged(IMStatusInfo status)
        {
            OnIMStatusChanged?.Invoke(status);
        }

        public event Action<TranslationSource> OnTranslationSource;
        protected void TranslationSource(TranslationSource source)
        {
            OnTranslationSource?.Invoke(source);
        }

        public event Action<Translator> OnTranslator;
        protected void Translator(Translator translator)
        {
            OnTranslator?.Invoke(translator);
        }

        public event Action OnUpdateAggregateInterface;
        protected void UpdateAggregateInterface()
        {
            OnUpdateAggregateInterface?.Invoke();
        }

        public event Action OnAccessLeaveEnterprise;
        protected void AccessLeaveEnterprise()
        {
            OnAccessLeaveEnterprise?.Invoke();
        }

        public event Action<CoChairInfo> OnAccessServerCoChairInfo;
        protected void AccessServerCoChairInfo(CoChairInfo info)
        {
            OnAccessServerCoChairInfo?.Invoke(info);
        }

        public event Action<ConfenrenceHostRole> OnAccessServerHostRole;
        protected void AccessServerHostRole(ConfenrenceHostRole hostRole)
        {
            OnAccessServerHostRole?.Invoke(hostRole);
        }

        /// <summary>
        /// The device list arrives as one string and is passed on without splitting, so an empty or
        /// null string reaches subscribers unchanged.
        /// </summary>
        public event Action<string> OnAccessContentSndControlNotify;
        protected void AccessContentSndControlNotify(string deviceList)
        {
            OnAccessContentSndControlNotify?.Invoke(deviceList);
        }
    }

    /// <summary>
    /// Fans each IAccessMgrCallbacks call out to two audiences in a fixed order: subscribers of the
    /// inherited events first, then the wrapped observer. Because the raise comes first, an
    /// exception thrown by any event handler propagates out of the callback, and the observer is
    /// never told about that notification.
    /// </summary>
    public class AccessEventConverter: AccessEvents, IAccessMgrCallbacks
    {
        /// <summary>
        /// Set once by a constructor and never replaced. It must not be null: neither constructor
        /// checks it, and every callback dereferences it after its event has already fired.
        /// </summary>
        private readonly IAccessMgrCallbacks observer;

        /// <summary>
        /// The assignment to an IAccessMgrCallbacks field compiles only because
        /// INemoServiceObserver converts to it by reference. This overload therefore stores the
        /// same object and makes the same callbacks on it as the other constructor would.
        /// </summary>
        public AccessEventConverter(INemoServiceObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>
        /// Accepts any implementation, including another AccessEventConverter, which would then
        /// raise its own events and pass the call further along the chain.
        /// </summary>
        public AccessEventConverter(IAccessMgrCallbacks callbacks)
        {
            this.observer = callbacks;
        }

        /// <summary>
        /// The default of false applies only when the call is made through an AccessEventConverter
        /// reference. A call through IAccessMgrCallbacks uses whatever default that interface
        /// declares, and the value finally chosen goes to both the event and the observer.
        /// </summary>
        public void onAccessServerCallMsgReceived(byte[] signalingMsg, bool isSurv = false)
        {
            this.CallMsgReceived(signalingMsg, isSurv);
            // The same array reference is forwarded, so any change a handler made to its bytes
            // during the raise above is what the observer receives.
            this.observer.onAccessServerCallMsgReceived(signalingMsg, isSurv);
        }

        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            this.UserDeviceChanged(type, device);
            this.observer.onAccessServerUserDeviceChanged(type, device);
        }

        /// <summary>
        /// The status is announced to local handlers before the observer hears of it, so a handler
        /// that queries the observer still sees it in its state before this status.
        /// </summary>
        public void onAccessServerConnChanged(WSConnectionStatus status)
        {
            this.WsConnChanged(status);
            this.observer.onAccessServerConnChanged(status);
        }

        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {
            this.ScheduleMeetingNotify(smContent, type);
            this.observer.onAccessServerScheduleMeetingNotify(smContent, type);
        }

        public void onAccessServerScheduleEventNotify(ScheduledEvent smContent, ScheduledEventType type)
        {
            this.ScheduleEventNotify(smContent, type);
            this.observer.onAccessServerScheduleEventNotify(smContent, type);
        }

        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs)
        {
            this.DeviceConfigChangedNotify(configs);
            this.observer.onAccessServerDeviceConfigChangedNotify(configs);
        }

        public void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision)
        {
            this.FeatureProvisionChangedNotify(provision);
            this.observer.onAccessServerFeatureProvisionChangedNotify(provision);
        }

        public void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features)
        {
            this.CustomedFeaturesChangedNotify(features);
            this.observer.onAccessServerCustomedFeaturesChangedNotify(features);
        }

        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {
            this.InviteCallNotify(callInfo);
            this.observer.onAccessServerInviteCallNotify(callInfo);
        }

        public void onAccessServerUpdateProfilePicture(string pictureURL)
        {
            this.UpdateProfilePicture(pictureURL);
            this.observer.onAccessServerUpdateProfilePicture(pictureURL);
        }

        /// <summary>
        /// Parameterless callbacks follow the same two steps. The observer is still called when the
        /// event has no subscribers, since the raiser simply does nothing in that case.
        /// </summary>
        public void onAccessServerRebootNotify()
        {
            this.RebootNotify();
            this.observer.onAccessServerRebootNotify();
        }

        public void onAccessServerRecoveryNotify()
        {
            this.RecoveryNotify();
            this.observer.onAccessServerRecoveryNotify();
        }

        public void onAccessServerUpgradeNotify()
        {
            this.UpgradeNotify();
            this.observer.onAccessServerUpgradeNotify();
        }

        public void onAccessServerRecordControlNotify(bool isStart)
        {
            this.RecordControlNotify(isStart);
            this.observer.onAccessServerRecordControlNotify(isStart);
        }

        public void onAccessServerContentControlNotify(bool isStart)
        {
            this.ContentControlNotify(isStart);
            this.observer.onAccessServerContentControlNotify(isStart);
        }

        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {
            this.CaptionNotify(caption);
            this.observer.onAccessServerCaptionNotify(caption);
        }

        public void onAccessServerInDRCNotify(InDRCNotify inDRC)
        {
            this.InDRCNotify(inDRC);
            this.observer.onAccessServerInDRCNotify(inDRC);
        }

        /// <summary>
        /// For example, a value of 1500 is handed unchanged to subscribers and then to the
        /// observer; the converter neither adjusts nor stores it.
        /// </summary>
        public void onAccessServerDeltaTimeNotify(long deltaTime)
        {
            this.DeltaTimeNotify(deltaTime);
            this.observer.onAccessServerDeltaTimeNotify(deltaTime);
        }

        public void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig)
        {
            this.VoteSignature(votesig);
            this.observer.onAccessServerVoteSignature(votesig);
        }

        public void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            this.VoteSignatureUser(user);
            this.observer.onAccessServerVoteSignatureUser(user);
        }

        public void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result)
        {
            this.AnswerPublish(result);
            this.observer.onAccessServerAnswerPublish(result);
        }

        public void onAccessServerCloseAnswerResult()
        {
            this.CloseAnswerResult();
            this.observer.onAccessServerCloseAnswerResult();
        }

        public void onAccessServerHandDownNotify()
        {
            this.HandDownNotify();
            this.observer.onAccessServerHandDownNotify();
        }

        public void onAccessServerValidateMailSuccessed()
        {
            this.ValidateMailSuccessed();
            this.observer.onAccessServerValidateMailSuccessed();
        }

        /// <summary>
        /// Both arguments go together in one call to each audience, so an expDate of null with
        /// effectiveDays of 0 reaches the event and the observer exactly as given.
        /// </summary>
        public void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays)
        {
            this.ExpDateInfoUpdate(expDate, effectiveDays);
            this.observer.onAccessServerExpDateInfoUpdate(expDate, effectiveDays);
        }

        public void onAccessServerUIStateNotify(string uiStateInfo)
        {
            this.UIStateNotify(uiStateInfo);
            this.observer.onAccessServerUIStateNotify(uiStateInfo);
        }

        public void onAccessServerPortExpireNotify()
        {
            this.PortExpireNotify();
            this.observer.onAccessServerPortExpireNotify();
        }

        public void onAccessServerInspection(bool start, string inspectionid)
        {
            this.Inspection(start, inspectionid);
            this.observer.onAccessServerInspection(start, inspectionid);
        }

        public void onAccessServerHangUp()
        {
            this.HangUp();
            this.observer.onAccessServerHangUp();
        }

        public void onAccessServerSwitchCamera()
        {
            this.SwitchCamera();
            this.observer.onAccessServerSwitchCamera();
        }

        /// <summary>
        /// This callback and a few below, such as onIMStatusChanged and onUpdateAggregateInterface,
        /// lack the onAccessServer prefix. They still pair with their raisers in the same way:
        /// event first, observer second.
        /// </summary>
        public void onNetWorkisAvailable()
        {
            this.NetWorkisAvailable();
            this.observer.onNetWorkisAvailable();
        }

        public void onAccessServerQueryDomain(string content)
        {
            this.QueryDomain(content);
            this.observer.onAccessServerQueryDomain(content);
        }

        public void onAccessServerUserinfoUpdate(string content)
        {
            this.UserinfoUpdate(content);
            this.observer.onAccessServerUserinfoUpdate(content);
        }

        public void onAccessServerLayoutList(LayoutList list)
        {
            this.LayoutList(list);
            this.observer.onAccessServerLayoutList(list);
        }

        public void onAccessServerStateReport(StateReportRequest stateRequest)
        {
            this.StateReport(stateRequest);
            this.observer.onAccessServerStateReport(stateRequest);
        }

        public void onIMStatusChanged(IMStatusInfo status)
        {
            this.IMStatusChanged(status);
            this.observer.onIMStatusChanged(status);
        }

        public void onAccessServerTranslationSource(TranslationSource source)
        {
            this.TranslationSource(source);
            this.observer.onAccessServerTranslationSource(source);
        }

        public void onAccessServerTranslator(Translator translator)
        {
            this.Translator(translator);
            this.observer.onAccessServerTranslator(translator);
        }

        public void onUpdateAggregateInterface()
        {
            this.UpdateAggregateInterface();
            this.observer.onUpdateAggregateInterface();
        }

        public void onAccessLeaveEnterprise()
        {
            this.AccessLeaveEnterprise();
            this.observer.onAccessLeaveEnterprise();
        }

        public void onAccessServerCoChairInfo(CoChairInfo coChairInfo)
        {
            this.AccessServerCoChairInfo(coChairInfo);
            this.observer.onAccessServerCoChairInfo(coChairInfo);
        }

        public void onAccessServerHostRole(ConfenrenceHostRole hostRole)
        {
            this.AccessServerHostRole(hostRole);
            this.observer.onAccessServerHostRole(hostRole);
        }

        /// <summary>
        /// Mirrors its raiser: the same device list string goes first to event handlers and then to
        /// the observer, with no splitting or checking in between.
        /// </summary>
        public void onAccessContentSndControlNotify(string deviceList)
        {
            this.AccessContentSndControlNotify(deviceList);
            this.observer.onAccessContentSndControlNotify(deviceList);
        }
    }
}
