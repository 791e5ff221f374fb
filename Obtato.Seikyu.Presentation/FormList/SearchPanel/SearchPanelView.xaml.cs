namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchPanelView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchPanelView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPanelView" /> class.
        /// </summary>
        public SearchPanelView()
        {
            // Loads the search panel from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
