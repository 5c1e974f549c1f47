/*
 * Resolves and caches avatar images for call URIs in a WPF app. It turns an avatar URL into a
 * local file name inside the portrait directory, reuses a non-empty file already on disk, and
 * otherwise downloads it, either synchronously inside an observable or through one background
 * worker that drains a queue. Decoded BitmapImage objects are kept per call URI in a dictionary
 * that UI code reads through GetAvatarImage and IsAvatarImgExist. UpdateUrlUserAvatar asks the
 * meeting API for the avatar and fills the dictionary on the dispatcher, while UpdateAvatar and
 * GetAvataImage return at once and pass the downloaded file to a callback later. Fallback images
 * come from application resources keyed by device or number type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using log4net;
using FenmeVex.Common;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace FenmeVex.Service
{
    /// <summary>
    /// Singleton: the constructor is private, so the only instance is the one handed out by
    /// GetService.
    /// </summary>
    public class AvatarService
    {
        private static readonly ILog Log = LogManager.GetLogger("AvatarService");
        /// <summary>
        /// Lazy in its default mode runs the factory once even when several threads ask first, so
        /// the constructor and its directory check run on the first GetService call.
        /// </summary>
        private static readonly Lazy<AvatarService> Lazy =
            new Lazy<AvatarService>(() => new AvatarService());

        public static AvatarService GetService()
        {
            return Lazy.Value;
        }

        /// <summary>
        /// One queued download for the background worker. The action receives the URL and the local
        /// path on success, or the URL and an empty string on failure.
        /// </summary>
        private class DownloadQue
        {
            public string url;
            public string filename;
            public Action<string,string> action;

            public DownloadQue(string url, string filename, Action<string,string> action)
            {
                this.url = url;
                this.filename = filename;
                this.action = action;
            }

            /// <summary>
            /// List.Contains in DownloadPortrait uses this override because the class does not
            /// implement IEquatable. Two entries match when their URLs are equal and their
            /// delegates are equal (same method and target), so the same URL with a different
            /// callback is queued again.
            /// </summary>
            public override bool Equals(object obj)
            {
                var dq = obj as AvatarService.DownloadQue;
                return dq != null && dq.url == this.url && dq.action == this.action;
            }

            protected bool Equals(DownloadQue other)
            {
                return string.Equals(url, other.url) && string.Equals(filename, other.filename);
            }

            /// <summary>
            /// Combines the url and filename hashes with the usual 397 multiplier; unchecked lets
            /// the multiplication wrap on overflow instead of throwing.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hashCode = this.url != null ? this.url.GetHashCode() : 0;
                    hashCode = (hashCode*397) ^ (this.filename != null ? this.filename.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        #region log

        private ILog log = LogManager.GetLogger(typeof (AvatarService).Name);

        #endregion log

        #region 保存callUri和AvatarImg的键值对

        /// <summary>
        /// Values are set only by UpdateAvatarImgDict, which adds or overwrites; no shown code
        /// removes an entry, so images stay cached for the life of the singleton.
        /// </summary>
        private Dictionary<string, BitmapImage> mCalluriAndAvatarImgDict = new Dictionary<string, BitmapImage>();

        #endregion

        /// <summary>
        /// A failure here is only logged, so GetService still returns an instance; GetPortraitName
        /// creates the directory again later if it is missing.
        /// </summary>
        private AvatarService()
        {
            try
            {
                var dir = AppPathUtils.GetPortraitDir();
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    Log.Info("path " + dir + " is created");
                }
            }
            catch (Exception e)
            {
                Log.Info("fail to init PortraitMgr", e);
            }
        }

        #region notify AvatarImgDownload
        /// <summary>
        /// The worker resets this to 0 when it starts, adds one for each item it takes while more
        /// than one is queued, and sets it to -1 when only one item is left.
        /// </summary>
        public int DownloadCount { get; set; } = 0;

        /// <summary>
        /// The queue list is also the lock object for itself and for mDownloadRun; an entry stays
        /// at the head while it downloads and is removed by Download when it finishes.
        /// </summary>
        private List<DownloadQue> mDownloadQue = new List<DownloadQue>();
        /// <summary>
        /// True from the moment DownloadPortrait starts the worker until the worker finds the queue
        /// empty; it decides whether a new worker task is started.
        /// </summary>
        private bool mDownloadRun = false;

        /// <summary>
        /// Returns null both when the URI has no entry and when its stored image is null;
        /// IsAvatarImgExist tells these apart from a real image.
        /// </summary>
        public BitmapImage GetAvatarImage(string calluri)
        {
            if (mCalluriAndAvatarImgDict.ContainsKey(calluri))
            {
                return mCalluriAndAvatarImgDict[calluri];
            }
            return null;
        }

        /// <summary>
        /// Callers check this set before starting a lookup for the same call URI;
        /// UpdateUrlUserAvatar adds the URI before its request and removes it when the request
        /// ends.
        /// </summary>
        private HashSet<string> mAvatarDownloadingSet = new HashSet<string>();

        public bool IsAvatarDownloading(string callUri)
        {
            return mAvatarDownloadingSet.Contains(callUri);
        }

        public void AddToAvatarDownloadingSet(string callUri)
        {
            mAvatarDownloadingSet.Add(callUri);
        }

        public void RemoveFromAvatarDownloadingSet(string callUri)
        {
            mAvatarDownloadingSet.Remove(callUri);
        }

        /// <summary>
        /// The API result becomes a two-element string array, [deviceType, local path or empty].
        /// Because deviceType sits in a string array, info[0] is a string and the string overload
        /// of GetDefaultAvatarImage is the one called.
        /// </summary>
        public void UpdateUrlUserAvatar(string callUrl)
        {
            AddToAvatarDownloadingSet(callUrl);
            NemoServiceFactory.getNemoService()
                .MeetingAPI()
                .GetMeetingUserUrlInfo(callUrl)
                .SelectMany(result =>
                {
                    // Only a successful result goes on; with an avatar URL, GetImageObservable
                    // downloads or reuses the file and its path (or an empty string) goes in the
                    // second slot.
                    if (result.IsNoError())
                    {
                        if (!string.IsNullOrEmpty(result.Data.avatar))
                        {
                            return
                                GetImageObservable(result.Data.avatar)
                                    .Select(s => new[] {result.Data.deviceType, s});
                        }

                        // With no avatar URL the second slot is null or empty, which makes the
                        // subscriber choose a default image by device type.
                        return Observable.Return(new[] {result.Data.deviceType, result.Data.avatar});
                    }
                    
                    // Throwing inside SelectMany ends the sequence with OnError, so the error
                    // handler below clears the downloading flag.
                    throw new RxHttpException(result.Code);
                }).SubscribeOnTaskPool().ObserveOnDispatcher().XySubscribe(info =>
                {
                    // An empty path means there was no avatar URL, the name was rejected, or the
                    // download failed; all of these fall back to the device-type image.
                    if (!string.IsNullOrEmpty(info[1]))
                    {
                        UpdateAvatarImgDict(callUrl, DecodeImage(info[1]));
                    }
                    else
                    {
                        UpdateAvatarImgDict(callUrl, GetDefaultAvatarImage(info[0]));
                    }

                    // The flag is cleared on both the success path and the error path, so a later
                    // call can try again.
                    RemoveFromAvatarDownloadingSet(callUrl);
                }, exception =>
                {
                    // Errors are swallowed apart from clearing the flag, so the dictionary keeps
                    // whatever it held before.
                    RemoveFromAvatarDownloadingSet(callUrl);
                });
        }

        /// <summary>
        /// Does nothing when avatarUri is null or empty. When a download is queued, action runs
        /// later on the UI thread with the decoded image, which is also stored under calluri.
        /// </summary>
        public void UpdateAvatar(string calluri, string avatarUri, Action<BitmapImage> action)
        {
            if (!string.IsNullOrEmpty(avatarUri))
            {
                //获取之前image
                BitmapImage tempImage;
                tempImage = GetAvataImage(avatarUri, (avtUrl, fileName) =>
                {
                    // The download callback runs on the background worker thread, so decoding, the
                    // dictionary update and the caller's action are marshalled to the UI
                    // dispatcher.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // When the download failed, fileName is empty, the Uri constructor in
                        // DecodeImage throws, and the fallback contact resource is used instead.
                        tempImage = DecodeImage(fileName);
                        UpdateAvatarImgDict(calluri, tempImage);
                        action(tempImage);
                    }));
                });
            }
        }

        private void UpdateAvatarImgDict(string calluri, BitmapImage img)
        {
            if (mCalluriAndAvatarImgDict.ContainsKey(calluri))
            {
                mCalluriAndAvatarImgDict[calluri] = img;
            }
            else
            {
                mCalluriAndAvatarImgDict.Add(calluri, img);
            }
        }

        /// <summary>
        /// Device types that are not listed get the same contact image as EDTAPP. FindResource
        /// throws if a key is not present in the application resources.
        /// </summary>
        public BitmapImage GetDefaultAvatarImage(EDeviceType type)
        {
            BitmapImage defaultImage = null;
            switch (type)
            {
                case EDeviceType.EDTNemo:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultNEBig");
                    break;
                case EDeviceType.EDTCloudMeetingRoom:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultCloudBig");
                    break;
                case EDeviceType.EDTGroup:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultGroupBig");
                    break;
                case EDeviceType.EDTH323:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultH323Big");
                    break;
                case EDeviceType.EDTBRUCE:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultMEBig");
                    break;
                case EDeviceType.EDTTVBOX:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultCEBig");
                    break;
                case EDeviceType.EDTAPP:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultContactBig");
                    break;
                default:
                    defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultContactBig");
                    break;
            }
            return defaultImage;
        }

        /// <summary>
        /// True only when an entry exists and it is not null.
        /// </summary>
        public bool IsAvatarImgExist(string callUri)
        {
            return mCalluriAndAvatarImgDict.ContainsKey(callUri) && mCalluriAndAvatarImgDict[callUri] != null;
        }

        //根据类型为空时判断为APP，再去获取默认头像
        public BitmapImage GetDefaultAvatarImage(string numberType = "APP")
        {
            // The comparisons are ordinal and case-sensitive, and the literal is the receiver, so
            // a null or lower-case numberType falls to the final else and gets the contact image.
            BitmapImage defaultImage = null;
            if ("NEMO".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultNEBig");
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultCloudBig");
            }
            else if ("H323".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultH323Big");
            }
            else if ("BRUCE".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultMEBig");
            }
            else if ("TVBOX".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultCEBig");
            }
            else if ("APP".Equals(numberType))
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultContactBig");
            }
            else
            {
                defaultImage = (BitmapImage) Application.Current.FindResource("imgDefaultContactBig");
            }
            return defaultImage;
        }

        /// <summary>
        /// Reference comparison: true only when img is the same object that this resource lookup
        /// returns, as DecodeImage hands back on a decode failure.
        /// </summary>
        public bool IsDefaultUserImage(BitmapImage img)
        {
            return img == (BitmapImage) Application.Current.FindResource("imageDefaulContact104");
        }

        /// <summary>
        /// Opens the file for reading with FileShare.None. Any exception, including a missing file
        /// or a denied path, is logged and reported as in use.
        /// </summary>
        public static bool IsFileInUse(string fileName)
        {
            bool inUse = true;
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                inUse = false;
            }
            catch (Exception e)
            {
                Log.Error("isFileInUse", e);
            }
            finally
            {
                fs?.Close();
            }
            return inUse;
        }

        /// <summary>
        /// A cold observable: each subscription does the lookup and any download synchronously on
        /// the subscribing thread, then emits exactly one value, the local path or an empty string,
        /// and completes.
        /// </summary>
        public IObservable<string> GetImageObservable(string url, bool headImage=true)
        {
            return Observable.Create<string>(
                observer =>
                {
                    var fileName = RetriveAvatarFileName(url);
                    // An empty name means the URL was empty, malformed, or resolved outside the
                    // portrait directory.
                    if (fileName.Length == 0)
                    {
                        observer.OnNext(string.Empty);
                    }
                    else
                    {
                        string localPath;
                        bool ret = false, download = false;
                        // ret is true only for an existing non-empty file; otherwise localPath is
                        // still set, so the synchronous Download writes there.
                        ret = GetPortraitName(fileName, out localPath);
                        if (!ret)
                        {
                            download = Download(url, localPath);
                        }
                        // For example, with a cached file ret is true and its path is emitted
                        // without any network access; after a failed download both are false and
                        // an empty string is emitted.
                        if (ret || download)
                        {
                            observer.OnNext(localPath);
                        }
                        else
                        {
                            observer.OnNext(string.Empty);
                        }
                    }

                    observer.OnCompleted();

                    // All work has finished before this point, so there is nothing left to cancel.
                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Builds a BitmapImage from an absolute file URI. Any exception, including one from an
        /// empty or relative path, is logged and replaced by the shared default contact resource.
        /// </summary>
        public BitmapImage DecodeImage(string fileName)
        {
            BitmapImage img = null;
            try
            {
                img = new BitmapImage();
                img.BeginInit();
                img.UriSource = new Uri(fileName, UriKind.Absolute);
                img.EndInit();
            }
            catch (Exception e)
            {
                Log.Warn("fail to decode image after download " + fileName, e);
                img = (BitmapImage) Application.Current.FindResource("imageDefaulContact104");
            }
            return img;
        }

        #endregion

        #region GetPortraitImg

        /// <summary>
        /// Returns at once: the decoded cached file if one exists, otherwise the placeholder from
        /// Res while the download is queued and action is called later from the worker thread.
        /// </summary>
        public BitmapImage GetAvataImage(string avatarUrl, Action<string, string> action)
        {
            BitmapImage defaultImg = new BitmapImage();
            defaultImg = Res.GetBitmapImage("imageDefaulContact104");
            var result = defaultImg;

            var fileName = RetriveAvatarFileName(avatarUrl);
            if (fileName.Length == 0)
            {
                return result;
            }

            var localPath = string.Empty;

            // A zero-length file also counts as missing, so a file left empty by an earlier
            // attempt is downloaded again; FileMode.Create overwrites it.
            if (!GetPortraitName(fileName, out localPath))
            {
                try
                {
                    // DownloadPortrait only queues the request, so this catch sees queueing
                    // errors, not network errors; those reach action as an empty file name.
                    DownloadPortrait(avatarUrl, localPath, action);
                }
                catch (Exception e)
                {
                    Log.Warn("fail to download image " + e?.ToString());
                }
            }
            else
            {
                try
                {
                    result = new BitmapImage();
                    result.BeginInit();
                    result.UriSource = new Uri(localPath, UriKind.Absolute);
                    result.EndInit();
                }
                catch (Exception e)
                {
                    Log.Warn("fail to decode image " + localPath, e);
                    result = defaultImg;
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as GetAvataImage, but headImge chooses the placeholder, and the file name
        /// keeps only letters, digits and underscores, so it contains no separators or dots.
        /// </summary>
        public BitmapImage GetPortaitCustomization(string url, Action<string, string> action, bool headImge=true)
        {
            BitmapImage defaultImg = new BitmapImage();
            if (headImge)
            {
                defaultImg = (BitmapImage) Application.Current.FindResource("imageDefaulContact104");
            }
            else
            {
                defaultImg = (BitmapImage) Application.Current.FindResource("imgTitleLogo");
            }

            var result = defaultImg;

            var fileName = RetrivePortraitFileNameCustomization(url);
            if (fileName.Length == 0)
            {
                return result;
            }

            var localPath = string.Empty;

            if (!GetPortraitName(fileName, out localPath))
            {
                try
                {
                    DownloadPortrait(url, localPath, action);
                }
                catch (Exception e)
                {
                    Log.Warn("fail to download image " + e?.ToString());
                }
            }
            else
            {
                try
                {
                    result = new BitmapImage();
                    result.BeginInit();
                    result.UriSource = new Uri(localPath, UriKind.Absolute);
                    result.EndInit();
                }
                catch (Exception e)
                {
                    Log.Warn("fail to decode image " + localPath, e);
                    result = defaultImg;
                }
            }

            return result;
        }

        /// <summary>
        /// Queues the request unless an equal entry is already waiting, and starts the worker if
        /// none is running. mDownloadRun is set inside the lock, and the worker takes the same lock
        /// before reading the queue, so it cannot see the flag out of step with the list.
        /// </summary>
        public void DownloadPortrait(string url, string fileName, Action<string, string> action)
        {
            lock (this.mDownloadQue)
            {
                var que = new DownloadQue(url, fileName, action);
                if (!this.mDownloadQue.Contains(que))
                {
                    this.mDownloadQue.Add(que);
                    if (!this.mDownloadRun)
                    {
                        this.DownloadCount = 0;
                        System.Threading.Tasks.Task.Run(new Action(RunDownloadTask));
                        this.mDownloadRun = true;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the head entry without removing it and downloads it outside the lock so other
        /// callers can keep queuing. Download removes the entry by URL in its finally block. For
        /// example, with [A, B] queued, A is fetched with DownloadCount 1, then B with
        /// DownloadCount -1, and the loop ends once the list is empty.
        /// </summary>
        private void RunDownloadTask()
        {
            while (true)
            {
                DownloadQue que = null;
                lock (this.mDownloadQue)
                {
                    if (this.mDownloadQue.Count <= 0)
                    {
                        // The flag is cleared under the lock before exiting, so a DownloadPortrait
                        // call that comes after it starts a new worker instead of leaving its item
                        // stranded.
                        this.mDownloadRun = false;
                        break;
                    }
                    if (this.mDownloadQue.Count == 1)
                    {
                        this.DownloadCount = -1;
                    }
                    else
                    {
                        this.DownloadCount++;
                    }
                    que = this.mDownloadQue[0];
                }
                if (que != null)
                {
                    Download(que.url, que.filename, que.action);
                }
            }
        }

        /// <summary>
        /// Synchronous variant used by GetImageObservable. Timeout -1 means the request waits
        /// without a time limit. It returns true only after the response body has been copied into
        /// the file.
        /// </summary>
        private bool Download(string url, string fileName)
        {
            WebRequest webRequest = null;
            try
            {
                var httpUri = new Uri(url);
                webRequest = WebRequest.Create(httpUri);
                webRequest.Timeout = -1;

                var response = webRequest.GetResponse();
                using (var ns = response.GetResponseStream())
                using (var fs = new FileStream(fileName, FileMode.Create))
                {
                    // If there is no response stream, FileMode.Create has already left an empty
                    // file; GetPortraitName treats a zero-length file as missing, so the next
                    // request downloads it again.
                    if (ns != null)
                    {
                        ns.CopyTo(fs);

                        fs.Flush();
                        fs.Close();

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // The URL is logged through LogUtil.Base64Log rather than as plain text; the
                // partial file is deleted so it is not reused later.
                Log.Info(string.Format("downloadPortrait fail with Exception:{0},url:{1}, the fileName is{2}", e,
                    LogUtil.Base64Log(url), fileName));
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
                return false;
            }
            finally
            {
                webRequest?.Abort();
            }
        }

        /// <summary>
        /// Returns the index of the first queued entry with this URL, or -1. Callers hold the queue
        /// lock. The head being downloaded is the first match for its own URL.
        /// </summary>
        private int GetDownloadTaskIndex(string url)
        {
            if (this.mDownloadQue == null)
            {
                return -1;
            }

            return this.mDownloadQue.FindIndex(que => que.url == url);
        }

        /// <summary>
        /// Worker variant: it calls action with the local path on success and with an empty string
        /// on any failure, on the worker thread, before the queue entry is removed.
        /// </summary>
        private void Download(string url, string fileName, Action<string, string> action)
        {
            WebRequest webRequest = null;
            try
            {
                var httpUri = new Uri(url);
                webRequest = WebRequest.Create(httpUri);
                webRequest.Timeout = -1;

                var response = webRequest.GetResponse();
                using (var ns = response.GetResponseStream())
                using (var fs = new FileStream(fileName, FileMode.Create))
                {
                    ns.CopyTo(fs);

                    fs.Flush();
                    fs.Close();
                    ns.Close();
                }
                action(url, fileName);
            }
            catch (Exception e)
            {
                Log.Info(string.Format("downloadPortrait fail with Exception:{0},the fileName is{1}", e, fileName));
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
                action(url, "");
            }
            finally
            {
                webRequest?.Abort();
                // Removing the entry in finally, even after a failure, is what moves the worker
                // loop on; otherwise the same head entry would be fetched again forever.
                lock (this.mDownloadQue)
                {
                    var index = GetDownloadTaskIndex(url);
                    if (index > -1)
                    {
                        this.mDownloadQue.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns the full local path through fullName, and returns true only for an
        /// existing file longer than zero bytes. When the file is absent, the directory is created
        /// so that a following download can write there.
        /// </summary>
        public bool GetPortraitName(string fileName, out string fullName)
        {
            var localPath = GetLocalFileName(fileName);
            fullName = localPath;

            if (File.Exists(localPath))
            {
                var fileInfo = new FileInfo(localPath);
                return fileInfo.Length > 0;
            }

            var directory = Path.GetDirectoryName(localPath);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return false;
        }

        /// <summary>
        /// Drops everything from a "?k=" found after the first character, then joins the name to
        /// the portrait directory with a backslash. For example, "a.jpg?k=x" becomes "&lt;portrait
        /// dir&gt;\a.jpg".
        /// </summary>
        private string GetLocalFileName(string fileName)
        {
            var pos = fileName.IndexOf("?k=");
            if (pos > 0)
            {
                fileName = fileName.Substring(0, pos);
            }

            var dir = AppPathUtils.GetPortraitDir();
            return dir + "\\" + fileName;
        }

        /// <summary>
        /// GetFullPath resolves ".." segments, so a name such as "..\x" ends up outside the
        /// directory and is rejected. The length check rejects a name that resolves to the
        /// directory itself.
        /// </summary>
        private bool IsInPortraitDir(string fileName)
        {
            var baseDir = Path.GetFullPath(AppPathUtils.GetPortraitDir() + "\\");
            var fullPath = Path.GetFullPath(GetLocalFileName(fileName));
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
                   && fullPath.Length > baseDir.Length;
        }

        /// <summary>
        /// Returns a bare file name for the portrait cache, or an empty string when the URL is
        /// empty, malformed, has no usable name, or would resolve outside the portrait directory.
        /// </summary>
        private string RetriveAvatarFileName(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }

                //处理csp多张图片，只取ip和k之间的一张
                var downloadUrl = new Uri(url);

                // URLs that contain "?k=" carry the file name in the query; other URLs use the
                // last path segment.
                bool isCSPUrl = url.IndexOf("?k=", StringComparison.Ordinal) >= 0;

                if (!isCSPUrl)
                {
                    if (string.IsNullOrEmpty(downloadUrl.LocalPath)) return string.Empty;

                    //2017/04/19 特殊处理 ，服务器升级后，IOS或Android上传头像,url不带参数 
                    if (string.IsNullOrEmpty(downloadUrl.Query))
                    {
                        //没有参数 取绝对路径的图片名
                        var index1 = downloadUrl.AbsolutePath.LastIndexOf("/", StringComparison.Ordinal);
                        var adFileName = downloadUrl.AbsolutePath.Substring(index1 + 1);
                        return string.IsNullOrEmpty(adFileName) ? string.Empty : adFileName;
                    }

                    // With a query that does not contain "?k=", the last segment of LocalPath is
                    // used and must stay inside the portrait directory.
                    var index = downloadUrl.LocalPath.LastIndexOf("/", StringComparison.Ordinal);
                    var file = downloadUrl.LocalPath.Substring(index + 1);
                    return string.IsNullOrEmpty(file) || !IsInPortraitDir(file) ? string.Empty : file;
                }

                // In the "?k=" form the name runs from after the first "k=" up to '&' or the end,
                // but a second "?k=" cuts it earlier. For example, "?k=abc.jpg?k=def.jpg" gives
                // "abc.jpg" and "?k=x.png&t=1" gives "x.png".
                var q = downloadUrl.Query;
                if (q.Length == 0)
                {
                    return string.Empty;
                }

                var k = q.IndexOf("k=", 0, StringComparison.Ordinal);
                if (k == -1)
                {
                    return string.Empty;
                }

                var tmp = q.Substring(k + 2);
                if (tmp.Length == 0)
                {
                    return string.Empty;
                }

                var i = tmp.IndexOf('&');

                if (i == -1)
                {
                    i = tmp.Length;
                }

                var ciF = tmp.IndexOf("?k=", StringComparison.Ordinal);
                i = ciF == -1 ? i : ciF;

                var result = tmp.Substring(0, i);
                return IsInPortraitDir(result) ? result : string.Empty;
            }
            catch (UriFormatException e)
            {
                Log.Info(string.Format("downloadPortrait fail with UriFormatException:{0},url is: {1}", e, url));
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string RetrivePortraitFileNameCustomization(string url)
        {
            try
            {
                var downloadUrl = new Uri(url);

                //判断是否csp平台
                if (!AppUtils.s_IsPub)
                {
                    var httpIndex = downloadUrl.ToString().LastIndexOf("/");
                    if (httpIndex == -1)
                    {
                        return string.Empty;
                    }

                    string fileWithParam = downloadUrl.ToString().Substring(httpIndex + 1);
                    if (string.IsNullOrEmpty(fileWithParam))
                    {
                        return string.Empty;
                    }

                    var file = RemoveSpecialCharacters(fileWithParam);
                    return file;
                }


                var privateHttpIndex = downloadUrl.ToString().LastIndexOf("/");
                if (privateHttpIndex == -1)
                {
                    return string.Empty;
                }

                var privateFileWithParam = downloadUrl.ToString().Substring(privateHttpIndex + 1);
                if (string.IsNullOrEmpty(privateFileWithParam))
                {
                    return string.Empty;
                }

                var time = privateFileWithParam.IndexOf("?time=");
                var q = downloadUrl.Query;
                if (q == null || q.Length == 0)
                {
                    return string.Empty;
                }

                if (time == -1)
                {
                    time = privateFileWithParam.Length;
                }

                var result = privateFileWithParam.Substring(0, time);
                result = RemoveSpecialCharacters(result);
                return result;
            }
            catch (UriFormatException e)
            {
                Log.Info(string.Format("downloadPortrait fail with UriFormatException:{0}, url:{1} ", e, url));
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Removes every character outside a-z, A-Z, 0-9 and underscore, dots included, so "a.png"
        /// becomes "apng"; a string made only of such characters becomes empty.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            return Regex.Replace(str, "[^a-zA-Z0-9_]+", "", RegexOptions.Compiled);
        }

        #endregion
    }
}
