/*
 * Shows a small, non-resizable window, hidden from the taskbar, with one stop button for a
 * secondary local content stream. A click stops that stream on the current call, raises
 * ClosedBySelfEvent and closes the window; on load it raises the annotation event with false and
 * asks the parent window to come to the front.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using UICommons.Base;
using WinXYSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// 共享第二路摄像头(辅流)时的小窗口：“停止共享”结束辅流并关闭
    /// </summary>
    public class CameraShareWindow : OWindow
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger("CameraShareWindow");

        public event Action ClosedBySelfEvent;
        public event Action BringParentWinToTopEvent;
        public event Action<bool> ToolbarDisplayAnotationEvent;

        public CameraShareWindow()
        {
            Width = 240;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            Button stop = new Button { Content = Application.Current?.TryFindResource("StopShare"), Margin = new Thickness(16) };
            stop.Click += (s, e) =>
            {
                log.Info("stop camera sharing");
                // Takes the call index from CallService at click time, so the stop targets
                // whichever call is current then.
                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                ClosedBySelfEvent?.Invoke();
                Close();
            };
            Content = stop;
            Loaded += (s, e) =>
            {
                // 摄像头共享没有批注
                ToolbarDisplayAnotationEvent?.Invoke(false);
                BringParentWinToTopEvent?.Invoke();
            };
        }
    }
}
