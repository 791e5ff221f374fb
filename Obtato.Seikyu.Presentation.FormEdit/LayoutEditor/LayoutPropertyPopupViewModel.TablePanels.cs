/*
 * Fills the layout property popup's table fields from the selected parts. Each Set method first
 * sets an IsUse flag, which is true only when at least one part is selected and the parts have the
 * needed interface (and, for most, report the feature as usable), and returns early when the flag
 * is false. Otherwise it takes the first matching part's value as the reference and shows it only
 * if every matching part has the same value; if not, it writes null. SetTablePanel calls
 * SetColumn, SetRow and SetFooter, and SetRowPanel calls SetTableRow and SetTableItemRowFooter.
 * Both SetRow and SetTableRow assign IsUseTableRow, so whichever runs later decides its final
 * value.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;
    using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
    using Obtato.Seikyu.Presentation.ViewModels;


    // LayoutPropertyPopupの、ViewModelクラス
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {

        //====================================================================================
        // メソッド
        //====================================================================================

        //
        // ページフォーマットを取得（登録）
        //
        private void SetPageFormat()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、編集モード
            IsUsePageFormat = (SelectedControls.Count() != 0) && SelectedControls.All(c => c is IPageFormat);
            // Returning here leaves NumberOfPagesFormat unassigned, so it keeps whatever value it
            // held before this call.
            if (!IsUsePageFormat) { return; }

            // The All check above proves the selection is non-empty and every part is IPageFormat,
            // so controls[0] below always exists.
            var controls = SelectedControls.OfType<IPageFormat>().ToList();

            // 「ページフォーマット」のValue=int.MinValueはこれを使って初期化。
            NumberOfPagesFormat = (Obtato.Seikyu.Presentation.FormEdit.Arguments.NumberOfPagesFormat)(int.MinValue);

            // Example: formats A, A, A give A, while A, A, B give null, which marks the field as
            // mixed.
            var standardFormat = controls[0].NumberOfPagesFormat;
            if (controls.All(c => c.NumberOfPagesFormat == standardFormat))
            {
                NumberOfPagesFormat = standardFormat;
            }
            else { NumberOfPagesFormat = null; }
        }

        //
        // 「源泉が空ならば非表示」は、
        // 当該プロパティを持っている部品の中から取得する。
        //
        private void SetHideIfGensenEmpty()
        {
            // 以下の帳票種別では使われない機能になっているので、
            // IsUseHideIfGensenEmptyをfalseにする
            var availableFormTypes = new[]{
                    FormType.Detailed,
                    FormType.Receipt,
                    FormType.AddressList6,
                    FormType.集計表
                };
            // For these four form types the feature is turned off whatever is selected, and
            // HideIfGensenEmpty itself is not refreshed.
            if (availableFormTypes.Any(t=>t == this.Founder.FormType))
            {
                IsUseHideIfGensenEmpty = false;
                return;
            }

            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseHideIfGensenEmpty = (SelectedControls.Count() != 0)
                && SelectedControls.OfType<IData>().All(c => c.IsUseHideIfGensenEmpty);
            // The flag checks only the IData parts in the selection, so parts of other types do
            // not turn it off.
            if (!IsUseHideIfGensenEmpty) { return; }

            // Only IData parts are compared below, and other selected parts are ignored.
            var controls = SelectedControls.OfType<IData>().ToList();

            bool standardHideIfGensenEmpty = controls[0].HideIfGensenEmpty;
            // Example: true, true gives true; true, false gives null.
            if (controls.All(c => c.HideIfGensenEmpty == standardHideIfGensenEmpty))
            {
                HideIfGensenEmpty = standardHideIfGensenEmpty;
            }
            else { HideIfGensenEmpty = null; }
        }

        #region ============================ 「表詳細」（ITableLayout）の取得表示 ====================

        // 「表詳細」グループを取得（登録）
        private void SetTablePanel()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseTable = (SelectedControls.Count() != 0) 
                && SelectedControls.All(c => c is ITableLayout);
            // An early return here also skips SetColumn, SetRow and SetFooter, so their IsUse
            // flags and values are left unchanged.
            if (!IsUseTable) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableLayout>().ToList();

                      // These helpers read SelectedControls again instead of using the list above.
                      // SetColumn and SetRow run before the item footer row count, and SetFooter
                      // runs last.
                      SetColumn();
                      SetRow();

            // Example: counts 2, 2, 2 give 2; counts 2, 2, 1 give null.
            var standardItemFooterRowCount = controls[0].TableLayout.ItemFooterRowCount;
            if (controls.All(c => c.TableLayout.ItemFooterRowCount == standardItemFooterRowCount))
            {
                TableItemFooterRowCount = standardItemFooterRowCount;
            }
            else { TableItemFooterRowCount = null; }

            SetFooter();
        }
        private void SetColumn()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseTableColumn = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableLayout)
                && SelectedControls.OfType<ITableLayout>().All(c => c.IsUseTableColumn);
            // This flag also requires every table part to report IsUseTableColumn, so the column
            // count can stay unset even when IsUseTable is true.
            if (!IsUseTableColumn) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableLayout>().ToList();

            // Example: column counts 3, 3 give 3; counts 3, 4 give null.
            var standardTableColumnCount = controls[0].TableLayout.ColumnCount;
            if (controls.All(c => c.TableLayout.ColumnCount == standardTableColumnCount))
            {
                TableColumnCount = standardTableColumnCount;
            }
            else { TableColumnCount = null; }
        }
        /// <summary>
        /// SetRow has no early return. It relies on SetTablePanel having already confirmed a
        /// non-empty, all-ITableLayout selection before controls[0] is read.
        /// </summary>
        private void SetRow()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseTableRow = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableLayout)
                && SelectedControls.OfType<ITableLayout>().All(c => c.IsUseTableRow);

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableLayout>().ToList();

            var standardTableRowCount = controls[0].TableLayout.RowCount;
            // The row count is filled in even when IsUseTableRow came out false above.
            if (controls.All(c => c.TableLayout.RowCount == standardTableRowCount))
            {
                TableItemRowCount = standardTableRowCount;
            }
            else { TableItemRowCount = null; }
        }

        // 「フッター」グループに値を入れ、取得（登録）
        private void SetFooter()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseTableFooter = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableLayout)
                && SelectedControls.OfType<ITableLayout>().All(c => c.IsUseTableFooter);
            // When footers are not usable, IsShowTableFooter and TableFooterColumnCount keep their
            // earlier values.
            if (!IsUseTableFooter) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableLayout>().ToList();

            bool standardFooter = controls[0].TableLayout.IsShowFooter;
            // Example: visible and hidden footers mixed give null.
            if (controls.All(c => c.TableLayout.IsShowFooter == standardFooter))
            {
                IsShowTableFooter = standardFooter;
            }
            else { IsShowTableFooter = null; }

            int standardFooterColumnCount = controls[0].TableLayout.FooterColumnCount;
            // Checked separately from the visibility test above, so one field can be mixed while
            // the other shows a shared value.
            if (controls.All(c => c.TableLayout.FooterColumnCount == standardFooterColumnCount))
            {
                TableFooterColumnCount = standardFooterColumnCount;
            }
            else { TableFooterColumnCount = null; }

        }

        #endregion

        #region ============================ 「表セクション列詳細」（ITableColumnLayout）の取得表示 ====================
        /// <summary>
        /// 「表セクション列詳細」グループを取得（登録）
        /// </summary>
        private void SetColumnPanel()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseColumn = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableColumnLayout)
                && SelectedControls.OfType<ITableColumnLayout>().All(c => c.IsUseTableColumn);
            // Returning here also skips SetColumnHideIfGensenEmpty, whose flag then keeps its
            // previous value.
            if (!IsUseColumn) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableColumnLayout>().ToList();

            var standardWidth = controls[0].ColumnWidth;
            // Example: widths 20, 20 give 20; widths 20, 25 give null.
            if (controls.All(c => c.ColumnWidth == standardWidth))
            {
                ColumnWidth = standardWidth;
            }
            else { ColumnWidth = null; }

            // 「源泉が空ならば非表示」を取得（登録）
            SetColumnHideIfGensenEmpty();
        }

        /// <summary>
        /// 「源泉が空ならば非表示」を取得（登録）
        /// </summary>
        private void SetColumnHideIfGensenEmpty()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseColumnHideIfGensenEmpty = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableFooterColumnLayout)
                && SelectedControls.OfType<ITableFooterColumnLayout>().All(c => c.IsUseColumnHideIfGensenEmpty);
            // This checks ITableFooterColumnLayout, not ITableColumnLayout, so the column panel
            // can be editable while this option stays off.
            if (!IsUseColumnHideIfGensenEmpty) { return; }

            var controls = SelectedControls.OfType<ITableFooterColumnLayout>().ToList();

            bool standardColumnHideIfGensenEmpty = controls[0].ColumnHideIfGensenEmpty;
            // Example: true, true gives true; true, false gives null.
            if (controls.All(c => c.ColumnHideIfGensenEmpty == standardColumnHideIfGensenEmpty))
            {
                ColumnHideIfGensenEmpty = standardColumnHideIfGensenEmpty;
            }
            else { ColumnHideIfGensenEmpty = null; }
        }

        #endregion

        #region ============================ 「表細部（行単位等）」（ITableRowLayout）の取得表示 ====================

        private void SetRowPanel()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseRow = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableRowLayout)
                && SelectedControls.OfType<ITableRowLayout>().All(c => c.IsUseTableRowPanel);
            // An early return skips both row helpers, leaving their flags and values unchanged.
            if (!IsUseRow) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableRowLayout>().ToList();

                      // SetTableRow runs before SetTableItemRowFooter. Each re-reads
                      // SelectedControls and makes its own checks.
                      SetTableRow();
                      SetTableItemRowFooter();
        }

        /// <summary>
        /// This assigns the same IsUseTableRow flag as SetRow, but tests ITableRowLayout parts
        /// instead of ITableLayout parts.
        /// </summary>
        private void SetTableRow()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseTableRow = (SelectedControls.Count() != 0)
                && SelectedControls.All(c => c is ITableRowLayout)
                && SelectedControls.OfType<ITableRowLayout>().All(c => c.IsUseTableRow);
            if (!IsUseTableRow) { return; }

            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableRowLayout>().ToList();

            var standardSectionCount = controls[0].TableRowLayout.SectionCount;
            // Example: section counts 2, 2 give 2; counts 2, 3 give null.
            if (controls.All(c => c.TableRowLayout.SectionCount == standardSectionCount))
            {
                TableRowSectionCount = standardSectionCount;
            }
            else { TableRowSectionCount = null; }

            var standardRowHeight = controls[0].TableRowLayout.RowHeight;
            // Row height is compared with ==, so only exactly equal heights count as shared.
            if (controls.All(c => c.TableRowLayout.RowHeight == standardRowHeight))
            {
                TableRowHeight = standardRowHeight;
            }
            else { TableRowHeight = null; }
        }

        private void SetTableItemRowFooter()
        {
            // 選択されている部品が一つ以上あり、すべてが当該プロパティを持つもののとき、
            // 編集モード, かつ, 既定値を初期化
            IsUseItemRowFooter = (SelectedControls.Count() != 0)
                && SelectedControls.OfType<ITableRowLayout>().All(c => c is ITableItemFooterRowLayout);
            // The flag requires each ITableRowLayout part in the selection to also be
            // ITableItemFooterRowLayout. Selected parts of other types are not tested.
            if (!IsUseItemRowFooter) { return; }

            // The reference value below is taken from the first ITableItemFooterRowLayout part
            // found in selection order.
            var controls = SelectedControls.OfType<Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.ITableItemFooterRowLayout>().ToList();

            var standardItemFooterType = controls[0].ItemFooterType;
            // Example: one footer type on every part shows that type; two different types give
            // null.
            if (controls.All(c => c.ItemFooterType == standardItemFooterType))
            {
                TableItemFooterType = standardItemFooterType;
            }
            else { TableItemFooterType = null; }

            var standardItemFooterText = controls[0].Text;
            // The text is compared with ==, separately from the footer type, so matching types
            // with different texts show the type but a null text.
            if (controls.All(c => c.Text == standardItemFooterText))
            {
                TableItemFooterText = standardItemFooterText;
            }
            else { TableItemFooterText = null; }
        }
        #endregion
    } // class
} // namespace
