namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchItemView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchItemView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchItemView" /> class.
        /// </summary>
        public SearchItemView()
        {
            // Loads the item search part from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
