/*
 * Chooses the DataTemplate for each form item shown inside a details-table cell. SelectTemplate
 * first finds an ancestor whose DataContext is a TableCellViewModel and returns null when none
 * exists. Items in an item-row footer are handled first: footer columns pick a template by the
 * row's ItemFooterType, and other columns get a blank or plain label. Otherwise, items whose own
 * cell is not editing get read-only label templates. Everything else goes through a chain of type
 * checks that maps each view model type to its own template.
 */
using System.Windows.Controls;
using System.Windows;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.BizLogic.Media;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// Every template property starts as null, and SelectTemplate returns that null whenever the
    /// matching property was never assigned.
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class InputControlTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 文字列データバインディングテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate StringBindTextBox { get; set; }

        /// <summary>
        /// 文字列テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate StringTextBox { get; set; }

        /// <summary>
        /// 日付データバインディングテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate DateBindTextBox { get; set; }

        /// <summary>
        /// 日付テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate DateTextBox { get; set; }

        /// <summary>
        /// 数値データバインディングテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate NumBindTextBox { get; set; }

        /// <summary>
        /// 数値テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate NumTextBox { get; set; }


        /// <summary>
        /// ページラベルのDataTemplate
        /// </summary>
        public DataTemplate PageLabel { get; set; }

        /// <summary>
        /// 数値ラベルのDataTemplate
        /// </summary>
        public DataTemplate NumBindLabel { get; set; }

        /// <summary>
        /// 固定値ラベルのDataTemplate
        /// </summary>
        public DataTemplate StaticLabel { get; set; }

        /// <summary>
        /// 詳細部年月日テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate DetailDateBindTextBox { get; set; }

        /// <summary>
        /// 詳細部文字列データバインディングテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate DetailStringBindTextBox { get; set; }

        /// <summary>
        /// 詳細部数値データバインディングテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate DetailNumBindTextBox { get; set; }

        /// <summary>
        /// 詳細部文字列データバインディングラベルのDataTemplate
        /// </summary>
        public DataTemplate DetailStringBindLabel { get; set; }

        /// <summary>
        /// フッター領域、合計額のテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemFooterConsumptionTax { get; set; }
        /// <summary>
        /// フッター領域、合計額のテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemFooterGensenzei { get; set; }
        /// <summary>
        /// フッター領域、合計額のテキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemFooterTotalWithoutTax { get; set; }
        /// <summary>
        /// フッター領域、合計額のラベルのDataTemplate
        /// </summary>
        public DataTemplate ItemFooterLabel { get; set; }
        /// <summary>
        /// フッター領域、合計額のラベルの空白DataTemplate
        /// </summary>
        public DataTemplate ItemFooterEmptyLabel { get; set; }

        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterTax10Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterTax8Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterTax5Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterTax0Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterReduceTax8Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterConsumptionTax10Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterConsumptionTax8Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterConsumptionTax5Amount { get; set; }
        /// <summary>
        /// リデュースのフッター領域テキストボックスのDataTemplate
        /// </summary>
        public DataTemplate ItemReduceFooterConsumptionReduceTax8Amount { get; set; }

        /// <summary>
        /// 編集用のテンプレート選択
        /// </summary>
        /// <param name="item">InputFormItemViewModel</param>
        /// <param name="container">ContentPresenter</param>
        /// <returns>内容によって選択されたDataTemplate(非編集中の場合はLableのDataTemplate)</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cell's state, such as whether it is in a footer, is read from the found
            // element's DataContext rather than from the item.
            var parent = container.GetParentHavingDataContext<TableCellViewModel>();
            if (parent == null)
            {
                // Returning null leaves the choice of presentation to the container's default
                // handling.
                return null;
            }
            var cell = parent.DataContext as TableCellViewModel;

            // Only detail items in a cell flagged IsInItemRowFooter take this branch; other items
            // in the same cell continue to the checks below.
            if (item is DetailInputFormItemViewModel && cell.IsInItemRowFooter)
            {
                ItemFooterType type;
                // A footer row is expected to be either a ReduceFooterRowViewModel or a
                // TableItemFooterRowViewModel, since the second cast is used without a check.
                if (cell.Row is ReduceFooterRowViewModel)
                {
                    type = (cell.Row as ReduceFooterRowViewModel).ItemFooterType;
                }
                else
                {
                    type = (cell.Row as TableItemFooterRowViewModel).ItemFooterType;
                }

                DetailInputFormItemViewModel model = item as DetailInputFormItemViewModel;
                // Only columns laid out as DetailNo or 詳細枝番 carry footer content; every other
                // column in the footer row shows the empty label.
                if (model.LayoutControlType != Model.LayoutControlType.DetailNo && model.LayoutControlType != Model.LayoutControlType.詳細枝番)
                {

                    return ItemFooterEmptyLabel;
                }
                else if (model is DetailNumBindTextBoxViewModel)
                {
                    // ConsumptionTaxRate0 has no Text case, and any type not listed leaves the
                    // switch without a return. Such an item, being a
                    // DetailNumBindTextBoxViewModel, then gets NumBindLabel when its cell is not
                    // editing, or DetailNumBindTextBox when it is.
                    switch (type)
                    {
                        case ItemFooterType.ConsumptionTax:
                            return ItemFooterConsumptionTax;
                        case ItemFooterType.TotalTax:
                            return ItemFooterGensenzei;
                        case ItemFooterType.TotalWdTax:
                            return ItemFooterTotalWithoutTax;
                        case ItemFooterType.ConsumptionTaxRate3:
                            return ItemReduceFooterTax10Amount;
                        case ItemFooterType.ConsumptionTaxRate2:
                            return ItemReduceFooterTax8Amount;
                        case ItemFooterType.ConsumptionTaxRate1:
                            return ItemReduceFooterTax5Amount;
                        case ItemFooterType.ConsumptionTaxRate0:
                            return ItemReduceFooterTax0Amount;
                        case ItemFooterType.ConsumptionTaxRate2a:
                            return ItemReduceFooterReduceTax8Amount;
                        case ItemFooterType.ConsumptionTaxRate3Text:
                            return ItemReduceFooterConsumptionTax10Amount;
                        case ItemFooterType.ConsumptionTaxRate2Text:
                            return ItemReduceFooterConsumptionTax8Amount;
                        case ItemFooterType.ConsumptionTaxRate1Text:
                            return ItemReduceFooterConsumptionTax5Amount;
                        case ItemFooterType.ConsumptionTaxRate2aText:
                            return ItemReduceFooterConsumptionReduceTax8Amount;
                    }
                }
                else
                {
                    // Other item types in those footer columns show a plain footer label.
                    return this.ItemFooterLabel;
                }
            }

            // && binds tighter than ||, so this reads as: an InputFormItemViewModel whose Parent
            // cell is not editing, or a DetailInputFormItemViewModel whose Parent cell is not
            // editing. The cell checked is the item's own Parent, not the ancestor found above.
            if (item is InputFormItemViewModel
                && !((item as InputFormItemViewModel).Parent as TableCellViewModel).IsEditing
                || item is DetailInputFormItemViewModel
                && !((item as DetailInputFormItemViewModel).Parent as TableCellViewModel).IsEditing)
            {
                // Text and date inputs show read-only as a StaticLabel while their cell is not
                // editing.
                if (item is StringBindTextBoxViewModel
                    || item is StringTextBoxViewModel
                    || item is DateBindTextBoxViewModel
                    || item is DateTextBoxViewModel
                    || item is DetailDateBindTextBoxViewModel
                    || item is DetailStringBindTextBoxViewModel)
                {
                    return this.StaticLabel;
                }
                else if (item is NumBindTextBoxViewModel || item is NumTextBoxViewModel || item is DetailNumBindTextBoxViewModel)
                {
                    // Numeric inputs show read-only as a NumBindLabel. Item types not listed in
                    // either group fall through to the chain below even when not editing.
                    return this.NumBindLabel;
                }
            }

            // Each check uses is, which also matches derived types, so the first matching check
            // wins and the order counts if any of these types derives from another.
            if (item is StringBindTextBoxViewModel)
            {
                return this.StringBindTextBox;
            }
            if (item is StringTextBoxViewModel)
            {
                return this.StringTextBox;
            }
            if (item is DateBindTextBoxViewModel)
            {
                return this.DateBindTextBox;
            }
            if (item is DateTextBoxViewModel)
            {
                return this.DateTextBox;
            }
            if (item is NumBindTextBoxViewModel)
            {
                return this.NumBindTextBox;
            }
            if (item is NumTextBoxViewModel)
            {
                return this.NumTextBox;
            }
            if (item is PageNumLabelViewModel)
            {
                return this.PageLabel;
            }
            if (item is NumBindLabelViewModel)
            {
                return this.NumBindLabel;
            }
            if (item is StaticLabelViewModel)
            {
                return this.StaticLabel;
            }
            if (item is DetailDateBindTextBoxViewModel)
            {
                return this.DetailDateBindTextBox;
            }
            if (item is DetailStringBindTextBoxViewModel)
            {
                return this.DetailStringBindTextBox;
            }
            if (item is DetailNumBindTextBoxViewModel)
            {
                return this.DetailNumBindTextBox;
            }
            if (item is DetailStringBindLabelViewModel)
            {
                return this.DetailStringBindLabel;
            }
            // An item of any other type gets no template from this selector.
            return null;
        }
    }
}
