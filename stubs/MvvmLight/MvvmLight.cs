// Stands in for MvvmLight (GalaSoft.MvvmLight, MvvmLightLibs), which no registry serves here:
// ObservableObject, ViewModelBase, RelayCommand, RelayCommand<T> with the members the program calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression?.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Invalid argument", nameof(propertyExpression));
            }
            RaisePropertyChanged(member.Member.Name);
        }
    }

    public abstract class ViewModelBase : ObservableObject
    {
        // 原库在此注销 Messenger 的登记；程序不用 Messenger，这里无事可做
        public virtual void Cleanup()
        {
        }
    }
}

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action mExecute;
        private readonly Func<bool> mCanExecute;

        /// <summary>
        /// keepTargetAlive is ignored here, so the delegate is always held strongly. MvvmLight
        /// keeps only a weak reference to the target unless this flag is true.
        /// </summary>
        public RelayCommand(Action execute, bool keepTargetAlive = false) : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute, bool keepTargetAlive = false)
        {
            mExecute = execute ?? throw new ArgumentNullException(nameof(execute));
            mCanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute();
        }

        public virtual void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                mExecute();
            }
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> mExecute;
        private readonly Func<T, bool> mCanExecute;

        public RelayCommand(Action<T> execute, bool keepTargetAlive = false) : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false)
        {
            mExecute = execute ?? throw new ArgumentNullException(nameof(execute));
            mCanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute(Cast(parameter));
        }

        public virtual void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                mExecute(Cast(parameter));
            }
        }

        /// <summary>
        /// A non-null parameter that is not a T throws InvalidCastException here. MvvmLight first
        /// tries Convert.ChangeType in that case.
        /// </summary>
        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}

namespace GalaSoft.MvvmLight.CommandWpf
{
    /// <summary>
    /// CanExecuteChanged here is a plain event that fires only through RaiseCanExecuteChanged. The
    /// MvvmLight WPF version also forwards it to CommandManager.RequerySuggested.
    /// </summary>
    public class RelayCommand<T> : Command.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute, bool keepTargetAlive = false) : base(execute, keepTargetAlive)
        {
        }
    }
}

// 程序只导入下列命名空间（using），不调用其中的成员；各放一个空类型让命名空间存在
namespace GalaSoft.MvvmLight.Messaging
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GalaSoft.MvvmLight.Ioc
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GalaSoft.MvvmLight.Views
{
    internal static class NamespaceAnchor
    {
    }
}
