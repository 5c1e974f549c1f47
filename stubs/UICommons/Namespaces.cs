// Stands in for the other namespaces of the maker's WPF control library UICommons (not served by any registry):
// the program's files import these namespaces (using lines) but call nothing in them; one empty type each makes the
// namespace exist. (UICommons.Base.Utils is a class here, as `using static UICommons.Base.Utils` and `Utils.X` need.)
namespace UICommons.Base.misc { internal static class NamespaceAnchor { } }
namespace UICommons.Base.System { internal static class NamespaceAnchor { } }
namespace UICommons.Chat { internal static class NamespaceAnchor { } }
namespace UICommons.Comm { internal static class NamespaceAnchor { } }
namespace UICommons.Commons.Callback { internal static class NamespaceAnchor { } }
namespace UICommons.Controls { internal static class NamespaceAnchor { } }
namespace UICommons.DataContext.Base { internal static class NamespaceAnchor { } }
namespace UICommons.Dialog { internal static class NamespaceAnchor { } }
namespace UICommons.KeyMap { internal static class NamespaceAnchor { } }
namespace UICommons.Map { internal static class NamespaceAnchor { } }
namespace UICommons.Models { internal static class NamespaceAnchor { } }
namespace UICommons.Mvvm.Model { internal static class NamespaceAnchor { } }
namespace UICommons.Service { internal static class NamespaceAnchor { } }
namespace UICommons.TableView { internal static class NamespaceAnchor { } }
namespace UICommons.Utils { internal static class NamespaceAnchor { } }
namespace UICommons.ViewBase { internal static class NamespaceAnchor { } }
namespace UICommons.Window { internal static class NamespaceAnchor { } }
