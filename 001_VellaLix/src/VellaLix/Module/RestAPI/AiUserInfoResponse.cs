using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 问卷投票的返回实体类
    /// </summary>
    public class BaseAiUserInfo
    {

        /// <summary>
        /// 用户ID
        /// </summary>
        public int userId;

        /// <summary>
        /// TRUE: 投票完成 FALSE：未完成
        /// </summary>
        public bool voteSuccess = false;
    }

    /// <summary>
    /// ai人员投票的回调接口
    /// </summary>
    public class AiUserInfoResponse : BaseAiUserInfo
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string userName;

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string userNickName;

        /// <summary>
        /// 用户年龄
        /// </summary>
        public int userAge;

        /// <summary>
        /// 用户身份证号
        /// </summary>
        public string userIdentifyCard;

        /// <summary>
        /// 用户头衔
        /// </summary>
        public string userTitle;

        /// <summary>
        /// 用户电话
        /// </summary>
        public string userPhone;

        /// <summary>
        /// 表明人脸库用户状态---用来判断是否是登记人员还是临时注册人员
        ///  1:登记人员 0:临时人员
        /// </summary>
        public int userStatus;

        /// <summary>
        /// 用户工号，唯一id
        /// </summary>
        public int faceId;

        /// <summary>
        /// 是否需要更新数据库. 设置为true时: 需要.
        /// </summary>
        public bool needUpdate = false;
    }

    /// <summary>
    /// AI人员档案信息查询响应格式。
    /// </summary>
    public class AiUserProfileResponse : BaseAiUserInfo
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string userName;

        /// <summary>
        /// 用户公司名
        /// </summary>
        public string userCompanyName;

        /// <summary>
        /// 用户头衔
        /// </summary>
        public string userTitle;

        /// <summary>
        /// 如果enterpriseId为空时，此值为注册用户用的，如果不为空是第三方用户
        /// </summary>
        public string userPhone;

        /// <summary>
        /// 用户头像
        /// </summary>
        public string userThumbNailUrl;

        /// <summary>
        /// No summary here. Newtonsoft.Json binds public fields by name, so this exact name is the
        /// JSON key. Unlike imageId below, it is read from and written to the JSON. imageId is
        /// marked JsonIgnore, so it is never read from or written to the payload and stays null
        /// until code assigns it.
        /// </summary>
        public string sybenexEnterpriseName;

        /// <summary>
        /// 用户唯一标识
        /// </summary>
        [JsonIgnore]
        public string imageId;
    }
}
