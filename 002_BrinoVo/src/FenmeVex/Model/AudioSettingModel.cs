/*
 * Holds the device choices and lists for an audio and video settings view, and passes microphone
 * and speaker volume straight through to AudioService. Neither volume has a backing field, so each
 * read asks the service for the current level. When the selected input or output device changes,
 * the setter raises change notification for the matching volume property, and bound controls then
 * read the level again from the service. Device lists, device selections and the content-audio
 * flag are stored values that the setters only keep and announce.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System.Collections.ObjectModel;

namespace FenmeVex.Model
{
    class AudioSettingModel : XyObservableObject 
    {
        private ILog log = LogManager.GetLogger( "AudioSettingModel" );

        private CameraListItem mSelectAudioInDevice = null;
        private CameraListItem mSelectAudioOutDevice = null;
        private CameraListItem mSelectVideoDevice = null;

        private ObservableCollection<CameraListItem> mAudioInDeviceList = new ObservableCollection<CameraListItem>( );
        private ObservableCollection<CameraListItem> mAudioOutDeviceList = new ObservableCollection<CameraListItem>( );
        private ObservableCollection<CameraListItem> mVideoDeviceList = new ObservableCollection<CameraListItem>( );

        /// <summary>
        /// There is no stored copy of the volume. The getter returns whatever the service reports
        /// at that moment, and the setter hands the value to the service before it notifies
        /// bindings.
        /// </summary>
        public int MicVolumnValue
        {
            get => AudioService.GetService( ).GetMicEndpointVolumeScaler( );
            set
            {
                AudioService.GetService( ).SetMicEndpointVolumeScaler( value );
                RaisePropertyChanged( nameof(MicVolumnValue) );
            }
        }

        public int SpkVolumnValue
        {
            get => AudioService.GetService( ).GetSpeakerEndpointVolumeScaler( );
            set
            {
                AudioService.GetService( ).SetSpeakerEndpointVolumeScaler( value );
                RaisePropertyChanged( nameof(SpkVolumnValue) );
            }
        }

        private bool mEnableContentAudio;

        public bool EnableContentAudio
        {
            get => mEnableContentAudio;
            set
            {
                mEnableContentAudio = value;
                RaisePropertyChanged( "EnableContentAudio" );
            }
        }

        public CameraListItem SelectAudioInDevice
        {
            get => mSelectAudioInDevice;
            set
            {
                // Volume notification is raised only when a different device is chosen, so
                // bindings read the new device's level from the service. The selection itself is
                // announced even when the same item is assigned again.
                if( mSelectAudioInDevice != value )
                {
                    mSelectAudioInDevice = value;
                    RaisePropertyChanged( ( ) => MicVolumnValue );
                }
                RaisePropertyChanged( nameof(SelectAudioInDevice) );
            }
        }

        public CameraListItem SelectAudioOutDevice
        {
            get => mSelectAudioOutDevice;
            set
            {
                // Same pattern as the input device: a real change of output device makes
                // SpkVolumnValue notify, so bindings read the speaker level again from
                // AudioService.
                if( mSelectAudioOutDevice != value )
                {
                    mSelectAudioOutDevice = value;
                    RaisePropertyChanged( ( ) => SpkVolumnValue );
                }
                RaisePropertyChanged( nameof(SelectAudioOutDevice) );
            }
        }

        public CameraListItem SelectVideoDevice
        {
            get => mSelectVideoDevice;
            set
            {
                // Unlike the two audio selections, choosing a video device has no dependent
                // property to refresh.
                mSelectVideoDevice = value;
                RaisePropertyChanged( nameof(SelectVideoDevice) );
            }
        }

        /// <summary>
        /// Replacing the collection notifies through this setter. Adding or removing items in the
        /// existing collection is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CameraListItem> AudioInDeviceList
        {
            get => mAudioInDeviceList;
            set
            {
                mAudioInDeviceList = value;
                RaisePropertyChanged( nameof(AudioInDeviceList) );
            }
        }

        public ObservableCollection<CameraListItem> AudioOutDeviceList
        {
            get => mAudioOutDeviceList;
            set
            {
                mAudioOutDeviceList = value;
                RaisePropertyChanged( nameof(AudioOutDeviceList) );
            }
        }

        public ObservableCollection<CameraListItem> VideoDeviceList
        {
            get => mVideoDeviceList;
            set
            {
                mVideoDeviceList = value;
                RaisePropertyChanged( nameof(VideoDeviceList) );
            }
        }
    }
}
