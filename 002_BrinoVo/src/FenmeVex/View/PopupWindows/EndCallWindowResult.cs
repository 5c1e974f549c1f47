/*
 * Choice returned by the end-meeting dialog: cancel, end meeting, or leave.
 */
using System.Windows;
using FenmeVex.View.Common;
using FenmeVex.Util;

namespace FenmeVex.View.PopupWindows
{
    public enum EndCallWindowResult
    {
        CANCEL,
        END,        //结束会议
        LEAVE       //已离开
    }
}
