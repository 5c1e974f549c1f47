/*
 * Declares a view model for the network test detail page that derives from XyBaseViewModel and
 * adds nothing beyond an empty parameterless constructor.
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
using System.Windows;
using UICommons.Utils;
using WinXYSDK;

namespace FenmeVex.ViewModel.Main.Setting
{
    public class NetTestDetailViewModel : XyBaseViewModel
    {
        public NetTestDetailViewModel() 
        {
        }
    }

}
