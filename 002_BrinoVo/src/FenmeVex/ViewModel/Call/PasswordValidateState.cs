/*
 * Outcomes of checking a meeting password: empty password or number, correct, wrong, or too many
 * attempts.
 */
using System.Windows;
using VellaLix.Utils;
using FenmeVex.View;
using WinXYSDK;
using FenmeVex.Util;

namespace FenmeVex.ViewModel.Call
{
    public enum PasswordValidateState
    {
        PasswordEmpty,      //输入的密码是空
        NumberEmpty,        //输入的号码是空
        Success,            //密码正确
        Failure,            //密码错误
        CountExceedLimit,   //输入次数超过限制
    }
}
