/*
 * A confirm dialog built entirely in code: a bold title, a wrapped message and two buttons in a
 * fixed-width window that grows in height to fit. The caller reads tipWindowResult after the
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;
using FenmeVex.View.CallWindows;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 标题 + 提示 + 确定/取消 的对话框，结果在 tipWindowResult
    /// </summary>
    public class TipWindow : OWindow
    {
        /// <summary>
        /// Starts as RET_CLOSE, so cancelling or closing by any other means leaves this value. Only
        /// the confirm button changes it.
        /// </summary>
        public TipWindowResult tipWindowResult { get; private set; } = TipWindowResult.RET_CLOSE;

        public TipWindow(string title, string message)
        {
            Title = title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 16) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            // Button captions come from application resources, and they stay empty if there is no
            // current application or no such resource.
            Button confirm = new Button { Content = Application.Current?.TryFindResource("confirm"), Width = 80, Margin = new Thickness(0, 0, 8, 0) };
            confirm.Click += (s, e) => { tipWindowResult = TipWindowResult.RET_CONFIRM; Close(); };
            Button cancel = new Button { Content = Application.Current?.TryFindResource("Cancel"), Width = 80 };
            cancel.Click += (s, e) => Close();
            buttons.Children.Add(confirm);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
