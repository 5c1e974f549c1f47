/*
 * Holds a call peer's display name, empty rather than null by default.
 */
namespace FenmeVex.Service.Data
{
    /// <summary>
    /// 通话对端
    /// </summary>
    public class CallPeerInfo
    {
        public string DisplayName { get; set; } = string.Empty;
    }
}
