// Stand-in for the XAML namespace of Infragistics' DataPresenter assembly (Infragistics.WPF.DataPresenter), which is not served.
// The program's XAML names the grid through xmlns:igDP="http://infragistics.com/DataPresenter".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsPrefix("http://infragistics.com/DataPresenter", "igDP")]

// Namespaces of the Infragistics libraries that some files import without using any type from them.
// A namespace exists for the importing assemblies only if it holds a type, so each holds this one.
namespace Infragistics.Windows.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Infragistics.Windows.DataPresenter.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Infragistics.Controls.Grids
{
    internal static class NamespaceMarker
    {
    }
}
