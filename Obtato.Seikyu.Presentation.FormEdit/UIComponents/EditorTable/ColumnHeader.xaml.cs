/*
 * Builds a WPF header row for a table editor from the TableInfo view model. Grid column 0 is a
 * fixed 20-pixel row-number cell, columns 1..N mirror TableColumns in ColumnIndex order, and a
 * zero-width dummy column is kept last after every build. DisplayGridInit rebuilds this layout
 * incrementally on load, on TableInfo change and on each TableColumns collection change, and
 * SetDataBinding then two-way binds every column width to its view model. Splitter drags and the
 * context-menu commands run between the canvas's begin and end record-changes commands, and a
 * finished drag also matches the footer row's total width to the header's. Resizes and
 * context-menu openings are reported through bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.PresentationCore.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable {

    /// <summary>
    /// 表の列ヘッダ View.
    /// </summary>
    [CoverageExclusive(@"Viewクラスのため")]
    public sealed partial class ColumnHeader {
        /// <summary>
        /// Set only in ColumnHeader_Loaded, so the drag and menu handlers that use it depend on the
        /// control having loaded first.
        /// </summary>
        private LayoutCanvas canvas;

        public static readonly DependencyProperty TableInfoProperty = DependencyProperty.Register("TableInfo",
            typeof (Common.UIComponents.TableViewModel), typeof (ColumnHeader),
            new FrameworkPropertyMetadata(null, OnTableInfoChanged));

        public Common.UIComponents.TableViewModel TableInfo {
            get { return (Common.UIComponents.TableViewModel) GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        /// <summary>
        /// Redraws at once only when already loaded; before that, ColumnHeader_Loaded performs the
        /// first build.
        /// </summary>
        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            ColumnHeader view = (ColumnHeader) sender;

            if (view.IsLoaded) {
                view.DisplayGridInit();
            }

            // 前回の分は削除
            if (view.TableInfo != null) {
                // The old collection is detached only when the new value is non-null; clearing
                // TableInfo relies on ColumnHeader_Unloaded having detached it already.
                var oldValue = args.OldValue as Common.UIComponents.TableViewModel;
                if (oldValue != null) {
                    oldValue.TableColumns.CollectionChanged -= view._collectionChanged;
                }

                // イベントを追加
                var newValue = args.NewValue as Common.UIComponents.TableViewModel;
                if (newValue != null) {
                    // Removing before adding keeps one subscription when the same view model is
                    // assigned again.
                    newValue.TableColumns.CollectionChanged -= view._collectionChanged;
                    newValue.TableColumns.CollectionChanged += view._collectionChanged;
                }
            }

            // Casting null to the view model type succeeds, so clearing TableInfo still raises the
            // routed event with a null NewValue.
            var routedArgs = new RoutedPropertyChangedEventArgs<Common.UIComponents.TableViewModel>(
                (Common.UIComponents.TableViewModel) args.OldValue, (Common.UIComponents.TableViewModel) args.NewValue,
                TableInfoChangedEvent);

            view.OnTableInfoChanged(routedArgs);
        }

        /// <summary>
        /// Bubbles, so containers can listen for a table swap without holding a reference to this
        /// header.
        /// </summary>
        public static readonly RoutedEvent TableInfoChangedEvent =
            EventManager.RegisterRoutedEvent("TableInfoChanged", RoutingStrategy.Bubble,
                typeof (RoutedPropertyChangedEventHandler<Common.UIComponents.TableViewModel>), typeof (ColumnHeader));

        public event RoutedPropertyChangedEventHandler<Common.UIComponents.TableViewModel> TableInfoChanged {
            add { AddHandler(TableInfoChangedEvent, value); }
            remove { RemoveHandler(TableInfoChangedEvent, value); }
        }

        private void OnTableInfoChanged(RoutedPropertyChangedEventArgs<Common.UIComponents.TableViewModel> args) {
            RaiseEvent(args);
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof (bool), typeof (ColumnHeader),
                new UIPropertyMetadata(false));

        public bool IsActive {
            get { return (bool) GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        // 選択状態のときの、境界線を塗るブラシ。
        private static readonly SolidColorBrush _selectBorderBrush;

        // 選択状態のときの、境界内側を塗るブラシ。
        private static readonly SolidColorBrush _selectBackgroundBrush;

        /// <summary>
        /// Frozen brushes are immutable, which lets every ColumnHeader instance share these two
        /// without copying.
        /// </summary>
        static ColumnHeader() {
            // 一度だけ色を作ればいいので、static で作っておきます。
            _selectBorderBrush =
                new SolidColorBrush((Color) ColorConverter.ConvertFromString("#FFFF93A2"));
            _selectBorderBrush.Freeze();
            _selectBackgroundBrush =
                new SolidColorBrush((Color) ColorConverter.ConvertFromString("#FFFFB6C1"));
            _selectBackgroundBrush.Freeze();
        }

        public static RoutedEvent ColumnResizedEvent = EventManager.RegisterRoutedEvent("ColumnResized",
            RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (ColumnHeader));
        public static RoutedEvent PreviewContextMenuEvent = EventManager.RegisterRoutedEvent("PreviewContextMenu",
            RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (ColumnHeader));

        /// <summary>
        /// Holding one delegate instance in this field lets the -= calls remove exactly the handler
        /// that was added; the initial empty lambda keeps the field non-null until the constructor
        /// assigns the redraw handler.
        /// </summary>
        private System.Collections.Specialized.NotifyCollectionChangedEventHandler _collectionChanged = (param0, param1) => { };


        public ColumnHeader() {
            InitializeComponent();
            Loaded += ColumnHeader_Loaded;
            Unloaded += ColumnHeader_Unloaded;
            _collectionChanged = (s, e) => DisplayGridInit();
        }


        /// <summary>
        /// Public entry point for forcing a full header rebuild from outside the control.
        /// </summary>
        public void DisplayReflesh() {
            DisplayGridInit();
        }

        private void ColumnHeader_Loaded(object sender, RoutedEventArgs e) {
            // The canvas is looked up from the visual tree, which is only possible once the
            // control is loaded.
            canvas = LayoutCanvas.GetCanvasFrom(this);
            DisplayGridInit();
        }

        private void ColumnHeader_Unloaded(object sender, RoutedEventArgs e) {
            // Detaching these means later Loaded or Unloaded events on this instance no longer
            // rebuild or tear down the header.
            Loaded -= ColumnHeader_Loaded;
            Unloaded -= ColumnHeader_Unloaded;
            if (TableInfo != null && TableInfo.TableColumns != null) {
                TableInfo.TableColumns.CollectionChanged -= _collectionChanged;
            }
            // Setting null goes through OnTableInfoChanged and raises TableInfoChanged with a null
            // new value.
            TableInfo = null;
            // Windowアクセス有りのバインディングを除去
            this.RemoveChildsBindings<DependencyObject>();
            // Windowアクセス有りのChildコントロールを除去
            WindowResouceHelper.RemoveChildren(this);
            // Windowアクセス有りのDataContextを除去
            DataContext = null;
        }


        /// <summary>
        /// 列幅変更時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {

                // ヘッダ領域とフッタ行の表幅を比較
                double headerColumnWidthTotal = TableInfo.TableColumns.Sum(nn => nn.ColumnWidth);  // ヘッダ領域列幅
                // Only section 0 is summed, as one full row width of the footer; the header widths
                // already hold the dragged sizes through the two-way width bindings.
                double footerColumnWidthTotal = TableInfo.TableFooterRow.TableCells.Where(cell => cell.SectionIndex == 0).Sum(col => col.ColumnWidth); // フッタ行列幅
                // Example: header 300 and footer 280 adds 20 to the last footer column; header 250
                // and footer 300 gives ratio 250/300, so a 120-pixel cell becomes 100.
                if (headerColumnWidthTotal > footerColumnWidthTotal) {
                    // ヘッダの表幅が大きい場合

                    // フッタ行の最終列インデックスを算出
                    int maxIndex = TableInfo.TableFooterRow.TableCells.Count / TableInfo.TableFooterRow.TableRowLayout.SectionCount - 1;
                    // フッタ行の最終列セルの幅に差分を足し込む
                    foreach (var cell in TableInfo.TableFooterRow.TableCells.Where(cell => cell.Column.ColumnIndex == maxIndex)) {
                        // Cell count divided by SectionCount is the number of columns per section,
                        // so maxIndex is the last column's index and every section's last cell
                        // grows by the same difference.
                        cell.ColumnWidth = cell.ColumnWidth + headerColumnWidthTotal - footerColumnWidthTotal;
                    }

                } else {
                    // フッタ行の表幅が大きい場合
                    // フッタ行の表幅をヘッダの表幅に合わせる
                    double ratio  = headerColumnWidthTotal / footerColumnWidthTotal;
                    // Equal totals give a ratio of 1 and leave every cell unchanged.
                    for (int index = 0; index < TableInfo.TableFooterRow.TableRowLayout.SectionCount; index++) {
                        foreach (var cell in TableInfo.TableFooterRow.TableCells.Where(col => col.SectionIndex == index)) {
                            cell.ColumnWidth = cell.ColumnWidth * ratio;
                        }
                    }
                }
                RaiseColumnResized();
                // Pairs with the begin command in GridSplitter_DragStarted, so the drag and the
                // footer adjustment are recorded as one change.
                canvas.ExecuteEndRecordChangesCommand();
        }

        private void GridSplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e) {
            canvas.ExecuteBeginRecordChangesCommand();
        }

        private void ContextMenu_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            var border = sender as Border;
            // Only column borders in a non-supply form carry the shared menu; the row-number
            // border has none, so this block is skipped for it.
            if (border != null && border.ContextMenu == _contextMenu) {
                // 削除
                HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "Delete").IsEnabled = true;
                // 左列追加
                HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddLeft").IsEnabled = true;
                // 右列追加
                HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddRight").IsEnabled = true;

                // Example: at 10 columns both add items are disabled; at 1 column only Delete is;
                // in between all three stay enabled.
                if (TableInfo.TableColumns.Count >= 10) {
                    // 左列追加
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(
                            m => m.Name == "AddLeft").IsEnabled = false;
                    // 右列追加
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(
                            m => m.Name == "AddRight").IsEnabled = false;
                } else if (TableInfo.TableColumns.Count <= 1) {
                    // 削除
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "Delete").IsEnabled = false;
                }
            }

            // 選択要素が1つでない場合は動作させない
            Dispatcher.BeginInvoke((Action)(() => {
                // BeginInvoke runs this after the current mouse event has finished routing, so it
                // sees the selection as it stands after this click; it runs whichever border was
                // clicked.
                if (canvas.Selection.Count() != 1) {
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "Delete").IsEnabled = false;
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddLeft").IsEnabled = false;
                    HeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddRight").IsEnabled = false;
                }
            }));
            // Raised synchronously, so PreviewContextMenu handlers run before the deferred
            // selection check above.
            RaisePreviewContextMenuEvent();
        }

        /// <summary>
        /// 列幅変更完了
        /// </summary>
        public event RoutedEventHandler ColumnResized {
            add { AddHandler(ColumnResizedEvent, value); }
            remove { RemoveHandler(ColumnResizedEvent, value); }
        }
        void RaiseColumnResized() {
            var args = new ColumnResizedEventArgs(ColumnResizedEvent);
            // No row is attached, since the resize comes from the header rather than a table row.
            args.TableRowInfo = null;
            RaiseEvent(args);
        }

        /// <summary>
        /// 表内コンテクストメニュー表示前
        /// </summary>
        public event RoutedEventHandler PreviewContextMenu {
            add { AddHandler(PreviewContextMenuEvent, value); }
            remove { RemoveHandler(PreviewContextMenuEvent, value); }
        }

        void RaisePreviewContextMenuEvent() {
            RaiseEvent(new RoutedEventArgs(PreviewContextMenuEvent));
        }

        /// <summary>
        /// 表示用のカラム定義を登録
        /// </summary>
        private void DisplayGridInit() {
            if (TableInfo == null)
                return;

            // After a build the last definition is always the dummy, so this branch removes the
            // dummy, any splitter and any children in its column before the column count is
            // compared.
            if (CustomBaseGrid.ColumnDefinitions.Count > 0) { // データがロード済み→再描画とする
                // 列幅を分割するスプリッタを削除
                RemoveGridSplitter();

                // 表示用のカラム定義を削除
                for (int numCount = CustomBaseGrid.Children.Count - 1; numCount >= 0; numCount--) {
                    if (CustomBaseGrid.ColumnDefinitions.Count - 1 == Grid.GetColumn(CustomBaseGrid.Children[numCount])) {
                        CustomBaseGrid.Children.RemoveAt(numCount);
                    }
                }
                // 表示用のカラム定義を削除
                CustomBaseGrid.ColumnDefinitions.RemoveAt(CustomBaseGrid.ColumnDefinitions.Count - 1);
            }


            // 表示用のカラム定義を登録
            if (CustomBaseGrid.ColumnDefinitions.Count - 1 < TableInfo.TableColumns.Count) {
                // Example: first build with 3 columns adds column 0 and a border, then columns 1
                // to 3, and the dummy becomes index 4; growing to 4 later adds only index 4 and
                // moves the dummy to 5.
                if (CustomBaseGrid.ColumnDefinitions.Count == 0) { // 初回の場合
                    CreateColumnDefinition(20);      // 行番号カラム

                    // 行番号のボーダー
                    CreateBorder(0);
                }
                // Sorting by ColumnIndex maps the grid column i to tableColumns[i - 1], the same
                // mapping SetDataBinding uses.
                List<TableColumnViewModel> tableColumns = TableInfo.TableColumns.OrderBy(col => col.ColumnIndex).ToList();
                for (int colIndex = CustomBaseGrid.ColumnDefinitions.Count; colIndex <= tableColumns.Count; colIndex++) {
                    CreateColumnDefinition(tableColumns[colIndex - 1].ColumnWidth);

                    // ボーダー
                    var border = CreateBorder(colIndex);

                    // 選択要素
                    CreateSelector(colIndex, border);

                    // 列幅を分割するスプリッタ
                    CreateGridSplitter(colIndex);
                }
            } else if (CustomBaseGrid.ColumnDefinitions.Count - 1 > TableInfo.TableColumns.Count) {
                // Removes grid columns past the new column count; borders in the remaining columns
                // are kept and get their view models again in SetDataBinding.
                RemoveChildren();
            }

            // ダミーカラム定義
            CreateDummyColumnDefinition();

            // データバインド再設定
            SetDataBinding();
        }

        /// <summary>
        /// 表示用のカラム定義を除去
        /// </summary>
        private void RemoveChildren() {
            // The loop removes definitions from the end down to index TableColumns.Count + 1. Because
            // the dummy was already removed, this leaves index 0 plus one per table column; e.g. 5
            // built and 3 remaining removes indexes 5 and 4.
            for (int columnIndex = CustomBaseGrid.ColumnDefinitions.Count - 1; columnIndex > TableInfo.TableColumns.Count; columnIndex--) { // 最後のカラムはダミーのため引かない
                // 表示用のカラム定義を削除
                for (int childrenCount = CustomBaseGrid.Children.Count - 1; childrenCount >= 0; childrenCount--) {
                    // Removing from the end backwards keeps the lower child indexes valid while
                    // items are deleted.
                    if (columnIndex == Grid.GetColumn(CustomBaseGrid.Children[childrenCount])) {
                        CustomBaseGrid.Children.RemoveAt(childrenCount);
                    }
                }
                // 表示用のカラム定義を削除
                CustomBaseGrid.ColumnDefinitions.RemoveAt(columnIndex);
            }
        }

        /// <summary>
        /// 列幅を分割するスプリッタを除去
        /// </summary>
        private void RemoveGridSplitter() {
            for (int childrenCount = CustomBaseGrid.Children.Count - 1; childrenCount >= 0; childrenCount--) {
                var splitter = CustomBaseGrid.Children[childrenCount] as GridSplitter;
                // Only a splitter in the last definition's column is removed, and the loop stops
                // after the first match.
                if (splitter != null && CustomBaseGrid.ColumnDefinitions.Count - 1 == Grid.GetColumn(splitter)) {
                    CustomBaseGrid.Children.Remove(splitter);
                    break;
                }
            }
        }

        /// <summary>
        /// データバインド再
        /// </summary>
        private void SetDataBinding() {
            // 表示用のカラム定義を登録
            List<TableColumnViewModel> tableColumns = TableInfo.TableColumns.OrderBy(col => col.ColumnIndex).ToList();
            for (int i = 1; i <= tableColumns.Count; i++) {
                // The old binding is cleared first so the explicit Width set next is not written
                // back into the previous column view model.
                BindingOperations.ClearBinding(CustomBaseGrid.ColumnDefinitions[i], ColumnDefinition.WidthProperty);
                CustomBaseGrid.ColumnDefinitions[i].Width = new GridLength(tableColumns[i - 1].ColumnWidth, GridUnitType.Pixel);
                var columnDefinitionBinding = new Binding("ColumnWidth") {
                    Source = tableColumns[i - 1],
                    Mode = BindingMode.TwoWay,
                    Converter = new Framework.GridLengthConverter()
                };
                // TwoWay means a splitter drag writes the new width back to ColumnWidth through
                // the converter, and model changes resize the column.
                CustomBaseGrid.ColumnDefinitions[i].SetBinding(ColumnDefinition.WidthProperty, columnDefinitionBinding);

                foreach (var obj in CustomBaseGrid.Children) {
                    var border = obj as Border;
                    if (border != null && i == Grid.GetColumn(border)) {
                        // Reassigned on every rebuild, so after a column is inserted or deleted
                        // each existing border follows the column now at its position; the
                        // context-menu handlers read this view model back as the menu item's
                        // DataContext.
                        border.DataContext = tableColumns[i - 1];
                    }
                }
            }
        }

        /// <summary>
        /// 表示用のカラム定義を登録
        /// </summary>
        /// /// <param name="width">カラム幅</param>
        private void CreateColumnDefinition(double width) {
            ColumnDefinition colDef = new ColumnDefinition();

            // 最低幅を指定する場合、最低でも1でないと例外が発生するため設定
            colDef.MinWidth = DoubleHelper.CmToPixcel(0.5);
            // 幅を設定
            colDef.Width = new GridLength(width, GridUnitType.Pixel);
            // A splitter cannot shrink this column below the 0.5 cm minimum.
            CustomBaseGrid.ColumnDefinitions.Add(colDef);
        }

        /// <summary>
        /// ダミーカラム定義を登録
        /// </summary>
        private void CreateDummyColumnDefinition() {
            // ダミーを登録
            ColumnDefinition dummyColDef = new ColumnDefinition();
            // ダミー
            dummyColDef.MinWidth = 0;
            // ダミー
            dummyColDef.Width = new GridLength(0, GridUnitType.Pixel);
            // Gives the splitter in the last real column a neighbouring column on its right, since
            // a right-aligned GridSplitter resizes its own column and the next one.
            CustomBaseGrid.ColumnDefinitions.Add(dummyColDef);
        }

        /// <summary>
        /// ボーダーの生成
        /// </summary>
        /// <param name="colIndex">カラムインデックス</param>
        private Border CreateBorder(int colIndex) {

            var border = new Border();
            border.Background = Brushes.Gray;
            border.BorderBrush = Brushes.Black;
            border.PreviewMouseRightButtonDown += ContextMenu_PreviewMouseRightButtonDown;
            if (colIndex == 0) {
                // Only column 0 draws a left edge; the later borders omit it so adjacent cells do
                // not show a doubled line.
                border.BorderThickness = new Thickness(1, 1, 1, 1);
            } else {
                border.BorderThickness = new Thickness(0, 1, 1, 1);
                if (TableInfo != null && !TableInfo.IsSupplyForm) {
                    // Every column border shares the single lazily created menu, and supply forms
                    // get no menu at all.
                    border.ContextMenu = HeaderContextMenu;
                }
            }
            Grid.SetRowSpan(border, 1);
            Grid.SetColumn(border, colIndex);

            this.CustomBaseGrid.Children.Add(border);
            return border;
        }

        /// <summary>
        /// 選択要素の生成
        /// </summary>
        /// <param name="colIndex">カラム番号</param>
        /// <param name="border">ボーダー</param>
        private void CreateSelector(int colIndex, Border border) {
            // 配送インボイスのときは .選択要素表示させない
            if (TableInfo.IsSupplyForm) { return; }

            var container = new LayoutContainerItem();
            // 背景を透過にしないと _isHitTestVisible の指定に関わらずAlt+上下の選択の際に背景のドラッグやAlt+A動作を行った時の挙動が不安定になる
            container.Background = System.Windows.Media.Brushes.Transparent;
            // Unlike the other builders, this one reads TableInfo without a null check, so it
            // relies on DisplayGridInit having already returned early when TableInfo is null.
            container.IsUseDataContextForSelection = true;

            // Container の中の、見た目を実装する、ColumnSelectorVisual
            var visual =
                new Border {
                    BorderBrush = _selectBorderBrush,
                    CornerRadius = new CornerRadius(2),
                    Background = _selectBackgroundBrush,
                    Margin = new Thickness(1),
                    IsHitTestVisible = false
                };
            // Both the visual and its text are not hit-testable, so mouse input reaches the
            // container beneath them.
            visual.Child =
                new TextBlock { TextAlignment = TextAlignment.Center, IsHitTestVisible = false };

            // The highlight is shown only while the container reports IsSelected; otherwise the
            // converter collapses it.
            var visibilityBind = new Binding { Path = new PropertyPath("IsSelected"), Source = container, Mode = BindingMode.OneWay, Converter = new System.Windows.Controls.BooleanToVisibilityConverter() };
            visual.SetBinding(VisibilityProperty, visibilityBind);

            container.Content = visual;
            border.Child = container;

        }

        /// <summary>
        /// 表列情報を Visibilityへバインド
        /// </summary>
        /// <param name="target"></param>
        private void CreateVisibilityBinding(FrameworkElement target) {
            var visibilityBind = new Binding { Path = new PropertyPath("IsActive"), Source = this, Mode = BindingMode.OneWay, Converter = new System.Windows.Controls.BooleanToVisibilityConverter() };
            target.SetBinding(VisibilityProperty, visibilityBind);
        }

        /// <summary>
        /// 列幅を分割するスプリッタを生成
        /// </summary>
        /// <param name="colIndex">列インデックス</param>
        private void CreateGridSplitter(int colIndex) {
            var splitter = new GridSplitter();
            splitter.Background = Brushes.Transparent;
            splitter.Width = 4;
            splitter.Margin = new Thickness(0);
            splitter.HorizontalAlignment = HorizontalAlignment.Right;
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            splitter.ResizeDirection = GridResizeDirection.Columns;
            splitter.AllowDrop = false;
            splitter.IsTabStop = false;
            splitter.Focusable = false;
            // Marking every key as handled turns off keyboard resizing, so widths change only by
            // mouse drag.
            splitter.PreviewKeyDown += (s, e) => {
                e.Handled = true;
            };

            splitter.DragStarted += GridSplitter_DragStarted;
            splitter.DragCompleted += GridSplitter_DragCompleted;
            Grid.SetRowSpan(splitter, 1);
            Grid.SetColumn(splitter, colIndex);
            // A high Z index keeps the 4-pixel handle above the border and selector sharing its
            // cell.
            Panel.SetZIndex(splitter, 100);
            CustomBaseGrid.Children.Add(splitter);
            if (TableInfo != null) {
                // In a supply form the splitter is disabled, so widths cannot be dragged there.
                splitter.IsEnabled = !TableInfo.IsSupplyForm;
            }
        }

        ContextMenu _contextMenu;
        ContextMenu HeaderContextMenu {
            get {
                // The menu is fetched and wired once; later calls reuse the same instance, so
                // Click handlers are never added twice.
                if (_contextMenu != null) return _contextMenu;
                _contextMenu = CreateContextMenu();
                return _contextMenu;
            }
        }
        ContextMenu CreateContextMenu() {
            var contextMenu = this.Resources["HeaderContextMenu"] as ContextMenu;
            // Single throws if the resource lacks exactly one item with each of these names.
            contextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "Property").Click += Property_Click;
            contextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "Delete").Click += Delete_Click;
            contextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddLeft").Click += AddLeft_Click;
            contextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "AddRight").Click += AddRight_Click;
            return contextMenu;
        }

        private void Property_Click(object sender, RoutedEventArgs e) {
            var menuItem = sender as MenuItem;
            var vm = menuItem.DataContext as TableColumnViewModel;
            var layoutvm = vm.ParentContent as LayoutEditor.LayoutViewModel;
            // Leaves silently when the column's parent is not a layout view model.
            if (layoutvm == null) {
                return;
            }
            // The command gets null; it is expected to act on the current selection, not this
            // column.
            layoutvm.ShowLayoutPropertyCommand.Execute(null);
        }

        private void Delete_Click(object sender, RoutedEventArgs e) {
            var menuItem = sender as MenuItem;
            var vm = menuItem.DataContext as TableColumnViewModel;
            canvas.ExecuteBeginRecordChangesCommand();
            // The command changes TableColumns, which triggers DisplayGridInit through
            // _collectionChanged while the change is still being recorded.
            TableInfo.HeaderColumnDeleteCommand.Execute(vm);
            canvas.ExecuteEndRecordChangesCommand();
        }

        private void AddLeft_Click(object sender, RoutedEventArgs e) {
            var menuItem = sender as MenuItem;
            var vm = menuItem.DataContext as TableColumnViewModel;
            canvas.ExecuteBeginRecordChangesCommand();
            // The clicked column is passed as the position next to which the command inserts a
            // column on the left.
            TableInfo.HeaderLeftColumnAddCommand.Execute(vm);
            canvas.ExecuteEndRecordChangesCommand();

        }

        private void AddRight_Click(object sender, RoutedEventArgs e) {
            var menuItem = sender as MenuItem;
            var vm = menuItem.DataContext as TableColumnViewModel;
            canvas.ExecuteBeginRecordChangesCommand();
            // Same pattern as AddLeft_Click, with insertion on the right of the clicked column.
            TableInfo.HeaderRightColumnAddCommand.Execute(vm);
            canvas.ExecuteEndRecordChangesCommand();
        }


    }
}
