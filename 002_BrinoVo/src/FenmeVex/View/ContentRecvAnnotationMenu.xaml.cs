/*
 * Runs a topmost window whose ManagerBar panel slides down into view while the pointer is over it
 * and slides back up after a period without it. A timer ticking every 100 ms moves each tick onto
 * the UI thread, where it shifts the bar's top margin by a fixed step and counts idle ticks. The
 * mouse enter and leave handlers only flip the flag that the tick reads. Closing the window stops,
 * detaches and disposes the timer.
 */
using log4net;
using VellaLix.Utils.Common;
using System;
using System.Windows;
using System.Windows.Controls;


namespace FenmeVex.View
{
    /// <summary>
    /// ContentRecvAnnotationMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ContentRecvAnnotationMenu : System.Windows.Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentRecvAnnotationMenu).Name);

        /// <summary>
        /// Created in the constructor and started at once, so ticks begin before the window is
        /// shown.
        /// </summary>
        private System.Timers.Timer managerBarTimer;

        /// <summary>
        /// Ticks since the bar was last fully shown with the pointer over it; at 100 (about 10 s at
        /// 100 ms per tick) hiding starts.
        /// </summary>
        private uint managerBarTimerCnt = 0;

        private bool managerBarMouseIn = false;

        public ContentRecvAnnotationMenu()
        {
            InitializeComponent();

            this.Topmost = true;

            managerBarTimer = new System.Timers.Timer();

            this.startManagerBarTimer();
        }

        private void startManagerBarTimer()
        {
            managerBarTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnManagerBarEvent);  // 到达时间的时候执行事件 
            managerBarTimer.Interval = (100);     // 设置间隔时间 
            managerBarTimer.AutoReset = (true);   // 设置是执行一次（false）还是一直执行(true)
            managerBarTimer.Enabled = (true);     // 是否执行System.Timers.Timer.Elapsed事件
            managerBarTimer.Start();
        }

        /// <summary>
        /// 显示工具栏的处理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnManagerBarEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Invoke runs the body synchronously on the UI thread, because Elapsed fires on a
                // thread-pool thread and Margin may only be changed from the UI thread.
                this.Dispatcher.Invoke(new System.Action(delegate
                {
                    if (managerBarMouseIn == true)
                    {
                        Thickness tk = this.ManagerBar.Margin;

                        if (tk.Top < 0)
                        {
                            // Slides in by 28 per tick, and overshooting past 0 snaps to 10: -42
                            // becomes -14, then 14, which is clamped to 10. From -56 the steps are
                            // -28 and then 0, which stays at 0.
                            tk.Top += 28;
                            if (tk.Top > 0)
                            {
                                tk.Top = 10;

                                managerBarTimerCnt = 0;
                            }

                            this.ManagerBar.Margin = tk;
                        }
                        else
                        {
                            // Fully shown with the pointer inside, so the idle count is held at
                            // zero and hiding never starts.
                            managerBarTimerCnt = 0;
                        }
                    }

                    if (managerBarTimerCnt >= 100)
                    {
                        Thickness tk = this.ManagerBar.Margin;

                        if (tk.Top > -56)
                        {
                            // Slides out by 14 per tick, clamped at -56: from 10 it goes to -4,
                            // -18, -32, -46, then -60, which is clamped to -56.
                            tk.Top -= 14;
                            if (tk.Top < -56)
                            {
                                tk.Top = -56;
                            }

                            this.ManagerBar.Margin = tk;
                        }
                        else
                        {
                            // Fully hidden; returning before the increment keeps the count fixed
                            // instead of letting it grow on every tick.
                            return;
                        }
                    }

                    managerBarTimerCnt++;
                    return;
                }


                ));
            }
            catch (Exception except)
            {
                // A failed tick is only logged, and the timer keeps running.
                log.Error(except.Message);
                log.Error(except.StackTrace);
            }
        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = false;
        }

        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked before it is disposed, so no later tick touches
            // the closed window.
            managerBarTimer.Stop();
            managerBarTimer.Elapsed -= this.OnManagerBarEvent;
            managerBarTimer.Dispose();
        }

    }
}
