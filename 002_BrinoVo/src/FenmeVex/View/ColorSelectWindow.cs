/*
 * Borderless, topmost, auto-sized strip of four colour buttons; clicking one raises ColorSelected
 * with that colour and leaves the window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 白板/批注工具栏的颜色选择小窗：黄、黑、蓝、红
    /// </summary>
    public class ColorSelectWindow : OWindow
    {
        public event EventHandler<ColorEventArgs> ColorSelected;

        public ColorSelectWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            foreach (Color color in new[] { Colors.Yellow, Colors.Black, Colors.Blue, Colors.Red })
            {
                Button button = new Button { Width = 24, Height = 24, Margin = new Thickness(2), Background = new SolidColorBrush(color) };
                // Each button's handler captures its own copy of the colour, so button N reports
                // colour N; for example, the third button reports Blue.
                Color selected = color;
                button.Click += (s, e) => ColorSelected?.Invoke(this, new ColorEventArgs(selected));
                panel.Children.Add(button);
            }
            Content = panel;
        }
    }
}
