using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 一条通话记录：服务器返回的通话记录（JSON：id、number、displayName、numberType、avatar、callTime 毫秒），
    /// 加上入会/共享屏幕页面的号码列表显示用的头像、时间文字和显示开关
    /// </summary>
    public class CallHistoryData : ObservableObject
    {
        public string id { get; set; }
        public string number { get; set; }
        public string displayName { get; set; }
        public string numberType { get; set; }
        public string avatar { get; set; }
        public long callTime { get; set; }

        private BitmapImage mPeoplePicture;
        [Newtonsoft.Json.JsonIgnore]
        public BitmapImage PeoplePicture
        {
            get { return mPeoplePicture; }
            set
            {
                mPeoplePicture = value;
                RaisePropertyChanged("PeoplePicture");
            }
        }

        private string mDateTime;
        [Newtonsoft.Json.JsonIgnore]
        public string DateTime
        {
            get { return mDateTime; }
            set
            {
                mDateTime = value;
                RaisePropertyChanged("DateTime");
            }
        }

        private bool mHistoryVisiablity = true;
        [Newtonsoft.Json.JsonIgnore]
        public bool HistoryVisiablity
        {
            get { return mHistoryVisiablity; }
            set
            {
                mHistoryVisiablity = value;
                RaisePropertyChanged("HistoryVisiablity");
            }
        }

        private bool mShowFirstJoinButton;
        [Newtonsoft.Json.JsonIgnore]
        public bool ShowFirstJoinButton
        {
            get { return mShowFirstJoinButton; }
            set
            {
                mShowFirstJoinButton = value;
                RaisePropertyChanged("ShowFirstJoinButton");
            }
        }

        private bool mIsMeetingRoomOwner;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsMeetingRoomOwner
        {
            get { return mIsMeetingRoomOwner; }
            set
            {
                mIsMeetingRoomOwner = value;
                RaisePropertyChanged("IsMeetingRoomOwner");
            }
        }
    }
}
