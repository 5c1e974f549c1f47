/*
 * Holds the client download link shown in the About view and raises a change notification each
 * time it is set, even to the same value; ResetData sets it back to empty.
 */
using GalaSoft.MvvmLight;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// “关于”的数据：服务器配置下发的客户端下载地址（onRestServerConfigChanged 写入，登出时清空）
    /// </summary>
    public class AboutViewModel : ObservableObject
    {
        private string mClientDownloadUrl = string.Empty;

        public string ClientDownloadUrl
        {
            get { return mClientDownloadUrl; }
            set
            {
                mClientDownloadUrl = value;
                RaisePropertyChanged("ClientDownloadUrl");
            }
        }

        public void ResetData()
        {
            ClientDownloadUrl = string.Empty;
        }
    }
}
