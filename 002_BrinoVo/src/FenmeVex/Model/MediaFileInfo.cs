/*
 * Describes one playlist entry: file name and path are plain auto-properties that raise no
 * notifications, and CurPlaying is the only property that notifies bindings when it changes.
 */
using GalaSoft.MvvmLight;

namespace FenmeVex.Model
{
    public class MediaFileInfo : ObservableObject
    {
        private string mCurPlaying;

        public string mSafeFileName { get; set; }

        public string mFilePath { get; set; }

        public string CurPlaying
        {
            get
            {
                return mCurPlaying;
            }
            set
            {
                mCurPlaying = value;
                RaisePropertyChanged("CurPlaying");
            }
        }
    }
}
