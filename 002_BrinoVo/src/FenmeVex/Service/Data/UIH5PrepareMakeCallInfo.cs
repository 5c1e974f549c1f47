/*
 * Subclass of UIPrepareMakeCallInfo that adds no members and inherits every default unchanged.
 */
namespace FenmeVex.Service.Data
{
    public class UIH5PrepareMakeCallInfo : UIPrepareMakeCallInfo
    {
        public UIH5PrepareMakeCallInfo()
        {
        }
    }
}
