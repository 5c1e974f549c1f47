/*
 * Holds customization state for feedback and service screens in one lazily created instance.
 * RestGetCustomConfig fetches the custom config on the task pool and stores it on success. In both
 * the success and the error path it opens the login window when no login has succeeded yet. The
 * remaining members are visibility and size values that views read, with setters that ignore null
 * or unchanged input.
 */
using log4net;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;

namespace FenmeVex.Service
{
    public class CustomService
    {
        private static readonly ILog mlog = LogManager.GetLogger("CustomService");
        private static readonly Lazy<CustomService> Lazy = new Lazy<CustomService>(() => new CustomService());
        private CustomConfigs mCustomConfigs = new CustomConfigs();
        /// <summary>
        /// Resolved once, when the single instance is created, not on each read.
        /// </summary>
        private string mCustomNemoNumberHint = Res.GetString("feedbackNemoNumber");
        private Visibility mCustomServiceNemoVisibility = Visibility.Visible;
        public static CustomService GetService()
        {
            return Lazy.Value;
        }
        
        public Visibility QRCodeVisible { get; set; } = Visibility.Visible;
        public Visibility EmailInfoVisible { get; set; } = Visibility.Visible;
        public Visibility EmailOperateVisible { get; set; } = Visibility.Visible;
        public Visibility EmailVerifyVisible { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// Starts at 469 and is never changed inside this class.
        /// </summary>
        public double EMailInputtextWidth { get; set; } = 469;
        private CustomService()
        {
        }

        public CustomConfigs CustomConfigs
        {
            set
            {
                // Null and the same reference are ignored, so a failed fetch never clears a config
                // stored earlier.
                if(value != mCustomConfigs && value != null)
                {
                    mCustomConfigs = value;
                }
            }
            get
            {
                return mCustomConfigs;
            }
        }
        /// <summary>
        /// the hint when input nemo number is empty in ReprotFeedBackView
        /// </summary>
        public string CustomNemoNumberHint
        {
            set
            {
                if(value != null && !value.Equals(mCustomNemoNumberHint))
                {
                    mCustomNemoNumberHint = value;
                }
            }
            get
            {
                return mCustomNemoNumberHint;
            }
        }

        /// <summary>
        /// get customConfig from remote rest api server
        /// </summary>
        public void RestGetCustomConfig(Action<RxHttpResult<CustomConfigs>> onNext = null)
        {
            // Both the request and the result handling run on task pool threads. Any UI work in
            // onNext must marshal to the dispatcher itself.
            NemoServiceFactory.getNemoService().AppAPI().GetCustomConfig()
                  .ObserveOn(TaskPoolScheduler.Default)
                  .SubscribeOn(TaskPoolScheduler.Default)
                  .XySubscribe((RxHttpResult<CustomConfigs> result) =>
              {
                  // onNext runs before CustomConfigs is assigned, so a callback reading
                  // CustomConfigs still sees the previous value.
                  onNext?.Invoke(result);
                  if (result.IsNoError())
                  {
                      CustomConfigs = result.Data;
                  }
                  else
                  {
                      mlog.Error("customCfg is null on onRestCustomConfigResponse");
                  }
                  // Runs whether or not the fetch succeeded, so the login window opens after the
                  // config request completes.
                  if (!AccountService.GetService().IsLoginSuccessed)
                  {
                      AppUIState.getIntance().OpenLoginWindow(null, false);
                  }

              }, (Exception errData) =>
              {
                  // On error the callback receives null rather than a result object, so callbacks
                  // must handle null.
                  onNext?.Invoke(null);
                  mlog.Error("customCfg is null on onRestCustomConfigResponse");
                  if (!AccountService.GetService().IsLoginSuccessed)
                  {
                      AppUIState.getIntance().OpenLoginWindow(null, false);
                  }
              });
        }

        /// <summary>
        /// Custom NemoService 是否可见
        /// 非default租户其他区域均不可见
        /// </summary>
        public Visibility CustomServiceNemoVisibility
        {
            get
            {
                // Outside the default partition the getter overwrites the field with Collapsed on
                // every read. A value set to Visible is therefore returned only while the address
                // stays in the default partition.
                if(!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                {
                    mCustomServiceNemoVisibility = Visibility.Collapsed;
                }
                return mCustomServiceNemoVisibility;
            }
            set
            {
                mCustomServiceNemoVisibility = value;
            }
        }
    }
}
