/*
 * A WPF page for the SMS-code step of two-step verification, sharing the login view model from the
 * locator as its DataContext. The phone box accepts only digits. Clicking the send-code text asks
 * the service for an anonymous verification code for the phone number with country code, first
 * tagging the code as belonging to two-step verification. The verify button sets the login mode
 * and raises LoginBtnClickedEvent for a listener to complete the login.
 */
using log4net;
using Newtonsoft.Json;
using FenmeVex.Locator;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Service;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View.Login
{
    ///<summary>
    ///PhoneCodeVerifyPage.xaml 的交互逻辑
    ///</summary>
    public partial class PhoneCodeVerifyPage : Page
    {
        public delegate void LoginBtnClicked();
        public event LoginBtnClicked LoginBtnClickedEvent;
        private static readonly ILog Log = LogManager.GetLogger("PhoneCodeVerifyPage");
        /// <summary>
        /// The same instance as DataContext, cached so handlers need no cast.
        /// </summary>
        private readonly LoginViewModel mViewModel;
        
        public PhoneCodeVerifyPage()
        {
            InitializeComponent();
            mViewModel = ViewModelLocator.Instance.LoginVM;
            this.DataContext = mViewModel;
        }

        private void CountryCodeCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CountryCodeCb.SelectedItem != null)
            {
                LoginViewModel viewModel = (LoginViewModel)this.DataContext;
                viewModel.TwoStepVerifyCountryCode = CountryCodeCb.SelectedItem as CountryCode;
            }
        }

        private void PhoneNumberTb_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits. Typed input "7" passes, while "a" or "5-"
            // is matched, and Handled=true rejects the whole input.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void SendVerifyCodeTb_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string phone = mViewModel.TwoStepVerifyPhoneWithCountryCode;
            // No code is requested when the combined number is null or empty.
            if (!string.IsNullOrEmpty(phone))
            {
                // Set before the request so the incoming code is associated with the two-step
                // flow.
                mViewModel.RealVerifyCodeSource = VerifyCodeSource.TwoStepVerify;
                // The `?.` skips the request when the factory returns no service. The second
                // argument is passed as false.
                NemoServiceFactory.getNemoService()?.restAnonymousVerficationCode(phone, false);
            }
        }

        private void VerifyCodeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the mode is set here. The entered code is not copied by this handler before the
            // event fires.
            mViewModel.RealLoginMode = LoginType.TwoStepVerifyVerifyCodeLogin;
            LoginBtnClickedEvent?.Invoke();
        }

        /// <summary>
        /// 鼠标移动时截获手柄
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmptyHandledOnMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }
    }
}
