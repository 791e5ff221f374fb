namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchDateView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchDateView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchDateView" /> class.
        /// </summary>
        public SearchDateView()
        {
            // Loads the date search part from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
