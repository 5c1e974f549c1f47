/*
 * Contract for the in-call window, combining ICallView with the base window members. It groups
 * operations for the live web view, the page-turning buttons, captions, a mini window, translation
 * windows, AI face-detection settings, Fecc windows and group info. It also takes notifications
 * for call events, join events, camera and mic changes, and audio device changes. Several pairs
 * follow an open-then-close or show-then-hide pattern, each pair driven from the matching view
 * model passed as INotifyPropertyChanged.
 */
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using System;
using System.ComponentModel;
using WinXYSDK;

namespace FenmeVex.View
{
    public interface ICallSessionView : ICallView, IBaseWindowView
    {
        void InitLiveWeb();
        void HideLiveWeb();
        void CloseLiveWeb();
        /// <summary>
        /// url defaults to null, so callers may show the live view without giving an address.
        /// </summary>
        void ShowLiveWeb(string url = null);
        void UpdateLiveSize(double width);
        void UpdateLiveTitle(string title);
        bool CheckLiveWebExist();
        void UpdateMorePopupLocation();
        void RemoveCallGridColumn(int index);
        void InitTurningPageButton();
        void UpdateTurningPageButton();
        /// <summary>
        /// nextText defaults to an empty string, so only the three visibility flags are required.
        /// </summary>
        void UpdateTurningPageButtonStatus(bool leftShow, bool rightShow, bool backFirstPageVisible, string nextText = "");
    
        void OnCaptionNotify(CaptionNotify caption);
        void ShowPreviousCaptionNotify();
        void HideCaption();
        void CloseCaption();
        void UpdateCaptionPosition(bool isFullScreen);

        void ShowMiniWindow();
        void HideMiniWindow();
        void CloseMiniWindow();

        void OpenTransLanguageSelectWin(INotifyPropertyChanged viewModel);
        void CloseTransLanguageSelectWin();
        void OpenTransLatorNotifyWin(INotifyPropertyChanged viewModel);
        void CloseTransLatorNotifyWin();
        void OpenTranlatorPopWin(INotifyPropertyChanged viewModel);
        void CloseTranlatorPopWin();

        void OpenAiFaceDecSettingWin(INotifyPropertyChanged viewmodel);
        void CloseAiFaceDecSettingWin();
        void OpenInviteCallWindow(INotifyPropertyChanged viewModel);

        void UpdatePidDevCapability();

        void UpdateFeccWindowPosition();
        void CloseFeccWindow();
        void OpenFeccWindow();

        void OnCallEventReport(CallEventReportInfoManaged info);

        void MiniCallWindowCameraStateChanged();
        void MiniCallWindowMicStateChanged();

        void onAudioInDevChanged(MediaDevInfoManaged devInfo);
        void onAudioOutDevChanged(MediaDevInfoManaged devInfo);
        void ActionRequestDetail();
        void HideRequestDetail();
        void NotifyJoinGroup(string groupName);

        /// <summary>
        /// action is optional and defaults to null.
        /// </summary>
        void OpenGroupInfoWindow(INotifyPropertyChanged viewModel, Action action = null);
        /// <summary>
        /// onHoldState defaults to false, so callers pass true only when the call is on hold.
        /// </summary>
        void CloseNonCallWindow(bool onHoldState = false);
        void ClearAllReminder();
    }
}
