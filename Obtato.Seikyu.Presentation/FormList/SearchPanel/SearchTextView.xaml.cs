namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchTextView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchTextView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchTextView" /> class.
        /// </summary>
        public SearchTextView()
        {
            // Loads the text search part from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
