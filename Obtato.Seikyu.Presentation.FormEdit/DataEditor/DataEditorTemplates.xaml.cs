/*
 * Code-behind for the data editor's template dictionary. When focus enters an input field whose
 * control type can offer candidates, it opens a candidate tab in the data editor's option panel.
 * When focus leaves a field, it lets every open candidate tab react. Both handlers reach the panel
 * through the element's LayoutControlViewModel and its Founder, and they do nothing if any link in
 * that chain is missing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obtato.Common.Core;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// DataEditorTemplates.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class DataEditorTemplates : ResourceDictionary
    {
        public DataEditorTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 入力欄に入った時、その欄に入力候補 (CandidateTabViewModel が候補を探せる種類) があれば候補タブを開く
        /// </summary>
        private void MainArea_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The view model comes from the focused element's DataContext. Elements that are not
            // bound to a LayoutControlViewModel are ignored.
            var element = e.NewFocus as FrameworkElement;
            var control = element == null ? null : element.DataContext as LayoutControlViewModel;
            if (control == null || control.Founder == null || !HasCandidate(control.LayoutControlType))
            {
                return;
            }

            // Only a DataEditorOptionPanelViewModel gets a candidate tab. Other option panels are
            // skipped.
            var optionPanel = control.Founder.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
            if (optionPanel != null)
            {
                optionPanel.AddCandidateTab(control);
            }
        }

        /// <summary>
        /// 入力欄から出た時、候補タブに判断させる (フォーカスが候補タブの中でなければ候補タブを閉じる)
        /// </summary>
        private void MainArea_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var element = e.OldFocus as FrameworkElement;
            var control = element == null ? null : element.DataContext as LayoutControlViewModel;
            if (control == null || control.Founder == null)
            {
                return;
            }

            var optionPanel = control.Founder.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
            if (optionPanel == null)
            {
                return;
            }

            // ToArray takes a snapshot first, because a tab's LostFocusCommand may close the tab
            // and so change LayoutOptionTabs during the loop.
            foreach (var candidate in optionPanel.LayoutOptionTabs.OfType<CandidateTabViewModel>().ToArray())
            {
                candidate.LostFocusCommand.Execute(null);
            }
        }

        /// <summary>
        /// 入力候補を探せる部品の種類 (CandidateTabViewModel が候補を読める種類)
        /// </summary>
        private static bool HasCandidate(LayoutControlType type)
        {
            // Only these eleven control types open a candidate tab. Every other type, including
            // the other customer and quote fields, returns false.
            switch (type)
            {
                case LayoutControlType.ProductCode:
                case LayoutControlType.ProductName:
                case LayoutControlType.CustomerCode:
                case LayoutControlType.CustomerName:
                case LayoutControlType.Abstract:
                case LayoutControlType.SalesPerson:
                case LayoutControlType.QuoteSubject:
                case LayoutControlType.QuoteDeliveryDueDate:
                case LayoutControlType.QuoteDealProcess:
                case LayoutControlType.QuoteDeliveryPlace:
                case LayoutControlType.QuoteExpirationDate:
                    return true;
                default:
                    return false;
            }
        }
    }
}
