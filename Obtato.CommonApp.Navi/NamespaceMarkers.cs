// A namespace of the Navi library that a file imports without using any type from it.
// A namespace exists for the importing assemblies only if it holds a type, so it holds this one.
namespace Obtato.CommonApp.Navi.Navigation
{
    internal static class NamespaceMarker
    {
    }
}
