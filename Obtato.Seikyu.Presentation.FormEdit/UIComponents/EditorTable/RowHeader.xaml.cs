/*
 * Builds and maintains the row-header strip of an editor table: a vertical Grid whose rows mirror
 * the table's header row, detail header row, filler detail rows, detail footer rows and an
 * optional footer row, followed by a zero-height row at the bottom. DisplayGridInit is the single
 * rebuild path. It runs on Loaded, when TableInfo changes while the control is loaded, when the
 * TableColumns collection changes, and from DisplayReflesh. Each rebuild trims the trailing row,
 * adds or removes rows to reach RowCount + 2, drops the footer if it is hidden, and then
 * reattaches context menus, splitter handlers and height bindings. Splitter drags and menu
 * commands are wrapped in the canvas's begin/end record-changes commands, and that canvas is
 * looked up only in Loaded. Unloaded empties the grid and detaches handlers, bindings, TableInfo
 * and DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;
using System.Collections.Specialized;
using Obtato.Seikyu.PresentationCore.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    /// <summary>
    /// RowHeader.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class RowHeader : UserControl
    {
        #region プロパティ
        /// <summary>
        /// Owning layout canvas, resolved in RowHeader_Loaded; the drag and menu handlers use it to
        /// bracket changes into one recorded step, so they rely on Loaded having run first.
        /// </summary>
        private LayoutCanvas canvas;

        /// <summary>
        /// Shared highlight brushes for the selection overlay in every row; they are frozen in the
        /// static constructor so all instances can share them.
        /// </summary>
        private static readonly SolidColorBrush _selectBorderBrush;
        private static readonly SolidColorBrush _selectBackgroundBrush;
        #endregion

        #region 依存関係プロパティ
        /// <summary>
        /// テーブル情報
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty =
            DependencyProperty.Register("TableInfo", typeof(TableViewModel), typeof(RowHeader),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTableInfoChanged)));

        /// <summary>
        /// Source model for the whole grid: its TableLayout.RowCount, IsShowFooter,
        /// TableItemFooterRows and row layouts decide how many rows exist and which model each row
        /// height binds to.
        /// </summary>
        public TableViewModel TableInfo
        {
            get { return (TableViewModel)GetValue(TableInfoProperty); }
            set { SetValue(TableInfoProperty, value); }
        }

        /// <summary>
        /// Keeps the grid in step with a new table. It rebuilds only if the control is already
        /// loaded; otherwise RowHeader_Loaded does the first build. It then moves the column-change
        /// subscription from the old table to the new one, and finally re-raises the change as a
        /// bubbling routed event.
        /// </summary>
        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var table = (RowHeader)sender;

            // Before Loaded, canvas is still unset, so the rebuild waits for RowHeader_Loaded
            // instead.
            if (table.IsLoaded)
            {
                table.DisplayGridInit();
            }

            if (null != table.TableInfo)
            {
                // The old table is unhooked so that column edits on a replaced table no longer
                // rebuild this control.
                var oldValue = args.OldValue as TableViewModel;
                if (null != oldValue)
                {
                    oldValue.TableColumns.CollectionChanged -= table._collectionChanged;
                }

                var newValue = args.NewValue as TableViewModel;
                if (null != newValue)
                {
                    // Removing before adding guarantees exactly one subscription, even if the same
                    // table instance is assigned again.
                    newValue.TableColumns.CollectionChanged -= table._collectionChanged;
                    newValue.TableColumns.CollectionChanged += table._collectionChanged;
                }
            }

            // イベントの再送出
            var e = new RoutedPropertyChangedEventArgs<TableViewModel>(
                (TableViewModel)args.OldValue, (TableViewModel)args.NewValue, TableInfoChangedEvent);

            // The routed event carries both the old and the new table, so ancestors can react
            // without touching the dependency property.
            table.OnTableInfoChanged(e);
        }

        /// <summary>
        /// TableInfoChanged イベント
        /// </summary>
        public event RoutedPropertyChangedEventHandler<TableViewModel> TableInfoChanged
        {
            // Handlers are stored by the routed-event system rather than in a field, which lets
            // TableInfoChanged bubble to ancestors.
            add { AddHandler(TableInfoChangedEvent, value); }
            remove { RemoveHandler(TableInfoChangedEvent, value); }
        }

        /// <summary>
        /// OnTableInfoChangedイベントメソッド
        /// </summary>
        protected virtual void OnTableInfoChanged(RoutedPropertyChangedEventArgs<TableViewModel> args)
        {
            // Virtual, so a subclass can intercept the change before it bubbles.
            RaiseEvent(args);
        }

        /// <summary>
        /// bool値を受け取る依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(RowHeader),
            new UIPropertyMetadata(false));

        /// <summary>
        /// bool値プロパティ
        /// </summary>
        public bool IsActive
        {
            // Plain flag with a default of false; nothing in this class reads it, so any effect
            // comes from bindings elsewhere.
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
        #endregion

        #region ルーティングイベント
        /// <summary>
        /// TableInfoChanged ルーティングイベント
        /// </summary>
        public static readonly RoutedEvent TableInfoChangedEvent =
            EventManager.RegisterRoutedEvent("TableInfoChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<TableViewModel>), typeof(RowHeader));

        /// <summary>
        /// Builds the two selection brushes once per type, before any instance's CreateSelector can
        /// use them.
        /// </summary>
        static RowHeader()
        {
            // Selectorのブラシを生成
            _selectBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF93A2"));
            // Freezing makes each brush read-only, so one instance can be shared by every selector
            // border in every RowHeader.
            _selectBorderBrush.Freeze();

            _selectBackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFB6C1"));
            _selectBackgroundBrush.Freeze();
        }

        /// <summary>
        /// RowResized ルーティングイベント
        /// </summary>
        public static RoutedEvent RowResizedEvent =
            EventManager.RegisterRoutedEvent("RowResized", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RowHeader));

        /// <summary>
        /// PreviewContextMenu ルーティングイベント
        /// </summary>
        public static RoutedEvent PreviewContextMenuEvent =
            EventManager.RegisterRoutedEvent("PreviewContextMenu", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RowHeader));
        #endregion

        #region ContextMenu
        /// <summary>
        /// Each context menu is taken from Resources on first use and then cached, so its click
        /// handlers are attached only once; every detail footer row shares the same
        /// detailFooterContextMenu instance.
        /// </summary>
        private ContextMenu headerContextMenu;
        private ContextMenu detailHeaderContextMenu;
        private ContextMenu detailFooterContextMenu;
        private ContextMenu footerContextMenu;
        #endregion

        /// <summary>
        /// The field starts as a no-op so it is never null; the constructor replaces it with the
        /// rebuild handler that OnTableInfoChanged subscribes to TableColumns.CollectionChanged.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChanged = (param0, param1) =>
        {
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RowHeader()
        {
            // InitializeComponent must run first so that CustomBaseGrid and the menu resources
            // exist before any handler touches them.
            InitializeComponent();
            // Loaded and Unloaded pair up: Loaded resolves the canvas and builds the grid, and
            // Unloaded tears everything down and detaches both of these handlers.
            this.Loaded += RowHeader_Loaded;
            this.Unloaded += RowHeader_Unloaded;

            // Any add, remove or move in the table's column collection triggers a full
            // DisplayGridInit.
            _collectionChanged = (param0, param1) =>
            {
                // 列構成が変更された場合を追跡。
                DisplayGridInit();
            };
        }
        #region 外部公開メソッド
        /// <summary>
        /// 表示行の高さを一括で設定
        /// </summary>
        /// <param name="height"></param>
        public void SetGridRowHeight(double height)
        {
            // 縦Gridの初期化
            if (CustomBaseGrid.RowDefinitions.Count > 0)
            {
                // The footer row is present only when IsShowFooter is true, and it must keep its
                // own height, so it is excluded from the range below.
                int footerRowCount = 0;
                if (TableInfo.TableLayout.IsShowFooter)
                {
                    footerRowCount = 1;
                }

                // Count includes the trailing zero-height row, so subtracting 1 and the footer
                // leaves the exclusive end of the detail rows. Example: RowCount 3, one detail
                // footer, footer shown gives Count 6 and endRow 4, so rows 1 to 3 are resized.
                int endRow = CustomBaseGrid.RowDefinitions.Count - 1 - footerRowCount;
                // Starts at 1 to skip the header row, so the detail header, filler rows and detail
                // footer rows all take the same height.
                for (int i = 1; i < endRow; i++)
                {
                    CustomBaseGrid.RowDefinitions[i].Height = new GridLength(height, GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// 再描画
        /// </summary>
        public void DisplayReflesh()
        {
            // Public entry point for a forced full rebuild through the same path used by Loaded
            // and by column changes.
            this.DisplayGridInit();
        }
        #endregion

        #region RowHeader_Loaded
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RowHeader_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas comes from the visual tree, so it can only be found once the control is
            // loaded; the history commands in the drag and menu handlers depend on it.
            this.canvas = LayoutCanvas.GetCanvasFrom(this);
            this.DisplayGridInit();
        }
        #endregion

        #region RowHeader_Unloaded
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RowHeader_Unloaded(object sender, RoutedEventArgs e)
        {
            // Iterates from the end so that removing an item does not shift the indexes still to
            // be visited.
            for (int i = CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                CustomBaseGrid.Children.RemoveAt(i);
            }

            for (int i = CustomBaseGrid.RowDefinitions.Count - 1; i >= 0; i--)
            {
                CustomBaseGrid.RowDefinitions.RemoveAt(i);
            }

            // Both lifecycle handlers are detached, so this control instance does not rebuild on a
            // later Loaded.
            this.Loaded -= RowHeader_Loaded;
            this.Unloaded -= RowHeader_Unloaded;

            // Unhooks the column-change rebuild before TableInfo is cleared; the null check covers
            // a table that was never set.
            if (null != this.TableInfo && null != this.TableInfo.TableColumns)
            {
                this.TableInfo.TableColumns.CollectionChanged -= _collectionChanged;
            }

            // Clearing TableInfo runs OnTableInfoChanged again; the control is unloading at that
            // point, so no rebuild is triggered.
            this.TableInfo = null;

            // LayoutInfo等をResources上に置いていて、
            // 伝播により当該Controlから参照していたのでリファレンスが外れない問題の解消のため
            // リークの元となる（Resources上から見つかるであろう）バインディングの削除。
            // Layout.Resources上に定義するのを辞めたらこの処理は削除できると思われる。
            WindowResouceHelper.RemoveChildsBindings(this);

            // Resourcesから伝播した情報を含めてコントロール間の参照を外す
            WindowResouceHelper.RemoveChildren(this);

            // 明示的にDataContextのBindingを解除するのも多分効果はある
            this.DataContext = null;
        }
        #endregion

        #region TableDetail_DragCompleted
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableDetail_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Only splitters created by CreateGridSplitter have this handler, and it is attached
            // only to rows 1 through RowCount, so the sender's row is always a detail row.
            var gs = sender as GridSplitter;
            // ActualHeight is the height the row ended up with after the drag, with MinHeight
            // already applied.
            var height = this.CustomBaseGrid.RowDefinitions[Grid.GetRow(gs)].ActualHeight;

            // 他の行にも高さを伝播
            this.SetGridRowHeight(height);

            // 世代情報用に行の変更を公開
            this.RaiseRowResized(height, true);

            // 変更コマンドを終了（履歴用）
            this.canvas.ExecuteEndRecordChangesCommand();
        }
        #endregion

        #region TableHeaderFooter_DragCompleted
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableHeaderFooter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Header and footer splitters resize only their own row; the new height is reported
            // with IsDetail false and is not copied to any other row.
            var gs = sender as GridSplitter;
            var height = this.CustomBaseGrid.RowDefinitions[Grid.GetRow(gs)].ActualHeight;

            // 世代情報用に行の変更を公開
            this.RaiseRowResized(height, false);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }
        #endregion
        #region TableDetail_DragStarted
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableDetail_DragStarted(object sender, DragStartedEventArgs e)
        {
            // 変更コマンドを開始（履歴用）
            this.canvas.ExecuteBeginRecordChangesCommand();
        }
        #endregion

        #region TableHeaderFooter_DragStarted
        /// <summary>
        /// Controlイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableHeaderFooter_DragStarted(object sender, DragStartedEventArgs e)
        {
            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();
        }
        #endregion

        #region ContextMenu_PreviewMouseRightButtonDown

        /// <summary>
        /// コンテキストメニュー可視性設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Fires before the menu opens, so the IsEnabled changes below take effect on the menu
            // about to be shown. Each branch first enables everything and then disables items by
            // rule, so state from a previous right-click never carries over.
            Border border = sender as Border;

            // The branch is chosen by which cached menu instance the clicked border holds. The
            // header menu has no entry here and only raises the PreviewContextMenu event.
            if (null != border
                && border.ContextMenu == this.detailHeaderContextMenu)
            {
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemAdd").IsEnabled = true;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderFooterAdd").IsEnabled = true;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemDelete").IsEnabled = true;
                // Adding a detail footer row is allowed only when the table model reports that it
                // can take one.
                if (!this.TableInfo.CanAddItemFooter())
                {
                    this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderFooterAdd").IsEnabled = false;
                }
                // Deleting needs at least two detail rows that are not footers. Example: RowCount
                // 3 with 2 detail footer rows gives 1, so Delete is disabled.
                if (this.TableInfo.TableLayout.RowCount - this.TableInfo.TableItemFooterRows.Count <= 1)
                {
                    this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemDelete").IsEnabled = false;
                }
                // 行数が上限に達している場合は、行追加は不可。
                if (this.TableInfo.TableLayout.RowCount >= 30)
                {
                    // RowCount at or above 30 is the row limit, so Add row is disabled.
                    this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemAdd").IsEnabled = false;
                }
                // 複数行選択中は、行追加は不可。
                this.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Queued on the dispatcher so the selection count is checked after the current
                    // right-click processing has finished; with more than one item selected, all
                    // three row commands are disabled.
                    if (this.canvas.Selection.Count() > 1)
                    {
                        this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemAdd").IsEnabled = false;
                        this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderFooterAdd").IsEnabled = false;
                        this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemDelete").IsEnabled = false;
                    }
                }));
            }
            else if (border.ContextMenu == this.detailFooterContextMenu)
            {
                // Detail footer menu: both items are reset to enabled first, and only Add depends
                // on CanAddItemFooter.
                this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterAdd").IsEnabled = true;
                this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterDelete").IsEnabled = true;
                if (!this.TableInfo.CanAddItemFooter())
                {
                    this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterAdd").IsEnabled = false;
                }
                // 複数行選択中は、行追加は不可。
                this.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Same deferred multi-selection rule as the detail header menu, applied here
                    // to the add and delete items.
                    if (this.canvas.Selection.Count() > 1)
                    {
                        this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterAdd").IsEnabled = false;
                        this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterDelete").IsEnabled = false;
                    }
                }));
            }
            // ▼5.9.0 表示非表示
            else if (border.ContextMenu == this.footerContextMenu)
            {
                // Footer menu: Hide is enabled by default and disabled only by the deferred
                // multi-selection check below.
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterHide").IsEnabled = true;
                // 複数行選択中は、不可。
                this.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Runs after the current event finishes, like the other deferred checks, so it
                    // sees the selection as it stands when the menu is about to show.
                    if (this.canvas.Selection.Count() > 1)
                    {
                        this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterHide").IsEnabled = false;
                    }
                }));
            }
            // ▲5.9.0 表示非表示

            this.RaisePreviewContextMenuEvent();
        }
        #endregion

        #region RowResized
        /// <summary>
        /// RowResized イベント
        /// </summary>
        public event RoutedEventHandler RowResized
        {
            // RowResized bubbles, so a parent can collect both detail and header/footer height
            // changes from one handler.
            add { AddHandler(RowResizedEvent, value); }
            remove { RemoveHandler(RowResizedEvent, value); }
        }

        /// <summary>
        /// RowResizedイベント発行メソッド
        /// </summary>
        protected void RaiseRowResized(double height, bool isItemRow)
        {
            // 引数が必要なのでRoutedEventArgsではなく、ここで差し替え。
            RowResizedEventArgs args = new RowResizedEventArgs(RowResizedEvent);
            // The args carry the new height and whether it came from a detail row, because a plain
            // RoutedEventArgs has no fields for these values.
            args.RowHeight = height;
            args.IsDetail = isItemRow;

            // Raised after SetGridRowHeight for detail rows, so listeners see the rows already
            // updated.
            RaiseEvent(args);
        }
        #endregion
        #region PreviewContextMenu
        /// <summary>
        /// Controlイベント
        /// </summary>
        public event RoutedEventHandler PreviewContextMenu
        {
            // Lets ancestors react to a right-click on any row header after the menu items have
            // been enabled or disabled.
            add { AddHandler(PreviewContextMenuEvent, value); }
            remove { RemoveHandler(PreviewContextMenuEvent, value); }
        }

        /// <summary>
        /// イベント発行メソッド
        /// </summary>
        protected void RaisePreviewContextMenuEvent()
        {
            // Raised last in ContextMenu_PreviewMouseRightButtonDown, after the synchronous
            // enable/disable rules but before the deferred selection checks run.
            RaiseEvent(new RoutedEventArgs(PreviewContextMenuEvent));
        }
        #endregion

        #region DisplayGridInit
        /// <summary>
        /// 表示用の縦Grid初期化
        /// </summary>
        private void DisplayGridInit()
        {
            // Does nothing until a table is assigned; OnTableInfoChanged calls this again once it
            // is.
            if (null == this.TableInfo)
            {
                return;
            }

            // 縦Gridの初期化
            if (this.CustomBaseGrid.RowDefinitions.Count > 0)
            {
                // 行の追加と削除前にGridSplitterは常に削除
                RemoveGridSplitter();

                // Dummy行を末尾に配置する為、RowDefinitionsはForで降順探索する
                // 末尾行上のChildrenを削除
                for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
                {
                    // The last RowDefinition is the zero-height row appended at the end of the
                    // previous rebuild; anything placed on it is removed together with that row.
                    if (this.CustomBaseGrid.RowDefinitions.Count - 1 == Grid.GetRow(this.CustomBaseGrid.Children[i]))
                    {
                        // Removing by index while counting down keeps the indexes still to be
                        // visited valid.
                        this.CustomBaseGrid.Children.RemoveAt(i);
                    }
                }

                // 末尾行の削除
                this.CustomBaseGrid.RowDefinitions.RemoveAt(this.CustomBaseGrid.RowDefinitions.Count - 1);
            }

            // 行の追加
            if (this.CustomBaseGrid.RowDefinitions.Count < this.TableInfo.TableLayout.RowCount + 2) // Header + Footer
            {
                // Grows the grid to RowCount + 2 rows: one header, RowCount detail rows and one
                // footer. Each new row gets a RowDefinition, a Border, a selection overlay and a
                // GridSplitter, all placed on row i.
                for (int i = this.CustomBaseGrid.RowDefinitions.Count; i < this.TableInfo.TableLayout.RowCount + 2; i++)
                {
                    // The RowDefinition is added before the children so that Grid.SetRow(i) refers
                    // to a row that exists.
                    this.CreateRowDefinition();
                    var border = this.CreateBorder(i);
                    this.CreateSelector(i, border);
                    this.CreateGridSplitter(i);
                }
            }
            else if (this.CustomBaseGrid.RowDefinitions.Count > this.TableInfo.TableLayout.RowCount + 2) // Header + Footer
            {
                // Shrinks the grid when the table has fewer rows than before, discarding the extra
                // rows from the end together with their children.
                this.RemoveChildren();
            }

            // フッターを持っていない場合はフッターを除去する
            this.RemoveFooter();

            // Supply forms get no context menus; CreateSelector and CreateGridSplitter also make
            // their rows non-selectable and non-resizable.
            if (this.TableInfo != null && !this.TableInfo.IsSupplyForm)
            {
                // コンテキストメニュー動的生成
                SetContextMenu();
            }

            //リサイズイベント付与
            this.SetGridSplitterEvent();

            // バインディング設定
            this.SetDataBinding();

            // 最下部にダミー行を作成
            this.CreateDummyRowDefinition();
        }
        #endregion

        #region RemoveChildren
        /// <summary>
        /// 末尾行の削除
        /// </summary>
        private void RemoveChildren()
        {
            // Walks from the last row down to index RowCount + 2, removing each row's children and
            // then the row itself. Example: 8 rows with RowCount 4 removes rows 7 and 6.
            for (int i = this.CustomBaseGrid.RowDefinitions.Count - 1; i >= this.TableInfo.TableLayout.RowCount + 2; i--) // Header + Footer
            {
                for (int j = this.CustomBaseGrid.Children.Count - 1; j >= 0; j--)
                {
                    if (i == Grid.GetRow(this.CustomBaseGrid.Children[j]))
                    {
                        this.CustomBaseGrid.Children.RemoveAt(j);
                    }
                }

                // The row is removed only after its children, so no child is left pointing at a
                // row index that no longer exists.
                this.CustomBaseGrid.RowDefinitions.RemoveAt(i);
            }
        }
        #endregion

        #region RemoveFooter
        /// <summary>
        /// フッターが不要な場合の削除
        /// </summary>
        private void RemoveFooter()
        {
            // When the footer is shown, the RowCount + 2 rows built by DisplayGridInit stay as
            // they are.
            if (this.TableInfo.TableLayout.IsShowFooter)
            {
                return;
            }

            // At this point the last row is the footer, because the zero-height row has not yet
            // been appended; it is recreated by the next rebuild and removed again while the
            // footer stays hidden.
            int i = this.CustomBaseGrid.RowDefinitions.Count - 1;
            for (int j = this.CustomBaseGrid.Children.Count - 1; j >= 0; j--)
            {
                if (i == Grid.GetRow(this.CustomBaseGrid.Children[j]))
                {
                    this.CustomBaseGrid.Children.RemoveAt(j);
                }
            }

            // After removal the grid has RowCount + 1 rows, which SetDataBinding and
            // SetGridRowHeight both take into account.
            this.CustomBaseGrid.RowDefinitions.RemoveAt(i);
        }
        #endregion

        #region RemoveGridSplitter
        /// <summary>
        /// GridSplitterの削除
        /// </summary>
        private void RemoveGridSplitter()
        {
            // Finds the splitter placed on the current last row, scanning children from the end.
            for (int i = this.CustomBaseGrid.Children.Count - 1; i >= 0; i--)
            {
                var gs = this.CustomBaseGrid.Children[i] as GridSplitter;
                // Only a GridSplitter on the last row matches; other children, and splitters on
                // other rows, are left alone.
                if (null != gs && this.CustomBaseGrid.RowDefinitions.Count - 1 == Grid.GetRow(gs))
                {
                    this.CustomBaseGrid.Children.Remove(gs);
                    // Stops after the first match, because CreateGridSplitter places at most one
                    // splitter on each row.
                    break;
                }
            }
        }
        #endregion

        #region SetDataBinding
        /// <summary>
        /// 行の高さのバインディング
        /// </summary>
        private void SetDataBinding()
        {
            // Assigns heights in grid order: row 0 header, row 1 detail header, then filler rows,
            // then detail footer rows, then the footer if it is shown.
            int index = 0;
            // Post-increment passes the current index and then advances it, so each helper call
            // gets the next row in sequence.
            this.SetHeaderBinding(index++);
            this.SetDetailHeaderBinding(index++);

            // Detail内部のDummy行。（常に、テーブルの行数分から、(ヘッダー行+テーブルフッダー行数) を除いた数が、ダミーとなる）
            for (int i = TableInfo.TableItemFooterRows.Count; i < TableInfo.TableLayout.RowCount - 1; i++)
            {
                // Filler rows cover RowCount minus 1 minus the footer-row count. Example: RowCount
                // 5 with 2 footer rows puts fillers on rows 2 and 3, and the footer rows then take
                // rows 4 and 5.
                this.SerDummyBinding(index++);
            }

            for (int i = 0; i < TableInfo.TableItemFooterRows.Count; i++)
            {
                // Each detail footer row binds to its own layout model, in the same order as
                // TableItemFooterRows.
                this.SetDetailFooterBinding(index++, this.TableInfo.TableItemFooterRows[i].TableRowLayout);
            }

            if (this.TableInfo.TableLayout.IsShowFooter)
            {
                // The footer takes the index after the last detail footer row, which is RowCount +
                // 1.
                this.SetFooterBinding(index);
            }
        }

        /// <summary>
        /// Header row height is bound TwoWay, so changes in the model move the row and splitter
        /// drags write back to the model.
        /// </summary>
        private void SetHeaderBinding(int rowIndex)
        {
            // Clears any binding left from a previous rebuild before a new one is set on the
            // reused RowDefinition.
            BindingOperations.ClearBinding(this.CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            // The model height is read before binding so it can be applied to the row explicitly
            // below.
            double rowHeight = this.TableInfo.TableHeaderRow.TableRowLayout.RowHeight;

            // The converter turns between the model's RowHeight and the GridLength used by
            // RowDefinition.Height.
            Binding binding = new Binding("RowHeight");
            binding.Source = this.TableInfo.TableHeaderRow.TableRowLayout;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, binding);
            // No row can be dragged below half a centimetre, converted to pixels by DoubleHelper.
            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            // Sets the row to the model height directly; this does not depend on the binding to
            // push the value.
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(rowHeight, GridUnitType.Pixel);
        }

        /// <summary>
        /// The detail header binding is OneWayToSource: the row height flows into
        /// TableItemRowLayout, and model changes come back only through SetGridRowHeight or a
        /// rebuild.
        /// </summary>
        private void SetDetailHeaderBinding(int rowIndex)
        {
            BindingOperations.ClearBinding(this.CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            double rowHeight = this.TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;

            Binding binding = new Binding("RowHeight");
            binding.Source = this.TableInfo.TableItemRowLayout.TableRowLayout;
            // OneWayToSource never reads from the model, which is why the Height assignment below
            // is what gives the row its starting value.
            binding.Mode = BindingMode.OneWayToSource;
            binding.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, binding);
            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            // Writing Height here also pushes the same value back to the model through the
            // OneWayToSource binding.
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(rowHeight, GridUnitType.Pixel);
        }

        /// <summary>
        /// Filler detail rows copy the detail row height but have no binding; SetGridRowHeight
        /// keeps them in step after a drag.
        /// </summary>
        private void SerDummyBinding(int rowIndex)
        {
            BindingOperations.ClearBinding(this.CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            // Uses the shared detail row height, so filler rows look the same as the detail header
            // row.
            double rowHeight = this.TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;
            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(rowHeight, GridUnitType.Pixel);
        }

        // ▼5.9.0 明細行下部帯
        private void SetDetailFooterBinding(int rowIndex, TableRowLayoutArgsViewModel footerRowVm)
        {
            // Same pattern as the detail header, except that the source is the given detail footer
            // row's own layout model.
            BindingOperations.ClearBinding(this.CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            double rowHeight = footerRowVm.RowHeight;

            Binding binding = new Binding("RowHeight");
            binding.Source = footerRowVm;
            // OneWayToSource, so heights applied to this row by SetGridRowHeight are written back
            // to this footer row's model.
            binding.Mode = BindingMode.OneWayToSource;
            binding.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, binding);
            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            // The post-increment changes only the local copy of rowIndex; the caller advances its
            // own index.
            this.CustomBaseGrid.RowDefinitions[rowIndex++].Height = new GridLength(rowHeight, GridUnitType.Pixel);
        }
        // ▲5.9.0 明細行下部帯

        private void SetFooterBinding(int rowIndex)
        {
            // Footer row binding mirrors the header: TwoWay against TableFooterRow's layout, so it
            // can be resized independently of the detail rows.
            BindingOperations.ClearBinding(this.CustomBaseGrid.RowDefinitions[rowIndex], RowDefinition.HeightProperty);

            double rowHeight = this.TableInfo.TableFooterRow.TableRowLayout.RowHeight;

            Binding binding = new Binding("RowHeight");
            binding.Source = this.TableInfo.TableFooterRow.TableRowLayout;
            // TwoWay, so footer heights changed in the model update the row, and drags update the
            // model.
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new Framework.GridLengthConverter();
            this.CustomBaseGrid.RowDefinitions[rowIndex].SetBinding(RowDefinition.HeightProperty, binding);
            this.CustomBaseGrid.RowDefinitions[rowIndex].MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions[rowIndex].Height = new GridLength(rowHeight, GridUnitType.Pixel);
        }
        #endregion

        #region SetContextMenu
        /// <summary>
        /// コンテキストメニュー動的生成
        /// </summary>
        private void SetContextMenu()
        {
            // Walks the rows in the same order as SetDataBinding, so each border gets the menu and
            // DataContext for its row type.
            int index = 0;

            // FindTarget looks up the Border placed on the given row index.
            Border border = this.FindTarget(index++);
            // Header and detail header menus are attached only once, when the border has none; the
            // later rebuild skips them.
            if (border.ContextMenu == null)
            {
                // Header行 のコンテキストメニュー作成　※固定的に行0
                border.PreviewMouseRightButtonDown -= this.ContextMenu_PreviewMouseRightButtonDown;
                // Removing the handler before adding it keeps exactly one handler, even if this
                // path runs more than once for the same border.
                border.PreviewMouseRightButtonDown += this.ContextMenu_PreviewMouseRightButtonDown;
                // Property_Click reads its row model from the menu item's DataContext, which is
                // expected to be the TableRowViewModel set on this border.
                border.ContextMenu = this.CreateHeaderContextMenu();
                // The header border's DataContext is the header row model, which the Property
                // command path uses.
                border.DataContext = TableInfo.TableHeaderRow;
            }

            // Row 1 always holds the detail header, which carries the add, delete and add-footer
            // commands.
            border = this.FindTarget(index++);
            if (border.ContextMenu == null)
            {
                // DetailHeader行 のコンテキストメニュー作成　※固定的に行1
                border.PreviewMouseRightButtonDown -= this.ContextMenu_PreviewMouseRightButtonDown;
                border.PreviewMouseRightButtonDown += this.ContextMenu_PreviewMouseRightButtonDown;
                border.ContextMenu = this.CreateDetailHeaderContextMenu();
                border.DataContext = TableInfo.TableItemRowLayout;
            }

            // Detail内部のDummy行。（常に、テーブルの行数分から、(ヘッダー行+テーブルフッダー行数) を除いた数が、ダミーとなる）
            for (int i = TableInfo.TableItemFooterRows.Count; i < TableInfo.TableLayout.RowCount - 1; i++)
            {
                // Filler rows have their menu and right-click handler removed, because after rows
                // change a border at this index may still hold a menu from an earlier layout.
                border = this.FindTarget(index++);
                if (border != null)
                {
                    // With no handler, a right-click on a filler row runs no enable rules and
                    // raises no PreviewContextMenu event.
                    border.PreviewMouseRightButtonDown -= this.ContextMenu_PreviewMouseRightButtonDown;
                    border.ContextMenu = null;
                }
            }

            // ▼5.9.0 明細下部帯を追加
            for (int i = 0; i < TableInfo.TableItemFooterRows.Count; i++)
            {
                // Detail footer rows are reassigned on every rebuild, because their positions
                // shift when rows are added or removed.
                border = this.FindTarget(index++);
                border.PreviewMouseRightButtonDown -= this.ContextMenu_PreviewMouseRightButtonDown;
                border.PreviewMouseRightButtonDown += this.ContextMenu_PreviewMouseRightButtonDown;
                // Every footer row shares one cached menu; FooterDelete_Click tells them apart
                // through the menu's PlacementTarget DataContext.
                border.ContextMenu = this.CreateDetailFooterContextMenu();
                border.DataContext = TableInfo.TableItemFooterRows[i];
            }
            // ▲5.9.0 明細下部帯を追加

            if (TableInfo.TableLayout.IsShowFooter)
            {
                // The footer uses the index left after the detail footer rows, which is RowCount +
                // 1.
                border = this.FindTarget(index);
                border.PreviewMouseRightButtonDown -= this.ContextMenu_PreviewMouseRightButtonDown;
                border.PreviewMouseRightButtonDown += this.ContextMenu_PreviewMouseRightButtonDown;
                border.ContextMenu = this.CreateFooterContextMenu();
                border.DataContext = TableInfo.TableFooterRow;
            }
        }
        #endregion

        #region CreateRowDefinition
        /// <summary>
        /// Rowの生成
        /// </summary>
        private void CreateRowDefinition()
        {
            // Regular rows get the same half-centimetre minimum as the binding helpers, so a row
            // has it from the moment it is created.
            RowDefinition row = new RowDefinition();
            // The minimum is applied before any binding exists, so new rows cannot collapse before
            // SetDataBinding runs.
            row.MinHeight = DoubleHelper.CmToPixcel(0.5);
            this.CustomBaseGrid.RowDefinitions.Add(row);
        }
        #endregion

        #region CreateDummyRowDefinition
        /// <summary>
        /// ダミーRow
        /// </summary>
        private void CreateDummyRowDefinition()
        {
            // The trailing row is zero height with no minimum, so it takes up no space; the next
            // DisplayGridInit treats the last row as this one and removes it first.
            RowDefinition row = new RowDefinition();
            // MinHeight 0 is needed because regular rows have a half-centimetre minimum that would
            // otherwise make this row visible.
            row.MinHeight = 0;
            row.Height = new GridLength(0, GridUnitType.Pixel);
            this.CustomBaseGrid.RowDefinitions.Add(row);
        }
        #endregion

        #region CreateBorder
        /// <summary>
        /// 当該行のBorderコントロールを作成
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private Border CreateBorder(int rowIndex)
        {
            // Grey background frame for one row; it later hosts the selection container and the
            // row's context menu.
            Border border = new Border();
            border.Background = Brushes.Gray;
            border.BorderBrush = Brushes.Black;
            // No top edge; each row draws its sides and bottom, so the bottom edge of the row
            // above acts as the divider.
            border.BorderThickness = new Thickness(1, 0, 1, 1);
            // Column 0 and row rowIndex place the border in the single header column on its own
            // row.
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 0);
            this.CustomBaseGrid.Children.Add(border);

            return border;
        }
        #endregion

        #region CreateSelector
        /// <summary>
        /// 当該行のBorderコントロールを作成
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="border"></param>
        private void CreateSelector(int rowIndex, Border border)
        {
            // 補記対象は、選択できない様にする
            if (this.TableInfo.IsSupplyForm)
            {
                // Supply forms get a bare border with no selection container, so their rows cannot
                // be selected.
                return;
            }

            // IsUseDataContextForSelection makes selection use the container's DataContext, which
            // it inherits from the border's row model.
            LayoutContainerItem container = new LayoutContainerItem()
            {
                Background = Brushes.Transparent,
                IsUseDataContextForSelection = true
            };

            //Selector（DrawingContextで書くべきだが、こっちの方が早い）
            Border border2 = new Border()
            {
                BorderBrush = _selectBorderBrush,
                CornerRadius = new CornerRadius(2),
                Background = _selectBackgroundBrush,
                Margin = new Thickness(1),
                IsHitTestVisible = false
            };
            // Empty centred label inside the highlight; it does not take hits, so clicks reach the
            // container.
            border2.Child = new TextBlock()
            {
                TextAlignment = TextAlignment.Center,
                IsHitTestVisible = false
            };

            // Shows the highlight only while the container is selected, converting IsSelected to
            // Visible or Collapsed.
            Binding visibilityBinding = new Binding()
            {
                Path = new PropertyPath("IsSelected"),
                Source = container,
                Mode = BindingMode.OneWay,
                Converter = new BooleanToVisibilityConverter()
            };
            // OneWay from the container means the highlight follows selection changes without any
            // code that clears it.
            border2.SetBinding(Border.VisibilityProperty, visibilityBinding);

            // The highlight border is the container's content, and the container is the row
            // border's child, so the highlight fills the row inside a one-pixel margin.
            container.Content = border2;
            border.Child = container;
        }
        #endregion

        #region CreateGridSplitter
        /// <summary>
        /// 当該行のGridSplitterを作成
        /// </summary>
        /// <param name="rowIndex"></param>
        private void CreateGridSplitter(int rowIndex)
        {
            // A 4-pixel strip on the bottom edge of its row resizes that row by dragging.
            GridSplitter gridSplitter = new GridSplitter();
            gridSplitter.Background = Brushes.Transparent;
            gridSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Bottom alignment puts the handle on the boundary between this row and the next.
            gridSplitter.VerticalAlignment = VerticalAlignment.Bottom;
            gridSplitter.ResizeDirection = GridResizeDirection.Rows;
            // Thin enough to sit on the row edge while still being easy to grab with the mouse.
            gridSplitter.Height = 4;
            gridSplitter.IsTabStop = false;
            gridSplitter.Focusable = false;
            gridSplitter.AllowDrop = false;
            // Marking every key press as handled stops arrow keys from resizing rows without going
            // through the recorded drag handlers.
            gridSplitter.PreviewKeyDown += (s, e) =>
            {
                e.Handled = true;
            };
            Grid.SetColumnSpan(gridSplitter, 1);
            Grid.SetRow(gridSplitter, rowIndex);
            // The high Z-index keeps the splitter above the row border and selection container so
            // it receives the mouse.
            Panel.SetZIndex(gridSplitter, 100);
            this.CustomBaseGrid.Children.Add(gridSplitter);
            // Supply forms keep the splitter but disable it, so their row heights cannot be
            // dragged.
            if (TableInfo != null)
            {
                gridSplitter.IsEnabled = !TableInfo.IsSupplyForm;
            }
        }
        #endregion

        #region SetGridSplitterEvent
        /// <summary>
        /// GridSplitterにイベントを付与
        /// </summary>
        private void SetGridSplitterEvent()
        {
            // Runs on every rebuild because rows, and therefore splitter positions, change; each
            // splitter's handlers are chosen from its current row.
            foreach (var child in this.CustomBaseGrid.Children)
            {
                var gridSplitter = child as GridSplitter;

                if (null != gridSplitter)
                {
                    // The splitter's row decides whether its drag changes the detail rows or only
                    // the header/footer row.
                    int gridSplitterRowIndex = Grid.GetRow(gridSplitter);

                    // All four handlers are removed first, so a splitter whose row role has
                    // changed does not keep both sets or duplicates.
                    gridSplitter.DragStarted -= this.TableDetail_DragStarted;
                    gridSplitter.DragCompleted -= this.TableDetail_DragCompleted;
                    gridSplitter.DragStarted -= this.TableHeaderFooter_DragStarted;
                    gridSplitter.DragCompleted -= this.TableHeaderFooter_DragCompleted;

                    // Rows 1 to RowCount are detail rows. Example: RowCount 3 gives detail
                    // splitters on rows 1, 2 and 3, header on 0 and footer on 4.
                    if (0 < gridSplitterRowIndex && gridSplitterRowIndex < this.TableInfo.TableLayout.RowCount + 1)
                    {
                        gridSplitter.DragStarted += TableDetail_DragStarted;
                        gridSplitter.DragCompleted += TableDetail_DragCompleted;
                    }
                    else if (gridSplitterRowIndex == 0
                        || gridSplitterRowIndex == this.TableInfo.TableLayout.RowCount + 1)
                    {
                        // Header and footer splitters record history and report the height but do
                        // not copy it to the other rows.
                        gridSplitter.DragStarted += TableHeaderFooter_DragStarted;
                        gridSplitter.DragCompleted += TableHeaderFooter_DragCompleted;
                    }
                }
            }
        }
        #endregion

        #region FindTarget
        /// <summary>
        /// 行指定でBorderを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private Border FindTarget(int index)
        {
            // Returns the first Border child whose Grid row equals index.
            Border border = null;

            foreach (UIElement item in this.CustomBaseGrid.Children)
            {
                border = item as Border;

                // The selector container and splitter share the row but are not Border children of
                // the grid, so only the row frame matches.
                if (null != border && index == Grid.GetRow(border))
                {
                    return border;
                }
            }

            return border;
        }
        #endregion

        #region ContextMenu
        /// <summary>
        /// ヘッダー行のコンテキストメニュー
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateHeaderContextMenu()
        {
            // The menu is created lazily from the control's Resources; Click is attached only on
            // this first fetch, so a repeat call does not add another handler.
            if (this.headerContextMenu == null)
            {
                // The resource lookup expects the key to exist; the menu instance is then reused
                // for the life of the control.
                this.headerContextMenu = this.Resources["HeaderContextMenu"] as ContextMenu;
                this.headerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "HeaderProperty").Click += Property_Click;
            }
            return this.headerContextMenu;
        }

        /// <summary>
        /// 明細ヘッダー行のコンテキストメニュー
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateDetailHeaderContextMenu()
        {
            // The detail header menu wires Property, Add row, Delete row and Add footer, each
            // exactly once.
            if (this.detailHeaderContextMenu == null)
            {
                this.detailHeaderContextMenu = this.Resources["DetailHeaderContextMenu"] as ContextMenu;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderProperty").Click += Property_Click;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemAdd").Click += ItemAdd_Click;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderItemDelete").Click += ItemDelete_Click;
                this.detailHeaderContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailHeaderFooterAdd").Click += FooterAdd_Click;
            }
            return this.detailHeaderContextMenu;
        }

        /// <summary>
        /// 明細フッター行のコンテキストメニュー
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateDetailFooterContextMenu()
        {
            // A single instance serves every detail footer row, so its handlers work out the
            // target row from the clicked placement target.
            if (this.detailFooterContextMenu == null)
            {
                this.detailFooterContextMenu = this.Resources["DetailFooterContextMenu"] as ContextMenu;
                this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterProperty").Click += Property_Click;
                this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterAdd").Click += FooterAdd_Click;
                this.detailFooterContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "DetailFooterDelete").Click += FooterDelete_Click;
            }
            return this.detailFooterContextMenu;
        }

        /// <summary>
        /// フッター行のコンテキストメニュー
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateFooterContextMenu()
        {
            // The footer menu has Property and Hide; the Hide item's enabled state is refreshed on
            // each right-click.
            if (this.footerContextMenu == null)
            {
                this.footerContextMenu = this.Resources["FooterContextMenu"] as ContextMenu;
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterProperty").Click += Property_Click;
                // ▼5.9.0 表示非表示
                this.footerContextMenu.Items.OfType<MenuItem>().Single(m => m.Name == "FooterHide").Click += FooterHide_Click;
                // ▲5.9.0 表示非表示
            }
            return this.footerContextMenu;
        }

        /// <summary>
        /// コントロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Property_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the menu item; its DataContext is expected to be the row model of the
            // border the menu was opened on.
            var menu = sender as MenuItem;
            var rowVm = menu.DataContext as TableRowViewModel;
            // The table's ParentContent must be a LayoutViewModel for the property command to be
            // reachable; otherwise the click does nothing.
            var layoutVm = rowVm.Table.ParentContent as LayoutViewModel;
            if (null == layoutVm)
            {
                return;
            }

            // Opens the layout properties through the parent view model's command without a
            // parameter.
            layoutVm.ShowLayoutPropertyCommand.Execute(null);
        }

        /// <summary>
        /// コントロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemAdd_Click(object sender, RoutedEventArgs e)
        {
            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();

            // The table command adds a detail row; the begin/end calls around it group the change
            // into one history step.
            this.TableInfo.DetailItemAddCommand.Execute(null);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// コントロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();

            // Deletes a detail row; the right-click handler has already disabled this item when
            // only one non-footer detail row is left.
            this.TableInfo.DetailItemDeleteCommand.Execute(null);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// コントロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FooterAdd_Click(object sender, RoutedEventArgs e)
        {
            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();

            // Used by both the detail header and detail footer menus; both disable it when
            // CanAddItemFooter is false.
            this.TableInfo.DetailFooterAddCommand.Execute(null);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }

        /// <summary>
        /// コントロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FooterDelete_Click(object sender, RoutedEventArgs e)
        {
            // Because the menu is shared, the target row has to be recovered from the menu's
            // PlacementTarget, the border that was right-clicked.
            var menu = sender as MenuItem;
            var contextMenu = menu.Parent as ContextMenu;
            var placementTarget = contextMenu.PlacementTarget as FrameworkElement;
            // The border's DataContext was set to its TableItemFooterRowViewModel in
            // SetContextMenu, so this identifies which footer row to delete.
            var viewModel = placementTarget.DataContext as TableItemFooterRowViewModel;

            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();

            // The specific footer row model is passed as the command parameter.
            this.TableInfo.DetailFooterDeleteCommand.Execute(viewModel);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }

        // ▼5.9.0 表示非表示
        /// <summary>
        /// フッター行非表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FooterHide_Click(object sender, RoutedEventArgs e)
        {
            // 変更コマンドを開始
            this.canvas.ExecuteBeginRecordChangesCommand();

            // Passing false asks the table to hide its footer; the change is recorded as one
            // history step.
            this.TableInfo.ChangeFooterVisibilityCommand.Execute(false);

            // 変更コマンドを終了
            this.canvas.ExecuteEndRecordChangesCommand();
        }
        // ▲5.9.0 表示非表示
        #endregion
    }
}
