/*
 * Page base that, once loaded, exposes its hosting ContentOnlyWindow as View and that window's
 * DataContext as ViewModel.
 */
using System.Windows.Controls;
using FenmeVex.ViewModel;
using System.Windows;

namespace FenmeVex.View.CallWindows
{
    public class BaseContentOnlyPage : Page
    {

        public IContentOnlyView View { get; private set; }
        /// <summary>
        /// The setter is public, but a value set here is overwritten in OnLoaded whenever a
        /// ContentOnlyWindow hosts the page.
        /// </summary>
        public ContentOnlyViewModel ViewModel { get; set; }


        public BaseContentOnlyPage() : base()
        {
            Loaded += OnLoaded;

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var win = System.Windows.Window.GetWindow(this) as ContentOnlyWindow;
            if (win != null)
            {
                View = win;
                ViewModel = win.DataContext as ContentOnlyViewModel;
            }
        }
    }
}
