/*
 * Builds one DetailsTableRow per table row, in the order header, each item row, then the footer
 * when it is shown. The rows are rebuilt from scratch when the table, item rows, layout flag or
 * template selector change, when the item collection changes, and once after loading. A single
 * current cell is tracked by its row index, its element and a marked flag. Clicks and the keyboard
 * move methods share this cell. SelectCell always clears the previous mark first, so at most one
 * cell is editing and adorned at a time. A rebuild drops the selection and both adorners.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// 詳細部テーブルの項目部分。見出し行、明細行、フッター行を縦に並べ、セルの選択と移動を行います。
    /// RowControls の添字が項目の行番号です（0:見出し行、1～:明細行、最後:フッター行（表示時））。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class DetailsTablePanel : StackPanel
    {
        #region TableInfo

        /// <summary>
        /// Changing the table reaches OnTableChanged, which rebuilds every row.
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty = DependencyProperty.Register(
                "TableInfo", typeof(TableViewModel), typeof(DetailsTablePanel), new FrameworkPropertyMetadata(null, OnTableChanged));

        /// <summary>
        /// テーブル情報
        /// </summary>
        public TableViewModel TableInfo
        {
            get { return (TableViewModel)GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        #endregion

        #region ItemRows

        public static readonly DependencyProperty ItemRowsProperty = DependencyProperty.Register(
                "ItemRows", typeof(ObservableCollection<TableItemRowViewModel>), typeof(DetailsTablePanel), new FrameworkPropertyMetadata(null, OnItemRowsChanged));

        /// <summary>
        /// 明細行
        /// </summary>
        public ObservableCollection<TableItemRowViewModel> ItemRows
        {
            get { return (ObservableCollection<TableItemRowViewModel>)GetValue(ItemRowsProperty); }
            set { SetValue(ItemRowsProperty, value); }
        }

        /// <summary>
        /// The handler moves from the old collection to the new one, so only the bound collection
        /// can trigger rebuilds; a handler left on the old collection would keep rebuilding this
        /// panel from rows it no longer shows.
        /// </summary>
        private static void OnItemRowsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var panel = (DetailsTablePanel)sender;
            var oldRows = args.OldValue as ObservableCollection<TableItemRowViewModel>;
            if (oldRows != null)
            {
                oldRows.CollectionChanged -= panel.ItemRows_CollectionChanged;
            }
            var newRows = args.NewValue as ObservableCollection<TableItemRowViewModel>;
            if (newRows != null)
            {
                newRows.CollectionChanged += panel.ItemRows_CollectionChanged;
            }
            panel.DisplayReflesh();
        }

        private void ItemRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change (add, remove, move, reset) rebuilds all rows, which also drops
            // the current cell selection.
            DisplayReflesh();
        }

        #endregion

        #region IsFullLayout

        /// <summary>
        /// Only a change of this flag is acted on here, and it triggers a full rebuild like the
        /// other table properties.
        /// </summary>
        public static readonly DependencyProperty IsFullLayoutProperty = DependencyProperty.Register(
                "IsFullLayout", typeof(bool), typeof(DetailsTablePanel), new FrameworkPropertyMetadata(true, OnTableChanged));

        /// <summary>
        /// 全体レイアウトで表示するか
        /// </summary>
        public bool IsFullLayout
        {
            get { return (bool)GetValue(IsFullLayoutProperty); }
            set { SetValue(IsFullLayoutProperty, value); }
        }

        #endregion

        #region CellTemplateSelector

        public static readonly DependencyProperty CellTemplateSelectorProperty = DependencyProperty.Register(
                "CellTemplateSelector", typeof(DataTemplateSelector), typeof(DetailsTablePanel), new FrameworkPropertyMetadata(null, OnTableChanged));

        /// <summary>
        /// セルの入力コントロールのテンプレート選択
        /// </summary>
        public DataTemplateSelector CellTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); }
            set { SetValue(CellTemplateSelectorProperty, value); }
        }

        #endregion

        private static void OnTableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((DetailsTablePanel)sender).DisplayReflesh();
        }

        #region RowSelected

        /// <summary>
        /// The event bubbles, so ancestors of the panel can handle row selection without a direct
        /// reference to it.
        /// </summary>
        public static readonly RoutedEvent RowSelectedEvent = EventManager.RegisterRoutedEvent(
                "RowSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DetailsTablePanel));

        /// <summary>
        /// セルがクリックで選択されたときに発生します（RowPointEventArgs）。
        /// </summary>
        public event RoutedEventHandler RowSelected
        {
            add { AddHandler(RowSelectedEvent, value); }
            remove { RemoveHandler(RowSelectedEvent, value); }
        }

        #endregion

        /// <summary>
        /// 行コントロール
        /// </summary>
        private readonly List<DetailsTableRow> rowControls = new List<DetailsTableRow>();

        /// <summary>
        /// 枠線
        /// </summary>
        private EditLineAdorner lineAdorner;

        /// <summary>
        /// 現在のセル（行番号とセルの表示要素）
        /// </summary>
        private int currentRowIndex = -1;
        /// <summary>
        /// ClearSelectCell only resets isCurrentCellMarked and keeps this element and
        /// currentRowIndex, which lets ResetCurrentCell reselect it later; a null element and an
        /// index of -1 mean there is no current cell.
        /// </summary>
        private FrameworkElement currentCell;

        /// <summary>
        /// 現在のセルが選択表示されているか
        /// </summary>
        private bool isCurrentCellMarked;

        /// <summary>
        /// 選択セル枠
        /// </summary>
        private SelectCellAdorner cellAdorner;

        /// <summary>
        /// DetailsTablePanelクラスの新しいインスタンスを初期化します。
        /// </summary>
        public DetailsTablePanel()
        {
            Orientation = Orientation.Vertical;
            // The transparent brush makes the whole panel hit-testable, including gaps between
            // cells.
            Background = Brushes.Transparent;
            // DetailsTableControl hides the item table when it is loaded; the rows are built after
            // the load has finished and the table is shown again.
            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(DisplayReflesh), System.Windows.Threading.DispatcherPriority.Loaded);
            // The line adorner lives in the adorner layer outside this panel, so it is taken out
            // when the panel unloads.
            Unloaded += (s, e) => RemoveLineAdorner();
        }

        /// <summary>
        /// 行コントロール（添字が項目の行番号）
        /// </summary>
        public List<DetailsTableRow> RowControls
        {
            get { return rowControls; }
        }

        /// <summary>
        /// 見出し行のコントロール
        /// </summary>
        public FrameworkElement CustomHeaderControl
        {
            // Row 0 is always the header once any row exists.
            get { return rowControls.Count > 0 ? rowControls[0] : null; }
        }

        /// <summary>
        /// フッター行のコントロール（フッター非表示の場合はnull）
        /// </summary>
        public FrameworkElement CustomFooterControl
        {
            get
            {
                // The footer is the last row only when it is shown and at least the header is also
                // present; with a footer and no item rows there are two controls and the footer is
                // at index 1.
                if (TableInfo == null || !TableInfo.TableLayout.IsShowFooter || rowControls.Count < 2)
                {
                    return null;
                }
                return rowControls[rowControls.Count - 1];
            }
        }

        #region 表示

        /// <summary>
        /// 行を作り直します。
        /// </summary>
        public void DisplayReflesh()
        {
            // This must run before currentRowIndex and currentCell are reset, because
            // ClearSelectCell compares the index and uses the element to end editing and remove
            // the cell adorner.
            ClearSelectCell(currentRowIndex);
            currentRowIndex = -1;
            currentCell = null;

            RemoveLineAdorner();
            // Handlers are detached so that discarded row controls no longer call back into this
            // panel.
            rowControls.ForEach(row => row.PreviewMouseLeftButtonDown -= Row_PreviewMouseLeftButtonDown);
            rowControls.Clear();
            Children.Clear();

            // Without a load, a table or item rows, the panel is left empty, and Visibility is not
            // touched.
            if (!IsLoaded || TableInfo == null || ItemRows == null)
            {
                return;
            }

            // Insertion order fixes the row numbers: with 3 item rows and a footer the header is
            // 0, the items are 1 to 3 and the footer is 4.
            AddRow(TableInfo.TableHeaderRow);
            foreach (var itemRow in ItemRows)
            {
                AddRow(itemRow);
            }
            if (TableInfo.TableLayout.IsShowFooter)
            {
                AddRow(TableInfo.TableFooterRow);
            }

            // Without an adorner layer above the panel, no line adorner is created and the rows
            // still show.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                lineAdorner = new EditLineAdorner(this, TableInfo);
                layer.Add(lineAdorner);
            }
            // The panel is made visible only after a complete build.
            Visibility = Visibility.Visible;
        }

        private void AddRow(TableRowViewModel row)
        {
            // The row number passed is the count before adding, which is exactly the index the row
            // takes in rowControls.
            var rowControl = new DetailsTableRow(row, rowControls.Count, CellTemplateSelector);
            rowControl.PreviewMouseLeftButtonDown += Row_PreviewMouseLeftButtonDown;
            rowControls.Add(rowControl);
            Children.Add(rowControl);
        }

        private void RemoveLineAdorner()
        {
            if (lineAdorner == null)
            {
                return;
            }
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                layer.Remove(lineAdorner);
            }
            lineAdorner = null;
        }

        private void Row_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var row = (DetailsTableRow)sender;
            // The clicked cell is found by IsMouseOver during the preview; if there is none or it
            // cannot be selected, the click passes on untouched and no RowSelected is raised.
            var cellElement = row.Cells.FirstOrDefault(cell => cell.IsMouseOver);
            if (cellElement == null || !CanSelect(cellElement))
            {
                return;
            }

            // Clicking the cell that is already marked skips SelectCell, so its template and
            // adorner are not rebuilt; RowSelected is still raised.
            if (!(currentCell == cellElement && isCurrentCellMarked))
            {
                SelectCell(row.RowIndex, cellElement);
            }

            RaiseEvent(new RowPointEventArgs(RowSelectedEvent, this)
            {
                RowIndex = row.RowIndex,
                ColumnIndex = DetailsTableRow.ColumnIndexOf(CellOf(cellElement)),
            });
        }

        #endregion

        #region セルの選択

        /// <summary>
        /// 指定した行のセル選択表示を解除します。
        /// </summary>
        /// <param name="rowIndex">行番号</param>
        public void ClearSelectCell(int rowIndex)
        {
            // This acts only when the marked cell is on the given row, so calls for other rows do
            // nothing.
            if (!isCurrentCellMarked || currentRowIndex != rowIndex)
            {
                return;
            }

            RemoveCellAdorner();
            var cell = CellOf(currentCell);
            if (cell != null)
            {
                // Editing ends before the template refresh, the reverse of the order used in
                // SelectCell.
                cell.IsEditing = false;
                DetailsTableRow.RefreshCellTemplate(currentCell);
            }
            isCurrentCellMarked = false;
        }

        /// <summary>
        /// 現在のセルを選択し直します。
        /// </summary>
        public void ResetCurrentCell()
        {
            // The remembered element must still belong to a current row control; after a rebuild
            // it is null, so nothing is reselected.
            if (currentCell == null || !rowControls.Any(row => row.Cells.Contains(currentCell)))
            {
                return;
            }
            SelectCell(currentRowIndex, currentCell);
        }

        /// <summary>
        /// 指定した行のセルが選択されているか
        /// </summary>
        /// <param name="rowIndex">行番号</param>
        public bool IsCellSelected(int rowIndex)
        {
            return isCurrentCellMarked && currentRowIndex == rowIndex;
        }

        /// <summary>
        /// 行内の次のセルへ移動します。
        /// </summary>
        public bool MoveCellToNext()
        {
            // The selectable cells are recomputed from the current row on every call; an index of
            // -1 covers both no current cell and a cell that is no longer selectable. There is no
            // wrapping: with 3 cells and index 2 the result is false.
            var cells = SelectableCells(currentRowIndex);
            var index = cells.IndexOf(currentCell);
            if (index < 0 || index + 1 >= cells.Count)
            {
                return false;
            }
            return SelectCell(currentRowIndex, cells[index + 1]);
        }

        /// <summary>
        /// 行内の前のセルへ移動します。
        /// </summary>
        public bool MoveCellToPrevious()
        {
            var cells = SelectableCells(currentRowIndex);
            var index = cells.IndexOf(currentCell);
            // Index 0, the first cell, and -1, not found, both return false.
            if (index <= 0)
            {
                return false;
            }
            return SelectCell(currentRowIndex, cells[index - 1]);
        }

        /// <summary>
        /// 同じセクションの左のセルへ移動します。
        /// </summary>
        public bool MoveCellToLeft()
        {
            var current = CellOf(currentCell);
            if (current == null)
            {
                return false;
            }
            // Left takes the last same-section cell with a smaller column in Cells order, and
            // Right takes the first with a larger column, so each picks the neighbour nearest in
            // that order.
            var target = SelectableCells(currentRowIndex)
                    .Where(cell => CellOf(cell).SectionIndex == current.SectionIndex
                            && DetailsTableRow.ColumnIndexOf(CellOf(cell)) < DetailsTableRow.ColumnIndexOf(current))
                    .LastOrDefault();
            // CellOf inside the filters never returns null because SelectableCells only keeps
            // cells that pass CanSelect.
            return target != null && SelectCell(currentRowIndex, target);
        }

        /// <summary>
        /// 同じセクションの右のセルへ移動します。
        /// </summary>
        public bool MoveCellToRight()
        {
            var current = CellOf(currentCell);
            if (current == null)
            {
                return false;
            }
            var target = SelectableCells(currentRowIndex)
                    .FirstOrDefault(cell => CellOf(cell).SectionIndex == current.SectionIndex
                            && DetailsTableRow.ColumnIndexOf(CellOf(cell)) > DetailsTableRow.ColumnIndexOf(current));
            return target != null && SelectCell(currentRowIndex, target);
        }

        /// <summary>
        /// 同じ列の上のセクションのセルへ移動します。
        /// </summary>
        public bool MoveCellToUp()
        {
            var current = CellOf(currentCell);
            if (current == null)
            {
                return false;
            }
            // Up and Down keep the column and pick the nearest lower or higher section index in
            // Cells order, within the same row control.
            var target = SelectableCells(currentRowIndex)
                    .Where(cell => DetailsTableRow.ColumnIndexOf(CellOf(cell)) == DetailsTableRow.ColumnIndexOf(current)
                            && CellOf(cell).SectionIndex < current.SectionIndex)
                    .LastOrDefault();
            return target != null && SelectCell(currentRowIndex, target);
        }

        /// <summary>
        /// 同じ列の下のセクションのセルへ移動します。
        /// </summary>
        public bool MoveCellToDown()
        {
            var current = CellOf(currentCell);
            if (current == null)
            {
                return false;
            }
            var target = SelectableCells(currentRowIndex)
                    .FirstOrDefault(cell => DetailsTableRow.ColumnIndexOf(CellOf(cell)) == DetailsTableRow.ColumnIndexOf(current)
                            && CellOf(cell).SectionIndex > current.SectionIndex);
            return target != null && SelectCell(currentRowIndex, target);
        }

        /// <summary>
        /// 指定した行の最初のセルを選択します。
        /// </summary>
        public bool SelectStartCell(int rowIndex)
        {
            // Any row index can be given; one out of range gives an empty list, so the result is
            // false.
            var target = SelectableCells(rowIndex).FirstOrDefault();
            return target != null && SelectCell(rowIndex, target);
        }

        /// <summary>
        /// 指定した行の最後のセルを選択します。
        /// </summary>
        public bool SelectLastCell(int rowIndex)
        {
            var target = SelectableCells(rowIndex).LastOrDefault();
            return target != null && SelectCell(rowIndex, target);
        }

        /// <summary>
        /// 指定した行の指定した列の一番上のセルを選択します。
        /// </summary>
        public bool SelectTopCell(int rowIndex, int columnIndex)
        {
            // Top and Bottom take the first or last selectable cell of the given column in Cells
            // order.
            var target = SelectableCells(rowIndex)
                    .FirstOrDefault(cell => DetailsTableRow.ColumnIndexOf(CellOf(cell)) == columnIndex);
            return target != null && SelectCell(rowIndex, target);
        }

        /// <summary>
        /// 指定した行の指定した列の一番下のセルを選択します。
        /// </summary>
        public bool SelectBottomCell(int rowIndex, int columnIndex)
        {
            var target = SelectableCells(rowIndex)
                    .LastOrDefault(cell => DetailsTableRow.ColumnIndexOf(CellOf(cell)) == columnIndex);
            return target != null && SelectCell(rowIndex, target);
        }

        private static TableCellViewModel CellOf(FrameworkElement cellElement)
        {
            // The cell's view model is taken from the element's DataContext; any other DataContext
            // gives null.
            return cellElement != null ? cellElement.DataContext as TableCellViewModel : null;
        }

        private static bool CanSelect(FrameworkElement cellElement)
        {
            var cell = CellOf(cellElement);
            // A cell is selectable only when it is editable and has an input control.
            return cell != null && cell.IsEditable && cell.InputControl != null;
        }

        private List<FrameworkElement> SelectableCells(int rowIndex)
        {
            // This guard also covers currentRowIndex = -1, so every move method returns false when
            // there is no current cell.
            if (rowIndex < 0 || rowIndex >= rowControls.Count)
            {
                return new List<FrameworkElement>();
            }
            return rowControls[rowIndex].Cells.Where(CanSelect).ToList();
        }

        private bool SelectCell(int rowIndex, FrameworkElement cellElement)
        {
            // The previous mark is cleared on whatever row it is on, which keeps at most one cell
            // marked.
            ClearSelectCell(currentRowIndex);

            currentRowIndex = rowIndex;
            currentCell = cellElement;
            isCurrentCellMarked = true;

            var cell = CellOf(cellElement);
            // The cell is not null here because every caller passes an element that passed
            // CanSelect.
            cell.IsEditing = true;
            DetailsTableRow.RefreshCellTemplate(cellElement);

            var layer = AdornerLayer.GetAdornerLayer(cellElement);
            if (layer != null)
            {
                cellAdorner = new SelectCellAdorner(cellElement);
                layer.Add(cellAdorner);
            }

            // 入力コントロールが作られてからフォーカスします
            Dispatcher.BeginInvoke(new Action(() => FocusInput(cellElement)), System.Windows.Threading.DispatcherPriority.Input);
            return true;
        }

        private void FocusInput(FrameworkElement cellElement)
        {
            // If the selection moved or was cleared before this ran, the old focus request is
            // dropped.
            if (currentCell != cellElement || !isCurrentCellMarked)
            {
                return;
            }
            var input = FindFocusable(cellElement);
            if (input != null)
            {
                input.Focus();
                Keyboard.Focus(input);
            }
        }

        /// <summary>
        /// This is a depth-first search: each child is tested before its descendants and the
        /// element itself is never tested, so the first visible, enabled and focusable descendant
        /// is returned.
        /// </summary>
        private static IInputElement FindFocusable(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var uiElement = child as UIElement;
                if (uiElement != null && uiElement.Focusable && uiElement.IsVisible && uiElement.IsEnabled)
                {
                    return uiElement;
                }
                var found = FindFocusable(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void RemoveCellAdorner()
        {
            if (cellAdorner == null)
            {
                return;
            }
            // The layer is looked up from the adorned cell because the adorner was added to the
            // cell's layer, not to the panel's.
            var layer = AdornerLayer.GetAdornerLayer(cellAdorner.AdornedElement);
            if (layer != null)
            {
                layer.Remove(cellAdorner);
            }
            // The field is cleared even without a layer, so the same adorner is never removed
            // twice.
            cellAdorner = null;
        }

        #endregion
    }
}
