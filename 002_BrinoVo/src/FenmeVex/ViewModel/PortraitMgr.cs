/*
 * Supplies portrait images for contacts and meetings and caches the downloaded files in the
 * portrait directory. getPortait derives a file name from the URL and returns the cached file as a
 * BitmapImage when a non-empty copy exists. Otherwise it returns a default image and queues a
 * download. Queued requests sit in a list guarded by a lock, and one background task drains them
 * in order. That task writes each file and reports back through the caller's callback, passing the
 * local path on success or an empty path on failure. The single instance is created statically and
 * reached through getInstance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using log4net;
using Img = System.Drawing.Image;
using FenmeVex.Service;
using FenmeVex.Common;
using FenmeVex.View;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace FenmeVex.ViewModel
{
    class PortraitMgr{

        private static log4net.ILog log = LogManager.GetLogger(typeof(PortraitMgr).Name);
        /// <summary>
        /// Pending downloads in arrival order; every access happens while holding the lock on this
        /// list, and that lock also guards mDownloadmeetingRun.
        /// </summary>
        List<DownloadQue> mDownloadQue = new List<DownloadQue>();
        /// <summary>
        /// True while a background task is draining mDownloadQue. It is set and cleared under the
        /// list lock, so at most one drain task runs at a time.
        /// </summary>
        bool mDownloadmeetingRun = false;

        /// <summary>
        /// Creates the portrait directory if it is missing; a failure is only logged, and later
        /// file operations in that directory may then throw.
        /// </summary>
        private PortraitMgr()
        {
            try
            {
                string portraitPath = AppPathUtils.GetPortraitDir();
                if (!Directory.Exists(portraitPath))
                {
                    Directory.CreateDirectory(portraitPath);
                    log.Info("path " + portraitPath + " is created");
                }
            }
            catch (Exception ex)
            {
                log.Info("fail to init PortraitMgr", ex);
            }

        }

        private static PortraitMgr gInstance = new PortraitMgr();

        /// <summary>
        /// Returns an image at once and never waits for a download: the cached file if present,
        /// otherwise the default (the contact image when headImge is true, the title logo
        /// otherwise). When the file is not cached, the callback is invoked later from the download
        /// task, on a thread-pool thread, with url, id and the local path or an empty path. The
        /// caller has to swap in the new image itself.
        /// </summary>
        public BitmapImage getPortait(String url,string id, Action<String,string, String> action, bool headImge = true)
        {
            BitmapImage headImage;
            if (headImge)
            {
                headImage = Application.Current.TryFindResource("imageDefaulContact104") as BitmapImage;
            }
            else
            {
                headImage = Application.Current.TryFindResource("imgTitleLogo") as BitmapImage;
            }
                
       
            BitmapImage image = headImage;
            // An empty name means the URL was empty or malformed, or yielded no file name; the
            // default image is returned and nothing is downloaded.
            string fileName = retrivePortraitFileName(url);
            if (fileName.Length == 0)
            {
                return image;
            }
            string strtemp = string.Empty;
            // getPortraitName fills strtemp with the local path either way, so the download is
            // written to the same path that a later call checks.
            if (!getPortraitName(fileName, out strtemp))
            {
                try
                {
                    downloadPortrait(url,id, strtemp, action);
                }
                catch (Exception ex)
                {
                    log.Warn("fail to download image " + ex);
                }
            }
            else
            {
                try
                {
                    // Loads the cached file through an absolute file URI; if decoding throws, the
                    // default image chosen above is returned instead.
                    image = new System.Windows.Media.Imaging.BitmapImage();
                    image.BeginInit();
                    image.UriSource = new System.Uri(strtemp, UriKind.Absolute);
                    image.EndInit();
                }
                catch (Exception ex)
                {
                    log.Warn("fail to decode image " + strtemp, ex);
                    image = headImage;
                }

            }
            return image;
        }
        /// <summary>
        /// Decodes a local file into a BitmapImage and falls back to the imageDefaulContact
        /// resource if decoding throws.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = null;
            try
            {
                image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.UriSource = new System.Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                image = Application.Current.FindResource("imageDefaulContact") as BitmapImage;
            }

            return image;
        }

        /// <summary>
        /// Derives the cache file name from a URL. For an ordinary URL it is the text after the
        /// last slash, so a path ending in /a/b.jpg gives b.jpg. When the URL contains "?k=", the
        /// name is the value of the k parameter, cut at a further "?k=" if present and otherwise at
        /// the next '&amp;'; a query ?k=abc&amp;s=1 gives abc. Any parse failure, empty part or
        /// missing piece yields an empty string.
        /// </summary>
        private string retrivePortraitFileName(string url)
        {
            try
            {
                // 检查url是否为空
                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }
                Uri uri = new Uri(url);

                // The presence of "?k=" anywhere in the URL selects the query-parameter form.
                bool isSelfLookPhotoURL = url.IndexOf("?k=") >= 0;
                if (!isSelfLookPhotoURL)
                {
                    string strPath = uri.ToString();
                    int lastSlashIndex = strPath.LastIndexOf(@"/");
                    if (lastSlashIndex == -1)
                    {
                        return string.Empty;
                    }
                    string fileName = strPath.Substring(lastSlashIndex + 1);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        return string.Empty;
                    }
                    return fileName;
                }
                string query = uri.Query;
                if ((query == null) || (query.Length == 0))
                {
                    return string.Empty;
                }
                int keyPos = query.IndexOf("k=", 0);
                if (keyPos == -1)
                {
                    return string.Empty;
                }
                string strFilename = query.Substring(keyPos + 2);
                if (strFilename.Length == 0)
                {
                    return string.Empty;
                }
                int ampPos = strFilename.IndexOf('&');
                if (ampPos == -1)
                {
                    ampPos = strFilename.Length;
                }
                int second_k_Pos = strFilename.IndexOf("?k=");
                ampPos = second_k_Pos == -1 ? ampPos : second_k_Pos;
                return strFilename.Substring(0, ampPos);
            }
            catch (UriFormatException ex)
            {
                log.Info("downloadPortrait fail with UriFormatException ",ex);
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps a name to its path in the portrait directory and reports whether a non-empty file
        /// is already there; a zero-length file counts as missing, so it is fetched again. When the
        /// file is absent, it also creates the directory so the download can write into it.
        /// </summary>
        public Boolean getPortraitName(string fileName, out string fullName)
        {
            string localFileName = getLocalFileName(fileName);
            fullName = localFileName;
            if (File.Exists(localFileName))
            {
                FileInfo info = new FileInfo(localFileName);
                return info.Length > 0;
            }
            else
            {
                string fileDir = Path.GetDirectoryName(localFileName);
                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
            }

            return false;
        }

        /// <summary>
        /// Cuts any "?k=" suffix and any directory part, then joins the rest to the portrait
        /// directory with a backslash, so b.jpg becomes the portrait directory path plus \b.jpg.
        /// </summary>
        string getLocalFileName(string fileName)
        {
            int signIndex = fileName.IndexOf("?k=");
            if (signIndex > 0)
            {
                fileName = fileName.Substring(0, signIndex);
            }
            fileName = Path.GetFileName(fileName);
            string portraitFolder = AppPathUtils.GetPortraitDir();
            string localFileName = portraitFolder + @"\" + fileName;
            return localFileName;
        }
        /// <summary>
        /// Counter kept by the drain loop. It is reset to 0 when a drain task starts, incremented
        /// for each item taken while others remain, and set to -1 when the last queued item is
        /// taken.
        /// </summary>
        public int mDownloadCount{ get; set; }

        /// <summary>
        /// Queues a download and starts a drain task only if none is running. Setting the flag
        /// after Task.Run is still in time, because the task cannot take the lock until this method
        /// releases it, so concurrent callers never start a second task.
        /// </summary>
        public void downloadPortrait(String url,string id, string fileName, Action<String,string, String> action)
        {
            lock (mDownloadQue)
            {
                mDownloadQue.Add(new DownloadQue(url, id, fileName, action));
                if (!mDownloadmeetingRun)
                {
                    mDownloadCount = 0;
                    Task.Run(() => {
                        runDownloadTask(id);
                    });
                    mDownloadmeetingRun = true;
                }
            }
        }

        /// <summary>
        /// One queued request: the source URL, the caller's id, the local target path and the
        /// completion callback.
        /// </summary>
        private class DownloadQue
        {
            public string url;
            public string filename;
            public string id;
            public Action<String, string,String> action;

            public DownloadQue(string url, string id, string filename, Action<String, string, String> action)
            {
                this.url = url;
                this.filename = filename;
                this.id = id;
                this.action = action;
            }
        }

        /// <summary>
        /// Takes queued requests one at a time under the lock and runs each download outside it, so
        /// new requests can be queued while a file is transferring. When it finds the list empty,
        /// it clears mDownloadmeetingRun inside the same lock before exiting. A request added
        /// afterwards therefore starts a new task instead of waiting in the list with no task to
        /// take it.
        /// </summary>
        private void runDownloadTask(string id)
        {
            while (true)
            {
                DownloadQue param = null;
                lock (mDownloadQue)
                {
                    if (mDownloadQue.Count > 0)
                    {
                        if (mDownloadQue.Count == 1)
                        {
                            mDownloadCount = -1;
                        }
                        else
                        {
                            mDownloadCount++;
                        }
                        param = mDownloadQue[0];
                        mDownloadQue.RemoveAt(0);
                    }
                    else
                    {
                        mDownloadmeetingRun = false;
                        break;
                    }
                }

                if (param != null)
                {
                    download(param.url, param.id, param.filename, param.action);
                }
            }
        }

        /// <summary>
        /// Fetches url with no timeout, writes the body to fileName (replacing any existing file),
        /// then calls the callback with the local path. On any exception it deletes the file,
        /// ignores a failed delete and calls the callback with an empty path. The request, if it
        /// was created, is aborted in finally.
        /// </summary>
        private void download(string url,string id, string fileName, Action<String,string, String> action)
        {
            WebRequest httpRequest = null;
            try
            {
                Uri uri = new Uri(url);
                httpRequest = WebRequest.Create(uri);
                httpRequest.Timeout = -1;
                WebResponse httpResponse = httpRequest.GetResponse();

                using (Stream responseStream = httpResponse.GetResponseStream())
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                    {
                        responseStream.CopyTo(fileStream);
                        fileStream.Flush();
                    }
                    action(url, id, fileName);

                }
            }
            catch (Exception ex)
            {
                log.Info(string.Format("downloadPortrait fail with Exception:{0},the fileName is{1}", ex,fileName));
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
                action(url,id,"");
            }
            finally
            {
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
            }
        }

        public static PortraitMgr getInstance()
        {
            return gInstance;
        }
    }
}
