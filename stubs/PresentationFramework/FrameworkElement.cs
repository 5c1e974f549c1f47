// Stand-in for System.Windows.FrameworkElement of WPF (PresentationFramework.dll), which Mono lacks.
// The engine's facade names it as the type of the video render elements (INemoService.getVideoElement...);
// under Mono no element is ever made (the WinXYSDK stand-in makes one only when asked), so the type has no members.
namespace System.Windows
{
    /// <summary>
    /// No base class or members here, unlike WPF's, which derives from UIElement.
    /// </summary>
    public class FrameworkElement
    {
    }
}
