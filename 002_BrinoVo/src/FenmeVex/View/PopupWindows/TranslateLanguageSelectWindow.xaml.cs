/*
 * Language picker bound to the given view model, which can be dragged by its panel. Each change of
 * list selection runs the LanguagesSelectedChanged command with a null parameter when the
 * DataContext is a CallSessionViewModel, and does nothing otherwise. Closing clears DataContext so
 * the window no longer binds to the view model.
 */
using FenmeVex.ViewModel.Data;
using FenmeVex.ViewModel.Call;
using System;
using System.Windows;
using System.Windows.Input;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// TranslateLanguageSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TranslateLanguageSelectWindow : OWindow
    {
        public TranslateLanguageSelectWindow(System.ComponentModel.INotifyPropertyChanged viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the button held, so it runs only on an actual press.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void languageList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            (DataContext as ViewModel.CallSessionViewModel)?.LanguagesSelectedChanged.Execute(null);
        }

        private void TranslateLanguageSelectWindow_OnClosed(object sender, EventArgs e)
        {
            // After this, a later selection change finds no view model and runs nothing.
            this.DataContext = null;
        }
    }
}
