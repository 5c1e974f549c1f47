using FenmeVex.Locator;
using FenmeVex.Service;
using VellaLix.Module.RestAPI;
using System;
using System.Windows;

namespace FenmeVex
{
    partial class AppUIState
    {
        /// <summary>
        /// AiService.GetAiUserInfo 的结果: 记下人脸对应的用户信息, 刷新会中的人脸铭牌
        /// </summary>
        public void onRestAiUserInfo(AiUserInfoResponse aiUserInfo, RestAPIResults result)
        {
            log.Info("onRestAiUserInfo RestAPIResults: " + result.ToString());
            if (result != RestAPIResults.NoError || aiUserInfo == null)
            {
                return;
            }
            // Failed or empty results above leave earlier info in place. UI state is changed on
            // the dispatcher thread, queued without blocking the REST callback.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AiService.GetService().UpdateAiUserInfo(aiUserInfo);
                ViewModelLocator.Instance.CallSessionVM?.UpdateAiUserInfo();
            }));
        }
    }
}
