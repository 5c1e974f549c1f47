/*
 * E_INIT is 0, so an unset WSError reads as E_INIT.
 */
namespace VellaLix.Service.Types
{
    /// <summary>
    /// websocket 连接的错误原因
    /// </summary>
    public enum WSError
    {
        E_INIT,
        E_NOERROR,
        E_NO_NEWTWORK,
        E_UNKOWN,
        E_LOGIN_FROM_OTHER_DEVICE,
        E_INVALIDATE_SECURITY_KEY,
        E_KEEPALIVE_TIMEOUT
    }
}
