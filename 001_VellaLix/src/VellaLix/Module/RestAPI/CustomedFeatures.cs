/*
 * Models configurable feature entries read from JSON and picks each entry's label for a locale.
 * CustomedFeatureItem holds the deserialized fields together with the numeric sourceType and
 * status codes and the fixed string ids they are compared with. iconImage is excluded from JSON,
 * so it can hold a loaded image next to the data. GetDisplayName4Locale parses the i18nNames JSON
 * text into FeatureItemDisplayName on every call, chooses one field by locale, and falls back to
 * displayName. CustomedFeatures wraps an array of these items.
 */
using Newtonsoft.Json;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The fields are public so the JSON serializer fills them by name. The const values are
    /// static, so they never appear in a serialized item.
    /// </summary>
    public class CustomedFeatureItem
    {
        /// <summary>
        /// H5半屏（H5插件）
        /// </summary>
        public const int SOURCE_TYPE_H5_HALF = 0;

        /// <summary>
        /// H5全屏（Touch插件）
        /// </summary>
        public const int SOURCE_TYPE_H5_FULL = 1;

        /// <summary>
        /// Android（androidPackage第三方应用）
        /// </summary>
        public const int SOURCE_TYPE_THIRD_PARTY = 2;

        /// <summary>
        /// AndroidMain（androidPackage第三方应用，并在前台展示）
        /// </summary>
        public const int SOURCE_TYPE_THIRD_PARTY_MAIN = 3;

        /// <summary>
        /// AndroidMain（Internal第三方应用，并在前台展示）
        /// </summary>
        public const int SOURCE_TYPE_INTERNAL_MAIN = 4;

        /// <summary>
        /// Android，在Home界面右侧展示智能生活入口
        /// </summary>
        public const int SOURCE_TYPE_SMART_HOME_APPS = 5;

        /// <summary>
        /// Android   在Home界面室内寻址路由器内置应用
        /// </summary>
        public const int SOURCE_TYPE_INTERNAL_HOME = 6;

        /// <summary>
        /// 四个Icon占位符，1-可以用容器页面URL：统计
        /// </summary>
        public const int SOURCE_TYPE_PLACEHOLDER_1 = 8;

        /// <summary>
        /// 四个Icon占位符，2-可以用容器页面URL：预约会议
        /// </summary>
        public const int SOURCE_TYPE_PLACEHOLDER_2 = 9;

        /// <summary>
        /// 四个Icon占位符，3-可以用容器页面URL：会议入口/发起会议
        /// </summary>
        public const int SOURCE_TYPE_PLACEHOLDER_3 = 10;

        /// <summary>
        /// 四个Icon占位符，4-可以用容器页面URL：通讯录
        /// </summary>
        public const int SOURCE_TYPE_PLACEHOLDER_4 = 11;

        /// <summary>
        /// 设备主界面图片URL
        /// </summary>
        public const int SOURCE_TYPE_MAIN_IMAGE = 13;

        /// <summary>
        /// 应用中心，固定入口ID。
        /// 此应用Item的icon、displayName、url为客户端的默认值，管平台传值无效，type为16
        /// Windows为HomeAppCenter.html地址
        /// </summary>
        public const string SOURCE_APP_CENTER = "EXTRA_APP_CENTER";

        /// <summary>
        /// 应用中心
        /// </summary>
        public const string SOURCE_HOME_APP_CENTER = "NEMO_HOME_APP_CENTER";

        /// <summary>
        /// 收音机，固定入口ID
        /// </summary>
        public const string SOURCE_INTERNAL_RADIO = "EXTRA_APP_RADIO";

        /// <summary>
        /// 相册，固定入口ID
        /// </summary>
        public const string SOURCE_INTERNAL_PHOTO = "EXTRA_APP_PHOTOALBUM";

        /// <summary>
        /// 语音调试，固定入口ID
        /// </summary>
        public const string SOURCE_INTERNAL_SPEECH_DEBUG = "EXTRA_APP_SPEECHDEBUG";

        /// <summary>
        /// 系统设置，固定入口ID
        /// </summary>
        public const string SOURCE_INTERNAL_SETTINGS = "EXTRA_APP_SETTINGS";

        /// <summary>
        /// Dory设备联调，固定入口ID
        /// </summary>
        public const string SOURCE_INTERNAL_DORY_CONNECTION = "EXTRA_DORY_CONNECTION";

        /// <summary>
        /// 通讯录
        /// </summary>
        public const string SOURCE_CONTACT_LIST = "EXTRA_CONTACT_LIST";

        /// <summary>
        /// 通知中心，固定入口ID
        /// </summary>
        public const string SOURCE_NOTIFICATION_CENTER = "EXTRA_NOTIFICATION_CENTER";

        /// <summary>
        /// 本地录像，固定入口ID
        /// </summary>
        public const string SOURCE_LOCAL_RECORD = "EXTRA_APP_LOCALRECORD";

        /// <summary>
        /// 点击系统底部电话聊天进入这个页面.
        /// </summary>
        public const string SOURCE_HOME_TELPHONE = "NEMO_HOME_TELPHONE";

        /// <summary>
        /// 日历
        /// </summary>
        public const string SOURCE_EXTRA_NEMO_CALENDAR = "EXTRA_NEMO_CALENDAR";

        /// <summary>
        /// 时间，固定入口ID
        /// </summary>
        public const string SOURCE_CLOCK = "APPWIDGET_CLOCK";

        /// <summary>
        /// 天气，固定入口ID
        /// </summary>
        public const string SOURCE_WEATHER = "APPWIDGET_WEATHER";

        /// <summary>
        /// 简化会场，固定入口ID
        /// </summary>
        public const string SOURCE_LARGESCREEN = "APPWIDGET_LARGESCREEN";

        /// <summary>
        /// 消息中心，固定入口ID
        /// </summary>
        public const string SOURCE_MESSAGE_CENTER = "APPWIDGET_MESSAGE_CENTER";

        /// <summary>
        /// 我的日程，固定入口ID
        /// </summary>
        public const string SOURCE_SCHEDULE = "APPWIDGET_SCHEDULE";

        /// <summary>
        /// 入会码，固定入口ID
        /// </summary>
        public const string SOURCE_QRCODE = "APPWIDGET_QRCODE";

        /// <summary>
        /// iwei系统设置
        /// </summary>
        public const string SOURCE_SETTINGS = "nemo.itent.action.activity.systemsettings";

        /// <summary>
        /// iwei通讯录
        /// </summary>
        public const string SOURCE_CONTACT = "EXTRA_CONTACT_LIST";

        /// <summary>
        /// The STATUS_* codes are the values of status. Because an int defaults to 0, an item whose
        /// JSON has no status reads as STATUS_ENABLE.
        /// </summary>
        public const int STATUS_ENABLE = 0;

        public const int STATUS_HIDDEN = 1;

        public const int STATUS_DISABLE = 2;

        /// <summary>
        /// 代表后台应用，区分前台运行的应用
        /// </summary>
        public const int STATUS_BACKGROUND = 3;

        /// <summary>
        /// JsonIgnore keeps deserialization from filling this field. It stays null unless code
        /// assigns an image.
        /// </summary>
        [JsonIgnore]
        public BitmapImage iconImage = null;

        /// <summary>
        /// The string constants above are the fixed ids this field is compared against.
        /// </summary>
        public string id;

        public int type;

        /// <summary>
        /// Holds one of the SOURCE_TYPE_* integers. The values 7 and 12 have no constant here.
        /// </summary>
        public int sourceType;

        /// <summary>
        /// One of the STATUS_* codes. A value outside 0 to 3 has no constant.
        /// </summary>
        public int status;

        public string displayName;

        public string icon;

        public string url;

        /// <summary>
        /// 优先级：1 位 Placehoder；2 位往后排队
        /// 小于 4 的条目放在前四个位置，需要处理 sort 成员变量
        /// 大于 8 的条目放在底部；第一条放在设置 display=block，其他的放在 popframe
        /// </summary>
        public int priority;

        /// <summary>
        /// Raw JSON text with en_US, zh_TW and zh_CN keys. It is parsed on demand rather than
        /// stored as an object.
        /// </summary>
        public string i18nNames;

        public bool hasMainShortcut;

        public int occupySize;

        public string extraConfig;
        /// <summary>
        /// These three flags default to false, so an item whose JSON leaves them out has them off.
        /// </summary>
        public bool enableAudio = false;
        public bool enableVideo = false;
        public bool backgroundRun = false;

        /// <summary>
        /// Returns the label for a locale, or displayName when no usable translation exists.
        /// Example: locale "fr_FR" with i18nNames {"zh_CN":"A"} returns "A". If zh_CN is missing or
        /// empty, or i18nNames is null or empty, the method returns displayName.
        /// </summary>
        public string GetDisplayName4Locale(string locale)
        {
            string displayName = string.Empty;
            if (!string.IsNullOrEmpty(this.i18nNames))
            {
                // Parsed again on every call. If the result is not a FeatureItemDisplayName, the
                // as-cast gives null and the plain displayName is used.
                FeatureItemDisplayName objectNames = Utils.Common.JsonUtil.toObject(this.i18nNames, typeof(FeatureItemDisplayName)) as FeatureItemDisplayName;
                if (objectNames != null)
                {
                    // Matching is exact and case-sensitive. "en-US", "en_us" and a null locale all
                    // take the default branch and read zh_CN.
                    switch (locale)
                    {
                        case "en_US":
                            displayName = objectNames.en_US;
                            break;
                        case "zh_TW":
                            displayName = objectNames.zh_TW;
                            break;
                        default:
                            displayName = objectNames.zh_CN;
                            break;
                    }
                }
            }

            // Covers both an empty localized field and skipped parsing, so a blank translation
            // never replaces the plain name.
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = this.displayName;
            }

            return displayName;
        }
    }

    /// <summary>
    /// Target shape for i18nNames. The field names must equal the JSON keys and the locale strings
    /// used in the switch.
    /// </summary>
    public class FeatureItemDisplayName
    {
        public string en_US;
        public string zh_TW;
        public string zh_CN;
    }

    /// <summary>
    /// Wrapper whose field name is the JSON key the item array binds to.
    /// </summary>
    public class CustomedFeatures
    {
        public CustomedFeatureItem[] CustomedFeaturesArray;
    }
}
