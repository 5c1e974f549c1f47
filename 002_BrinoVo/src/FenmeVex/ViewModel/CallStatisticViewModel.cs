/*
 * Holds four call statistics tables and a media encryption type for a statistics view. Each
 * collection setter raises change events for itself and for its matching Has* flag, which is true
 * only for a non-null, non-empty collection, so empty sections can be hidden. The flags are
 * computed when read and are signalled only when a whole collection is assigned; items added to a
 * collection already assigned do not raise the flag change.
 */
namespace FenmeVex.ViewModel
{
    using FenmeVex.View;
    using log4net;
    using System.Collections.ObjectModel;

     class CallStatisticViewModel : XyObservableObject
    {
        #region logger

        /// <summary>
        /// The logger is named after the class's short type name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(CallStatisticViewModel).Name);
        #endregion

        // 网络质量
        private ObservableCollection<CallStatictisLineItems> mNetworkDetectStatictis = null;
        // 会中流量
        private ObservableCollection<CallStatictisLineItems> mContentStatictis = null;
        // 参与人详细
        private ObservableCollection<CallStatictisLineItems> mParticipantStatictis = null;
        // 加密流量
        private ObservableCollection<CallStatictisLineItems> mMediaEncryptStatistics = null;
        // 加密类型
        private string mMediaEncryptType = string.Empty;
        
        public CallStatisticViewModel()
        {
        }

        public bool HasNetworkDetectStatictis
        {
            get
            {
                // A null collection and an empty collection both count as no data.
                return mNetworkDetectStatictis != null && mNetworkDetectStatictis.Count > 0;
            }
        }
        public ObservableCollection<CallStatictisLineItems> NetworkDetectStatictis
        {
            get
            {
                return mNetworkDetectStatictis;
            }
            set
            {
                this.mNetworkDetectStatictis = value;
                // The flag's change is raised together with the collection's, so bindings on
                // HasNetworkDetectStatictis re-read it after each assignment.
                this.RaisePropertyChanged("NetworkDetectStatictis");
                this.RaisePropertyChanged("HasNetworkDetectStatictis");
            }
        }


        public bool HasContentStatictis
        {
            get
            {
                return mContentStatictis != null && mContentStatictis.Count > 0;
            }
        }

        public ObservableCollection<CallStatictisLineItems> ContentStatictis
        {
            get
            {
                return mContentStatictis;
            }
            set
            {
                mContentStatictis = value;
                this.RaisePropertyChanged("ContentStatictis");
                this.RaisePropertyChanged("HasContentStatictis");
            }
        }

        
        /// <summary>
        /// Same rule as the other flags, written as an expression body: false for null or empty.
        /// </summary>
        public bool HasMediaEncryptStatistics => mMediaEncryptStatistics != null && mMediaEncryptStatistics.Count > 0;

        public ObservableCollection<CallStatictisLineItems> MediaEncryptStatistics
        {
            get
            {
                return mMediaEncryptStatistics;
            }
            set
            {
                mMediaEncryptStatistics = value;
                this.RaisePropertyChanged("MediaEncryptStatistics");
                this.RaisePropertyChanged("HasMediaEncryptStatistics");
            }
        }

        /// <summary>
        /// Only plain change notification here; no Has* flag goes with this text value, and it
        /// starts as an empty string.
        /// </summary>
        public string MediaEncryptType
        {
            get
            {
                 return mMediaEncryptType;
            }

            set
            {
                mMediaEncryptType = value;
                this.RaisePropertyChanged("MediaEncryptType");
            }
        }

        public bool HasParticipantStatictis
        {
            get
            {
                return mParticipantStatictis != null && mParticipantStatictis.Count > 0;
            }
        }

        public ObservableCollection<CallStatictisLineItems> ParticipantStatictis
        {
            get
            {
                return mParticipantStatictis;
            }
            set
            {
                this.mParticipantStatictis = value;
                this.RaisePropertyChanged("ParticipantStatictis");
                this.RaisePropertyChanged("HasParticipantStatictis");
            }
        }
    }
}
