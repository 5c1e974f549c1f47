/*
 * A borderless, auto-sized notification strip that shows a resource text with a confirm button and
 * a close button. The view model passed in becomes the DataContext, so the confirm button's
 * Command binds to its TranslatorConfirmCmd by name.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 被设为同传译员时的提示，“确定”打开译员的通道窗口(view model 的 TranslatorConfirmCmd → TranlatorChannelPopWin)
    /// </summary>
    public class TranslatorNotifyWindow : OWindow
    {
        public TranslatorNotifyWindow(INotifyPropertyChanged viewModel)
        {
            DataContext = viewModel;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = Application.Current?.TryFindResource("TranslatorNotify") as string, VerticalAlignment = VerticalAlignment.Center });
            Button select = new Button { Content = Application.Current?.TryFindResource("confirm"), Margin = new Thickness(8, 0, 0, 0) };
            // The bound command runs and the Click handler closes the window. If the view model
            // has no such property, the binding fails silently and confirm only closes the window.
            select.SetBinding(Button.CommandProperty, new Binding("TranslatorConfirmCmd"));
            select.Click += (s, e) => Close();
            Button close = new Button { Content = "\u2715", Margin = new Thickness(8, 0, 0, 0) };
            close.Click += (s, e) => Close();
            panel.Children.Add(select);
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
