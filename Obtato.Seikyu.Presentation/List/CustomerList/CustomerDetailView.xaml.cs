namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    using Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// CustomerDetailView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class CustomerDetailView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerDetailView" /> class.
        /// </summary>
        public CustomerDetailView()
        {
            // Loads the customer detail screen from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
