/*
 * A Page base class that subscribes its own OnPageLoaded handler to Loaded in the constructor.
 * Because that handler is empty, derived pages gain no load behaviour from it.
 */
using log4net;
using Newtonsoft.Json;
using FenmeVex.Locator;
using FenmeVex.Service.Data;
using FenmeVex.View.MainWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Service;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenmeVex.View.MainWindows
{
    public class BaseMainPage : Page
    {
        public BaseMainPage()
        {
            this.Loaded += OnPageLoaded;
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
