/*
 * A WPF page for the password step of two-step verification. It binds to the login view model from
 * the locator and clears that model's token error hint when built. Country code picks and, on the
 * login click, the login mode and entered password are written into the same view model. It then
 * raises LoginBtnClickedEvent, leaving the actual login to whoever subscribes.
 */
using log4net;
using Newtonsoft.Json;
using FenmeVex.Locator;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace FenmeVex.View.Login
{
    ///<summary>
    ///PasswordVerifyPage.xaml 的交互逻辑
    ///</summary>
    public partial class PasswordVerifyPage : Page
    {
        public delegate void LoginBtnClicked();
        /// <summary>
        /// Raised only after the view model has been filled in. The page calls no service itself,
        /// so nothing happens unless a listener handles it.
        /// </summary>
        public event LoginBtnClicked LoginBtnClickedEvent;

        public PasswordVerifyPage()
        {
            InitializeComponent();
            var viewModel = ViewModelLocator.Instance.LoginVM;
            this.DataContext = viewModel;
            viewModel.TwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
        }

        private void PasswordBox_OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void LoginBtn_OnClick(object sender, RoutedEventArgs e)
        {
            LoginViewModel viewModel = (LoginViewModel) this.DataContext;
            viewModel.RealLoginMode = LoginType.TwoStepVerifyPasswordLogin;
            // The password is read from the PasswordBox only at click time rather than through a
            // binding, so the view model holds it only once login is pressed.
            viewModel.TwoStepVerifyPassword = PasswordPb.Password;
            LoginBtnClickedEvent?.Invoke();
        }

        private void ComboCountryCode_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and in that case the view model
            // keeps its previous country code.
            if (CountryCodeCb.SelectedItem != null)
            {
                LoginViewModel viewModel = (LoginViewModel) this.DataContext;
                // The `as` cast yields null when the item is not a CountryCode, so the view model
                // would then store null.
                viewModel.TwoStepVerifyCountryCode = CountryCodeCb.SelectedItem as CountryCode;
            }
        }

        private void PhoneNumberTb_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        /// <summary>
        /// 鼠标移动时截获手柄
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmptyHandledOnMouseMove(object sender, MouseEventArgs e)
        {
            // Marking the event handled stops its further routing, so elements higher in the tree
            // never see this mouse move.
            e.Handled = true;
        }
    }
}
