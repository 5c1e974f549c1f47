/*
 * Keeps app-wide configuration in one lazily created instance. Per-user local settings are loaded
 * once from StringDbManager, keyed by the login identity, and each Update method saves the cached
 * object back under the identity current at that moment. CheckCommonDebugConfigFile reads an
 * optional JSON file from the user profile and passes any proxy settings to NetworkService.
 * GetTitle picks a window title resource by the build's customization key. The remaining methods
 * forward configuration requests to the nemo service.
 */
using log4net;
using FenmeVex.Model;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.IO;
using System.Windows;

namespace FenmeVex.Service
{
    /// <summary>
    /// Shape of the JSON debug file parsed by CheckCommonDebugConfigFile. A null proxy entry leaves
    /// that proxy untouched, and upgradeEnable starts true unless the parsed data sets it.
    /// </summary>
    public class CommonDebugConfig
    {
        public ProxyConfig tcpProxyConfig;
        public ProxyConfig udpProxyConfig;
        public bool upgradeEnable = true;
    }

    public class ConfigService
    {
        private static readonly ILog mlog = LogManager.GetLogger("ConfigService");

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds exactly one instance on the first
        /// GetService call, even when callers race.
        /// </summary>
        private static readonly Lazy<ConfigService> Lazy = new Lazy<ConfigService>(() => new ConfigService());

        /// <summary>
        /// Cache for the per-user settings. Null means not loaded yet, and the LocalSetting getter
        /// fills it.
        /// </summary>
        private LocalSetting mlocalSetting = null;

        public CommonDebugConfig DebugConfig { get; set; } = new CommonDebugConfig();

        public EOPCustomizedConfig EopCustomizedConfig { get; set; } = new EOPCustomizedConfig();

        public EnterpriseConfig EnterpriseConfig { get; set; } = new EnterpriseConfig();

        public static ConfigService GetService()
        {
            return Lazy.Value;
        }

        public bool EnableInfinitePageFlip { get; set; } = false;

        public bool IsToolBarUCAnnotationButtonEnabled { get; set; } = false;

        public bool ShowRecordInCall { get; set; } = false;
        public ServerConfigResponse ServerConfig { get; set; } = new ServerConfigResponse();

        private ConfigService()
        {
        }
        public LocalSetting LocalSetting 
        {
            get 
            {
                // The identity is read on every get but used only for the first load. After that
                // the cached object is returned even if another user logs in, until something
                // assigns LocalSetting; assigning null forces a reload.
                string userId = AccountService.GetService().LoginResponse?.indentity;
                if(mlocalSetting == null)
                {
                    mlocalSetting = StringDbManager.GetInstance().GetLocalSetting(userId);
                }
                return mlocalSetting;
            }
            set { mlocalSetting = value; }
        }
        /// <summary>
        /// The getter reads through LocalSetting, so it can trigger the first load. The setter
        /// stores and persists the value through UpdateContentShareAudioConfig.
        /// </summary>
        public bool EnableContentAudio
        {
            get { return LocalSetting.EnableShareAudio; }
            set { UpdateContentShareAudioConfig(value); }
        }

        public bool EnableShowToolbarIncall
        {
            get
            {
                string message = DatabaseService.GetService().GetCommonStringInfo("enableShowToolbarIncall");
                bool enableShowToolbarIncall = false;
                // A missing key or unparsable text leaves the default false. The setter writes
                // "True" or "False", which bool.TryParse accepts case-insensitively.
                bool.TryParse(message, out enableShowToolbarIncall);
                return enableShowToolbarIncall;
            }
            set
            {
                DatabaseService.GetService().UpdateCommonStringInfo("enableShowToolbarIncall", value.ToString());
            }
        }

        public void CreateAecDebugConfigFile() 
        {
            string home = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\aelog.config";
            // Overwrites any existing file and writes it in the system default ANSI code page, not
            // UTF-8.
            string content = "Enabled 1\n" +
                            "DumpMask 3\n" +
                            "All 3\n";
            File.WriteAllText(home, content, System.Text.Encoding.Default);
        }

        public static void DeleteAecDebugConfigFile()
        {
            string home = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\aelog.config";
            if (File.Exists(home))
            {
                File.Delete(home);
            }
        }

        public void CheckCommonDebugConfigFile() 
        {
            string home = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\nemoDebug.config";

            //调试配置项
            try
            {
                // With no file, nothing changes and DebugConfig keeps its current value.
                if(File.Exists(home))
                {
                    string cfgContent = File.ReadAllText(home, System.Text.Encoding.UTF8);
                    mlog.Debug("common debug file cfgContent:　"+cfgContent);
                    CommonDebugConfig config = (CommonDebugConfig)JsonUtil.toObject(cfgContent, typeof(CommonDebugConfig));
                    if(config != null)
                    {
                        // A proxy is applied only when its section exists, enable is true and host
                        // is non-empty. For example, enable true with host "" skips the call.
                        if(config.tcpProxyConfig != null && config.tcpProxyConfig.enable && (config.tcpProxyConfig.host != null) && config.tcpProxyConfig.host.Length > 0)
                        {
                            NetworkService.GetService().SetWebProxy(config.tcpProxyConfig.host, config.tcpProxyConfig.port, 1024);
                        }

                        if (config.udpProxyConfig != null && config.udpProxyConfig.enable && (config.udpProxyConfig.host != null) && config.udpProxyConfig.host.Length > 0)
                        {
                            NetworkService.GetService().SetMediaProxy(config.udpProxyConfig.host, config.udpProxyConfig.port);
                        }

                        // DebugConfig is replaced only after both proxy steps have run. A parse
                        // that yields null keeps the previous config.
                        DebugConfig = config;
                    }
                }
            }
            catch(Exception error)
            {
                // Any failure in reading, parsing or a proxy call is only logged. A TCP proxy
                // already set before a later failure stays applied, and DebugConfig is not
                // replaced.
                mlog.Debug("common debug file error:　"+error.ToString());
            }
        }

        

        public void UpdatePwdWillExpireHintConfig(bool isHinted, bool isNotHintAgain)
        {
            // Writes straight into the cached object, then saves it through the LocalSetting
            // getter, which returns that same instance, keyed by the current login identity.
            mlocalSetting.isPasswordWillExpireHinted = isHinted;
            mlocalSetting.isNotHintPwdWillExpireChecked = isNotHintAgain;
            StringDbManager.GetInstance().UpdateLocalSetting(AccountService.GetService().LoginResponse?.indentity, LocalSetting);
        }

        public void UpdatePwdWillExpireHintForExit()
        {
            if (mlocalSetting != null)
            {
                // The hinted flag is copied from the "do not hint again" choice. If that choice is
                // false, hinted becomes false; if it is true, hinted becomes true.
                mlocalSetting.isPasswordWillExpireHinted = mlocalSetting.isNotHintPwdWillExpireChecked;
                mlocalSetting.isNeedHandlePwdExpire = false;
                StringDbManager.GetInstance().UpdateLocalSetting(AccountService.GetService().LoginResponse?.indentity, LocalSetting);
            }
        }

        public void UpdateContentShareAudioConfig(bool enableShareAudio)
        {
            mlocalSetting.EnableShareAudio = enableShareAudio;
            StringDbManager.GetInstance().UpdateLocalSetting(AccountService.GetService().LoginResponse?.indentity, LocalSetting);
        }

        public void OnRestCustomConfigResponse(CustomConfigs configs)
        {
            App.RunOnUIThread(() =>
            {
            });
        }

        public string GetTitle()
        {
            // Compares the customization key with a fixed set of keys and returns the matching
            // title resource. Any other key yields an empty string. FindResource throws if a key
            // is absent, and the cast throws if the resource is not a string.
            if(VersionUtil.CustomerizedKey.Equals("lanvonor"))
            {
                return (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
            }
            else if(VersionUtil.CustomerizedKey.Equals("lorlelia"))
            {
                return (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
            }
            else if(VersionUtil.CustomerizedKey.Equals("valsaza"))
            {
                return (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
            }
            else if(VersionUtil.CustomerizedKey.Equals("mitaro"))
            {
                return (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
            }
            else if(VersionUtil.CustomerizedKey.Equals("synoto"))
            {
                return (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");
            }


            return string.Empty;
        }

        public void SetJsonConfig(string json)
        {
            NemoServiceFactory.getNemoService().SetJsonConfig(json);
        }

        public void SetDeviceConfig(DeviceConfigs deviceConfigs)
        {
            NemoServiceFactory.getNemoService().setDeviceConfig(deviceConfigs);
        }

        private void OnRestGetCustomConfig(CustomConfigs config)
        {

        }

        /// <summary>
        /// configType defaults to "all". The request is only forwarded, and nothing is returned
        /// here.
        /// </summary>
        public void RestGetMultiConfig(string userId, long updateTimeMillis, string configType = "all")
        {
            NemoServiceFactory.getNemoService().restGetMultiConfig(userId, updateTimeMillis, configType);
        }

        public string ClientIm
        {
            get
            {
                // Null when ServerConfig has been set to null.
                return ServerConfig?.clientIm;
            }
        }
    }
}
