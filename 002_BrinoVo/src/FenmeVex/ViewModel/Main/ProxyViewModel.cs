/*
 * Holds the SOCKS5 proxy settings entered in the proxy window and runs the proxy test. Editing the
 * host or port recomputes ProxyTestEnabled, and turning on authentication resizes the window. The
 * test command parses the port and hands the values to NetworkService.
 */
using GalaSoft.MvvmLight.Command;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.ViewModel.Main.Setting;
using System;
using System.Windows.Input;
using UICommons.Utils;

namespace FenmeVex.ViewModel.Main
{
    public class ProxyViewModel: XyBaseViewModel
    {
        private string mSocks5Host;
        public string Socks5Host
        {
            get
            {
                return mSocks5Host;
            }
            // No change notification is raised for the host or port themselves; only
            // ProxyTestEnabled is recomputed.
            set
            {
                mSocks5Host = value;
                CheckTextBtnEnable();
            }
        }

        private string mSocks5Port;
        public string Socks5Port
        {
            get
            {
                return mSocks5Port;
            }
            set
            {
                mSocks5Port = value;
                CheckTextBtnEnable();
            }
        }

        private bool mProxyTestEnabled;
        public bool ProxyTestEnabled
        {
            get
            {
                return mProxyTestEnabled;
            }
            set
            {
                mProxyTestEnabled = value;
                RaisePropertyChanged("ProxyTestEnabled");
            }
        }

        private void CheckTextBtnEnable()
        {
            //Reason:按钮可用状态与测试按钮是否显示遥相呼应，故将UI事件放至ViewModel不符合逻辑，但以现有方式相对比较可行
            if (!string.IsNullOrEmpty(Socks5Port) && !string.IsNullOrEmpty(Socks5Host))
            {
                ProxyTestEnabled = true;
            }
            else
            {
                ProxyTestEnabled = false;
            }
        }

        private string mSocks5Username;
        public string Socks5Username
        {
            get
            {
                return mSocks5Username;
            }
            set
            {
                mSocks5Username = value;
                RaisePropertyChanged("Socks5Username");
            }
        }

        /// <summary>
        /// The username and password only notify; they do not affect whether the test is enabled.
        /// </summary>
        private string mSocks5Password;
        public string Socks5Password
        {
            get
            {
                return mSocks5Password;
            }
            set
            {
                mSocks5Password = value;
                RaisePropertyChanged("Socks5Password");
            }

        }

        /// <summary>
        /// The height is 487 while Socks5AuthConnec is false and 645 while it is true.
        /// </summary>
        private double mProxySettingWindowHeight = 487d;
        public double ProxySettingWindowHeight
        {
            get
            {
                return mProxySettingWindowHeight;
            }
            set
            {
                mProxySettingWindowHeight = value;
                RaisePropertyChanged("ProxySettingWindowHeight");
            }
        }

        private bool mSocks5AuthConnec;
        public bool Socks5AuthConnec
        {
            get
            {
                return mSocks5AuthConnec;
            }
            set
            {
                mSocks5AuthConnec = value;

                // The height is set before Socks5AuthConnec itself is announced, so the window
                // size changes first.
                if (mSocks5AuthConnec)
                {
                    ProxySettingWindowHeight = 645d;
                }
                else
                {
                    ProxySettingWindowHeight = 487d;
                }

                RaisePropertyChanged("Socks5AuthConnec");
            }
        }

        private ICommand mProxySocks5TestBtnCmd;
        public ICommand ProxySocks5TestBtnCmd
        {
            get
            {
                return mProxySocks5TestBtnCmd ?? (mProxySocks5TestBtnCmd = new RelayCommand(() =>
                {
                    int port;
                    // A port that is not an integer, such as "abc" or an empty string, ends the
                    // command silently without showing loading. "1080" parses to 1080.
                    if (!int.TryParse(Socks5Port, out port))
                    {
                        return;
                    }
                    // Loading starts on the proxy window held by AppUIState before validation is
                    // requested. The host is trimmed, and the username and password are passed as
                    // entered.
                    AppUIState.getIntance().ProxySetWindow.BeginLoading();
                    NetworkService.GetService().ValidateSocksProxy(Socks5Host.Trim(), port, Socks5Username, Socks5Password);
                }));
            }
        }
	}
}
