/*
 * Edits one proxy configuration in three parts: HTTP proxy (None, Manual or System), UDP media
 * proxy (None or Manual) and SOCKS5 proxy (None or Manual). Init loads the saved DBProxyInfo into
 * combo boxes, text boxes and a ProxyViewModel. On confirm, each changed part is applied to the
 * Nemo service and the web browser. The record is then written to the database and handed back to
 * NetworkService. The mIsCfgChanged flag links the confirm handler to Window_Closed, and the
 * public loading methods drive an overlay used while a proxy test runs.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.Service;

using VellaLix.Service;
using VellaLix.Service.Types;
using FenmeVex.ViewModel.Main;

namespace FenmeVex.View
{
    /// <summary>
    /// ProxySetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProxySetWindow
    {
        #region 成员变量

        public delegate void delYesClicked();

        public event delYesClicked YesClicked;

        /// <summary>
        /// Set only by Yes_Button_Click when at least one proxy part was applied; Window_Closed
        /// reads it to decide whether to restore the main window shadow.
        /// </summary>
        private bool mIsCfgChanged = false; 

        private bool mTcpTabEnable = true;

        /// <summary>
        /// SOCKS5 authentication flag as loaded from the record, kept apart from the view model
        /// because the tab handlers overwrite viewModel.Socks5AuthConnec.
        /// </summary>
        private bool tempSOCKS5AuthConnec;

        //代理信息
        private DBProxyInfo mProxyInfo = new DBProxyInfo();

        ProxyViewModel viewModel = null;

        #endregion

        #region 构造函数
        public ProxySetWindow()
        {
            InitializeComponent();
            viewModel = new ProxyViewModel();
            DataContext = viewModel;
            Init();
        }

        private void Init()
        {
            TCP_proxy_Click(null,null);
            // Called before ProxyInfo is read, so the window shows the record as it stands after
            // that call.
            NetworkService.GetService().AutoSetSystemProxy();
            mProxyInfo = NetworkService.GetService().ProxyInfo;
            ProxySetCB.Items.Add((string)Application.Current.FindResource("proxySettingNull"));
            ProxySetCB.Items.Add((string)Application.Current.FindResource("proxySettingManual"));
            ProxySetCB.Items.Add(Application.Current.FindResource("proxySettingSystem").ToString());
            // Item order matches the stored type codes (0 none, 1 manual, 2 system), so the saved
            // code is used directly as the index and the index is saved back as the code.
            ProxySetCB.SelectedIndex = mProxyInfo.type;
            // Run before the host and port are filled, because for any index other than 2 the
            // handler empties both text boxes and would wipe the loaded values.
            ProxySetCB_SelectionChanged(null,null);


            UDPProxySetCB.Items.Add((string)Application.Current.FindResource("proxySettingNull"));
            UDPProxySetCB.Items.Add((string)Application.Current.FindResource("proxySettingManual"));
            UDPProxySetCB.SelectedIndex = mProxyInfo.udpType;
            UDPProxySetCB_SelectionChanged(null, null);

            Socks5ProxySetCb.Items.Add((string)Application.Current.FindResource("proxySettingNull"));
            Socks5ProxySetCb.Items.Add((string)Application.Current.FindResource("proxySettingManual"));
            Socks5ProxySetCb.SelectedIndex = mProxyInfo.socks5Type;
            Socks5ProxySetCb_OnSelectionChanged(null, null);

            ProxyHostTB.Text = mProxyInfo.host;
            ProxyPortTB.Text = mProxyInfo.port.ToString();

            UDPProxyHostTB.Text = mProxyInfo.udpHost;
            UDPProxyPortTB.Text = mProxyInfo.udpPort.ToString();

            // Any nonzero stored value counts as checked.
            tempSOCKS5AuthConnec = mProxyInfo.authChecked == 0 ? false : true;
            viewModel.Socks5AuthConnec = tempSOCKS5AuthConnec;
            viewModel.Socks5Host = mProxyInfo.socks5Host;
            viewModel.Socks5Port = mProxyInfo.socks5Port.ToString() ?? "";
            viewModel.Socks5Username = mProxyInfo.username;
            viewModel.Socks5Password = mProxyInfo.password;
        }
        #endregion

        #region 特殊事件处理

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The main window shadow is reset to 1 only when nothing was saved.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!mIsCfgChanged) AppUIState.getIntance().SetMainWindowShadow(1);
        }
        #endregion

        #region 界面事件处理

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseProxySetWindow();

        }

        /// <summary>
        /// Validates, detects changes, applies each proxy part to the services, persists the record
        /// and closes the window; the type codes are the combo-box indexes.
        /// </summary>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            int newProxyType = ProxySetCB.SelectedIndex;
            int newUDPProxyType = UDPProxySetCB.SelectedIndex;
            int newSOCKS5ProxyType = Socks5ProxySetCb.SelectedIndex;
            // Manual mode (1) in any part needs a non-empty host and port; otherwise it returns
            // and the window stays open.
            if (newProxyType == 1 && (ProxyHostTB.Text == string.Empty || ProxyPortTB.Text == string.Empty)
                || newUDPProxyType == 1 && (UDPProxyHostTB.Text == string.Empty || UDPProxyPortTB.Text == string.Empty)
                || (newSOCKS5ProxyType == 1 && (string.IsNullOrEmpty(SOCKS5ProxyHostTB.Text) || (string.IsNullOrEmpty(SOCKS5ProxyPortTB.Text)))))
            {
                // Leaves before CloseProxySetWindow, so the user can fill in the missing field.
                return;
            }
            else if(
                !(newProxyType != mProxyInfo.type || ProxyHostTB.Text != mProxyInfo.host || ProxyPortTB.Text != mProxyInfo.port.ToString()
                || newUDPProxyType != mProxyInfo.udpType || UDPProxyHostTB.Text != mProxyInfo.udpHost ||UDPProxyPortTB.Text != mProxyInfo.udpPort.ToString()
                || newSOCKS5ProxyType != mProxyInfo.socks5Type
                || SOCKS5ProxyHostTB.Text != mProxyInfo.socks5Host || SOCKS5ProxyPortTB.Text != mProxyInfo.socks5Port.ToString()
                || tempSOCKS5AuthConnec != viewModel.Socks5AuthConnec
                || socks5username.Text != mProxyInfo.username || viewModel.Socks5Password != mProxyInfo.password
                )
                || (newProxyType == mProxyInfo.type && newProxyType == 0 && newUDPProxyType == mProxyInfo.udpType && newUDPProxyType == 0)
                && (newSOCKS5ProxyType == mProxyInfo.socks5Type && newSOCKS5ProxyType == 0))
            {
                //无改变
            }
            else
            {
                //HTTP proxy
                if (newProxyType != mProxyInfo.type && newProxyType == 0)
                {
                    mIsCfgChanged = true;
                    // Only the type and host are reset; the old port stays in the record.
                    mProxyInfo.type = newProxyType;
                    mProxyInfo.host = "";

                    //设置代理
                    NemoServiceFactory.getNemoService()?.setWebProxy(string.Empty, -1, 1024);
                    AppUtils.ClearWebbrowserProxy();
                }
                else if ((newProxyType != mProxyInfo.type && newProxyType == 1) || (newProxyType == mProxyInfo.type
                    && (ProxyHostTB.Text != mProxyInfo.host || ProxyPortTB.Text != mProxyInfo.port.ToString())))
                {
                    mIsCfgChanged = true;
                    mProxyInfo.type = newProxyType;
                    mProxyInfo.host = ProxyHostTB.Text;

                    // TryParse stores 0 on failure, e.g. "80a" becomes port 0; the service and the
                    // browser then get that value.
                    Int32.TryParse(ProxyPortTB.Text, out mProxyInfo.port);

                    //设置代理
                    NemoServiceFactory.getNemoService()?.setWebProxy(mProxyInfo.host, mProxyInfo.port, 1024);
                    bool result = AppUtils.SetWebbrowserProxy((mProxyInfo.host + ":" + mProxyInfo.port.ToString()));
                }
                else if (newProxyType != mProxyInfo.type && newProxyType == 2)
                {
                    mIsCfgChanged = true;
                    mProxyInfo.type = newProxyType;

                    //获取系统代理
                    NetworkService.GetService().AutoSetSystemProxy();
                }

                //UDP proxy
                if (newUDPProxyType != mProxyInfo.udpType && newUDPProxyType == 0)
                {
                    mIsCfgChanged = true;
                    mProxyInfo.udpType = newUDPProxyType;

                    //设置代理
                    NemoServiceFactory.getNemoService()?.setMediaProxy(string.Empty, -1);
                }
                else if ((newUDPProxyType != mProxyInfo.udpType && newUDPProxyType == 1) || (newUDPProxyType == mProxyInfo.udpType
                    && (UDPProxyHostTB.Text != mProxyInfo.udpHost || UDPProxyPortTB.Text != mProxyInfo.udpPort.ToString())))
                {
                    mIsCfgChanged = true;
                    mProxyInfo.udpType = newUDPProxyType;
                    mProxyInfo.udpHost = UDPProxyHostTB.Text;

                    Int32.TryParse(UDPProxyPortTB.Text, out mProxyInfo.udpPort);

                    //设置代理
                    NemoServiceFactory.getNemoService()?.setMediaProxy(mProxyInfo.udpHost, mProxyInfo.udpPort);
                }


                //SOCKS5 proxy
                if (newSOCKS5ProxyType != mProxyInfo.socks5Type && newSOCKS5ProxyType == 0)
                {
                    mIsCfgChanged = true;
                    mProxyInfo.socks5Type = newSOCKS5ProxyType;

                    NemoServiceFactory.getNemoService()?.setSOCKS5ProxyParm("",0,"","");
                }
                else if ((newSOCKS5ProxyType != mProxyInfo.socks5Type && newSOCKS5ProxyType == 1) || (newSOCKS5ProxyType == mProxyInfo.socks5Type
                        && (SOCKS5ProxyHostTB.Text != mProxyInfo.socks5Host || SOCKS5ProxyPortTB.Text != mProxyInfo.socks5Port.ToString()
                        || socks5username.Text != mProxyInfo.username.ToString() || viewModel.Socks5Password != mProxyInfo.password.ToString()
                        || tempSOCKS5AuthConnec != AuthCK.IsChecked)))
                {
                    mIsCfgChanged = true;
                    mProxyInfo.socks5Type = newSOCKS5ProxyType;
                    mProxyInfo.socks5Host = SOCKS5ProxyHostTB.Text;

                    Int32.TryParse(SOCKS5ProxyPortTB.Text, out mProxyInfo.socks5Port);
                    mProxyInfo.authChecked = viewModel.Socks5AuthConnec ? 1 : 0;
                    mProxyInfo.username = socks5username.Text.Trim();
                    mProxyInfo.password = viewModel.Socks5Password.Trim();

                    int port = 0;
                    // The port is parsed again from the view model; it falls back to 0 on bad
                    // text.
                    Int32.TryParse(viewModel.Socks5Port, out port);

                    //设置代理
                    NemoServiceFactory.getNemoService()?.setSOCKS5ProxyParm(viewModel.Socks5Host, port, viewModel.Socks5AuthConnec?viewModel.Socks5Username:"",viewModel.Socks5AuthConnec?viewModel.Socks5Password:"");
                }

                //更新数据库
                if (mIsCfgChanged)
                {
                    DatabaseService.GetService().UpdateProxyInfo(mProxyInfo.ToString());

                    NetworkService.GetService().ProxyInfo = mProxyInfo;

                    YesClicked?.Invoke();
                }
            }

            // Reached both after saving and when nothing changed; only failed validation skips it.
            AppUIState.getIntance().CloseProxySetWindow();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseProxySetWindow();
        }

        /// <summary>
        /// Index 0 hides the fields. Index 2 locks host and port and checks the Windows proxy
        /// setting. Any other index unlocks the fields and clears them together with the info text.
        /// </summary>
        private void ProxySetCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProxySetCB.SelectedIndex == 0)
            {
                ProxyContentSP.Visibility = Visibility.Hidden;
            }     
            else
            {
                ProxyContentSP.Visibility = Visibility.Visible;
            }

            if (ProxySetCB.SelectedIndex == 2)
            {
                ProxyHostTB.IsEnabled = false;
                ProxyPortTB.IsEnabled = false;

                using (var WindowsProxy = new SystemProxy())
                {
                    // When the system proxy is off, a notice is shown and nothing is applied. When
                    // it is on, the service reads it again, but txtInfo keeps its earlier text.
                    if (WindowsProxy.IsProxyEnabled == false)
                    {
                        txtInfo.Text = FenmeVex.View.Utils.Res.GetString("proxySettingSystemUnset");
                    }
                    else
                    {
                        //获取系统代理
                        NetworkService.GetService().AutoSetSystemProxy();
                    }
                }
 
            }
            else
            {
                
                ProxyHostTB.IsEnabled = true;
                ProxyPortTB.IsEnabled = true;

                ProxyHostTB.Text = ProxyPortTB.Text = string.Empty;
                txtInfo.Text = string.Empty; 
            }
        }

        private void UDPProxySetCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UDPProxySetCB.SelectedIndex == 0)
            {
                UDPProxyContentSP.Visibility = Visibility.Hidden;
            }
            else
            {
                UDPProxyContentSP.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Besides the fields, the test control is hidden when SOCKS5 is None.
        /// </summary>
        private void Socks5ProxySetCb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Socks5ProxySetCb.SelectedIndex == 0)
            {
                SOCKS5ProxyContent.Visibility = Visibility.Hidden;
                test.Visibility = Visibility.Hidden;
            }
            else
            {
                SOCKS5ProxyContent.Visibility = Visibility.Visible;
                test.Visibility = Visibility.Visible;
            }
        }

        #region 协议类型tab

        /// <summary>
        /// The HTTP and UDP tabs force the auth flag off and the SOCKS5 tab restores the loaded
        /// one. Edits to that checkbox are lost when the user switches away from the SOCKS5 tab.
        /// </summary>
        private void TCP_proxy_Click(object sender, RoutedEventArgs e)
        {
            TCPProxySP.Visibility = Visibility.Visible;
            UDPProxySP.Visibility = Visibility.Hidden;
            Socks5ProxySp.Visibility = Visibility.Hidden;
            viewModel.Socks5AuthConnec = false;
        }

        private void UDP_proxy_Click(object sender, RoutedEventArgs e)
        {
            TCPProxySP.Visibility = Visibility.Hidden;
            UDPProxySP.Visibility = Visibility.Visible;
            Socks5ProxySp.Visibility = Visibility.Hidden;
            viewModel.Socks5AuthConnec = false;
        }

        private void SOCKS5_proxy_Click(object sender, RoutedEventArgs e)
        {
            TCPProxySP.Visibility = Visibility.Hidden;
            UDPProxySP.Visibility = Visibility.Hidden;
            Socks5ProxySp.Visibility = Visibility.Visible;
            viewModel.Socks5AuthConnec = tempSOCKS5AuthConnec;
        }
        #endregion

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied into the view model here.
        /// </summary>
        private void socks5pwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.Socks5Password = socks5pwd.Password;
        }

        private void SOCKS5ProxyPortTB_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is unanchored, so text is accepted if it contains at least one digit:
            // "7" passes and "x" is blocked.
            e.Handled = !Regex.IsMatch(e.Text, "[0-9]+");
            base.OnPreviewTextInput(e);
        }

        #endregion

        #region loading状态
        /// <summary>
        /// Shown only when the window is visible and loaded; otherwise nothing happens and the
        /// window stays enabled.
        /// </summary>
        public  void BeginLoading()
        {
            if (Visibility == Visibility.Visible && IsLoaded)
            {
                uc_loading.Loading((string)Application.Current.FindResource("LOGIN_LODING_TEST"));
                uc_loading.Visibility = Visibility.Visible;
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Only changes the overlay message; the window stays disabled until EndLoading or
        /// OpenTestFeedbackWindow.
        /// </summary>
        public void TestSuccess()
        {
            uc_loading.Success((string)Application.Current.FindResource("proxySettingSuccces"));
        }

        public void EndLoading()
        {
            uc_loading.Visibility = Visibility.Hidden;
            IsEnabled = true;
        }

        /// <summary>
        /// Re-enables the window first, then shows the result modally, centred on this window.
        /// </summary>
        public void OpenTestFeedbackWindow(string msg)
        {
            EndLoading();
            ProxyTestFeedBack popup = new ProxyTestFeedBack(msg);
            popup.Owner = this;
            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            popup.ShowDialog();
            
        }
        #endregion
    }
}
