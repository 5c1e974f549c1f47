/*
 * Backs the cloud meeting room settings page. It loads the account's meeting room from
 * AccountService, copies the room's fields into the CloudMettingModel that the view binds to, and
 * writes user edits back to the server. Edits arrive through lost-focus, selection and radio
 * commands, and most of them end in SetCloudMeetingConfig. That method copies the whole model into
 * mCloudMeetingRoom and sends it with ModifyCloudMeetingRoom, but only while neither password flag
 * is set. The "only scheduled call" switch is separate: it is read and written through CallService
 * and ModifyConferenceConfig. Init subscribes four service events, and Cleanup must remove the
 * same four handlers.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;

#endregion

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// The model comes from a static Lazy, so every instance of this view model reads and writes
    /// the same CloudMettingModel object, and a second instance overwrites the values the first one
    /// loaded.
    /// </summary>
    public class CloudMeetingViewModel : XyBaseViewModel
    {
        // 主持人密码 已失焦的holdCommand
        private RelayCommand mHostPwdLostFocusCmd;

        private RelayCommand mMuteModeSelectedChanged;

        private RelayCommand mAllowCallModeSelectedChanged;

        private readonly ILog mlog = LogManager.GetLogger("CloudMeetingViewModel");
        /// <summary>
        /// Holds the media encryption type last loaded or chosen. MediaEncryptModeChanged compares
        /// the radio choice against it so that only a real change is saved, and
        /// SetCloudMeetingConfig sends this value rather than the radio flags.
        /// </summary>
        private string mSelectedMediaEncryptType = "AUTO";
        /// <summary>
        /// Working copy of the room. It starts as an empty room so that null-conditional reads made
        /// before the server replies fall back to defaults. SetCloudMeetingConfig edits this object
        /// in place before sending it.
        /// </summary>
        private CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();

        /// <summary>
        /// 创建静态私有实例变量
        /// </summary>
        private static readonly Lazy<CloudMettingModel> Lazy =
            new Lazy<CloudMettingModel>(() => new CloudMettingModel());

        private RelayCommand mOnlyAllowAppointmentsCbClickCmd = null;
        private RelayCommand mCloudMeetingNameLostFocusCmd = null;
        private RelayCommand mCallPwdLostFocusCmd = null;
        /// <summary>
        /// Set when a password fails its lost-focus check. While either flag is true,
        /// SetCloudMeetingConfig sends nothing, so every other edit is held back until the password
        /// is corrected.
        /// </summary>
        private bool mCallMeetingPasswordInvaild = false;
        private bool mHostMeetingPasswordInvaild = false;

        public CloudMeetingViewModel()
        {
            Init();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // The services' events keep references to these handlers, so without removing them
            // they would keep writing into the shared model after this view model is cleaned up.
            AccessServerService.GetService().OnAccessServerWsConChanged -= OnAccessServerWsConChanged;
            UICustomConfigService.GetService().OnRecordSettingVisibleChanged -= OnRecordSettingVisibleChanged;
            UICustomConfigService.GetService().OnEnableHrRecordChanged -= OnEnableHrRecordChanged;
            UICustomConfigService.GetService().OnUICustomizationConfigsChanged -= OnUICustomizationConfigsChanged;
        }

        #region cloudMetting

        /// <summary>
        ///     云会议Model
        /// </summary>
        public CloudMettingModel MyCloudMettingModel => Lazy.Value;

        #endregion

        #region private method

        private void Init()
        {
            // Each subscription here has a matching removal in Cleanup; adding an event here needs
            // a removal there too.
            AccessServerService.GetService().OnAccessServerWsConChanged += OnAccessServerWsConChanged;
            UICustomConfigService.GetService().OnRecordSettingVisibleChanged += OnRecordSettingVisibleChanged;
            UICustomConfigService.GetService().OnEnableHrRecordChanged += OnEnableHrRecordChanged;
            UICustomConfigService.GetService().OnUICustomizationConfigsChanged += OnUICustomizationConfigsChanged;

            InitBuyCloudRoomBtnVisible();

            // 初始化水印显示的情况
            InitWatermarkSetting();
            // 是否展示和云会议容量有关的元素
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                // On the private version spec, elements about meeting capacity are hidden; other
                // specs keep the model's default.
                MyCloudMettingModel.CloudMeetingCapacityVisibility = Visibility.Collapsed;
            }

            // Both flags start cleared so that saves are allowed until a password check fails.
            mCallMeetingPasswordInvaild = false;
            mHostMeetingPasswordInvaild = false;

            // The room loads asynchronously, so until the callback runs the model shows values
            // derived from the empty working copy. OnCloudMeetingRoomChanged must run first in the
            // callback, because it replaces mCloudMeetingRoom and every Init method after it reads
            // that field.
            AccountService.GetService()
                .GetMyCloudMettingRoom(-1)
                .XySubscribe(r =>
                {
                    if (r != null)
                    {
                        OnCloudMeetingRoomChanged(r);
                        InitMuteModeList();

                        MyCloudMettingModel.ShowMeetingNumberIsChecked = r.configs?.displayConfNo.ToBool() ?? false;
                        InitAllowCallModeList();

                        InitAdvancedFeatureSetting();
                        InitSafeSetting();
                        // Called again because the call made during construction saw only the
                        // empty room; this call applies the loaded watermark code.
                        InitWatermarkSetting();
                    }
                }, ex => { mlog.Error($"GetMyCloudMettingRoom error :{ex}"); });

            // A null reply is ignored, which keeps UpdateCloudMettingResource from dereferencing
            // null.
            AccountService.GetService().GetcloudMeetingNum("")
                .XySubscribe(r =>
                {
                    if (r == null)
                    {
                        return;
                    }

                    UpdateCloudMettingResource(r);
                });

            // The query uses AccountService's MyCloudMeetingNumber, not the room being loaded
            // above, so it does not wait for that reply.
            GetOnlyScheduledCall();
            // Takes a snapshot of the current service values; later changes arrive through the
            // subscribed handlers.
            MyCloudMettingModel.IsServerConnected = AccessServerService.GetService().IsServerConnected;
            MyCloudMettingModel.EnableChangePassword =
                UICustomConfigService.GetService().UIConfig.enableChangePassword;
            MyCloudMettingModel.IsRecordSettingVisible = UICustomConfigService.GetService().RecordSettingVisible;
            MyCloudMettingModel.EnableHrRecord = UICustomConfigService.GetService().EnableHrRecord;
        }


        private void OnRecordSettingVisibleChanged(bool IsVisible)
        {
            MyCloudMettingModel.IsRecordSettingVisible = IsVisible;
        }


        private void OnAccessServerWsConChanged(bool isConnected)
        {
            MyCloudMettingModel.IsServerConnected = isConnected;
        }

        private void OnEnableHrRecordChanged(bool enable)
        {
            MyCloudMettingModel.EnableHrRecord = enable;
        }

        /// <summary>
        /// The room is stored before the configs check, so even a room without configs becomes the
        /// working copy that later saves modify.
        /// </summary>
        private void OnCloudMeetingRoomChanged(CloudMeetingRoom room)
        {
            if (room == null)
            {
                return;
            }

            mCloudMeetingRoom = room;
            MyCloudMettingModel.CloudMeetingName = room.displayName;
            MyCloudMettingModel.MyCloudMeetingNumber = room.meetingNumber;
            // Each record option is visible only when its configDisplays flag is true; a missing
            // configDisplays collapses all four.
            MyCloudMettingModel.ShowAllowMultipleRecord = room.configDisplays?.multipleRecord ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
            MyCloudMettingModel.AllSeparateRecord =
                room.configDisplays?.allowSeparateRecord ?? false ? Visibility.Visible : Visibility.Collapsed;
            MyCloudMettingModel.AllAudioSeparateRecord =
                room.configDisplays?.separateRecordAudio ?? false ? Visibility.Visible : Visibility.Collapsed;
            MyCloudMettingModel.ShowForceRecord =
                room.configDisplays?.forceRecord ?? false ? Visibility.Visible : Visibility.Collapsed;
            // Without both configs and configDisplays, only the name, number and record
            // visibilities are updated; passwords and switches keep whatever the model held
            // before.
            if ((mCloudMeetingRoom?.configs == null) || (mCloudMeetingRoom?.configDisplays == null))
            {
                mlog.Info("cloud meeting room is null");
                return;
            }

            MyCloudMettingModel.CloudMeetingCallPassword = mCloudMeetingRoom.password;
            MyCloudMettingModel.CloudMeetingHostPassword = mCloudMeetingRoom.meetingControlPassword;
            MyCloudMettingModel.OnHoldIsChecked = mCloudMeetingRoom.configs.supportHold.ToBool();
            MyCloudMettingModel.ShowRecordIsChecked = mCloudMeetingRoom.configs.showRecordTip.ToBool();
            MyCloudMettingModel.HRECORD_Checked = mCloudMeetingRoom.configs.hrRecord.ToBool();
            MyCloudMettingModel.OnlyRecordMainIschecked = mCloudMeetingRoom.configs.onlyMainImage.ToBool();
            MyCloudMettingModel.RecordAddDeviceName = mCloudMeetingRoom.configs.addDeviceName.ToBool();
            MyCloudMettingModel.TranscriptionChecked = mCloudMeetingRoom.configs.transcription.ToBool();
            MyCloudMettingModel.SubTitle = mCloudMeetingRoom.configs.subtitle.ToBool();
            MyCloudMettingModel.AllowMultiRecord = mCloudMeetingRoom.configs.multipleRecord.ToBool();
            MyCloudMettingModel.SeparatelyAudioRecord = mCloudMeetingRoom.configs.separateRecordAudio.ToBool();
            MyCloudMettingModel.SeparatelyRecord = mCloudMeetingRoom.configs.allowSeparateRecord.ToBool();
            MyCloudMettingModel.ForceRecord = mCloudMeetingRoom.configs.forceRecord.ToBool();
            MyCloudMettingModel.ShowReminder = mCloudMeetingRoom.configs.inoutReminder.ToBool();
            // These two are copied as they are, while the fields above go through ToBool.
            MyCloudMettingModel.EnableWaitRoom = mCloudMeetingRoom.configs.enableWaitingRoom;
            MyCloudMettingModel.AllowEnterBeforePresenter = mCloudMeetingRoom.configs.allowEnterBeforePresenter;

            //转换文字的是否展示
            if (mCloudMeetingRoom.configDisplays != null)
            {
                // Transcription is hidden only when defaultDisplay is true and the transcription
                // display flag is false. For example, defaultDisplay false keeps it visible
                // whatever the transcription flag says. Subtitles below follow the same rule.
                if (mCloudMeetingRoom.configDisplays.defaultDisplay && !mCloudMeetingRoom.configDisplays.transcription)
                {
                    MyCloudMettingModel.TranscriptionVisible = Visibility.Collapsed;
                }
                else
                {
                    MyCloudMettingModel.TranscriptionVisible = Visibility.Visible;
                }

                if (mCloudMeetingRoom.configDisplays.defaultDisplay && !mCloudMeetingRoom.configDisplays.subtitle)
                {
                    MyCloudMettingModel.SubtitleVisibility = Visibility.Collapsed;
                }
                else
                {
                    MyCloudMettingModel.SubtitleVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sets only the matching radio flag to true and never clears the others. An unknown value
        /// checks Auto, but mSelectedMediaEncryptType keeps the raw string: with "XYZ" the Auto
        /// radio shows, and the next MediaEncryptModeChanged sees "AUTO" differ from "XYZ" and
        /// saves AUTO.
        /// </summary>
        private void InitSafeSetting()
        {
            mSelectedMediaEncryptType = mCloudMeetingRoom?.configs?.mediaEncrypt ?? "AUTO";
            if (mCloudMeetingRoom?.configs?.mediaEncrypt == "AES256")
            {
                MyCloudMettingModel.MediaEncryptAesRb = true;
            }
            else if (mCloudMeetingRoom?.configs?.mediaEncrypt == "SM4")
            {
                MyCloudMettingModel.MediaEncryptSm4Rb = true;
            }
            else
            {
                MyCloudMettingModel.MediaEncryptAutoRb = true;
            }
        }

        private void OnUICustomizationConfigsChanged(UICustomizationConfigs config)
        {
            // The argument is ignored; the value is read again from the service's current
            // UIConfig.
            MyCloudMettingModel.EnableChangePassword =
                UICustomConfigService.GetService().UIConfig.enableChangePassword;
        }

        /// <summary>
        /// The resource must not be null, because it is dereferenced at once. Besides updating the
        /// model, it is cached in AccountService for other readers.
        /// </summary>
        public void UpdateCloudMettingResource(CloudMeetingResource resource)
        {
            MyCloudMettingModel.CloudMeetingCapacity = resource.number;
            UpdateCloudMeetingShowText(resource);
            AccountService.GetService().MyCloudMettingResource = resource;
        }

        /// <summary>
        /// 更新入会静音方式列表
        /// </summary>
        private void InitMuteModeList()
        {
            // List order fixes the meaning of each index: 0 is intelligent mute, 1 is all muted, 2
            // is unmuted. The room's autoMute is used directly as the selected index, and
            // SetCloudMeetingConfig writes the index back as autoMute.
            var muteModeList = new System.Collections.Generic.List<string>();
            muteModeList.Add(Res.GetString("cloudMeetingSetIntelligentMute"));
            muteModeList.Add(Res.GetString("cloudMeetingSetAllMute"));
            muteModeList.Add(Res.GetString("cloudMeetingSetUnMute"));
            MyCloudMettingModel.MuteModeList = new ObservableCollection<string>(muteModeList);
            MyCloudMettingModel.SelectedMuteModeIndex = mCloudMeetingRoom.autoMute;
        }

        /// <summary>
        /// 更新允许入会列表
        /// </summary>
        private void InitAllowCallModeList()
        {
            //选择对应的数据
            var allowCallScopeList = new System.Collections.Generic.List<string>
            {
                Res.GetString("cloudMeetingSetAllowCallInAll")
            };
            // The contacts entry sits in the middle, so enterprise users get three entries and
            // others get two, and the meaning of index 1 shifts with it.
            if (AccountService.GetService().UserInEnterprise)
            {
                allowCallScopeList.Add(Res.GetString("cloudMeetingSetAllowCallInAllContacts"));
            }

            allowCallScopeList.Add(Res.GetString("cloudMeetingSetAllowCallInNonAnonymous"));

            MyCloudMettingModel.AllowCallModeList = new ObservableCollection<string>(allowCallScopeList);

            // Maps the stored scope number to a list index. Scope 1 gives index 0; scope 2 gives
            // index 1 for enterprise users and 0 otherwise; any other number gives the last entry.
            // An empty or missing scope selects 0.
            if (!string.IsNullOrEmpty(mCloudMeetingRoom?.configs?.allowCallScope))
            {
                // int.Parse throws on a non-numeric scope string, and that exception would surface
                // inside the room subscription callback.
                if (int.Parse(mCloudMeetingRoom.configs.allowCallScope) == 1)
                {
                    MyCloudMettingModel.SelectedAllowCallModeIndex = 0;
                }
                else if (int.Parse(mCloudMeetingRoom.configs.allowCallScope) == 2)
                {
                    if (allowCallScopeList.Count == 2)
                    {
                        MyCloudMettingModel.SelectedAllowCallModeIndex = 0;
                    }
                    else
                    {
                        MyCloudMettingModel.SelectedAllowCallModeIndex = 1;
                    }
                }
                else
                {
                    // For example, scope 3 gives index 1 for a non-enterprise user and index 2 for
                    // an enterprise user; both are the non-anonymous entry.
                    MyCloudMettingModel.SelectedAllowCallModeIndex = allowCallScopeList.Count - 1;
                }
            }
            else
            {
                MyCloudMettingModel.SelectedAllowCallModeIndex = 0;
            }
        }

        /// <summary>
        /// The buy controls are hidden for enterprise users and shown for everyone else.
        /// </summary>
        private void InitBuyCloudRoomBtnVisible()
        {
            if (AccountService.GetService().UserInEnterprise)
            {
                MyCloudMettingModel.BuyCloudRoomBtnVisible = Visibility.Collapsed;
                MyCloudMettingModel.BuyCloudRoomContainerVisible = Visibility.Collapsed;
            }
            else
            {
                MyCloudMettingModel.BuyCloudRoomBtnVisible = Visibility.Visible;
                MyCloudMettingModel.BuyCloudRoomContainerVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 查询会议-只支持视频通话开关状态的接口
        /// </summary>
        private void GetOnlyScheduledCall()
        {
            // On an error result only a log line is written, and the model keeps its previous
            // switch values.
            CallService.GetService()
                .GetOnlyScheduledCall(AccountService.GetService().MyCloudMeetingNumber)
                .XySubscribe(r =>
                {
                    if (r.IsNoError())
                    {
                        UpdateScheduledCall(r.Data);
                    }
                    else
                    {
                        mlog.Error("GetOnlyScheduledCall error");
                    }
                });
        }

        /// <summary>
        /// With null data, OnlyScheduledCall becomes false and EnableOnlyAllowAppointments becomes
        /// true: the lifted ! on a null bool? yields null, and ?? then supplies true.
        /// </summary>
        private void UpdateScheduledCall(MeetingRoomScheduledCallData meetingroomsData)
        {
            //查询会议-多视频通话会议号开关状态
            MyCloudMettingModel.OnlyScheduledCall = meetingroomsData?.onlyScheduledCall?.ToBool() ?? false;
            //是否允许终端更修改预约会议、终端预约会议开关，未制定以及=0是显示；=1 是隐藏
            MyCloudMettingModel.EnableOnlyAllowAppointments =
                !meetingroomsData?.disableUserUpdateOnlyScheduledCall?.ToBool() ?? true;

            // The hint appears only when changes are disabled and the reason is "meetingApprove",
            // compared ignoring case; changes disabled for any other reason show no hint.
            if (!MyCloudMettingModel.EnableOnlyAllowAppointments &&
                (meetingroomsData?.disableUserUpdateOSCReason?.Equals("meetingApprove",
                     StringComparison.OrdinalIgnoreCase)
                 ?? false))
            {
                MyCloudMettingModel.DisableOnlyAllowAppointmentHintVisibility = Visibility.Visible;
                MyCloudMettingModel.DisableOnlyAllowAppointmentHint =
                    Res.GetString("cloudMeetingDisableOnlyScheduleForMeetingApprove");
            }
            else
            {
                MyCloudMettingModel.DisableOnlyAllowAppointmentHintVisibility = Visibility.Collapsed;
                MyCloudMettingModel.DisableOnlyAllowAppointmentHint = string.Empty;
            }


            // Copying the flags into the cached room lets ModifyConferenceConfig's guard see the
            // latest disable state.
            if (AccountService.GetService().MyCloudMeetingRoom != null)
            {
                //本地更新会控的observer无法通知
                AccountService.GetService().MyCloudMeetingRoom.onlyScheduledCall =
                    meetingroomsData?.onlyScheduledCall;
                AccountService.GetService().MyCloudMeetingRoom.disableUserUpdateOnlyScheduledCall =
                    meetingroomsData?.disableUserUpdateOnlyScheduledCall;
            }
        }


        /// <summary>
        /// Later branches overwrite text set by earlier ones, so the last matching rule wins.
        /// </summary>
        private void UpdateCloudMeetingShowText(CloudMeetingResource cm)
        {
            var text = string.Empty;
            // The default text, formatted with 3, stays for types other than FIXED and CLOUD, and
            // for CLOUD quotas that match no rule below.
            text = string.Format(Res.GetString("fixedSession"), 3);
            if (cm.type == (int)MeetingType.FIXED)
            {
                text = string.Format(Res.GetString("fixedSession"), cm.fixedSession);
            }
            else if (cm.type == (int)MeetingType.CLOUD)
            {
                if (cm.chargeType is "cash")
                {
                    text = Res.GetString("NoLimitChageByMinute");
                }
                else
                {
                    var num = cm.total;
                    // The all-users text is used only when neither allocation is set, attribute is
                    // "0" and a total exists; otherwise the default text remains.
                    if (!cm.depAllocated.HasValue && !cm.selfAllocated.HasValue)
                    {
                        if ((cm.attribute is not null) && cm.attribute.Equals("0"))
                        {
                            if (num.HasValue)
                            {
                                text = string.Format(Res.GetString("AllUserShare"), num);
                            }
                        }
                    }

                    // Each value is the smaller of the total and the allocation when both are set.
                    // For example, total 100 with department 30 gives 30, and a missing total with
                    // department 30 also gives 30.
                    var depValue = CompareNullableIntLess(num, cm.depAllocated);
                    var selfValue = CompareNullableIntLess(num, cm.selfAllocated);

                    if (cm.depAllocated.HasValue && !cm.selfAllocated.HasValue)
                    {
                        text = string.Format(Res.GetString("DepartmentUserShare"), depValue);
                    }

                    if (!cm.depAllocated.HasValue && cm.selfAllocated.HasValue)
                    {
                        text = string.Format(Res.GetString("LimitMeetingroom"), selfValue);
                    }

                    // When both allocations exist, the smaller one chooses the text. For example,
                    // total 100, department 30 and self 10 gives LimitMeetingroom with min(100,
                    // 10) = 10. Equal allocations pick the department text.
                    if (cm.depAllocated.HasValue && cm.selfAllocated.HasValue)
                    {
                        if (cm.depAllocated > cm.selfAllocated)
                        {
                            text = string.Format(Res.GetString("LimitMeetingroom"), selfValue);
                        }
                        else
                        {
                            text = string.Format(Res.GetString("DepartmentUserShare"), depValue);
                        }
                    }
                }
            }

            MyCloudMettingModel.CloudMeetingShowText = text;
        }

        /// <summary>
        /// When both are present it returns the smaller value. When only one is present it returns
        /// Math.Max of that value and 0, which is the value itself unless it is negative. When both
        /// are null it returns 0. For example, (50, null) gives 50 and (null, 20) gives 20.
        /// </summary>
        private int CompareNullableIntLess(int? value1, int? value2)
        {
            var int1 = value1 ?? 0;
            var int2 = value2 ?? 0;
            if (value1.HasValue ^ value2.HasValue)
            {
                return Math.Max(int1, int2);
            }

            return Math.Min(int1, int2);
        }

        private void InitAdvancedFeatureSetting()
        {
            // The advanced section and the interpretation option share the same translate display
            // flag, so they are always shown or hidden together.
            MyCloudMettingModel.AdvancedFeatureVisibility = mCloudMeetingRoom?.configDisplays?.translate ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
            MyCloudMettingModel.InterpretationVisibility = mCloudMeetingRoom?.configDisplays?.translate ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
            MyCloudMettingModel.InterpretationIschecked = mCloudMeetingRoom?.configs?.translate.ToBool() ?? false;
        }

        private void InitWatermarkSetting()
        {
            // The concealed watermark option is offered only when the hideWatermark display flag
            // is true.
            MyCloudMettingModel.ConcealedWatermarkVisibility = mCloudMeetingRoom?.configDisplays?.hideWatermark ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
            // The code acts as two bits: 1 means apparent, 2 means concealed, 3 means both. A
            // missing or unknown code clears both checkboxes.
            var waterMark = mCloudMeetingRoom?.configs?.watermark ?? "0";
            switch (waterMark)
            {
                case "1":
                    //明显
                    MyCloudMettingModel.ApparentWatermarkIsChecked = true;
                    MyCloudMettingModel.ConcealedWatermarkIsChecked = false;
                    break;
                case "2":
                    //隐蔽
                    MyCloudMettingModel.ApparentWatermarkIsChecked = false;
                    MyCloudMettingModel.ConcealedWatermarkIsChecked = true;
                    break;
                case "3":
                    //明显 +隐蔽
                    MyCloudMettingModel.ApparentWatermarkIsChecked = true;
                    MyCloudMettingModel.ConcealedWatermarkIsChecked = true;
                    break;
                case "0":
                default:
                    //没有水印
                    MyCloudMettingModel.ApparentWatermarkIsChecked = false;
                    MyCloudMettingModel.ConcealedWatermarkIsChecked = false;
                    break;
            }
        }

        /// <summary>
        /// This is the inverse of InitWatermarkSetting, so saving unchanged checkboxes sends back
        /// the loaded code. The exception is an unknown code, which comes back as "0".
        /// </summary>
        private string GetUserSetWatermarkValue()
        {
            string waterMark;
            if (MyCloudMettingModel.ApparentWatermarkIsChecked)
            {
                //明显
                if (MyCloudMettingModel.ConcealedWatermarkIsChecked)
                {
                    //明显+隐蔽
                    waterMark = "3";
                }
                else
                {
                    //明显
                    waterMark = "1";
                }
            }
            else
            {
                //不明显
                if (MyCloudMettingModel.ConcealedWatermarkIsChecked)
                {
                    //隐蔽
                    waterMark = "2";
                }
                else
                {
                    //不明显 不隐蔽
                    waterMark = "0";
                }
            }

            return waterMark;
        }

        #endregion

        #region Command

        public RelayCommand OnlyAllowAppointmentsCbClickCmd =>
            mOnlyAllowAppointmentsCbClickCmd ??= new RelayCommand(ModifyConferenceConfig);

        /// <summary>
        /// Sends the current OnlyScheduledCall value from the bound checkbox, then queries again on
        /// success so the model and the cached room reflect the server. On an error result nothing
        /// is refreshed.
        /// </summary>
        private void ModifyConferenceConfig()
        {
            // The "true" check ignores case. If the cached room or the field is null, the request
            // goes ahead.
            if (AccountService.GetService().MyCloudMeetingRoom?.disableUserUpdateOnlyScheduledCall?.ToLower()
                    .Equals("true") ?? false)
            {
                return;
            }

            var isChecked = MyCloudMettingModel.OnlyScheduledCall;
            AccountService.GetService()
                .ModifyConferenceConfig(AccountService.GetService().MyCloudMeetingNumber, isChecked)
                .XySubscribe(result =>
                {
                    if (result.IsNoError())
                    {
                        GetOnlyScheduledCall();
                    }
                });
        }

        #region 会议室显示名

        public RelayCommand CloudMeetingNameLostFocusCmd =>
            mCloudMeetingNameLostFocusCmd ??= new RelayCommand(CloudMeetingNameLostFocus);

        private void CloudMeetingNameLostFocus()
        {
            // The name is compared with the working copy; SetCloudMeetingConfig writes the name
            // into that copy, so a second lost focus without an edit sends nothing.
            if (mCloudMeetingRoom?.displayName != MyCloudMettingModel?.CloudMeetingName)
            {
                SetCloudMeetingConfig();
            }
        }

        #region 入会密码

        public RelayCommand CallPwdLostFocusCmd => mCallPwdLostFocusCmd ??= new RelayCommand(CallPwdLostFocus);

        private void CallPwdLostFocus()
        {
            var password = MyCloudMettingModel.CloudMeetingCallPassword;
            var isNumber = password.IsUIntegerNumber();

            // The password is accepted when it is empty or is exactly 6 characters that pass
            // IsUIntegerNumber. For example, "12345" fails and "123456" passes.
            if ((password.Length == 0) || ((password.Length == 6) && isNumber))
            {
                mCallMeetingPasswordInvaild = false;
                MyCloudMettingModel.CallMeetingPasswdHintVisibility = Visibility.Collapsed;
                // A valid password is saved only if it differs from the working copy's password.
                if (password != mCloudMeetingRoom.password)
                {
                    SetCloudMeetingConfig();
                }
            }
            else
            {
                // While this flag is set, every save is blocked, including saves of unrelated
                // settings.
                mCallMeetingPasswordInvaild = true;
                MyCloudMettingModel.CallMeetingPasswdHintVisibility = Visibility.Visible;
            }
        }

        #endregion

        #region 主持人密码

        public RelayCommand HostPwdLostFocusCmd =>
            mHostPwdLostFocusCmd ??= new RelayCommand(CloudMeetingHostPasswordLostFocus);

        /// <summary>
        /// An empty host password is rejected, unlike the call password. A valid host password is
        /// saved even when it is unchanged.
        /// </summary>
        private void CloudMeetingHostPasswordLostFocus()
        {
            var password = MyCloudMettingModel.CloudMeetingHostPassword;
            if (string.IsNullOrWhiteSpace(password))
            {
                mHostMeetingPasswordInvaild = true;
                MyCloudMettingModel.HostMeetingPasswordHintText = Res.GetString("cloudMeetingHostPwdNotEmptyHint");
                MyCloudMettingModel.HostMeetingPasswordHintVisibility = Visibility.Visible;
            }
            else
            {
                // In .NET, \d also matches non-ASCII Unicode digits, so such characters pass this
                // check.
                var isValidHostPassword = Regex.IsMatch(password, "^\\d{6}$");
                if (!isValidHostPassword)
                {
                    mHostMeetingPasswordInvaild = true;
                    MyCloudMettingModel.HostMeetingPasswordHintText = Res.GetString("cloudMeetingSetPassError");
                    MyCloudMettingModel.HostMeetingPasswordHintVisibility = Visibility.Visible;
                }
                else
                {
                    MyCloudMettingModel.HostMeetingPasswordHintVisibility = Visibility.Collapsed;
                    mHostMeetingPasswordInvaild = false;
                    SetCloudMeetingConfig();
                }
            }
        }

        #endregion

        #region 按键

        /// <summary>
        /// 入会静音方式选择改变时
        /// </summary>
        public RelayCommand MuteModeSelectedChanged =>
            mMuteModeSelectedChanged ??= new RelayCommand(MuteModeSelectedChange);

        private void MuteModeSelectedChange()
        {
            // Comparing with the room's autoMute skips the save when the selection only reflects
            // what InitMuteModeList loaded.
            if (MyCloudMettingModel.SelectedMuteModeIndex != mCloudMeetingRoom?.autoMute)
            {
                //设置会控
                SetCloudMeetingConfig();
            }
        }

        /// <summary>
        /// 入会权限选择改变时
        /// </summary>
        public RelayCommand AllowCallModeSelectedChanged =>
            mAllowCallModeSelectedChanged ??= new RelayCommand(SetCloudMeetingConfig);


        private RelayCommand mSetCloudMeetingConfigCmd;

        /// <summary>
        /// A general save command; it sends the whole model with no change check.
        /// </summary>
        public RelayCommand SetCloudMeetingConfigCmd =>
            mSetCloudMeetingConfigCmd ??= new RelayCommand(SetCloudMeetingConfig);

        #endregion

        #region 安全设置

        //媒体流加密
        private RelayCommand mMediaEncryptModeChangedCmd;

        public RelayCommand MediaEncryptModeChangedCmd =>
            mMediaEncryptModeChangedCmd ??= new RelayCommand(MediaEncryptModeChanged);

        /// <summary>
        /// The radio flags are checked in the order AES, Auto, SM4, and the first true one wins. If
        /// none is true, type stays empty and nothing is saved.
        /// </summary>
        private void MediaEncryptModeChanged()
        {
            var type = string.Empty;
            if (MyCloudMettingModel.MediaEncryptAesRb)
            {
                type = "AES256";
            }
            else if (MyCloudMettingModel.MediaEncryptAutoRb)
            {
                type = "AUTO";
            }
            else if (MyCloudMettingModel.MediaEncryptSm4Rb)
            {
                type = "SM4";
            }

            if ((type != mSelectedMediaEncryptType) && !string.IsNullOrWhiteSpace(type))
            {
                mSelectedMediaEncryptType = type;
                SetCloudMeetingConfig();
            }
        }

        #endregion

        /// <summary>
        /// This is a whole-room write: every listed model field overwrites the working copy, so any
        /// single change sends all settings. configs and configDisplays are dereferenced without
        /// checks.
        /// </summary>
        public void SetCloudMeetingConfig()
        {
            if ((mCloudMeetingRoom != null) && !mCallMeetingPasswordInvaild && !mHostMeetingPasswordInvaild)
            {
                mCloudMeetingRoom.displayName = MyCloudMettingModel.CloudMeetingName;
                mCloudMeetingRoom.password = MyCloudMettingModel.CloudMeetingCallPassword;
                mCloudMeetingRoom.meetingControlPassword = MyCloudMettingModel.CloudMeetingHostPassword;
                mCloudMeetingRoom.autoMute = MyCloudMettingModel.SelectedMuteModeIndex;
                // Encodings differ by field: some use "1"/"0" and others use lowercase
                // "true"/"false", and each field keeps its own format here.
                mCloudMeetingRoom.configs.supportHold = (MyCloudMettingModel.OnHoldIsChecked ? 1 : 0).ToString();
                mCloudMeetingRoom.configs.addDeviceName =
                    MyCloudMettingModel.RecordAddDeviceName.ToString().ToLower();
                mCloudMeetingRoom.configs.hrRecord = MyCloudMettingModel.HRECORD_Checked.ToString().ToLower();
                mCloudMeetingRoom.configs.onlyMainImage = (MyCloudMettingModel.OnlyRecordMainIschecked ? 1 : 0).ToString();
                mCloudMeetingRoom.configs.inoutReminder = MyCloudMettingModel.ShowReminder.ToString().ToLower();
                // Transcription and subtitle are written only under defaultDisplay; otherwise
                // their previous values are sent unchanged.
                if (mCloudMeetingRoom.configDisplays.defaultDisplay)
                {
                    mCloudMeetingRoom.configs.transcription = MyCloudMettingModel.TranscriptionChecked.ToString().ToLower();
                    mCloudMeetingRoom.configs.subtitle = MyCloudMettingModel.SubTitle.ToString().ToLower();
                }

                mCloudMeetingRoom.configs.multipleRecord = (MyCloudMettingModel.AllowMultiRecord? 1 : 0).ToString(); // 1-开启，0-不开启
                mCloudMeetingRoom.configs.separateRecordAudio = (MyCloudMettingModel.SeparatelyAudioRecord ? 1 : 0).ToString();//1-开启，0-不开启
                mCloudMeetingRoom.configs.allowSeparateRecord = (MyCloudMettingModel.SeparatelyRecord ? 1 : 0).ToString();//1-开启，0-不开启
                mCloudMeetingRoom.configs.forceRecord = (MyCloudMettingModel.ForceRecord ? 1 : 0).ToString();//1-开启，0-不开启
                mCloudMeetingRoom.configs.mediaEncrypt = mSelectedMediaEncryptType;
                mCloudMeetingRoom.configs.translate = MyCloudMettingModel.InterpretationIschecked.ToString().ToLower();
                mCloudMeetingRoom.configs.watermark = GetUserSetWatermarkValue();
                mCloudMeetingRoom.configs.enableWaitingRoom = MyCloudMettingModel.EnableWaitRoom;
                mCloudMeetingRoom.configs.allowEnterBeforePresenter = MyCloudMettingModel.AllowEnterBeforePresenter;

                mCloudMeetingRoom.configs.displayConfNo = MyCloudMettingModel.ShowMeetingNumberIsChecked.ToString().ToLower();
                // The record tip is also pushed to CallService at once, before the server confirms
                // the change.
                if (MyCloudMettingModel.ShowRecordIsChecked)
                {
                    mCloudMeetingRoom.configs.showRecordTip = true.ToString().ToLower();
                    CallService.GetService().ShowRecordTip = Visibility.Visible;
                }
                else
                {
                    mCloudMeetingRoom.configs.showRecordTip = false.ToString().ToLower();
                    CallService.GetService().ShowRecordTip = Visibility.Collapsed;
                }

                // This is the inverse of InitAllowCallModeList: index 1 means contacts for
                // enterprise users but non-anonymous for others. A negative index or one above 2
                // leaves the stored scope unchanged.
                var allowCallModeIndex = MyCloudMettingModel.SelectedAllowCallModeIndex;
                if (allowCallModeIndex >= 0)
                {
                    switch (allowCallModeIndex)
                    {
                        case 0:
                            mCloudMeetingRoom.configs.allowCallScope = ((int)CallScopeType.ALL) + "";
                            break;
                        case 1:
                            if (AccountService.GetService().UserInEnterprise)
                            {
                                mCloudMeetingRoom.configs.allowCallScope = ((int)CallScopeType.ENTERPRISE_BOOK) + "";
                            }
                            else
                            {
                                mCloudMeetingRoom.configs.allowCallScope = ((int)CallScopeType.REGISTERED_USER) + "";
                            }

                            break;
                        case 2:
                            mCloudMeetingRoom.configs.allowCallScope = ((int)CallScopeType.REGISTERED_USER) + "";
                            break;
                        default:
                            break;
                    }
                }

                AccountService.GetService()
                    .ModifyCloudMeetingRoom(mCloudMeetingRoom)
                    .XySubscribe(r =>
                    {
                        if (r)
                        {
                            // On success the cache receives the same object reference as the
                            // working copy, so later in-place edits here also change
                            // AccountService's cached room.
                            AccountService.GetService().MyCloudMeetingRoom = mCloudMeetingRoom;
                        }
                    });
            }
        }
        #endregion

        #endregion
    }
}
