/*
 * Implements the table editor's commands and its row-building logic. Command handlers change
 * TableLayout counts and the column and cell collections, then raise OnLayoutUpdated or
 * UpdateLayout so the view redraws. When columns are inserted or deleted, the ColumnIndex values
 * of the other columns are shifted so they stay contiguous, and every new cell is attached to its
 * row through InitializeRowChild. For display, UpdateDisplayFormItems picks the form's data items
 * and visible detail footers for the current page and fills them into lazily built pools of item,
 * footer and empty rows. It then appends per-tax-rate amount and tax rows, pads the list up to
 * RowCount, and passes it to UpdateRows. UpdateRows reconciles that list position by position into
 * DisplayFormItems.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.BizLogic.Conversion;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
    using Obtato.Seikyu.Presentation.FormEdit.Helpers;
    using Obtato.Seikyu.Presentation.FormList.Common;
    using Obtato.Seikyu.PresentationCore.Commands;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;


    /// <summary>
    /// 表 Viewから参照されるViewModel。
    /// </summary>
    public partial class TableViewModel
    {

        /// <summary>
        /// 初期化
        /// </summary>
        private void InitializeCommands()
        {
            // Only the footer visibility command has a can-execute predicate; every other command
            // below is built from its execute handler alone.
            ChangeFooterVisibilityCommand = new SimpleCommand<object, object>(CanChangeFooterVisibility, ChangeFooterVisibility);

            // The detail row add and delete handlers ignore their argument, so their parameter
            // type stays object.
            DetailItemAddCommand = new SimpleCommand<object, object>(DetailItemAdd);
            DetailItemDeleteCommand = new SimpleCommand<object, object>(DetailItemDelete);
            DetailFooterAddCommand = new SimpleCommand<object, object>(DetailFooterAdd);
            // The footer-row delete command receives the footer row instance that should be
            // removed from TableItemFooterRows.
            DetailFooterDeleteCommand = new SimpleCommand<object, TableItemFooterRowViewModel>(DetailFooterDelete);

            // Header column commands receive a TableColumnViewModel, whose ColumnIndex is either
            // the insertion anchor or the column to delete.
            HeaderLeftColumnAddCommand = new SimpleCommand<object, TableColumnViewModel>(HeaderLeftColumnAdd);
            HeaderRightColumnAddCommand = new SimpleCommand<object, TableColumnViewModel>(HeaderRightColumnAdd);
            HeaderColumnDeleteCommand = new SimpleCommand<object, TableColumnViewModel>(HeaderColumnDelete);

            // Footer column commands receive a cell rather than a column; the handlers read the
            // index from the cell's Column.
            FooterLeftColumnAddCommand = new SimpleCommand<object, TableCellViewModel>(FooterLeftColumnAdd);
            FooterRightColumnAddCommand = new SimpleCommand<object, TableCellViewModel>(FooterRightColumnAdd);
            FooterColumnDeleteCommand = new SimpleCommand<object, TableCellViewModel>(FooterColumnDelete);
            FooterCellDeleteCommand = new SimpleCommand<object, TableCellViewModel>(FooterCellDelete);

            // The argument is a sequence of controls; DeleteControl returns early when it is null.
            DeleteControlCommand = new SimpleCommand<object, IEnumerable<IInputtable>>(DeleteControl);
        }

        /// <summary>
        /// Can-execute predicate for the footer visibility command; the parameter is not used.
        /// </summary>
        private bool CanChangeFooterVisibility(object param)
        {
            // Footer visibility cannot be toggled on supply forms, so the command is disabled
            // while IsSupplyForm is true.
            return !IsSupplyForm;
        }

        /// <summary>
        /// フッタの表示切替.
        /// </summary>
        /// <param name="param">フッタを表示するか</param>
        private void ChangeFooterVisibility(object param)
        {
            // A null argument leaves IsShowFooter unchanged but still triggers a layout update. A
            // non-null argument must be a boxed bool, otherwise the unboxing cast throws
            // InvalidCastException.
            if (param != null)
            {
                TableLayout.IsShowFooter = (bool)param;
            }
            this.OnLayoutUpdated();
        }

        /// <summary>
        ///  明細行を一行増やす。
        /// </summary>
        /// <param name="param">機能使用しない。</param>
        private void DetailItemAdd(object param)
        {
            // Only the count changes here. OnLayoutUpdated and SyncItemRowCount both run
            // afterwards, so each of them sees the new RowCount.
            TableLayout.RowCount += 1;
            OnLayoutUpdated();
            SyncItemRowCount();
        }

        /// <summary>
        ///  明細行を一行を減らす。
        /// </summary>
        /// <param name="param">機能使用しない。</param>
        private void DetailItemDelete(object param)
        {
            // Mirrors DetailItemAdd: the count changes first, then the layout is refreshed and the
            // row count is synced.
            TableLayout.RowCount -= 1;
            OnLayoutUpdated();
            SyncItemRowCount();
        }

        /// <summary>
        ///  明細フッタ行を一行増やす。
        /// </summary>
        /// <param name="param">機能使用しない。</param>
        private void DetailFooterAdd(object param)
        {
            // The new row copies the item row's height and section count and one cell per layout
            // cell. Each cell shares the column object of its layout cell.
            TableLayout.ItemFooterRowCount += 1;
            // CreateChild registers the row as this table's child and calls its Initialize before
            // the copied layout values are applied.
            TableItemFooterRowViewModel newRow = this.CreateChild<TableItemFooterRowViewModel>();
            // Section count and height come from the item row layout, so the footer row lines up
            // with the detail rows when it is drawn.
            newRow.TableRowLayout.SectionCount = this.TableItemRowLayout.TableRowLayout.SectionCount;
            newRow.TableRowLayout.RowHeight = this.TableItemRowLayout.TableRowLayout.RowHeight;
            foreach (TableCellViewModel cell in this.TableItemRowLayout.TableCells)
            {
                TableCellViewModel newCell = new TableCellViewModel();
                // InitializeRowChild sets the cell's parent, row, row layout and background from
                // newRow before the per-cell values are copied.
                InitializeRowChild(newRow, newCell);
                newCell.Column = cell.Column;
                newCell.ColumnWidth = cell.ColumnWidth;
                newCell.SectionIndex = cell.SectionIndex;
                newCell.IsInItemRowFooter = true;
                newCell.IsInFooter = false;
                // The footer cell shares the same InputControl object as the matching item-row
                // layout cell rather than getting a control of its own.
                newCell.InputControl = cell.InputControl;
                newRow.TableCells.Add(newCell);
            }
            // The row joins TableItemFooterRows only once all of its cells exist, so
            // SyncItemFooterRow sees a complete row.
            TableItemFooterRows.Add(newRow);
            OnLayoutUpdated();
            SyncItemFooterRow();
        }

        /// <summary>
        ///  明細フッタ行を一行を減らす。
        /// </summary>
        /// <param name="param">削除する明細フッタ行</param>
        private void DetailFooterDelete(TableItemFooterRowViewModel param)
        {
            // The count and the collection are changed together before the layout refresh and
            // footer-row sync, so both later calls see matching values.
            TableLayout.ItemFooterRowCount -= 1;
            TableItemFooterRows.Remove(param);
            OnLayoutUpdated();
            SyncItemFooterRow();
        }

        /// <summary>
        /// ヘッダ列を左側に追加する。
        /// </summary>
        /// <param name="param">基点の列</param>
        private void HeaderLeftColumnAdd(TableColumnViewModel param)
        {
            // Left insertion: the new column takes the anchor's index, and the anchor plus
            // everything to its right shift up by one. For example, with columns 0..5 and anchor
            // 2, the old columns 2..5 become 3..6 and the new column is 2.
            int newIndex = param.ColumnIndex;
            TableLayout.ColumnCount += 1;
            foreach (TableColumnViewModel col in TableColumns)
            {
                if (col.ColumnIndex >= newIndex)
                {
                    col.ColumnIndex += 1;
                }
            }
            TableColumnViewModel newCol = new TableColumnViewModel();
            newCol.ColumnIndex = newIndex;
            // New columns start 3 cm wide, converted to pixels by DoubleHelper.CmToPixcel.
            newCol.ColumnWidth = DoubleHelper.CmToPixcel(3);
            // The tree and border references are copied from TableColumns[0], so at least one
            // column must already exist; indexing an empty collection throws.
            TableColumnViewModel firstCol = TableColumns[0];
            newCol.Parent = firstCol.Parent;
            newCol.Founder = firstCol.Founder;
            newCol.ParentContent = firstCol.ParentContent;
            newCol.Table = firstCol.Table;
            newCol.TableBorder = firstCol.TableBorder;
            newCol.TableLayout = firstCol.TableLayout;
            // The new column is appended to the end of the collection. Its position in the
            // collection need not match its ColumnIndex; the cells and the delete logic use
            // ColumnIndex.
            TableColumns.Add(newCol);
            int sec;
            StaticLabelViewModel control;
            TableCellViewModel cell;

            // ヘッダ新規列にセル追加
            for (sec = 0; sec < this.TableHeaderRow.TableRowLayout.SectionCount; sec++)
            {

                // Each header section gets its own new label control. The cell instance is then
                // produced from that control's LayoutControlType.
                control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(this.TableHeaderRow, cell);
                cell.Column = newCol;
                cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                cell.SectionIndex = sec;
                cell.IsInFooter = false;
                // The control is registered as a child, parented to the cell, and set as the
                // cell's InputControl. After that, InitializeCellByControl copies the control's
                // font, color and alignment onto the cell.
                InitializeChild(control);
                control.Parent = cell;
                cell.InputControl = control;
                InitializeCellByControl(cell, control);
                this.TableHeaderRow.TableCells.Add(cell);
            }

            // 明細行に新規列にセル追加
            for (sec = 0; sec < this.TableItemRowLayout.TableRowLayout.SectionCount; sec++)
            {
                // Detail row cells get no input control. Initialize is called explicitly because
                // these cells are constructed directly, not through ToCellViewModel.
                cell = new TableCellViewModel();
                cell.Initialize();
                InitializeRowChild(this.TableItemRowLayout, cell);
                cell.Column = newCol;
                cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                cell.SectionIndex = sec;
                cell.IsInFooter = false;
                this.TableItemRowLayout.TableCells.Add(cell);
            }
            // Each existing detail footer row gets one blank cell for the new column per section,
            // using that row's own SectionCount.
            foreach (TableItemFooterRowViewModel row in this.TableItemFooterRows)
            {
                for (int secIndex = 0; secIndex < row.TableRowLayout.SectionCount; secIndex++)
                {
                    TableCellViewModel fcell = new TableCellViewModel();
                    InitializeRowChild(row, fcell);
                    fcell.Column = newCol;
                    fcell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                    fcell.SectionIndex = secIndex;
                    fcell.IsInFooter = false;
                    row.TableCells.Add(fcell);
                }
            }
            // Column insertion finishes with UpdateLayout(false, true), while most other handlers
            // here call OnLayoutUpdated.
            UpdateLayout(false, true);
        }

        /// <summary>
        /// 列ヘッダを右側に追加する。
        /// </summary>
        /// <param name="param">基点の列</param>
        private void HeaderRightColumnAdd(TableColumnViewModel param)
        {
            // Right insertion: only columns strictly after the anchor shift. For example, with
            // columns 0..5 and anchor 2, the old columns 3..5 become 4..6 and the new column takes
            // index 3.
            int newIndex = param.ColumnIndex;
            TableLayout.ColumnCount += 1;
            foreach (TableColumnViewModel col in TableColumns)
            {
                if (col.ColumnIndex > newIndex)
                {
                    col.ColumnIndex += 1;
                }
            }
            TableColumnViewModel newCol = new TableColumnViewModel();
            // The new column sits immediately after the anchor, which keeps its own index.
            newCol.ColumnIndex = newIndex + 1;
            newCol.ColumnWidth = DoubleHelper.CmToPixcel(3);
            // As in left insertion, the shared references come from the first column, so the
            // collection must not be empty.
            TableColumnViewModel firstCol = TableColumns[0];
            newCol.Parent = firstCol.Parent;
            newCol.Founder = firstCol.Founder;
            newCol.ParentContent = firstCol.ParentContent;
            newCol.Table = firstCol.Table;
            newCol.TableBorder = firstCol.TableBorder;
            newCol.TableLayout = firstCol.TableLayout;
            TableColumns.Add(newCol);
            int sec;
            StaticLabelViewModel control;
            TableCellViewModel cell;

            // ヘッダ新規列にセル追加
            for (sec = 0; sec < this.TableHeaderRow.TableRowLayout.SectionCount; sec++)
            {

                control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(this.TableHeaderRow, cell);
                cell.Column = newCol;
                cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                cell.SectionIndex = sec;
                cell.IsInFooter = false;
                InitializeChild(control);
                control.Parent = cell;
                cell.InputControl = control;
                InitializeCellByControl(cell, control);
                this.TableHeaderRow.TableCells.Add(cell);
            }

            // 明細行に新規列にセル追加
            for (sec = 0; sec < this.TableItemRowLayout.TableRowLayout.SectionCount; sec++)
            {
                cell = new TableCellViewModel();
                cell.Initialize();
                InitializeRowChild(this.TableItemRowLayout, cell);
                cell.Column = newCol;
                cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                cell.SectionIndex = sec;
                cell.IsInFooter = false;
                this.TableItemRowLayout.TableCells.Add(cell);
            }
            foreach (TableItemFooterRowViewModel row in this.TableItemFooterRows)
            {
                for (int secIndex = 0; secIndex < row.TableRowLayout.SectionCount; secIndex++)
                {
                    TableCellViewModel fcell = new TableCellViewModel();
                    InitializeRowChild(row, fcell);
                    fcell.Column = newCol;
                    fcell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                    fcell.SectionIndex = secIndex;
                    fcell.IsInFooter = false;
                    row.TableCells.Add(fcell);
                }
            }
            // Same layout refresh as the left insertion.
            UpdateLayout(false, true);
        }

        /// <summary>
        /// ヘッダ列を削除.
        /// </summary>
        /// <param name="param">削除する列</param>
        private void HeaderColumnDelete(TableColumnViewModel param)
        {
            // The count is decremented before any cells are removed. Cells are matched by their
            // Column's ColumnIndex, so every section of the deleted column goes away.
            TableLayout.ColumnCount -= 1;
            int deleteIndex = param.ColumnIndex;
            // The loop runs backwards so that RemoveAt does not shift elements that have not been
            // visited yet.
            for (int i = TableHeaderRow.TableCells.Count - 1; i >= 0; i--)
            {
                if (TableHeaderRow.TableCells[i].Column.ColumnIndex == deleteIndex)
                {
                    TableHeaderRow.TableCells.RemoveAt(i);
                }
            }
            // Detail row layout cells of the deleted column are removed the same way.
            for (int i = TableItemRowLayout.TableCells.Count - 1; i >= 0; i--)
            {
                if (TableItemRowLayout.TableCells[i].Column.ColumnIndex == deleteIndex)
                {
                    TableItemRowLayout.TableCells.RemoveAt(i);
                }
            }
            // Each detail footer row loses its cells for that column as well.
            foreach (var itemRow in this.TableItemFooterRows)
            {
                for (int i = itemRow.TableCells.Count - 1; i >= 0; i--)
                {
                    if (itemRow.TableCells[i].Column.ColumnIndex == deleteIndex)
                    {
                        itemRow.TableCells.RemoveAt(i);
                    }
                }
            }
            // With one column per index, this removes the single column whose ColumnIndex equals
            // deleteIndex.
            for (int i = 0; i < TableColumns.Count; i++)
            {
                if (TableColumns[i].ColumnIndex == deleteIndex)
                {
                    TableColumns.RemoveAt(i);
                }
            }
            // The gap is then closed: deleting index 2 from 0..5 turns the old 3..5 into 2..4. All
            // cells left behind still reference these same column objects, so they follow the
            // renumbering.
            for (int i = TableColumns.Count - 1; i >= 0; i--)
            {
                if (TableColumns[i].ColumnIndex > deleteIndex)
                {
                    TableColumns[i].ColumnIndex -= 1;
                }
            }
            // Column deletion refreshes through OnLayoutUpdated instead of UpdateLayout.
            OnLayoutUpdated();
        }

        /// <summary>
        /// 左にフッタ列を追加
        /// </summary>
        /// <param name="param">基点のセル</param>
        private void FooterLeftColumnAdd(TableCellViewModel param)
        {
            // Footer columns are separate TableFooterColumnViewModel objects kept in
            // TableFooterColumns. They are independent of the header and detail TableColumns.
            TableLayout.FooterColumnCount += 1;

            // Left insertion in the footer: the new column takes the anchor cell's column index.
            int newIndex = param.Column.ColumnIndex;
            // フッタ行、新規列より右に新規列挿入に伴う列インデックスの増加.
            foreach (TableCellViewModel cell in TableFooterRow.TableCells)
            {
                // Indices are shifted through each footer cell's Column, because the footer row is
                // the only place footer columns are reachable from here.
                if (cell.Column.ColumnIndex >= newIndex)
                {
                    cell.Column.ColumnIndex += 1;
                }
            }

            // 新規行にセル追加
            for (int i = 0; i < this.TableFooterRow.TableRowLayout.SectionCount; i++)
            {
                // Every footer section gets its own label control and its own new footer column
                // object carrying newIndex.
                StaticLabelViewModel control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                TableCellViewModel cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(this.TableFooterRow, cell);
                cell.SectionIndex = i;
                cell.Column = new TableFooterColumnViewModel();
                // The chained assignment sets the same 3 cm pixel width on both the new column and
                // the cell.
                cell.Column.ColumnWidth = cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                cell.Column.ColumnIndex = newIndex;
                cell.IsInFooter = false;
                InitializeChild(control);
                cell.InputControl = control;
                control.Parent = cell;
                InitializeCellByControl(cell, control);
                TableFooterRow.TableCells.Add(cell);
                // The column is also recorded in TableFooterColumns, which is where
                // FooterColumnDelete later removes it from.
                TableFooterColumns.Add(cell.Column);
            }
            // The header column whose index equals TableColumns.Count - 1 (the last one) is
            // widened by the 3 cm added to the footer. SingleOrDefault throws if more than one
            // column has that index. For example, a 300 px last column becomes 300 plus the pixel
            // value of 3 cm.
            var col = TableColumns.Where(c => c.ColumnIndex == TableColumns.Count - 1).SingleOrDefault();
            double newWidth = col.ColumnWidth + DoubleHelper.CmToPixcel(3);
            col.ColumnWidth = newWidth;

            //  ヘッダ列の修正
            var maxIndex = this.TableHeaderRow.TableCells.Count / this.TableHeaderRow.TableRowLayout.SectionCount-1;
            // maxIndex is the header cell count divided by the section count, minus one, using
            // integer division. For example, 12 header cells in 2 sections give 12/2 - 1 = 5, so
            // the cells of column 5 take the widened width.
            foreach (var ch in this.TableHeaderRow.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
            {
                ch.ColumnWidth = newWidth;
            }

            //　明細列の修正
            maxIndex = this.TableItemRowLayout.TableCells.Count / this.TableItemRowLayout.TableRowLayout.SectionCount -1;
            // The detail row layout uses the same formula on its own cell and section counts.
            foreach (var ch in this.TableItemRowLayout.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
            {
                ch.ColumnWidth = newWidth;
            }

            // 明細明細列の修正
            foreach (var row in this.TableItemFooterRows)
            {
                // Each detail footer row computes maxIndex from its own cells, so rows with
                // different section counts still find their last column.
                maxIndex = row.TableCells.Count / row.TableRowLayout.SectionCount - 1;
                foreach (var ch in row.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
                {
                    ch.ColumnWidth = newWidth;
                }
            }

            // The footer insertion finishes with a layout update after all rows have been resized.
            OnLayoutUpdated();
        }

        /// <summary>
        /// フッタ列を右側に追加する。
        /// </summary>
        /// <param name="param">基点のセル</param>
        private void FooterRightColumnAdd(TableCellViewModel param)
        {
            // Right-side counterpart of FooterLeftColumnAdd; the widening of the last column
            // afterwards is identical.
            TableLayout.FooterColumnCount += 1;

            int newIndex = param.Column.ColumnIndex;
            // フッタ行、新規列より右に新規列挿入に伴う列インデックスの増加.
            foreach (TableCellViewModel cell in TableFooterRow.TableCells)
            {
                // Only footer columns strictly after the anchor shift, and the new column takes
                // the anchor's index plus one.
                if (cell.Column.ColumnIndex > newIndex)
                {
                    cell.Column.ColumnIndex += 1;
                }
            }

            // 新規行にセル追加
            for (int i = 0; i < this.TableFooterRow.TableRowLayout.SectionCount; i++)
            {
                StaticLabelViewModel control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                TableCellViewModel cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(this.TableFooterRow, cell);
                cell.SectionIndex = i;
                cell.Column = new TableFooterColumnViewModel();
                cell.Column.ColumnWidth = cell.ColumnWidth = DoubleHelper.CmToPixcel(3);
                // Every section's new footer column is placed at newIndex + 1, directly right of
                // the anchor.
                cell.Column.ColumnIndex = newIndex + 1;
                cell.IsInFooter = false;
                InitializeChild(control);
                cell.InputControl = control;
                control.Parent = cell;
                InitializeCellByControl(cell, control);
                TableFooterRow.TableCells.Add(cell);
                TableFooterColumns.Add(cell.Column);
            }
            // The last header column is widened by 3 cm, exactly as in left insertion.
            var col = TableColumns.Where(c => c.ColumnIndex == TableColumns.Count - 1).SingleOrDefault();
            double newWidth = col.ColumnWidth + DoubleHelper.CmToPixcel(3);
            col.ColumnWidth = newWidth;
            
            //  ヘッダ列の修正
            var maxIndex = this.TableHeaderRow.TableCells.Count / this.TableHeaderRow.TableRowLayout.SectionCount-1;
            // The header, detail and detail-footer cells of the last column receive the same
            // widened value.
            foreach (var ch in this.TableHeaderRow.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
            {
                ch.ColumnWidth = newWidth;
            }

            //　明細列の修正
            maxIndex = this.TableItemRowLayout.TableCells.Count / this.TableItemRowLayout.TableRowLayout.SectionCount -1;
            foreach (var ch in this.TableItemRowLayout.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
            {
                ch.ColumnWidth = newWidth;
            }

            // 明細フッタ列の修正
            foreach (var row in this.TableItemFooterRows)
            {
                maxIndex =row.TableCells.Count / row.TableRowLayout.SectionCount - 1;
                foreach (var ch in row.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
                {
                    ch.ColumnWidth = newWidth;
                }
            }

            // The layout is refreshed once, after all width changes.
            OnLayoutUpdated();
        }

        /// <summary>
        ///  列の削除
        /// </summary>
        /// <param name="param">削除する列のセル</param>
        void FooterColumnDelete(TableCellViewModel param)
        {
            // The footer count drops first. Then every footer cell whose column has the deleted
            // index is removed, together with its column entry in TableFooterColumns.
            TableLayout.FooterColumnCount -= 1;
            int deleteIndex = param.Column.ColumnIndex;
            // The loop runs backwards so RemoveAt does not skip cells. The column is removed from
            // TableFooterColumns before the cell, while the cell is still reachable by index i.
            for (int i = (TableFooterRow.TableCells.Count - 1); i >= 0; i--)
            {
                if (TableFooterRow.TableCells[i].Column.ColumnIndex == deleteIndex)
                {
                    TableFooterColumns.Remove(TableFooterRow.TableCells[i].Column);
                    TableFooterRow.TableCells.RemoveAt(i);
                }
            }
            // Remaining footer columns to the right move down by one, so deleting index 1 from
            // 0..3 turns 2..3 into 1..2.
            for (int i = TableFooterRow.TableCells.Count - 1; i >= 0; i--)
            {
                if (TableFooterRow.TableCells[i].Column.ColumnIndex > deleteIndex)
                {
                    TableFooterRow.TableCells[i].Column.ColumnIndex -= 1;
                }
            }
            // The layout is refreshed after the footer row has been renumbered.
            OnLayoutUpdated();
        }

        /// <summary>
        ///  直接入力項目を削除
        /// </summary>
        /// <param name="param">対象のセル</param>
        private void FooterCellDelete(TableCellViewModel param)
        {
            // 消す前にnullにして紐づいているイベントの登録を解除しないとleakされてGCの対象にならない危険がある.
            param.InputControl = null;

            // The cell is kept but its content is replaced with a new empty label.
            StaticLabelViewModel control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
            // The label is handled through its FormEditChildViewModel base so it can take the
            // cell's parent and founder.
            FormEditChildViewModel child = control;
            child.Parent = param.Parent;
            child.Founder = param.Founder;
            // The table and parent content are copied only if the label is also a
            // TableContentViewModel.
            TableContentViewModel tableContent = child as TableContentViewModel;
            if (tableContent != null)
            {
                tableContent.Table = param.Table;
                tableContent.ParentContent = param.ParentContent;
            }

            // Setting the replacement label last means the cell never stays without a control once
            // this method returns.
            param.InputControl = control;
            OnLayoutUpdated();
        }

        /// <summary>
        /// ヘッダ行の項目情報を作成する。
        /// </summary>
        private void AddInitialHeaderCells(TableRowViewModel row)
        {
            // Builds one label per column, all in section 0. Columns 0 to 5 get fixed caption
            // text, and any column beyond index 5 keeps the label's default text.
            for (int i = 0; i < TableLayout.ColumnCount; i++)
            {
                StaticLabelViewModel control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                if (i == 0)
                {
                    control.DisplayString = "商 品 コ ー ド / 商 品 名";
                }
                else if (i == 1)
                {
                    control.DisplayString = "単　位";
                }
                else if (i == 2)
                {
                    control.DisplayString = "数　量";
                }
                else if (i == 3)
                {
                    control.DisplayString = "単　価";
                }
                else if (i == 4)
                {
                    control.DisplayString = "金　額";
                }
                else if (i == 5)
                {
                    control.DisplayString = "備　考";
                }

                // The cell instance comes from the label's LayoutControlType. The cell then takes
                // its column and width from TableColumns[i], so TableColumns needs at least
                // ColumnCount entries.
                TableCellViewModel cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(row, cell);
                cell.Column = TableColumns[i];
                cell.ColumnWidth = TableColumns[i].ColumnWidth;
                cell.SectionIndex = 0;
                cell.IsInFooter = false;
                if (control != null)
                {
                    // The control is wired to the cell, and its style is copied onto the cell by
                    // InitializeCellByControl.
                    InitializeChild(control);
                    control.Parent = cell;
                    cell.InputControl = control;
                    InitializeCellByControl(cell, control);
                }
                // Cells are added in column order, one per column, giving ColumnCount cells in the
                // header row.
                row.TableCells.Add(cell);
            }
        }

        /// <summary>
        /// 項目値によるセルの初期化処理
        /// </summary>
        /// <param name="cell">初期化対象</param>
        /// <param name="control">指定値</param>
        private void InitializeCellByControl(TableCellViewModel cell, IInputtable control)
        {
            // Copies color, font family, size and both alignments from the control. The cell is
            // therefore drawn with the same text style as the control it holds.
            cell.Foreground = control.Foreground;
            cell.FontFamily = control.FontFamily;
            cell.FontSize = control.FontSize;
            cell.HorizontalAlignment = control.HorizontalAlignment;
            cell.VerticalAlignment = control.VerticalAlignment;
        }

        /// <summary>
        /// 明細行の項目情報を作成する。
        /// </summary>
        private void AddInitialItemCells(TableItemRowViewModel row)
        {
            // Each column gets two sections (j = 0 and j = 1), and cells are added column by
            // column. For example, six columns yield 12 cells, ordered (col0,sec0), (col0,sec1),
            // (col1,sec0) and so on.
            for (int i = 0; i < TableLayout.ColumnCount; i++)
            {
                for (int j = 0; j < 2; j++)
                {

                    LayoutControlViewModel control = null;
                    // In section 0 only columns 0 and 5 receive a control; columns 1 to 4 stay
                    // empty cells.
                    if (j == 0) //0行目
                    {
                        if (i == 0) //0列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.ProductCode);//商品コード、タイトル。
                        }
                        if (i == 5) //5列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailRemarks);//備考
                        }
                    }
                    else //1行目
                    {
                        // In section 1 every column from 0 to 5 receives a detail field control.
                        if (i == 0) //0列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailTaxKbnString);//税区分
                        }
                        else if (i == 1) //1列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailUnit);//単位
                        }
                        else if (i == 2) //2列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailQuantity);//数量
                        }
                        else if (i == 3) //3列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailPrice);//単価
                        }
                        else if (i == 4) //4列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.DetailFee);//金額
                        }
                        else if (i == 5) //5列目
                        {
                            control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.ProductName);
                        }
                    }

                    // Cells without a control are plain TableCellViewModel instances. Cells with a
                    // control get the type derived from that control's LayoutControlType.
                    TableCellViewModel cell = control != null ? control.LayoutControlType.ToCellViewModel() : new TableCellViewModel();
                    // Initialize runs on every cell regardless of how it was created, before the
                    // row links are set.
                    cell.Initialize();
                    InitializeRowChild(row, cell);
                    cell.Column = TableColumns[i];
                    cell.ColumnWidth = TableColumns[i].ColumnWidth;
                    cell.SectionIndex = j;
                    cell.IsInFooter = false;
                    if (control != null)
                    {
                        InitializeChild(control);
                        control.Parent = cell;
                        // The control is exposed through IInputtable. If it does not implement
                        // that interface, the cast yields null and InputControl is left null.
                        cell.InputControl = control as IInputtable;
                        InitializeCellByControl(cell, control as IInputtable);
                    }
                    row.TableCells.Add(cell);
                }
            }
        }

        /// <summary>
        /// フッター明細行の項目情報を作成する。
        /// </summary>
        private void AddInitialFooterCells(TableRowViewModel row)
        {
            // Builds one footer cell per column in section 0. Column 4 holds a numbering label,
            // column 3 a fixed caption, and the others empty labels.
            for (int i = 0; i < TableLayout.ColumnCount; i++)
            {
                LayoutControlViewModel control = null;
                if (i == 4)
                {
                    control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.NumberingLabel);
                }
                else
                {
                    var label = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                    if (i == 3)
                    {
                        label.DisplayString = "合計";
                    }
                    control = label;
                }

                TableCellViewModel cell = control.LayoutControlType.ToCellViewModel();
                InitializeRowChild(row, cell);
                // The column object comes from TableFooterColumns while the width comes from
                // TableColumns, so the footer starts aligned with the header. Both collections
                // need ColumnCount entries.
                cell.Column = TableFooterColumns[i];
                cell.ColumnWidth = TableColumns[i].ColumnWidth;
                cell.SectionIndex = 0;
                // Unlike header and detail cells, these are flagged IsInFooter = true.
                cell.IsInFooter = true;
                if (control != null)
                {
                    InitializeChild(control);
                    control.Parent = cell;
                    cell.InputControl = control as IInputtable;
                    InitializeCellByControl(cell, control as IInputtable);
                }
                row.TableCells.Add(cell);
            }
        }

        /// <summary>
        /// 表罫線参照を作成する。
        /// </summary>
        /// <returns>新規作成した表罫線参照</returns>
        private TableBorderArgsViewModel CreateTableBorder()
        {
            // Every border line starts as a black solid line.
            TableBorderArgsViewModel tableBorder = new TableBorderArgsViewModel();
            // The factory returns a new LineArgsViewModel on each call, so each border property
            // gets its own instance. Restyling one line does not change the others.
            Func<LineArgsViewModel> createLineArgs = () => new LineArgsViewModel { LineBrush = Brushes.Black, LineType = LineType.Solid };
            tableBorder.LeftTopArcLine = createLineArgs();
            tableBorder.RightTopArcLine = createLineArgs();
            tableBorder.LeftBottomArcLine = createLineArgs();
            tableBorder.RightBottomArcLine = createLineArgs();
            tableBorder.HeaderTopLine = createLineArgs();
            tableBorder.HeaderBottomLine = createLineArgs();
            tableBorder.FooterTopLine = createLineArgs();
            tableBorder.FooterBottomLine = createLineArgs();
            tableBorder.LeftLine = createLineArgs();
            tableBorder.RightLine = createLineArgs();
            tableBorder.ItemHorizontalLine = createLineArgs();
            tableBorder.VerticalLine = createLineArgs();
            return tableBorder;
        }

        /// <summary>
        /// 罫線参照を作成する。
        /// </summary>
        /// <returns>作成した罫線参照</returns>
        private LineArgsViewModel CreateLineArgs()
        {
            // Builds the same black solid default as the factory inside CreateTableBorder.
            return new LineArgsViewModel { LineBrush = Brushes.Black, LineType = LineType.Solid };
        }

        /// <summary>
        /// 子オブジェクトを作成する。
        /// </summary>
        private T CreateChild<T>() where T : TableContentViewModel, new()
        {
            // The new() constraint allows generic construction. InitializeChild links the object
            // to this table before its own Initialize runs.
            T tableContent = new T();
            this.InitializeChild(tableContent);
            tableContent.Initialize();
            return tableContent;
        }

        /// <summary>
        /// 表行用の初期化処理を行う。
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cell">初期化対象の表セル参照</param>
        private void InitializeRowChild(TableRowViewModel row, TableCellViewModel cell)
        {
            // InitializeChild runs first, and Parent is assigned afterwards. The row therefore
            // ends up as the cell's parent whatever InitializeChild sets.
            InitializeChild(cell);
            cell.Parent = row;
            cell.Row = row;
            cell.TableRowLayout = row.TableRowLayout;
            // Background and theme flag are copied once, at creation time; later changes to the
            // row are not pushed to the cell by this method.
            cell.Background = row.Background;
            cell.IsUseBackgroundTheme = row.IsUseBackgroundTheme;
        }

        /// <summary>
        /// 表セル用の初期化処理を行う。
        /// </summary>
        /// <param name="cell">初期化対象の表セル参照</param>
        /// <param name="control">初期化対象の制御参照</param>
        private void InitializeCellChild(TableCellViewModel cell, LayoutControlViewModel control)
        {
            // Registers the control as a child and makes the cell its parent.
            InitializeChild(control);
            control.Parent = cell;
        }

        /// <summary>
        /// 表示用明細行参照。
        /// </summary>
        private List<TableItemRowViewModel> ItemRows
        {
            get
            {
                // The pool is built on first access, under a lock so concurrent getters do not
                // build it twice. If TableLayout is null, InitializeItemRows returns without
                // assigning, so the getter returns null and tries again next time.
                lock (_lockItemRows)
                {
                    if (_itemRows == null)
                    {
                        InitializeItemRows();
                    }
                    return _itemRows;
                }
            }
        }

        /// <summary>
        /// 表示用明細フッタ行参照。
        /// </summary>
        private List<TableItemFooterRowViewModel> ItemFooterRows
        {
            get
            {
                // Lazily built pool of footer rows, with the same lock and null behavior as
                // ItemRows.
                lock (_lockItemFooterRows)
                {
                    if (_itemFooterRows == null)
                    {
                        InitializeDisplayItemFooterRows();
                    }
                    return _itemFooterRows;
                }
            }
        }

        /// <summary>
        /// 空行参照。
        /// </summary>
        private List<TableItemRowViewModel> EmptyRows
        {
            get
            {
                // Lazily built pool of filler rows used to pad a page to RowCount.
                lock (_lockEmptyRows)
                {
                    if (_emptyRows == null)
                    {
                        InitializeEmptyRows();
                    }
                    return _emptyRows;
                }
            }
        }

        /// <summary>
        /// 行の初期化処理を行う。
        /// </summary>
        private void InitializeRows()
        {
            // Row initialization only rebuilds DisplayFormItems; the pools above are built lazily
            // on demand.
            InitializeDisplayFormItems();
        }

        /// <summary>
        /// 表示用明細参照を初期化する。
        /// </summary>
        private void InitializeDisplayFormItems()
        {
            // Without a layout there is no row count, so DisplayFormItems is left untouched.
            if (TableLayout == null) return;
            DisplayFormItems.Clear();

            // Refills DisplayFormItems with RowCount blank rows, all sharing the item row layout's
            // Model.
            for (int i = 0; i < TableLayout.RowCount; i++)
            {
                TableItemRowViewModel row = new TableItemRowViewModel();
                InitializeChild(row);
                row.Model = this.TableItemRowLayout.Model;
                DisplayFormItems.Add(row);
            }
        }

        /// <summary>
        /// 表示用明細行参照を初期化する。
        /// </summary>
        private void InitializeItemRows()
        {
            if (TableLayout == null) return;
            // The pool holds RowCount rows, the most that one page takes from the data items.
            _itemRows = new List<TableItemRowViewModel>();

            for (int i = 0; i < TableLayout.RowCount; i++)
            {
                TableItemRowViewModel row = new TableItemRowViewModel();
                InitializeChild(row);
                row.Model = this.TableItemRowLayout.Model;
                _itemRows.Add(row);
            }
        }

        /// <summary>
        /// 空行参照を初期化する。
        /// </summary>
        private void InitializeEmptyRows()
        {
            if (TableLayout == null) return;
            // The empty row pool also has RowCount rows, enough to pad a page that has no data
            // rows at all.
            _emptyRows = new List<TableItemRowViewModel>();

            for (int i = 0; i < TableLayout.RowCount; i++)
            {
                TableItemRowViewModel row = new TableItemRowViewModel();
                InitializeChild(row);
                row.Model = this.TableItemRowLayout.Model;
                _emptyRows.Add(row);
            }
        }

        /// <summary>
        /// 表示用明細フッター行参照を初期化する。
        /// </summary>
        private void InitializeDisplayItemFooterRows()
        {
            if (TableLayout == null) return;
            // The footer pool holds ItemFooterRowCount rows, each with cells mirroring the item
            // row layout.
            _itemFooterRows = new List<TableItemFooterRowViewModel>();

            for (int i = 0; i < TableLayout.ItemFooterRowCount; i++)
            {
                TableItemFooterRowViewModel row = new TableItemFooterRowViewModel();
                InitializeChild(row);
                row.Model = this.TableItemRowLayout.Model;
                foreach (TableCellViewModel cell in TableItemRowLayout.TableCells)
                {
                    // The Unity container resolves a new cell of the same runtime type as the
                    // layout cell, so subclasses of TableCellViewModel survive the copy.
                    TableCellViewModel newCell = UnitySingleton.Instance.Container.Resolve(cell.GetType()) as TableCellViewModel;
                    InitializeRowChild(row, newCell);
                    newCell.Column = cell.Column;
                    newCell.ColumnWidth = cell.ColumnWidth;
                    newCell.SectionIndex = cell.SectionIndex;
                    newCell.IsInFooter = false;
                    newCell.Row = row;
                    // As in DetailFooterAdd, the footer cell shares the layout cell's
                    // InputControl, and IsInItemRowFooter marks it as part of a detail footer row.
                    newCell.InputControl = cell.InputControl;
                    newCell.IsInItemRowFooter = true;
                    row.TableCells.Add(newCell);
                }
                _itemFooterRows.Add(row);
            }
        }

        /// <summary>
        /// 編集用明細情報を更新する。
        /// </summary>
        private void UpdateEditFormItems()
        {
            // This only works when the parent content is a FormViewModel; otherwise nothing is
            // updated.
            FormViewModel form = ParentContent as FormViewModel;
            if (form == null)
            {
                return;
            }

            List<TableItemRowViewModel> newRow = new List<TableItemRowViewModel>();
            int index = 0;
            // Page 0 starts at the first item. Any later page skips the count GetUseRowCount
            // returns for its PageIndex; for example, if that value is 20, page 1 shows items from
            // index 20 onward.
            int skipCount = this.PageIndex == 0 ? 0 : form.TableRowCount.GetUseRowCount(this.PageIndex);
            // Pooled rows are handed out in order, one per data item. Take(RowCount) keeps the
            // number of items within the pool size of RowCount.
            IEnumerator<TableItemRowViewModel> itemEnumerator = ItemRows.GetEnumerator();

            foreach (FormItemRowDataViewModel data in form.FormItems.Skip(skipCount).AsEnumerable().Take((TableLayout.RowCount)))
            {
                itemEnumerator.MoveNext();
                TableItemRowViewModel row = itemEnumerator.Current;
                row.Data = data;
                // RowIndex is zero-based within the page, not within the whole form.
                row.RowIndex = index++;
                newRow.Add(row);
            }
            // The assembled rows are reconciled into DisplayFormItems by UpdateRows.
            UpdateRows(newRow);
        }

        /// <summary>
        /// 行を更新する
        /// </summary>
        /// <param name="rows">行一覧</param>
        private void UpdateRows(IEnumerable<TableItemRowViewModel> rows)
        {
            // Reconciles DisplayFormItems position by position with rows, reusing existing row
            // objects where possible.
            int i = 0;
            foreach (var row in rows)
            {
                TableItemRowViewModel dstRow = null;
                // When rows is longer than the current display list, a new row of the same type is
                // appended.
                if (i >= DisplayFormItems.Count)
                {
                    dstRow = CopyRowFrom(row);
                    DisplayFormItems.Add(dstRow);
                }
                else
                {
                    dstRow = DisplayFormItems[i];

                    // A slot is reused only if it holds the same row type. For two footer rows,
                    // the decision is instead made by ItemFooterType, which overwrites the type
                    // comparison.
                    bool needToChangeDstRow = row.GetType() != dstRow.GetType();
                    // itemfooterによって変わるので判定に追加
                    if (row is TableItemFooterRowViewModel && dstRow is TableItemFooterRowViewModel)
                    {
                        needToChangeDstRow = ((TableItemFooterRowViewModel)row).ItemFooterType != ((TableItemFooterRowViewModel)dstRow).ItemFooterType;
                    }
                    // ReduceRow(軽減税率)によって変わるので判定に追加
                    if (row is ReduceFooterRowViewModel && dstRow is ReduceFooterRowViewModel)
                    {
                        // Reduced-tax footer rows are likewise compared by ItemFooterType.
                        needToChangeDstRow = ((ReduceFooterRowViewModel)row).ItemFooterType != ((ReduceFooterRowViewModel)dstRow).ItemFooterType;
                    }

                    if (needToChangeDstRow)
                    {
                        // The old row is removed and the new one inserted at index i, so the slot
                        // keeps its position.
                        DisplayFormItems.Remove(dstRow);
                        dstRow = CopyRowFrom(row);
                        DisplayFormItems.Insert(i, dstRow);
                    }
                }

                // Model is reassigned when either side is null or the model types differ. For
                // footer rows, this also rebuilds their cells from the current item row layout.
                if (dstRow.Model == null || row.Model == null || dstRow.Model.GetType() != row.Model.GetType())
                {
                    dstRow.Model = row.Model;

                    // 明細フッタ行の場合は明細行のビューアレンジを再適用する
                    if (dstRow is TableItemFooterRowViewModel || dstRow is ReduceFooterRowViewModel)
                    {
                        // The old cells are cleared first, so the rebuilt footer row ends up with
                        // exactly one cell per item-layout cell.
                        dstRow.TableCells.Clear();
                        foreach (TableCellViewModel cell in TableItemRowLayout.TableCells)
                        {
                            TableCellViewModel newCell = UnitySingleton.Instance.Container.Resolve(cell.GetType()) as TableCellViewModel;
                            InitializeRowChild(row, newCell);
                            newCell.Column = cell.Column;
                            newCell.ColumnWidth = cell.ColumnWidth;
                            newCell.SectionIndex = cell.SectionIndex;
                            newCell.IsInFooter = false;
                            newCell.Row = row;
                            newCell.InputControl = cell.InputControl;
                            newCell.IsInItemRowFooter = true;
                            dstRow.TableCells.Add(newCell);
                        }
                    }
                }
                // Data, parent content and row index are copied on every pass, even when the Model
                // is left alone.
                dstRow.Data = row.Data;
                dstRow.ParentContent = ParentContent;
                dstRow.RowIndex = row.RowIndex;

                // 明細フッタ行についてはテキストとタイプを再設定
                TableItemFooterRowViewModel itemFooterRow = dstRow as TableItemFooterRowViewModel;
                // Footer rows also take the source row's caption text and footer type.
                if (itemFooterRow != null)
                {
                    TableItemFooterRowViewModel originalItemFooterRow = row as TableItemFooterRowViewModel;
                    itemFooterRow.Text = originalItemFooterRow.Text;
                    itemFooterRow.ItemFooterType = originalItemFooterRow.ItemFooterType;
                }

                // 明細フッタ行<<軽減税率>>についてはテキストと伝票金額とタイプを再設定
                ReduceFooterRowViewModel reduceFooterRow = dstRow as ReduceFooterRowViewModel;
                // Reduced-tax rows additionally take the source row's Price.
                if(reduceFooterRow != null)
                {
                    ReduceFooterRowViewModel originalReduceFooterRow = row as ReduceFooterRowViewModel;
                    reduceFooterRow.Text = originalReduceFooterRow.Text;
                    reduceFooterRow.Price = originalReduceFooterRow.Price;
                    reduceFooterRow.ItemFooterType = originalReduceFooterRow.ItemFooterType;
                }

                i++;
            }

            // Rows left over from an earlier, longer list are trimmed from the end, so
            // DisplayFormItems never exceeds RowCount after this call.
            while (DisplayFormItems.Count > TableLayout.RowCount)
            {
                DisplayFormItems.RemoveAt(DisplayFormItems.Count - 1);
            }
        }

        /// <summary>
        /// 指定した値をコピーしたクラス参照を返す。
        /// </summary>
        /// <param name="original">コピー元</param>
        /// <returns>コピーしたクラス参照</returns>
        private TableItemRowViewModel CopyRowFrom(TableItemRowViewModel original)
        {
            // Only a new, initialized instance of the same runtime type is created here; no values
            // are copied. UpdateRows fills in Model, Data and the rest.
            TableItemRowViewModel row = UnitySingleton.Instance.Container.Resolve(original.GetType()) as TableItemRowViewModel;
            InitializeChild(row);
            return row;
        }

        /// <summary>
        /// 表示用明細情報を更新する。
        /// </summary>
        private void UpdateDisplayFormItems()
        {
            // Display rows are only built when the parent content is a FormViewModel.
            FormViewModel form = ParentContent as FormViewModel;
            if (form == null)
            {
                return;
            }

            List<TableItemRowViewModel> rows = new List<TableItemRowViewModel>();
            // Same page offset rule as UpdateEditFormItems.
            int skipCount = this.PageIndex == 0 ? 0 : form.TableRowCount.GetUseRowCount(this.PageIndex);

            // The sequence from GetUsedRowCount lists data items first and then visible footer
            // rows; this page's slice is cut from it with Skip and Take.
            var allrow = this.GetUsedRowCount().Skip(skipCount).AsEnumerable().Take((TableLayout.RowCount));

            int rowIndex = 0;
            // Data items draw from the item pool and footer entries from the footer pool. Each
            // pool enumerator advances only for its own kind of entry.
            IEnumerator<TableItemRowViewModel> itemEnumerator = ItemRows.GetEnumerator();
            IEnumerator<TableItemFooterRowViewModel> itemFooterEnumerator = ItemFooterRows.GetEnumerator();
            // Per-tax-rate totals from the form drive the extra amount and tax rows appended after
            // the page's rows.
            IEnumerable<TallyTaxRate> TallyTaxRate = form.SetSummaryPerTaxRate();
            // 通常明細行とフッタ行両方使用し、空行は反転して使用する.
            foreach (var data in allrow)
            {
                if (data is FormItemRowDataViewModel)
                {
                    // Every data item consumes the next pooled item row, which then carries that
                    // data item as its Data.
                    itemEnumerator.MoveNext();
                    TableItemRowViewModel row = itemEnumerator.Current;

                    row.Data = data;
                    row.ParentContent = ParentContent;
                    row.RowIndex = rowIndex++;
                    rows.Add(row);
                }
                else if (data is TableItemFooterRowViewModel)
                {
                    itemFooterEnumerator.MoveNext();
                    TableItemFooterRowViewModel row = itemFooterEnumerator.Current;

                    // Once the footer pool is used up, List's enumerator reports a null Current,
                    // and building the page's data and footer rows stops there.
                    if (row == null)
                    {
                        break;
                    }
                    // 表示しないフッタなら飛ばす.
                    if (((TableItemFooterRowViewModel)data).ItemFooterType == ItemFooterType.TotalWdTax && !this.IsTotalWithoutTaxVisible)
                    {
                        // A hidden footer is skipped after its pooled row has already been taken,
                        // so that pool row stays unused on this pass.
                        continue;
                    }

                    if (((TableItemFooterRowViewModel)data).ItemFooterType == ItemFooterType.ConsumptionTax && !this.IsConsumptionTaxVisible)
                    {
                        continue;
                    }

                    // A footer row's Data is the parent content rather than the entry itself. Its
                    // Model comes from the footer layout row that the entry represents.
                    row.Data = ParentContent;
                    row.ParentContent = ParentContent;
                    row.RowIndex = rowIndex++;
                    row.Model = ((TableItemFooterRowViewModel)data).Model;

                    rows.Add(row);
                }
            }

            // 税率ごとの金額行と消費税額行を表の下に追加する
            if (TallyTaxRate != null)
            {
                // footerLineCount adds up how many lines the tax rates processed so far need. It
                // is compared with the skip count to decide which rows go on this page.
                int footerLineCount = 0;
                foreach (var taxAmountInfo in TallyTaxRate.Select((value, index) => new { Value = value, Index = index }))
                {
                    // スキップ判定関数を
                    var isSkip = IsSkipConsumptionByTaxRateLine(TallyTaxRate);
                    // A result of -1 means no per-rate rows belong on this page, so the loop
                    // stops.
                    if (isSkip == -1)
                    {
                        break;
                    }

                    bool isCalculateTax = false;
                    bool isMakePrice = true;
                    bool isMakeTax = true;

                    decimal taxRate = taxAmountInfo.Value.TaxRate;
                    int reductionType = taxAmountInfo.Value.ReductionType;
                    // 10%, 8% (reduced or not) and 5% count as taxable rates, and each needs an
                    // amount row plus a tax row.
                    bool isTaxableRate = taxRate == 10 ||
                        (taxRate == 8 && reductionType == 1) ||
                        (taxRate == 8 && reductionType == 0) ||
                        taxRate == 5;

                    // A taxable rate adds two lines unless the counting mode is
                    // DontAlwaysFractionCalculate. In that mode every rate adds one line, and no
                    // tax row is made.
                    if (isTaxableRate && form.TaxCounting.Value != TaxCounting.DontAlwaysFractionCalculate)
                    {
                        footerLineCount += 2;
                    }
                    else if (form.TaxCounting.Value == TaxCounting.DontAlwaysFractionCalculate)
                    {
                        // In DontAlwaysFractionCalculate mode only the amount row is kept.
                        footerLineCount++;
                        isMakeTax = false;
                    }
                    else if (taxRate == 0)
                    {
                        // 非課税時
                        footerLineCount++;
                        // A 0% rate gets only an amount row. isCalculateTax keeps that row from
                        // being dropped by the split check below.
                        isCalculateTax = true;
                        isMakeTax = false;
                    }

                    // Rates that fall entirely inside the skipped lines produce nothing. For
                    // example, with rates 10% and reduced 8% in excluded mode and a skip count of
                    // 3, the counts go 2 then 4. The 10% rate is skipped (3 < 2 is false), and the
                    // 8% rate passes (3 < 4).
                    if (isSkip < footerLineCount)
                    {
                        // When exactly one line of this rate remains after skipping, the amount
                        // line belongs to the earlier page. In the example, 4 - 3 = 1, so only the
                        // reduced 8% tax row is added.
                        if (footerLineCount - isSkip == 1 && !isCalculateTax)
                        {
                            if (isMakePrice)
                            {
                                if (isMakeTax)
                                {
                                    isMakePrice = false;
                                }
                            }
                        }
                        string priceText;
                        string taxText;
                        // Captions depend on the rate, whether it is reduced, and the counting
                        // mode.
                        MakeReduceFooterPriceText(taxRate, reductionType, form.TaxCounting.Value, out priceText, out taxText);
                        ReduceFooterRowViewModel reduceFooterRow = new ReduceFooterRowViewModel();
                        // CreateChild supplies the row registered as this table's child. The row
                        // then shares the item row's table layout, row layout and background
                        // stripe.
                        reduceFooterRow = this.CreateChild<ReduceFooterRowViewModel>();
                        reduceFooterRow.TableLayout = this.TableLayout;
                        reduceFooterRow.TableRowLayout = this.TableItemRowLayout.TableRowLayout;
                        reduceFooterRow.BackgroundStripe = this.TableItemRowLayout.BackgroundStripe;
                        ReduceFooterRowViewModel taxReduceFooterRow = new ReduceFooterRowViewModel();
                        taxReduceFooterRow = this.CreateChild<ReduceFooterRowViewModel>();
                        taxReduceFooterRow.TableLayout = this.TableLayout;
                        taxReduceFooterRow.TableRowLayout = this.TableItemRowLayout.TableRowLayout;
                        taxReduceFooterRow.BackgroundStripe = this.TableItemRowLayout.BackgroundStripe;
                        // If either row could not be produced, no further per-rate rows are built.
                        if (reduceFooterRow == null || taxReduceFooterRow == null)
                        {
                            break;
                        }

                        reduceFooterRow.Data = this.ParentContent;
                        reduceFooterRow.ParentContent = ParentContent;
                        // RowIndex is advanced only for rows that will actually be added, so
                        // indices stay consecutive.
                        if (isMakePrice)
                        {
                            reduceFooterRow.RowIndex = rowIndex++;
                        }

                        taxReduceFooterRow.Data = this.ParentContent;
                        taxReduceFooterRow.ParentContent = ParentContent;
                        if (isMakeTax)
                        {
                            taxReduceFooterRow.RowIndex = rowIndex++;
                        }

                        reduceFooterRow.Text = priceText;
                        taxReduceFooterRow.Text = taxText;

                        // Each rate maps to a pair of footer types, one for the amount row and one
                        // for the tax row. A 0% rate sets only the amount row's type.
                        if (taxRate == 10)
                        {
                            reduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate3;
                            taxReduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate3Text;
                        }
                        else if (taxRate == 8 && reductionType == 1)
                        {
                            reduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate2a;
                            taxReduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate2aText;
                        }
                        else if (taxRate == 8 && reductionType == 0)
                        {
                            reduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate2;
                            taxReduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate2Text;
                        }
                        else if (taxRate == 5)
                        {
                            reduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate1;
                            taxReduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate1Text;
                        }
                        else if (taxRate == 0)
                        {
                            reduceFooterRow.ItemFooterType = ItemFooterType.ConsumptionTaxRate0;
                        }

                        // Cells are created for every section and column. Each cell object goes
                        // into both rows' collections, while its Parent and Row point to the
                        // amount row.
                        for (int sec = 0; sec < reduceFooterRow.TableRowLayout.SectionCount; sec++)
                        {
                            for (int colType = 0; colType < this.TableItemRowLayout.TableLayout.ColumnCount; colType++)
                            {
                                TableCellViewModel cell = new TableCellViewModel();
                                InitializeRowChild(reduceFooterRow, cell);
                                cell.Column = TableColumns[colType];
                                cell.SectionIndex = sec;
                                cell.IsInFooter = false;
                                reduceFooterRow.TableCells.Add(cell);
                                taxReduceFooterRow.TableCells.Add(cell);
                            }
                        }
                        // Only the tax row is added when the amount line was skipped, and only the
                        // amount row when no tax row is wanted. Otherwise both are added, amount
                        // first.
                        if (!isMakePrice)
                        {
                            rows.Add(taxReduceFooterRow);
                        }
                        else if (!isMakeTax)
                        {
                            rows.Add(reduceFooterRow);
                        }
                        else
                        {
                            rows.Add(reduceFooterRow);
                            rows.Add(taxReduceFooterRow);
                        }
                    }
                }
            }

            // Pads the page with pooled empty rows until RowCount is reached. If the appended tax
            // rows already push the list past RowCount, nothing is padded, and UpdateRows trims
            // the surplus.
            IEnumerator<TableItemRowViewModel> emptyEnumerator = EmptyRows.GetEnumerator();
            while (rows.Count < TableLayout.RowCount)
            {
                emptyEnumerator.MoveNext();
                TableItemRowViewModel row = emptyEnumerator.Current;
                row.ParentContent = ParentContent;
                row.RowIndex = rowIndex++;
                rows.Add(row);
            }
            // The finished list, with data rows, footers, per-rate rows and padding in that order,
            // is reconciled into DisplayFormItems.
            UpdateRows(rows);
        }
        /// <summary>
        /// ヘッダーフッターと明細行を含んだ数を取得
        /// </summary>
        /// <returns>ヘッダーフッターと明細行を含んだ数</returns>
        private IEnumerable<object> GetUsedRowCount()
        {
            // Returns the sequence of used rows, not a number; callers count it with Count(). It
            // returns null when the parent content is not a FormViewModel.
            FormViewModel form = this.ParentContent as FormViewModel;
            if (form == null)
            {
                return null;
            }

            // 「なし」以外
            var normalRow = form.FormItems.Where(r => r.ItemType != ItemType.Unspecified);

            // Footer rows are filtered by type. Every footer type not handled by the cases below
            // is always included.
            var footerRow = this.TableItemFooterRows.Where(r =>
            {
                switch (r.ItemFooterType)
                {
                    case ItemFooterType.TotalTax:
                        // The TotalTax footer is shown only when the form's GensenZeigakuType is
                        // not Non.
                        return ((DataEditor.FormViewModel)this.ParentContent).GensenZeigakuType.Value != GensenZeigakuType.Non;
                    case ItemFooterType.ConsumptionTax:
                        // On DeliveryInvoice forms the ConsumptionTax footer is hidden when the
                        // founder's PrintByTaxRate_DeliveryInvoice flag is set. It is also hidden
                        // when any item has ItemType BillTax or 小計.
                        if (form.Layout.FormType == FormType.DeliveryInvoice && this.Founder.PrintByTaxRate_DeliveryInvoice)
                        {
                            return false;
                        }
                        else if (form.Layout.FormType == FormType.DeliveryInvoice)
                        {
                            int CountSp = form.FormItems.Count(f => f.ItemType == ItemType.BillTax || f.ItemType == ItemType.小計);
                            if (CountSp != 0)
                            {
                                return false;
                            }
                        }
                        // In all other cases the parent content's consumption-tax visibility
                        // decides.
                        return this.ParentContent.IsConsumptionTaxVisible;
                    case ItemFooterType.TotalWdTax:
                        // The TotalWdTax footer follows the same DeliveryInvoice rules as
                        // ConsumptionTax.
                        if (form.Layout.FormType == FormType.DeliveryInvoice && this.Founder.PrintByTaxRate_DeliveryInvoice)
                        {
                            return false;
                        }
                        else if (form.Layout.FormType == FormType.DeliveryInvoice)
                        {
                            int CountSp = form.FormItems.Count(f => f.ItemType == ItemType.BillTax || f.ItemType == ItemType.小計);
                            if (CountSp != 0)
                            {
                                return false;
                            }
                        }
                        // Otherwise the total-without-tax visibility flag decides.
                        return this.ParentContent.IsTotalWithoutTaxVisible;
                    default:
                        return true;
                }
            });

            // Union keeps data items first and then footer rows, dropping duplicates by default
            // equality.
            return normalRow.Cast<object>().Union(footerRow.Cast<object>());
        }

        /// <summary>
        /// コントロールをこのインスタンスを使用するLayoutDataから削除
        /// </summary>
        /// <param name="controls">削除するコントロール</param>
        private void DeleteControl(IEnumerable<IInputtable> controls)
        {
            // A null sequence is a no-op, and no layout update happens.
            if ((controls == null))
            {
                return;
            }
            foreach (IInputtable control in controls)
            {
                // Each control is looked for in the header, footer and item layout cells. Header
                // and footer cells get a fresh label, while item layout cells are replaced by an
                // empty cell.
                FindControlFromCellsThenDelete(control, this.TableHeaderRow.TableCells, true);
                FindControlFromCellsThenDelete(control, this.TableFooterRow.TableCells, true);
                FindControlFromCellsThenDelete(control, this.TableItemRowLayout.TableCells, false); // 明細のセルは直接コントロール消さない
            }

            // A single layout update runs after all controls are processed.
            this.UpdateLayout(true);
        }

        /// <summary>
        /// Handles only the first cell whose InputControl is the given control. Interfaces cannot
        /// overload ==, so the match is by reference.
        /// </summary>
        private void FindControlFromCellsThenDelete(IInputtable control, ObservableCollection<TableCellViewModel> cells, bool isCreateNewLabel)
        {
            TableCellViewModel cell = cells.Where(c => c.InputControl == control).AsEnumerable().FirstOrDefault();
            if (cell != null)
            {
                // NOTE:明細行はLayoutControlを設定しない
                if (isCreateNewLabel)
                {
                    // In header and footer rows the cell object is kept, and SetNewLabel gives it
                    // new content.
                    cell.SetNewLabel();
                }
                else
                {
                    // In the item layout the old cell is swapped for a new one: it is linked to
                    // the same row and InitializeFrom is called with the old cell.
                    TableCellViewModel newCell = new TableCellViewModel();
                    this.InitializeRowChild(cell.Row, newCell);
                    newCell.InitializeFrom(cell);
                    // The replacement is appended at the end of the collection. Cells are found by
                    // Column and SectionIndex, not by position.
                    cells.Remove(cell);
                    cells.Add(newCell);
                }
            }
        }

        /// <summary>
        /// 指定した税率の金額行と消費税額行の表記を作成する
        /// </summary>
        /// <param name="taxRate">消費税率</param>
        /// <param name="reductionType">軽減税率区分</param>
        /// <param name="taxCounting">消費税計算方法</param>
        /// <param name="priceText">入力する表記値段</param>
        /// <param name="taxText">入力する表記消費税額</param>
        private void MakeReduceFooterPriceText(decimal taxRate, decimal reductionType, TaxCounting taxCounting, out string priceText, out string taxText)
        {
            // A 0% rate gets a fixed non-taxable caption and an empty tax caption, and returns
            // early.
            string reductionCondition = string.Empty;
            if (taxRate == 0)
            {
                priceText = "【非課税額】";
                taxText = string.Empty;
                return;
            }
            // reductionType 0 means the regular taxable caption; any other value selects the
            // reduced-rate caption.
            if (reductionType == 0)
            {
                reductionCondition = "課税";
            }
            else
            {
                reductionCondition = "課税(軽)";
            }
            string calculateMode = "";
            string taxLabel = string.Empty;
            // Included mode labels the amount as tax-included and adds an included-tax caption.
            // Excluded mode labels it tax-excluded with a tax caption. DontAlwaysFractionCalculate
            // is tax-excluded with no tax caption.
            if (taxCounting == TaxCounting.TaxIncluded)
            {
                calculateMode = "税込額";
                taxLabel = "【内消費税額】";
            }
            else if (taxCounting == TaxCounting.TaxExcluded ||
                     taxCounting == TaxCounting.DontAlwaysFractionCalculate)
            {
                calculateMode = "税抜額";
                taxLabel = taxCounting == TaxCounting.TaxExcluded ? "【消費税額】" : string.Empty;
            }

            // The format "#0.0##" keeps one to three decimals, and {1,4} right-aligns the result
            // in four characters. So 10 becomes "10.0", 8 becomes " 8.0", and 8.25 stays "8.25".
            priceText = string.Format("【{0}{1,4}% {2}】", reductionCondition, taxRate.ToString("#0.0##"), calculateMode);
            // For counting modes other than the three handled above, both the mode text and the
            // tax caption stay empty.
            taxText = taxLabel;
        }

        /// <summary>
        /// 税率別行のうち、このページで飛ばす行数を取得する。
        /// </summary>
        /// <param name="tallyTaxRate">税率別集計</param>
        /// <returns>飛ばす行数。このページに表示しない場合は-1</returns>
        private int IsSkipConsumptionByTaxRateLine(IEnumerable<TallyTaxRate> tallyTaxRate)
        {
            // GetUsedRowCount is re-evaluated on every comparison below, so each check counts the
            // current rows again.
            FormViewModel form = this.ParentContent as FormViewModel;
            // If the count GetUseRowCount gives for the next page is at most the number of used
            // rows, the result is 0.
            if (form.TableRowCount.GetUseRowCount(this.PageIndex + 1) <= GetUsedRowCount().Count())
            {
                return 0;
            }
            if (GetUsedRowCount().Count() - form.TableRowCount.GetUseRowCount(this.PageIndex + 1) >= 0)
            {
                return -1;
            }
            // If the used rows reach this page's GetUseRowCount value, nothing is skipped.
            if (GetUsedRowCount().Count() - form.TableRowCount.GetUseRowCount(this.PageIndex) >= 0)
            {
                return 0;
            }
            // Otherwise the result is the positive gap. For example, with GetUseRowCount 30 for
            // this page and 40 for the next, and 26 used rows, the result is 30 - 26 = 4.
            return form.TableRowCount.GetUseRowCount(this.PageIndex) - GetUsedRowCount().Count();
        }

    }
}
