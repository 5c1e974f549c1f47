/*
 * Base window for share popups. On load it creates a ShareConfInfoModel, requests the share
 * details for the user's cloud meeting number, and on a valid reply fills the model and stores a
 * QR code built from its ShareUrl on the shared MainViewModel. Its own Close restores the main
 * window's shadow before closing and logs any exception instead of throwing.
 */
using Log = log4net.LogManager;
using System;
using log4net;
using System.Windows;
using System.Web.Script.Serialization;
using FenmeVex;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.Model.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using static UICommons.Base.Win32;
using FenmeVex.View.PopupWindows;
using VellaLix.Service.RestAPI.Rx;

namespace FenmeVex.View.PopupWindows
{
    public  class OShareWindow : Window
    {
        private static ILog Log = LogManager.GetLogger(typeof(OShareWindow).Name);
        
        public WebBrowserLaunchNativeConfPage.PromptPopupNotify Prompt = null;
        private void CloseRestore()
        {
           AppUIState.getIntance().SetMainWindowShadow(1);
        }

        public OShareWindow()
        {
            this.Loaded += OShareWindow_Loaded;
        }

        

        private void OShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShareConfInfoModel model = new ShareConfInfoModel();
            // WeChatShare binds to MainViewModel in its constructor, so the model is not set as
            // its DataContext; the model is still filled below and the QR code reaches that view
            // through MainViewModel.
            if (GetType().Name != "WeChatShare")
            {
                this.DataContext = model;
            }
            //发送share会议的请求
            AccountService.GetService().GetShareConference(AccountService.GetService().MyCloudMeetingNumber).XySubscribe(res =>
            {
                // Any error, missing data or empty data only logs an error; the model keeps its
                // defaults.
                if (res.IsNoError() && res.Data != null && !res.Data.IsNull())
                {
                    model.UpdateData(res.Data);
                    MainViewModel.GetInstance().WeChatShareRCdode = QRUtil.CreateQrCode(model.ShareUrl, false, 20);

                }
                else
                {
                    Log.Error("onRestShareConferenceInfo, result is null");
                }
            });

        }

        /// <summary>
        /// Window.Close is not virtual, so this method hides it: calls made through a Window-typed
        /// reference go straight to the base Close and skip CloseRestore.
        /// </summary>
        public  virtual void Close()
        {            
            try
            {             
                CloseRestore();
                base.Close();
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Close window: {0} type: {1}, e: {2}", this.Name, this.GetType(), e));
            }
        }
    }
}
