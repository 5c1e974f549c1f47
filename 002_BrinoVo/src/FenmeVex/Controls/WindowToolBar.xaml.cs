/*
 * Code-behind for the window buttons; besides loading the XAML it exposes a write-only
 * IsNormalState that shows exactly one of the maximise and restore buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 会中窗口右上角的最小化/最大化/还原/关闭按钮，命令来自窗口的 view model
    /// </summary>
    public partial class WindowToolBar : UserControl
    {
        public WindowToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 正常状态显示“最大化”，最大化/全屏时显示“还原”
        /// </summary>
        public bool IsNormalState
        {
            set
            {
                MaxBtn.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                NormalBtn.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
