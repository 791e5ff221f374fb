// Namespaces of the maker's CommonApp libraries that some files import without using any type from them.
// A namespace exists for the importing assemblies only if it holds a type, so each holds this one.
namespace CommonApp.WPF.Control.Misc
{
    internal static class NamespaceMarker
    {
    }
}

namespace CommonApp.WPF.DataGrid
{
    internal static class NamespaceMarker
    {
    }
}

namespace CommonApp.Misc.AppLog
{
    internal static class NamespaceMarker
    {
    }
}
