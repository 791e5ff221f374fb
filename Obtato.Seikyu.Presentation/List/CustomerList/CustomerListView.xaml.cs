namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    using Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// CustomerListView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class CustomerListView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerListView" /> class.
        /// </summary>
        public CustomerListView()
        {
            // Loads the customer list screen from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
