using System.Linq;
using System.Text;

namespace VellaLix.Module.RestAPI
{
    public class ShareConferenceInfoResponse
    {
        /// <summary>
        /// a.nemo号nemo号+"#"/mcu号+#
        /// </summary>
        /// <value>The number.</value>
        public string number { get; set; }

        /// <summary>
        /// c会议密码
        /// </summary>
        /// <value>The password.</value>
        public string password { get; set; }

        /// <summary>
        /// b会议短地址 注意当没有短地址时，此字段为mcu内网地址
        /// </summary>
        /// <value>The share URL.</value>
        public string shareUrl { get; set; }

        /// <summary>
        /// 会议邀请链接
        /// </summary>
        /// <value>The invite URL.</value>
        public string inviteUrl { get; set; }

        /// <summary>
        /// 自定义协议头
        /// </summary>
        /// <value>The invok schema.</value>
        public string invokSchema { get; set; }

        /// <summary>
        /// 会议的名字
        /// </summary>
        /// <value>The name of the display.</value>
        public string displayName { get; set; }

        /// <summary>
        /// e. 混合方式入会分享的聊天室号码（设备号#为前缀）
        /// </summary>
        /// <value>The link number.</value>
        public string linkNumber { get; set; }

        /// <summary>
        /// g.混合方式入会的拨打号码
        /// </summary>
        /// <value>The pstn number.</value>
        public string pstnNumber { get; set; }

        /// <summary>
        /// f.混合方式入会分享的混合密码值
        /// </summary>
        /// <value>The voice number.</value>
        public string voiceNumber { get; set; }

        /// <summary>
        /// Determines whether this instance is null.
        /// </summary>
        /// <returns><c>true</c> if this instance is null; otherwise, <c>false</c>.</returns>
        public bool IsNull()
        {
            // Reflection covers every public property, so a property added later is checked
            // automatically, while a plain field would not be.
            var pArray = typeof(ShareConferenceInfoResponse).GetProperties();
            StringBuilder sb = new StringBuilder();
            foreach (var property in pArray)
            {
                var model = property.GetValue(this, null);
                // ?. skips null values, and whitespace-only values are dropped, so a number of "
                // " still counts as empty.
                if (!string.IsNullOrWhiteSpace(model?.ToString()))
                {
                    sb.Append(model.ToString());
                }
            }

            // True only when no value was appended, for example when password is "  " and every
            // other property is null.
            return string.IsNullOrWhiteSpace(sb.ToString());
        }
    }
}
