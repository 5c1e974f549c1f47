/*
 * Feedback page whose constructor only builds the UI. The view model is created in Init, so the
 * page has no DataContext until Init runs, and each call replaces the previous view model.
 */
using System.Windows.Controls;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// 设置-用户反馈：填写意见并上传日志（FeedbackViewModel.UploadLogCommand → LogService.UploadLog）
    /// </summary>
    public partial class SettingsFeedbackPage : Page, IPageView
    {
        public SettingsFeedbackPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 每次进入页面（SettingPage.FeedbackBtn_Click）时建视图模型；页面 Unloaded 时视图模型自行注销
        /// </summary>
        public void Init()
        {
            DataContext = new FeedbackViewModel(this);
        }
    }
}
