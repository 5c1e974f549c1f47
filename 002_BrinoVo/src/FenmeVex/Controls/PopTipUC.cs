using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 音频设置页测试麦克风时显示几秒的提示气泡（页面只切换它的 Visibility），内容是测试麦克风的提示
    /// </summary>
    public class PopTipUC : UserControl
    {
        public PopTipUC()
        {
            TextBlock tipTb = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White };
            tipTb.SetResourceReference(TextBlock.TextProperty, "micTestTip");
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(10, 6, 10, 6),
                HorizontalAlignment = HorizontalAlignment.Left,
                Child = tipTb
            };
        }
    }
}
