// Stands in for the mshtml interop assembly (Microsoft.mshtml PIA), which no registry serves here.
// Only what the web-browser pages call: the document's body / documentElement, an element's style and setAttribute,
// a style's overflow. Declared as IDispatch interfaces under the real IIDs: the runtime calls each member by name
// (IDispatch::GetIDsOfNames + Invoke), so the members not declared here are not needed.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        /// <summary>
        /// lFlags has no default here; the interop assembly defaults it to 1.
        /// </summary>
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);

        IHTMLStyle style { get; }
    }

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
    }

    // DispHTMLDocument：HTMLDocument 组件类的默认接口
    [ComImport, Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLElement body { get; }

        IHTMLElement documentElement { get; }
    }
}
