/*
 * Lets the user pick a local media file to share, and keeps a bindable copy of the shared
 * playlist. The constructor copies ContentService's MediaFilePlayList into DataModel and
 * subscribes to its change event. Each event then replaces the collection with a fresh copy until
 * Cleanup unsubscribes, which happens when the window closes if a view was passed in. The open
 * command stores the chosen file's name and path on ContentService, rejects oversized video, maps
 * the probed media type to a dual-stream mode, and then either prepares the file or switches the
 * mode.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.Win32;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.View;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WinXYSDK;

namespace FenmeVex.ViewModel
{
    public class MediaFileShareViewModel : XyBaseViewModel
    {

        static private ILog log = LogManager.GetLogger("CallSessionWindow");

        public MediaShareInfoModel DataModel { get; private set; } = new MediaShareInfoModel();
        public MediaFileShareViewModel()
        {
            DataModel.MediaFilePlayList = new ObservableCollection<MediaFileInfo>( ContentService.GetService().MediaFilePlayList);
            ContentService.GetService().OnMediaFileInfoListChanged += UpdateMediaFileInfo;
        }

        private IBaseWindowView win;

        public MediaFileShareViewModel(IBaseWindowView view)
            :this()
        {
            // With a null view nothing is hooked to closing, so Cleanup has to be called elsewhere
            // or the service event keeps calling into this instance.
            if (view != null)
            {
                this.win = view;
                this.win.Closed += Win_Closed;
            }
        }

        /// <summary>
        /// The list argument is ignored. The collection is rebuilt from the service's current
        /// MediaFilePlayList, so the result is the same whatever list the event carries.
        /// </summary>
        private void UpdateMediaFileInfo(List<MediaFileInfo> list)
        {
            DataModel.MediaFilePlayList = new ObservableCollection<MediaFileInfo>(ContentService.GetService().MediaFilePlayList);
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            this.Cleanup();
        }

        public override void Cleanup()
        {
            // Removing the handler drops the service's reference to this instance; without it,
            // playlist changes keep being pushed into a view model whose window is gone.
            ContentService.GetService().OnMediaFileInfoListChanged -= UpdateMediaFileInfo;
            base.Cleanup();
        }

        private ICommand mOpenMediaFileCommand;
        public ICommand OpenMediaFileCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding shares one
                // instance.
                return mOpenMediaFileCommand ??
                    (mOpenMediaFileCommand = new RelayCommand(
                        () =>
                        {
                            OpenFileDialog mediafileDialog = new OpenFileDialog();
                            mediafileDialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
                            mediafileDialog.FilterIndex = 1;
                            // Although several files can be selected, FileName and SafeFileName
                            // return only the first selected file, so only that file is used.
                            mediafileDialog.Multiselect = true;

                            if (mediafileDialog.ShowDialog() == true)
                            {
                                // The name and path are stored on the shared service before the
                                // resolution check, so they stay set even when the file is
                                // rejected below. LoadedCommand later reads the name from there.
                                ContentService.GetService().MediaSharingFileName = mediafileDialog.SafeFileName;
                                ContentService.GetService().MediaSharingFilePath = mediafileDialog.FileName;

                                // Video is the fallback: a type value not handled by the switch
                                // below leaves this mode unchanged.
                                DualStreamModeManaged mode = DualStreamModeManaged.DUAL_STREAM_MODE_VIDEO;
                                MediaFileInfoManaged info = NemoServiceFactory.getNemoService()?.getMediaFileType(mediafileDialog.FileName);
                                // A file is rejected only when both dimensions exceed the limit:
                                // 3840x2160 is rejected, while 2560x1080 passes because its height
                                // is not above 1080.
                                if (info.width > 1920 && info.height > 1080)
                                {
                                    log.Error("sharing media file resulution large than 1080, height: " + info.height + " width: " + info.width);
                                    MessageHint(Application.Current.FindResource("MEDIA_SHARING_VIDEO_OUTOFRANGE") as string);
                                    return;
                                }

                                switch (info.type)
                                {
                                    case MediaFileTypeManaged.MEDIAFILE_TYPE_AUDIO:
                                        mode = DualStreamModeManaged.DUAL_STREAM_MODE_AUDIO;
                                        break;
                                    case MediaFileTypeManaged.MEDIAFILE_TYPE_VIDEO:
                                        mode = DualStreamModeManaged.DUAL_STREAM_MODE_VIDEO;
                                        break;
                                    case MediaFileTypeManaged.MEDIAFILE_TYPE_AUDIO_VIDEO:
                                        mode = DualStreamModeManaged.DUAL_STREAM_MODE_AUDIO_VIDEO;
                                        break;
                                    // An invalid media type maps to live mode instead of aborting
                                    // the share.
                                    case MediaFileTypeManaged.MEDIAFILE_TYPE_INVALID:
                                        mode = DualStreamModeManaged.DUAL_STREAM_MODE_LIVE;
                                        break;
                                }

                                //start sharing
                                if (mode == ContentService.GetService().DualStreamMode)
                                {
                                    // Reached only when the stream is already in the needed mode,
                                    // so the file is prepared at once.
                                    ContentService.GetService().PrepareMediaFile(mediafileDialog.FileName, 0.5f);
                                }
                                else
                                {
                                    // This branch only changes the mode; PrepareMediaFile is not
                                    // called here, and the path stored above stays on the service.
                                    ContentService.GetService().DualStreamMode = mode;
                                }
                            }
                        }));
            }
        }

        private void MessageHint(string v)
        {
            string msg = v;
            AppUIState.getIntance().popupNotify(msg, this, 224, 3000, null);
        }

        private ICommand mLoadedCommand;
        public ICommand LoadedCommand
        {
            get
            {
                return mLoadedCommand ??
                       (mLoadedCommand = new RelayCommand(() =>
                       {
                           // Copies the name stored by the last successful file pick. Before any
                           // pick it shows whatever value the service already holds.
                           DataModel.TitleName = ContentService.GetService().MediaSharingFileName;
                       }));
            }
        }
    }
}
