/*
 * Keeps the meeting share URL as an observable property; UpdateData copies it from a share-info
 * response, using an empty string when the response or its URL is null, and raises change
 * notification on each call, even for an unchanged value.
 */
using GalaSoft.MvvmLight;
using VellaLix.Module.RestAPI;

namespace FenmeVex.Model.Call
{
    /// <summary>
    /// 会议分享信息 (邀请窗口 InviteCallWindow 绑定 ShareUrl)
    /// </summary>
    public class ShareConfInfoModel : ObservableObject
    {
        private string mShareUrl = string.Empty;

        /// <summary>
        /// 会议短地址
        /// </summary>
        public string ShareUrl
        {
            get { return mShareUrl; }
            private set
            {
                mShareUrl = value;
                RaisePropertyChanged();
            }
        }

        public void UpdateData(ShareConferenceInfoResponse info)
        {
            ShareUrl = info?.shareUrl ?? string.Empty;
        }
    }
}
