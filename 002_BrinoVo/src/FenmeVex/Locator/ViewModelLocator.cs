/*
 * Single shared locator: the login and about view models are created on first access and reused
 * afterwards, while the call-session and main view models are looked up on each access rather than
 * stored, so they follow whichever windows currently exist.
 */
using FenmeVex.View;
using FenmeVex.ViewModel;

namespace FenmeVex.Locator
{
    /// <summary>
    /// 程序中共用的视图模型：登录（LoginWindow 以它为 DataContext）、关于（下载地址）、
    /// 当前通话窗口与主窗口各自创建的视图模型
    /// </summary>
    public class ViewModelLocator
    {
        private static readonly ViewModelLocator mInstance = new ViewModelLocator();

        private LoginViewModel mLoginVM;
        private AboutViewModel mAboutVM;

        public static ViewModelLocator Instance
        {
            get { return mInstance; }
        }

        private ViewModelLocator()
        {
        }

        public LoginViewModel LoginVM
        {
            // ?? assigns only on the first read; every later read returns the same instance.
            get { return mLoginVM ?? (mLoginVM = new LoginViewModel()); }
        }

        public AboutViewModel AboutVM
        {
            get { return mAboutVM ?? (mAboutVM = new AboutViewModel()); }
        }

        /// <summary>
        /// 已打开的通话窗口的视图模型（CallSessionWindow 构造时创建），没有通话窗口时为 null
        /// </summary>
        public CallSessionViewModel CallSessionVM
        {
            // Also null when the window's DataContext is not a CallSessionViewModel.
            get { return WindowHelper.GetCallSessionWindow()?.DataContext as CallSessionViewModel; }
        }

        /// <summary>
        /// 已打开的主窗口的视图模型（MainWindow 构造时创建），没有主窗口时为 null
        /// </summary>
        public MainViewModel DataMgr
        {
            get { return MainViewModel.GetInstance(); }
        }
    }
}
