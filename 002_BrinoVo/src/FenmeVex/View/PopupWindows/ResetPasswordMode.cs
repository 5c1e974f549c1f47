/*
 * Picks which reset-password flow account login uses: Normal for ordinary accounts, Strong for
 * accounts under the strong-password rules.
 */
using FenmeVex.Util;
using FenmeVex.View.Common;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Service;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View.PopupWindows
{
    public enum ResetPasswordMode
    {
        /// <summary>
        /// 账户登录-账户密码-普通账户重置密码
        /// </summary>
        Normal,
        /// <summary>
        /// 账户登录-账户密码-强密码账户重置密码
        /// </summary>
        Strong
    }
}
