/*
 * Lists the annotation tool commands, starting from Mouse = 0, and an annotation view contract
 * that adds closing its toolbar.
 */
using FenmeVex.Service;
using VellaLix.Module.RestAPI;
using System.Reactive;
using System.Reactive.Linq;

namespace FenmeVex.View
{
    public enum CommandType
    {
        Mouse = 0,
        Pencil,
        Highlighter,
        Eraser,
        Clear
    };

    public interface IAnnotationView : IBaseWindowView
    {
        void CloseToolbar();
    }
}
