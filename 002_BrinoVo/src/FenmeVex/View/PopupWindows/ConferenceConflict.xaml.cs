/*
 * Popup that asks the user to settle a conference conflict. The constructor stores the conflict
 * info, which is also the DataContext, along with a callback and the last dialed number. Agreeing
 * asks CallService to finish the conflicting conference by meeting id and that number, then
 * closes. Cancel and the close button only close. The Closed handler runs the stored callback
 * after the window closes, so the caller's follow-up happens on agree and cancel alike.
 */
using FenmeVex.View.PopupWindows;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Service;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ConferenceConflict.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceConflict
    {
        ConferenceConflictInfo confInfo;
        private string mLastDialNumber;

        /// <summary>
        /// Callback invoked from the Closed handler, so it runs after every close, not just before
        /// agreeing; it may be null.
        /// </summary>
        Action ActionBeforeAgree = null;
        public ConferenceConflict(ConferenceConflictInfo info, Action action, string lastDialNumber)
        {
            InitializeComponent();
            confInfo = info;
            ActionBeforeAgree = action;
            DataContext = info;
            mLastDialNumber = lastDialNumber;
        }

        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so plain mouse moves over the
            // title are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            // If confInfo is null, the meeting id passed on is null.
            CallService.GetService().FinishConflictConf( confInfo?.meetingId ,mLastDialNumber);
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ConferenceConflict_OnClosed(object sender, EventArgs e)
        {
            ActionBeforeAgree?.Invoke();
        }
    }
}
