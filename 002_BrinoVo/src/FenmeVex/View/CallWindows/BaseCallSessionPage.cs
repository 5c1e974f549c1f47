/*
 * Page base that, once loaded, finds the CallSessionWindow hosting it and exposes that window as
 * View and its DataContext as ViewModel.
 */
using System.Windows.Controls;
using FenmeVex.ViewModel;
using System.Windows;

namespace FenmeVex.View.CallWindows
{
    public class BaseCallSessionPage : Page
    {
        public ICallSessionView View { get; private set; }

        public CallSessionViewModel ViewModel { get; private set; }

        public BaseCallSessionPage() : base()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender,RoutedEventArgs e)
        {
            // Both properties stay null before Loaded or when a different window type hosts the
            // page.
            var win = System.Windows.Window.GetWindow(this) as CallSessionWindow;
            if (win != null)
            {
                View = win;
                ViewModel = win.DataContext as CallSessionViewModel;
            }
        }
    }
}
