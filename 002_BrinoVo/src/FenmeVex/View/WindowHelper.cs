/*
 * Finds windows among the application's open windows, always reading Application.Current.Windows
 * on the UI thread through OnUIThread. FindWindow returns the first open window of a type,
 * CheckWindowExist tests whether one given instance is still open, and the typed getters are
 * shorthands for FindWindow.
 */
using System;
using System.Linq;
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// 在程序已打开（未关闭）的窗口中查找窗口
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// 第一个类型为 T 的已打开窗口，没有则为 null
        /// </summary>
        public static T FindWindow<T>() where T : class
        {
            return OnUIThread(() => Application.Current.Windows.OfType<T>().FirstOrDefault());
        }

        /// <summary>
        /// 窗口已创建且尚未关闭
        /// </summary>
        public static bool CheckWindowExist<T>(T window) where T : class
        {
            // A null window returns false without touching the dispatcher; ReferenceEquals means
            // another open window of the same type does not count.
            return window != null && OnUIThread(() => Application.Current.Windows.Cast<Window>().Any(w => ReferenceEquals(w, window)));
        }

        public static MainWindow GetMainWindow()
        {
            return FindWindow<MainWindow>();
        }

        public static LoginWindow GetLoginWindow()
        {
            return FindWindow<LoginWindow>();
        }

        public static CallSessionWindow GetCallSessionWindow()
        {
            return FindWindow<CallSessionWindow>();
        }

        public static ContentOnlyWindow GetContentOnlyWindow()
        {
            return FindWindow<ContentOnlyWindow>();
        }

        public static MeetingManagerWindow GetMeetingManagerWindow()
        {
            return FindWindow<MeetingManagerWindow>();
        }

        // Application.Windows 只能在界面线程访问
        private static TResult OnUIThread<TResult>(Func<TResult> func)
        {
            var dispatcher = Application.Current.Dispatcher;
            // From another thread, Invoke blocks the caller until func has run on the UI thread,
            // then returns its value.
            return dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }
    }
}
