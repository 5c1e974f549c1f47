/*
 * Declares a chat view model whose only member is a public field of its own type, null until
 * assigned. It adds no behaviour to XyBaseViewModel.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;
using System.Reactive.Linq;
using System.Windows;
using UICommons.Utils;
using WinForm = System.Windows.Forms;

namespace FenmeVex.ViewModel.Call.UserInteract
{
    public class MeetingChatViewModel : XyBaseViewModel
    {
        public MeetingChatViewModel DataModel;
    }
}
