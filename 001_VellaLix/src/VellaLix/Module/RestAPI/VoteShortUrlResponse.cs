namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The type name never reaches the JSON; only the field name shorturl has to match.
    /// </summary>
    public class votesShortUrl
    {
        public string shorturl;
    }

    /// <summary>
    /// 获取短链Response，应用自动评审组件获取短链报文会议管理需配置下面配置项：
    ///接口名称	配置项名称	             配置项描述	    配置项组
    ///获取短链	vote_get_url_path     获取短链的请求URL	默认空白
    ///查询投票结果	query_vote_result_url 查询投票结果请求的URL	默认空白
    ///查询人脸照片    query_get_photo_url	获取最近拍到的人脸照片的请求的URL	默认空白
    /// </summary>
    public class VoteShortUrlResponse
    {
        /// <summary>
        /// 状态： SUCCESS：正常 GENERATE_SHORT_URL_ERROR：生成短链出现异常
        /// </summary>
        public string status;

        /// <summary>
        /// Stays null when the reply omits it, so check it before reading shorturl.
        /// </summary>
        public votesShortUrl data;

    }
}
