/*
 * Holds the tickets from a QR-code login and the request and response bodies used to check and
 * refresh an access token.
 */
using System;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// The numeric properties are nullable and start as null, so a field that was never set can be
    /// told apart from a real 0.
    /// </summary>
    public class ScanLoginTickets
    {
        public String accessToken { get; set; } = null;
        public String refreshToken { get; set; } = null;
        public Nullable<Int64> expiresIn { get; set; } = null;
        public Nullable<Int64> userId { get; set; } = null;
        public Nullable<Int64> userDeviceId { get; set; } = null;
        public String account { get; set; } = null;
    }

    public class CheckTokenRequest
    {
        public String accessToken = null;
        public Nullable<Int64> userId = null;
        public Nullable<Int64> userDeviceId = null;
        public String account = null;
    }

    public class RefreshTokenRequest
    {
        public String refreshToken = null;
        public Nullable<Int64> userId = null;
        public Nullable<Int64> userDeviceId = null;
        public String account = null;
    }

    /// <summary>
    /// Unlike the request types, these numbers are plain Int64 that start at 0, so a value that is
    /// missing cannot be told apart from 0.
    /// </summary>
    public class RefreshTokenResponse
    {
        public String accessToken = null;//<访问令牌，1024byte>
        public String refreshToken = null;//<刷新令牌，1024byte>
        public Int64 expiresIn = 0;//<过期间隔，ex:3600|Sec>
        public Int64 userId = 0;//<平台用户唯一标识ID>
        public Int64 userDeviceId = 0;//<平台用户设备终端唯一标识ID>
        public String account = null;//<帐号，用于平台登录展示>
    }
}
