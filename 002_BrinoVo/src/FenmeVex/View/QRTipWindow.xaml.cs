/*
 * A tip window with no logic beyond closing itself; Button_Click is public, so code holding the
 * window can also call it directly.
 */
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// 主窗口扫码入口旁的提示窗，点按钮即关闭（主窗口在扫码窗口打开时替用户点掉它）
    /// </summary>
    public partial class QRTipWindow : Window
    {
        public QRTipWindow()
        {
            InitializeComponent();
        }

        public void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
