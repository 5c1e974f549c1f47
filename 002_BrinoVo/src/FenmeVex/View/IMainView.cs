/*
 * Declares what a main window view must offer beyond IBaseWindowView: toasts, dialogs, audio
 * device change callbacks, and calls to open, query, fetch and close the meeting manager, call
 * session, content-only and incoming call windows.
 */
using FenmeVex.View.PopupWindows.Dialog;
using UICommons.Base;
using VellaLix.Module.RestAPI;
using WinXYSDK;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    public interface IMainView : IBaseWindowView
    {
        /// <summary>
        /// A caller that passes only a message gets ToastLocation.Center and a time of 3000.
        /// </summary>
        void ShowToast(string message, ToastLocation location = ToastLocation.Center, long time = 3000);

        /// <summary>
        /// Topmost defaults to false, so a caller must pass true to ask for it.
        /// </summary>
        void ShowDialog(OWindow dialog, bool topmost = false);

        void ShowPrepareMakeCallNotify();

        void OpenMeetingMgrWindow(bool isHostMyMeeting);
        void CloseMeetingMgrWindow();
        bool CheckMeetingMgrWinExist();

        void onAudioInDevChanged(MediaDevInfoManaged devInfo);
        void onAudioOutDevChanged(MediaDevInfoManaged devInfo);


        #region CallSessionWindow

        void OpenCallSessionWindow();
        CallSessionWindow GetCallSessionWindow();
        /// <summary>
        /// The response and its RestAPIResults outcome travel together in one call.
        /// </summary>
        void TransferIncomingCallurlInfo2Callsessionwin(CallUrlInfoResponse urlinfo, RestAPIResults result);
        void CallSessionWinCallStateOffering(FenmeVex.Service.Data.CallStateEventArgs args);

        #endregion

        #region ContentOnlyWindow

        void OpenContentOnlyWindow();
        void ContOnlyWinCallStateOffering(FenmeVex.Service.Data.CallStateEventArgs args);
        ContentOnlyWindow GetContentOnlyWindow();


        #endregion

        void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info);//补丁，用于MRU方式呼叫时校验密码回调


        #region IncomingCallWindow

        void OpenIncomingCallWindow(bool isCenter, CallUrlInfoResponse urlInfo);

        bool CheckIncomingCallWinExist();

        void CloseIncomingCallWindow();

        #endregion
    }
}
