/*
 * Backs the screen sharing window. It exposes the list of shareable applications, the selected one
 * and a current page number, and applies the stored annotation setting at construction. Each
 * non-null selection is copied into ContentService, so that service holds its own object for the
 * chosen application.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Service;
using FenmeVex.View;
using System.Collections.ObjectModel;
using FenmeVex.View.Utils;
using System.Windows.Controls;
using WinXYSDK;
using FenmeVex.ViewModel.Data;
using FenmeVex.Service.Data;
using UICommons.Utils;
using FenmeVex;
using FenmeVex.View.Call.Share;
using VellaLix.Service.RestAPI.Rx;
using System.Reactive.Linq;
using FenmeVex.View.Call;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using VellaLix.Service;

namespace FenmeVex.ViewModel.Call.Share
{
    /// <summary>
    /// 屏幕共享窗口，　支持标注控件
    /// </summary>
    public class ShareContentViewModel : XyBaseWindowViewModel<IShareContentView>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ShareContentViewModel).Name);

        /// <summary>
        /// Paging starts at page 1.
        /// </summary>
        private int mCurrentPage = 1;

        private ObservableCollection<AppInfoManagedWrapped> mAppList;
        private AppInfoManagedWrapped mShareAppSelectedItem;

        public ObservableCollection<AppInfoManagedWrapped> AppList
        {
            get
            {
                return mAppList;
            }
            set
            {
                mAppList = value;
                RaisePropertyChanged("AppList");
            }
        }
        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get { return mShareAppSelectedItem; }
            set
            {
                mShareAppSelectedItem = value;
                // A null selection is stored, but it raises no notification and leaves the
                // ContentService selection as it was.
                if (value == null)
                {
                    return;
                }
                RaisePropertyChanged("ShareAppSelectedItem");
                // ContentService receives a new object built from the selected item's fields, not
                // the list item itself.
                ContentService.GetService().ShareAppSelectedItem = new AppInfoManagedWrapped()
                {
                    AppName = mShareAppSelectedItem.AppName,
                    category = mShareAppSelectedItem.category,
                    categeryDescription = mShareAppSelectedItem.categeryDescription,
                    HAppMainWnd = mShareAppSelectedItem.HAppMainWnd,
                    monitorRect = mShareAppSelectedItem.monitorRect,
                    Thumbnail = mShareAppSelectedItem.Thumbnail,
                    ProcessId = mShareAppSelectedItem.ProcessId
                };
            }
        }

        public int CurrentPage
        {
            get
            {
                return mCurrentPage;
            }
            set
            {
                mCurrentPage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }



        public ShareContentViewModel(IShareContentView view) : base(view)
        {
            var annotateInfo = NemoServiceFactory.getNemoService()?.getDbAnnotateInfo();
            // The stored annotation info arrives as a JSON string and is deserialised into
            // DbAnnotateInfo.
            var dbAnnotateInfo = (DbAnnotateInfo)JsonUtil.toObject(annotateInfo, typeof(DbAnnotateInfo));
            Log.Info("ShareContentWindow:annotateInfo" + annotateInfo);
            // If no object results, others are allowed to annotate by default, with
            // ForbidOthersAnnotate false.
            if (dbAnnotateInfo == null)
            {
                dbAnnotateInfo = new DbAnnotateInfo()
                {
                    ForbidOthersAnnotate = false,
                };
            }

            // The setting is pushed to AnnotationService once, at construction, and later changes
            // to the stored info are not picked up here.
            AnnotationService.GetService().ForbidOthersAnnotateEnable = dbAnnotateInfo.ForbidOthersAnnotate;
        }
    }
}
