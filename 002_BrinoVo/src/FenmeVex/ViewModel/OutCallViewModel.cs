/*
 * Backs the outgoing call prompt. It exposes bound properties for the callee's name, avatar and
 * loading animation, plus a cancel command that reports OutCallResult.Cancel to whoever subscribed
 * to CancelCallEvent.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 呼出中(等待对方接听)的弹窗：被叫名字、头像、取消呼叫
    /// </summary>
    public class OutCallViewModel : ObservableObject
    {
        /// <summary>
        /// Fires at most once per subscription: after the cancel command raises it, every
        /// subscriber is removed.
        /// </summary>
        public event Action<OutCallResult> CancelCallEvent;

        private string mCalleeName;
        public string CalleeName
        {
            get { return mCalleeName; }
            set { mCalleeName = value; RaisePropertyChanged("CalleeName"); }
        }

        private ImageSource mCalleeHeaderImage;
        public ImageSource CalleeHeaderImage
        {
            get { return mCalleeHeaderImage; }
            set { mCalleeHeaderImage = value; RaisePropertyChanged("CalleeHeaderImage"); }
        }

        private string mCalleeHeaderUrl;
        public string CalleeHeaderUrl
        {
            get { return mCalleeHeaderUrl; }
            set { mCalleeHeaderUrl = value; RaisePropertyChanged("CalleeHeaderUrl"); }
        }

        /// <summary>
        /// Starts collapsed, so the loading animation stays hidden until it is set.
        /// </summary>
        private Visibility mLoadAnimationVisibility = Visibility.Collapsed;
        public Visibility LoadAnimationVisibility
        {
            get { return mLoadAnimationVisibility; }
            set { mLoadAnimationVisibility = value; RaisePropertyChanged("LoadAnimationVisibility"); }
        }

        private bool mPlayLoadingAnimation;
        public bool PlayLoadingAnimation
        {
            get { return mPlayLoadingAnimation; }
            set { mPlayLoadingAnimation = value; RaisePropertyChanged("PlayLoadingAnimation"); }
        }

        private ICommand mCancelCallCommand;
        public ICommand CancelCallCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return mCancelCallCommand ?? (mCancelCallCommand = new RelayCommand(() =>
                {
                    PlayLoadingAnimation = false;
                    CancelCallEvent?.Invoke(OutCallResult.Cancel);
                    // Because the event is cleared, a second click stops the animation but reports
                    // nothing; a caller must subscribe again to hear a later cancel.
                    CancelCallEvent = null;
                }));
            }
        }
    }
}
