/*
 * Shows a small tip window that the end and close buttons both close and that can be dragged by
 * its title area. The action passed to the constructor runs once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
// ReSharper disable once CheckNamespace

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for PreStartMeetingTip.xaml
    /// </summary>
    public partial class PreStartMeetingTip
    {
        private Action CleanCallAction;
        public PreStartMeetingTip(Action action)
        {
            CleanCallAction = action;
            this.InitializeComponent();
        }

        private void EndBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void PreStartMeetingTip_OnClosed(object sender, EventArgs e)
        {
            // Closed fires on every close path, buttons or system close alike; a null action is
            // skipped.
            CleanCallAction?.Invoke();
        }
    }
}
