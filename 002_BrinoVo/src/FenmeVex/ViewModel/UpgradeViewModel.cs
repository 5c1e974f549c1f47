/*
 * Drives the application upgrade dialog: it reads the upgrade state from UpgradeService, downloads
 * the new installer on a BackgroundWorker, and exposes progress, tip text, button text and release
 * notes for binding. startDownload runs the worker with the target folder and moves to
 * E_DOWNLOADING. download streams the file in 2048-byte blocks, reports percentage changes, and
 * returns the saved path or an empty string. On completion the state becomes E_COMPLETED or
 * E_FAILURE, or goes back to E_HAS_NEW_VERSOIN on cancel, and a saved file is either started at
 * once or handed to InstallApp. Every State assignment refreshes the display strings from
 * application resources.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using System.Diagnostics;
using log4net;
using FenmeVex.Service;
using VellaLix.Utils;
using UICommons.Base;

namespace FenmeVex.ViewModel
{
    class UpgradeViewModel : ObservableObject
    {
        private static ILog log = LogManager.GetLogger(typeof(UpgradeViewModel).Name);
        private UpgradeState state = UpgradeState.E_INIT;
        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        private static UpgradeViewModel mInstance = null;
        /// <summary>
        /// Lock object for the double-checked creation in GetInstance.
        /// </summary>
        private static volatile object obj = new object();
        /// <summary>
        /// Size in bytes of each block read from the download stream.
        /// </summary>
        private const Int64 sizePerBlock = 2048;

        public delegate void EventWithStringPar(string par);
        /// <summary>
        /// Static hook called with the installer path after a successful download when the service
        /// does not ask for an immediate install; while null, nothing is called.
        /// </summary>
        public static EventWithStringPar InstallApp = null;


        private string tip = string.Empty;
        private string buttonText = string.Empty;
        /// <summary>
        /// Download progress from 0 to 100 for binding; reset to 0 when the state becomes
        /// E_COMPLETED.
        /// </summary>
        public int percent
        {
            get { return percentProgress; }
            set
            {
                percentProgress = value;
                RaisePropertyChanged("percent");
            }
        }
        private int percentProgress = 0;
        private string versionName = string.Empty;
        private string localPath = string.Empty;
        private string note;
        private string newVersionORDownloadFailed;
        private ImageSource qrCodeimage;

        /// <summary>
        /// init runs before the worker is set up, so the first State and display strings already
        /// come from UpgradeService. The worker is enabled for progress reports and cancellation,
        /// which download and stop rely on.
        /// </summary>
        public UpgradeViewModel()
        {
            init();
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
        }

        /// <summary>
        /// Double-checked locking on obj: the outer check skips the lock once the instance exists,
        /// and the inner check stops two threads that both saw null from building two instances.
        /// </summary>
        public static UpgradeViewModel GetInstance()
        {
            if (mInstance == null)
            {
                lock (obj)
                {
                    if (mInstance == null)
                        mInstance = new UpgradeViewModel();
                }
            }
            return mInstance;
        }

        /// <summary>
        /// A mandatory upgrade takes precedence. Otherwise a non-empty latest-version URL means a
        /// new version is available, and without one the state returns to E_INIT.
        /// </summary>
        public void init(bool isAutoNotify = false)
        {
            if (UpgradeService.GetService().MandatoryUpgrade)
            {
                this.State = UpgradeState.E_MANDATORY_UPGRADE;
            }
            else if (UpgradeService.GetService().LatestVersionUrl.Length > 0)
            {
                this.State = UpgradeState.E_HAS_NEW_VERSOIN;
            }
            else
            {
                this.State = UpgradeState.E_INIT;
            }
            // 获取app.xaml中设置的newversion字符串
            NewVerOrDownFailed = App.Current.TryFindResource("newversion") as string;
        }

        /// <summary>
        /// The argument given to RunWorkerAsync is the target folder, and the path returned by
        /// download becomes e.Result for the completed handler.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            e.Result = download((string)e.Argument, worker, e);
        }

        /// <summary>
        /// Downloads the installer at the service's latest-version URL into localPath, using the
        /// last segment of the URL path as the file name. CancellationPending is checked before
        /// each block is written, so stop ends the loop early and sets e.Cancel. A cancelled run
        /// still returns the partial path, but the completed handler checks Cancelled first and
        /// never reads it. Any exception is logged and yields an empty string, which the completed
        /// handler treats as failure.
        /// </summary>
        private string download(string localPath, BackgroundWorker worker, DoWorkEventArgs e)
        {
            HttpWebRequest httpRequest = null;
            try
            {
                string url = UpgradeService.GetService().LatestVersionUrl;

                log.Info("download new version url:" + url);
                Uri uri = new Uri(url);

                byte[] bufferBytes = new byte[sizePerBlock];


                String filePath = localPath + "\\" + retriveSetupFileName(uri);
                httpRequest = VellaLix.Utils.Common.HttpConnector.createWebRequest(url);
                httpRequest.Timeout = -1;
                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                long totalLength = httpResponse.ContentLength;
                long totalLengthTmp = 0;

                int percentTemp = 0;

                using (Stream length = httpResponse.GetResponseStream())
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                    {

                        int size = length.Read(bufferBytes, 0, bufferBytes.Length);

                        while (size > 0)
                        {
                            if (worker.CancellationPending == true)
                            {
                                log.Info("download is cancel, exit download");
                                e.Cancel = true;
                                break;
                            }
                            fileStream.Write(bufferBytes, 0, size);
                            totalLengthTmp += size;
                            // A zero content length skips progress reporting and so avoids
                            // dividing by zero.
                            if (totalLength != 0)
                            {
                                // For example, 2048 bytes received of 8192 gives 25. Progress is
                                // reported only when this integer value changes, so several blocks
                                // may share one report.
                                int percenttmp = (int)(((float)totalLengthTmp / (float)totalLength) * 100.0);
                                if (percentTemp != percenttmp)
                                {
                                    worker.ReportProgress(percenttmp);
                                    percentTemp = percenttmp;
                                }
                            }
                            size = length.Read(bufferBytes, 0, bufferBytes.Length);

                        }
                        fileStream.Flush();
                    }
                }


                return filePath;
            }
            catch (Exception ex)
            {
                log.Info("downloadPortrait fail with ", ex);
                return string.Empty;
            }
            finally
            {
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
            }
        }

        /// <summary>
        /// Returns the text after the last '/' of the URI's local path, so a path /dl/setup.exe
        /// gives setup.exe; a path with no slash is returned whole.
        /// </summary>
        private string retriveSetupFileName(Uri uri)
        {
            try
            {
                string strPath = uri.LocalPath;
                int lastSlashIndex = strPath.LastIndexOf(@"/");
                if (lastSlashIndex == -1)
                {
                    return strPath;
                }
                string fileName = strPath.Substring(lastSlashIndex + 1);
                return fileName;
            }
            catch (UriFormatException ex)
            {
                log.Info("downloadPortrait fail with UriFormatException ", ex);
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An exception on the worker gives E_FAILURE, and a cancellation returns to
        /// E_HAS_NEW_VERSOIN. A non-empty result moves to E_COMPLETED before the installer is
        /// either started at once or passed to InstallApp, depending on InstallRightNow. An empty
        /// result, from a download that failed inside download, gives E_FAILURE.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                log.Warn("download error! " + e.Error.Message);
                this.State = UpgradeState.E_FAILURE;
            }
            else if (e.Cancelled == true)
            {
                this.State = UpgradeState.E_HAS_NEW_VERSOIN;
            }
            else
            {
                string result = e.Result as String;
                if ((result != null) && (result.Length > 0))
                {
                    log.Info("result: " + result);
                    this.State = UpgradeState.E_COMPLETED;
                    if (UpgradeService.GetService().InstallRightNow)
                    {
                        InstallNewVersion(result);
                    }
                    else
                    {
                        InstallApp?.Invoke(result);                           
                    }
                }
                else
                {
                    this.State = UpgradeState.E_FAILURE;
                }
            }
     
        }

        /// <summary>
        /// Copies the reported percentage into percent so bindings update, then logs it.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.percent = e.ProgressPercentage;
            if (UpgradeState.E_DOWNLOADING == this.State)
            {
            }
            log.Info("download percent " + this.percent.ToString());
        }

        /// <summary>
        /// Every assignment, even of the same state, raises the change, reloads the release note
        /// and version name from the service, and sets Tip, ButtonText and NewVerOrDownFailed for
        /// the new state. FindResource throws if a key is missing, while TryFindResource returns
        /// null instead. Tip and ButtonText ignore null, but NewVerOrDownFailed stores it.
        /// </summary>
        public UpgradeState State
        {
            set
            {
                this.state = value;
                RaisePropertyChanged("State");
                this.ReleaseNote = UpgradeService.GetService().ReleaseNote;
                log.Info("download state " + this.state.ToString());
                this.VersionName = UpgradeService.GetService().LatestVersionName;
                switch (this.state)
                {
                    case UpgradeState.E_INIT:
                        Tip = App.Current.FindResource("AlreadyLatestVersion") as string;
                        ButtonText = App.Current.FindResource("confirm") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("newversion") as string;
                        break;

                    case UpgradeState.E_HAS_NEW_VERSOIN:
                        Tip = App.Current.FindResource("HasLatestVersion") as string;
                        ButtonText = App.Current.FindResource("Cancel") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("newversion") as string;
                        break;
                    case UpgradeState.E_MANDATORY_UPGRADE:
                        Tip = App.Current.FindResource("versionTooLowTip") as string;
                        ButtonText = App.Current.FindResource("confirm") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("newversion") as string;
                        break;
                    case UpgradeState.E_DOWNLOADING:
                        Tip = App.Current.FindResource("Downloading") as string;
                        ButtonText = App.Current.FindResource("Cancel") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("Downloading") as string;
                        break;
                    case UpgradeState.E_FAILURE:
                        Tip = App.Current.FindResource("DownloadFailure") as string;
                        ButtonText = App.Current.FindResource("confirm") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("DownloadFailure") as string;
                        break;
                    case UpgradeState.E_COMPLETED:
                        Tip = App.Current.FindResource("DownloadComplete") as string;
                        ButtonText = App.Current.FindResource("confirm") as string;
                        NewVerOrDownFailed = App.Current.TryFindResource("DownloadComplete") as string;
                        percent = 0;
                        break;
                    default:
                        break;
                }
            }

            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// Ignores null and unchanged values, so a notification is raised only on a real change;
        /// ButtonText and VersionName follow the same rule.
        /// </summary>
        public string Tip
        {
            set
            {
                if ((value != null) && !value.Equals(this.tip))
                {
                    tip = value;
                    RaisePropertyChanged("Tip");
                }
            }
            get
            {
                return this.tip;
            }
        }

        public string ButtonText
        {
            set
            {
                if ((value != null) && !value.Equals(this.buttonText))
                {
                    buttonText = value;
                    RaisePropertyChanged("ButtonText");
                }
            }
            get
            {
                return this.buttonText;
            }
        }

        public string VersionName
        {
            set
            {
                if ((value != null) && !value.Equals(this.versionName))
                {
                    versionName = value;
                    RaisePropertyChanged("VersionName");
                }
            }
            get
            {
                return this.versionName;
            }
        }

        /// <summary>
        /// Unlike Tip, this raises a notification on every assignment, and the State setter assigns
        /// it each time.
        /// </summary>
        public string ReleaseNote
        {
            get { return this.note; }
            set
            {
                this.note = value;
                RaisePropertyChanged("ReleaseNote");
            }
        }
        public string NewVerOrDownFailed
        {
            get { return this.newVersionORDownloadFailed; }
            set
            {
                this.newVersionORDownloadFailed = value;
                RaisePropertyChanged("NewVerOrDownFailed");
            }
        }

        /// <summary>
        /// Starts the downloaded installer as a new process, brings its window forward, and closes
        /// the upgrade window with CloseAndShutdown set. If the process cannot be started, it logs
        /// the error, closes the upgrade window the same way, and also queues an application
        /// shutdown on the dispatcher.
        /// </summary>
        public void InstallNewVersion(string result)
        {
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = result;

                process.Start();
            }
            catch (Exception e)
            {
                log.Error("ex: " + e.ToString());
                log.Warn("current download state : " + this.state.ToString());
                log.Warn("Cancel installNewVersion, exit application!");
                AppUIState.getIntance().UpgradeWindow.CloseAndShutdown = true;
                AppUIState.getIntance().UpgradeWindow.Close();
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                 {
                     Application.Current.Shutdown();//退出程序
                 }));
                return;
            }
            Win32.BringWindowToTop(process.MainWindowHandle);
            log.Info("shutdown application for install");
            AppUIState.getIntance().UpgradeWindow.CloseAndShutdown = true;
            AppUIState.getIntance().UpgradeWindow.Close();
        }

        /// <summary>
        /// Does nothing while a download is running. Otherwise it starts the worker with the target
        /// folder and switches to E_DOWNLOADING; the completed handler sets the state again when
        /// the worker finishes.
        /// </summary>
        public void startDownload(string localPath)
        {
            if (this.backgroundWorker.IsBusy == true)
            {
                return;
            }
            else
            {
                this.backgroundWorker.RunWorkerAsync(localPath);
                this.State = UpgradeState.E_DOWNLOADING;
            }
        }

        /// <summary>
        /// Requests cancellation and resets the state through init at once. The worker may still be
        /// running, and its completed handler later sets the state again.
        /// </summary>
        public void stop()
        {
            backgroundWorker.CancelAsync();
            init();
        }
        /// <summary>
        /// Image exposed for binding; nothing in this class assigns it.
        /// </summary>
        public ImageSource QRLoginImage
        {
            get { return this.qrCodeimage; }
            set
            {
                this.qrCodeimage = value;
                RaisePropertyChanged("QRLoginImage");
            }
        }
    }
}
