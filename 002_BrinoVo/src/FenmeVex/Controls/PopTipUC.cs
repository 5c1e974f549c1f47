using System.Windows.Controls;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 音频设置页测试麦克风时显示几秒的提示气泡（页面只切换它的 Visibility）
    /// </summary>
    public class PopTipUC : UserControl
    {
    }
}
