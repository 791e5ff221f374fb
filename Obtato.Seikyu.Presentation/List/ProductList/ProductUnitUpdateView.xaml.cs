/*
 * WPF user control whose constructor only builds its XAML-defined layout, with no code-behind
 * logic.
 */
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.List.ProductList {

    /// <summary>
    /// ProductUnitUpdateView.xaml の相互作用ロジック
    /// </summary>
    [Common.Core.CoverageExclusive("Viewクラスのため")]
    public partial class ProductUnitUpdateView : UserControl {
        public ProductUnitUpdateView() {
            // Builds the control's element tree from its XAML; named child elements stay null
            // until this runs.
            InitializeComponent();
        }
    }
}
