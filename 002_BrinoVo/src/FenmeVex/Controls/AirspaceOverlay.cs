using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 把 OverlayChild 放进自己的透明弹出层，盖在内容(如原生视频窗口)之上，绕开 WPF 与 Win32 的空域问题
    /// </summary>
    public class AirspaceOverlay : ContentControl
    {
        public static readonly DependencyProperty OverlayChildProperty = DependencyProperty.Register(
            "OverlayChild", typeof(UIElement), typeof(AirspaceOverlay), new PropertyMetadata(null, onOverlayChildChanged));

        private readonly Popup mPopup;

        public AirspaceOverlay()
        {
            mPopup = new Popup
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Relative,
                PlacementTarget = this,
                StaysOpen = true
            };
            Loaded += (s, e) =>
            {
                Window owner = Window.GetWindow(this);
                if (owner != null)
                {
                    owner.LocationChanged += (o, a) => followTarget();
                }
                updatePopup();
            };
            Unloaded += (s, e) => mPopup.IsOpen = false;
            IsVisibleChanged += (s, e) => updatePopup();
            SizeChanged += (s, e) => updatePopup();
        }

        public UIElement OverlayChild
        {
            get { return (UIElement)GetValue(OverlayChildProperty); }
            set { SetValue(OverlayChildProperty, value); }
        }

        private static void onOverlayChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AirspaceOverlay overlay = (AirspaceOverlay)d;
            overlay.mPopup.Child = e.NewValue as UIElement;
            overlay.updatePopup();
        }

        private void updatePopup()
        {
            mPopup.Width = ActualWidth;
            mPopup.Height = ActualHeight;
            mPopup.IsOpen = IsLoaded && IsVisible && OverlayChild != null;
        }

        private void followTarget()
        {
            // 窗口移动后让弹出层跟上
            if (mPopup.IsOpen)
            {
                mPopup.HorizontalOffset += 1;
                mPopup.HorizontalOffset -= 1;
            }
        }
    }
}
