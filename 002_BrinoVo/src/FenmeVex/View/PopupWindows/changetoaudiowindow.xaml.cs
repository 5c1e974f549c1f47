/*
 * A plain window whose end button closes it; the constructor only loads the content declared in
 * XAML.
 */
using System.Windows;
using UICommons.CustomControl;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for ChangeToAudioWindow.xaml
    /// </summary>
    public partial class ChangeToAudioWindow : Window
    {
        public ChangeToAudioWindow()
        {
            InitializeComponent();
        }
        private void EndBtn_OnClick(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
