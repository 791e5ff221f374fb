/*
 * Builds and maintains a WPF grid that shows a table model as stacked row controls for the header,
 * item header, item rows, item footers and an optional footer, separated by border lines and
 * row-resizing splitters. Setting TableInfo, or loading the control, runs DisplayGridInit. That
 * method grows or shrinks the grid's RowDefinitions, rowControlList and splitters so that index i
 * in each refers to the same grid row. It then rebinds every row and redraws the lines. Splitter
 * drags are wrapped in begin and end record-changes commands on the enclosing LayoutCanvas and
 * reported through RowResized. Column resizes coming from a row are reconciled between the table
 * columns and the footer before ColumnResized is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Controls;
using Infragistics.Windows.Controls;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Common.Core;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    /// <summary>
    /// EditorTablePanel.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public sealed partial class EditorTablePanel : UserControl
    {
        #region プロパティ

        /// <summary>
        /// Table model the panel renders. A change runs OnTableInfoChanged, which rebuilds the grid
        /// only once the control is loaded.
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty = DependencyProperty.Register(
            "TableInfo", typeof(TableViewModel), typeof(EditorTablePanel),
            new FrameworkPropertyMetadata(null, OnTableInfoChanged));

        public TableViewModel TableInfo
        {
            get { return (TableViewModel)GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        #endregion

        #region イベント

        #region 依存関係プロパティ

        #region TableInfo

        /// <summary>
        /// Bubbling event raised after every TableInfo change, including the reset to null during
        /// unload, carrying the old and new model.
        /// </summary>
        public static readonly RoutedEvent TableInfoChangedEvent = EventManager.RegisterRoutedEvent(
            "TableInfoChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<TableViewModel>), typeof(EditorTablePanel));

        /// <summary>
        /// Rebuilds only when loaded, because before that the Loaded handler calls DisplayGridInit
        /// itself; the routed event is raised in both cases.
        /// </summary>
        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var thisInstance = (EditorTablePanel)sender;
            if (thisInstance.IsLoaded)
            {
                thisInstance.DisplayGridInit();
            }


            // Old and new values are passed through unchanged, so handlers see null as the new
            // value when the panel unloads.
            var e = new RoutedPropertyChangedEventArgs<TableViewModel>((TableViewModel)args.OldValue, (TableViewModel)args.NewValue
                , TableInfoChangedEvent);
            thisInstance.OnTableInfoChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<TableViewModel> TableInfoChanged
        {

            add { AddHandler(TableInfoChangedEvent, value); }
            remove { RemoveHandler(TableInfoChangedEvent, value); }
        }

        private void OnTableInfoChanged(RoutedPropertyChangedEventArgs<TableViewModel> args)
        {
            this.RaiseEvent(args);
        }

        #endregion

        #endregion

        #region ルーティングイベント用
        /// <summary>
        /// Raised after a column resize from any row has been reconciled with the footer or the
        /// table columns.
        /// </summary>
        public static RoutedEvent ColumnResizedEvent = EventManager.RegisterRoutedEvent("ColumnResized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTablePanel));

        public event RoutedEventHandler ColumnResized
        {
            add { AddHandler(ColumnResizedEvent, value); }
            remove { RemoveHandler(ColumnResizedEvent, value); }
        }

        /// <summary>
        /// TableRowInfo is left null, so handlers learn only that some column widths changed, not
        /// which row started it.
        /// </summary>
        private void RaiseColumnResized()
        {
            ColumnResizedEventArgs eventArgs = new ColumnResizedEventArgs(ColumnResizedEvent);
            eventArgs.TableRowInfo = null;
            RaiseEvent(eventArgs);
        }


        public static RoutedEvent RowResizedEvent = EventManager.RegisterRoutedEvent("RowResized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTablePanel));

        public event RoutedEventHandler RowResized
        {
            add { AddHandler(RowResizedEvent, value); }
            remove { RemoveHandler(RowResizedEvent, value); }
        }

        /// <summary>
        /// Carries the new pixel height and whether it came from an item-row splitter (true, after
        /// all item rows were given that height) or from the header or footer splitter (false).
        /// </summary>
        private void RaiseRowResized(double height, bool isDetail)
        {
            RowResizedEventArgs eventArgs = new RowResizedEventArgs(RowResizedEvent);
            eventArgs.RowHeight = height;
            eventArgs.IsDetail = isDetail;
            RaiseEvent(eventArgs);
        }

        public static RoutedEvent PreviewContextMenuEvent = EventManager.RegisterRoutedEvent("PreviewContextMenu", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTablePanel));

        public event RoutedEventHandler PreviewContextMenu
        {
            add { AddHandler(PreviewContextMenuEvent, value); }
            remove { RemoveHandler(PreviewContextMenuEvent, value); }
        }

        /// <summary>
        /// Forwards a row control's PreviewContextMenu as this panel's own bubbling event, with
        /// this panel as the source.
        /// </summary>
        private void RaisePreviewContextMenuEvent()
        {
            RaiseEvent(new RoutedEventArgs(PreviewContextMenuEvent));
        }
        #endregion

        #endregion

        #region フィールド

        /// <summary>
        /// One EditorTableRow per grid row, with entry i placed in RowDefinitions[i]. The trailing
        /// zero-height row has no entry, so after a rebuild the list is one shorter than
        /// RowDefinitions. DisplayGridInit creates the list on first use.
        /// </summary>
        private List<EditorTableRow> rowControlList;

        /// <summary>
        /// Canvas holding this panel, looked up on load; splitter drags use it to begin and end
        /// recording changes.
        /// </summary>
        private LayoutCanvas canvas;

        #endregion


        /// <summary>
        /// Grid construction waits for Loaded, since TableInfo may not be set yet and the canvas is
        /// looked up there.
        /// </summary>
        public EditorTablePanel()
        {
            InitializeComponent();
            this.Loaded += EditorTablePanel_Loaded;
            this.Unloaded += EditorTablePanel_Unloaded;
        }

        #region プライベートメソッド

        /// <summary>
        /// Gives every item row the same pixel height. It skips row 0 (header), the trailing
        /// zero-height row, and the footer row when one is shown. Example: RowCount 3 with a footer
        /// gives 6 rows, so loopCount is 5 - 1 = 4 and rows 1 to 3 are set.
        /// </summary>
        public void SetGridRowHeight(double height)
        {
            if (CustomBaseGrid.RowDefinitions.Count > 0)
            {
                int loopCount = CustomBaseGrid.RowDefinitions.Count - 1;
                if (TableInfo.TableLayout.IsShowFooter)
                {
                    loopCount--;
                }
                for (int i = 1; i < loopCount; i++)
                {
                    CustomBaseGrid.RowDefinitions[i].Height = new GridLength(height, GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// Lets each row control refresh itself first, then reruns the grid rebuild so bindings,
        /// heights and lines match the current model.
        /// </summary>
        public void DisplayReflesh()
        {
            if (rowControlList != null)
            {
                rowControlList.ForEach(row =>
                {
                    row.DisplayReflesh();
                });
            }
            DisplayGridInit();
        }

        /// <summary>
        /// The canvas is looked up before building so the drag handlers have it; DisplayGridInit
        /// returns at once while TableInfo is still null.
        /// </summary>
        void EditorTablePanel_Loaded(object sender, RoutedEventArgs e)
        {
            canvas = LayoutCanvas.GetCanvasFrom(this);
            DisplayGridInit();
        }

        /// <summary>
        /// Tears everything down in reverse index order, so RemoveAt never shifts items still to be
        /// visited.
        /// </summary>
        void EditorTablePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                var split = CustomBaseGrid.Children[i] as GridSplitter;
                if (split != null) {
                    split.DragStarted -= TableDetail_DragStarted;
                    split.DragCompleted -= TableDetail_DragCompleted;
                }
                CustomBaseGrid.Children.RemoveAt(i);
            }

            // rowControlList has no entry for the trailing zero-height row, so the Count > i guard
            // skips that index while its RowDefinition is still removed.
            for (int i = CustomBaseGrid.RowDefinitions.Count - 1; i >= 0; i--)
            {
                if (rowControlList.Count > i)
                {
                    rowControlList[i].ColumnResized -= TableRowControl_ColumnResized;
                    rowControlList[i].PreviewContextMenu -= TableRowControl_PreviewContextMenu;
                    rowControlList.RemoveAt(i);
                }
                CustomBaseGrid.RowDefinitions.RemoveAt(i);
            }

            // After this the control no longer reacts to its own Loaded or Unloaded events.
            this.Loaded -= EditorTablePanel_Loaded;
            this.Unloaded -= EditorTablePanel_Unloaded;

            // Clearing TableInfo runs OnTableInfoChanged, which raises TableInfoChanged with the
            // old model and null.
            TableInfo = null;

            WindowResouceHelper.RemoveChildsBindings(this);
            WindowResouceHelper.RemoveChildren(this);

            this.DataContext = null;
        }

        /// <summary>
        /// Ends an item-row splitter drag. The dragged row's rendered height is copied to all item
        /// rows through SetGridRowHeight, reported with isDetail true, and the change recording
        /// opened in TableDetail_DragStarted is closed.
        /// </summary>
        void TableDetail_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

            GridSplitter split = sender as GridSplitter;
            int index = Grid.GetRow(split);
            // ActualHeight is the size the drag produced, in pixels.
            double height = CustomBaseGrid.RowDefinitions[index].ActualHeight;
            SetGridRowHeight(height);

            RaiseRowResized(height, true);
            // Pairs with the Begin call from DragStarted; RowResized is raised first, so its
            // handlers run before recording ends.
            canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// Header or footer splitter. Only the dragged row changes, so no other rows are resized,
        /// and its height is reported with isDetail false.
        /// </summary>
        void TableFooter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridSplitter split = sender as GridSplitter;
            int index = Grid.GetRow(split);
            double height = CustomBaseGrid.RowDefinitions[index].ActualHeight;

            RaiseRowResized(height, false);
            canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// Opens change recording on the canvas. The matching DragCompleted handler closes it, so
        /// the two handlers are attached and detached as a pair.
        /// </summary>
        void TableDetail_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            canvas.ExecuteBeginRecordChangesCommand();
        }

        void TableFooter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            canvas.ExecuteBeginRecordChangesCommand();
        }

        /// <summary>
        /// Keeps the table's total width and the footer's width consistent after a row control
        /// reports a column resize. Widths are summed over section 0 cells only, since the footer
        /// may repeat its cells once per section.
        /// </summary>
        void TableRowControl_ColumnResized(object sender, RoutedEventArgs e)
        {
            ColumnResizedEventArgs colArgs = e as ColumnResizedEventArgs;
            var existCell = colArgs.TableRowInfo.TableCells.Where((cell) => { return cell.SectionIndex == 0; }).ToList(); ;

            // Reference comparison decides whether the resized row is the footer row itself.
            if (TableInfo.TableFooterRow == colArgs.TableRowInfo)
            {
                //フッターの場合
                var footerLength = colArgs.TableRowInfo.TableCells.Sum((cell) => { return cell.SectionIndex == 0 ? cell.ColumnWidth : 0.0d; });

                //現在の幅を取得
                var totalLength = TableInfo.TableColumns.Sum((col) => { return col.ColumnWidth; });

                // Example: columns 30, 40 and 50 total 120. A footer of 150 widens the last column
                // to 80. A footer of 60 gives rate 0.5 and columns of 15, 20 and 25. Equal widths
                // take the else path with rate 1.
                if (footerLength > totalLength)
                {
                    //フッターを大きくする場合、テーブルの幅はフッターの幅にする
                    //最後の列の幅を大きくする
                    var column = TableInfo.TableColumns.SingleOrDefault((col) => { return col.ColumnIndex == TableInfo.TableColumns.Count - 1; });
                    column.ColumnWidth += footerLength - totalLength;
                }
                else
                {
                    //フッターを小さくする場合、テーブルの幅は今まで通りで
                    //各列の幅を小さくする
                    double lenRate = footerLength / totalLength;
                    for (int i = 0; i < TableInfo.TableColumns.Count; i++)
                    {
                        TableInfo.TableColumns[i].ColumnWidth *= lenRate;
                    }
                }
            }
            else
            {
                //テーブルの場合
                var tableLength = colArgs.TableRowInfo.TableCells.Sum((cell) => { return cell.SectionIndex == 0 ? cell.ColumnWidth : 0.0d; });

                //現在の幅を取得
                //セクションでのフッターの繰り返しの場合を考慮
                var totalLength = TableInfo.TableFooterRow.TableCells.Where((cell) => { return cell.SectionIndex == 0; }).Sum((col) => { return col.ColumnWidth; });

                // The resized row is measured against the footer's section 0 width. A wider row
                // widens the footer's last column in every section; a narrower one scales all
                // footer cells in every section by the same rate.
                if (tableLength > totalLength)
                {
                    //テーブルを大きくする場合、フッターの幅はテーブルの幅にする
                    //最後の列の幅を大きくする
                    //　基本セクションのフッター繰り返しを考慮したときのマックス値
                    var maxIndex = TableInfo.TableFooterRow.TableCells.Count / TableInfo.TableFooterRow.TableRowLayout.SectionCount - 1;

                    // maxIndex is cells per section minus 1, the last column index within a
                    // section. Example: 6 footer cells in 2 sections give maxIndex 2, so the cells
                    // with column index 2 in both sections each gain tableLength - totalLength.
                    foreach (var cell in TableInfo.TableFooterRow.TableCells.Where((cell)=> {return cell.Column.ColumnIndex == maxIndex;}))
                    {
                        cell.ColumnWidth += tableLength - totalLength;
                    }
                }
                else
                {
                    //テーブルを小さくする場合、フッターの幅は今まで通りに
                    //各列の幅を小さくする
                    double lenRate = tableLength / totalLength;
                    // Example: a footer section width of 200 and a row width of 150 give rate
                    // 0.75, so a 40-wide cell in any section becomes 30.
                    for (int sect = 0; sect < TableInfo.TableFooterRow.TableRowLayout.SectionCount; sect++)
                    {
                        foreach (var cell in TableInfo.TableFooterRow.TableCells.Where((cell) => { return cell.SectionIndex == sect; }))
                        {
                            cell.ColumnWidth *= lenRate;
                        }
                    }
                }
            }

            // Raised on every path, once the widths have been adjusted.
            RaiseColumnResized();
        }

        void TableRowControl_PreviewContextMenu(object sender, RoutedEventArgs e)
        {
            RaisePreviewContextMenuEvent();
        }

        /// <summary>
        /// Rebuilds the grid in place for the current TableInfo. The zero-height row from the last
        /// build is removed first so row indexes line up with setRowCount. Rows are then added or
        /// removed to reach RowCount + 2 slots, bindings and lines are refreshed, and a fresh
        /// zero-height row is appended at the end.
        /// </summary>
        private void DisplayGridInit()
        {
            if (this.TableInfo == null)
			{
				return;
			}

            if (rowControlList == null)
            {
                rowControlList = new List<EditorTableRow>();
            }

            // A non-empty grid is expected to end with the zero-height row from
            // CreateDummyRowDefinition; any splitter and children in that last row are removed
            // with it.
            if (CustomBaseGrid.RowDefinitions.Count > 0)
            {
                RemoveGridSplitter();
                for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
                {
                    if (CustomBaseGrid.RowDefinitions.Count - 1 == Grid.GetRow(CustomBaseGrid.Children[i]))
                    {
                        CustomBaseGrid.Children.RemoveAt(i);
                    }
                }
                CustomBaseGrid.RowDefinitions.RemoveAt(CustomBaseGrid.RowDefinitions.Count - 1);
            }

            // Example: RowCount 3 gives 5 slots: 0 header, 1 item header, 2 and 3 for item rows or
            // item footers, 4 footer.
            int setRowCount = this.TableInfo.TableLayout.RowCount + 2;
            if (CustomBaseGrid.RowDefinitions.Count < setRowCount)
            {
                // Each new row gets its RowDefinition, row control and splitter at the same index,
                // which keeps rowControlList aligned with the grid.
                for (int i = CustomBaseGrid.RowDefinitions.Count; i < setRowCount; i++)
                {
                    CreateRowDefinition();
                    CreateEditorTableRow(i);
                    CreateGridSplitter(i);
                }
            }
            else if (CustomBaseGrid.RowDefinitions.Count > setRowCount)
            {
                //行削除
                RemoveChildren();
            }
            // Lines are rebuilt from scratch on every pass. The footer slot is dropped before
            // lines are drawn, so CreateLine sees the final row count.
            RemoveAllLine();
            RemoveFooter();
            CreateAllLine();
            // Splitter handlers are reassigned after the footer slot may have gone, because the
            // handler chosen depends on the row index.
            SetGridSplitterEvent();
            SetDataBinding();
            // Removes the line under the last real row before the zero-height row is appended, so
            // the bottom-most row gets no bottom line from this control.
            RemoveGridLine();
            // Appended last, so it is never bound and gets no line.
            CreateDummyRowDefinition();
        }

        /// <summary>
        /// Removes every Line child, walking backwards so removal does not skip items.
        /// </summary>
        private void RemoveAllLine()
        {
            //線削除
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                var line = CustomBaseGrid.Children[i] as Line;
                if (line != null)
                {
                    CustomBaseGrid.Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Drops rows from the end down to index RowCount + 2, together with their children,
        /// splitter handlers and row controls.
        /// </summary>
        private void RemoveChildren()
        {
            for (int i = CustomBaseGrid.RowDefinitions.Count - 1; i >= TableInfo.TableLayout.RowCount + 2; i--)
            {
                for (int j = CustomBaseGrid.Children.Count - 1; j >= 0; j--)
                {
                    if (i == Grid.GetRow(CustomBaseGrid.Children[j]))
                    {
                        var split = CustomBaseGrid.Children[j] as GridSplitter;
                        if (split != null)
                        {
                            split.DragStarted -= TableDetail_DragStarted;
                            split.DragCompleted -= TableDetail_DragCompleted;
                        }
                        CustomBaseGrid.Children.RemoveAt(j);
                    }
                }
                // rowControlList[i] exists here because the old zero-height row is already gone,
                // so every remaining row index has a row control.
                rowControlList[i].ColumnResized -= TableRowControl_ColumnResized;
                rowControlList[i].PreviewContextMenu -= TableRowControl_PreviewContextMenu;
                rowControlList.RemoveAt(i);
                CustomBaseGrid.RowDefinitions.RemoveAt(i);
            }
        }

        /// <summary>
        /// When the footer is hidden, the last slot created for it is removed with its children and
        /// row control; each later rebuild recreates that slot and removes it again.
        /// </summary>
        private void RemoveFooter()
        {
            if (TableInfo.TableLayout.IsShowFooter)
			{
				return;
			}

            // Runs before the zero-height row is appended, so the last row here is the footer
            // slot.
            int footerRowIndex = CustomBaseGrid.RowDefinitions.Count - 1;
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                if (footerRowIndex == Grid.GetRow(CustomBaseGrid.Children[i]))
                {
                    CustomBaseGrid.Children.RemoveAt(i);
                }
            }
            CustomBaseGrid.RowDefinitions.RemoveAt(footerRowIndex);
            rowControlList.RemoveAt(footerRowIndex);
        }

        /// <summary>
        /// Removes at most one splitter, the first found from the end in the current last row, and
        /// detaches its item-row handlers.
        /// </summary>
        private void RemoveGridSplitter()
        {
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                var split = CustomBaseGrid.Children[i] as GridSplitter;
                if (split != null && CustomBaseGrid.RowDefinitions.Count - 1 == Grid.GetRow(split))
                {
                    split.DragStarted -= TableDetail_DragStarted;
                    split.DragCompleted -= TableDetail_DragCompleted;
                    CustomBaseGrid.Children.Remove(split);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes at most one Line, the first found from the end that sits in the current last
        /// row.
        /// </summary>
        private void RemoveGridLine()
        {
            //線削除
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                var line = CustomBaseGrid.Children[i] as Line;
                if (line != null && CustomBaseGrid.RowDefinitions.Count - 1 == Grid.GetRow(line))
                {
                    CustomBaseGrid.Children.Remove(line);
                    return;
                }
            }
        }

        /// <summary>
        /// Walks the row slots in order: header, item header, filler rows, item footers, then the
        /// footer if shown. Filler rows number RowCount - 1 minus the item footer count, so item
        /// footers sit at the bottom of the item area. Example: RowCount 3 with one item footer
        /// gives header 0, item header 1, filler 2, item footer 3, footer 4.
        /// </summary>
        private void SetDataBinding()
        {
            int rowCount = 0;

            //ヘッダー
            SetHeaderBinding(rowCount++);
            //明細ヘッダー
            SetDetailHeaderBinding(rowCount++);

            //ダミー行
            for (int i = TableInfo.TableItemFooterRows.Count; i < TableInfo.TableLayout.RowCount-1; i++)
            {
                SerDummyBinding(rowCount++);
            }

            //明細フッター
            for (int i = 0; i < TableInfo.TableItemFooterRows.Count; i++)
            {
                SetDetailFooterBinding(rowCount++, TableInfo.TableItemFooterRows[i]);
            }

            //フッター
            if (TableInfo.TableLayout.IsShowFooter)
            {
                // Index after the last item footer, which is RowCount + 1 when the item rows fill
                // their slots.
                SetFooterBinding(rowCount);
            }
        }

        /// <summary>
        /// Binds row 0 to the header row model. If the row control already shows this table's
        /// header with matching flags, nothing is redone, so existing bindings and heights stay as
        /// they are.
        /// </summary>
        private void SetHeaderBinding(int rowIndex)
        {
            if (rowControlList[rowIndex].IsUseTable
                    && !rowControlList[rowIndex].IsDummyRow
                    && !rowControlList[rowIndex].IsFooterRow
                    && rowControlList[rowIndex].TableInfo == this.TableInfo
                    && rowControlList[rowIndex].TableRowInfo == this.TableInfo.TableHeaderRow)
            {
                return;
            }

            // Old bindings are cleared before new ones are set, so a row control moved from
            // another role or model stops following it.
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableInfoProperty);
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableRowInfoProperty);
            BindingOperations.ClearBinding(CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            Binding infoBind = new Binding("TableInfo");
            infoBind.Source = this.TableInfo;
            infoBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableInfoProperty, infoBind);

            Binding rowBind = new Binding("TableRowInfo");
            rowBind.Source = this.TableInfo.TableHeaderRow;
            rowBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableRowInfoProperty, rowBind);

            rowControlList[rowIndex].IsUseTable = true;
            rowControlList[rowIndex].IsDummyRow = false;
            rowControlList[rowIndex].IsFooterRow = false;

            rowControlList[rowIndex].TableInfo = this.TableInfo;
            rowControlList[rowIndex].TableRowInfo = this.TableInfo.TableHeaderRow;

            //行の高さを帳票業務編集の設定にバインドする
            double height = this.TableInfo.TableHeaderRow.TableRowLayout.RowHeight;

            // The row height is bound two-way to the header layout's RowHeight through a
            // GridLength converter. MinHeight is 0.5 cm converted to pixels, and Height is then
            // set from the layout value.
            Binding rowHeightBind = new Binding("RowHeight");
            rowHeightBind.Source = this.TableInfo.TableHeaderRow.TableRowLayout;
            rowHeightBind.Mode = BindingMode.TwoWay;
            rowHeightBind.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, rowHeightBind);

            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(height, GridUnitType.Pixel);
        }

        /// <summary>
        /// Binds row 1 to the item row model. When it is already bound, only the height is re-read
        /// from the layout, since item heights are also changed directly by SetGridRowHeight.
        /// </summary>
        private void SetDetailHeaderBinding(int rowIndex)
        {
            if (rowControlList[rowIndex].IsUseTable
                    && !rowControlList[rowIndex].IsDummyRow
                    && !rowControlList[rowIndex].IsFooterRow
                    && rowControlList[rowIndex].TableInfo == this.TableInfo
                    && rowControlList[rowIndex].TableRowInfo == this.TableInfo.TableItemRowLayout)
            {
                //高さの再取得のみ
                if (CustomBaseGrid.RowDefinitions[rowIndex].Height.Value != TableInfo.TableItemRowLayout.TableRowLayout.RowHeight)
                {
                    // Height.Value is compared directly with the layout value, since these rows
                    // are always set with GridUnitType.Pixel.
                    CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(TableInfo.TableItemRowLayout.TableRowLayout.RowHeight, GridUnitType.Pixel);
                }

                return;
            }

            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableInfoProperty);
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableRowInfoProperty);
            BindingOperations.ClearBinding(CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            Binding infoBind = new Binding("TableInfo");
            infoBind.Source = this.TableInfo;
            infoBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableInfoProperty, infoBind);

            Binding rowBind = new Binding("TableRowInfo");
            rowBind.Source = this.TableInfo.TableItemRowLayout;
            rowBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableRowInfoProperty, rowBind);

            rowControlList[rowIndex].IsUseTable = true;
            rowControlList[rowIndex].IsDummyRow = false;
            rowControlList[rowIndex].IsFooterRow = false;

            rowControlList[rowIndex].TableInfo = this.TableInfo;
            rowControlList[rowIndex].TableRowInfo = this.TableInfo.TableItemRowLayout;

            //行の高さを帳票業務編集の設定にバインドする
            double height = this.TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;

            Binding rowHeightBind = new Binding("RowHeight");
            rowHeightBind.Source = this.TableInfo.TableItemRowLayout.TableRowLayout;
            rowHeightBind.Mode = BindingMode.TwoWay;
            rowHeightBind.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, rowHeightBind);

            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex++].Height = new GridLength(height, GridUnitType.Pixel);
        }

        /// <summary>
        /// Filler rows show the item row model with IsDummyRow true; that flag is what separates
        /// them from the item header row, which shares the same row model. No height binding is set
        /// here; the height is copied from the item layout.
        /// </summary>
        private void SerDummyBinding(int rowIndex)
        {
            if (rowControlList[rowIndex].IsUseTable
                    && rowControlList[rowIndex].IsDummyRow
                    && !rowControlList[rowIndex].IsFooterRow
                    && rowControlList[rowIndex].TableInfo == this.TableInfo
                    && rowControlList[rowIndex].TableRowInfo == this.TableInfo.TableItemRowLayout)
            {
                //高さの再取得のみ
                if (CustomBaseGrid.RowDefinitions[rowIndex].Height.Value != TableInfo.TableItemRowLayout.TableRowLayout.RowHeight)
                {
                    CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(TableInfo.TableItemRowLayout.TableRowLayout.RowHeight, GridUnitType.Pixel);
                }

                return;
            }

            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableInfoProperty);
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableRowInfoProperty);
            BindingOperations.ClearBinding(CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            Binding infoBind = new Binding("TableInfo");
            infoBind.Source = this.TableInfo;
            infoBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableInfoProperty, infoBind);

            Binding rowBind = new Binding("TableRowInfo");
            rowBind.Source = this.TableInfo.TableItemRowLayout;
            rowBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableRowInfoProperty, rowBind);

            rowControlList[rowIndex].IsUseTable = true;
            rowControlList[rowIndex].IsDummyRow = true;
            rowControlList[rowIndex].IsFooterRow = false;

            rowControlList[rowIndex].TableInfo = this.TableInfo;
            rowControlList[rowIndex].TableRowInfo = this.TableInfo.TableItemRowLayout;

            double height = this.TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;

            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(height, GridUnitType.Pixel);
        }

        /// <summary>
        /// Binds an item footer row. It follows the same reuse rule as the item header, compared
        /// against the given footer model, and takes its height from that footer's own layout
        /// without a binding.
        /// </summary>
        private void SetDetailFooterBinding(int rowIndex, TableRowViewModel footerRowVm)
        {
            if (rowControlList[rowIndex].IsUseTable
                    && !rowControlList[rowIndex].IsDummyRow
                    && !rowControlList[rowIndex].IsFooterRow
                    && rowControlList[rowIndex].TableInfo == this.TableInfo
                    && rowControlList[rowIndex].TableRowInfo == footerRowVm)
            {
                if (CustomBaseGrid.RowDefinitions[rowIndex].Height.Value != footerRowVm.TableRowLayout.RowHeight)
                {
                    CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(footerRowVm.TableRowLayout.RowHeight, GridUnitType.Pixel);
                }

                return;
            }

            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableInfoProperty);
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableRowInfoProperty);
            BindingOperations.ClearBinding(CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            Binding infoBind = new Binding("TableInfo");
            infoBind.Source = this.TableInfo;
            infoBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableInfoProperty, infoBind);

            Binding rowBind = new Binding("TableRowInfo");
            rowBind.Source = footerRowVm;
            rowBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableRowInfoProperty, rowBind);

            rowControlList[rowIndex].IsUseTable = true;
            rowControlList[rowIndex].IsDummyRow = false;
            rowControlList[rowIndex].IsFooterRow = false;

            rowControlList[rowIndex].TableInfo = this.TableInfo;
            rowControlList[rowIndex].TableRowInfo = footerRowVm;

            double height = footerRowVm.TableRowLayout.RowHeight;

            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex++].Height = new GridLength(height, GridUnitType.Pixel);
        }

        /// <summary>
        /// The footer row is the only role with IsUseTable false and IsFooterRow true. Because the
        /// early exit checks those flags, a row control previously used for a table row is always
        /// rebound.
        /// </summary>
        private void SetFooterBinding(int rowIndex)
        {
            if (!rowControlList[rowIndex].IsUseTable
                    && !rowControlList[rowIndex].IsDummyRow
                    && rowControlList[rowIndex].IsFooterRow
                    && rowControlList[rowIndex].TableInfo == this.TableInfo
                    && rowControlList[rowIndex].TableRowInfo == this.TableInfo.TableFooterRow)
            {
                return;
            }

            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableInfoProperty);
            BindingOperations.ClearBinding(rowControlList[rowIndex], EditorTableRow.TableRowInfoProperty);
            BindingOperations.ClearBinding(CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            Binding infoBind = new Binding("TableInfo");
            infoBind.Source = this.TableInfo;
            infoBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableInfoProperty, infoBind);

            Binding rowBind = new Binding("TableRowInfo");
            rowBind.Source = this.TableInfo.TableFooterRow;
            rowBind.Mode = BindingMode.OneWay;
            rowControlList[rowIndex].SetBinding(EditorTableRow.TableRowInfoProperty, rowBind);

            rowControlList[rowIndex].IsUseTable = false;
            rowControlList[rowIndex].IsDummyRow = false;
            rowControlList[rowIndex].IsFooterRow = true;

            rowControlList[rowIndex].TableInfo = this.TableInfo;
            rowControlList[rowIndex].TableRowInfo = this.TableInfo.TableFooterRow;

            //行の高さを帳票業務編集の設定にバインドする
            double height = this.TableInfo.TableFooterRow.TableRowLayout.RowHeight;

            // Like the header, the footer height is bound two-way to its layout's RowHeight
            // through the converter.
            Binding rowHeightBind = new Binding("RowHeight");
            rowHeightBind.Source = this.TableInfo.TableFooterRow.TableRowLayout;
            rowHeightBind.Mode = BindingMode.TwoWay;
            rowHeightBind.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, rowHeightBind);

            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(height, GridUnitType.Pixel);
        }

        /// <summary>
        /// Draws one bottom line for each row present at call time; DisplayGridInit calls it before
        /// the zero-height row is added.
        /// </summary>
        private void CreateAllLine()
        {
            for (int i = 0; i < CustomBaseGrid.RowDefinitions.Count; i++)
            {
                CreateLine(i);
            }
        }

        /// <summary>
        /// Rows created here start with a 0.5 cm minimum height; their actual height is set later
        /// by the binding methods.
        /// </summary>
        private void CreateRowDefinition()
        {
            RowDefinition def = new RowDefinition();
            def.MinHeight = DoubleHelper.CmToPixcel(0.5);

            CustomBaseGrid.RowDefinitions.Add(def);
        }

        /// <summary>
        /// Zero-height filler row with zero minimum, appended after the real rows; it has no row
        /// control, line or splitter.
        /// </summary>
        private void CreateDummyRowDefinition()
        {
            RowDefinition def = new RowDefinition();
            def.MinHeight = 0;
            def.Height = new GridLength(0, GridUnitType.Pixel);

            CustomBaseGrid.RowDefinitions.Add(def);
        }

        /// <summary>
        /// The handlers attached here are detached in RemoveChildren and on unload. The row's index
        /// in rowControlList equals rowIndex because rows are created in ascending order.
        /// </summary>
        private void CreateEditorTableRow(int rowIndex)
        {
            EditorTableRow row = new EditorTableRow();
            row.ColumnResized += TableRowControl_ColumnResized;
            row.PreviewContextMenu += TableRowControl_PreviewContextMenu;

            row.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetColumnSpan(row, 1);
            Grid.SetRow(row, rowIndex);
            // Rows and lines share ZIndex 50; splitters use 100, so they stay above them for
            // dragging.
            Panel.SetZIndex(row, 50);

            CustomBaseGrid.Children.Add(row);
            rowControlList.Add(row);
        }

        /// <summary>
        /// Each line spans all grid columns, runs from x 0 to the grid's current ActualWidth
        /// through a binding, and sits at the row's bottom edge.
        /// </summary>
        private void CreateLine(int rowIndex)
        {
            Line line = new Line();
            line.X1 = 0;
            // Takes the row's ActualHeight from the last layout pass, which is 0 for a row not yet
            // measured.
            line.Y1 = line.Y2 = CustomBaseGrid.RowDefinitions[rowIndex].ActualHeight;

            Binding binding = new Binding("ActualWidth");
            binding.Source = CustomBaseGrid;
            binding.Mode = BindingMode.OneWay;
            line.SetBinding(Line.X2Property, binding);
            line.VerticalAlignment = VerticalAlignment.Bottom;
            line.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Row 0 uses the header bottom border. With a footer, the row just above the footer
            // slot (Count - 2) uses the footer top border, because the footer is still the last
            // row when lines are drawn. All other rows use the item line style.
            if (rowIndex == 0)
            {
                SetLineStyle(line, TableInfo.TableBorder.HeaderBottomLine);
            }
            else if (TableInfo.TableLayout.IsShowFooter && rowIndex == CustomBaseGrid.RowDefinitions.Count - 2)
            {
                SetLineStyle(line, TableInfo.TableBorder.FooterTopLine);
            }
            else
            {
                SetLineStyle(line, TableInfo.TableBorder.ItemHorizontalLine);
            }

            Grid.SetColumnSpan(line, CustomBaseGrid.ColumnDefinitions.Count);
            Grid.SetRow(line, rowIndex);
            Panel.SetZIndex(line, 50);
            CustomBaseGrid.Children.Add(line);
        }

        /// <summary>
        /// Transparent 4-pixel splitter along the row's bottom edge that resizes rows.
        /// </summary>
        private void CreateGridSplitter(int rowIndex)
        {
            GridSplitter split = new GridSplitter();
            split.Background = Brushes.Transparent;
            split.HorizontalAlignment = HorizontalAlignment.Stretch;
            split.VerticalAlignment = VerticalAlignment.Bottom;
            split.ResizeDirection = GridResizeDirection.Rows;
            split.Height = 4.0;
            split.IsTabStop = false;
            split.Focusable = false;
            split.AllowDrop = false;
            // Key presses are swallowed and focus is disabled, so the splitter is not moved from
            // the keyboard.
            split.PreviewKeyDown += (s, e) => { e.Handled = true; };

            Grid.SetColumnSpan(split, 1);
            Grid.SetRow(split, rowIndex);
            Panel.SetZIndex(split, 100);
            CustomBaseGrid.Children.Add(split);

            // Splitters are disabled when the table is a supply form.
            if (TableInfo != null)
            {
                split.IsEnabled = !this.TableInfo.IsSupplyForm;
            }
        }

        /// <summary>
        /// All four handlers are removed first, so repeated rebuilds never attach a handler twice.
        /// Rows 1 to RowCount get item-row handlers; row 0 and the footer slot RowCount + 1 get the
        /// header and footer handlers. Example: with RowCount 3, rows 1 to 3 are item rows, and
        /// rows 0 and 4 use the header and footer handlers.
        /// </summary>
        private void SetGridSplitterEvent()
        {
            foreach (var x in CustomBaseGrid.Children)
            {
                var split = x as GridSplitter;
                if (split != null)
                {
                    int index = Grid.GetRow(split);

                    split.DragStarted -= TableDetail_DragStarted;
                    split.DragCompleted -= TableDetail_DragCompleted;
                    split.DragStarted -= TableFooter_DragStarted;
                    split.DragCompleted -= TableFooter_DragCompleted;

                    if (0 < index && index < this.TableInfo.TableLayout.RowCount + 1)
                    {
                        split.DragStarted += TableDetail_DragStarted;
                        split.DragCompleted += TableDetail_DragCompleted;
                    }
                    else if (index == 0 || index == this.TableInfo.TableLayout.RowCount + 1)
                    {
                        split.DragStarted += TableFooter_DragStarted;
                        split.DragCompleted += TableFooter_DragCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the children in order and returns the first Line placed in the given row.
        /// </summary>
        private Line FindTarget(int index)
        {
            Line line = null;

            foreach (UIElement item in CustomBaseGrid.Children)
            {
                line = item as Line;
                if (line != null && Grid.GetRow(line) == index)
                {
                    return line;
                }
            }
            return line;
        }

        /// <summary>
        /// Sets the border style from the line model: Dash is 1 pixel with 5-on 5-off dashes, Dot
        /// is 1 pixel with 2-on 2-off dashes, 太線 is 3 pixels and Solid is 1 pixel.
        /// </summary>
        private void SetLineStyle(Shape shape, LineArgsViewModel lineArgs)
        {
            shape.Fill = Brushes.Transparent;
            shape.Stroke = lineArgs.LineBrush;

            //線種ごとの線の太さを決める
            if (lineArgs.LineType == LineType.Dash)
            {
                shape.StrokeThickness = 1;
                shape.StrokeDashArray.Add(5.0);
                shape.StrokeDashArray.Add(5.0);
            }
            else if (lineArgs.LineType == LineType.Dot)
            {
                shape.StrokeThickness = 1;
                shape.StrokeDashArray.Add(2.0);
                shape.StrokeDashArray.Add(2.0);
            }
            else if (lineArgs.LineType == LineType.太線)
            {
                shape.StrokeThickness = 3;
            }
            else if (lineArgs.LineType == LineType.Solid)
            {
                shape.StrokeThickness = 1;
            }
            else
            {
                // Any other line type gets zero thickness, so the line is not drawn.
                shape.StrokeThickness = 0;
            }
        }
        #endregion
    }
}
