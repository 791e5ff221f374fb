/*
 * Code-behind for the reconfirmation window of the bulk unit update; it only loads the layout
 * defined in XAML.
 */
using System.Windows;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// ProductUnitUpdateReconfirmView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ProductUnitUpdateReconfirmView : Window
    {
        public ProductUnitUpdateReconfirmView()
        {
            InitializeComponent();
        }
    }
}
