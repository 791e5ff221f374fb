/*
 * Renders one table row in the form layout editor as a WPF Grid. The grid's rows are the row
 * layout's sections, its columns follow the row's section-0 cells, and a zero-width column trails
 * them. Five dependency properties re-raise their changes as bubbling routed events and, once the
 * control is loaded, rebuild the grid through DisplayGridInit; the Loaded handler finds the owning
 * LayoutCanvas and does the first build. Each cell position holds an inner Grid that hosts a
 * LayoutContainerItem, accepts toolbox drops and may show one of two context menus cached per
 * control. Splitter drags, drops and menu commands wrap their model changes in the canvas's
 * record-changes commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Common.Core;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Converters;
using System.Windows.Input;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MenuItem = System.Windows.Controls.MenuItem;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    /// <summary>
    /// EditorTableRow.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public sealed partial class EditorTableRow : UserControl
    {
        /// <summary>
        /// Table-wide view model for the table this row belongs to. It defaults to null, and
        /// DisplayGridInit does nothing until both this and TableRowInfo are set. Header, footer
        /// and column lookups all read from it.
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty = DependencyProperty.Register("TableInfo", typeof(TableViewModel), typeof(EditorTableRow), new FrameworkPropertyMetadata(null, OnTableInfoChanged));
        public TableViewModel TableInfo
        {
            get { return (TableViewModel)GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        /// <summary>
        /// Turns the property change into a TableInfoChanged routed event first, then rebuilds the
        /// grid. The rebuild happens only when the control is already loaded and the old and new
        /// values are different object references. Before loading, the Loaded handler does the
        /// first build, so no rebuild is needed here.
        /// </summary>
        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableRow control = (EditorTableRow)sender;
            var e = new RoutedPropertyChangedEventArgs<TableViewModel>((TableViewModel)args.OldValue, (TableViewModel)args.NewValue, TableInfoChangedEvent);
            control.OnTableInfoChanged(e);
            if (control.IsLoaded && args.OldValue != args.NewValue)
            {
                control.DisplayGridInit();
            }
        }

        /// <summary>
        /// Bubbling routing lets handlers on any ancestor element observe the change without
        /// holding a reference to this row control.
        /// </summary>
        public static readonly RoutedEvent TableInfoChangedEvent = EventManager.RegisterRoutedEvent("TableInfoChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<TableViewModel>), typeof(EditorTableRow));
        public event RoutedPropertyChangedEventHandler<TableViewModel> TableInfoChanged { add { AddHandler(TableInfoChangedEvent, value); } remove { RemoveHandler(TableInfoChangedEvent, value); } }
        private void OnTableInfoChanged(RoutedPropertyChangedEventArgs<TableViewModel> args)
        {
            this.RaiseEvent(args);
        }

        /// <summary>
        /// View model of the row this control renders. Its TableCells supply every cell, and its
        /// TableRowLayout.SectionCount sets how many grid rows are built.
        /// </summary>
        public static readonly DependencyProperty TableRowInfoProperty = DependencyProperty.Register("TableRowInfo", typeof(TableRowViewModel), typeof(EditorTableRow), new FrameworkPropertyMetadata(null, OnTableRowInfoChanged));
        public TableRowViewModel TableRowInfo
        {
            get { return (TableRowViewModel)GetValue(TableRowInfoProperty); }
            set { SetValue(TableRowInfoProperty, value); }
        }

        /// <summary>
        /// Same pattern as the TableInfo callback: the routed event is raised first, and the grid
        /// is rebuilt only when the control is loaded and the reference actually changed.
        /// </summary>
        private static void OnTableRowInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableRow control = (EditorTableRow)sender;
            var e = new RoutedPropertyChangedEventArgs<TableRowViewModel>((TableRowViewModel)args.OldValue, (TableRowViewModel)args.NewValue, TableRowInfoChangedEvent);
            control.OnTableRowInfoChanged(e);
            if (control.IsLoaded && args.OldValue != args.NewValue)
            {
                control.DisplayGridInit();
            }
        }

        public static readonly RoutedEvent TableRowInfoChangedEvent = EventManager.RegisterRoutedEvent("TableRowInfoChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<TableRowViewModel>), typeof(EditorTableRow));
        public event RoutedPropertyChangedEventHandler<TableRowViewModel> TableRowInfoChanged { add { AddHandler(TableRowInfoChangedEvent, value); } remove { RemoveHandler(TableRowInfoChangedEvent, value); } }
        private void OnTableRowInfoChanged(RoutedPropertyChangedEventArgs<TableRowViewModel> args)
        {
            this.RaiseEvent(args);
        }


        /// <summary>
        /// Chooses where column widths come from. The default true binds each grid column to the
        /// table-wide TableColumns entry at that position. False binds it to this row's own
        /// section-0 cell at that ColumnIndex (see CreateGridColumns).
        /// </summary>
        public static readonly DependencyProperty IsUseTableProperty = DependencyProperty.Register("IsUseTable", typeof(bool), typeof(EditorTableRow), new FrameworkPropertyMetadata(true, OnIsUseTableChanged));
        public bool IsUseTable
        {
            get { return (bool)GetValue(IsUseTableProperty); }
            set { SetValue(IsUseTableProperty, value); }
        }

        /// <summary>
        /// Boxed bools are compared here as object references. The rebuild still runs only while
        /// loaded.
        /// </summary>
        private static void OnIsUseTableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableRow control = (EditorTableRow)sender;
            var e = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue, (bool)args.NewValue, IsUseTableChangedEvent);
            control.OnIsUseTableChanged(e);
            if (control.IsLoaded && args.OldValue != args.NewValue)
            {
                control.DisplayGridInit();
            }
        }

        public static readonly RoutedEvent IsUseTableChangedEvent = EventManager.RegisterRoutedEvent("IsUseTableChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(EditorTableRow));
        public event RoutedPropertyChangedEventHandler<bool> IsUseTableChanged { add { AddHandler(IsUseTableChangedEvent, value); } remove { RemoveHandler(IsUseTableChangedEvent, value); } }
        private void OnIsUseTableChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            this.RaiseEvent(args);
        }

        #region 依存関係プロパティ IsDummyRow

        /// <summary>
        /// When true, DisplayGridInit removes the inner cell Grids instead of building them. The
        /// row keeps its grid rows, columns, splitters and lines but shows no cell content.
        /// </summary>
        public static readonly DependencyProperty IsDummyRowProperty = DependencyProperty.Register("IsDummyRow", typeof(bool), typeof(EditorTableRow), new FrameworkPropertyMetadata(false, OnIsDummyRowChanged));
        public bool IsDummyRow
        {
            get { return (bool)GetValue(IsDummyRowProperty); }
            set { SetValue(IsDummyRowProperty, value); }
        }

        /// <summary>
        /// Same raise-then-rebuild order as the other property callbacks.
        /// </summary>
        private static void OnIsDummyRowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableRow control = (EditorTableRow)sender;
            var e = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue, (bool)args.NewValue, IsDummyRowChangedEvent);
            control.OnIsDummyRowChanged(e);
            if (control.IsLoaded && args.OldValue != args.NewValue)
            {
                control.DisplayGridInit();
            }
        }

        public static readonly RoutedEvent IsDummyRowChangedEvent = EventManager.RegisterRoutedEvent("IsDummyRowChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(EditorTableRow));
        public event RoutedPropertyChangedEventHandler<bool> IsDummyRowChanged { add { AddHandler(IsDummyRowChangedEvent, value); } remove { RemoveHandler(IsDummyRowChangedEvent, value); } }
        private void OnIsDummyRowChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            this.RaiseEvent(args);
        }

        #endregion

        #region

        public static readonly DependencyProperty IsFooterRowProperty = DependencyProperty.Register("IsFooterRow", typeof(bool), typeof(EditorTableRow), new FrameworkPropertyMetadata(false, OnIsFooterRowChanged));
        public bool IsFooterRow
        {
            get { return (bool)GetValue(IsFooterRowProperty); }
            set { SetValue(IsFooterRowProperty, value); }
        }

        /// <summary>
        /// Unlike the other callbacks, this one rebuilds whenever the control is loaded, without
        /// comparing old and new values. It also rebuilds before raising the routed event, so
        /// handlers of IsFooterRowChanged see the grid already rebuilt.
        /// </summary>
        private static void OnIsFooterRowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            EditorTableRow control = (EditorTableRow)sender;
            if (control.IsLoaded)
            {
                control.DisplayGridInit();
            }
            var e = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue, (bool)args.NewValue, IsFooterRowChangedEvent);
            control.OnIsFooterRowChanged(e);
        }

        public static readonly RoutedEvent IsFooterRowChangedEvent = EventManager.RegisterRoutedEvent("IsFooterRowChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(EditorTableRow));
        public event RoutedPropertyChangedEventHandler<bool> IsFooterRowChanged { add { AddHandler(IsFooterRowChangedEvent, value); } remove { RemoveHandler(IsFooterRowChangedEvent, value); } }
        private void OnIsFooterRowChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            this.RaiseEvent(args);
            
        }

        /// <summary>
        /// True only when this control's row is the very same object as the table's header row. It
        /// is false when either is null.
        /// </summary>
        private bool IsHeaderRow
        {
            get
            {
                if (TableRowInfo == null || TableInfo.TableHeaderRow == null)
                {
                    return false;
                }
                return TableRowInfo == TableInfo.TableHeaderRow;
            }
        }

        /// <summary>
        /// Any non-null row counts as an item row unless it is an item-footer row or is the table's
        /// footer or header row object. An ordinary row that is neither header nor footer is
        /// therefore treated as an item row.
        /// </summary>
        private bool IsItemRow
        {
            get
            {
                if (TableRowInfo == null)
                {
                    return false;
                }

                if (IsItemFooterRow)
                {
                    return false;
                }

                return (TableRowInfo != TableInfo.TableFooterRow && 
                    TableRowInfo != TableInfo.TableHeaderRow);
            }
        }

        /// <summary>
        /// Identified purely by runtime type: a row whose view model is a
        /// TableItemFooterRowViewModel. This changes selection, deletion and property display for
        /// its cells.
        /// </summary>
        private bool IsItemFooterRow
        {
            get
            {
                if (TableRowInfo == null)
                {
                    return false;
                }
                return TableRowInfo is TableItemFooterRowViewModel;
            }
        }

        #endregion

        /// <summary>
        /// Set in the Loaded handler. Splitter, drop, context menu and menu-command handlers use it
        /// for selection counts and for bracketing changes. Those handlers assume Loaded has
        /// already run.
        /// </summary>
        private LayoutCanvas canvas;
        /// <summary>
        /// Named clipboard format used to pull ToolBoxItemDragArgs out of drag data in
        /// GetToolBoxItemDragArgs. GetDataFormat returns the format registered under that name,
        /// registering it if needed.
        /// </summary>
        private DataFormat _format = DataFormats.GetDataFormat("ToolBoxItem");

        public EditorTableRow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditorTableRow_Loaded);
            this.Unloaded += new RoutedEventHandler(EditorTableRow_Unloaded);
        }

        /// <summary>
        /// Public entry point for forcing a full rebuild. Drop calls it after swapping a cell.
        /// </summary>
        public void DisplayReflesh()
        {
            this.DisplayGridInit();
        }

        /// <summary>
        /// The canvas is looked up before the build. That way every handler attached during the
        /// build (splitters, drops, menus) finds it set when the user triggers it.
        /// </summary>
        void EditorTableRow_Loaded(object sender, RoutedEventArgs e)
        {
            this.canvas = LayoutCanvas.GetCanvasFrom(this);
            this.DisplayGridInit();
        }
        /// <summary>
        /// Children are walked from the last index down, so RemoveAt does not shift elements that
        /// are still to be visited. Only inner cell Grids get their drag, drop and right-click
        /// handlers detached; every child, splitters and lines included, is then removed. Row
        /// definitions are cleared but column definitions are left in place.
        /// </summary>
        void EditorTableRow_Unloaded(object sender, RoutedEventArgs e)
        {
            for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                Grid content = this.CustomBaseGrid.Children[i] as Grid;
                if (content != null)
                {
                    content.DragOver -= new DragEventHandler(ContentControl_DragOver);
                    content.Drop -= new DragEventHandler(ContentControl_Drop);
                    content.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(ContextMenu_PreviewMouseRightButtonDown);
                }
                this.CustomBaseGrid.Children.RemoveAt(i);
            }

            for (int i = this.CustomBaseGrid.RowDefinitions.Count - 1; i >= 0; i--)
            {
                this.CustomBaseGrid.RowDefinitions.RemoveAt(i);
            }

            // After these are removed, a later reload of the same instance no longer triggers
            // DisplayGridInit through Loaded.
            this.Loaded -= new RoutedEventHandler(EditorTableRow_Loaded);
            this.Unloaded -= new RoutedEventHandler(EditorTableRow_Unloaded);

            // Menus exist only if a cell ever asked for one, so each is unhooked only when
            // present. Single throws if the named item is missing or appears more than once, so
            // the XAML names must stay unique.
            if (cellContextMenu != null)
            {
                cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellProperty").Click -= new RoutedEventHandler(Property_Click);
                cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellDelete").Click -= new RoutedEventHandler(CellDelete_Click);
            }
            if (this.footerContextMenu != null)
            {
                footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterProperty").Click -= new RoutedEventHandler(Property_Click);
                footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").Click -= new RoutedEventHandler(LeftAdd_Click);
                footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").Click -= new RoutedEventHandler(RightAdd_Click);
                footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterDelete").Click -= new RoutedEventHandler(FooterDelete_Click);
                footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").Click -= new RoutedEventHandler(FooterCellDelete_Click);
            }

            // Setting these to null runs the property callbacks and raises the changed events. Any
            // rebuild they trigger returns at once because the models are null.
            this.TableInfo = null;
            this.TableRowInfo = null;

            WindowResouceHelper.RemoveChildsBindings(this);
            WindowResouceHelper.RemoveChildren(this);
            this.DataContext = null;
        }

        /// <summary>
        /// Writes the new widths into the row's cells and raises ColumnResized before closing the
        /// change record. This pairs with DragStarted, so the whole splitter drag counts as one
        /// recorded change.
        /// </summary>
        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // 列の幅を更新イベント
            this.RaiseColumnResized();

            this.canvas.ExecuteEndRecordChangesCommand();
        }
        /// <summary>
        /// Opens the change record that GridSplitter_DragCompleted closes.
        /// </summary>
        private void GridSplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            this.canvas.ExecuteBeginRecordChangesCommand();
        }
        /// <summary>
        /// Drag feedback starts at None, and only the accepted cases below raise it to Copy. The
        /// target cell is found from the inner Grid's grid row (section) and column.
        /// </summary>
        private void ContentControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            Grid content = sender as Grid;

            // ドロップ先のセルを検索
            int rowIndex = Grid.GetRow(content);
            int colIndex = Grid.GetColumn(content);

            ObservableCollection<TableCellViewModel> cellCollection = null;
            // The order matters because the flags can overlap. Item rows look up the table's
            // TableItemRowLayout cells rather than this row's own. Rows matching none of the
            // three, such as item-footer rows that are not flagged as footers, fall back to
            // TableRowInfo.TableCells.
            if (IsItemRow)
            {
                cellCollection = TableInfo.TableItemRowLayout.TableCells;
            }
            else if (IsHeaderRow)
            {
                cellCollection = TableInfo.TableHeaderRow.TableCells;
            }
            else if (IsFooterRow)
            {
                cellCollection = TableInfo.TableFooterRow.TableCells;
            }
            else
            {
                cellCollection = TableRowInfo.TableCells;
            }

            if (cellCollection == null)
            {
                e.Handled = true;
                return;
            }

            // The match is on both ColumnIndex and SectionIndex. For example, the lower section of
            // column 2 needs ColumnIndex 2 and SectionIndex 1.
            TableCellViewModel cellInfo = cellCollection.Where(c => c.Column.ColumnIndex == colIndex && c.SectionIndex == rowIndex).AsEnumerable().FirstOrDefault();

            // サ更新書式枠の場合はドロップを許可しない
            LayoutControlViewModel control = cellInfo.InputControl as LayoutControlViewModel;
            // A cell holding a supply-form control refuses every drop. The event is marked handled
            // with the effect still None.
            if (control != null)
            {
                if (control.IsSupplyForm)
                {
                    e.Handled = true;
                    return;
                }
            }

            ToolBoxItemDragArgs viewModelArgs = GetToolBoxItemDragArgs(e);
            if (viewModelArgs != null)
            {
                // Header and footer rows accept any InputFormItemViewModel except the string,
                // number and date text box types. Item rows accept only
                // DetailInputFormItemViewModel. For example, a string text box dragged over a
                // header cell leaves the effect at None, while the same text box would be refused
                // on an item row unless it is also a detail item.
                if (IsHeaderRow || IsFooterRow)
                {
                    if (viewModelArgs.ViewModelToDrop is InputFormItemViewModel
                        && !(viewModelArgs.ViewModelToDrop is StringTextBoxViewModel)
                        && !(viewModelArgs.ViewModelToDrop is NumTextBoxViewModel)
                        && !(viewModelArgs.ViewModelToDrop is DateTextBoxViewModel))
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                }
                else if (IsItemRow)
                {
                    if (viewModelArgs.ViewModelToDrop is DetailInputFormItemViewModel)
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                }
            }

            // Marking the event handled keeps ancestor DragOver handlers, which do not ask for
            // handled events, from overriding the effect chosen here.
            e.Handled = true;
        }

        /// <summary>
        /// Builds a brand-new control view model and a new cell view model from the dragged
        /// LayoutControlType. It links them through InputControl and then swaps the new cell in for
        /// the one at the drop position.
        /// </summary>
        private void ContentControl_Drop(object sender, DragEventArgs e)
        {
            ToolBoxItemDragArgs args = this.GetToolBoxItemDragArgs(e);
            if (args == null) { return; }
            var controlInfo = args.DraggingData;
            var info = controlInfo.LayoutControlType;

            LayoutControlViewModel viewModel = LayoutControlTypeHelper.ToViewModel(info);
            TableCellViewModel cellInfo = LayoutControlTypeHelper.ToCellViewModel(info);
            cellInfo.InputControl = viewModel as IInputtable;

            Grid content = sender as Grid;
            int row = Grid.GetRow(content);
            int col = Grid.GetColumn(content);

            // The change record opens before the collection is touched and closes only after the
            // grid has been rebuilt, so the swap and its display are recorded as one change.
            canvas.ExecuteBeginRecordChangesCommand();
 
            ObservableCollection<TableCellViewModel> cellCollection = null;
            if (this.IsItemRow)
            {
                cellCollection = TableInfo.TableItemRowLayout.TableCells;
            }
            else if (this.IsHeaderRow)
            {
                cellCollection = TableInfo.TableHeaderRow.TableCells;
            }
            else if (this.IsFooterRow)
            {
                cellCollection = TableInfo.TableFooterRow.TableCells;
            }

            // Finds the cell being replaced. When none exists at that position, the collection is
            // left unchanged, but the display is still refreshed below.
            TableCellViewModel oldCell = cellCollection.Where(c => c.Column.ColumnIndex == col && c.SectionIndex == row).AsEnumerable().FirstOrDefault();

            if (oldCell != null)
            {
                // The new cell takes its position and settings from the old one through
                // InitializeFrom. If it still has no Row afterwards, it is attached to this
                // control's row.
                cellInfo.InitializeFrom(oldCell);

                if (cellInfo.Row == null)
                {
                    cellInfo.Row = this.TableRowInfo;
                }
                // Remove then Add moves the replacement to the end of the collection. Lookups here
                // go by ColumnIndex and SectionIndex, so its position in the list does not matter.
                cellCollection.Remove(oldCell);
                cellCollection.Add(cellInfo);
                // These flags are set after the cell is added, from this control's own row flags.
                cellInfo.IsInFooter = this.IsFooterRow;
                cellInfo.IsInItemRowFooter = this.IsItemFooterRow;
            }

            // Points the context menu on the dropped-on panel at the new cell. Menu commands
            // themselves read the panel's DataContext through PlacementTarget.
            content.ContextMenu.DataContext = cellInfo;

            DisplayReflesh();
            canvas.ExecuteEndRecordChangesCommand();

            this.TableInfo.UpdateLayout(true);

            e.Handled = true;
        }
        /// <summary>
        /// Returns null when the drag carries no data in this format or the data is not a
        /// ToolBoxItemDragArgs. Drop and DragOver both stop at that null.
        /// </summary>
        private ToolBoxItemDragArgs GetToolBoxItemDragArgs(DragEventArgs e)
        {
            object dataFormat = e.Data.GetData(_format.Name);
            return (dataFormat as ToolBoxItemDragArgs);
        }

        /// <summary>
        /// Runs on right-button press, before the menu opens, so the shared menus show enable
        /// states for the cell actually clicked. Every relevant item is first reset to enabled and
        /// then disabled case by case.
        /// </summary>
        private void ContextMenu_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid content = sender as Grid;
            if (footerContextMenu != null)
            {
                if (content != null && content.ContextMenu == footerContextMenu)
                {

                    footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").IsEnabled = true;
                    footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").IsEnabled = true;
                    footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterDelete").IsEnabled = true;
                    footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").IsEnabled = true;

                    // Counts this row's section-0 cells, which is its column count.
                    var cellCount = TableRowInfo.TableCells.Where(cell => cell.SectionIndex == 0).Count();

                    // At 10 or more columns the left and right add items are disabled. At 1 or
                    // fewer, the FooterCellDelete item (which runs FooterColumnDeleteCommand) is
                    // disabled, so the last column cannot be removed. For example, 10 columns
                    // allow deleting but not adding, and 1 column allows adding but not deleting.
                    if (cellCount >= 10)
                    {
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").IsEnabled = false;
                    }
                    else if (cellCount <= 1)
                    {
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").IsEnabled = false;
                    }

                    var contentInfo = content.DataContext as TableCellViewModel;
                    // Supply-form tables additionally lose both add items and FooterCellDelete,
                    // leaving Property and FooterDelete enabled.
                    if (contentInfo.Table.IsSupplyForm)
                    {
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").IsEnabled = false;
                    }
                }
                // Queued on the dispatcher, so it runs after the current input handling and reads
                // the canvas selection as it stands then. With more than one item selected, all
                // four structural footer items are disabled. This deferred check runs whenever the
                // footer menu exists, whichever panel was clicked.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (canvas.Selection.Count() > 1)
                    {
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterDelete").IsEnabled = false;
                        footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").IsEnabled = false;
                    }
                }));
            }

            if (cellContextMenu != null)
            {
                // CellDelete starts enabled. It is disabled when the cell has no input control to
                // delete or the row is an item-footer row, matching InitializeCell, which marks
                // such containers as not deletable.
                if (content != null && content.ContextMenu == cellContextMenu)
                {
                    cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellDelete").IsEnabled = true;
                    var contentInfo = content.DataContext as TableCellViewModel;

                    if (contentInfo.InputControl == null || IsItemFooterRow)
                    {
                        cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellDelete").IsEnabled = false;
                    }

                }
                // Same deferred multi-selection check as for the footer menu, limited to
                // CellDelete.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (canvas.Selection.Count() > 1)
                    {
                        cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellDelete").IsEnabled = false;
                    }
                }));
            }
            // Raised after the enable states are set, so ancestor handlers of PreviewContextMenu
            // see the final menu state.
            RaisePreviewContextMenuEvent();
        }

        #region UIHelpers
        /// <summary>
        /// Bubbling event that carries an EditorTableUpdateRequestEventArgs built in
        /// RaiseUpdateRequest.
        /// </summary>
        public static RoutedEvent UpdateRequestEvent = EventManager.RegisterRoutedEvent("UpdateRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTableRow));

        private void RaiseUpdateRequest()
        {
            EditorTableUpdateRequestEventArgs args = new EditorTableUpdateRequestEventArgs(EditorTableRow.UpdateRequestEvent);
            this.RaiseEvent(args);
        }

        public event RoutedEventHandler UpdateRequest
        {
            add { AddHandler(UpdateRequestEvent, value); }
            remove { RemoveHandler(UpdateRequestEvent, value); }
        }

        /// <summary>
        /// Raised after a splitter drag, once the row's cells hold the new widths. Its args carry
        /// the resized row.
        /// </summary>
        public static RoutedEvent ColumnResizedEvent = EventManager.RegisterRoutedEvent("ColumnResized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTableRow));
        public event RoutedEventHandler ColumnResized
        {
            add { AddHandler(ColumnResizedEvent, value); }
            remove { RemoveHandler(ColumnResizedEvent, value); }
        }
        /// <summary>
        /// Copies each grid column's width into every cell of this row that has that ColumnIndex,
        /// in every section. ActualWidth is used when it is non-zero; otherwise the declared Width
        /// value is used. For example, a column rendered 120 pixels wide gives 120 to each cell at
        /// that index. The trailing zero-width column has no cells, so nothing is written for it.
        /// </summary>
        private void RaiseColumnResized()
        {
            for (int i = 0; i < this.CustomBaseGrid.ColumnDefinitions.Count; i++)
            {
                foreach (var col in this.TableRowInfo.TableCells.Where(col => col.Column.ColumnIndex == i))
                {
                    col.ColumnWidth = this.CustomBaseGrid.ColumnDefinitions[i].ActualWidth != 0 ?
                        this.CustomBaseGrid.ColumnDefinitions[i].ActualWidth : this.CustomBaseGrid.ColumnDefinitions[i].Width.Value;
                }
            }

            var args = new ColumnResizedEventArgs(EditorTableRow.ColumnResizedEvent);
            args.TableRowInfo = this.TableRowInfo;
            this.RaiseEvent(args);
        }

        public static RoutedEvent PreviewContextMenuEvent = EventManager.RegisterRoutedEvent("PreviewContextMenu", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorTableRow));

        public event RoutedEventHandler PreviewContextMenu
        {
            add { AddHandler(PreviewContextMenuEvent, value); }
            remove { RemoveHandler(PreviewContextMenuEvent, value); }
        }

        private void RaisePreviewContextMenuEvent()
        {
            this.RaiseEvent(new RoutedEventArgs(PreviewContextMenuEvent));
        }
        #endregion

        #region 表示初期化
        /// <summary>
        /// Works incrementally and in a fixed order. First the trailing zero-width column from the
        /// previous build is removed, along with one splitter and all children in it, so the column
        /// count matches real cells again. Then rows, columns, cell panels (or their removal for
        /// dummy rows), lines and data contexts are rebuilt. Finally one line in the last real
        /// column is removed and the zero-width column is appended again.
        /// </summary>
        void DisplayGridInit()
        {
            // Both models are needed. Until both are set, the grid stays as it is.
            if (TableInfo == null || TableRowInfo == null) { return; }

            if (this.CustomBaseGrid.ColumnDefinitions.Count > 0)
            {
                this.RemoveGridSplitter();

                for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
                {
                    if (CustomBaseGrid.ColumnDefinitions.Count - 1 == Grid.GetColumn(CustomBaseGrid.Children[i]))
                    {
                        CustomBaseGrid.Children.RemoveAt(i);
                    }
                }

                CustomBaseGrid.ColumnDefinitions.RemoveAt(CustomBaseGrid.ColumnDefinitions.Count - 1);
            }

            this.CreateGridRows();
            this.CreateGridColumns();

            if (!IsDummyRow)
            {
                this.CreateInnerContents();
            }
            else
            {
                this.ClearInnerContents();
            }
            this.CreateAllLine();

            this.SetDataContext();

            this.RemoveGridLine();
            this.CreateDummyColumnDefinition();
        }

        /// <summary>
        /// Grows or shrinks the grid rows to SectionCount. When shrinking, it also removes every
        /// child placed in a dropped row. Heights are star-sized: one section fills the row, and
        /// otherwise the first two rows share it equally at 0.5 star each.
        /// </summary>
        private void CreateGridRows()
        {
            if (CustomBaseGrid.RowDefinitions.Count < TableRowInfo.TableRowLayout.SectionCount)
            {
                for (int i = CustomBaseGrid.RowDefinitions.Count; i < TableRowInfo.TableRowLayout.SectionCount; i++)
                {
                    RowDefinition newRow = new RowDefinition();
                    CustomBaseGrid.RowDefinitions.Add(newRow);
                }
            }
            else if (CustomBaseGrid.RowDefinitions.Count > TableRowInfo.TableRowLayout.SectionCount)
            {
                for (int i = CustomBaseGrid.RowDefinitions.Count - 1; i >= TableRowInfo.TableRowLayout.SectionCount; i--)
                {
                    for (int j = CustomBaseGrid.Children.Count - 1; j >= 0; j--)
                    {
                        if (i == Grid.GetRow(CustomBaseGrid.Children[j]))
                        {
                            CustomBaseGrid.Children.RemoveAt(j);
                        }
                    }
                    CustomBaseGrid.RowDefinitions.RemoveAt(i);
                }
            }

            // The minimum height of 0.5 cm is converted to pixels by DoubleHelper.CmToPixcel.
            CustomBaseGrid.MinHeight = DoubleHelper.CmToPixcel(0.5);

            if (TableRowInfo.TableRowLayout.SectionCount == 1)
            {
                CustomBaseGrid.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Star);
            }
            else
            {
                CustomBaseGrid.RowDefinitions[0].Height = new GridLength(0.5, GridUnitType.Star);
                CustomBaseGrid.RowDefinitions[1].Height = new GridLength(0.5, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The number of columns follows this row's section-0 cells, ordered by ColumnIndex. Each
        /// new column gets a 0.5 cm minimum width and its own splitter. Dropped columns take with
        /// them every child placed in them, including splitters and lines.
        /// </summary>
        private void CreateGridColumns()
        {
            var columnInfo = TableRowInfo.TableCells.
                Where(cell => cell.SectionIndex == 0).
                OrderBy(col => col.Column.ColumnIndex).AsEnumerable().
                ToList();

            // The table's columns are ordered here, and columns[i] below is the i-th by
            // ColumnIndex, matched by position rather than by equal index.
            var columns = TableInfo.TableColumns.OrderBy(col => col.ColumnIndex).ToList();

            if (CustomBaseGrid.ColumnDefinitions.Count < columnInfo.Count)
            {
                for (int i = CustomBaseGrid.ColumnDefinitions.Count; i < columnInfo.Count; i++)
                {
                    ColumnDefinition newCol = new ColumnDefinition();
                    newCol.MinWidth = DoubleHelper.CmToPixcel(0.5);
                    CustomBaseGrid.ColumnDefinitions.Add(newCol);
                    CreateGridSplitter(i);

                }
            }
            else if (CustomBaseGrid.ColumnDefinitions.Count > columnInfo.Count)
            {
                for (int i = CustomBaseGrid.ColumnDefinitions.Count - 1; i >= columnInfo.Count; i--)
                {
                    for (int j = CustomBaseGrid.Children.Count - 1; j >= 0; j--)
                    {
                        if (i == Grid.GetColumn(CustomBaseGrid.Children[j]))
                        {
                            CustomBaseGrid.Children.RemoveAt(j);
                        }
                    }
                    CustomBaseGrid.ColumnDefinitions.RemoveAt(i);
                }
            }

            for (int i = 0; i < CustomBaseGrid.ColumnDefinitions.Count; i++)
            {
                ColumnDefinition col = CustomBaseGrid.ColumnDefinitions[i];
                // Clears the previous width binding first, so a rebuild after switching IsUseTable
                // does not leave the column bound to the old source.
                BindingOperations.ClearBinding(col, ColumnDefinition.WidthProperty);
                if (!IsUseTable)
                {
                    // A zero cell width is replaced by 0.5 cm and written back to the cell before
                    // binding. The TwoWay binding then lets splitter drags update the cell's
                    // ColumnWidth directly. If several cells share an index, the last binding set
                    // wins.
                    foreach (var tableCell in columnInfo.Where(cell => cell.Column.ColumnIndex == i))
                    {
                        tableCell.ColumnWidth = tableCell.ColumnWidth == 0 ? DoubleHelper.CmToPixcel(0.5) : tableCell.ColumnWidth;
                        col.Width = new GridLength(tableCell.ColumnWidth, GridUnitType.Pixel);
                        Binding b = new Binding("ColumnWidth")
                        {
                            Source = tableCell,
                            Mode = BindingMode.TwoWay,
                            Converter = new Framework.GridLengthConverter()
                        };

                        col.SetBinding(ColumnDefinition.WidthProperty, b);

                    }
                }
                else
                {
                    // Grid columns beyond the table's column count get no binding and keep their
                    // current width.
                    if (TableInfo.TableColumns.Count > i)
                    {
                        col.Width = new GridLength(columns[i].ColumnWidth, GridUnitType.Pixel);
                        Binding b = new Binding("ColumnWidth")
                        {
                            Source = columns[i],
                            Mode = BindingMode.TwoWay,
                            Converter = new Framework.GridLengthConverter()
                        };

                        col.SetBinding(ColumnDefinition.WidthProperty, b);

                    }
                }

            }
        }

        /// <summary>
        /// Removes only inner cell Grids and leaves splitters and lines in place, so a dummy row
        /// still shows its column structure.
        /// </summary>
        private void ClearInnerContents()
        {
            for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                Grid content = this.CustomBaseGrid.Children[i] as Grid;
                if (content != null)
                {
                    this.CustomBaseGrid.Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Visits every section-column position. An existing inner Grid there is reused, otherwise
        /// a new one is created. Either way the panel's DataContext is the matching cell and its
        /// content comes from InitializeCell.
        /// </summary>
        private void CreateInnerContents()
        {
            for (int rowIndex = 0; rowIndex < TableRowInfo.TableRowLayout.SectionCount; rowIndex++)
            {
                for (int colIndex = 0; colIndex < CustomBaseGrid.ColumnDefinitions.Count; colIndex++)
                {
                    // Grid作成
                    bool hasInnerContent = false;
                    Grid content = null;
                    foreach (UIElement element in CustomBaseGrid.Children)
                    {
                        Grid inner = element as Grid;

                        if (inner != null)
                        {
                            if (colIndex == Grid.GetColumn(inner) && rowIndex == Grid.GetRow(inner))
                            {
                                hasInnerContent = true;
                                content = inner;
                                break;
                            }
                        }
                    }
                    // Reused panels rebuild their content first. They receive a menu only when the
                    // table is not a supply form; otherwise they keep the menu they already had.
                    if (hasInnerContent)
                    {
                        InitializeCell(content, colIndex, rowIndex);

                        content.DataContext = TableRowInfo.TableCells.Where(c =>
                            c.Column.ColumnIndex == colIndex &&
                            c.SectionIndex == rowIndex).AsEnumerable().
                            FirstOrDefault();

                        if (IsFooterRow)
                        {
                            if (TableInfo != null && !TableInfo.IsSupplyForm)
                            {
                                content.ContextMenu = CreateFooterContextMenu();
                            }
                            content.DataContext = TableRowInfo.TableCells.Where(c =>
                                c.Column.ColumnIndex == colIndex &&
                                c.SectionIndex == rowIndex).AsEnumerable().
                                FirstOrDefault();
                        }
                        else
                        {
                            if (TableInfo != null && !TableInfo.IsSupplyForm)
                            {
                                content.ContextMenu = CreateCellContextMenu();
                            }
                            content.DataContext = TableRowInfo.TableCells.Where(c =>
                                    c.Column.ColumnIndex == colIndex &&
                                    c.SectionIndex == rowIndex).AsEnumerable().
                                    FirstOrDefault();
                        }

                    }
                    else
                    {
                        // New panels get drag, drop and right-click handlers here, which Unloaded
                        // detaches. A Transparent rather than null background makes the empty area
                        // hit-testable for drops and right-clicks.
                        content = new Grid();
                        content.DragOver += new DragEventHandler(ContentControl_DragOver);
                        content.Drop += new DragEventHandler(ContentControl_Drop);
                        content.PreviewMouseRightButtonDown += new MouseButtonEventHandler(ContextMenu_PreviewMouseRightButtonDown);
                        content.Background = Brushes.Transparent;
                        KeyboardNavigation.SetIsTabStop(content, false);

                        if (IsFooterRow)
                        {
                            content.DataContext = TableRowInfo.TableCells.Where(c =>
                                c.Column.ColumnIndex == colIndex &&
                                c.SectionIndex == rowIndex).AsEnumerable().
                                FirstOrDefault();

                            // For new panels the menu depends on the cell's own control rather
                            // than the table: no menu is attached when that control is a
                            // supply-form control.
                            LayoutControlViewModel control = (content.DataContext as TableCellViewModel).InputControl as LayoutControlViewModel;
                            if (control == null || !control.IsSupplyForm)
                            {
                                content.ContextMenu = CreateFooterContextMenu();
                            }
                        }
                        else
                        {
                            content.DataContext = TableRowInfo.TableCells.Where(c =>
                                c.Column.ColumnIndex == colIndex &&
                                c.SectionIndex == rowIndex).AsEnumerable().
                                FirstOrDefault();

                            LayoutControlViewModel control = (content.DataContext as TableCellViewModel).InputControl as LayoutControlViewModel;
                            if (control == null || !control.IsSupplyForm)
                            {
                                content.ContextMenu = CreateCellContextMenu();
                            }
                        }

                        // Z-index 10 keeps cell panels below the lines (50) and splitters (100).
                        // Row and column are set before the panel is added, and content is built
                        // after.
                        Panel.SetZIndex(content, 10);
                        Grid.SetColumn(content, colIndex);
                        Grid.SetRow(content, rowIndex);
                        CustomBaseGrid.Children.Add(content);
                        InitializeCell(content, colIndex, rowIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds one panel's content for the cell at the given column and section. If no such
        /// cell exists, the panel is left untouched.
        /// </summary>
        private void InitializeCell(Grid content, int column, int section)
        {
            TableCellViewModel cell = TableRowInfo.TableCells.Where(c =>
                c.Column.ColumnIndex == column &&
                c.SectionIndex == section).AsEnumerable().
                FirstOrDefault();

            if (cell != null)
            {
                // Item-footer rows make the whole row the selection target instead of the cell, in
                // line with Property_Click showing the row's properties for them.
                object source = cell;
                if (IsItemFooterRow)
                {
                    source = TableRowInfo;
                }
                content.Children.Clear();
                LayoutContainerItem container = new LayoutContainerItem();

                // Empty footer cells are filled in the model itself: a new static label view model
                // is created, wired to the cell's parent, founder, table and parent content, and
                // stored as the cell's InputControl. The container is marked not deletable.
                if (cell.InputControl == null)
                {
                    if (IsFooterRow)
                    {
                        var label = (StaticLabelViewModel)LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label);
                        label.Parent = cell.Parent;
                        label.Founder = cell.Founder;

                        if (label is TableContentViewModel)
                        {
                            ((TableContentViewModel)(FormChildViewModel)label).Table = cell.Table;
                        }

                        if (label is TableContentViewModel)
                        {
                            label.ParentContent = cell.ParentContent;
                        }

                        cell.InputControl = label;
                        content.Children.Add(container);
                        container.Content = cell.InputControl;
                        container.SelectionContent = source;
                        container.CanDelete = false;
                        container.IsUseDefaultContextMenu = true;
                    }
                    else
                    {
                        // Empty non-footer cells show a TextBlock placeholder whose background
                        // follows the cell's Background. The panel is made non-focusable and the
                        // placeholder cannot be deleted.
                        TextBlock block = new TextBlock();

                        container.Content = block;
                        Binding b = new Binding("Background")
                        {
                            Source = cell,
                        };

                        block.SetBinding(TextBlock.BackgroundProperty, b);
                        container.SelectionContent = source;
                        container.IsUseDefaultContextMenu = true;
                        container.CanDelete = false;
                        content.Children.Add(container);
                        content.Focusable = false;
                    }
                }
                else
                {
                    // Cells with a control are focusable and deletable, except in item-footer
                    // rows.
                    content.Children.Add(container);
                    content.Focusable = true;
                    container.Content = cell.InputControl;
                    container.SelectionContent = source;
                    container.CanDelete = !IsItemFooterRow;
                    container.IsUseDefaultContextMenu = true;
                }
            }
        }
        /// <summary>
        /// Touches only Canvas children at each section-column position, giving each the unique
        /// cell there. SingleOrDefault throws if two cells share a position. The inner cell panels
        /// built in this class are Grid, so they are not affected. The local named canvas shadows
        /// the field.
        /// </summary>
        private void SetDataContext()
        {
            for (int rowIndex = 0; rowIndex < TableRowInfo.TableRowLayout.SectionCount; rowIndex++)
            {
                for (int colIndex = 0; colIndex < CustomBaseGrid.ColumnDefinitions.Count; colIndex++)
                {
                    foreach (UIElement element in CustomBaseGrid.Children)
                    {
                        Canvas canvas = element as Canvas;
                        if (canvas != null && colIndex == Grid.GetColumn(canvas) && rowIndex == Grid.GetRow(canvas))
                        {
                            var cellInfo = TableRowInfo.TableCells.
                                SingleOrDefault(cell => cell.SectionIndex == rowIndex && cell.Column.ColumnIndex == colIndex);
                            if (canvas.DataContext == cellInfo)
                            {
                                break;
                            }
                            canvas.DataContext = cellInfo;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every existing Line first, so repeated rebuilds do not stack lines. Then it
        /// draws the section divider and the column dividers. It does nothing while the grid has no
        /// columns.
        /// </summary>
        private void CreateAllLine()
        {
            if (CustomBaseGrid.ColumnDefinitions.Count == 0) { return; }

            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                Line l = CustomBaseGrid.Children[i] as Line;
                if (l != null)
                {
                    CustomBaseGrid.Children.RemoveAt(i);
                }
            }
            // 下線
            if (CustomBaseGrid.RowDefinitions.Count > 1)
            {
                Line line = new Line();
                line.Stroke = Brushes.LightGray;
                line.StrokeThickness = 1;
                line.X1 = 0;
                line.Y1 = line.Y2 = CustomBaseGrid.RowDefinitions[0].ActualHeight;
                line.AllowDrop = false;
                Binding b = new Binding("ActualWidth")
                {
                    Source = CustomBaseGrid,
                    Mode = BindingMode.OneWay
                };
                line.SetBinding(Line.X2Property, b);

                line.VerticalAlignment = VerticalAlignment.Bottom;
                line.HorizontalAlignment = HorizontalAlignment.Stretch;
                Grid.SetColumnSpan(line, CustomBaseGrid.ColumnDefinitions.Count);
                Grid.SetRow(line, 0);
                Panel.SetZIndex(line, 50);
                CustomBaseGrid.Children.Add(line);
            }
            {
                double left = 0;

                var columnInfo = TableRowInfo.TableCells.
                    Where(cell => cell.SectionIndex == 0).
                    OrderBy(col => col.Column.ColumnIndex).ToList();
                // 縦線
                for (int i = 0; i < CustomBaseGrid.ColumnDefinitions.Count - 1; i++)
                {
                    // The x position is a running sum of section-0 cell widths in ColumnIndex
                    // order. For example, with widths 100 and 80, the lines
                    // sit at 100 and 180.
                    left += columnInfo[i].ColumnWidth;

                    this.CreateLine(left, i);
                }
            }
        }
        /// <summary>
        /// Removes at most one Line: the first found from the end that sits in the last column.
        /// DisplayGridInit calls it before the zero-width column is added back, so that column is
        /// the last real one.
        /// </summary>
        private void RemoveGridLine()
        {
            for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                Line line = this.CustomBaseGrid.Children[i] as Line;
                if (line != null && CustomBaseGrid.ColumnDefinitions.Count - 1 == Grid.GetColumn(line))
                {
                    this.CustomBaseGrid.Children.Remove(line);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes at most one splitter, from the last column. DisplayGridInit calls it while the
        /// zero-width column from the previous build is still last.
        /// </summary>
        private void RemoveGridSplitter()
        {
            for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                GridSplitter g = this.CustomBaseGrid.Children[i] as GridSplitter;
                if (g != null && CustomBaseGrid.ColumnDefinitions.Count - 1 == Grid.GetColumn(g))
                {
                    this.CustomBaseGrid.Children.Remove(g);
                    return;
                }
            }
        }

        /// <summary>
        /// With the default resize behaviour, a right-aligned splitter resizes its own column and
        /// the next one. This zero-width column gives the last real column's splitter a neighbour
        /// to resize against.
        /// </summary>
        private void CreateDummyColumnDefinition()
        {
            ColumnDefinition col = new ColumnDefinition();
            col.MinWidth = 0;
            col.Width = new GridLength(0, GridUnitType.Pixel);
            this.CustomBaseGrid.ColumnDefinitions.Add(col);
        }

        /// <summary>
        /// Each splitter is a 4-pixel transparent strip on the right edge of its column, spanning
        /// every section. At z-index 100 it sits above lines and cell panels, so it stays
        /// grabbable.
        /// </summary>
        private void CreateGridSplitter(int colIndex)
        {
            GridSplitter splitter = new GridSplitter();
            splitter.Background = Brushes.Transparent;
            splitter.Width = 4;
            splitter.Margin = new Thickness(0);
            splitter.HorizontalAlignment = HorizontalAlignment.Right;
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            splitter.ResizeDirection = GridResizeDirection.Columns;
            splitter.AllowDrop = false;
            splitter.IsTabStop = false;
            splitter.Focusable = false;
            // Swallowing key presses stops keyboard resizing, so widths change only through mouse
            // drags, which are bracketed by the record-changes commands.
            splitter.PreviewKeyDown += new System.Windows.Input.KeyEventHandler((object s, System.Windows.Input.KeyEventArgs e) =>
            {
                e.Handled = true;
            });
            splitter.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(GridSplitter_DragStarted);
            splitter.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(GridSplitter_DragCompleted);
            Grid.SetRowSpan(splitter, TableRowInfo.TableRowLayout.SectionCount);
            Grid.SetColumn(splitter, colIndex);

            Panel.SetZIndex(splitter, 100);
            this.CustomBaseGrid.Children.Add(splitter);
            // Splitters are disabled for supply-form tables, so their column widths cannot be
            // dragged.
            if (TableInfo != null)
            {
                splitter.IsEnabled = !TableInfo.IsSupplyForm;
            }
        }
        /// <summary>
        /// Draws a vertical divider at X = left, with its height bound to the grid's ActualHeight.
        /// It is placed in the given column across every section and takes its style from the
        /// table's vertical border setting.
        /// </summary>
        private void CreateLine(double left, int colIndex)
        {
            Line line = new Line();
            line.X1 = line.X2 = left;
            line.Y1 = 0;
            Binding b = new Binding("ActualHeight")
            {
                Source = CustomBaseGrid,
                Mode = BindingMode.OneWay
            };
            line.SetBinding(Line.Y2Property, b);
            line.VerticalAlignment = VerticalAlignment.Stretch;
            line.HorizontalAlignment = HorizontalAlignment.Right;
            line.AllowDrop = false;

            this.SetLineStyle(line);

            Grid.SetRowSpan(line, TableRowInfo.TableRowLayout.SectionCount);
            Grid.SetColumn(line, colIndex);
            Panel.SetZIndex(line, 50);
            this.CustomBaseGrid.Children.Add(line);
        }

        /// <summary>
        /// Scans the grid's children in order for a Line placed in the given column.
        /// </summary>
        private Line FindTarget(int index)
        {
            Line target = null;
            foreach (UIElement element in CustomBaseGrid.Children)
            {
                target = element as Line;

                if (target != null && index == Grid.GetColumn(target))
                {
                    return target;
                }
            }
            return target;
        }

        /// <summary>
        /// Maps the table's vertical border type onto the shape. Dash is 1 pixel with 5-on/5-off
        /// dashes, Dot is 1 pixel with 2-on/2-off, 太線 is a solid 3 pixels and Solid is 1 pixel. Any
        /// other value sets thickness 0, so no line shows. Dash lengths are in multiples of the
        /// stroke thickness.
        /// </summary>
        private void SetLineStyle(Shape shape)
        {
            shape.Fill = Brushes.Transparent;
            shape.Stroke = TableInfo.TableBorder.VerticalLine.LineBrush;
            switch (TableInfo.TableBorder.VerticalLine.LineType)
            {

                case LineType.Dash:
                    shape.StrokeThickness = 1;
                    shape.StrokeDashArray.Add(5);
                    shape.StrokeDashArray.Add(5);
                    break;

                case LineType.Dot:
                    shape.StrokeThickness = 1;
                    shape.StrokeDashArray.Add(2);
                    shape.StrokeDashArray.Add(2);
                    break;

                case LineType.太線:
                    shape.StrokeThickness = 3;
                    break;

                case LineType.Solid:
                    shape.StrokeThickness = 1;
                    break;

                default:
                    shape.StrokeThickness = 0;
                    break;
            }
        }

        /// <summary>
        /// One instance of each menu per control, taken from the control's Resources on first use
        /// and shared by all its cell panels. The clicked cell is found through PlacementTarget.
        /// </summary>
        ContextMenu cellContextMenu;
        ContextMenu footerContextMenu;
        private ContextMenu CreateCellContextMenu()
        {
            // Click handlers are hooked only on first creation, so repeated calls do not subscribe
            // twice. Unloaded unhooks the same handlers.
            if (this.cellContextMenu == null)
            {
                this.cellContextMenu = this.Resources["CellContextMenu"] as ContextMenu;
                this.cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellProperty").Click += new RoutedEventHandler(Property_Click);
                this.cellContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "CellDelete").Click += new RoutedEventHandler(CellDelete_Click);
            }

            return this.cellContextMenu;
        }
        private ContextMenu CreateFooterContextMenu()
        {
            if (this.footerContextMenu == null)
            {
                this.footerContextMenu = this.Resources["FooterContextMenu"] as ContextMenu;
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterProperty").Click += new RoutedEventHandler(Property_Click);
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterLeftAdd").Click += new RoutedEventHandler(LeftAdd_Click);
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterRightAdd").Click += new RoutedEventHandler(RightAdd_Click);
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterDelete").Click += new RoutedEventHandler(FooterDelete_Click);
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterCellDelete").Click += new RoutedEventHandler(FooterCellDelete_Click);
            }

            return this.footerContextMenu;
        }

        /// <summary>
        /// Finds the clicked cell through the menu's PlacementTarget DataContext. For other rows it
        /// shows that cell's properties, through the LayoutViewModel that is the table's
        /// ParentContent. Nothing happens when the cell or that layout is missing.
        /// </summary>
        private void Property_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;
            if (!IsItemFooterRow)
            {
                if (cellInfo != null)
                {
                    LayoutViewModel layout = cellInfo.Table.ParentContent as LayoutViewModel;
                    if (layout != null)
                    {
                        layout.ShowLayoutPropertyCommand.Execute(cellInfo);
                    }
                }
            }
            // 明細以下のフッタ部の場合、親のTableRow
            else
            {
                if (cellInfo != null)
                {
                    TableRowViewModel row = cellInfo.Row;
                    LayoutViewModel layout = row.Table.ParentContent as LayoutViewModel;
                    if (layout != null)
                    {
                        layout.ShowLayoutPropertyCommand.Execute(row);
                    }
                }
            }

        }
        /// <summary>
        /// Deletes the cell's input control by passing it as a one-element array to the table's
        /// DeleteControlCommand, recorded as one change.
        /// </summary>
        private void CellDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;

            canvas.ExecuteBeginRecordChangesCommand();
            cellInfo.Table.DeleteControlCommand.Execute(new IInputtable[] { cellInfo.InputControl });
            canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// Asks the table to add a footer column to the left of the clicked cell, recorded as one
        /// change. The right-click handler disables this at 10 or more columns.
        /// </summary>
        private void LeftAdd_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;

            canvas.ExecuteBeginRecordChangesCommand();
            cellInfo.Table.FooterLeftColumnAddCommand.Execute(cellInfo);
            canvas.ExecuteEndRecordChangesCommand();
        }
        /// <summary>
        /// Same as LeftAdd_Click but through FooterRightColumnAddCommand.
        /// </summary>
        private void RightAdd_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;

            canvas.ExecuteBeginRecordChangesCommand();
            cellInfo.Table.FooterRightColumnAddCommand.Execute(cellInfo);
            canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// The FooterDelete item runs the table's FooterCellDeleteCommand for the clicked cell,
        /// recorded as one change.
        /// </summary>
        private void FooterDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;

            canvas.ExecuteBeginRecordChangesCommand();
            cellInfo.Table.FooterCellDeleteCommand.Execute(cellInfo);
            canvas.ExecuteEndRecordChangesCommand();
        }
        /// <summary>
        /// The FooterCellDelete item runs FooterColumnDeleteCommand. This is the item the
        /// right-click handler disables when only one column remains.
        /// </summary>
        private void FooterCellDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            FrameworkElement control = ((ContextMenu)item.Parent).PlacementTarget as FrameworkElement;
            TableCellViewModel cellInfo = control.DataContext as TableCellViewModel;

            canvas.ExecuteBeginRecordChangesCommand();
            cellInfo.Table.FooterColumnDeleteCommand.Execute(cellInfo);
            canvas.ExecuteEndRecordChangesCommand();
        }
        #endregion
    }
}
