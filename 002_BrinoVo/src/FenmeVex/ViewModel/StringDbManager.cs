/*
 * Keeps per-account settings and status as JSON strings in the database's common string table,
 * keyed by a fixed prefix followed by the account. One lazily built instance serves all callers.
 * The private Get and Update build the key and convert the JSON, while each public pair fixes the
 * prefix and the type. An empty or unreadable entry reads as null, which the two settings getters
 * replace with defaults before stamping the account onto the result.
 */
using System;
using log4net;
using FenmeVex.Service;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 按账号保存的本地设置：以 JSON 字符串存在数据库的公共字符串表中（键为 CommonStringTable 前缀 + 账号）
    /// </summary>
    public class StringDbManager
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(StringDbManager));

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when first calls
        /// race on several threads.
        /// </summary>
        private static readonly Lazy<StringDbManager> Lazy = new Lazy<StringDbManager>(() => new StringDbManager());

        public static StringDbManager GetInstance()
        {
            return Lazy.Value;
        }

        private StringDbManager()
        {
        }

        private T Get<T>(string prefix, string account) where T : class
        {
            string json = DatabaseService.GetService().GetCommonStringInfo(prefix + account);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Bad JSON is logged and read as absent, so a corrupt row gives the same result as no
            // row.
            try
            {
                return JsonUtil.toObject(json, typeof(T)) as T;
            }
            catch (Exception e)
            {
                Log.Error("read " + prefix + " error: " + e.Message);
                return null;
            }
        }

        private void Update(string prefix, string account, object value)
        {
            // A null value is written as an empty string, which Get reads back as null.
            DatabaseService.GetService().UpdateCommonStringInfo(prefix + account, value == null ? string.Empty : JsonUtil.toJson(value));
        }

        public LocalSetting GetLocalSetting(string account)
        {
            var setting = Get<LocalSetting>(CommonStringTable.PrefixLocalSetting, account) ?? LocalSetting.DefaultSetting();
            // The account passed in overrides whatever account the stored JSON held, and a null
            // account becomes empty.
            setting.account = account ?? string.Empty;
            return setting;
        }

        public void UpdateLocalSetting(string account, LocalSetting setting)
        {
            Update(CommonStringTable.PrefixLocalSetting, account, setting);
        }

        /// <summary>
        /// 保存当前账号的本地设置
        /// </summary>
        public void UpdateLocalSetting()
        {
            var setting = ConfigService.GetService().LocalSetting;
            UpdateLocalSetting(setting.account, setting);
        }

        public LocalAppSetting GetLocalAppSetting(string account)
        {
            var setting = Get<LocalAppSetting>(CommonStringTable.PrefixLocalAppSetting, account) ?? new LocalAppSetting();
            setting.Account = account ?? string.Empty;
            return setting;
        }

        public void UpdateLocalAppSetting(string account, LocalAppSetting setting)
        {
            Update(CommonStringTable.PrefixLocalAppSetting, account, setting);
        }

        public AccountStatus GetAccountStatus(string account)
        {
            return Get<AccountStatus>(CommonStringTable.PrefixAccountStatus, account);
        }

        public void UpdateAccountStatus(string account, AccountStatus status)
        {
            Update(CommonStringTable.PrefixAccountStatus, account, status);
        }
    }
}
