/*
 * Backs a feedback page. The user's text is shortened, cleaned and handed to the log service for
 * upload. Progress and result events from that service are moved onto the UI thread and written
 * into the bound model. A hint panel is shown when an upload starts and again when its result
 * arrives, and a three-second dispatcher timer hides it; each new showing replaces the running
 * timer. On construction the model is filled from custom service configuration and then adjusted
 * for the build's customer key.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using VellaLix.Module.Log;
using VellaLix.Utils.Common;
using System;
using System.Windows;
using System.Windows.Threading;

namespace FenmeVex.ViewModel
{
    public class FeedbackViewModel : XyBasePageViewModel<IPageView>
    {
        private RelayCommand mUploadLogCommand;

        private ILog mlog = log4net.LogManager.GetLogger("FeedbackViewModel");

        public FeedbackModel FeedbackModel { get; private set; } = new FeedbackModel();

        private DispatcherTimer mTimer = null;

        public FeedbackViewModel(IPageView view) : base(view)
        {
            // LogService is reached through GetService and keeps the handlers added below, so they
            // are removed on unload; otherwise they would keep this view model alive and keep
            // writing into its model.
            view.Unloaded += ReleaseResource;
            RegisterEvent();
            Init();
        }

        private void RegisterEvent()
        {
            LogService.GetService().OnLogUploadProgress += OnLogUploadProgress;
            LogService.GetService().OnLogUploadResult += OnLogUploadResult;
        }

        private void OnLogUploadProgress(LogType type, int progress)
        {
            // Progress is routed through App.RunOnUIThread so the bound text is set on the UI
            // thread; a progress of 45 shows as "45%".
            App.RunOnUIThread(() => FeedbackModel.LogUploadProgress = progress + "%");
        }

        /// <summary>
        /// 日志上传完成：提示框再显示几秒上传结果
        /// </summary>
        private void OnLogUploadResult(LogType type, bool result, int errorCode)
        {
            App.RunOnUIThread(() =>
            {
                // Replaces the percentage with a result message, then restarts the timer so the
                // message stays visible for three seconds.
                FeedbackModel.LogUploadProgress = Res.GetString(result ? "VoteSucess" : "DefaultErrorTip");
                InitTimer();
            });
        }

        private void ReleaseResource(object sender, RoutedEventArgs e)
        {
            UnRegisterEvent();
        }

        public void UnRegisterEvent()
        {
            // Removing handlers that are not attached does nothing in C#, so a second call only
            // repeats Cleanup.
            Cleanup();
            view.Unloaded -= ReleaseResource;
            LogService.GetService().OnLogUploadProgress -= OnLogUploadProgress;
            LogService.GetService().OnLogUploadResult -= OnLogUploadResult;
            // Stopping the timer keeps a pending tick from changing the model after the view is
            // gone.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        public RelayCommand UploadLogCommand
        {
            get
            {
                if (mUploadLogCommand == null)
                {
                    mUploadLogCommand = new RelayCommand(UploadLog);
                }
                return mUploadLogCommand;
            }
        }

        private void UploadLog()
        {
            // Nothing is sent, and the hint is not shown, when StringHelper.IsEmpty reports the
            // content empty.
            if (!StringHelper.IsEmpty(FeedbackModel.FeedbackContent))
            {
                string uploadComment = FeedbackModel.FeedbackContent;
                // Caps the comment at 1024 characters; a 1500-character text keeps its first 1024.
                // '#' is removed after the cut, so the text sent can be shorter than 1024.
                if (FeedbackModel.FeedbackContent.Length > 1024)
                {
                    uploadComment = FeedbackModel.FeedbackContent.Substring(0, 1024);
                }
                uploadComment = uploadComment.Replace("#", "");
                mlog.Info("send feedback with comment " + uploadComment);
                // The progress reset, the hint and the cleared input all happen before the upload
                // call. uploadComment still holds the text after ShowUploadSuccess empties
                // FeedbackContent.
                FeedbackModel.LogUploadProgress = "0%";
                ShowUploadSuccess();
                LogService.GetService().UploadLog(uploadComment);
            }
        }

        /// <summary>
        /// Runs once per timer: it hides the hint, then stops and drops the timer so it does not
        /// tick again.
        /// </summary>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            mlog.Info(string.Format("DateAndTimerEvent--FeedbackHintBdVisibility:{0}", FeedbackModel.FeedbackHintBdVisibility));
            FeedbackModel.FeedbackHintBdVisibility = Visibility.Collapsed;
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }
        }

        private void InitTimer()
        {
            mlog.Info(string.Format("InitTimer--FeedbackHintBdVisibility:{0}", FeedbackModel.FeedbackHintBdVisibility));
            FeedbackModel.FeedbackHintBdVisibility = Visibility.Visible;
            mlog.Info(string.Format("mTimer null:{0},Enabled:{1},hashCode:{2}", mTimer == null, mTimer?.IsEnabled, mTimer?.GetHashCode()));
            // Without this stop, the old timer would still tick, hide the new hint early and stop
            // the newer timer through DateAndTimerEvent.
            mTimer?.Stop();
            mTimer = new DispatcherTimer();
            mTimer.Tick += DateAndTimerEvent;
            // The arguments are days, hours, minutes and seconds, so the interval is three
            // seconds.
            mTimer.Interval = new TimeSpan(0, 0, 0, 3);
            mTimer.Start();
        }

        private void InitFeedbackModel()
        {
            if (FeedbackModel == null)
            {
                FeedbackModel = new FeedbackModel();
            }
            FeedbackModel.CustomNemoNumberHint = CustomService.GetService().CustomNemoNumberHint;
            FeedbackModel.CustomServiceNemo = CustomService.GetService().CustomConfigs.customerServiceNemo;
            FeedbackModel.OfficialSite = CustomService.GetService().CustomConfigs.officialSite;
            FeedbackModel.CustomerServicePhone = CustomService.GetService().CustomConfigs.customerServicePhone;
            FeedbackModel.CustomServiceNemoVisibility = CustomService.GetService().CustomServiceNemoVisibility;
            FeedbackModel.QRCodeVisible = CustomService.GetService().QRCodeVisible;
            // An empty configured value hides its row, even where the service marked it visible.
            if (string.IsNullOrEmpty(FeedbackModel.CustomServiceNemo))
            {
                FeedbackModel.CustomServiceNemoVisibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(FeedbackModel.OfficialSite))
            {
                FeedbackModel.OfficialSiteVisibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(FeedbackModel.CustomerServicePhone))
            {
                FeedbackModel.CustomeServicePhoneVisiBility = Visibility.Collapsed;
            }
        }

        private void Init()
        {
            InitFeedbackModel();
            FeedbackModel.ServiceInfoVisible = AppUIManager.GetManager().FeedbackServiceInfoVisible;
            // Key-specific changes are applied after the configured values and can only hide items
            // or add WeChat details. The "rongexpress" key keeps the configured values as they
            // are.
            if (VersionUtil.CustomerizedKey.Equals("chongqingmobile"))
            {
                FeedbackModel.QRCodeVisible = Visibility.Collapsed;
                FeedbackModel.OfficialSiteVisibility = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("vmeeting"))
            {
                FeedbackModel.WeChatImage = Res.GetBitmapImage(@"imgVmeetingWechat");
            }
            else if (VersionUtil.CustomerizedKey.Equals("rflink"))
            {
                FeedbackModel.WeChatImage = Res.GetBitmapImage(@"imgRFLinkWechat");
                FeedbackModel.WeChatName = Res.GetString("WechatNumber");
            }
            else if (VersionUtil.CustomerizedKey.Equals("caslink"))
            {
                FeedbackModel.OfficialSiteVisibility = Visibility.Collapsed;
                FeedbackModel.CustomServiceNemoVisibility = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("rongexpress"))
            {
                return;
            }
            else
            {
                // For other keys, a build where AppUtils.s_IsPub is false hides all four contact
                // items.
                if (!AppUtils.s_IsPub)
                {
                    FeedbackModel.QRCodeVisible = Visibility.Collapsed;
                    FeedbackModel.CustomeServicePhoneVisiBility = Visibility.Collapsed;
                    FeedbackModel.CustomServiceNemoVisibility = Visibility.Collapsed;
                    FeedbackModel.OfficialSiteVisibility = Visibility.Collapsed;
                }
            }
        }

        private void ShowUploadSuccess()
        {
            // Clears the input so the sent text is not left in the box, then shows the hint for
            // three seconds.
            FeedbackModel.FeedbackContent = string.Empty;
            InitTimer();
        }
    }
}
