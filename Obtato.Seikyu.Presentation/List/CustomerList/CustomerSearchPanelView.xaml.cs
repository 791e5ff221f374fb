using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    /// <summary>
    /// CustomerSearchPanelView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class CustomerSearchPanelView : UserControl
    {
        /// <summary>
        /// Subscribes the same handler to all sixteen search panels, so a change in any field
        /// reaches the view model by one path.
        /// </summary>
        public CustomerSearchPanelView()
        {
            // The named panels are created from the XAML in this call, so it must run before the
            // subscriptions below or those fields would still be null.
            InitializeComponent();

            // Each handler ignores its sender and event arguments, so the view model learns only
            // that some criterion changed, not which panel changed or what its new value is.
            codeSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                }; 
            nameSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            kanaSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            zipSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            address1SearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            address2SearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            telSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            faxSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            departmentSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            positionSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            contactPersonSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            titleSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            // The rating panel and the two date panels below are wired the same way as the text
            // panels.
            ratingSearchRatingPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            memoSearchTextPanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            dateUpdatedSearchDatePanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
            dateCreatedSearchDatePanel.CriteriaChanged += (x, y) =>
                {
                    OnCriteriaChanged(); 
                };
        }

        /// <summary>
        /// 検索条件変更イベント
        /// </summary>
        private void OnCriteriaChanged()
        {
            // DataContext is read when the event fires rather than cached in the constructor, so a
            // view model assigned or replaced after construction is still the one notified.
            CustomerSearchPanelViewModel model = this.DataContext as CustomerSearchPanelViewModel;

            // If DataContext is null or of another type, the as cast yields null and the change is
            // dropped without notice.
            if (model != null)
            {
                // Hands the change to the view model, which raises its own criteria-changed
                // notification for whatever listens to it.
                model.RaiseCriteriaChanged();        
            }

        }
    }
}
