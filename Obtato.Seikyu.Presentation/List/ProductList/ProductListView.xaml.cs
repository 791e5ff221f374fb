namespace Obtato.Seikyu.Presentation.List.ProductList
{
    using Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ProductListView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ProductListView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductListView" /> class.
        /// </summary>
        public ProductListView()
        {
            // Loads the product list screen from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
