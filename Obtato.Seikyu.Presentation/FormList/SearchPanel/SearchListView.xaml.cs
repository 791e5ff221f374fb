namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchListView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchListView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchListView" /> class.
        /// </summary>
        public SearchListView()
        {
            // Loads the list search part from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
