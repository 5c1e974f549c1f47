/*
 * Runs a network bandwidth test and shows its progress and outcome. The constructor starts a
 * spinning indicator and calls TestStart. TestStart either shows a failure message when no test
 * server is set, or starts a one-second DispatcherTimer and asks NetworkService to begin. Each
 * tick turns the elapsed seconds into a progress figure and watches the shared
 * NetTestData.NetTestCompleted flag. Once the flag is set, the timer stops, and InitResult copies
 * up to three receive and three send entries into NetTestData lists and picks quality images. The
 * detail window reads those same NetTestData values, and closing this window stops the test.
 */
using log4net;
using FenmeVex.Service;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Threading;
using FenmeVex.ViewModel.Main;
using FenmeVex.ViewModel;
using WinXYSDK;
using VellaLix.Utils.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// NetTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetTestWindow : Window
    {
        /// <summary>
        /// Logger named after the class's short type name, used for the outcome, each result entry
        /// and unrecognised error codes.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(NetTestWindow).Name);
        /// <summary>
        /// Progress timer, replaced by a new instance each time TestStart passes the server check,
        /// and stopped once NetTestCompleted is seen.
        /// </summary>
        DispatcherTimer mTimer;
        /// <summary>
        /// Ticks counted since the timer started, fed to UpdatePercentage as elapsed seconds; it is
        /// set back to 0 when a test completes so that a retest starts its progress from 0%.
        /// </summary>
        int mTimerCounter = 0;

        public NetTestWindow()
        {
            InitializeComponent();    
            
            this.DataContext = new NetTestViewModel();
            TestingImageRotate();
            // TestStart runs on every open, so opening the window immediately begins a test or
            // shows the unset-server message.
            TestStart();         
        }

        /// <summary>
        /// 展示网络测试界面-正在测试里的，环形标识的旋转
        /// </summary>
        private void TestingImageRotate()
        {
            // Initial angle of 30 and rotation centre (80,80) in the image's own coordinates; the
            // animation below drives the angle from 0 to 360 every 2 seconds without end, so the
            // starting 30 is replaced as soon as it runs.
            RotateTransform rotateTransform = new RotateTransform(30, 80, 80);
            TestingImg.RenderTransform = rotateTransform;
            DoubleAnimation da = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(2)));
            da.RepeatBehavior = RepeatBehavior.Forever;
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, da);
        }

        /// <summary>
        /// 每次打开窗口时点击测试按钮，请求客户端开始测试
        /// </summary>
        private void TestStart()
        {
            // Treated as unconfigured only when the IP is null or empty and the port is 0 at the
            // same time; in that case no timer is started and StartNetTest is not called.
            if (string.IsNullOrEmpty(NetworkService.GetService().NetTestServer.ip)
                    && NetworkService.GetService().NetTestServer.port == 0) 
            {
                TestingGrid.Visibility = Visibility.Collapsed;
                TestFailedGrid.Visibility = Visibility.Visible;
                TestResultGrid.Visibility = Visibility.Collapsed;
                netTestErrotTB.Text = (string)Application.Current.FindResource("UnSetNettoolServer");
                return;
            }

            // The timer starts before the request, so the first tick comes one second later and
            // shows 0%.
            TimerInit();
            TestingGrid.Visibility = Visibility.Visible;
            TestFailedGrid.Visibility = Visibility.Collapsed;
            TestResultGrid.Visibility = Visibility.Collapsed;

            NetworkService.GetService().StartNetTest();
        }

        /// <summary>
        /// 根据联网测试的结果，去更新显示界面
        /// 测试状态转变为  显示测试结果中，需要隐藏正在测试框架，和失败框架
        /// </summary>
        private void TestCompleted()
        {
            //网速结果刷新
            TestFailedGrid.Visibility = Visibility.Collapsed;
            TestingGrid.Visibility = Visibility.Collapsed;
            TestResultGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 检测联网时间，以进度条动态增加
        /// </summary>
        private void TimerInit()
        {
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(DateAndTimerEvent);
            mTimer.Interval = new TimeSpan(0, 0, 0,1);
            mTimer.Start();
        }

        /// <summary>
        /// 通过计时器的触发，更新进度条的进度数字，以及关闭计时器
        /// </summary>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            // The tick body runs through the window's Dispatcher, so the text and grid changes
            // happen on the UI thread.
            this.Dispatcher.Invoke((Action)(() =>
            {
               
                // Post-increment, so the first tick passes 0, the next 1, and so on.
                UpdatePercentage(mTimerCounter++);

                //显示测试的比例
                if (NetTestData.GetInstance().NetTestCompleted)
                {
                    mTimer.Stop();
                    // TestCompleted shows the result grid first, and InitResult may then switch to
                    // the failure grid if no result arrived, so this order lets the failure view
                    // win.
                    TestCompleted();
                    InitResult();
                    mTimerCounter = 0;
                    TestProgressTB.Text = "";
                }
            }));
        }

        /// <summary>
        /// 根据时间进度更新显示数值
        /// </summary>
        private void UpdatePercentage(int seconds)
        {
            // Piecewise curve of elapsed seconds: 3.5 per second up to 70 at 20 s, 1 per second to
            // 80 at 30 s, 0.5 per second to 90 at 50 s, then 0.225 per second toward 99 at 90 s;
            // negative input stays 0. For example, 40 s gives 80 + 0.5 × 10 = 85.
            double percentage = 0;
            if (seconds >= 0 && seconds <= 20)
            {
                percentage = (double)3.5 * seconds;
            }
            else if (seconds > 20 && seconds <= 30)
            {
                percentage = (double)70 + (seconds - 20);
            }
            else if (seconds > 30 && seconds <= 50)
            {
                percentage = (double)80 + (double)0.5 * (seconds - 30);
            }
            else if (seconds > 50 && seconds <= 90)
            {
                percentage = (double)90 + (double)0.225 * (seconds - 50);
            }
            else if (seconds > 90)
            {
                // Past 90 seconds the value is pinned at 99, which the check below turns into
                // NetTestCompleted = true, so the test is treated as finished even if nothing was
                // reported.
                percentage = (double)99;
            }

            // A finished test shows 99% rather than 100%.
            if (NetTestData.GetInstance().NetTestCompleted)
                percentage = 99;

            if (percentage >= 99)
                NetTestData.GetInstance().NetTestCompleted = true;

            // The uint cast drops the fraction, so 70 s gives 90 + 0.225 × 20 = 94.5, shown as
            // 94%.
            string tempStr = ((uint)(percentage)).ToString() + "%";
            TestProgressTB.Text = tempStr;

        }



        /// <summary>
        /// 展示网络测试结果
        /// </summary>
        private void InitResult()
        {
            BwTestResultManaged result = NetTestData.GetInstance().NetTestResult;
            
            //api error result默认是null
            NetTestData.GetInstance().NetTestResultCount = 0;
            // Both lists are emptied, like the count above, before filling, so entries from a
            // previous run never remain in what the detail window binds to.
            NetTestData.GetInstance().NetTestRecvList.Clear();
            NetTestData.GetInstance().NetTestSendList.Clear();

            // A null result means the test failed; the text shown depends on the exception's
            // errorCode, and when there is no exception the error text is left as it was.
            if (result == null)
            {
                BwTestExceptionManaged exception = NetTestData.GetInstance().NetTestException;

                if (exception != null) 
                {
                    //判断是哪个异常的错误
                    switch(exception.errorCode) 
                    {
                        case 1:
                            netTestErrotTB.Text = (string)Application.Current.FindResource("NetworkTestError1");
                            break;
                        case 5:
                            //NetworkTestError5=网络断开或者不通网 
                            netTestErrotTB.Text = (string)Application.Current.FindResource("NetworkTestError5");
                            break;
                        // Only unrecognised codes are logged in full, as JSON.
                        default:
                            netTestErrotTB.Text = (string)Application.Current.FindResource("NetworkTestErrorDefault");
                            log.Error("NetTestException data: " + JsonUtil.toJson(exception));
                            break;
                    }
                }

                log.Info("---NET TEST---: Failed");
                // The failure grid replaces the result grid that TestCompleted has just shown.
                TestFailedGrid.Visibility = Visibility.Visible;
                TestingGrid.Visibility = Visibility.Collapsed;
                TestResultGrid.Visibility = Visibility.Collapsed;
                return;
            }
            try
            {
                int recvLength = 0;

                //如果recvDetail不为空,取数据展示在页面上,最多3条   
                if (result.recvDetail != null && result.recvDetail.Length != 0)
                {
                    recvLength = result.recvDetail.Length;
                    // At most three entries per direction are added, so NetTestResultCount ends
                    // between 0 and 6, and the detail window takes its height from it.
                    for (int i = 0; i < recvLength && i < 3; ++i)
                    {
                        NetTestResult tempResult = new NetTestResult(result.recvDetail[i]);

                        log.Info("---NET TEST---: InitResult recvDetail[" + i.ToString() + "] : " + tempResult.ToString());

                        NetTestData.GetInstance().NetTestRecvList.Add(tempResult);
                        NetTestData.GetInstance().NetTestResultCount++;
                    }
                }
                
                //如果sendDetail不为空,取数据展示在页面上,最多3条
                if (result.sendDetail != null && result.sendDetail.Length != 0)
                {
                    // recvLength is reused here as the length of sendDetail.
                    recvLength = result.sendDetail.Length;
                    for (int i = 0; i < recvLength && i < 3; ++i)
                    {
                        NetTestResult tempResult = new NetTestResult(result.sendDetail[i]);

                        log.Info("---NET TEST---: InitResult sendDetail[" + i.ToString() + "] : " + tempResult.ToString());

                        NetTestData.GetInstance().NetTestSendList.Add(tempResult);
                        NetTestData.GetInstance().NetTestResultCount++;
                    }
                }
            }
            catch (Exception err)
            {
                // Any error while building entries is logged at Debug level and returns early:
                // entries added before the error remain, and the quality images are not updated.
                log.Debug("---NET TEST---: InitResult exception: "+err.ToString());
                return;
            }

            // Without a rating block, the quality images keep whatever visibility they already
            // had.
            if(result.result != null)
            {
                log.Info("band width test quality level recv: "+result.result.recvQualityLevel+" send :" +result.result.sendQualityLevel);
                //网速评级
                ImageRecvQualityVeakST.Visibility = Visibility.Collapsed;
                ImageRecvQualityPoorST.Visibility = Visibility.Collapsed;
                ImageRecvQualityCommonST.Visibility = Visibility.Collapsed;
                ImageRecvQualityGoodST.Visibility = Visibility.Collapsed;
                ImageRecvQualityNiceST.Visibility = Visibility.Collapsed;
                // All five images are collapsed first so that exactly one stays visible: level 1
                // is Nice, 2 Good, 3 Common, 4 Poor, and any other value Veak.
                if (result.result.recvQualityLevel == 1)
                {
                    ImageRecvQualityNiceST.Visibility = Visibility.Visible;
                }else if(result.result.recvQualityLevel == 2)
                {
                    ImageRecvQualityGoodST.Visibility = Visibility.Visible;
                }else if(result.result.recvQualityLevel == 3)
                {
                    ImageRecvQualityCommonST.Visibility = Visibility.Visible; 
                }else if(result.result.recvQualityLevel == 4)
                {
                    ImageRecvQualityPoorST.Visibility = Visibility.Visible;
                }
                else
                {
                    ImageRecvQualityVeakST.Visibility = Visibility.Visible;
                }

                ImageSendQualityVeakST.Visibility = Visibility.Collapsed;
                ImageSendQualityPoorST.Visibility = Visibility.Collapsed;
                ImageSendQualityCommonST.Visibility = Visibility.Collapsed;
                ImageSendQualityGoodST.Visibility = Visibility.Collapsed;
                ImageSendQualityNiceST.Visibility = Visibility.Collapsed;
                // The send side uses the same level-to-image mapping as the receive side.
                if (result.result.sendQualityLevel == 1)
                {
                    ImageSendQualityNiceST.Visibility = Visibility.Visible;
                }
                else if (result.result.sendQualityLevel == 2)
                {
                    ImageSendQualityGoodST.Visibility = Visibility.Visible;
                }
                else if (result.result.sendQualityLevel == 3)
                {
                    ImageSendQualityCommonST.Visibility = Visibility.Visible;
                }
                else if(result.result.sendQualityLevel == 4)
                {
                    ImageSendQualityPoorST.Visibility = Visibility.Visible;
                }
                else
                {
                    ImageSendQualityVeakST.Visibility = Visibility.Visible;
                }
            }
            
        }


        /// <summary>
        /// 将TitleBar的鼠标事件传递至父窗体
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        
        /// <summary>
        /// 联网测试窗口关闭
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing sets the main window shadow through AppUIState back to 1.0 and tells
            // NetworkService to stop the test.
            AppUIState.getIntance().SetMainWindowShadow(1.0);
            NetworkService.GetService().StopNetTest();            
            Close();            
        }

        /// <summary>
        /// 联网测试点击关闭按钮
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// 联网测试点击查看详细点击按钮
        /// </summary>
        private void DetailResultBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally and centred over this window; it reads the lists and count that
            // InitResult filled in NetTestData.
            NetTestDetailWindow NetTestDetailView = new NetTestDetailWindow();
            NetTestDetailView.Owner = this;
            NetTestDetailView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            NetTestDetailView.ShowDialog();
        }

        /// <summary>
        /// 联网测试点击重新测试按钮
        /// </summary>
        private void Retest_Button_Click(object sender, RoutedEventArgs e)
        {
            // Takes the same path as opening the window, so a new timer is created if the server
            // check passes.
            TestStart();
        }
    }
}
