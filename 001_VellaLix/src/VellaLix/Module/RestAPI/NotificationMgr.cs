/*
 * Turns push messages from the access server into client actions. handleRealNotificaton takes a
 * batch of persistent events and matches each one on its type string. It forwards decoded content
 * to the IAccessMgrCallbacks receiver or asks RestAPI to refetch data, then stores the newest
 * event timestamp through IDatabaseMgr and runs each requested refetch once.
 * handleBusinessNotification takes one non-persistent message and branches on its numeric subType,
 * mostly decoding the inner requestContent string into a typed object for a callback. Both methods
 * share only the four collaborators given to the constructor and keep no state of their own
 * between calls.
 */
using log4net;
using VellaLix.Module.DataCenter;

using VellaLix.Module.Log;

using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;

using VellaLix.Utils.Common;

using System;
using System.Windows;
using System.Windows.Interop;
using static VellaLix.Module.RestAPI.NotificationDefs;
using NemoService = VellaLix.Service.INemoService;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Example payload
    /// 
    /// persistent event:
    /// {"result":200,"context":{"providedWithin":"2015-09-21T03:25:44.986Z","generatedAt":"2015-09-21T03:26:08.225Z",
    /// "subscriberId":53,"topic":"user","sequenceNumber":3864},"events":[{"nemoDeviceId":null,"type":"DEVICE_REMOVED","content":"{\"nemoId\":53}",
    /// "timestamp":1442806904190}],"moreEventsLeftOnServer":false,"timestamp":1442806967465}
    /// 
    /// non-persistent event:
    /// {"result":200,"context":{"providedWithin":"2015-09-21T03:25:44.986Z","generatedAt":"2015-09-21T03:26:08.225Z",
    /// "subscriberId":53,"topic":"user","sequenceNumber":3863},
    /// "NonPersistentNotification":{"notificationVersion":"1.0","subType":10,"content":{"sponsor":{"userId":68,"deviceId":66},
    /// "requestId":"1804219800","requestContent":"{\"gain\":0}"}},"moreEventsLeftOnServer":false,"timestamp":1442806948443}
    /// </summary>
    class NotificationMgr
    {
        /// <summary>
        /// Source of follow-up fetches (device list, cloud meetings, server config, enterprise
        /// info, nemo number) and holder of loginData, whose profile handleFriendUpdated edits.
        /// </summary>
        private RestAPI mRestAPI;
        /// <summary>
        /// Receiver of every decoded event. Neither handler checks it for null before calling it.
        /// </summary>
        private IAccessMgrCallbacks mCallbacks;
        /// <summary>
        /// Used only for administrator-triggered log uploads, from UPLOAD_LOG events and from
        /// subType 2 messages.
        /// </summary>
        private LogUploader mLogMgr;          
        /// <summary>
        /// Persists the notification floor, which is the newest event timestamp seen so far.
        /// </summary>
        private IDatabaseMgr mDbMgr;

        static private ILog log = LogManager.GetLogger("NotificationMgr");

        /// <summary>
        /// Only stores the references; all use of them happens in the handler methods.
        /// </summary>
        public NotificationMgr(RestAPI restAPI, IAccessMgrCallbacks callbacks, LogUploader logMgr,
            IDatabaseMgr dbMgr)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mLogMgr = logMgr;
            mDbMgr = dbMgr;
        }

        /// <summary>
        /// Processes one batch of persistent events in list order. A null message, a null decode
        /// result, or a null or empty events list ends the call with no side effects, not even a
        /// floor update.
        /// </summary>
        public void handleRealNotificaton(String msg)
        {
            if (msg == null) return;
            // The message is logged through Base64Log, while handleBusinessNotification logs its
            // message as is.
            log.Info("handleRealNotificaton::" + Utils.LogUtil.Base64Log(msg));

            try
            {
                NotificationList list = (NotificationList)JsonUtil.toObject(msg, typeof(NotificationList));
                if (list == null)
                    return;

                if (list.events == null)
                    return;

                if (list.events.Count == 0)
                    return;

                // Bit 0 (value 1) asks for a device-list refetch and bit 1 (value 2) for a
                // cloud-meeting-list refetch; OR-ing lets many events in one batch share a single
                // call each. Example: DEVICE_ADDED, YOU_ENTER_A_CIRCLE and UPDATE_CLOUD_CONFERENCE
                // give 1|1|2 = 3, so both refetches run once after the loop.
                int refreshFlag = 0;
                // Starting from the stored floor means the value only moves forward. With a stored
                // floor of 1000 and events at 900, 1500 and 1200, the value saved after the loop
                // is 1500.
                long floorTimestamp = mDbMgr.getNotificationFloor();
                for (int i = 0; i < list.events.Count; i++)
                {
                    NotificationInfo info = (NotificationInfo)list.events[i];
                    NotificationContent contentObject = null;
                    // UPDATE_CLOUD_CONFERENCE content is never decoded, because its branch only
                    // sets a refresh bit. This literal has the same value as
                    // NotificationDefs.Type.UPDATE_CLOUD_CONFERENCE.
                    if(!"UPDATE_CLOUD_CONFERENCE".Equals(info.type))
                    {
                        // A decode failure is logged and leaves contentObject null, and the loop
                        // goes on to the type dispatch.
                        try
                        {
                            contentObject = (NotificationContent)JsonUtil.toObject(info.content, typeof(NotificationContent));
                        }
                        catch (Exception e)
                        {
                            log.Error("handleRealNotificaton error: " + e);
                        }
                    }
                    if (info.timestamp > floorTimestamp)
                    {
                        floorTimestamp = info.timestamp;
                    }

                    // Dispatch is an if-else chain on the exact type text, so each event runs at
                    // most one branch. A type with no branch is skipped, but its timestamp still
                    // counts toward the floor.
                    if (NotificationDefs.Type.DEVICE_REMOVED.Equals(info.type))
                    {
                        // A removal carries only the id; handleUserDeviceChanged ignores the empty
                        // avatar and name for DEVICE_REMOVED.
                        handleUserDeviceChanged(DeviceUpdateOp.DEVICE_REMOVED, contentObject.nemoId, "",
                            "");
                    }
                    else if (NotificationDefs.Type.DEVICE_ADDED.Equals(info.type))
                    {
                        // Device additions are not applied one by one; they only mark the device
                        // list for a single refetch after the loop.
                        refreshFlag |= 1;
                    }
                    else if(NotificationDefs.Type.DEVICE_UIDISPLAY_CHANGED.Equals(info.type))
                    {
                        // The raw content string goes to the callback without being decoded.
                        mCallbacks.onAccessServerUIStateNotify(info.content);
                    }
                    else if (NotificationDefs.Type.NEMO_CHANGED.Equals(info.type))
                    {
                        handleUserDeviceChanged(DeviceUpdateOp.DEVICE_MODIFY_NAME, contentObject.nemoId,
                            "", contentObject.nemoName);
                    }
                    else if (NotificationDefs.Type.NEMO_AVATAR_CHANGED.Equals(info.type))
                    {
                        handleUserDeviceChanged(DeviceUpdateOp.DEVICE_MODIFY_AVTAR, contentObject.nemoId,
                            contentObject.avatar, "");
                    }
                    else if (NotificationDefs.Type.FRIEND_UPDATED.Equals(info.type))
                    {
                        // Only changes to the logged-in user's own profile are applied; see
                        // handleFriendUpdated.
                        handleFriendUpdated(contentObject);
                    }
                    else if(NotificationDefs.Type.UPDATE_CLOUD_CONFERENCE.Equals(info.type))
                    {
                        refreshFlag |= 0x2;
                    }
                    else if (NotificationDefs.Type.YOU_ENTER_A_CIRCLE.Equals(info.type))
                    {
                        refreshFlag |= 1;
                    }
                    else if (NotificationDefs.Type.YOU_EXIT_A_CIRCLE.Equals(info.type))
                    { 
                        refreshFlag |= 1;
                    }
                    else if (NotificationDefs.Type.NEMO_CIRCLE_CHANGE.Equals(info.type))
                    {
                        refreshFlag |= 1;
                    }
                    else if (NotificationDefs.Type.SCHEDULED_MEETING_CREATED.Equals(info.type)||
                        NotificationDefs.Type.SCHEDULED_MEETING_UPDATED.Equals(info.type)||
                        NotificationDefs.Type.SCHEDULED_MEETING_DELETED.Equals(info.type))
                    {
                        // The decode result replaces this default instance. If decoding throws,
                        // the empty instance stays and is still passed to the callback, whereas a
                        // null result suppresses the callback.
                        ScheduleMeetingContent scheduleMeetingContent = new ScheduleMeetingContent();
                        try
                        {
                            scheduleMeetingContent = (ScheduleMeetingContent)JsonUtil.toObject(info.content, typeof(ScheduleMeetingContent));
                        }
                        catch (Exception e)
                        {
                            log.Error("handleRealNotificaton ScheduleMeetingContent JsonUtil.toObject error: " + e);
                        }
                        // Create is the default; UPDATED maps to Update and DELETED maps to
                        // Cancel.
                        var op = ScheduledMeetingMsgType.Create;
                        if (NotificationDefs.Type.SCHEDULED_MEETING_UPDATED.Equals(info.type))
                            op = ScheduledMeetingMsgType.Update;

                        else if(NotificationDefs.Type.SCHEDULED_MEETING_DELETED.Equals(info.type))
                            op = ScheduledMeetingMsgType.Cancel;
                        
                        if (scheduleMeetingContent != null)
                        {
                            mCallbacks.onAccessServerScheduleMeetingNotify(scheduleMeetingContent, op);
                        }
                    }
                    else if (NotificationDefs.Type.SCHEDULED_EVENT_CREATED.Equals(info.type) ||
                        NotificationDefs.Type.SCHEDULED_EVENT_UPDATED.Equals(info.type) ||
                        NotificationDefs.Type.SCHEDULED_EVENT_DELETED.Equals(info.type))
                    {
                        // Follows the same pattern as the meeting branch, using ScheduledEvent and
                        // ScheduledEventType, including delivery of the empty instance when
                        // decoding throws.
                        ScheduledEvent scheduleMeetingContent = new ScheduledEvent();
                        try
                        {
                            scheduleMeetingContent = (ScheduledEvent)JsonUtil.toObject(info.content, typeof(ScheduledEvent));
                        }
                        catch (Exception e)
                        {
                            log.Error("handleRealNotificaton ScheduleMeetingContent JsonUtil.toObject error: " + e);
                        }
                        var op = ScheduledEventType.Create;
                        if (NotificationDefs.Type.SCHEDULED_EVENT_UPDATED.Equals(info.type))
                            op = ScheduledEventType.Update;

                        else if (NotificationDefs.Type.SCHEDULED_EVENT_DELETED.Equals(info.type))
                            op = ScheduledEventType.Cancel;

                        if (scheduleMeetingContent != null)
                        {
                            // periodDetail is changed from null to an empty string before the
                            // callback, so receivers always get a string for it.
                            if(scheduleMeetingContent.periodDetail == null)
                            {
                                scheduleMeetingContent.periodDetail = string.Empty;
                            }
                            mCallbacks.onAccessServerScheduleEventNotify(scheduleMeetingContent, op);
                        }
                    }
                    else if (NotificationDefs.Type.LICENSE_EXPDATE_UPDATE.Equals(info.type))
                    {
                        // Unlike the meeting and event branches, a decode failure here returns
                        // from the whole method. The later events in the batch, the floor update
                        // and the refetches are all skipped.
                        ExpireDateNotify notify = null;
                        try
                        {
                            notify = (ExpireDateNotify)JsonUtil.toObject(info.content, typeof(ExpireDateNotify));
                        }
                        catch (Exception e)
                        {
                            log.Error("LICENSE_EXPDATE_UPDATE JsonUtil error: " + e);
                            return;
                        }

                        if (notify != null)
                        {
                            mCallbacks.onAccessServerExpDateInfoUpdate(notify.expTime, notify.effectiveDays);
                        }
                    }
                    else if (NotificationDefs.Type.DEVICE_CONFIG_CHANGED.Equals(info.type))
                    {
                        // Content can arrive in two shapes: wrapped, as an object with a config
                        // member, or bare, as the config itself. The wrapped form is tried first.
                        // When it gives no config, the bare form is decoded and wrapped so the
                        // callback always receives the wrapped type. There is no local try here,
                        // so a decode exception ends the batch through the outer catch.
                        DeviceConfigs deviceCfg = (DeviceConfigs)JsonUtil.toObject(info.content, typeof(DeviceConfigs));
                        if (deviceCfg?.config == null)
                        {
                            DeviceConfigs.ConfigInfo devCfgInfo = (DeviceConfigs.ConfigInfo)JsonUtil
                                .toObject(info.content, typeof(DeviceConfigs.ConfigInfo));
                            if (devCfgInfo != null)
                            {
                                deviceCfg = new DeviceConfigs
                                {
                                    config = devCfgInfo
                                };
                            }
                        }
                        if(deviceCfg?.config != null) mCallbacks.onAccessServerDeviceConfigChangedNotify(deviceCfg);
                    }
                    else if (NotificationDefs.Type.NEMO_CIRCLE_REFRESH.Equals(info.type))
                    {
                        // This event reads no content; it only triggers a refetch.
                        mRestAPI.getNemoNumber();
                    }
                    else if (NotificationDefs.Type.VALIDATE_ENVNT_MAIL_SUCCESS.Equals(info.type))
                    {
                        mCallbacks.onAccessServerValidateMailSuccessed();
                    }
                    else if (NotificationDefs.Type.VOTE_SIGNATURE_START.Equals(info.type)
                        || NotificationDefs.Type.VOTE_SIGNATURE_START.Equals(info.action))
                    {
                        ConfMgmtVoteSignature cmVoteSignature = new ConfMgmtVoteSignature();
                        try
                        {
                            cmVoteSignature = (ConfMgmtVoteSignature)JsonUtil.toObject(info.content, typeof(ConfMgmtVoteSignature));
                            // When newWebViewUrl is missing, webViewUrl is copied into it so the
                            // callback can rely on newWebViewUrl alone.
                            if (cmVoteSignature != null && string.IsNullOrEmpty(cmVoteSignature.newWebViewUrl))
                            {
                                log.Warn("VOTE_SIGNATURE_START error:newWebViewUrl is Null");
                                cmVoteSignature.newWebViewUrl = cmVoteSignature.webViewUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("VOTE_SIGNATURE_START, JsonUtil error: " + e.ToString());
                            // As with license updates, a failure here returns from the whole
                            // method rather than skipping just this event.
                            return;
                        }

                        if (cmVoteSignature != null)
                        {
                            mCallbacks.onAccessServerVoteSignature(cmVoteSignature);
                        }
                    }
                    else if (NotificationDefs.Type.VOTE_SIGNATURE_STOP.Equals(info.type)
                        || NotificationDefs.Type.VOTE_SIGNATURE_STOP.Equals(info.action))
                    {
                        ConfMgmtVoteSignature cmVoteSignature = new ConfMgmtVoteSignature();
                        try
                        {
                            cmVoteSignature = (ConfMgmtVoteSignature)JsonUtil.toObject(info.content, typeof(ConfMgmtVoteSignature));
                            // Marks the payload as a stop so that start and stop share one
                            // callback. A null decode result makes this assignment throw, and the
                            // catch treats that as a failure and returns.
                            cmVoteSignature.stop = true;
                        }
                        catch (Exception e)
                        {
                            log.Error("VOTE_SIGNATURE_STOP, JsonUtil error: " + e.ToString());
                            return;
                        }

                        if (cmVoteSignature != null)
                        {
                            mCallbacks.onAccessServerVoteSignature(cmVoteSignature);
                        }
                    }
                    else if (NotificationDefs.Type.VOTE_SIGNATURE_SACN_USER.Equals(info.type)
                        || NotificationDefs.Type.VOTE_SIGNATURE_SACN_USER.Equals(info.action))
                    {
                        ConfMgmtVoteSignatureUser cmVoteSignatureUser = new ConfMgmtVoteSignatureUser();
                        try
                        {
                            cmVoteSignatureUser = (ConfMgmtVoteSignatureUser)JsonUtil.toObject(info.content, typeof(ConfMgmtVoteSignatureUser));
                        }
                        catch (Exception e)
                        {
                            log.Error("VOTE_SIGNATURE_SACN_USER, JsonUtil error: " + e.ToString());
                            return;
                        }

                        if (cmVoteSignatureUser != null)
                        {
                            mCallbacks.onAccessServerVoteSignatureUser(cmVoteSignatureUser);
                        }
                    }
                    else if (NotificationDefs.Type.VOTE_ANSWER_PUBLISH.Equals(info.type))
                    {
                        ConfMgmtAnswerPublish cmAnswerPublish = new ConfMgmtAnswerPublish();
                        try
                        {
                            cmAnswerPublish = (ConfMgmtAnswerPublish)JsonUtil.toObject(info.content, typeof(ConfMgmtAnswerPublish));
                            // Uses the same newWebViewUrl fallback as VOTE_SIGNATURE_START.
                            if(cmAnswerPublish != null && string.IsNullOrEmpty(cmAnswerPublish.newWebViewUrl))
                            {
                                log.Warn("VOTE_ANSWER_PUBLISH error:newWebViewUrl is Null");
                                cmAnswerPublish.newWebViewUrl = cmAnswerPublish.webViewUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("VOTE_ANSWER_PUBLISH, JsonUtil error: " + e.ToString());
                            return;
                        }

                        if (cmAnswerPublish != null)
                        {
                            mCallbacks.onAccessServerAnswerPublish(cmAnswerPublish);
                        }
                    }
                    else if (NotificationDefs.Type.RESULT_SHOW_CLOSE.Equals(info.type))
                    {
                        mCallbacks.onAccessServerCloseAnswerResult();
                    }
                    else if (NotificationDefs.Type.INSPECTION_START.Equals(info.type)
                        || NotificationDefs.Type.INSPECTION_STOP.Equals(info.type))
                    {
                        // Decode errors are logged for this event only, so the batch continues.
                        try
                        {
                            InspectionId inspection = (InspectionId)JsonUtil.toObject(info.content, typeof(InspectionId));
                            if(inspection != null && inspection.inspectionId != null)
                            {
                                // The boolean is true for INSPECTION_START and false for
                                // INSPECTION_STOP. Events without an inspectionId are dropped.
                                mCallbacks.onAccessServerInspection(NotificationDefs.Type.INSPECTION_START.Equals(info.type), inspection.inspectionId);
                            }

                        }
                        catch (Exception e)
                        {
                            log.Error("InspectionId, e: " + e.ToString());
                        }
                    }
                    else if (NotificationDefs.Type.CHANGE_NEMO_CONFIG.Equals(info.type))
                    {
                        try
                        {
                            // Uses the same FeatureProvision decoding as subType 16 in
                            // handleBusinessNotification, but reads the event content instead of
                            // requestContent.
                            FeatureProvision featureProvision = (FeatureProvision)JsonUtil.toObject(info.content, typeof(FeatureProvision));
                            if (featureProvision != null) mCallbacks.onAccessServerFeatureProvisionChangedNotify(featureProvision);
                        }
                        catch (Exception e)
                        {
                            log.Error("CHANGE_NEMO_CONFIG, e: " + e.ToString());
                        }
                    }
                    else if (NotificationDefs.Type.NEMO_SERVICE_CHANGE.Equals(info.type))
                    {
                        try
                        {
                            CustomedFeatures customedFeatures = (CustomedFeatures)JsonUtil.toObject(info.content, typeof(CustomedFeatures));
                            if (customedFeatures != null) mCallbacks.onAccessServerCustomedFeaturesChangedNotify(customedFeatures);
                        }
                        catch (Exception e)
                        {
                            log.Error("NEMO_SERVICE_CHANGE, e: " + e.ToString());
                        }
                    }
                    else if (NotificationDefs.Type.LEAVE_ENTERPRISE.Equals(info.type))
                    {
                        //leave enterprise notification 
                        mRestAPI.getServerConfig();
                    }
                    else if (NotificationDefs.Type.ADDED_TO_ENTERPRISE.Equals(info.type))
                    {
                        //an existing user joins a enterprise
                        mRestAPI.getServerConfig();
                        // Joining refreshes both the server config and the enterprise info;
                        // leaving refreshes only the config.
                        mRestAPI.getEnterpriseInfo();
                    }
                    else if (NotificationDefs.Type.BILL_DEVICE_ACCESS_CHANGE.Equals(info.type))
                    {
                        mCallbacks.onAccessServerPortExpireNotify();
                    }
                    else if (NotificationDefs.Type.USER_INFO_UPDATE.Equals(info.type))
                    {
                        // The content goes to the callback as a raw string.
                        mCallbacks.onAccessServerUserinfoUpdate(info.content);
                    }
                    else if(NotificationDefs.Type.UPLOAD_LOG.Equals(info.type))
                    {
                        // The reason text is fixed; subType 2 of non-persistent messages makes the
                        // same call with the same arguments.
                        string reason = "Triggered by administrator";
                        mLogMgr.uploadLog(reason, true);
                    }
                }
                // This runs only when the loop finishes without an early return or exception. The
                // floor then becomes the newest timestamp seen, including timestamps from events
                // of unhandled types.
                mDbMgr.updateNotificationFloor(floorTimestamp);

                // The refetches run after the floor is stored, at most once per bit per batch.
                if ((refreshFlag & 1) == 1 )
                {
                    mRestAPI.getDeviceList();
                }
                
                if ((refreshFlag & 2) == 2)
                {
                    mRestAPI.getCloudMeetingList(-1);
                }
            }
            catch (Exception e)
            {
                // Any exception that escapes a branch lands here. The remaining events in the
                // batch are skipped, and neither the floor update nor the refetches run.
                log.Error("handleRealNotificaton error: " + e);
            }
        }

        /// <summary>
        /// Builds a UserDevice carrying the id plus only the field that changed (avatar or display
        /// name, or nothing for removal) and hands it to the callback with the op. Any other op
        /// returns without a callback. Example: NEMO_CHANGED for nemoId 7 with name "Lab" yields a
        /// device with id 7, displayName "Lab" and avatar left at its default.
        /// </summary>
        private void handleUserDeviceChanged(DeviceUpdateOp type, long nemoId, string avatar, String name)
        {
            UserDevice device = new UserDevice();
            device.id = nemoId;
            switch (type) {
                case DeviceUpdateOp.DEVICE_REMOVED:
                    break;
                case DeviceUpdateOp.DEVICE_MODIFY_AVTAR:
                    device.avatar = avatar;
                    break;
                case DeviceUpdateOp.DEVICE_MODIFY_NAME:
                    device.displayName = name;
                    break;
                default:
                    return;
            }
            mCallbacks.onAccessServerUserDeviceChanged(type, device);
        }

        /// <summary>
        /// Applies a FRIEND_UPDATED event only when friendid equals the logged-in profile's id. The
        /// display name and picture are overwritten, the profile is stored back on loginData, and
        /// the picture callback fires only for a non-empty picture. Int64.Parse throws on null or
        /// non-numeric friendid, and the caller's outer catch then ends the batch.
        /// </summary>
        private void handleFriendUpdated(NotificationContent contentObject)
        {
            long id = Int64.Parse(contentObject.friendid);
            UserProfile profile = mRestAPI.loginData.userProfile;
            if(profile.id == id)
            {
                profile.displayName = contentObject.displayname;
                profile.profilePicture = contentObject.profilepicture;
                mRestAPI.loginData.userProfile = profile;
                if(!String.IsNullOrEmpty(contentObject.profilepicture))
                {
                    mCallbacks.onAccessServerUpdateProfilePicture(contentObject.profilepicture);
                }
            }
        }

        /// <summary>
        /// Handles one non-persistent message by its numeric subType, following the non-persistent
        /// sample in the class comment. No catch surrounds the top-level decode or the branches
        /// without their own try, so their exceptions reach the caller. A null decode result is
        /// only logged, and an unmatched subType does nothing.
        /// </summary>
        public void handleBusinessNotification(string notif)
        {
            // The message text is logged as is, not through Base64Log.
            log.Info("NoPersistentNotification::" + notif);
            NonPersistentNotification nr = (NonPersistentNotification)JsonUtil.toObject(notif, typeof(NonPersistentNotification));
            if (nr == null)
            {
                log.Error("NonPersistentNotification nr is null.");
            }
            else
            {
                // subType 2 re-decodes the whole message, not requestContent, into
                // UploadLogNotificationContent. It then starts the same administrator-triggered
                // log upload as the UPLOAD_LOG event.
                if (nr.subType == 2)
                {
                    // Retrieve requestId
                    UploadLogNotificationContent c = (UploadLogNotificationContent)JsonUtil.toObject(notif, typeof(UploadLogNotificationContent));
                    String sequenceId = c.content.requestId;
                    String reason = "Triggered by administrator";
                    mLogMgr.uploadLog(reason, true);

                }
                else if(nr.subType == 26)//scheduled meeting reminder
                {
                    // The same requestContent is decoded twice, once as a meeting and once as an
                    // event, and each non-null result is sent as a Reminder. If the first decode
                    // throws, the method returns before the event reminder is tried.
                    ScheduleMeetingContent scheduleMeetingContent = new ScheduleMeetingContent();
                    try
                    {
                        scheduleMeetingContent = (ScheduleMeetingContent)JsonUtil.toObject(nr.content.requestContent, typeof(ScheduleMeetingContent));
                    }
                    catch (Exception e)
                    {
                        log.Error("ScheduleMeetingContent JsonUtil error: " + e);
                        return;
                    }

                    if (scheduleMeetingContent != null)
                    {
                        mCallbacks.onAccessServerScheduleMeetingNotify(scheduleMeetingContent, ScheduledMeetingMsgType.Reminder);
                    }

                    ScheduledEvent scheduleMeetingContentEvent = new ScheduledEvent();
                    try
                    {
                        scheduleMeetingContentEvent = (ScheduledEvent)JsonUtil.toObject(nr.content.requestContent, typeof(ScheduledEvent));
                    }
                    catch (Exception e)
                    {
                        log.Error("ScheduledEvent JsonUtil error: " + e);
                        return;
                    }

                    if (scheduleMeetingContentEvent != null)
                    {
                        mCallbacks.onAccessServerScheduleEventNotify(scheduleMeetingContentEvent, ScheduledEventType.Reminder);
                    }
                }
                else if (nr.subType == 22)  //outbound call
                {
                    CallUrlInfoResponse nar = new CallUrlInfoResponse();
                    try
                    {
                        // A decode failure returns from the method, and a null result is dropped.
                        nar = (CallUrlInfoResponse)JsonUtil.toObject(nr.content.requestContent, typeof(CallUrlInfoResponse));
                    }
                    catch (Exception e)
                    {
                        log.Error("Invite call JsonUtil error: " + e);
                        return;
                    }

                    if (nar != null)
                    {
                        mCallbacks.onAccessServerInviteCallNotify(nar);
                    }
                }
                else if (nr.subType == 4)//reboot
                {
                    mCallbacks.onAccessServerRebootNotify();
                }
                else if (nr.subType == 20)//upgrade
                {
                    mCallbacks.onAccessServerUpgradeNotify();
                }
                else if (nr.subType == 28)//record
                {
                    // subTypes 28 and 30 drive one record callback with true and false; 32 and 34
                    // do the same for content control.
                    mCallbacks.onAccessServerRecordControlNotify(true);
                }
                else if (nr.subType == 30)
                {
                    mCallbacks.onAccessServerRecordControlNotify(false);
                }
                else if (nr.subType == 32)
                {
                    mCallbacks.onAccessServerContentControlNotify(true);
                }
                else if (nr.subType == 34)
                {
                    mCallbacks.onAccessServerContentControlNotify(false);
                }
                else if (nr.subType == 18)//ui state
                {
                    // Unlike the other branches, this one passes the whole message text rather
                    // than requestContent.
                    mCallbacks.onAccessServerUIStateNotify(notif);
                }
                else if (nr.subType == 42)//switch camera
                {
                    mCallbacks.onAccessServerSwitchCamera();
                }
                else if (nr.subType == 35)//enable caption
                {
                    CaptionNotify captionNotify = new CaptionNotify();
                    try
                    {
                        captionNotify = (CaptionNotify)JsonUtil.toObject(nr.content.requestContent, typeof(CaptionNotify));
                    }
                    catch (Exception e)
                    {
                        log.Error("Caption Notify  JsonUtil error: " + e);
                        return;
                    }

                    if (captionNotify != null)
                    {
                        mCallbacks.onAccessServerCaptionNotify(captionNotify);
                    }
                }
                else if (nr.subType == 38)//adjust InDRC
                {
                    int gain = 0;
                    try
                    {
                        // requestContent must decode to a plain integer. A null result makes the
                        // unboxing cast throw, and the catch handles that like any decode failure
                        // by returning.
                        gain = (int)JsonUtil.toObject(nr.content.requestContent, typeof(int));
                    }
                    catch (Exception e)
                    {
                        log.Error("InDRC Notify  JsonUtil error: " + e);
                        return;
                    }

                    // A decoded gain of 0 is not forwarded.
                    if (gain != 0)
                    { 
                        log.Info("In DRC Notify: gain: " + gain);
                        // BeginInvoke queues the change on the WPF application's dispatcher and
                        // returns at once. The service lookup and null check run there, so when no
                        // service is available the change is skipped without an error.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            NemoService nemoservice = VellaLix.Service.NemoServiceFactory.getNemoService();
                            nemoservice?.setAudioInDRCParam(gain);
                        }));
                    }
                }
                else if (nr.subType == 8)//recover
                {
                    mCallbacks.onAccessServerRecoveryNotify();
                }
                else if(nr.subType == 36)//hand down
                {
                    mCallbacks.onAccessServerHandDownNotify();
                }
                else if (nr.subType == 150)
                {
                    // UPDATE_DELTA_TIME
                    PasswordExpiredDeltaTime passwordExpiredDeltaTime = new PasswordExpiredDeltaTime();
                    try
                    {
                        passwordExpiredDeltaTime = (PasswordExpiredDeltaTime)JsonUtil.toObject(nr.content.requestContent, typeof(PasswordExpiredDeltaTime));
                    }
                    catch (Exception e)
                    {
                        log.Error("delta time Notify  JsonUtil error: " + e);
                        return;
                    }

                    if (passwordExpiredDeltaTime != null)
                    {
                        mCallbacks.onAccessServerDeltaTimeNotify(passwordExpiredDeltaTime.deltaTime);
                    }
                }
                else if (nr.subType == 15
                    || nr.subType == 19
                    || nr.subType == 10
                    || nr.subType == 1)
                {
                }
                else if (nr.subType == 16)//change config
                {
                    try
                    {
                        // Uses the same decoding as the CHANGE_NEMO_CONFIG event, but reads
                        // requestContent. Errors are logged and not rethrown.
                        FeatureProvision featureProvision = (FeatureProvision)JsonUtil.toObject(nr.content.requestContent, typeof(FeatureProvision));
                        if (featureProvision != null) mCallbacks.onAccessServerFeatureProvisionChangedNotify(featureProvision);
                    }
                    catch (Exception e)
                    {
                        log.Error("CHANGE_NEMO_CONFIG, e: " + e.ToString());
                    }
                }
                else if (nr.subType == 39)  //hang up
                {
                    mCallbacks.onAccessServerHangUp();
                }
                else if (nr.subType == 3) //query domain
                {
                    // requestContent is forwarded as a raw string, as it is for subType 49.
                    mCallbacks.onAccessServerQueryDomain(nr.content.requestContent);
                }
                else if (nr.subType == 43)  // update camera layout change.
                {
                    // This branch has no try and no null check, so a decode exception reaches the
                    // caller and a null list is passed on to the callback.
                    LayoutList layoutList = (LayoutList)JsonUtil.toObject(nr.content.requestContent, typeof(LayoutList));
                    mCallbacks.onAccessServerLayoutList(layoutList);
                }
                else if (nr.subType == 46)//state report
                {
                    try
                    {
                        StateReportRequest stateReport = (StateReportRequest)JsonUtil.toObject(nr.content.requestContent, typeof(StateReportRequest));
                        if (stateReport != null) mCallbacks.onAccessServerStateReport(stateReport);
                    }
                    catch (Exception e)
                    {
                        log.Error("STATE_REPORT, e: " + e.ToString());
                    }
                }
                else if (nr.subType == 44)
                {
                    // This branch and those for 48, 47, 53 and 52 have no try. Their decode
                    // exceptions reach the caller, and null results are dropped.
                    IMStatusInfo info = (IMStatusInfo)JsonUtil.toObject(nr.content.requestContent, typeof(IMStatusInfo));
                    if (info != null) mCallbacks.onIMStatusChanged(info);
                }
                else if(nr.subType == 48)//translator
                {
                    Translator info = (Translator)JsonUtil.toObject(nr.content.requestContent, typeof(Translator));
                    if (info != null) mCallbacks.onAccessServerTranslator(info);
                }
                else if (nr.subType == 47)//translation source
                {
                    TranslationSource info = (TranslationSource)JsonUtil.toObject(nr.content.requestContent, typeof(TranslationSource));
                    if (info != null) mCallbacks.onAccessServerTranslationSource(info);
                }
                else if (nr.subType == 51)//change aggregation
                {
                    // Carries no content; it only signals the callback.
                    mCallbacks.onUpdateAggregateInterface();
                }
                else if (nr.subType == 53)//co-chair info
                {
                    CoChairInfo info = (CoChairInfo)JsonUtil.toObject(nr.content.requestContent, typeof(CoChairInfo));
                    if (info != null)
                    {
                        mCallbacks.onAccessServerCoChairInfo(info);
                    }
                }
                else if (nr.subType == 52)//host role
                {
                    ConfenrenceHostRole info = (ConfenrenceHostRole)JsonUtil.toObject(nr.content.requestContent, typeof(ConfenrenceHostRole));
                    if (info != null)
                    {
                        mCallbacks.onAccessServerHostRole(info);
                    }
                }
                else if (nr.subType == 49)//content sound control
                {
                    mCallbacks.onAccessContentSndControlNotify(nr.content.requestContent);
                }
            }
        }
    }
}
