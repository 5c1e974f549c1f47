/*
 * Shows a re-login prompt over the main window and reports which button was pressed through two
 * events. Opening it dims the main window to a shadow of 0.3, and closing it or clicking either
 * button sets the shadow back to 1. The buttons do not close the window themselves; the event
 * subscribers decide what happens next.
 */
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ReLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReLoginWindow : OWindow
    {
        public static bool IsWindowShowing = false;
        public delegate void ButtonClicked();
        public event ButtonClicked RightClickedEvent;
        public event ButtonClicked LeftBtnClickedEvent;

        public ReLoginWindow()
        {
            InitializeComponent();
            // The XAML must supply a ReloginViewModel as DataContext; otherwise this cast throws
            // before any text is set.
            ReloginViewModel vm = (ReloginViewModel)DataContext;
            // The left button is collapsed, so by default only the right button is visible even
            // though its text is set.
            vm.LeftBtnVisible = Visibility.Collapsed;
            vm.LeftBtnText = View.Utils.Res.GetString("CommonTextIKnow");
            vm.RightBtnText = View.Utils.Res.GetString("PasswordPolicyReLogin");
            vm.HintTitle = View.Utils.Res.GetString("PasswordPolicyReLogin");
            vm.Message = View.Utils.Res.GetString("PasswordPolicyReLoginHint");
        }

        public override void Show()
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            base.Show();
        }

        protected override void OnClosed(object sender, System.EventArgs e)
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(1);
            base.OnClosed(sender, e);
        }

        private void RightBtn_OnClick(object sender, RoutedEventArgs e)
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(1);
            // The event is raised only when it has subscribers; with none, the click only restores
            // the shadow.
            RightClickedEvent?.Invoke();
        }

        private void LeftBtn_OnClick(object sender, RoutedEventArgs e)
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(1);
            LeftBtnClickedEvent?.Invoke();
        }
    }
}
