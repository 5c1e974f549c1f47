/*
 * Small floating bar shown during sharing that moves out of the way on its own. A three-second
 * timer started on Loaded hides the bar through a storyboard once the mouse is not over it.
 * Hovering brings the bar back, and leaving it restarts the timer. The stop button only raises
 * ShareStoped, leaving the owner to end sharing and close the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FenmeVex.View
{
    /// <summary>
    /// StopShareToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class StopShareToolbar : Window
    {

        public event EventHandler ShareStoped;

        DispatcherTimer mDisplayTimer = new DispatcherTimer();

        bool mIsContentBarHide = false;

        public StopShareToolbar()
        {
            InitializeComponent();
            Loaded += StopShareToolbar_Loaded;
        }

        private void StopShareToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeTimer();
        }

        /// <summary>
        /// 定时隐藏
        /// </summary>
        private void InitializeTimer()
        {
            mDisplayTimer.Interval = new TimeSpan(0, 0, 3);
            mDisplayTimer.Tick += new EventHandler(mDisplayTimer_Tick);
            mDisplayTimer.Start();
        }

        private void mDisplayTimer_Tick(object sender, EventArgs e)
        {
            // While the pointer is over the bar the timer keeps running, so the check repeats
            // every three seconds.
            if (!ManagerBar.IsMouseOver)
            {
                mDisplayTimer.Stop();
                HideContentBar();
            }
        }

        private void HideContentBar()
        {
            Storyboard storyboard = this.FindResource("SB_Content_Sharing_Bar_Hiding") as Storyboard;
            storyboard.Begin();
            // Recorded so ManagerBar_MouseEnter plays the showing storyboard only after a hide.
            mIsContentBarHide = true;
        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            if (mIsContentBarHide)
            {
                Storyboard storyboard= this.FindResource("SB_Content_Sharing_Bar_Showing") as Storyboard;
                storyboard.Begin();
                mIsContentBarHide = false;
            }
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            // Restarting gives a fresh three-second delay before the bar hides again.
            mDisplayTimer.Start();
        }

        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
            if (ShareStoped != null)
            {
                ShareStoped(this, new EventArgs());
            }
        }
    }
}
