/*
 * Outcome of the hint dialog: dismiss it, or go to settings.
 */
namespace FenmeVex.View.PopupWindows
{
    public enum HintWindowResult
    {
        CANCEL,
        GO_SETTING
    }
}
