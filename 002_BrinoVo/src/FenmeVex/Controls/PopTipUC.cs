/*
 * Builds the tip bubble in code: a wrapping text block inside a left-aligned border, with the
 * text, text colour and background bound as dynamic resource references, so they follow those
 * resource entries if they are replaced at run time.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 音频设置页测试麦克风时显示几秒的提示气泡（页面只切换它的 Visibility），内容是测试麦克风的提示
    /// </summary>
    public class PopTipUC : UserControl
    {
        public PopTipUC()
        {
            TextBlock tipTb = new TextBlock { TextWrapping = TextWrapping.Wrap };
            tipTb.SetResourceReference(TextBlock.TextProperty, "micTestTip");
            tipTb.SetResourceReference(TextBlock.ForegroundProperty, "WindowContentFontColorffffff");
            Border tipBorder = new Border { HorizontalAlignment = HorizontalAlignment.Left, Child = tipTb };
            tipBorder.SetResourceReference(Border.BackgroundProperty, "notifyBg");
            Content = tipBorder;
        }
    }
}
