/*
 * Drives far-end camera control for the current call, using a press-and-hold scheme. A press on a
 * direction or zoom button records the key and starts a 0.8 s timer. If the button is released
 * before the timer fires, MouseUp sends the key's RESET command. If the timer fires first, the
 * tick sends the MOVE or ZOOM command, and the later release sends STOPZOOM or STOPRAISEORDOWM, or
 * DEFAULT for left and right. detectPidFeccOri picks the target call and its capability bits from
 * the layout service, and GetFeccCapability enables only what those bits allow; the press, tick
 * and release handlers share curKey, curFeccState, isPressed, mIsZoom and mIsVer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UICommons.CustomControl;
using log4net;
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using WinXYSDK;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// FeccOpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FeccOpWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FeccOpWindow).Name);
        private String callUri = String.Empty;
        /// <summary>
        /// Capability bitmask of the target: GetFeccCapability reads bit 1 (0x2) for left/right,
        /// bit 2 (0x4) for up/down and bit 4 (0x10) for zoom.
        /// </summary>
        private uint feccOri = 0;
        private bool mIsVideoMute = false;
        private bool mIsZoom = false;
        private bool mIsVer = false;
        private DispatcherTimer feccTimer;
        /// <summary>
        /// Key from the pressed button's Tag, 1 to 6, or -1 when no button is held.
        /// </summary>
        private int curKey = -1;
        /// <summary>
        /// -1 idle, 0 pressed but the timer has not fired yet, 1 timer fired and a continuous
        /// command was sent; MouseUp chooses reset or stop from this.
        /// </summary>
        private int curFeccState = -1;
        /// <summary>
        /// Combined with feccTimer.IsEnabled, this makes a second press during the hold delay be
        /// ignored.
        /// </summary>
        private bool isPressed = false;

        public FeccOpWindow()
        {
            InitializeComponent();

            // English needs a taller window and tips row; the Chinese branch keeps the XAML sizes
            // and only swaps which tip is visible.
            if (LanguageService.GetService().IsEnglish())
            {
                Height = 290;
                row_Tips.Height = new GridLength(110);
                Fecc_Tip_EN.Visibility = Visibility.Visible;
                Fecc_Tip_CN.Visibility = Visibility.Collapsed;
            }
            else if (LanguageService.GetService().IsChinese())
            {
                Fecc_Tip_EN.Visibility = Visibility.Collapsed;
                Fecc_Tip_CN.Visibility = Visibility.Visible;
            }

            AppUtils.registerCantMoveOutParentWindow(this);

            // Captured by the tick lambda and kept between ticks, so a tick with a curKey outside
            // 1 to 6 sends the command chosen by an earlier tick.
            FECCCommandMananged feccCmd = FECCCommandMananged.DEFAULT;
            feccTimer = new DispatcherTimer();
            // Hold threshold: a press shorter than 0.8 s becomes a single reset step, and a longer
            // one becomes continuous motion.
            feccTimer.Interval = TimeSpan.FromSeconds(Convert.ToDouble(0.8));
            feccTimer.Tick += (ssender, args) => 
            {
                // Chairman mode with no matching video element clears callUri, so ticks stop here
                // without sending anything.
                if (string.IsNullOrEmpty(callUri))
                {
                    log.Error("fecc timer tick has no callUri!");
                    return;
                }

                log.Info("fecc timer tick callUri : " + callUri);
                // Setting state 1 makes the coming release send a stop command; stopping the timer
                // makes the tick fire only once per press.
                curFeccState = 1;
                feccTimer.Stop();
                switch (curKey)
                {
                    case 1:
                        feccCmd = FECCCommandMananged.MOVELEFT;
                        break;
                    case 2:
                        feccCmd = FECCCommandMananged.MOVEUP;
                        break;
                    case 3:
                        feccCmd = FECCCommandMananged.MOVERIGHT;
                        break;
                    case 4:
                        feccCmd = FECCCommandMananged.MOVEDOWN;
                        break;
                    case 5:
                        feccCmd = FECCCommandMananged.ZOOMIN;
                        break;
                    case 6:
                        feccCmd = FECCCommandMananged.ZOOMOUT;
                        break;
                }

                log.Info("fecc farEndHardwareControl --->" + feccCmd.ToString() + "     callUri --->" + callUri + "     curState--->" + curFeccState.ToString());
                VellaLix.Service.NemoServiceFactory.getNemoService()?.farEndHardwareControl(callUri, feccCmd, 10);
            };

            detectPidFeccOri();
        }

        private void detectPidFeccOri()
        {
            // Enabled again on every detection; only the last else branch disables the controls.
            content.IsEnabled = true;

            // In chairman mode the target is the video element whose URI equals the chairman's; if
            // none is found, the target is cleared and the capabilities drop to zero.
            if (ViewModel.Data.CallService.GetService().IsChairmanMode && LayoutService.GetService().CurrentLayoutResult != null)
            {
                UILayoutResultElementManaged elem = LayoutService.GetService().CurrentLayoutResult?.layoutInfos.ToList().Find(item => item.sessionType == AVSessionTypeManaged.VIDEO && item.callUri == ViewModel.Data.CallService.GetService().ChairmanCallUri);
                if (elem != null)
                {
                    callUri = elem.callUri;
                    feccOri = elem.feccOri;
                    mIsVideoMute = elem.isVideoMute;
                }
                else
                {
                    callUri = string.Empty;
                    feccOri = 0;
                    mIsVideoMute = false;
                }
            }
            else if (LayoutService.GetService().CurrentLayoutResult?.layoutInfos?.Length == 1)
            {
                if (LayoutService.GetService().ForcedLayoutElem.IsValid())
                {
                    callUri = LayoutService.GetService().ForcedLayoutElem.CallUri;
                    feccOri = LayoutService.GetService().ForcedLayoutElem.ForcedCap;
                    mIsVideoMute = LayoutService.GetService().ForcedLayoutElem.IsVideoMute;
                }
                else if (LayoutService.GetService().CurrentLayoutResult?.layoutInfos.Length > 0)
                {
                    var elem = LayoutService.GetService().CurrentLayoutResult?.layoutInfos[0];
                    if (elem != null)
                    {
                        callUri = elem.callUri;
                        feccOri = elem.feccOri;
                        mIsVideoMute = elem.isVideoMute;
                    }
                }
            }
            else if (LayoutService.GetService().ForcedLayoutElem != null && LayoutService.GetService().ForcedLayoutElem.IsValid())
            {
                callUri = LayoutService.GetService().ForcedLayoutElem.CallUri;
                feccOri = LayoutService.GetService().ForcedLayoutElem.ForcedCap;
                mIsVideoMute = LayoutService.GetService().ForcedLayoutElem.IsVideoMute;
            }
            else if (LayoutService.GetService().CurrentLayoutResult?.layoutInfos?.Length > 0)
            {
                UILayoutResultElementManaged resultElm = LayoutService.GetService().CurrentLayoutResult.layoutInfos[0];
                callUri = resultElm.callUri;
                feccOri = resultElm.feccOri;
                mIsVideoMute = resultElm.isVideoMute;
            }
            else
            {
                // The target fields are not reset here, so values from an earlier detection remain
                // and still feed GetFeccCapability.
                content.IsEnabled = false;
            }

            // Runs on every path, including the disabled one, so the buttons always reflect the
            // current feccOri and mute state.
            GetFeccCapability(feccOri);
        }

        /// <summary>
        /// Public hook that repeats the detection and button gating the constructor performs.
        /// </summary>
        public void updatePidDevCapability()
        {
            detectPidFeccOri();
        }

        /// <summary>
        /// Example: feccOri 0x16 sets bits 1, 2 and 4, so zoom shows and all four directions are
        /// enabled; with video muted, only zoom remains because the zoom check ignores mute.
        /// </summary>
        private void GetFeccCapability(uint feccOri)
        {
            btn_zoom_in.Visibility = Visibility.Collapsed;
            btn_zoom_out.Visibility = Visibility.Collapsed;
            left.IsEnabled = false;
            top.IsEnabled = false;
            right.IsEnabled = false;
            bottom.IsEnabled = false;

            if ((feccOri & (0x1 << 4)) == (0x1 <<4))
            {
                btn_zoom_in.Visibility = Visibility.Visible;
                btn_zoom_out.Visibility = Visibility.Visible;
            }
            if ((feccOri & (0x1<<1)) == (0x1<<1) && !mIsVideoMute)
            {
                left.IsEnabled = true;
                right.IsEnabled = true;
            }
            if ((feccOri & (0x1 << 2)) == (0x1 << 2) && !mIsVideoMute)
            {
                top.IsEnabled = true;
                bottom.IsEnabled = true;
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Release handler: it stops the hold timer first, so a release before 0.8 s prevents the
        /// tick from sending a continuous command.
        /// </summary>
        private void CommonButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            feccTimer.Stop();
            FECCCommandMananged feccCmd = FECCCommandMananged.DEFAULT;
            isPressed = false;

            clearAllBg();
            // State 0 means the timer never fired, so the press is a short tap and gets the key's
            // RESET command.
            if (curFeccState == 0)
            {
                switch (curKey)
                {
                    case 1:
                        feccCmd = FECCCommandMananged.RESETLEFT;
                        break;
                    case 2:
                        feccCmd = FECCCommandMananged.RESETUP;
                        break;
                    case 3:
                        feccCmd = FECCCommandMananged.RESETRIGHT;
                        break;
                    case 4:
                        feccCmd = FECCCommandMananged.RESETDOWN;
                        break;
                    case 5:
                        feccCmd = FECCCommandMananged.RESETZOOMIN;
                        break;
                    case 6:
                        feccCmd = FECCCommandMananged.RESETZOOMOUT;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // After a hold, vertical keys get STOPRAISEORDOWM and zoom keys get STOPZOOM; left
                // and right set neither flag, so DEFAULT is sent.
                if (mIsZoom)
                    feccCmd = FECCCommandMananged.STOPZOOM;
                if (mIsVer)
                    feccCmd = FECCCommandMananged.STOPRAISEORDOWM;
            }
            log.Info("fecc mouseleftbutton up ------    callUri----->" + callUri + "    curKey--->" + curKey.ToString() + "    curFeccstate--->" + curFeccState.ToString() + "    fecccmd--->" + feccCmd.ToString());
            // All press state is cleared before sending, so the next press starts from idle
            // whatever the service does.
            mIsZoom = false;
            mIsVer = false;
            curKey = -1;
            curFeccState = -1;
            // A release without a preceding press (state -1) takes the else branch with both flags
            // false and sends DEFAULT to callUri.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.farEndHardwareControl(callUri, feccCmd, 10);
        }

        private void CommonButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;

            // Ignores a repeated press only while the hold delay is running; once the tick has
            // stopped the timer, a new press is accepted.
            if (feccTimer.IsEnabled && isPressed)
                return;

            feccTimer.Start();
            isPressed = true;
            curFeccState = 0;

            clearAllBg();
            // Tags "1" to "6" map directly to curKey; the zoom keys (5, 6) have no highlight
            // background, and only up/down set mIsVer.
            switch (button.Tag.ToString())
            {
                case "1":
                    curKey = 1;
                    bg_left.Visibility = System.Windows.Visibility.Visible;                    
                    break;
                case "2":
                    curKey = 2;
                    bg_top.Visibility = System.Windows.Visibility.Visible;
                    mIsVer = true;
                    break;
                case "3":
                    curKey = 3;
                    bg_right.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "4":
                    curKey = 4;
                    bg_down.Visibility = System.Windows.Visibility.Visible;
                    mIsVer = true;
                    break;
                case "5":
                    curKey = 5;
                    mIsZoom = true;
                    break;
                case "6":
                    curKey = 6;
                    mIsZoom = true;
                    break;
            }
        }

        /// <summary>
        /// Hides every direction highlight; it is called on press before one is shown, and again on
        /// release.
        /// </summary>
        private void clearAllBg()
        {
            bg_down.Visibility = System.Windows.Visibility.Collapsed;
            bg_left.Visibility = System.Windows.Visibility.Collapsed;
            bg_right.Visibility = System.Windows.Visibility.Collapsed;
            bg_top.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            var wnd = sender as Window;
        }
    }
}
