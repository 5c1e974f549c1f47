/*
 * Builds the general settings page model by copying the three email visibility flags from
 * CustomService once, during construction. Nothing here listens for later changes, so the page
 * shows the flags as they were when this view model was created.
 */
using log4net;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.View;

namespace FenmeVex.ViewModel
{
    public class SettingsGeneralViewModel : XyBaseViewModel
    {
        private ILog mlog = LogManager.GetLogger("SettingsGeneralViewModel");

        public SettingGeneralModel SettingGeneralPageModel { get; private set; } = new SettingGeneralModel();


        public SettingsGeneralViewModel()
        {
            Init();
        }
        
        private void Init()
        {
            SettingGeneralPageModel.EmailInfoVisible = CustomService.GetService().EmailInfoVisible;
            SettingGeneralPageModel.EmailOperateVisible = CustomService.GetService().EmailOperateVisible;
            SettingGeneralPageModel.EmailVerifyVisible = CustomService.GetService().EmailVerifyVisible;
        }
    }
}
