/*
 * Holds bindable state for a cloud meeting room settings panel: room name, number and capacity,
 * call and host passwords, recording options, mute and call-admission mode lists, media encryption
 * choice, watermark, interpretation and waiting-room flags. Most setters just store the value and
 * notify. A few tie properties together: CloudMeetingName swaps a fixed Chinese phrase for
 * localized text, the two password setters ignore null and unchanged input, EnableHrRecord drives
 * HRECORD_Visible and HRECORD_Checked, and SeparatelyRecord and SeparatelyAudioRecord clear each
 * other when set true. Visibility fields without an initializer start at the enum default,
 * Visible, while the hint visibilities are set to Collapsed explicitly.
 */
using GalaSoft.MvvmLight;
using log4net;
using FenmeVex.View.Utils;
using System.Collections.ObjectModel;
using System.Windows;

namespace FenmeVex.Model
{
    public class CloudMettingModel : ObservableObject
    {
        private ILog mlog = LogManager.GetLogger("CloudMettingModel");

        /// <summary>
        /// No initializer, so the capacity row starts as Visibility.Visible (the enum's default
        /// value) until someone sets it.
        /// </summary>
        private Visibility mCloudMeetingCapacityVisibility;

        private string mCloudMeetingName = string.Empty;
        public string CloudMeetingName
        {
            get
            {
                return mCloudMeetingName;
            }
            set
            {
                // Replace is called on the incoming value, so the value must not be null; a null
                // would throw before the field changes. Every occurrence of the fixed phrase is
                // replaced by the localized "cloudConferenceTxt" text, and the rest of the name is
                // kept as given.
                mCloudMeetingName = value.Replace("云会议室", Res.GetString("cloudConferenceTxt"));
                RaisePropertyChanged("CloudMeetingName");
            }
        }

        private string mMyCloudMeetingNumber = string.Empty;
        public string MyCloudMeetingNumber
        {
            get
            {
                return mMyCloudMeetingNumber;
            }
            set
            {
                mMyCloudMeetingNumber = value;
                RaisePropertyChanged("MyCloudMeetingNumber");
            }
        }

        private string mCloudMeetingCapacity = string.Empty;
        public string CloudMeetingCapacity
        {
            get
            {
                return mCloudMeetingCapacity;
            }
            set
            {
                mCloudMeetingCapacity = value;
                RaisePropertyChanged("CloudMeetingCapacity");
            }
        }

        public Visibility CloudMeetingCapacityVisibility
        {
            get
            {
                return mCloudMeetingCapacityVisibility;
            }
            set
            {
                mCloudMeetingCapacityVisibility = value;
                RaisePropertyChanged("CloudMeetingCapacityVisibility");
            }
        }

        /// <summary>
        /// Starts null rather than empty, unlike the other text fields here.
        /// </summary>
        private string mCloudMeetingShowText;
        public string CloudMeetingShowText
        {
            get
            {
                return mCloudMeetingShowText;
            }
            set
            {
                mCloudMeetingShowText = value;
                RaisePropertyChanged("CloudMeetingShowText");
            }
        }

        /// <summary>
        /// The connection flag starts false and is set from outside.
        /// </summary>
        private bool mIsServerConnected = false;
        public bool IsServerConnected
        {
            get
            {
                return mIsServerConnected;
            }
            set
            {
                mIsServerConnected = value;
                RaisePropertyChanged("IsServerConnected");
            }
        }

        private bool mIsRecordSettingVisible = true;
        public bool IsRecordSettingVisible
        {
            get
            {
                return mIsRecordSettingVisible;
            }
            set
            {
                mIsRecordSettingVisible = value;
                RaisePropertyChanged("IsRecordSettingVisible");
            }
        }

        private string mCloudMeetingCallPassword = string.Empty;
        public string CloudMeetingCallPassword
        {
            get
            {
                return mCloudMeetingCallPassword;
            }
            set
            {
                // A null value is dropped, and a value equal to the stored one is neither stored
                // nor announced. For example, assigning "1234" twice in a row raises a single
                // notification.
                if (value != null && !value.Equals(mCloudMeetingCallPassword))
                {
                    mCloudMeetingCallPassword = value;

                    RaisePropertyChanged("CloudMeetingCallPassword");
                }
            }
        }

        private bool mEnableChangePassword = true;
        public bool EnableChangePassword
        {
            get
            {
                return mEnableChangePassword;
            }
            set
            {
                mEnableChangePassword = value;
                RaisePropertyChanged("EnableChangePassword");
            }
        }

        private string mCloudMeetingHostPassword = string.Empty;
        public string CloudMeetingHostPassword
        {
            get
            {
                return mCloudMeetingHostPassword;
            }
            set
            {
                // Same guard as the call password: null is ignored and only a changed string is
                // stored and announced.
                if (value != null && !value.Equals(mCloudMeetingHostPassword))
                {
                    mCloudMeetingHostPassword = value;

                    RaisePropertyChanged("CloudMeetingHostPassword");
                }
            }
        }

        /// <summary>
        /// Starts true, while OnlyScheduledCall below starts false: the option is enabled but not
        /// selected.
        /// </summary>
        private bool mEnableOnlyAllowAppointments = true;
        public bool EnableOnlyAllowAppointments
        {
            get
            {
                return mEnableOnlyAllowAppointments;
            }
            set
            {
                mEnableOnlyAllowAppointments = value;
                RaisePropertyChanged("EnableOnlyAllowAppointments");
            }
        }

        private bool mOnlyScheduledCall = false;
        public bool OnlyScheduledCall
        {
            get
            {
                return mOnlyScheduledCall;
            }
            set
            {
                mOnlyScheduledCall = value;
                RaisePropertyChanged("OnlyScheduledCall");
            }
        }

        /// <summary>
        /// The hint is hidden by default and shown only when outside code sets this, usually
        /// together with DisableOnlyAllowAppointmentHint, which starts null.
        /// </summary>
        private Visibility mDisableOnlyAllowAppointmentHintVisibility = Visibility.Collapsed;
        public Visibility DisableOnlyAllowAppointmentHintVisibility
        {
            get
            {
                return mDisableOnlyAllowAppointmentHintVisibility;
            }
            set
            {
                mDisableOnlyAllowAppointmentHintVisibility = value;
                RaisePropertyChanged("DisableOnlyAllowAppointmentHintVisibility");
            }
        }

        private string mDisableOnlyAllowAppointmentHint;
        public string DisableOnlyAllowAppointmentHint
        {
            get
            {
                return mDisableOnlyAllowAppointmentHint;
            }
            set
            {
                mDisableOnlyAllowAppointmentHint = value;
                RaisePropertyChanged("DisableOnlyAllowAppointmentHint");
            }
        }
        private bool mEnableHrRecord = false;

        public bool EnableHrRecord
        {
            get => mEnableHrRecord;
            set
            {
                mEnableHrRecord = value;
                // The checkbox is made visible first and hidden again only when the value is
                // false. Enabling therefore shows it and leaves its checked state as it was.
                // Disabling hides it and clears it, so a hidden option never stays checked.
                // Setting false raises HRECORD_Visible twice (Visible, then Collapsed) and
                // HRECORD_Checked once, all before EnableHrRecord's own notification.
                HRECORD_Visible = Visibility.Visible;
                if (!value)
                {
                    HRECORD_Visible = Visibility.Collapsed;
                    HRECORD_Checked = false;
                }
                RaisePropertyChanged("EnableHrRecord");
            }
        }

        private Visibility mHRECORD_Visible = Visibility.Collapsed;

        public Visibility HRECORD_Visible
        {
            get => mHRECORD_Visible;
            set
            {
                mHRECORD_Visible = value;
                RaisePropertyChanged("HRECORD_Visible");
            }
        }

        private bool mHRECORD_Checked = false;
        public bool HRECORD_Checked
        {
            get => mHRECORD_Checked;
            set
            {
                mHRECORD_Checked = value;
                RaisePropertyChanged("HRECORD_Checked");
            }
        }

        /// <summary>
        /// Starts Collapsed, unlike the three record-related visibilities below. Those have no
        /// initializer and so start Visible.
        /// </summary>
        private Visibility mShowAllowMultipleRecord = Visibility.Collapsed;
        public Visibility ShowAllowMultipleRecord
        {
            get
            {
                return mShowAllowMultipleRecord;
            }
            set
            {
                mShowAllowMultipleRecord = value;
                RaisePropertyChanged("ShowAllowMultipleRecord");
            }
        }

        private Visibility mAllSeparateRecord;
        public Visibility AllSeparateRecord
        {
            get
            {
                return mAllSeparateRecord;
            }
            set
            {
                mAllSeparateRecord = value;
                RaisePropertyChanged("AllSeparateRecord");
            }
        }

        private Visibility mAllAudioSeparateRecord;
        public Visibility AllAudioSeparateRecord
        {
            get
            {
                return mAllAudioSeparateRecord;
            }
            set
            {
                mAllAudioSeparateRecord = value;
                RaisePropertyChanged("AllAudioSeparateRecord");
            }
        }

        private Visibility mShowForceRecord;
        public Visibility ShowForceRecord
        {
            get
            {
                return mShowForceRecord;
            }
            set
            {
                mShowForceRecord = value;
                RaisePropertyChanged("ShowForceRecord");
            }
        }

        /// <summary>
        /// The list starts empty and is filled by the caller. SelectedMuteModeIndex defaults to 0
        /// and is never checked against the list length, so it points to the first entry only once
        /// the list has items.
        /// </summary>
        private ObservableCollection<string> mMuteModeList = new ObservableCollection<string>();
        public ObservableCollection<string> MuteModeList
        {
            get
            {
                return mMuteModeList;
            }
            set
            {
                mMuteModeList = value;
                RaisePropertyChanged("MuteModeList");
            }
        }

        private int mSelectedMuteModeIndex = 0;
        public int SelectedMuteModeIndex
        {
            get => mSelectedMuteModeIndex;
            set
            {
                mSelectedMuteModeIndex = value;
                RaisePropertyChanged("SelectedMuteModeIndex");
            }
        }

        private ObservableCollection<string> mAllowCallModeList = new ObservableCollection<string>();
        public ObservableCollection<string> AllowCallModeList
        {
            get
            {
                return mAllowCallModeList;
            }
            set
            {
                mAllowCallModeList = value;
                RaisePropertyChanged("AllowCallModeList");
            }
        }

        /// <summary>
        /// Same as the mute mode index: 0 by default, no range check, and it depends on
        /// AllowCallModeList being filled in the matching order.
        /// </summary>
        private int mSelectedAllowCallModeIndex = 0;       
        public int SelectedAllowCallModeIndex
        {
            get => mSelectedAllowCallModeIndex;
            set
            {
                mSelectedAllowCallModeIndex = value;
                RaisePropertyChanged("SelectedAllowCallModeIndex");
            }
        }

        /// <summary>
        /// Both buy-room visibilities start as Visible, because they have no initializer.
        /// </summary>
        private Visibility mBuyCloudRoomBtnVisible;
        public Visibility BuyCloudRoomBtnVisible
        {
            get
            {
                return mBuyCloudRoomBtnVisible;
            }
            set
            {
                mBuyCloudRoomBtnVisible = value;
                RaisePropertyChanged("BuyCloudRoomBtnVisible");
            }
        }

        private Visibility mBuyCloudRoomContainerVisible;
        public Visibility BuyCloudRoomContainerVisible
        {
            get
            {
                return mBuyCloudRoomContainerVisible;
            }
            set
            {
                mBuyCloudRoomContainerVisible = value;
                RaisePropertyChanged("BuyCloudRoomContainerVisible");
            }
        }

        private bool mOnHoldIsChecked = false;
        public bool OnHoldIsChecked
        {
            get
            {
                return mOnHoldIsChecked;
            }
            set
            {
                mOnHoldIsChecked = value;
                RaisePropertyChanged("OnHoldIsChecked");
            }
        }
        /// <summary>
        /// Starts true, so this recording option is checked by default. The neighbouring recording
        /// flags start false.
        /// </summary>
        private bool mShowRecordIsChecked = true;
        public bool ShowRecordIsChecked
        {
            get
            {
                return mShowRecordIsChecked;
            }
            set
            {
                mShowRecordIsChecked = value;
                RaisePropertyChanged("ShowRecordIsChecked");
            }
        }
        private bool mOnlyRecordMainIschecked = false;
        public bool OnlyRecordMainIschecked
        {
            get
            {
                return mOnlyRecordMainIschecked;
            }
            set
            {
                mOnlyRecordMainIschecked = value;
                RaisePropertyChanged("OnlyRecordMainIschecked");
            }
        }
        private bool mRecordAddDeviceName = false;
        public bool RecordAddDeviceName
        {
            get
            {
                return mRecordAddDeviceName;
            }
            set
            {
                mRecordAddDeviceName = value;
                RaisePropertyChanged("RecordAddDeviceName");
            }
        }

        private bool mTranscriptionChecked = false;
        public bool TranscriptionChecked
        {
            get
            {
                return mTranscriptionChecked;
            }
            set
            {
                mTranscriptionChecked = value;
                RaisePropertyChanged("TranscriptionChecked");
            }
        }

        /// <summary>
        /// Starts Visible by default, like SubtitleVisibility below. TranscriptionChecked starts
        /// false.
        /// </summary>
        private Visibility mTranscriptionVisible;
        public Visibility TranscriptionVisible
        {
            get
            {
                return mTranscriptionVisible;
            }
            set
            {
                mTranscriptionVisible = value;
                RaisePropertyChanged("TranscriptionVisible");
            }
        }

        private bool mSubTitle;
        public bool SubTitle
        {
            get
            {
                return mSubTitle;
            }
            set
            {
                mSubTitle = value;
                RaisePropertyChanged("SubTitle");
            }
        }

        private Visibility mSubtitleVisibility;
        public Visibility SubtitleVisibility
        {
            get
            {
                return mSubtitleVisibility;
            }
            set
            {
                mSubtitleVisibility = value;
                RaisePropertyChanged("SubtitleVisibility");
            }
        }

        private bool mAllowMultiRecord = false;
        public bool AllowMultiRecord
        {
            get
            {
                return mAllowMultiRecord;
            }
            set
            {
                mAllowMultiRecord = value;
                RaisePropertyChanged("AllowMultiRecord");
            }
        }

        private bool mSeparatelyAudioRecord;
        public bool SeparatelyAudioRecord
        {
            get
            {
                return mSeparatelyAudioRecord;
            }
            set
            {
                mSeparatelyAudioRecord = value;
                // The two separate-recording modes exclude each other. Setting this true calls the
                // SeparatelyRecord setter with false. That setter does not call back, because its
                // value is false, so the recursion stops after one step. SeparatelyRecord's
                // notification is raised before this one. Setting false leaves the other flag
                // alone, so both can be false, but these setters never leave both true.
                if (value)
                {
                    SeparatelyRecord = false;
                }
                RaisePropertyChanged("SeparatelyAudioRecord");

            }
        }

        private bool mSeparatelyRecord;
        public bool SeparatelyRecord
        {
            get
            {
                return mSeparatelyRecord;
            }
            set
            {
                mSeparatelyRecord = value;
                // Mirror of SeparatelyAudioRecord: setting true clears the audio-only mode first,
                // and setting false clears nothing.
                if (value)
                {
                    SeparatelyAudioRecord = false;
                }
                RaisePropertyChanged("SeparatelyRecord");
            }
        }

        /// <summary>
        /// Starts false. ShowForceRecord controls whether the option is shown at all.
        /// </summary>
        private bool mForceRecord;
        public bool ForceRecord
        {
            get
            {
                return mForceRecord;
            }
            set
            {
                mForceRecord = value;
                RaisePropertyChanged("ForceRecord");
            }
        }

        private bool mShowReminder;
        public bool ShowReminder
        {
            get
            {
                return mShowReminder;
            }
            set
            {
                mShowReminder = value;
                RaisePropertyChanged("ShowReminder");
            }
        }

        /// <summary>
        /// The three encryption flags are independent booleans. None of their setters clears the
        /// other two, so any single-choice behaviour has to come from whoever sets them.
        /// </summary>
        private bool mMediaEncryptAesRb;
        /// <summary>
        /// 媒体加密方式AES
        /// </summary>
        public bool MediaEncryptAesRb
        {
            get
            {
                return mMediaEncryptAesRb;
            }
            set
            {
                mMediaEncryptAesRb = value;
                RaisePropertyChanged("MediaEncryptAesRb");
            }
        }
        private bool mMediaEncryptSm4Rb;
        /// <summary>
        /// 媒体加密方式SM4
        /// </summary>
        public bool MediaEncryptSm4Rb
        {
            get
            {
                return mMediaEncryptSm4Rb;
            }
            set
            {
                mMediaEncryptSm4Rb = value;
                RaisePropertyChanged("MediaEncryptSm4Rb");
            }
        }

        private bool mMediaEncryptAutoRb;
        /// <summary>
        /// 媒体加密方式自动选择
        /// </summary>
        public bool MediaEncryptAutoRb
        {
            get
            {
                return mMediaEncryptAutoRb;
            }
            set
            {
                mMediaEncryptAutoRb = value;
                RaisePropertyChanged("MediaEncryptAutoRb");
            }
        }

        /// <summary>
        /// 高级功能（加密，字幕，转录）的显示隐藏
        /// </summary>
        private Visibility mAdvancedFeatureVisibility;
        /// <summary>
        /// Starts Visible, because the backing field has no initializer.
        /// </summary>
        public Visibility AdvancedFeatureVisibility
        {
            get
            {
                return mAdvancedFeatureVisibility;
            }
            set
            {
                mAdvancedFeatureVisibility = value;
                RaisePropertyChanged("AdvancedFeatureVisibility");
            }
        }
        /// <summary>
        /// 口译通道的显示隐藏
        /// </summary>
        private Visibility mInterpretationVisibility;
        /// <summary>
        /// Starts Visible, like the advanced-feature block; InterpretationIschecked starts false.
        /// </summary>
        public Visibility InterpretationVisibility
        {
            get
            {
                return mInterpretationVisibility;
            }
            set
            {
                mInterpretationVisibility = value;
                RaisePropertyChanged("InterpretationVisibility");
            }
        }
        private bool mInterpretationIschecked = false;
        public bool InterpretationIschecked
        {
            get
            {
                return mInterpretationIschecked;
            }
            set
            {
                mInterpretationIschecked = value;
                RaisePropertyChanged("InterpretationIschecked");
            }
        }


        /// <summary>
        /// 水印的显示隐藏
        /// </summary>
        private Visibility mConcealedWatermarkVisibility;
        /// <summary>
        /// Starts Visible by default. Both watermark checkboxes below start unchecked, and nothing
        /// here links them to each other.
        /// </summary>
        public Visibility ConcealedWatermarkVisibility
        {
            get
            {
                return mConcealedWatermarkVisibility;
            }
            set
            {
                mConcealedWatermarkVisibility = value;
                RaisePropertyChanged("ConcealedWatermarkVisibility");
            }
        }
        private bool mApparentWatermarkIsChecked = false;
        public bool ApparentWatermarkIsChecked
        {
            get
            {
                return mApparentWatermarkIsChecked;
            }
            set
            {
                mApparentWatermarkIsChecked = value;
                RaisePropertyChanged("ApparentWatermarkIsChecked");
            }
        }
        private bool mConcealedWatermarkIsChecked = false;
        public bool ConcealedWatermarkIsChecked
        {
            get
            {
                return mConcealedWatermarkIsChecked;
            }
            set
            {
                mConcealedWatermarkIsChecked = value;
                RaisePropertyChanged("ConcealedWatermarkIsChecked");
            }
        }

        /// <summary>
        /// The password error hints start Collapsed, so nothing shows until a check sets them.
        /// </summary>
        private Visibility mCallMeetingPasswdHintVisibility = Visibility.Collapsed;
        public Visibility CallMeetingPasswdHintVisibility
        {
            get
            {
                return mCallMeetingPasswdHintVisibility;
            }
            set
            {
                mCallMeetingPasswdHintVisibility = value;
                RaisePropertyChanged("CallMeetingPasswdHintVisibility");
            }
        }

        private Visibility mHostMeetingPasswordHintVisibility = Visibility.Collapsed;
        public Visibility HostMeetingPasswordHintVisibility
        {
            get => mHostMeetingPasswordHintVisibility;
            set
            {
                mHostMeetingPasswordHintVisibility = value;
                RaisePropertyChanged("HostMeetingPasswordHintVisibility");
            }
        }

        /// <summary>
        /// The host-password error text is looked up from resources once, when the model is
        /// created. It changes only through this setter.
        /// </summary>
        private string mHostMeetingPasswordHintText = Res.GetString("cloudMeetingSetPassError");
        public string HostMeetingPasswordHintText
        {
            get => mHostMeetingPasswordHintText;
            set
            {
                mHostMeetingPasswordHintText = value;
                RaisePropertyChanged("HostMeetingPasswordHintText");
            }
        }
        private bool mShowMeetingNumberIsChecked = false;
        public bool ShowMeetingNumberIsChecked
        {
            get => mShowMeetingNumberIsChecked;
            set
            {
                mShowMeetingNumberIsChecked = value;
                RaisePropertyChanged("ShowMeetingNumberIsChecked");
            }
        }

        /// <summary>
        /// The waiting room and entry before the presenter both start off. They are independent
        /// flags with no coupling in their setters.
        /// </summary>
        private bool mEnableWaitRoom = false;
        public bool EnableWaitRoom
        {
            get => mEnableWaitRoom;
            set
            {
                mEnableWaitRoom = value;
                RaisePropertyChanged("EnableWaitRoom");
            }
        }
        private bool mAllowEnterBeforePresenter = false;
        public bool AllowEnterBeforePresenter
        {
            get => mAllowEnterBeforePresenter;
            set
            {
                mAllowEnterBeforePresenter = value;
                RaisePropertyChanged("AllowEnterBeforePresenter");
            }
        }
    }
}
