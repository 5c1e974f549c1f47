/*
 * Holds UI customization settings in one lazily created shared instance and notifies listeners
 * through public delegate fields. EnableChangePassword is stored inside UIConfig and raises the
 * whole-config event only when the value actually changes. The record-setting and HR-record flags
 * live in their own fields, start as true, and raise their own events on every assignment, even an
 * unchanged one.
 */
using System;
using log4net;
using VellaLix.Module.RestAPI;

namespace FenmeVex.Service
{
    public class UICustomConfigService
    {
        private static readonly ILog mlog = LogManager.GetLogger("UICustomConfigService");

        private static readonly Lazy<UICustomConfigService> Lazy =
            new Lazy<UICustomConfigService>(() => new UICustomConfigService());

        public static UICustomConfigService GetService()
        {
            return Lazy.Value;
        }

        private UICustomConfigService()
        {
        }

        /// <summary>
        /// Replacing this object raises no event, so listeners to OnUICustomizationConfigsChanged
        /// see the new instance only when EnableChangePassword next changes.
        /// </summary>
        public UICustomizationConfigs UIConfig { get; set; } = new UICustomizationConfigs();
        
        private bool mRecordSettingVisible = true;
        private bool mEnableHrRecord = true;

        public bool EnableChangePassword
        {
            get
            {
                return UIConfig.enableChangePassword;
            }
            set
            {

                if (UIConfig.enableChangePassword != value)
                {
                    UIConfig.enableChangePassword = value;
                    OnUICustomizationConfigsChanged?.Invoke(UIConfig);
                }
            }
        }

        public Action<bool> OnRecordSettingVisibleChanged;

        public bool RecordSettingVisible
        {
            get
            {
                return mRecordSettingVisible;
            }
            set
            {
                // No equality check here, so setting the same value again still fires the handler.
                mRecordSettingVisible = value;
                OnRecordSettingVisibleChanged?.Invoke(mRecordSettingVisible);
            }
        }

        public Action<bool> OnEnableHrRecordChanged;

        public bool EnableHrRecord
        {
            get
            {
                return mEnableHrRecord;
            }
            set
            {
                mEnableHrRecord = value;
                OnEnableHrRecordChanged?.Invoke(mEnableHrRecord);
            }
        }

        /// <summary>
        /// As a plain public field, any caller can overwrite or clear this handler, and assigning
        /// with = drops earlier subscribers.
        /// </summary>
        public Action<UICustomizationConfigs> OnUICustomizationConfigsChanged;
    }
}
