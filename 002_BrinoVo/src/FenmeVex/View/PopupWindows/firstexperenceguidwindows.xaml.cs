/*
 * A first-use guide window that, once loaded, marks the user as logged in and records the first
 * experience for the current profile through the Nemo service. Its use button shows a toast,
 * starts preparing an audio-video call to a fixed number in call-only mode, and closes the guide.
 * Holding the left button down while moving over the grid drags the window.
 */
using FenmeVex.Service.Data;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Module.Log;
using VellaLix.Module;
using VellaLix.Service;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Input;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for FirstExperenceGuidWindows.xaml
    /// </summary>
    public partial class FirstExperenceGuidWindows : OShareWindow
    {

        public FirstExperenceGuidWindows()
        {
            InitializeComponent();
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_UseIt_Click(object sender, RoutedEventArgs e)
        {
            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
            UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo()
            {
                DialNumber = "188188",
                DialType = ViewModel.UIDialType.AudioVideo,
                CallSessionMode = UICallSessionMode.CallOnly,
                CallSource = ViewModel.ParticipateMeetingEnum.JoinMeeting,
                AnonymousCall = false,
                IsUserIdCall = false,
                IsScheduledMeetingControl = false,
            };
            // The guide closes right after the request, so the call flow continues without it.
            FenmeVex.ViewModel.Data.CallService.GetService().StartPrepareToMakeCall(info);
            this.Close();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, and this check keeps it from being
            // called otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void OShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AccountService.GetService().IsUserLogined = true;
            // The ?. skips the call when no service exists, but UserProfile is read without a
            // guard and must already be set when this window loads.
            NemoServiceFactory.getNemoService()?.AddUserFirstExperience(AccountService.GetService().UserProfile.userId);
        }
    }
}
