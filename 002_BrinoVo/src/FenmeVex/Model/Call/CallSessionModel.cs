/*
 * Holds bindable state for a call screen: visibility flags for grids, titles, the watermark, the
 * record timer and the small or mini windows, timer texts, a screen list, speaker sizing, pending
 * speak requests, and nested translation and face-detection models. Each setter stores the new
 * value and then raises a change notification carrying the property's name as a string, so a bound
 * view re-reads it; PasswordError alone skips the notification when the value is unchanged.
 * Nothing here computes or validates values, so the callers that assign them decide what the view
 * shows.
 */
using System.Collections.ObjectModel;
using System.Windows;
using FenmeVex.View;
using FenmeVex.ViewModel;

namespace FenmeVex.Model.Call
{
    public class CallSessionModel : XyObservableObject
    {
        private Visibility mCallGridVisibility = Visibility.Visible;

        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly; renaming
        /// a property without changing the string leaves bindings showing the old value.
        /// </summary>
        public Visibility CallGridVisibility
        {
            get { return mCallGridVisibility; }

            set
            {
                mCallGridVisibility = value;
                RaisePropertyChanged("CallGridVisibility");
            }
        }

        private Visibility mCallOnlyTitleVisibility;
        private Visibility mDeviceNoVisibility = Visibility.Visible;
        private Visibility mNemoLiveTitleVisibility = Visibility.Collapsed;

        public Visibility CallOnlyTitleVisibility
        {
            get { return mCallOnlyTitleVisibility; }

            set
            {
                mCallOnlyTitleVisibility = value;
                RaisePropertyChanged("CallOnlyTitleVisibility");
            }
        }

        public Visibility DeviceNoVisibility
        {
            get { return mDeviceNoVisibility; }

            set
            {
                mDeviceNoVisibility = value;
                RaisePropertyChanged("DeviceNoVisibility");
            }
        }

        public Visibility NemoLiveTitleVisibility
        {
            get { return mNemoLiveTitleVisibility; }

            set
            {
                mNemoLiveTitleVisibility = value;
                RaisePropertyChanged("NemoLiveTitleVisibility");
            }
        }

        private string mCallTimerTbText;

        public string CallTimerTbText
        {
            get { return mCallTimerTbText; }
            set
            {
                mCallTimerTbText = value;
                RaisePropertyChanged("CallTimerTbText");
            }
        }

        private string mRecordTimerTbText;

        public string RecordTimerTbText
        {
            get { return mRecordTimerTbText; }
            set
            {
                mRecordTimerTbText = value;
                RaisePropertyChanged("RecordTimerTbText");
            }
        }

        private Visibility mWatermarkLogoVisible = Visibility.Collapsed;

        public Visibility WatermarkLogoVisible
        {
            get { return mWatermarkLogoVisible; }

            set
            {
                mWatermarkLogoVisible = value;
                RaisePropertyChanged("WatermarkLogoVisible");
            }
        }

        private Visibility spRecordTimerVisible = Visibility.Collapsed;

        public Visibility SpRecordTimerVisible
        {
            get { return spRecordTimerVisible; }
            set
            {
                spRecordTimerVisible = value;
                RaisePropertyChanged("SpRecordTimerVisible");
            }
        }

        /// <summary>
        /// No initializer, so the record icon starts as Visible, the enum's default, even though
        /// the record timer beside it starts Collapsed.
        /// </summary>
        private Visibility recordIconVisible;

        public Visibility RecordIconVisible
        {
            get { return recordIconVisible; }

            set
            {
                recordIconVisible = value;
                RaisePropertyChanged("RecordIconVisible");
            }
        }

        /// <summary>
        /// Replacing the collection raises ScreenList, while adding or removing items raises the
        /// collection's own CollectionChanged, so bound lists follow either way. Assigning null
        /// leaves ScreenList returning null.
        /// </summary>
        private ObservableCollection<ScreenInfo> mScreenList = new ObservableCollection<ScreenInfo>();

        public ObservableCollection<ScreenInfo> ScreenList
        {
            get { return mScreenList; }
            set
            {
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        private bool mPasswordError = false;

        /// <summary>
        /// 邀请入会失败密码错误时，界面上显示特定背景，并添加一个标志属性，为其添加属性
        /// </summary>
        public bool PasswordError
        {
            get { return mPasswordError; }
            set
            {
                // The equality check means assigning the current value raises no notification,
                // unlike the other setters in this model, which notify on every assignment.
                if (value != mPasswordError)
                {
                    mPasswordError = value;
                    RaisePropertyChanged("PasswordError");
                }
            }
        }

        /// <summary>
        /// Starts as a fixed length of zero pixels, so whatever layout is bound to SpeakerValue
        /// takes no space until a caller assigns a larger GridLength.
        /// </summary>
        private GridLength mSpeakerValue = new GridLength(0);

        public GridLength SpeakerValue
        {
            get { return mSpeakerValue; }

            set
            {
                mSpeakerValue = value;
                RaisePropertyChanged("SpeakerValue");
            }
        }

        private Visibility mSmallWindowVisibility = Visibility.Visible;
        /// <summary>
        /// The notification string matches this property's exact casing, SmallwindowVisibility, not
        /// the field's name.
        /// </summary>
        public Visibility SmallwindowVisibility
        {
            get
            {
                return mSmallWindowVisibility;
            }

            set
            {
                mSmallWindowVisibility = value;
                RaisePropertyChanged("SmallwindowVisibility");
            }
        }

        private Visibility mIsminiWindowsViaibility = Visibility.Collapsed;
        public Visibility MiniBarVisibility
        {
            get
            {
                return mIsminiWindowsViaibility;
            }

            set
            {
                mIsminiWindowsViaibility = value;
                RaisePropertyChanged("MiniBarVisibility");
            }
        }

        /// <summary>
        /// Nested models are created eagerly, so bindings into their members work before any caller
        /// assigns them; replacing one notifies, but changes inside it rely on the nested model's
        /// own notifications.
        /// </summary>
        private TranslateLanguageModel mTransLanguageModel = new TranslateLanguageModel();
        public TranslateLanguageModel TransLanguageModel
        {
            get { return mTransLanguageModel; }
            set
            {
                mTransLanguageModel = value;
                RaisePropertyChanged("TransLanguageModel");
            }
        }

        private TranslatorModel mTranslator = new TranslatorModel();
        public TranslatorModel Translator
        {
            get { return mTranslator; }
            set
            {
                mTranslator = value;
                RaisePropertyChanged("Translator");
            }
        }

        private ObservableCollection<RequestSpeakInfo> mRequestSpeakInfos;
        public ObservableCollection<RequestSpeakInfo> RequestSpeakInfos
        {
            get
            {
                // Created on first read, so this getter never returns null: assigning null makes
                // the next read build a fresh empty collection without raising RequestSpeakInfos.
                return mRequestSpeakInfos ?? (mRequestSpeakInfos = new ObservableCollection<RequestSpeakInfo>());
            }
            set
            {
                mRequestSpeakInfos = value;
                RaisePropertyChanged("RequestSpeakInfos");
            }
        }

        private AiFaceDetectModel mAiFaceDecModel = new AiFaceDetectModel();
        public AiFaceDetectModel AiFaceDecModel
        {
            get { return mAiFaceDecModel; }
            set
            {
                mAiFaceDecModel = value;
                RaisePropertyChanged("AiFaceDecModel");
            }
        }
    }
}
