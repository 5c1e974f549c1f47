/*
 * Collects bindable results of a network test: a completion flag, the SDK's result and exception
 * objects, separate receive and send result lists, and the current server route text. Each
 * property setter raises a change notification under its name, while NetTestResultCount is a plain
 * public field that raises none.
 */
using System.Collections.ObjectModel;
using FenmeVex.View;
using FenmeVex.ViewModel;
using WinXYSDK;

namespace FenmeVex.Model.Main
{
    public class NetTestDataModel : XyObservableObject
    {
        /// <summary>
        /// A public field rather than a property, so bound views are not told when it changes;
        /// readers must query it again.
        /// </summary>
        public int NetTestResultCount = 0;

        private bool mNetTestCompleted = false;
        public bool NetTestCompleted
        {
            get
            {
                return mNetTestCompleted;
            }

            set
            {
                mNetTestCompleted = value;
                RaisePropertyChanged("NetTestCompleted");
            }
        }

        /// <summary>
        /// Both SDK objects start as default-constructed instances, so bindings see non-null
        /// objects before a test runs.
        /// </summary>
        private BwTestResultManaged mNetTestResult = new BwTestResultManaged();
        public BwTestResultManaged NetTestResult
        {
            get
            {
                return mNetTestResult;
            }

            set
            {
                mNetTestResult = value;
                RaisePropertyChanged("NetTestResult");
            }
        }

        private BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
        public BwTestExceptionManaged NetTestException
        {
            get
            {
                return mNetTestException;
            }

            set
            {
                mNetTestException = value;
                RaisePropertyChanged("NetTestException");
            }
        }

        /// <summary>
        /// Receive and send results are held in independent lists; clearing or filling one leaves
        /// the other untouched, and item changes notify through CollectionChanged rather than
        /// through the property.
        /// </summary>
        private ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
        public ObservableCollection<NetTestResult> NetTestRecvList
        {
            get
            {
                return mNetTestRecvList;
            }

            set
            {
                mNetTestRecvList = value;
                RaisePropertyChanged("NetTestRecvList");
            }
        }

        private ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();
        public ObservableCollection<NetTestResult> NetTestSendList
        {
            get
            {
                return mNetTestSendList;
            }

            set
            {
                mNetTestSendList = value;
                RaisePropertyChanged("NetTestSendList");
            }
        }

        /// <summary>
        /// Starts empty rather than null, so bound text shows nothing until a route is assigned.
        /// </summary>
        private string mCurrentServerRoute = "";
        public string CurrentServerRoute
        {
            get
            {
                return mCurrentServerRoute;
            }

            set
            {
                mCurrentServerRoute = value;
                RaisePropertyChanged("CurrentServerRoute");
            }
        }
    }
}
