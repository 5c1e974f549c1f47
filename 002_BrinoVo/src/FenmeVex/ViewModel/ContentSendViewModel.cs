using FenmeVex.View;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// ContentSendWindow 的 view model
    /// </summary>
    public class ContentSendViewModel : XyBaseWindowViewModel<IContentSendView>
    {
        public ContentSendViewModel(IContentSendView view) : base(view)
        {
        }
    }
}
