/*
 * The user's response to an incoming call, passed to RaiseCallResultEvent.
 */
using FenmeVex.Service.Data;
using FenmeVex.ViewModel.Call;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.ViewModel.Call
{
    public enum IncomingCallResult
    {
        Reject,
        Answer
    }
}
