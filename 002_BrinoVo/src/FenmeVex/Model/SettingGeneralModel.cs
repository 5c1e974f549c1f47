/*
 * Holds bindable email-section state for general settings and is marked Obsolete, so any use draws
 * a compiler warning; hiding the email operation area widens the email text box.
 */
using System;
using System.Windows;
using log4net;
using FenmeVex.Common;
using FenmeVex.View;
using VellaLix;

namespace FenmeVex.Model
{
    [Obsolete]
    public class SettingGeneralModel : XyObservableObject
    {
        private ILog mlog = LogManager.GetLogger("SettingGeneralModel");

        private Visibility emailInfoVisible = Visibility.Visible;

        public Visibility EmailInfoVisible
        {
            get { return emailInfoVisible; }
            set
            {
                emailInfoVisible = value;
                RaisePropertyChanged("EmailInfoVisible");
            }
        }

        private Visibility emailOperateVisible = Visibility.Visible;

        public Visibility EmailOperateVisible
        {
            get { return emailOperateVisible; }
            set
            {
                emailOperateVisible = value;
                // Collapsed gives a width of 624, while Visible or Hidden gives 514, matching the
                // initial width below; EmailTbWidth notifies before EmailOperateVisible does.
                EmailTbWidth = emailOperateVisible == Visibility.Collapsed ? 624 : 514;
                RaisePropertyChanged("EmailOperateVisible");
            }
        }

        private double mEmailTbWidth = 514;
        public double EmailTbWidth
        {
            get { return mEmailTbWidth; }
            set
            {
                mEmailTbWidth = value;
                RaisePropertyChanged("EmailTbWidth");
            }
        }

        /// <summary>
        /// Starts Collapsed, so the verification part stays hidden until a caller sets it.
        /// </summary>
        private Visibility emailVerifyVisible = Visibility.Collapsed;

        public Visibility EmailVerifyVisible
        {
            get { return emailVerifyVisible; }
            set
            {
                emailVerifyVisible = value;
                RaisePropertyChanged("EmailVerifyVisible");
            }
        }
    }
}
