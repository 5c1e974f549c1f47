/*
 * Keeps the toasts shown over one window, stacks them again whenever the window moves or resizes
 * or a toast closes, and closes the remaining toasts when the window closes.
 */
using System.Collections.Generic;
using System.Windows;

namespace FenmeVex.View.PopupWindows.Dialog
{
    /// <summary>
    /// 管理一个窗口上的 Toast：同一位置的多个提示依次错开 spacing 排列，窗口移动时跟着移动，窗口关闭时一起关闭
    /// </summary>
    public class WindowToastManager
    {
        private readonly Window mOwner;
        private readonly double mSpacing;
        private readonly List<Toast> mToasts = new List<Toast>();

        public WindowToastManager(Window owner, double spacing)
        {
            mOwner = owner;
            mSpacing = spacing;
            mOwner.LocationChanged += (sender, e) => Arrange();
            mOwner.SizeChanged += (sender, e) => Arrange();
            mOwner.Closed += (sender, e) =>
            {
                foreach (Toast toast in mToasts.ToArray())
                {
                    toast.Close();
                }
            };
        }

        public void ShowToast(Toast toast)
        {
            // A toast offered while the owner is hidden or minimized is dropped without being
            // shown.
            if (!mOwner.IsVisible || mOwner.WindowState == WindowState.Minimized)
            {
                return;
            }
            mToasts.Add(toast);
            toast.Closed += (sender, e) =>
            {
                mToasts.Remove(toast);
                Arrange();
            };
            toast.Show();
            Arrange();
        }

        /// <summary>
        /// Each toast is first set at its base spot by PlaceOn, then shifted by the heights of
        /// earlier toasts at the same location plus spacing. Bottom toasts stack upwards and all
        /// others stack downwards; for example, with spacing 8, two Top toasts 40 high sit at the
        /// base and at base + 48.
        /// </summary>
        private void Arrange()
        {
            var offsets = new Dictionary<ToastLocation, double>();
            foreach (Toast toast in mToasts)
            {
                toast.PlaceOn(mOwner);
                // A location seen for the first time gives an offset of 0.
                offsets.TryGetValue(toast.Location, out double offset);
                toast.Top += toast.Location == ToastLocation.Bottom ? -offset : offset;
                offsets[toast.Location] = offset + toast.ActualHeight + mSpacing;
            }
        }
    }
}
