/*
 * Hosts an editor table in a templated control and keeps its border, column header, row header and
 * body in step with a TableViewModel. Size data flows two ways: the control's actual width and
 * height are pushed into the view model taken from DataContext, while layout-update and resize
 * events trigger SetBorderSize and per-part DisplayReflesh calls on template parts found by name
 * in the visual tree. SetBorderSize makes the summed column widths and the width of the first
 * footer section equal, growing or shrinking columns or footer cells, and then sizes the border.
 * Deletions from the layout canvas go through the view model's DeleteControlCommand between begin
 * and end record-changes commands. The Unloaded handler detaches every subscription and clears
 * bindings, content and data contexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.Media;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    /// <summary>
    /// EditorTableControl.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public sealed partial class EditorTableControl : UserControl, IChildRemoveableContainer
    {
        #region 依存関係プロパティ

        /// <summary>
        /// テーブル情報を取得、設定する
        /// </summary>
        public TableViewModel TableInfo
        {
            get { return (TableViewModel)GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        /// <summary>
        /// Registered with a null default; every change runs the static OnTableInfoChanged
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty =
            DependencyProperty.Register("TableInfo", typeof(TableViewModel), typeof(EditorTableControl),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTableInfoChanged)));

        #endregion 依存関係プロパティ

        #region TableInfoChanged

        /// <summary>
        /// Bubbling routed event raised after each TableInfo change, so ancestors can react to a
        /// new table without a direct reference to this control.
        /// </summary>
        public static readonly RoutedEvent TableInfoChangedEvent =
            EventManager.RegisterRoutedEvent(
                "TableInfoChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<TableViewModel>),
                typeof(EditorTableControl));

        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableControl control = (EditorTableControl)sender;
            // The redraw is skipped until the control is loaded, because the border and template
            // parts are looked up in the visual tree; the event below is raised either way.
            if (control.IsLoaded)
            {
                control.DisplayReflesh();
            }

            // Old and new values come straight from the property change, so a reset to null, as in
            // the Unloaded handler, is reported with a null new value.
            RoutedPropertyChangedEventArgs<TableViewModel> tempargs =
                new RoutedPropertyChangedEventArgs<TableViewModel>((TableViewModel)args.OldValue, (TableViewModel)args.NewValue,
                    TableInfoChangedEvent);

            control.OnTableInfoChanged(tempargs);
        }

        public event RoutedPropertyChangedEventHandler<TableViewModel> TableInfoChanged
        {
            add { AddHandler(TableInfoChangedEvent, value); }
            remove { RemoveHandler(TableInfoChangedEvent, value); }
        }

        private void OnTableInfoChanged(RoutedPropertyChangedEventArgs<TableViewModel> args)
        {
            RaiseEvent(args);
        }

        #endregion TableInfoChanged

        public EditorTableControl()
        {
            InitializeComponent();

            Loaded += EditorTableControl_Loaded;
            Unloaded += EditorTableControl_Unloaded;

            // Hooks ActualWidth and ActualHeight through DependencyPropertyDescriptor; the
            // Unloaded handler removes these same handlers, which matters because AddValueChanged
            // keeps a reference to this control.
            HandleActualSizeChange();
        }

        private void HandleActualSizeChange()
        {
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, this.GetType());
            dpd.AddValueChanged(this, OnActualWidthChanged);

            dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ActualHeightProperty, this.GetType());
            dpd.AddValueChanged(this, OnActualHeightChanged);
        }

        #region 画面制御

        private void OnActualWidthChanged(object sender, EventArgs args)
        {
            // Reads the view model from DataContext, not from TableInfo; when DataContext holds no
            // TableViewModel, the new width is not passed on.
            var tableVm = this.DataContext as TableViewModel;
            if (tableVm == null) { return; }

            tableVm.Width = ActualWidth;
        }

        private void OnActualHeightChanged(object sender, EventArgs args)
        {
            var tableVm = this.DataContext as TableViewModel;
            if (tableVm == null) { return; }

            tableVm.Height = ActualHeight;
        }

        /// <summary>
        /// 表示を更新する
        /// </summary>
        public void DisplayReflesh(bool isExpand = false)
        {
            // The border is sized first, which can also change column or footer widths, and only
            // then are the column header, row header and body redrawn; each part is skipped when
            // the template does not contain it.
            SetBorderSize(isExpand);

            var columnHeader = FindControl(CustomerControl, "PART_CustomColumnHeader") as ColumnHeader;
            if (columnHeader != null)
            {
                columnHeader.DisplayReflesh();
            }
            var rowHeader = FindControl(CustomerControl, "PART_CustomRowHeader") as RowHeader;
            if (rowHeader != null)
            {
                rowHeader.DisplayReflesh();
            }

            var table = FindControl(CustomerControl, "PART_CustomTable") as EditorTablePanel;
            if (table != null)
            {
                table.DisplayReflesh();
            }
        }

        #endregion 画面制御

        #region イベントハンドラ

        /// <summary>
        /// Expects DataContext to already hold a TableViewModel here; the same instance is read
        /// again on unload to detach the handler.
        /// </summary>
        private void EditorTableControl_Loaded(object sender, RoutedEventArgs e)
        {
            var tableVm = this.DataContext as TableViewModel;
            tableVm.LayoutUpdated += Table_LayoutUpdated;
        }

        private void EditorTableControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var tableVm = this.DataContext as TableViewModel;
            tableVm.LayoutUpdated -= Table_LayoutUpdated;

            // The control also removes its own Loaded and Unloaded handlers, so a later load after
            // an unload does not subscribe again.
            this.Loaded -= EditorTableControl_Loaded;
            this.Unloaded -= EditorTableControl_Unloaded;

            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, this.GetType());
            dpd.RemoveValueChanged(this, OnActualWidthChanged);

            dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ActualHeightProperty, this.GetType());
            dpd.RemoveValueChanged(this, OnActualHeightChanged);

            // Clearing TableInfo raises TableInfoChanged with a null new value.
            TableInfo = null;

            WindowResouceHelper.RemoveChildsBindings(this);
            WindowResouceHelper.RemoveChildren(this);
            this.DataContext = null;

            // Walks up the TemplatedParent chain, clearing Content on each ContentControl and both
            // Content and DataContext on each ContentPresenter; the loop ends at the first parent
            // that is not a FrameworkElement, including null.
            DependencyObject parent = this.TemplatedParent;
            while (parent is FrameworkElement)
            {
                if (parent is ContentControl)
                {
                    (parent as ContentControl).Content = null;
                }
                if (parent is ContentPresenter)
                {
                    (parent as ContentPresenter).Content = null;
                    (parent as ContentPresenter).DataContext = null;
                }
                parent = (parent as FrameworkElement).TemplatedParent;
            }
        }

        private void Table_LayoutUpdated(object sender, EventArgs e)
        {
            // Only ColumnExpandEventArgs carry an expand flag; any other EventArgs, or a false
            // flag, runs SetBorderSize in its shrink mode.
            var isExpand = false;
            var expandEventArgs = e as Common.UIComponents.ColumnExpandEventArgs;
            if (expandEventArgs != null)
            {
                isExpand = expandEventArgs.IsExpand;
            }
            DisplayReflesh(isExpand);
        }

        /// <summary>
        /// A row resize in the header is mirrored into the body: the border is resized and, for a
        /// detail row, the body's grid rows take the new height. PART_CustomTable_RowResized does
        /// the same in the other direction.
        /// </summary>
        private void PART_CustomRowHeader_RowResized(object sender, RoutedEventArgs e)
        {
            // 大きさを変更
            SetBorderSize();

            RowResizedEventArgs eve = e as RowResizedEventArgs;

            // テーブル明細の行の高さ変更
            if (eve.IsDetail)
            {
                var table = FindControl(CustomerControl, "PART_CustomTable") as EditorTablePanel;
                table.SetGridRowHeight(eve.RowHeight);
            }
        }

        private void PART_CustomTable_RowResized(object sender, RoutedEventArgs e)
        {
            // 大きさを変更
            SetBorderSize();

            RowResizedEventArgs eve = e as RowResizedEventArgs;

            // 行ヘッダーの表示更新
            if (eve.IsDetail)
            {
                var rowHeader = FindControl(CustomerControl, "PART_CustomRowHeader") as RowHeader;
                rowHeader.SetGridRowHeight(eve.RowHeight);
            }
        }

        /// <summary>
        /// Column resizes from the header and from the body both end in a shrink-mode
        /// SetBorderSize, followed by a redraw of the body.
        /// </summary>
        private void PART_CustomColumnHeader_ColumnResized(object sender, RoutedEventArgs e)
        {
            // 大きさを変更
            SetBorderSize();

            // テーブルの表示更新
            var table = FindControl(CustomerControl, "PART_CustomTable") as EditorTablePanel;
            table.DisplayReflesh();
        }

        private void PART_CustomTable_ColumnResized(object sender, RoutedEventArgs e)
        {
            // 大きさを変更
            SetBorderSize();

            // テーブルの表示更新
            var table = FindControl(CustomerControl, "PART_CustomTable") as EditorTablePanel;
            table.DisplayReflesh();
        }

        #endregion イベントハンドラ

        private void CustomControl_PreviewContextMenu(object sender, RoutedEventArgs e)
        {
            var canvas = LayoutCanvas.GetCanvasFrom(this);
            // Acts only when exactly one item is selected on the canvas and neither Ctrl nor Shift
            // is held; the inner control then gets focus through both Focus and Keyboard.Focus
            // before the context menu is handled.
            if (canvas.Selection.Count() != 1) { return; }
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None) { return; }

            if (!CustomerControl.IsFocused)
            {
                CustomerControl.Focus();
                Keyboard.Focus(CustomerControl);
            }
        }

        /// <summary>
        /// Makes the table width equal to the width of the first footer section, then gives the
        /// border that width and the summed row heights. Expand mode grows the narrower side to
        /// match the wider one; shrink mode cuts the wider side down to the narrower one and never
        /// takes a column or footer cell below m, which is 0.5.CmToPixcel().
        /// </summary>
        private void SetBorderSize(bool isExpand = false)
        {
            // テーブルの大きさを取得
            // テーブル明細列の幅
            double tWidth = TableInfo.TableColumns.Sum(cell => cell.ColumnWidth);
            // テーブル高さ : ヘッダー + 行サイズ*行数 + フッター
            double tHeight = TableInfo.TableHeaderRow.TableRowLayout.RowHeight +
                TableInfo.TableItemRowLayout.TableRowLayout.RowHeight * TableInfo.TableLayout.RowCount;
            // Height example: a header of 30 and an item row of 20 repeated over 5 rows give 130,
            // and a shown footer of 25 makes it 155.
            if (TableInfo.TableLayout.IsShowFooter)
            {
                tHeight += TableInfo.TableFooterRow.TableRowLayout.RowHeight;
            }

            // Only footer cells in section 0 are counted, so fWidth is the width of one footer
            // section, which can be compared with the column total.
            double fWidth = TableInfo.TableFooterRow.TableCells.Sum(cell => cell.SectionIndex == 0 ? cell.ColumnWidth : 0);

            // 拡大
            if (isExpand)
            {
                // Footer wider: the last column, whose ColumnIndex is the column count minus one,
                // takes the whole difference; columns of 100 and 80 against a footer of 200 widen
                // the last column to 100.
                if (fWidth > tWidth)
                {
                    var lastColumn = TableInfo.TableColumns.SingleOrDefault(col => col.ColumnIndex == (TableInfo.TableColumns.Count - 1));
                    lastColumn.ColumnWidth = lastColumn.ColumnWidth + fWidth - tWidth;
                }
                else
                {
                    // Table wider: maxIndex is the number of footer cells per section minus one,
                    // so 6 cells in 2 sections give 2; every footer cell in that column, in each
                    // section, widens by the difference.
                    var maxIndex = (TableInfo.TableFooterRow.TableCells.Count / TableInfo.TableFooterRow.TableRowLayout.SectionCount) - 1;
                    foreach (var cell in TableInfo.TableFooterRow.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex))
                    {
                        cell.ColumnWidth += tWidth - fWidth;
                    }
                }
                // After either adjustment both widths equal the larger one.
                tWidth = Math.Max(tWidth, fWidth);
            }
            // 縮小
            else
            {
                if (fWidth < tWidth)
                {
                    // Table wider: the surplus is taken from the columns starting at the last one.
                    // A column that can lose all of it and stay above m does so and the loop
                    // stops; otherwise the column drops to m and the rest carries to the next
                    // column on its left. With m set to 20, columns of 100, 80 and 30 against a
                    // footer of 170 give a surplus of 40: the last column falls to 20, leaving 30,
                    // and the middle column absorbs that and ends at 50. If every column reaches
                    // m, the border still takes the footer width.
                    var sa = tWidth - fWidth;
                    foreach (var col in TableInfo.TableColumns.OrderByDescending(col => col.ColumnIndex).ToList())
                    {
                        if (col.ColumnWidth - sa > 0.5.CmToPixcel())
                        {
                            col.ColumnWidth -= sa;
                            break;
                        }

                        sa -= col.ColumnWidth - 0.5.CmToPixcel();
                        col.ColumnWidth = 0.5.CmToPixcel();
                    }
                }
                else
                {
                    // Footer wider or equal: footer cells are walked from the last column. The
                    // first cell met for a column gives up as much of g as it can while staying
                    // above m, and index and sWidth make the following cells of that column in
                    // other sections copy its new width. Once g reaches zero the loop stops at the
                    // next column, so equal widths change nothing.
                    int index = -1;
                    double sWidth = 0;
                    var g = fWidth - tWidth;
                    foreach (var cell in TableInfo.TableFooterRow.TableCells.OrderByDescending(cell => cell.Column.ColumnIndex))
                    {
                        if (index != cell.Column.ColumnIndex)
                        {
                            if (g == 0) { break; }

                            // With m set to 20, g at 45, and footer cells of 50 and 60 in the last
                            // two columns: the 60 cells drop to 20, leaving g at 5, and the 50
                            // cells go to 45.
                            if (cell.ColumnWidth - g > 0.5.CmToPixcel())
                            {
                                cell.ColumnWidth -= g;
                                g = 0;
                            }
                            else
                            {
                                g -= cell.ColumnWidth - 0.5.CmToPixcel();
                                cell.ColumnWidth = 0.5.CmToPixcel();
                            }
                            sWidth = cell.ColumnWidth;
                            index = cell.Column.ColumnIndex;
                        }
                        else
                        {
                            cell.ColumnWidth = sWidth;
                        }
                    }
                }
                // Both widths now equal the smaller one, and that value becomes the border width.
                tWidth = Math.Min(tWidth, fWidth);
            }

            // コントロールの大きさを設定
            var border = FindControl(CustomerControl, "PART_CustomRichBorder") as RichBorder;
            border.Width = tWidth;
            border.Height = tHeight;
        }

        /// <summary>
        /// 指定した要素を検索し、該当する要素を取得する
        /// </summary>
        private static FrameworkElement FindControl(DependencyObject item, string ctlName)
        {
            // 視覚ツリー内の子要素数を取得
            int count = VisualTreeHelper.GetChildrenCount(item);
            // 子要素を順に評価
            for (int i = 0; i < count; ++i)
            {
                // Depth-first search: each child is tested by Name before its own subtree is
                // searched, so the first match in that order wins, and null comes back when
                // nothing matches.
                var child = VisualTreeHelper.GetChild(item, i) as FrameworkElement;
                // 子要素の名前が指定された場合
                if (child.Name == ctlName)
                {
                    // 探し出したと結果を返す
                    return child;
                }
                // 指定された要素までツリーを降りて探す
                child = FindControl(VisualTreeHelper.GetChild(item, i), ctlName);
                if (child != null)
                {
                    // 見つかった場合
                    return child;
                }
            }

            return null;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // デフォルトの動作を抑制する
            base.OnMouseDown(e);
            // Marking the event handled after the base handling stops MouseDown from bubbling on
            // to ancestors of this control.
            e.Handled = true;
        }

        #region IChildRemoveableContainer メンバー

        /// <summary>
        /// A selected item is first deselected on its canvas, then its content is deleted as an
        /// IInputtable through the view model.
        /// </summary>
        public void Remove(LayoutItem item)
        {
            if (item.IsSelected)
            {
                var c = LayoutCanvas.GetCanvasFrom(this);
                if (c != null)
                {
                    c.Deselect(item);
                }
            }

            var control = item.Content as IInputtable;
            DeleteControl(new[] { control });
        }

        /// <summary>
        /// Collects the content of every item and deletes it all in one DeleteControl call, so the
        /// whole batch is recorded between a single begin/end pair.
        /// </summary>
        public void Remove(IEnumerable<LayoutItem> items)
        {
            var controls = new List<IInputtable>();
            foreach (var item in items)
            {
                if (item.IsSelected)
                {
                    var c = LayoutCanvas.GetCanvasFrom(this);
                    if (c != null)
                    {
                        c.Deselect(item);
                    }
                }

                controls.Add(item.Content as IInputtable);
            }

            DeleteControl(controls);
        }

        #endregion IChildRemoveableContainer メンバー

        private IEnumerable<LayoutItem> GetChildLayoutItems()
        {
            var items = new List<LayoutItem>();
            GetChildLayoutItemsLogic(this, items);
            return items;
        }

        /// <summary>
        /// Collects LayoutItems in visual-tree order but does not descend into a LayoutItem once
        /// found, so items nested inside another LayoutItem are not returned.
        /// </summary>
        private void GetChildLayoutItemsLogic(DependencyObject target, List<LayoutItem> items)
        {
            if (target is LayoutItem)
            {
                items.Add(target as LayoutItem);
                return;
            }

            var childCount = VisualTreeHelper.GetChildrenCount(target);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(target, i);
                GetChildLayoutItemsLogic(child, items);
            }
        }

        /// <summary>
        /// コントロールを削除する
        /// </summary>
        private void DeleteControl(IEnumerable<IInputtable> controls)
        {
            if (controls == null) { return; }

            var tableViewModel = this.DataContext as TableViewModel;
            if (tableViewModel == null) { return; }

            // The begin and end record-changes commands bracket the delete, so the whole set of
            // removals is recorded as one change.
            LayoutCanvas.GetCanvasFrom(this).ExecuteBeginRecordChangesCommand();
            tableViewModel.DeleteControlCommand.Execute(controls);
            LayoutCanvas.GetCanvasFrom(this).ExecuteEndRecordChangesCommand();
        }

        #region delete selected

        private void RaiseUpdateRequest()
        {
            // Raises EditorTableRow.UpdateRequestEvent from this control, carried in
            // EditorTableUpdateRequestEventArgs.
            var args = new EditorTableUpdateRequestEventArgs(EditorTableRow.UpdateRequestEvent);
            RaiseEvent(args);
        }

        private void DeleteSelectedItems()
        {
            LayoutCanvas.GetCanvasFrom(this).ExecuteBeginRecordChangesCommand();
            // ToList takes a snapshot of the selection before deleting, because Selection walks
            // the live visual tree and each Delete can change it.
            foreach (var item in Selection.ToList())
            {
                item.Delete();
            }
            LayoutCanvas.GetCanvasFrom(this).ExecuteEndRecordChangesCommand();
        }

        private IEnumerable<LayoutItem> Selection
        {
            get
            {
                // The filter is evaluated lazily, so each enumeration walks the visual tree again
                // and reflects the selection at that moment.
                var items = GetChildLayoutItems().Where(item => item.IsSelected);
                return items;
            }
        }
        #endregion delete selected
    }
}
