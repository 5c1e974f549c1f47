/*
 * Relays network test events from NetworkService into the shared NetTestData instance, so other
 * code reads results there instead of from this view model. The constructor subscribes three
 * handlers. A result stores the data; an exception stores the error, clears the result and marks
 * the test completed; and plain completion only sets the completed flag.
 */
using GalaSoft.MvvmLight.Command;
using FenmeVex;
using FenmeVex.Model;
using FenmeVex.Model.Main;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.Call;
using FenmeVex.ViewModel.Main.Setting;
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using UICommons.Utils;
using WinXYSDK;

namespace FenmeVex.ViewModel.Main
{
    public class NetTestViewModel : XyBaseViewModel
    {
        public NetTestDataModel NetTestDataModel { get; set; } = new NetTestDataModel();
        public NetTestViewModel() 
        {
            NetworkService.GetService().onNetTestResult += NetTestViewModel_onNetTestResult;
            NetworkService.GetService().onNetTestException += NetTestViewModel_onNetTestException;
            NetworkService.GetService().onNetTestCompleted += NetTestViewModel_onNetTestCompleted;
        }


        private void NetTestViewModel_onNetTestCompleted(object sender, EventArgs e)
        {
            NetTestData.GetInstance().NetTestCompleted = true;
        }

        private void NetTestViewModel_onNetTestException(object sender, BwTestExceptionManaged e)
        {
            NetTestData.GetInstance().NetTestException = e;
            // Clearing the result means a failed run leaves no earlier result behind.
            NetTestData.GetInstance().NetTestResult = null;


            NetTestData.GetInstance().NetTestCompleted = true;
        }

        private void NetTestViewModel_onNetTestResult(object sender, BwTestResultManaged e)
        {
            NetTestData.GetInstance().NetTestResult = e;
        }
    }
}
