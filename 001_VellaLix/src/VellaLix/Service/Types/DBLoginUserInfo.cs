/*
 * Holds a stored login account and the int codes that say how it logged in.
 */
using System;

namespace VellaLix.Service.Types
{
    //以下枚举在登录时使用
    public class LoginAccountType
    {
        public const int AccountPwd = 0;                        //账号密码登录方式
        public const int LinkToken = 1;                 //业务令牌登录方式
        public const int LinkUserNamePwd = 2;           //用户名/密码登录方式
    }

    public class DBLoginUserInfo
    {
        /// <summary>
        /// Sets every string to String.Empty rather than null and every flag to false, so a new
        /// record can be read without null checks. accountType is not set here.
        /// </summary>
        public DBLoginUserInfo()
        {
            userID = String.Empty;
            storePassword = false;
            password = String.Empty;
            autoLogin = false;
            date = 0;
            userDisplayName = String.Empty;
            userNumber = String.Empty;
        }

        public String userID { get; set; }              //登录的用户账号
        public bool storePassword { get; set; }         //是否存储密码
        public String password { get; set; }            //登录账号对应的密码
        public bool autoLogin { get; set; }             //是否自动登录
        public long date { get; set; }                  //登录时间
        public String userDisplayName { get; set; }     //登录帐号的DisplayName
        public String userNumber { get; set; }          //登录账号的Number
        //以下字段用来标识当前使用的登录方式
        public int accountType { get; set; } = LoginAccountType.AccountPwd;        //账号登录方式
    }
}
