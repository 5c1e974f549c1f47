using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Utils.Common;

namespace FenmeVex.Model.Call
{
    /// <summary>
    /// A new instance starts with the toolbar collapsed, the mute and close-camera buttons shown,
    /// recording idle with only the start and pause buttons visible, and every hand-raise button
    /// collapsed, so callers only need to change what differs from this starting state.
    /// </summary>
    public class CallToolBarModel : XyObservableObject
    {
        /// <summary>
        /// The whole toolbar stays collapsed until a caller assigns CallToolBarVisibility.
        /// </summary>
        private Visibility mCallToolBarVisibility = Visibility.Collapsed;
        /// <summary>
        /// Field initializers run once per instance, so this caption is looked up through Res at
        /// construction and keeps that text until the SpeakStateName setter assigns another one.
        /// </summary>
        private string mSpeakStateName = Res.GetString("more_request_speak");

        /// <summary>
        /// Only the drop-call button starts visible; the end-live and quit-live buttons start
        /// collapsed and have to be switched on by whoever sets up a live session.
        /// </summary>
        private Visibility mDropCallBtnVisibility = Visibility.Visible;
        private Visibility mEndLiveBtnVisibility = Visibility.Collapsed;

        private Visibility mQuitLiveBtnVisibility = Visibility.Collapsed;

        /// <summary>
        /// Starting state for the microphone pair: the mute button is shown and the unmute button
        /// is hidden, so callers that change one must also set the other.
        /// </summary>
        private Visibility muteMicVisible = Visibility.Visible;
        private Visibility unMuteVisible = Visibility.Collapsed;
        /// <summary>
        /// The hand-raise buttons (up, down, end speaker, disabled) all start collapsed, so none
        /// appears until a caller assigns one of them.
        /// </summary>
        private Visibility handsUpBtnVisible = Visibility.Collapsed;
        private Visibility handsDownBtnVisible = Visibility.Collapsed;
        private Visibility endSpeakerBtnVisible = Visibility.Collapsed;
        private Visibility handsUpDisableBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Camera trio: close is shown, open and the disabled variant are hidden; like the
        /// microphone pair, each field changes only through its own setter.
        /// </summary>
        private Visibility closeCameraVisible = Visibility.Visible;
        private Visibility openCameraVisible = Visibility.Collapsed;
        private Visibility mDisableCameraVisible = Visibility.Collapsed;

        private Visibility mCloseVolumeBtnVisible = Visibility.Collapsed;
        private Visibility mOpenVolumeBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Starting volume for the slider; because the initializer bypasses the VolumeValue setter,
        /// this 80 is not sent to AudioService until something assigns VolumeValue.
        /// </summary>
        private double mVolumeValue = 80;

        /// <summary>
        /// Recording buttons start with only start visible; the forbidden and stop variants stay
        /// hidden until recording state is pushed in.
        /// </summary>
        private Visibility startRecordBtnVisible = Visibility.Visible;
        private Visibility startRecordForbiddenBtnVisible = Visibility.Collapsed;

        private Visibility stopRecordBtnVisible = Visibility.Collapsed;
        private Visibility stopRecordForbiddenBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Bound to the open state of the recording menu; the view and code can both write it.
        /// </summary>
        private bool mIsRecordMenuOpen = false;

        /// <summary>
        /// Pause is shown and resume hidden while recording runs unpaused; callers swap the two
        /// when the pause state changes.
        /// </summary>
        private Visibility pauseRecordBtnVisibility = Visibility.Visible;
        private Visibility resumeRecordBtnVisibility = Visibility.Collapsed;
        private Visibility switchLayoutModeBtnVisible = Visibility.Visible;
        private Visibility switchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Share button pair: the normal one is shown and the forbidden one hidden by default.
        /// </summary>
        private Visibility contentNormalBtnVisible = Visibility.Visible;
        private Visibility contentForbiddenBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Localized caption of the host button, resolved once here and changed later through
        /// HostBtnTxt.
        /// </summary>
        private string mHostBtnTxt = Res.GetString("CtlParticipatefBtnTxt");

        private Visibility meetingMgrBtnVisible = Visibility.Visible;
        /// <summary>
        /// Null until the participant count is assigned, so a binding to MeetingPeopleNumber shows
        /// nothing before then.
        /// </summary>
        private string mMeetingPeopleNumber = null;
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;

        /// <summary>
        /// Full-screen pair: the enter button is shown and the quit button hidden while the window
        /// is not full screen.
        /// </summary>
        private Visibility mFullScreenBtnVisibility = Visibility.Visible;
        private Visibility mQuitFullScreenBtnVisibility = Visibility.Collapsed;
        private bool mIsCancelQuitFullBtn = false;

        private bool mIsSharePopupOpen = false;

        /// <summary>
        /// Chat area starts visible and enabled with a zero unread count; the three popup flags
        /// below start open.
        /// </summary>
        private Visibility gridChatVisibility = Visibility.Visible;
        private Visibility mGridMsgCountVisible = Visibility.Visible;
        private bool mbtnChatIsEnable = true;
        /// <summary>
        /// Unread chat counter behind MsgCount; nothing here limits its range, so any int the
        /// caller sets is stored.
        /// </summary>
        private int msgCount = 0;
        private Visibility mCanvasMsgCountLVisible = Visibility.Collapsed;
        private Visibility mPathMsgCountMaxVisible = Visibility.Collapsed;
        private Visibility mBtnMsgCountHVisible = Visibility.Collapsed;
        private bool mPopMsgCountOpen = true;
        private bool mPopMsgCountStayopen = true;
        private bool mPopChatMsgOpen = true;

        /// <summary>
        /// Open flags of the various more-menus, all closed at start.
        /// </summary>
        private bool mIsMorePopupOpen = false;
        private bool mIsToolBarUcMorePopupOpen = false;
        /// <summary>
        /// Chat draft text and the receiver and sender names start as empty strings rather than
        /// null, so string operations on them need no null check at first.
        /// </summary>
        private string content = "";
        /// <summary>
        /// The chat window state starts hidden and in normal size until a caller changes
        /// MeetChatWinVisibility or MeetChatWinWindowState.
        /// </summary>
        private Visibility meetChatWinVisibility = Visibility.Hidden;
        private WindowState meetChatWinWindowState = WindowState.Normal;
        private string receiver = "";
        private string sender = "";

        private bool mIsCallWinMorePopupOpen = false;

        /// <summary>
        /// The request-to-speak function starts collapsed, with its request button shown and its
        /// cancel button hidden inside it.
        /// </summary>
        private Visibility requestSpeakFunVisible = Visibility.Collapsed;
        private Visibility mRequestSpeakBtnVisible = Visibility.Visible;
        private Visibility mCancelSpeakBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Read from FaceDetectService once at construction; a later change of ShowFaceDetect is
        /// not seen here unless BtnFaceDetectVisible is assigned again.
        /// </summary>
        private Visibility mBtnFaceDetectVisible = FaceDetectService.GetService().ShowFaceDetect ? Visibility.Visible : Visibility.Collapsed;
        private Visibility mInviteCallUrlVisible = Visibility.Collapsed;

        /// <summary>
        /// Translator, far-end camera control and receive-annotation flags all start false.
        /// </summary>
        private bool mIsTranslatorBtnEnable = false;
        private bool mCanTranslate = false;
        private bool mIsFeccEnable = false;
        private bool mIsRecvAnnoEnable = false;

        /// <summary>
        /// Caption of the stop or end share button; null until StopOrEndShare is assigned.
        /// </summary>
        private string stopshare = null;

        /// <summary>
        /// Public field behind AppList; assigning this field directly skips the AppList change
        /// notification, while adding or removing items on the collection notifies through
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<AppInfoManagedWrapped> appList = new ObservableCollection<AppInfoManagedWrapped>();

        /// <summary>
        /// Border brush of the content-send area, built from a color string by Res at construction.
        /// </summary>
        private Brush contentSendBorderBrush = Res.ToBrush("#00ffffff");
        private Visibility contentOnlyShareBtnVisible = Visibility.Collapsed;
        private Visibility contentStopShareBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Toolbar title is null until ToolBarTitle is set; the share tip background brush is built
        /// once from a color string.
        /// </summary>
        private string mToolBarTitle = null;
        private Brush mShareWindowTipBg = Res.ToBrush("#2394dc");

        public Visibility CallToolBarVisibility
        {
            get
            {
                return mCallToolBarVisibility;
            }
            set
            {
                mCallToolBarVisibility = value;
                // The string passed to RaisePropertyChanged must match the property name exactly,
                // otherwise bindings on CallToolBarVisibility will not refresh; the same holds for
                // every setter below.
                RaisePropertyChanged("CallToolBarVisibility");
            }
        }

        public string SpeakStateName
        {
            get
            {
                return mSpeakStateName;
            }
            set
            {
                mSpeakStateName = value;
                // Notifies even when the same caption is assigned again, since there is no
                // equality check.
                RaisePropertyChanged("SpeakStateName");
            }
        }

        public Visibility DropCallBtnVisibility
        {
            get
            {
                return mDropCallBtnVisibility;
            }
            set
            {
                // Drop-call, end-live and quit-live visibilities are independent; the caller picks
                // which of them to show for the current call type.
                mDropCallBtnVisibility = value;
                RaisePropertyChanged("DropCallBtnVisibility");
            }
        }

        public Visibility EndLiveBtnVisibility
        {
            get
            {
                return mEndLiveBtnVisibility;
            }
            set
            {
                mEndLiveBtnVisibility = value;
                RaisePropertyChanged("EndLiveBtnVisibility");
            }
        }

        public Visibility QuitLiveBtnVisibility
        {
            get
            {
                return mQuitLiveBtnVisibility;
            }
            set
            {
                mQuitLiveBtnVisibility = value;
                RaisePropertyChanged("QuitLiveBtnVisibility");
            }
        }



        public Visibility MuteMicVisible
        {
            get
            {
                return muteMicVisible;
            }
            set
            {
                // Assigning this does not hide UnMuteVisible; the caller flips both so exactly one
                // microphone button shows.
                muteMicVisible = value;
                RaisePropertyChanged("MuteMicVisible");
            }
        }

        public Visibility UnMuteVisible
        {
            get
            {
                return unMuteVisible;
            }
            set
            {
                unMuteVisible = value;
                RaisePropertyChanged("UnMuteVisible");
            }
        }

        public Visibility HandsUpBtnVisible
        {
            get
            {
                return handsUpBtnVisible;
            }
            set
            {
                // The four hand-raise visibilities are set one by one by callers; nothing here
                // keeps them consistent with each other.
                handsUpBtnVisible = value;
                RaisePropertyChanged("HandsUpBtnVisible");
            }
        }

        public Visibility HandsDownBtnVisible
        {
            get
            {
                return handsDownBtnVisible;
            }
            set
            {
                handsDownBtnVisible = value;
                RaisePropertyChanged("HandsDownBtnVisible");
            }
        }

        public Visibility EndSpeakerBtnVisible
        {
            get
            {
                return endSpeakerBtnVisible;
            }
            set
            {
                endSpeakerBtnVisible = value;
                RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }

        public Visibility HandsUpDisableBtnVisible
        {
            get
            {
                return handsUpDisableBtnVisible;
            }
            set
            {
                handsUpDisableBtnVisible = value;

                RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }

        public Visibility CloseCameraVisible
        {
            get
            {
                return closeCameraVisible;
            }
            set
            {
                // Camera visibility setters only change display; the actual camera switch happens
                // in whoever handles OpenCameraEvent or CloseCameraEvent.
                closeCameraVisible = value;
                RaisePropertyChanged("CloseCameraVisible");
            }
        }

        public Visibility OpenCameraVisible
        {
            get
            {
                return openCameraVisible;
            }
            set
            {
                openCameraVisible = value;
                RaisePropertyChanged("OpenCameraVisible");
            }
        }

        public Visibility DisableCameraVisible
        {
            get
            {
                return mDisableCameraVisible;
            }
            set
            {
                mDisableCameraVisible = value;
                RaisePropertyChanged("DisableCameraVisible");
            }
        }

        public Visibility CloseVolumeBtnVisible
        {
            get
            {
                return Visibility.Collapsed;
            }
            set
            {
                mCloseVolumeBtnVisible = value;
                RaisePropertyChanged("CloseVolumeBtnVisible");
            }
        }

        public Visibility OpenVolumeBtnVisible
        {
            get
            {
                return Visibility.Collapsed;
            }
            set
            {
                mOpenVolumeBtnVisible = value;
                RaisePropertyChanged("OpenVolumeBtnVisible");
            }
        }

        public double VolumeValue
        {
            get
            {
                return mVolumeValue;
            }
            set
            {
                // The raw value is stored first so the checks and the volume call below read the
                // new level.
                mVolumeValue = value;
                // Exact comparison with 0: only a slider at zero takes the mute branch, so a small
                // value such as 0.4 unmutes and then sends (int)0.4, which is 0, as the speaker
                // volume.
                if (mVolumeValue == 0)
                {
                    // Zero volume shows the open-volume button, mutes the speaker through
                    // AudioService, and leaves MainViewModel holding its last nonzero volume.
                    CloseVolumeBtnVisible = Visibility.Collapsed;
                    OpenVolumeBtnVisible = Visibility.Visible;
                    AudioService.GetService().SetSpeakerMute(true);
                }
                else
                {
                    CloseVolumeBtnVisible = Visibility.Visible;
                    OpenVolumeBtnVisible = Visibility.Collapsed;
                    AudioService.GetService().SetSpeakerMute(false);
                    // Only nonzero volumes are copied to MainViewModel; for example 35.7 unmutes
                    // the speaker, stores 35.7 there, and then sends 35 below.
                    MainViewModel.GetInstance().VolumeValue = value;
                }

                // The cast truncates toward zero, so the speaker receives whole numbers, such as
                // 80 for 80.9; this runs in both branches after mute or unmute has been applied.
                AudioService.GetService().SetSpeakerVolume((int)mVolumeValue);

                // Raised last, so listeners reacting to VolumeValue see the button visibilities
                // and the service state already updated.
                RaisePropertyChanged("VolumeValue");
            }
        }

        public Visibility StartRecordBtnVisible
        {
            get
            {
                return startRecordBtnVisible;
            }
            set
            {
                startRecordBtnVisible = value;
                RaisePropertyChanged("StartRecordBtnVisible");
            }
        }

        public Visibility StartRecordForbiddenBtnVisible
        {
            get
            {
                return startRecordForbiddenBtnVisible;
            }
            set
            {
                startRecordForbiddenBtnVisible = Visibility.Collapsed;
                RaisePropertyChanged("StartRecordForbiddenBtnVisible");
            }
        }

        public Visibility StopRecordBtnVisible
        {
            get
            {
                return stopRecordBtnVisible;
            }
            set
            {
                stopRecordBtnVisible = value;
                RaisePropertyChanged("StopRecordBtnVisible");
            }
        }

        public Visibility StopRecordForbiddenBtnVisible
        {
            get
            {
                return stopRecordForbiddenBtnVisible;
            }
            set
            {
                // Stop-record visibility pairs are assigned from outside along with the
                // start-record pair when recording starts or stops.
                stopRecordForbiddenBtnVisible = value;
                RaisePropertyChanged("StopRecordForbiddenBtnVisible");
            }
        }

        public bool IsRecordMenuOpen
        {
            get
            {
                return mIsRecordMenuOpen;
            }
            set
            {
                // Two-way state of the recording menu; writing false from code closes it if the
                // view binds its open state here.
                mIsRecordMenuOpen = value;
                RaisePropertyChanged("IsRecordMenuOpen");
            }
        }

        public Visibility PauseRecordBtnVisibility
        {
            get
            {
                return pauseRecordBtnVisibility;
            }
            set
            {
                pauseRecordBtnVisibility = value;
                RaisePropertyChanged("PauseRecordBtnVisibility");
            }
        }

        public Visibility ResumeRecordBtnVisibility
        {
            get
            {
                return resumeRecordBtnVisibility;
            }
            set
            {
                resumeRecordBtnVisibility = value;
                RaisePropertyChanged("ResumeRecordBtnVisibility");
            }
        }

        public Visibility SwitchLayoutModeBtnVisible
        {
            get
            {
                return switchLayoutModeBtnVisible;
            }
            set
            {
                switchLayoutModeBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeBtnVisible");
            }
        }

        public Visibility SwitchLayoutModeForbiddenBtnVisible
        {
            get
            {
                return switchLayoutModeForbiddenBtnVisible;
            }
            set
            {
                switchLayoutModeForbiddenBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeForbiddenBtnVisible");
            }
        }

        public Visibility ContentNormalBtnVisible
        {
            get
            {
                return contentNormalBtnVisible;
            }
            set
            {
                contentNormalBtnVisible = value;
                RaisePropertyChanged("ContentNormalBtnVisible");
            }
        }

        public Visibility ContentForbiddenBtnVisible
        {
            get
            {
                return contentForbiddenBtnVisible;
            }
            set
            {
                contentForbiddenBtnVisible = value;
                RaisePropertyChanged("ContentForbiddenBtnVisible");
            }
        }

        public string HostBtnTxt
        {
            get
            {
                return mHostBtnTxt;
            }
            set
            {
                // String != compares content, so reassigning the same caption raises no
                // notification; this is the only setter in the class that skips an unchanged
                // value.
                if (value != mHostBtnTxt)
                {
                    mHostBtnTxt = value;
                    RaisePropertyChanged("HostBtnTxt");
                }
            }
        }

        public Visibility MeetingMgrBtnVisible
        {
            get
            {
                return meetingMgrBtnVisible;
            }
            set
            {
                meetingMgrBtnVisible = value;
                RaisePropertyChanged("MeetingMgrBtnVisible");
            }
        }

        public string MeetingPeopleNumber
        {
            get
            {
                return mMeetingPeopleNumber;
            }
            set
            {
                // Stored as text, not as a number, so callers format the count before assigning
                // it.
                mMeetingPeopleNumber = value;
                RaisePropertyChanged("MeetingPeopleNumber");
            }
        }

        public Visibility MeetingMgrForbiddenBtn
        {
            get
            {
                return meetingMgrForbiddenBtn;
            }
            set
            {
                meetingMgrForbiddenBtn = value;
                RaisePropertyChanged("MeetingMgrForbiddenBtn");
            }
        }

        public Visibility FullScreenBtnVisibility
        {
            get
            {
                return mFullScreenBtnVisibility;
            }
            set
            {
                mFullScreenBtnVisibility = value;
                RaisePropertyChanged("FullScreenBtnVisibility");
            }
        }

        public Visibility QuitFullScreenBtnVisibility
        {
            get
            {
                return mQuitFullScreenBtnVisibility;
            }
            set
            {
                mQuitFullScreenBtnVisibility = value;
                RaisePropertyChanged("QuitFullScreenBtnVisibility");
            }
        }

        public bool IsCancelQuitFullBtn
        {
            get
            {
                return mIsCancelQuitFullBtn;
            }
            set
            {
                // Plain flag raised like the others; it is stored and notified only, nothing else
                // in this class reads it.
                mIsCancelQuitFullBtn = value;
                RaisePropertyChanged("IsCancelQuitFullBtn");
            }
        }

        public bool IsSharePopupOpen
        {
            get
            {
                return mIsSharePopupOpen;
            }
            set
            {
                // The share popup open flag is usually closed from code once a share option is
                // chosen; the setter always notifies.
                mIsSharePopupOpen = value;
                RaisePropertyChanged("IsSharePopupOpen");
            }
        }

        public Visibility GridChatVisibility
        {
            get
            {
                return gridChatVisibility;
            }
            set
            {
                gridChatVisibility = value;
                RaisePropertyChanged("GridChatVisibility");
            }
        }

        public bool BtnChatIsEnable
        {
            get
            {
                return mbtnChatIsEnable;
            }
            set
            {
                // Enables or disables the chat button without changing GridChatVisibility.
                mbtnChatIsEnable = value;
                RaisePropertyChanged("BtnChatIsEnable");
            }
        }

        public Visibility GridMsgCountVisible
        {
            get
            {
                return mGridMsgCountVisible;
            }
            set
            {
                mGridMsgCountVisible = value;
                RaisePropertyChanged("GridMsgCountVisible");
            }
        }

        public int MsgCount
        {
            get
            {
                return msgCount;
            }
            set
            {
                // No bounds check: negative or very large counts are stored as given, and the
                // count badge visibilities below are separate properties the caller must set to
                // match.
                msgCount = value;
                RaisePropertyChanged("MsgCount");
            }
        }

        public Visibility CanvasMsgCountLVisible
        {
            get
            {
                return mCanvasMsgCountLVisible;
            }
            set
            {
                // The count badge visibilities are independent flags; choosing which badge fits
                // the current count happens outside this class.
                mCanvasMsgCountLVisible = value;
                RaisePropertyChanged("CanvasMsgCountLVisible");
            }
        }

        public Visibility PathMsgCountMaxVisible
        {
            get
            {
                return mPathMsgCountMaxVisible;
            }
            set
            {
                mPathMsgCountMaxVisible = value;
                RaisePropertyChanged("PathMsgCountMaxVisible");
            }
        }

        public Visibility BtnMsgCountHVisible
        {
            get
            {
                return mBtnMsgCountHVisible;
            }
            set
            {
                mBtnMsgCountHVisible = value;
                RaisePropertyChanged("BtnMsgCountHVisible");
            }
        }

        public bool PopMsgCountOpen
        {
            get
            {
                return mPopMsgCountOpen;
            }
            set
            {
                // The two message-count popup flags and the chat-message popup flag all start true
                // and are changed separately.
                mPopMsgCountOpen = value;
                RaisePropertyChanged("PopMsgCountOpen");
            }
        }

        public bool PopMsgCountStayopen
        {
            get
            {
                return mPopMsgCountStayopen;
            }
            set
            {
                mPopMsgCountStayopen = value;
                RaisePropertyChanged("PopMsgCountStayopen");
            }
        }

        public bool PopChatMsgOpen
        {
            get
            {
                return mPopChatMsgOpen;
            }
            set
            {
                mPopChatMsgOpen = value;
                RaisePropertyChanged("PopChatMsgOpen");
            }
        }

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                // Holds the chat text being composed or shown; the setter accepts null as well as
                // text.
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        public Visibility MeetChatWinVisibility
        {
            get
            {
                return meetChatWinVisibility;
            }
            set
            {
                // Visibility and window state of the meeting chat window are stored separately so
                // one can change without the other.
                meetChatWinVisibility = value;
                RaisePropertyChanged("MeetChatWinVisibility");
            }
        }

        public WindowState MeetChatWinWindowState
        {
            get
            {
                return meetChatWinWindowState;
            }
            set
            {
                meetChatWinWindowState = value;
                RaisePropertyChanged("MeetChatWinWindowState");
            }
        }

        public string Receiver
        {
            get
            {
                return receiver;
            }
            set
            {
                // Receiver and Sender are plain strings with no validation; empty string is the
                // initial value.
                receiver = value;
                RaisePropertyChanged("Receiver");
            }
        }

        public string Sender
        {
            get
            {
                return sender;
            }
            set
            {
                sender = value;
                RaisePropertyChanged("Sender");
            }
        }

        public bool IsMorePopupOpen
        {
            get
            {
                return mIsMorePopupOpen;
            }
            set
            {
                // Three separate open flags for more-menus; opening one does not close the others.
                mIsMorePopupOpen = value;
                RaisePropertyChanged("IsMorePopupOpen");
            }
        }

        public bool IsToolBarUcMorePopupOpen
        {
            get
            {
                return mIsToolBarUcMorePopupOpen;
            }
            set
            {
                mIsToolBarUcMorePopupOpen = value;
                RaisePropertyChanged("IsToolBarUcMorePopupOpen");
            }
        }

        public bool IsCallWinMorePopupOpen
        {
            get
            {
                return mIsCallWinMorePopupOpen;
            }
            set
            {
                mIsCallWinMorePopupOpen = value;
                RaisePropertyChanged("IsCallWinMorePopupOpen");
            }
        }

        public Visibility RequestSpeakFunVisible
        {
            get
            {
                return requestSpeakFunVisible;
            }
            set
            {
                // Shows or hides the request-to-speak group; the request and cancel buttons inside
                // it are switched through their own properties.
                requestSpeakFunVisible = value;
                RaisePropertyChanged("RequestSpeakFunVisible");
            }
        }

        public Visibility RequestSpeakBtnVisible
        {
            get
            {
                return mRequestSpeakBtnVisible;
            }
            set
            {
                mRequestSpeakBtnVisible = value;
                RaisePropertyChanged("RequestSpeakBtnVisible");
            }
        }

        public Visibility CancelSpeakBtnVisible
        {
            get
            {
                return mCancelSpeakBtnVisible;
            }
            set
            {
                mCancelSpeakBtnVisible = value;
                RaisePropertyChanged("CancelSpeakBtnVisible");
            }
        }

        public Visibility BtnFaceDetectVisible
        {
            get
            {
                return mBtnFaceDetectVisible;
            }
            set
            {
                // Reassigning this replaces the value read from FaceDetectService at construction.
                mBtnFaceDetectVisible = value;
                RaisePropertyChanged("BtnFaceDetectVisible");
            }
        }

        public Visibility InviteCallUrlVisible
        {
            get
            {
                return Visibility.Collapsed;
            }
            set
            {
                // The incoming value is stored first and then forced to Collapsed when the
                // customization key equals one of the listed keys; the comparison is an exact,
                // case-sensitive string match.
                mInviteCallUrlVisible = value;
                // Calling Equals on VersionUtil.CustomerizedKey requires that key to be non-null
                // when this setter runs.
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mInviteCallUrlVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("Welratix") ||
                    VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mInviteCallUrlVisible = Visibility.Collapsed;
                }

                RaisePropertyChanged("InviteCallUrlVisible");
            }
        }

        public bool IsTranslatorBtnEnable
        {
            get
            {
                return mIsTranslatorBtnEnable;
            }
            set
            {
                // Translator, far-end camera control and annotation-receive flags are plain bools
                // the view binds to for enabling controls.
                mIsTranslatorBtnEnable = value;
                RaisePropertyChanged("IsTranslatorBtnEnable");
            }
        }
        public bool CanTranslate
        {
            get
            {
                return mCanTranslate;
            }
            set
            {
                mCanTranslate = value;
                RaisePropertyChanged("CanTranslate");
            }
        }

        public bool IsFeccEnable
        {
            get
            {
                return mIsFeccEnable;
            }
            set
            {
                mIsFeccEnable = value;
                RaisePropertyChanged("IsFeccEnable");
            }
        }

        public bool IsRecvAnnoEnable
        {
            get
            {
                return mIsRecvAnnoEnable;
            }
            set
            {
                mIsRecvAnnoEnable = value;
                RaisePropertyChanged("IsRecvAnnoEnable");
            }
        }

        public string StopOrEndShare
        {
            get
            {
                return stopshare;
            }
            set
            {
                // Caption of the stop-share button; null until a caller assigns it.
                stopshare = value;
                RaisePropertyChanged("StopOrEndShare");
            }
        }

        /// <summary>
        /// The command is built on first read and cached, so every binding shares one RelayCommand;
        /// with no subscriber the null-conditional call makes a click do nothing.
        /// </summary>
        public event Action StopShareEvent;
        private ICommand mStopShareCommand;
        /// <summary>
        /// A RelayCommand built without a canExecute delegate can always execute, so the button
        /// stays enabled; visibility properties decide whether it is reachable.
        /// </summary>
        public ICommand StopShareCommand => mStopShareCommand ?? (mStopShareCommand = new RelayCommand(StopShareExecute));

        private void StopShareExecute()
        {
            StopShareEvent?.Invoke();
        }

        public event Action DropCallEvent;
        private ICommand mDropCallCommand;
        /// <summary>
        /// Dropping the call is left entirely to the DropCallEvent subscriber; this model changes
        /// no state on click.
        /// </summary>
        public ICommand DropCallCommand => mDropCallCommand ?? (mDropCallCommand = new RelayCommand(DropCallExecute));

        private void DropCallExecute()
        {
            DropCallEvent?.Invoke();
        }

        public event Action OpenMeetingMgrEvent;
        private ICommand mOpenMeetingMgrCommand;
        public ICommand OpenMeetingMgrCommand => mOpenMeetingMgrCommand ?? (mOpenMeetingMgrCommand = new RelayCommand(OpenMeetingMgrExecute));

        private void OpenMeetingMgrExecute()
        {
            OpenMeetingMgrEvent?.Invoke();
        }

        public event Action PrepareShareContentEvent;
        private ICommand mPrepareShareContentCommand;
        /// <summary>
        /// Preparing a share only raises PrepareShareContentEvent; opening the share popup or
        /// filling AppList is up to the subscriber.
        /// </summary>
        public ICommand PrepareShareContentCommand => mPrepareShareContentCommand ?? (mPrepareShareContentCommand = new RelayCommand(PrepareShareContentExecute));

        private void PrepareShareContentExecute()
        {
            PrepareShareContentEvent?.Invoke();
        }

        public event Action StartRecordEvent;
        private ICommand mStartRecordCommand;
        /// <summary>
        /// The recording commands (start, pause, resume, stop) only raise events; the subscriber is
        /// expected to update the record button visibilities afterwards.
        /// </summary>
        public ICommand StartRecordCommand => mStartRecordCommand ?? (mStartRecordCommand = new RelayCommand(StartRecordExecute));

        private void StartRecordExecute()
        {
            StartRecordEvent?.Invoke();
        }

        public event Action PauseRecordCommandEvent;
        private ICommand mPauseRecordCommand;
        public ICommand PauseRecordCommand => mPauseRecordCommand ?? (mPauseRecordCommand = new RelayCommand(PauseRecordExecute));

        private void PauseRecordExecute()
        {
            PauseRecordCommandEvent?.Invoke();
        }

        public event Action ResumeRecordEvent;
        private ICommand mResumeRecordCommand;
        public ICommand ResumeRecordCommand => mResumeRecordCommand ?? (mResumeRecordCommand = new RelayCommand(ResumeRecordExecute));

        private void ResumeRecordExecute()
        {
            ResumeRecordEvent?.Invoke();
        }

        public event Action StopRecordEvent;
        private ICommand mStopRecordCommand;
        public ICommand StopRecordCommand => mStopRecordCommand ?? (mStopRecordCommand = new RelayCommand(StopRecordExecute));

        private void StopRecordExecute()
        {
            StopRecordEvent?.Invoke();
        }

        public event Action CloseVolumeEvent;
        private ICommand mCloseVolumeCommand;
        /// <summary>
        /// The volume commands raise events only and do not change VolumeValue; a subscriber that
        /// wants muting must assign VolumeValue or call the audio service itself.
        /// </summary>
        public ICommand CloseVolumeCommand => mCloseVolumeCommand ?? (mCloseVolumeCommand = new RelayCommand(CloseVolumeExecute));

        private void CloseVolumeExecute()
        {
            CloseVolumeEvent?.Invoke();
        }

        public event Action OpenVolumeEvent;
        private ICommand mOpenVolumeCommand;
        public ICommand OpenVolumeCommand => mOpenVolumeCommand ?? (mOpenVolumeCommand = new RelayCommand(OpenVolumeExecute));

        private void OpenVolumeExecute()
        {
            OpenVolumeEvent?.Invoke();
        }

        public event Action OpenCameraEvent;
        private ICommand mOpenCameraCommand;
        /// <summary>
        /// Camera commands raise events only; the subscriber updates CloseCameraVisible and
        /// OpenCameraVisible to match the result.
        /// </summary>
        public ICommand OpenCameraCommand => mOpenCameraCommand ?? (mOpenCameraCommand = new RelayCommand(OpenCameraExecute));

        private void OpenCameraExecute()
        {
            OpenCameraEvent?.Invoke();
        }

        public event Action CloseCameraEvent;
        private ICommand mCloseCameraCommand;
        public ICommand CloseCameraCommand => mCloseCameraCommand ?? (mCloseCameraCommand = new RelayCommand(CloseCameraExecute));

        private void CloseCameraExecute()
        {
            CloseCameraEvent?.Invoke();
        }

        public event Action MuteMicEvent;
        private ICommand mMuteMicCommand;
        /// <summary>
        /// Mute and unmute are separate commands with separate events, matching the two microphone
        /// buttons.
        /// </summary>
        public ICommand MuteMicCommand => mMuteMicCommand ?? (mMuteMicCommand = new RelayCommand(MuteMicExecute));

        public event Action UnMuteMicEvent;
        private ICommand mUnMuteMicCommand;
        public ICommand UnMuteMicCommand => mUnMuteMicCommand ?? (mUnMuteMicCommand = new RelayCommand(UnMuteMicExecute));


        private void MuteMicExecute()
        {
            MuteMicEvent?.Invoke();
        }

        private void UnMuteMicExecute()
        {
            UnMuteMicEvent?.Invoke();
        }

        public event Action HandsUpEvent;
        private ICommand mHandsUpCommand;
        public ICommand HandsUpCommand => mHandsUpCommand ?? (mHandsUpCommand = new RelayCommand(HandsUpExecute));

        /// <summary>
        /// HandsDownEvent carries a bool; clicking the hands-down button always passes true.
        /// </summary>
        public event Action<bool> HandsDownEvent;
        private ICommand mHandsDownCommand;
        public ICommand HandsDownCommand => mHandsDownCommand ?? (mHandsDownCommand = new RelayCommand(HandsDownExecute));

        private void HandsDownExecute()
        {
            HandsDownEvent?.Invoke(true);
        }

        private void HandsUpExecute()
        {
            HandsUpEvent?.Invoke();
        }

        public event Action EndSpeakEvent;
        private ICommand mEndSpeakCommand;
        /// <summary>
        /// Ending a speaker only raises EndSpeakEvent; the hand-raise visibilities are left to the
        /// subscriber.
        /// </summary>
        public ICommand EndSpeakCommand => mEndSpeakCommand ?? (mEndSpeakCommand = new RelayCommand(EndSpeakExecute));

        private void EndSpeakExecute()
        {
            EndSpeakEvent?.Invoke();
        }

        public event Action OpenSettingWinEvent;
        private ICommand mOpenSettingWinCmd;
        public ICommand OpenSettingWinCmd => mOpenSettingWinCmd ?? (mOpenSettingWinCmd = new RelayCommand(OpenSettingWinExecute));

        private void OpenSettingWinExecute()
        {
            OpenSettingWinEvent?.Invoke();
        }

        public event Action OpenBoardEvent;
        private ICommand mOpenBoardCmd;
        /// <summary>
        /// The board and chat-window commands use inline lambdas but behave like the others:
        /// created once, then raise their event if anyone subscribed.
        /// </summary>
        public ICommand OpenBoardCmd => mOpenBoardCmd ?? (mOpenBoardCmd = new RelayCommand(() => { OpenBoardEvent?.Invoke(); }));

        public event Action OpenMeetChatWinEvent;
        private ICommand mOpenMeetChatWinCmd;
        public ICommand OpenMeetChatWinCmd => mOpenMeetChatWinCmd ?? (mOpenMeetChatWinCmd = new RelayCommand(() => { OpenMeetChatWinEvent?.Invoke(); }));

        public event Action<bool> AnotationStartEvent;
        private ICommand mAnotationStartCmd;
        public ICommand AnotationStartCmd
        {
            get
            {
                // Built lazily on first read and kept for later reads, like the other commands.
                if(mAnotationStartCmd == null)
                {
                    mAnotationStartCmd = new RelayCommand<bool>((bool clear) => {
                        // Always raises AnotationStartEvent with true.
                        AnotationStartEvent?.Invoke(true);
                    });
                }
                return mAnotationStartCmd;
            }
        }

        /// <summary>
        /// A public delegate field, not an event: assigning it with = replaces any earlier handler,
        /// so subscribers should combine with += to keep each other.
        /// </summary>
        public Action PauseShareContentEvent;
        /// <summary>
        /// Pause border starts visible and resume border collapsed; callers swap them when sharing
        /// is paused or resumed.
        /// </summary>
        private Visibility pauseBorderVisibility = Visibility.Visible;
        public Visibility PauseBorderVisibility
        {
            get
            {
                return pauseBorderVisibility;
            }
            set
            {
                pauseBorderVisibility = value;
                RaisePropertyChanged("PauseBorderVisibility");
            }
        }
        private Visibility resumeBorderVisibility = Visibility.Collapsed;
        public Visibility ResumeBorderVisibility
        {
            get
            {
                return resumeBorderVisibility;
            }
            set
            {
                resumeBorderVisibility = value;
                RaisePropertyChanged("ResumeBorderVisibility");
            }
        }
        /// <summary>
        /// Localized pause caption resolved at construction; callers can swap it through
        /// PauseBtnContent.
        /// </summary>
        private string pauseBtnContent = Res.GetString("sharePause");
        public string PauseBtnContent
        {
            get
            {
                return pauseBtnContent;
            }
            set
            {
                pauseBtnContent = value;
                RaisePropertyChanged("PauseBtnContent");
            }
        }

        private ICommand pauseShareContentCmd;
        public ICommand PauseShareContentCmd
        {
            get
            {
                // Cached on first read; clicking invokes PauseShareContentEvent if a handler is
                // assigned and otherwise does nothing.
                return pauseShareContentCmd ?? (pauseShareContentCmd = new RelayCommand(() => { PauseShareContentEvent?.Invoke(); }));
            }
        }

        /// <summary>
        /// Same delegate-field rule as PauseShareContentEvent: use += to add a handler without
        /// dropping another.
        /// </summary>
        public Action ResumeShareContentEvent;

        private ICommand resumeShareContentCmd;
        public ICommand ResumeShareContentCmd
        {
            get
            {
                return resumeShareContentCmd ?? (resumeShareContentCmd = new RelayCommand(() => { ResumeShareContentEvent?.Invoke(); }));
            }
        }

        private GridLength cloumn1Width = new GridLength(1, GridUnitType.Star);



        public Visibility ContentOnlyShareBtnVisible
        {
            get
            {
                return contentOnlyShareBtnVisible;
            }
            set
            {
                // The field is stored and notified before the partner is derived, so listeners see
                // this change first.
                contentOnlyShareBtnVisible = value;
                RaisePropertyChanged("ContentOnlyShareBtnVisible");
                // Derives the stop-share button from this one: Visible gives Collapsed, while
                // Collapsed or Hidden gives Visible; a later direct assignment of
                // ContentStopShareBtnVisible can break this pairing.
                ContentStopShareBtnVisible = contentOnlyShareBtnVisible == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility ContentStopShareBtnVisible
        {
            get
            {
                return contentStopShareBtnVisible;
            }
            set
            {
                // Can also be set on its own, but the next assignment of
                // ContentOnlyShareBtnVisible overwrites it.
                contentStopShareBtnVisible = value;
                RaisePropertyChanged("ContentStopShareBtnVisible");
            }
        }

        public string ToolBarTitle
        {
            get
            {
                return mToolBarTitle;
            }
            set
            {
                // Null by default, so a bound title stays empty until set.
                mToolBarTitle = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        public Brush ShareWindowTipBg
        {
            get
            {
                return mShareWindowTipBg;
            }
            set
            {
                // Replaces the share-tip background; starts as the brush built from the field
                // initializer's color string.
                mShareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        public ObservableCollection<AppInfoManagedWrapped> AppList
        {
            get
            {
                return appList;
            }
            set
            {
                // Replacing the whole collection notifies bindings to switch to the new instance;
                // in-place edits notify through the collection itself.
                appList = value;
                RaisePropertyChanged("AppList");
            }
        }

        public Brush ContentSendBorderBrush
        {
            get
            {
                return contentSendBorderBrush;
            }
            set
            {
                // Replaces the border brush of the send area; the initial brush comes from the
                // field initializer.
                contentSendBorderBrush = value;
                RaisePropertyChanged("ContentSendBorderBrush");
            }
        }

        /// <summary>
        /// Annotation flag starts false and always notifies on assignment.
        /// </summary>
        bool isAnnotationEnabled = false;
        public bool IsAnnotationEnabled
        {
            get { return isAnnotationEnabled; }
            set { isAnnotationEnabled = value; RaisePropertyChanged("IsAnnotationEnabled"); }
        }

        /// <summary>
        /// Created with this object and never replaced in this class, so DataModel has no setter
        /// and needs no change notification.
        /// </summary>
        private ToolBarDataModel mDataModel = new ToolBarDataModel();
        public ToolBarDataModel DataModel
        {
            get { return mDataModel; }
        }
    }
}
