/*
 * Backs a device settings window that lists audio output, audio input and video capture devices,
 * picks one of each, and hands the choices to the media engine through ChooseMediaDev. The
 * constructor subscribes to volume and device-change events, reads the content-audio flag, then
 * fills the three lists. Each Init method resolves a selection by falling back from the saved ID
 * in AppSettingsInfo to the ID in AppsettingsHistory, then (audio only) to a device with the
 * communications role, then to the first list entry. The selection commands copy the old ID into
 * history before storing the new one and reapplying everything through SetAppSetting. Closing the
 * window runs Cleanup, which removes both event subscriptions.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using VellaLix.Service;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WinXYSDK;

namespace FenmeVex.ViewModel
{
	internal class AudioSettingViewModel : XyBaseWindowViewModel<IBaseWindowView>
	{
		private RelayCommand submitCmd;

		private readonly ILog Log = LogManager.GetLogger("AudioSettingViewModel");

		public Model.AudioSettingModel AudioModel { get; } = new Model.AudioSettingModel();

		public AudioSettingViewModel(IBaseWindowView win) : base(win)
		{
			// Without this hook Cleanup never runs, and the media and volume services would keep
			// holding and calling this view model's handlers after the window is gone.
			win.Closed += Win_Closed;
			NemoServiceFactory.getNemoService().NativeMediaEvents().OnAudioVolumeChanged += OnAudioVolumeChanged;
			MediaService.GetService().OnMediaDevChanged += OnMediaDeviceChanged;
			AudioModel.EnableContentAudio = ConfigService.GetService().EnableContentAudio;
			// Each Init may call SetAppSetting, which pushes all three stored IDs, so an earlier
			// call can apply IDs that the later Init calls have not yet matched against present
			// devices.
			InitAudioOutDeviceList();
			InitAudioInDeviceList();
			InitVideoDeviceList();
        }
		public override void Cleanup()
		{
			NemoServiceFactory.getNemoService().NativeMediaEvents().OnAudioVolumeChanged -= OnAudioVolumeChanged;
			MediaService.GetService().OnMediaDevChanged -= OnMediaDeviceChanged;
			base.Cleanup();
		}

		private void Win_Closed(object sender, EventArgs e)
		{
			Cleanup();
		}

		public RelayCommand SubmitCmd
		{
			get
			{
				// CanSubmitExecute returns true, so Submit is always enabled.
				return submitCmd ?? (submitCmd = new RelayCommand(ExecuteValidForm, CanSubmitExecute, false));
			}
		}

		private void ExecuteValidForm()
		{
			// Reapplies all stored IDs before closing; the Close fires Closed, which leads to
			// Cleanup.
			SetAppSetting();
			view.Close();
		}

		private bool CanSubmitExecute()
		{
			return true;
		}
		private RelayCommand mSelectedAudioInDevChangedCmd;
		public RelayCommand SelectedAudioInDevChangedCmd
		{
			get
			{
				// Enabled only once an input device is selected, which SelectedAudioInDevChanged
				// relies on when it reads devinfo.
				return mSelectedAudioInDevChangedCmd ?? (mSelectedAudioInDevChangedCmd = new RelayCommand(SelectedAudioInDevChanged, delegate ()
				{
					Model.AudioSettingModel audioModel = AudioModel;
					return ((audioModel != null) ? audioModel.SelectAudioInDevice : null) != null;
				}, false));
			}
		}
		private void SelectedAudioInDevChanged()
		{

			// History must be written before the current ID is overwritten; the Init methods and
			// OnMediaDeviceChanged fall back to it. Example: current "A", user picks "B", so
			// history becomes "A" and current "B".
			DatabaseService.GetService().AppsettingsHistory.audioInID = DatabaseService.GetService().AppSettingsInfo.audioInID;
			DatabaseService.GetService().AppSettingsInfo.audioInID = AudioModel?.SelectAudioInDevice.devinfo.symbolicLink;
			SetAppSetting();
		}

		private RelayCommand mSelectedAudioOutDevChangedCmd;
		public RelayCommand SelectedAudioOutDevChangedCmd
		{
			get
			{
				if (mSelectedAudioOutDevChangedCmd == null)
				{
					mSelectedAudioOutDevChangedCmd = new RelayCommand(new Action(() => SelectedAudioOutDevChanged()), new Func<bool>(() => ((AudioModel != null) ? AudioModel.SelectAudioOutDevice : null) != null), false);
				}
				return mSelectedAudioOutDevChangedCmd;
			}
			set
			{
				mSelectedAudioOutDevChangedCmd = value;
			}
		}

		private void SelectedAudioOutDevChanged()
		{
			DatabaseService.GetService().AppsettingsHistory.audioOutID = DatabaseService.GetService().AppSettingsInfo.audioOutID;
			DatabaseService.GetService().AppSettingsInfo.audioOutID = AudioModel?.SelectAudioOutDevice.devinfo.symbolicLink;
			SetAppSetting();
		}
		private RelayCommand mSelectedVideoDevChangedCmd;
		public RelayCommand SelectedVideoDevChangedCmd
		{
			get
			{
				if (mSelectedVideoDevChangedCmd == null)
				{
					mSelectedVideoDevChangedCmd = new RelayCommand(new Action(() => SelectedVideoDevChanged()), new Func<bool>(() => ((AudioModel != null) ? AudioModel.SelectVideoDevice : null) != null), false);
				}
				return mSelectedVideoDevChangedCmd;
			}
			set
			{
				mSelectedVideoDevChangedCmd = value;
			}
		}
		private void SelectedVideoDevChanged()
		{
			DatabaseService.GetService().AppsettingsHistory.videoInID = DatabaseService.GetService().AppSettingsInfo.videoInID;
			DatabaseService.GetService().AppSettingsInfo.videoInID = AudioModel?.SelectVideoDevice.devinfo.symbolicLink;
			SetAppSetting();
		}

		private RelayCommand mShareAudioCheckedChangedCmd;
		public RelayCommand ShareAudioCheckedChangedCmd
		{
			get
			{
				if(mShareAudioCheckedChangedCmd == null)
				{
					// Enabled whenever AudioModel exists and the flag is not null.
					mShareAudioCheckedChangedCmd = new RelayCommand(new Action(() => ShareAudioCheckedChanged()), new Func<bool>(() => AudioModel?.EnableContentAudio != null), false);
				}
				return mShareAudioCheckedChangedCmd;
			}
			set 
			{ 
				mShareAudioCheckedChangedCmd = value;
			}
		}
		private void ShareAudioCheckedChanged()
		{
			// Only the config flag is written; device selection is not reapplied here.
			ConfigService.GetService().EnableContentAudio = AudioModel.EnableContentAudio;
		}
		private void InitAudioOutDeviceList()
		{

			// Cleared first, so when no devices are reported the list stays empty while the stored
			// ID and selection are left as they were.
			AudioModel.AudioOutDeviceList.Clear();
			MediaDevInfoManaged[] audioOutDeviceList = AudioService.GetService().GetAudioRenderDevList();
			if (audioOutDeviceList == null || audioOutDeviceList.Length==0)
			{
				Log.Info("InitAudioOutDeviceList audioOutDeviceList is null");
				return;
			}
			AudioModel.AudioOutDeviceList = new ObservableCollection<CameraListItem>((from r in audioOutDeviceList
				select new CameraListItem(r)).ToList<CameraListItem>());

			CameraListItem audioOutDeviceItem = AudioModel.AudioOutDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioOutID));
			CameraListItem currentAudioOutDeviceItem = AudioModel.AudioOutDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioOutID));
			CameraListItem currentRenderDeviceItem = AudioModel.AudioOutDeviceList.FirstOrDefault(r => r.devinfo.audioDevInfo.bCommunicationsRole);

			// Example: saved ID "A" is absent, history "B" is present, so B is chosen; if neither
			// is present and no device has the communications role, index 0 is used.
			CameraListItem selectedAudioOutDevice = audioOutDeviceItem ?? currentAudioOutDeviceItem ?? currentRenderDeviceItem ?? AudioModel.AudioOutDeviceList[0];
			AudioModel.SelectAudioOutDevice = selectedAudioOutDevice;
			// Writing the chosen link back makes the stored ID match a device that is actually
			// listed.
			DatabaseService.GetService().AppSettingsInfo.audioOutID = AudioModel.SelectAudioOutDevice.devinfo.symbolicLink;
			// The engine is told again only when the saved ID was not found and a fallback was
			// chosen; a found saved device is not reapplied.
			if (audioOutDeviceItem != selectedAudioOutDevice)
			{
				SetAppSetting();
			}
		}
		private void InitAudioInDeviceList()
		{
			AudioModel.AudioInDeviceList.Clear();
			MediaDevInfoManaged[] audioInDeviceList = AudioService.GetService().GetAudioCaptureDevList();
			if (audioInDeviceList == null || audioInDeviceList.Length == 0)
			{
				Log.Info("InitAudioInDeviceList audioInDeviceList is null");
				return;
			}
			AudioModel.AudioInDeviceList = new ObservableCollection<CameraListItem>((from r in audioInDeviceList
				select new CameraListItem(r)).ToList<CameraListItem>());
			CameraListItem audioInDeviceada = AudioModel.AudioInDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.audioInID));
			CameraListItem currentAudioInDeviceItem = AudioModel.AudioInDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.audioInID));
			CameraListItem currentCaptureDeviceItem = AudioModel.AudioInDeviceList.FirstOrDefault(r => r.devinfo.audioDevInfo.bCommunicationsRole);

			// Same fallback chain as the output list: saved ID, history ID, communications-role
			// device, first entry.
			CameraListItem selectedAudioInDevice = audioInDeviceada ?? currentAudioInDeviceItem ?? currentCaptureDeviceItem ?? AudioModel.AudioInDeviceList[0];
			AudioModel.SelectAudioInDevice = selectedAudioInDevice;
			DatabaseService.GetService().AppSettingsInfo.audioInID = AudioModel.SelectAudioInDevice.devinfo.symbolicLink;
			if (selectedAudioInDevice != audioInDeviceada)
			{
				SetAppSetting();
			}
		}
		private void InitVideoDeviceList()
		{
			AudioModel.VideoDeviceList.Clear();
			MediaDevInfoManaged[] videoDeviceList = VideoService.GetService().GetVideoCaptureDevList();
			if (videoDeviceList == null || videoDeviceList.Length == 0)
			{
				Log.Info("InitVideoDeviceList videoDeviceList is null");
				return;
			}
			// The camera used for content sharing is left out, so the list can end up empty even
			// when devices were reported, hence the second empty check.
			AudioModel.VideoDeviceList = new ObservableCollection<CameraListItem>((from r in videoDeviceList
				where r.symbolicLink != ContentService.GetService().SharingLocalCameraLink
				select new CameraListItem(r)).ToList<CameraListItem>());
			if (AudioModel.VideoDeviceList.Count == 0)
			{
				Log.Info("InitVideoDeviceList videoDeviceList is empty");
				return;
			}

			CameraListItem videoDevice = AudioModel.VideoDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppSettingsInfo.videoInID));
			CameraListItem currentVideoDeviceItem = AudioModel.VideoDeviceList.FirstOrDefault(r => r.devinfo.symbolicLink.Equals(DatabaseService.GetService().AppsettingsHistory.videoInID));

			// Video has no communications-role step, so the fallback goes straight from the
			// history ID to the first entry.
			CameraListItem selectedVideoDevice = videoDevice ?? currentVideoDeviceItem ?? AudioModel.VideoDeviceList[0];
			AudioModel.SelectVideoDevice = selectedVideoDevice;
			DatabaseService.GetService().AppSettingsInfo.videoInID = AudioModel.SelectVideoDevice.devinfo.symbolicLink;
			if (selectedVideoDevice != videoDevice)
			{
				SetAppSetting();
			}
		}

		/// <summary>
		/// One parameter object is reused for all three calls; vidCapOrdinal is set only in the
		/// video branch and stays set for the audio calls. Only an ID equal to the empty string
		/// skips its device type.
		/// </summary>
		private void SetAppSetting()
		{
			ChooseDevParamManaged chooseDevParamManaged = new ChooseDevParamManaged();
			if (DatabaseService.GetService().AppSettingsInfo.videoInID != string.Empty)
            {
				chooseDevParamManaged.devType = MediaDevTypeManaged.MDT_VIDEO_CAPTURE;
				chooseDevParamManaged.symbolicLink = DatabaseService.GetService().AppSettingsInfo.videoInID;
				chooseDevParamManaged.vidCapOrdinal = VideoCaptureOrdinalManaged.VCLO_PRIMARY;
				// With no service instance, no device is chosen and no error is raised.
				NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParamManaged);
			}
			if (DatabaseService.GetService().AppSettingsInfo.audioInID != string.Empty)
			{
				chooseDevParamManaged.devType = MediaDevTypeManaged.MDT_AUDIO_CAPTURE;
				chooseDevParamManaged.symbolicLink = DatabaseService.GetService().AppSettingsInfo.audioInID;
				NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParamManaged);

			}
			if (DatabaseService.GetService().AppSettingsInfo.audioOutID != string.Empty)
			{
				chooseDevParamManaged.devType = MediaDevTypeManaged.MDT_AUDIO_RENDER;
				chooseDevParamManaged.symbolicLink = DatabaseService.GetService().AppSettingsInfo.audioOutID;
				NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParamManaged);

			}
			// These self-assignments exist to run the DatabaseService property setters with the
			// objects mutated above; removing them skips whatever those setters do.
			DatabaseService.GetService().AppSettingsInfo = DatabaseService.GetService().AppSettingsInfo;
			DatabaseService.GetService().AppsettingsHistory = DatabaseService.GetService().AppsettingsHistory;

		}

		public void OnAudioVolumeChanged(AudioDeviceTypeManaged devType, bool bySelf)
		{
			// Changes made by this client itself are ignored; only external volume changes refresh
			// the bound values.
			if (!bySelf)
			{
				// The microphone maps to "MicVolumnValue" and every other device type to
				// "SpkVolumnValue".
				AudioModel?.RaisePropertyChanged((devType == AudioDeviceTypeManaged.ADT_MICROPHONE) ? "MicVolumnValue" : "SpkVolumnValue");
			}
		}

		/// <summary>
		/// On arrival, the current ID for that type is reset to the history ID (the one in use
		/// before the last selection through the commands), or to empty when there is no history;
		/// every event then rebuilds that type's list, which resolves the ID through its fallback
		/// chain. Example: history "A", current "B", a device arrives, current becomes "A", and
		/// Init picks A if it is listed.
		/// </summary>
		public void OnMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
		{
			Log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());
			if(evt == MediaDevEventManaged.MDE_ARRIVED)
            {
				switch (type)
				{
					case MediaDevTypeManaged.MDT_AUDIO_CAPTURE:
						DatabaseService.GetService().AppSettingsInfo.audioInID = (DatabaseService.GetService().AppsettingsHistory != null) ? DatabaseService.GetService().AppsettingsHistory.audioInID : string.Empty;
						break;
					case MediaDevTypeManaged.MDT_AUDIO_RENDER:
						DatabaseService.GetService().AppSettingsInfo.audioOutID = (DatabaseService.GetService().AppsettingsHistory != null) ? DatabaseService.GetService().AppsettingsHistory.audioOutID : string.Empty;
						break;
					case MediaDevTypeManaged.MDT_VIDEO_CAPTURE:
						DatabaseService.GetService().AppSettingsInfo.videoInID = (DatabaseService.GetService().AppsettingsHistory != null) ? DatabaseService.GetService().AppsettingsHistory.videoInID : string.Empty;
						break;
					default:
						break;
				}
			}
			DatabaseService.GetService().AppSettingsInfo = DatabaseService.GetService().AppSettingsInfo;

			// Only the list for the changed device type is rebuilt; other types keep their
			// selection.
			switch (type)
			{
				case MediaDevTypeManaged.MDT_AUDIO_CAPTURE:
					InitAudioInDeviceList();
					break;
				case MediaDevTypeManaged.MDT_AUDIO_RENDER:
					InitAudioOutDeviceList();
					break;
				case MediaDevTypeManaged.MDT_VIDEO_CAPTURE:
					InitVideoDeviceList();
					break;
				default:
					break;
			}
		}
	}
}
