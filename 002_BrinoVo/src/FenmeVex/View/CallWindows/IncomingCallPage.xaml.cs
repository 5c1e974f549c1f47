/*
 * Incoming-call page that binds a new IncomingCallViewModel with itself as the view. It reports
 * its Unloaded event through OnViewClosed and passes results given to RaiseCallResultEvent on to
 * CallResultEvent subscribers.
 */
using System;
using System.Windows;
using FenmeVex.ViewModel.Call;

namespace FenmeVex.View.CallWindows
{
    public partial class IncomingCallPage : BaseCallPage, IIncomingCallView
    {
        public event EventHandler OnViewClosed;

        public IncomingCallPage()
        {
            InitializeComponent();
            this.DataContext = new IncomingCallViewModel(this);
            this.Unloaded += (s, e) =>
            {
                OnViewClosed?.Invoke(s, e);
            };
        }

        public event Action<IncomingCallResult> CallResultEvent;

        public void CloseView()
        {
            
        }


        public void RaiseCallResultEvent(IncomingCallResult result)
        {
            CallResultEvent?.Invoke(result);
        }
    }
}
