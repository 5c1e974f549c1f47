using GalaSoft.MvvmLight;
using VellaLix.Module.RestAPI;

namespace FenmeVex.Model.Call
{
    /// <summary>
    /// 邀请/分享会议信息(会议短地址)
    /// </summary>
    public class ShareConfInfoModel : ObservableObject
    {
        private string mShareUrl;
        public string ShareUrl
        {
            get { return mShareUrl; }
            set { mShareUrl = value; RaisePropertyChanged("ShareUrl"); }
        }

        public void UpdateData(ShareConferenceInfoResponse info)
        {
            ShareUrl = info.shareUrl;
        }
    }
}
