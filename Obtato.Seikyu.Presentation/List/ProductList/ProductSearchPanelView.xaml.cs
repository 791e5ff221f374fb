/*
 * Collects criteria changes from the eleven search sub-panels declared in the XAML and funnels
 * them into one notification on the view model. The constructor subscribes every panel to a shared
 * handler, which looks up the current DataContext each time and asks it to raise its own
 * criteria-changed event.
 */
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// ProductSearchPanelView.xaml の相互作用ロジック
    /// </summary>
    [Common.Core.CoverageExclusive("Viewクラスのため")]
    public partial class ProductSearchPanelView : UserControl
    {
        public ProductSearchPanelView()
        {
            // Must run before the subscriptions below, because it creates the named panel fields
            // they use.
            InitializeComponent();

            // Each lambda drops the panel's sender and args, so the view model learns that
            // something changed but not which panel.
            productCodeSearchTextPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productNameSearchTextPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productNameKanaSearchTextPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productUnitSearchTextPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productEachWithoutTaxSearchNumberPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productEachWitTaxSearchNumberPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productTaxClassSearchDropDownPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productRatingSearchRatingPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productMemoSearchTextPanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productDateUpdatedSearchDatePanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
            productDateCreatedSearchDatePanel.CriteriaChanged +=
                (sender, args) => OnCriteriaChanged();
        }

        private void OnCriteriaChanged()
        {
            // DataContext is checked on every event rather than cached, so a later rebind is
            // honoured; if it is null or another type, the change is ignored.
            if (DataContext is ProductSearchPanelViewModel viewModel)
            {
                viewModel.RaiseCriteriaChanged();
            }
        }
    }
}
