/*
 * Holds four face-detection settings as nullable flags that a view can bind to, with change
 * notification from ObservableObject. Each setter stores the value and raises PropertyChanged with
 * the property's own name. There is no equality check, so assigning the same value again still
 * notifies.
 */
using GalaSoft.MvvmLight;
using FenmeVex.View.Utils;

namespace FenmeVex.Model
{
    /// <summary>
    /// 人脸检测设置数据模型
    /// </summary>
    public class AiFaceDetectModel : ObservableObject
    {
        /// <summary>
        /// Null is kept as a third state, separate from true and false. The other three flags
        /// follow the same pattern.
        /// </summary>
        private bool? mBroadcastLocalBadgeChecked;
        public bool? BroadcastLocalBadgeChecked
        {
            get { return mBroadcastLocalBadgeChecked; }
            set
            {
                mBroadcastLocalBadgeChecked = value;
                RaisePropertyChanged("BroadcastLocalBadgeChecked");
            }
        }

        private bool? mDisplayRemoteFaceInfoChecked;
        public bool? DisplayRemoteFaceInfoChecked
        {
            get { return mDisplayRemoteFaceInfoChecked; }
            set
            {
                mDisplayRemoteFaceInfoChecked = value;
                RaisePropertyChanged("DisplayRemoteFaceInfoChecked");
            }
        }

        private bool? mModeBadgeChecked;
        public bool? ModeBadgeChecked
        {
            get { return mModeBadgeChecked; }
            set
            {
                mModeBadgeChecked = value;
                RaisePropertyChanged("ModeBadgeChecked");
            }
        }

        private bool? mScanModeChecked;
        public bool? ScanModeChecked
        {
            get { return mScanModeChecked; }
            set
            {
                mScanModeChecked = value;
                RaisePropertyChanged("ScanModeChecked");
            }
        }
    }
}
