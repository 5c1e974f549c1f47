/*
 * Base view models built on MvvmLight's ViewModelBase. They collect IDisposable objects so that a
 * view model can release them all at once. AddDisposable and RemoveDisposable maintain a set, and
 * DisposeAll disposes and removes each entry. The window and page variants add nothing but, in
 * their generic forms, a protected reference to the view passed to the constructor, constrained to
 * IBaseWindowView or IPageView.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace FenmeVex.View
{
    public abstract class XyBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// A HashSet ignores duplicate adds, so each distinct instance is disposed only once.
        /// </summary>
        private readonly HashSet<IDisposable> disposables;

        public XyBaseViewModel()
        {
            this.disposables = new HashSet<IDisposable>();
        }

        /// <summary>
        /// 添加可销毁引用
        /// </summary>
        /// <param name="disposable"></param>
        public void AddDisposable(IDisposable disposable)
        {
            this.disposables.Add(disposable);
        }

        /// <summary>
        /// 从可销毁引用里移除对象
        /// </summary>
        /// <param name="disposable"></param>
        public void RemoveDisposable(IDisposable disposable)
        {
            this.disposables.Remove(disposable);
        }

        /// <summary>
        /// 摧毁所有已添加的可销毁引用
        /// </summary>
        public void DisposeAll()
        {
            // Iterates a copy because removing from the HashSet while enumerating it would throw.
            // If a Dispose throws, that item and the rest stay in the set.
            foreach (IDisposable disposable in new List<IDisposable>(this.disposables))
            {
                disposable.Dispose();
                this.disposables.Remove(disposable);
            }
        }
    }

    /// <summary>
    /// 窗口id typ是IBaseWindowView
    /// </summary>
    public abstract class XyBaseWindowViewModel : XyBaseViewModel
    {
        protected XyBaseWindowViewModel()
        {
        }
    }

    /// <summary>
    /// 窗口id typ是IBaseWindowView
    /// </summary>
    public abstract class XyBaseWindowViewModel<T> : XyBaseViewModel, XyWindowViewModel<T>
        where T : IBaseWindowView
    {
        /// <summary>
        /// Set only by the constructor; the generic window variant also implements
        /// XyWindowViewModel&lt;T&gt;.
        /// </summary>
        protected T view;
        public XyBaseWindowViewModel(T view)
        {
            this.view = view;
        }
    }

    
    /// <summary>
    /// view 是IPageView
    /// </summary>
    public abstract class XyBasePageViewModel : XyBaseViewModel
    {
        protected XyBasePageViewModel()
        {  
        }
    }

    /// <summary>
    /// view 是IPageView
    /// </summary>
    public abstract class XyBasePageViewModel<T> : XyBaseViewModel
        where T: IPageView
    {
        protected T view;
        public XyBasePageViewModel(T mView)
        {
            this.view = mView;
        }
    }

}
