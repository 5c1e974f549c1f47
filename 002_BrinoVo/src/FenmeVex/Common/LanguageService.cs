/*
 * Keeps the application's UI language in a process-wide singleton. Construction loads the language
 * list from Res and picks its first entry. InitLanguageConfig reads the saved code from a registry
 * key under HKEY_CURRENT_USER that is chosen by CustomerizedKey, and turns it into three values:
 * the UI code, the web locale in AppUtils.sH5Locale, and the error-text code passed to AppUIState.
 * It then merges three XAML string dictionaries into the application resources. SwitchLanguage
 * repeats this for a list entry and writes the code back to the same key. InitLanguageConfig must
 * run first, since it creates the dictionaries that SwitchLanguage removes and refills.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using log4net;
using Microsoft.Win32;
using VellaLix.Module;
using FenmeVex.View;
using FenmeVex.View.Utils;
using UICommons.Base;

namespace FenmeVex.Common
{
    public class LanguageService
    {
        private static readonly object LockObj = new object();
        private static ILog log = LogManager.GetLogger("LanguageService");
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when several
        /// threads call GetService at the same time.
        /// </summary>
        private static readonly Lazy<LanguageService> Lazy = new Lazy<LanguageService>(() => new LanguageService());

        /// <summary>
        /// Filled in the constructor and never empty, because it falls back to one default entry.
        /// </summary>
        private ObservableCollection<LanguageInfo> languageCollection;

        private String currentH5Language;

        /// <summary>
        /// {0} takes a language code; for example, zh-CN gives
        /// ..\Resources\string\string.zh-CN.xaml, which is used as a relative URI.
        /// </summary>
        private const string DefaultStringPath = "..\\Resources\\string\\string.{0}.xaml";
        private const string CountryCodePath = "..\\Resources\\string\\CountryCode.{0}.xaml";
        private const string AppBasicPath = "..\\Resources\\string\\AppBasic.{0}.xaml";
        private ResourceDictionary commonStrDict;
        private ResourceDictionary countryCodeDict;
        private ResourceDictionary appBasicDict;
        public LanguageInfo CurrentLanguageInfo { get; private set; }

        public string CurrentLanguageCode { get; private set; }

        /// <summary>
        /// Holds either a short code (CN, TW, EN) from the mapping in InitLanguageConfig or a full
        /// code. GetErrorCodeLanguage accepts both forms.
        /// </summary>
        public string currentErrorLanguage { get; private set; }

        public const string LanguageZhCn = "zh-CN";
        public const string LanguageZhTw = "zh-TW";
        public const string LanguageZhEn = "zh-EN";
        public const string H5En = "en-US";
        public const string ErrorCodeZhCn = "CN";
        public const string ErrorCodeZhTw = "TW";
        public const string ErrorCodeEn = "EN";

        /// <summary>
        /// Short values that may be stored in the registry instead of a language code.
        /// InitLanguageConfig maps them to zh-EN, zh-CN and zh-TW.
        /// </summary>
        public const string LanguageEn0 = "0";
        public const string LanguageZhHans = "zh-Hans";
        public const string LanguageZh1 = "1";
        public const string LanguageZhTw2 = "2";

        public static LanguageService GetService()
        {
            return Lazy.Value;
        }

        private LanguageService()
        {
            InitLanguageInfos();
        }

        private void InitLanguageInfos()
        {
            languageCollection = new ObservableCollection<LanguageInfo>();
            var arr = Res.GetArray<LanguageInfo>("LanguageList");
            // A null or empty array falls back to the single zh-CN default entry, so index 0 below
            // always exists.
            if (arr != null && arr.Length > 0)
            {
                foreach (var languageInfo in arr)
                {
                    languageCollection.Add(languageInfo);
                }
            }
            else
            {
                languageCollection.Add(new LanguageInfo());
            }

            CurrentLanguageInfo = languageCollection[0];
            CurrentLanguageCode = CurrentLanguageInfo.Code;
        }

        public void InitLanguageConfig()
        {
            commonStrDict = new ResourceDictionary();
            countryCodeDict = new ResourceDictionary();
            appBasicDict = new ResourceDictionary();
            // The key under torrera is read first. For the four customization keys below, the
            // value is read again from another key and the first result is discarded. This chain
            // must match the path chosen in SwitchLanguage, or a switched language is not found on
            // the next start.
            var defaultCode = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\torrera", "LanguageViewModel");
            if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("renledex"))
            {
                defaultCode = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\BeldaNia", "LanguageViewModel");
            }
            else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("Welratix"))
            {
                defaultCode = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\WelraTixClient", "LanguageViewModel");
            }
            else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("melmerix"))
            {
                defaultCode = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\melmerix", "LanguageViewModel");
            }
            else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("ouc"))
            {
                defaultCode = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\ouc", "LanguageViewModel");
            }

            // A missing or blank value behaves like zh-Hans, so the zh-CN dictionaries load.
            if (string.IsNullOrWhiteSpace(defaultCode))
                defaultCode = LanguageZhHans;

            // Short values go through the switch. For example, 0 loads the zh-EN files and sets
            // error code EN and web locale en-US, while 1 and zh-Hans both load zh-CN.
            if(defaultCode == LanguageZhHans || defaultCode == LanguageZh1 || defaultCode == LanguageEn0 ||
               defaultCode == LanguageZhTw2)
            {
                switch (defaultCode)
                {
                    case LanguageZhHans:
                    case LanguageZh1:
                        commonStrDict.Source = GetDefaultStringUri(LanguageZhCn);
                        countryCodeDict.Source = GetCountryCodeUri(LanguageZhCn);
                        appBasicDict.Source = GetAppBasicUri(LanguageZhCn);
                        CurrentLanguageCode = LanguageZhCn;
                        currentErrorLanguage = ErrorCodeZhCn;
                        currentH5Language = LanguageZhCn;
                        break;
                    case LanguageEn0:
                        commonStrDict.Source = GetDefaultStringUri(LanguageZhEn);
                        countryCodeDict.Source = GetCountryCodeUri(LanguageZhEn);
                        appBasicDict.Source = GetAppBasicUri(LanguageZhEn);
                        CurrentLanguageCode = LanguageZhEn;
                        currentErrorLanguage = ErrorCodeEn;
                        currentH5Language = H5En;
                        break;
                    case LanguageZhTw2:
                        commonStrDict.Source = GetDefaultStringUri(LanguageZhTw);
                        countryCodeDict.Source = GetCountryCodeUri(LanguageZhTw);
                        appBasicDict.Source = GetAppBasicUri(LanguageZhTw);
                        CurrentLanguageCode = LanguageZhTw;
                        currentErrorLanguage = ErrorCodeZhTw;
                        currentH5Language = LanguageZhTw;
                        break;
                }
            }
            else
            {
                // Any other value is used directly as the file-name code. For example, zh-TW gives
                // error code TW and web locale zh-TW, and zh-EN gives EN and en-US. A code without
                // the zh- prefix, such as en-US, keeps the full code, which GetErrorCodeLanguage
                // maps to its default.
                commonStrDict.Source = GetDefaultStringUri(defaultCode);
                countryCodeDict.Source = GetCountryCodeUri(defaultCode);
                appBasicDict.Source = GetAppBasicUri(defaultCode);
                CurrentLanguageCode = defaultCode;
                currentH5Language = defaultCode == LanguageZhEn ? H5En : defaultCode;
                currentErrorLanguage = defaultCode;

                if (currentErrorLanguage.StartsWith("zh-"))
                {
                    currentErrorLanguage = currentErrorLanguage.Replace("zh-", string.Empty);
                }
            }

            // FirstOrDefault gives null when the code is not in the list, which leaves
            // CurrentLanguageInfo null.
            CurrentLanguageInfo = GetLanguageInfoByCode(CurrentLanguageCode);

            log.Info("InitLanguageConfig, CurrentLanguageCode:" + CurrentLanguageCode + ", currentH5Language:" + currentH5Language + ", currentErrorLanguage:" + currentErrorLanguage);

            AppUtils.sH5Locale = currentH5Language;
            // In WPF a dictionary merged later wins on duplicate keys, so entries in appBasicDict
            // take precedence over the other two.
            Application.Current.Resources.MergedDictionaries.Add(commonStrDict);
            Application.Current.Resources.MergedDictionaries.Add(countryCodeDict);
            Application.Current.Resources.MergedDictionaries.Add(appBasicDict);
            AppUIState.getIntance().UpdataViewModelData(currentErrorLanguage);
        }

        public LanguageInfo GetLanguageInfoByCode(string code)
        {
            return System.Linq.Enumerable.FirstOrDefault(languageCollection, info => info.Code == code);
        }

        /// <summary>
        /// Only the zh-EN code counts as English.
        /// </summary>
        public bool IsEnglish() => CurrentLanguageCode == LanguageZhEn;

        public bool IsChinese() => CurrentLanguageCode == LanguageZhCn || CurrentLanguageCode == LanguageZhTw;

        /// <summary>
        /// The short and full forms of a language map to the same value. Anything else, including a
        /// null value before InitLanguageConfig runs, falls through to ZH_CN.
        /// </summary>
        public VellaLix.Utils.Common.ErrorCode.ErrorCodeLanguage GetErrorCodeLanguage()
        {
            switch (currentErrorLanguage)
            {
                case ErrorCodeZhCn:
                case LanguageZhCn:
                    return VellaLix.Utils.Common.ErrorCode.ErrorCodeLanguage.ErrorCode_ZH_CN;
                case ErrorCodeZhTw:
                case LanguageZhTw:
                    return VellaLix.Utils.Common.ErrorCode.ErrorCodeLanguage.ErrorCode_ZH_TW;
                case ErrorCodeEn:
                case LanguageZhEn:
                    return VellaLix.Utils.Common.ErrorCode.ErrorCodeLanguage.ErrorCode_EN_US;
                default:
                    return VellaLix.Utils.Common.ErrorCode.ErrorCodeLanguage.ErrorCode_ZH_CN;
            }
        }

        public ObservableCollection<LanguageInfo> GetLanguageCollection()
        {
            return languageCollection;
        }

        /// <summary>
        /// Returns 0 both for a match at the first entry and for no match at all, so callers cannot
        /// tell the two apart.
        /// </summary>
        public int GetCurrentLanguageIndex()
        {
            for (int index = 0; index < languageCollection.Count; index++)
            {
                var info = languageCollection[index];
                if (info.Code == CurrentLanguageCode)
                {
                    return index;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only negative indices are rejected. An index past the last entry makes the collection
        /// indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public void SwitchLanguage(int index)
        {
            log.Info(string.Format("SwitchLanguage, index:{0}", index));
            if (index < 0)
            {
                log.Info("SwitchLanguage index < 0!");
                return;
            }

            var info = languageCollection[index];
            CurrentLanguageInfo = info;

            // The dictionaries are removed before their Source changes and added back afterwards,
            // in the same order as in InitLanguageConfig, so the merged resources load the new
            // files. Contains prevents removing a dictionary that is not merged.
            if (Application.Current.Resources.MergedDictionaries.Contains(commonStrDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(commonStrDict);
            }

            if (Application.Current.Resources.MergedDictionaries.Contains(appBasicDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(appBasicDict);
            }

            if (Application.Current.Resources.MergedDictionaries.Contains(countryCodeDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(countryCodeDict);
            }

            commonStrDict.Source = GetDefaultStringUri(CurrentLanguageInfo.Code);
            appBasicDict.Source = GetAppBasicUri(CurrentLanguageInfo.Code);
            countryCodeDict.Source = GetCountryCodeUri(CurrentLanguageInfo.Code);
            Application.Current.Resources.MergedDictionaries.Add(commonStrDict);
            Application.Current.Resources.MergedDictionaries.Add(countryCodeDict);
            Application.Current.Resources.MergedDictionaries.Add(appBasicDict);
            CurrentLanguageCode = CurrentLanguageInfo.Code;
            // Unlike InitLanguageConfig, this always uses the full code, for example zh-TW rather
            // than TW, so AppUIState receives a different form of the code from each path.
            currentErrorLanguage = CurrentLanguageInfo.Code;
            currentH5Language = CurrentLanguageInfo.Code == LanguageZhEn ? H5En : CurrentLanguageInfo.Code;
            AppUtils.sH5Locale = currentH5Language;
            var customerKey = VellaLix.Utils.Common.VersionUtil.CustomerizedKey;
            // Must stay in step with the keys read in InitLanguageConfig.
            var regPath = customerKey.Equals("renledex") ? "SOFTWARE\\Classes\\BeldaNia"
                : customerKey.Equals("Welratix") ? "SOFTWARE\\Classes\\WelraTixClient"
                : customerKey.Equals("melmerix") ? "SOFTWARE\\Classes\\melmerix"
                : customerKey.Equals("ouc") ? "SOFTWARE\\Classes\\ouc"
                : "SOFTWARE\\Classes\\torrera";
            // Stores the language code rather than a short value, so the next start takes the else
            // branch of InitLanguageConfig.
            UICommons.Base.Utils.WriteRegedit(Registry.CurrentUser, regPath, "LanguageViewModel", CurrentLanguageInfo.Code, RegistryValueKind.String);
            AppUIState.getIntance().UpdataViewModelData(currentErrorLanguage);
            log.Info("SwitchLanguage, CurrentLanguageCode:" + CurrentLanguageCode + ", currentH5Language:" + currentH5Language + ", currentErrorLanguage:" + currentErrorLanguage);
        }

        public string GetDefaultStringPath(string language)
        {
            return string.Format(DefaultStringPath, language);
        }

        public Uri GetDefaultStringUri(string language)
        {
            return new Uri(GetDefaultStringPath(language), UriKind.Relative);
        }

        public string GetCountryCodePath(string language)
        {
            return string.Format(CountryCodePath, language);
        }

        public Uri GetCountryCodeUri(string language)
        {
            return new Uri(GetCountryCodePath(language), UriKind.Relative);
        }

        public string GetAppBasicPath(string language)
        {
            return string.Format(AppBasicPath, language);
        }

        public Uri GetAppBasicUri(string language)
        {
            return new Uri(GetAppBasicPath(language), UriKind.Relative);
        }

        public int GetSimplifiedChineseCountryCodeIndex()
        {
            return IsEnglish() ? 42 : 225;
        }
    }

    /// <summary>
    /// List entry that pairs a code used in the resource file names with a display name. The
    /// parameterless constructor gives the zh-CN default used when no list is configured.
    /// </summary>
    public class LanguageInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public const string DefaultCode = "zh-CN";
        public const string DefaultName = "简体中文";

        public LanguageInfo(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public LanguageInfo()
        {
            Code = DefaultCode;
            Name = DefaultName;
        }
    }
}
