/*
 * Page code-behind that loads its XAML and binds it to a new CalleePwdValidateViewMode instance,
 * which holds the page's state.
 */
using System.Windows.Controls;
using FenmeVex.ViewModel.Call;

namespace FenmeVex.View
{
    /// <summary>
    /// 加入有密码的会议时输入会议密码(CalleePwdValidateViewMode 校验)
    /// </summary>
    public partial class CalleePwdValidatePage : Page
    {
        public CalleePwdValidatePage()
        {
            InitializeComponent();
            DataContext = new CalleePwdValidateViewMode();
        }
    }
}
