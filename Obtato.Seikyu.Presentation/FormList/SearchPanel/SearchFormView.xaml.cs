namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Common.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SearchFormView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SearchFormView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchFormView" /> class.
        /// </summary>
        public SearchFormView()
        {
            // Loads the form search part from its XAML; it has no other code-behind logic.
            this.InitializeComponent();
        }
    }
}
