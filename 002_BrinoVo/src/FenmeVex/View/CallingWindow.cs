/*
 * Builds the outgoing-call window entirely in code: a fixed-width, height-fitting column with the
 * callee avatar and name, both bound to an OutCallViewModel, and a cancel button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FenmeVex.ViewModel;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 呼出中弹窗：显示被叫名字与头像，“取消”结束呼叫(OutCallViewModel.CancelCallEvent)
    /// </summary>
    public class CallingWindow : OWindow
    {
        public CallingWindow()
        {
            OutCallViewModel model = new OutCallViewModel();
            DataContext = model;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            Image header = new Image { Width = 64, Height = 64 };
            header.SetBinding(Image.SourceProperty, new Binding("CalleeHeaderImage"));
            TextBlock name = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 8, 0, 8) };
            name.SetBinding(TextBlock.TextProperty, new Binding("CalleeName"));
            // The label comes from the application resources when it is found there; with no
            // current Application the content is null.
            Button cancel = new Button { Content = Application.Current?.TryFindResource("Cancel"), Width = 96 };
            cancel.Command = model.CancelCallCommand;
            // The window closes on each click in addition to running the cancel command.
            cancel.Click += (s, e) => Close();
            panel.Children.Add(header);
            panel.Children.Add(name);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
