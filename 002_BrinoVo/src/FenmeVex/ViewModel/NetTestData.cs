/*
 * Holds the state and results of the network bandwidth test so views can bind to them: a
 * completion flag, the result and exception objects, lists of receive and send results, and the
 * current server route. A shared instance is reached through GetInstance, which creates it on the
 * first call. The constructor is public, though, so separate instances can also exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Timers;
using log4net;
using FenmeVex.Service;
using WinXYSDK;
using VellaLix.Service;
using FenmeVex.Common;
using FenmeVex.View;


namespace FenmeVex.ViewModel
{
    class NetTestData : ObservableObject
    {
        private static log4net.ILog log = LogManager.GetLogger(typeof(NetTestData).Name);
        private static NetTestData mInstance = null;

        

        private Boolean mNetTestCompleted = false;
        private BwTestResultManaged mNetTestResult = new BwTestResultManaged();
        private BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
        private ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
        private ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();


        /// <summary>
        /// Public field with no property wrapper and no change notification; nothing in this class
        /// reads or changes it.
        /// </summary>
        public int NetTestResultCount = 0;

        private string mCurrentServerRoute = "";

        public NetTestData()
        {
        }

        /// <summary>
        /// Returns the shared instance, creating it when mInstance is still null; the check and the
        /// assignment run without any lock.
        /// </summary>
        public static NetTestData GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new NetTestData();
            }
            return mInstance;
        }

        /// <summary>
        /// This and the other scalar properties raise no change notification, so a binding is not
        /// told when they are reassigned.
        /// </summary>
        public Boolean NetTestCompleted    
        {
            get { return mNetTestCompleted; }
            set { mNetTestCompleted = value; }
        }

        public BwTestResultManaged NetTestResult
        {
            get { return mNetTestResult; }
            set { mNetTestResult = value; }
        }

        public BwTestExceptionManaged NetTestException
        {
            get { return mNetTestException; }
            set { mNetTestException = value; }
        }

        /// <summary>
        /// The setter raises a notification only when the whole collection is replaced; adding or
        /// removing items is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<NetTestResult> NetTestRecvList
        {
            get { return this.mNetTestRecvList; }
            set { this.mNetTestRecvList = value; RaisePropertyChanged("NetTestRecvList"); }
        }

        public ObservableCollection<NetTestResult> NetTestSendList
        {
            get { return this.mNetTestSendList; }
            set { this.mNetTestSendList = value; RaisePropertyChanged("NetTestSendList"); }
        }


        public string CurrentServerRoute
        {
            get { return this.mCurrentServerRoute; }
            set{ this.mCurrentServerRoute = value;}
        }
    }
}
