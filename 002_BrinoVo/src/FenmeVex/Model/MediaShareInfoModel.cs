/*
 * Holds bindable state for a media-sharing panel: a playlist of MediaFileInfo entries, a title and
 * two volume values. VolumnValue sends each change to the Nemo service without notifying bindings.
 * MeidaVolumeValue only stores its value and notifies.
 */
using GalaSoft.MvvmLight;
using VellaLix.Service;
using System.Collections.ObjectModel;

namespace FenmeVex.Model
{
    public class MediaShareInfoModel : ObservableObject
    {
        private ObservableCollection<MediaFileInfo> mMediaFilePlayList = new ObservableCollection<MediaFileInfo>();
        public ObservableCollection<MediaFileInfo> MediaFilePlayList
        {
            get
            {
                return mMediaFilePlayList;
            }
            set
            {
                mMediaFilePlayList = value;
                RaisePropertyChanged("MediaFilePlayList");
            }
        }

        private string mTitleName;
        public string TitleName
        {
            get
            {
                return mTitleName;
            }
            set
            {
                mTitleName = value;
                RaisePropertyChanged("TitleName");
            }
        }

        private double mVolumnValue = 50;
        public double VolumnValue
        {
            get
            {
                return mVolumnValue;
            }
            set
            {
                mVolumnValue = value;
                // The 0–100 slider value is scaled to 0.0–1.0 for the service; for example, 50
                // becomes 0.5. The value is not clamped. If the factory returns null, the value is
                // still stored but nothing is sent, and no PropertyChanged is raised in either
                // case.
                NemoServiceFactory.getNemoService( )?.mediaFileAdjustVolume( (float) ( mVolumnValue / 100.0f ) );
            }
        }

        private float mMediaVolumeValue = 50;
        public float MeidaVolumeValue
        {
            get
            {
                return mMediaVolumeValue;
            }
            set
            {
                mMediaVolumeValue = value;
                RaisePropertyChanged("MeidaVolumeValue");
            }
        }
    }
}
