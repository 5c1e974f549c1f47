using VellaLix.Module.RestAPI;

namespace FenmeVex.Model.Call
{
    /// <summary>
    /// 会议分享信息
    /// </summary>
    public class ShareConfInfoModel
    {
        /// <summary>
        /// 会议短地址
        /// </summary>
        public string ShareUrl { get; private set; } = string.Empty;

        public void UpdateData(ShareConferenceInfoResponse info)
        {
            ShareUrl = info?.shareUrl ?? string.Empty;
        }
    }
}
