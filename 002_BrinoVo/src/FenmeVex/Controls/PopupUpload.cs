/*
 * Shows a small progress window sized to its content. SetParameter sets the title, resets the bar
 * to zero, takes an owner if it is loaded and shows the window; setProgress moves the bar;
 * setFinished fills it and closes the window one second later. IsOpen reports whether the window
 * is still visible and not closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UICommons.Base;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 上传日志(音频 AE dump)的进度小窗：SetParameter 显示，setProgress 更新，setFinished 完成后关闭
    /// </summary>
    public class PopupUpload : OWindow
    {
        private readonly TextBlock mTitleTb = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
        private readonly ProgressBar mProgressBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 8 };

        public PopupUpload()
        {
            Width = 300;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(mTitleTb);
            panel.Children.Add(mProgressBar);
            Content = panel;
        }

        public bool IsOpen
        {
            get { return !IsClosed && IsVisible; }
        }

        public void SetParameter(string title, Window owner)
        {
            mTitleTb.Text = title;
            mProgressBar.Value = 0;
            // An owner that has not loaded is skipped, since WPF throws when Owner is set to a
            // window that has not been shown; without an owner the CenterOwner start location has
            // nothing to centre on.
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            Show();
        }

        public void setProgress(int progress)
        {
            // Clamped to 0–100, e.g. 130 gives 100 and -5 gives 0.
            mProgressBar.Value = Math.Max(0, Math.Min(100, progress));
        }

        public void setFinished()
        {
            mProgressBar.Value = 100;
            // The DispatcherTimer ticks on the dispatcher of the thread that created it, so Close
            // runs there; stopping the timer in its first tick makes the close happen once.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
        }
    }
}
