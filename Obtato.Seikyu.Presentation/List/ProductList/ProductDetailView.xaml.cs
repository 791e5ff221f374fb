namespace Obtato.Seikyu.Presentation.List.ProductList
{
    using Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ProductDetailView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ProductDetailView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDetailView" /> class.
        /// </summary>
        public ProductDetailView()
        {
            // Loads the product detail screen from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
