/*
 * Models one call history entry for binding. The lowercase properties carry the record fields and
 * do not notify. The five display properties each raise PropertyChanged using nameof, so the view
 * sees later changes to the picture, date text, visibility, join button and owner flag.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 一条呼叫记录：服务器返回的记录（JSON）加上界面显示用的字段
    /// </summary>
    public class CallHistoryData : INotifyPropertyChanged
    {
        private BitmapImage mPeoplePicture;
        /// <summary>
        /// Starts as an empty string rather than null, so the date binds as empty until it is set.
        /// </summary>
        private string mDateTime = string.Empty;
        /// <summary>
        /// Defaults to true, so a new entry is visible until HistoryVisiablity is set to false.
        /// </summary>
        private bool mHistoryVisiablity = true;
        private bool mShowFirstJoinButton;
        private bool mIsMeetingRoomOwner;

        public event PropertyChangedEventHandler PropertyChanged;

        public string id { get; set; }

        public string number { get; set; }

        public string displayName { get; set; }

        public string numberType { get; set; }

        public string avatar { get; set; }

        public long callTime { get; set; }

        public BitmapImage PeoplePicture
        {
            get { return mPeoplePicture; }
            set { mPeoplePicture = value; OnPropertyChanged(nameof(PeoplePicture)); }
        }

        public string DateTime
        {
            get { return mDateTime; }
            set { mDateTime = value; OnPropertyChanged(nameof(DateTime)); }
        }

        public bool HistoryVisiablity
        {
            get { return mHistoryVisiablity; }
            set { mHistoryVisiablity = value; OnPropertyChanged(nameof(HistoryVisiablity)); }
        }

        public bool ShowFirstJoinButton
        {
            get { return mShowFirstJoinButton; }
            set { mShowFirstJoinButton = value; OnPropertyChanged(nameof(ShowFirstJoinButton)); }
        }

        public bool IsMeetingRoomOwner
        {
            get { return mIsMeetingRoomOwner; }
            set { mIsMeetingRoomOwner = value; OnPropertyChanged(nameof(IsMeetingRoomOwner)); }
        }

        private void OnPropertyChanged(string name)
        {
            // Does nothing when no view has subscribed to PropertyChanged.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
