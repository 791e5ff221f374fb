/*
 * Shows each ViewModel from ItemsSource as a LayoutItem that is absolutely placed and two-way
 * bound to that ViewModel. It also handles clicks, lasso selection, dropping tools from the
 * toolbox, snapping, the grid-line adorner, and a measured size for scrolling. Selection lives
 * both on the items' IsSelected and in the two-way SelectedControls property. The
 * _isUpdatingSelection flag keeps the two from feeding back into each other: screen-side changes
 * publish once at the end, and a ViewModel-side change is not echoed back. Undo recording and
 * margin recalculation are never done here; they are only started and ended through the bound
 * commands, which are skipped when null or not executable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// レイアウト編集のキャンバス。ページのコントロール (ItemsSource) を LayoutItem として並べ、
    /// 選択、投げ縄選択、ツールボックスからのドロップ、グリッド線を扱う。
    /// 移動やサイズ変更は LayoutItem のつまみ (MoveThumb / ResizeThumb) が行い、
    /// 変更の記録 (元に戻す) とマージン再計算の中断はバインドされたコマンドを通して行う。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class LayoutCanvas : Canvas
    {
        /// <summary>
        /// ツールボックスからドラッグされるデータの形式名
        /// </summary>
        private const string ToolBoxItemFormat = "ToolBoxItem";

        /// <summary>
        /// グリッドの横の間隔 (2.5mm)
        /// </summary>
        public static readonly double GridLineUnitX = DoubleHelper.CmToPixcel(0.25);

        /// <summary>
        /// グリッドの縦の間隔 (2.5mm)
        /// </summary>
        public static readonly double GridLineUnitY = DoubleHelper.CmToPixcel(0.25);

        /// <summary>
        /// Holds the one grid-line adorner while lines are shown; null while hidden.
        /// </summary>
        private GridLineAdorner _gridLineAdorner;
        /// <summary>
        /// Set while selection is being changed from either side; PublishSelection and
        /// OnSelectedControlsChanged return at once while it is true.
        /// </summary>
        private bool _isUpdatingSelection;

        public LayoutCanvas()
        {
            // Drops must be allowed for OnDragOver and OnDrop to run. A transparent, non-null
            // background makes empty areas take mouse hits, so a click on empty space reaches the
            // canvas.
            this.AllowDrop = true;
            this.Background = Brushes.Transparent;
            this.Focusable = true;
            // The adorner layer only exists once the canvas is loaded, so grid lines set to show
            // before that are added here.
            this.Loaded += (s, e) => this.UpdateGridLine();
            // コントロールの上の移動用のつまみ (Thumb) は押下を処理済みにするので、処理済みの押下も受ける
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnDoubleClick), true);
        }

        #region 依存関係プロパティ

        /// <summary>
        /// When the collection is replaced, OnItemsSourceChanged moves the change subscription to
        /// the new collection and rebuilds all items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LayoutCanvas),
                new PropertyMetadata(null, (d, e) => ((LayoutCanvas)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        /// <summary>
        /// キャンバスに並べるコントロールのビューモデル
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so PublishSelection's assignment goes back to the ViewModel. A value
        /// set from the ViewModel is applied to the items in OnSelectedControlsChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedControlsProperty =
            DependencyProperty.Register("SelectedControls", typeof(IEnumerable<ISelectable>), typeof(LayoutCanvas),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((LayoutCanvas)d).OnSelectedControlsChanged()));

        /// <summary>
        /// 選択中のコントロール
        /// </summary>
        public IEnumerable<ISelectable> SelectedControls
        {
            get { return (IEnumerable<ISelectable>)GetValue(SelectedControlsProperty); }
            set { SetValue(SelectedControlsProperty, value); }
        }

        /// <summary>
        /// Read only by AdjustPosition, where a held Alt key reverses it.
        /// </summary>
        public static readonly DependencyProperty IsSnapToGridProperty =
            DependencyProperty.Register("IsSnapToGrid", typeof(bool), typeof(LayoutCanvas), new PropertyMetadata(false));

        /// <summary>
        /// 移動やサイズ変更をグリッドに合わせるかどうか (Alt キーで反転する)
        /// </summary>
        public bool IsSnapToGrid
        {
            get { return (bool)GetValue(IsSnapToGridProperty); }
            set { SetValue(IsSnapToGridProperty, value); }
        }

        /// <summary>
        /// Every change is passed on to UpdateGridLine.
        /// </summary>
        public static readonly DependencyProperty IsShowGridLineProperty =
            DependencyProperty.Register("IsShowGridLine", typeof(bool), typeof(LayoutCanvas),
                new PropertyMetadata(false, (d, e) => ((LayoutCanvas)d).UpdateGridLine()));

        /// <summary>
        /// グリッド線を表示するかどうか
        /// </summary>
        public bool IsShowGridLine
        {
            get { return (bool)GetValue(IsShowGridLineProperty); }
            set { SetValue(IsShowGridLineProperty, value); }
        }

        /// <summary>
        /// Begin and End are run around an edit so it is recorded as one change, as the container
        /// item's delete menu does.
        /// </summary>
        public static readonly DependencyProperty BeginRecordChangesCommandProperty =
            DependencyProperty.Register("BeginRecordChangesCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// 変更の記録開始コマンド
        /// </summary>
        public ICommand BeginRecordChangesCommand
        {
            get { return (ICommand)GetValue(BeginRecordChangesCommandProperty); }
            set { SetValue(BeginRecordChangesCommandProperty, value); }
        }

        public static readonly DependencyProperty EndRecordChangesCommandProperty =
            DependencyProperty.Register("EndRecordChangesCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// 変更の記録終了コマンド
        /// </summary>
        public ICommand EndRecordChangesCommand
        {
            get { return (ICommand)GetValue(EndRecordChangesCommandProperty); }
            set { SetValue(EndRecordChangesCommandProperty, value); }
        }

        /// <summary>
        /// Suspend and Resume are only forwarded through the Execute methods below; the canvas
        /// never calls them itself.
        /// </summary>
        public static readonly DependencyProperty SuspendRecalcMarginCommandProperty =
            DependencyProperty.Register("SuspendRecalcMarginCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// マージン再計算の一時中断コマンド
        /// </summary>
        public ICommand SuspendRecalcMarginCommand
        {
            get { return (ICommand)GetValue(SuspendRecalcMarginCommandProperty); }
            set { SetValue(SuspendRecalcMarginCommandProperty, value); }
        }

        public static readonly DependencyProperty ResumeRecalcMarginCommandProperty =
            DependencyProperty.Register("ResumeRecalcMarginCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// マージン再計算の再開コマンド
        /// </summary>
        public ICommand ResumeRecalcMarginCommand
        {
            get { return (ICommand)GetValue(ResumeRecalcMarginCommandProperty); }
            set { SetValue(ResumeRecalcMarginCommandProperty, value); }
        }

        /// <summary>
        /// OnDrop passes the dropped ViewModel inside LayoutCanvasToolDroppedEventArgs, wrapped in
        /// EventToCommandArgs.
        /// </summary>
        public static readonly DependencyProperty ToolDroppedCommandProperty =
            DependencyProperty.Register("ToolDroppedCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// ツールボックスのコントロールがドロップされた時のコマンド (引数は LayoutCanvasToolDroppedEventArgs を持つ EventToCommandArgs)
        /// </summary>
        public ICommand ToolDroppedCommand
        {
            get { return (ICommand)GetValue(ToolDroppedCommandProperty); }
            set { SetValue(ToolDroppedCommandProperty, value); }
        }

        public static readonly DependencyProperty ToolDragOverCommandProperty =
            DependencyProperty.Register("ToolDragOverCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// ツールボックスのコントロールがキャンバス上にドラッグされた時のコマンド
        /// </summary>
        public ICommand ToolDragOverCommand
        {
            get { return (ICommand)GetValue(ToolDragOverCommandProperty); }
            set { SetValue(ToolDragOverCommandProperty, value); }
        }

        public static readonly DependencyProperty ToolDragLeaveCommandProperty =
            DependencyProperty.Register("ToolDragLeaveCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// ツールボックスのコントロールがキャンバスから離れた時のコマンド
        /// </summary>
        public ICommand ToolDragLeaveCommand
        {
            get { return (ICommand)GetValue(ToolDragLeaveCommandProperty); }
            set { SetValue(ToolDragLeaveCommandProperty, value); }
        }

        /// <summary>
        /// Only OnDoubleClick runs this, and only on the innermost canvas under the pointer.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(LayoutCanvas));

        /// <summary>
        /// キャンバスやコントロールがダブルクリックされた時のコマンド
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        #endregion 依存関係プロパティ

        #region プロパティ

        /// <summary>
        /// コントロールをドラッグで移動中かどうか
        /// </summary>
        public bool LayoutItemDragging { get; set; }

        /// <summary>
        /// Alt キーが押されているかどうか
        /// </summary>
        public bool IsAltPressing
        {
            // Read at the moment it is called, so a drop uses the Alt state at drop time.
            get { return (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt; }
        }

        /// <summary>
        /// 選択中の LayoutItem (表の中の選択要素も含む)
        /// </summary>
        public IEnumerable<LayoutItem> Selection
        {
            // Walks the whole visual tree, so items nested in tables count too. ToList takes a
            // snapshot, so loops may change IsSelected while they run.
            get { return GetLayoutItems(this).Where(x => x.IsSelected).ToList(); }
        }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// 要素を含んでいるキャンバスを取得する。無ければ null。
        /// </summary>
        public static LayoutCanvas GetCanvasFrom(DependencyObject element)
        {
            // Goes up through visual parents for Visuals and logical parents for other objects, so
            // content elements are also found. Returns null when no canvas is above.
            var current = element;
            while (current != null && !(current is LayoutCanvas))
            {
                // An element that is itself a LayoutCanvas ends the walk at once, so a canvas
                // passed in is returned as it is.
                current = (current is Visual) ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return current as LayoutCanvas;
        }

        public void ExecuteBeginRecordChangesCommand()
        {
            ExecuteCommand(this.BeginRecordChangesCommand, null);
        }

        public void ExecuteEndRecordChangesCommand()
        {
            ExecuteCommand(this.EndRecordChangesCommand, null);
        }

        public void ExecuteSuspendRecalcMarginCommand()
        {
            ExecuteCommand(this.SuspendRecalcMarginCommand, null);
        }

        public void ExecuteResumeRecalcMarginCommand()
        {
            ExecuteCommand(this.ResumeRecalcMarginCommand, null);
        }

        /// <summary>
        /// 要素を選択する。additive でなければほかの選択は外す。
        /// </summary>
        public void Select(LayoutItem item, bool additive)
        {
            // While the flag is set, any PublishSelection started by IsSelected changes returns at
            // once, so the selection is published once, after the loop.
            this._isUpdatingSelection = true;
            try
            {
                if (!additive)
                {
                    foreach (var selected in this.Selection)
                    {
                        // Skipping the target item avoids clearing and setting it again when it
                        // was already selected.
                        if (selected != item) selected.IsSelected = false;
                    }
                }
                item.IsSelected = true;
            }
            finally
            {
                // Cleared in finally so a failed change can't leave selection syncing off for
                // good.
                this._isUpdatingSelection = false;
            }
            this.PublishSelection();
        }

        /// <summary>
        /// 要素の選択を外す
        /// </summary>
        public void Deselect(LayoutItem item)
        {
            // Same pattern as Select: the change is made with the flag set, then published once.
            this._isUpdatingSelection = true;
            try
            {
                item.IsSelected = false;
            }
            finally
            {
                this._isUpdatingSelection = false;
            }
            this.PublishSelection();
        }

        /// <summary>
        /// すべての選択を外す
        /// </summary>
        public void ClearSelection()
        {
            // Everything is unselected, including items nested in tables, because Selection walks
            // the whole tree.
            this._isUpdatingSelection = true;
            try
            {
                foreach (var selected in this.Selection)
                {
                    selected.IsSelected = false;
                }
            }
            finally
            {
                this._isUpdatingSelection = false;
            }
            this.PublishSelection();
        }

        /// <summary>
        /// 矩形 (キャンバスの座標) にかかるコントロールを選択する (投げ縄選択)
        /// </summary>
        public void SelectWithinRect(Rect rect)
        {
            // Replaces the selection instead of adding to it: every top-level item is set to
            // whether it overlaps the rectangle.
            this._isUpdatingSelection = true;
            try
            {
                // Only direct children are tested, so items inside tables are not touched by the
                // lasso.
                foreach (var item in this.Children.OfType<LayoutItem>())
                {
                    var left = GetLeft(item);
                    var top = GetTop(item);
                    // An item with no Left or Top is drawn at the origin, so NaN is treated as 0.
                    // For example, Left 40, Top 10 and a 30×20 size give bounds from (40,10) to
                    // (70,30).
                    var bounds = new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, item.ActualWidth, item.ActualHeight);
                    item.IsSelected = bounds.IntersectsWith(rect);
                }
            }
            finally
            {
                this._isUpdatingSelection = false;
            }
            this.PublishSelection();
        }

        #endregion メソッド

        #region イベントハンドラ

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The constructor also attaches OnDoubleClick with handledEventsToo, so marking a
            // double click handled here does not stop it.
            base.OnMouseLeftButtonDown(e);

            // ダブルクリックは OnDoubleClick が扱う
            if (e.ClickCount == 2)
            {
                // The second press of a double click neither clears the selection nor starts a
                // lasso.
                e.Handled = true;
                return;
            }

            // 何もない所を押した時は選択を外し、投げ縄選択を始める
            if (e.Source == this)
            {
                // Focus is taken so key input comes to the canvas after a click on empty space.
                this.Focus();
                this.ClearSelection();
                var layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    // The lasso starts at the press point in canvas coordinates.
                    layer.Add(new LassoAdorner(this, e.GetPosition(this)));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// キャンバスやコントロールのダブルクリック。左詰めパネルの中のキャンバスで起きたものは、そのキャンバスだけが扱う
        /// </summary>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double clicks bubble up through outer canvases too; comparing the innermost canvas
            // of the original source with this one lets only that canvas run the command.
            if (e.ClickCount != 2 || GetCanvasFrom(e.OriginalSource as DependencyObject) != this)
            {
                return;
            }
            ExecuteCommand(this.DoubleClickCommand, new EventToCommandArgs(this, this.DoubleClickCommand, null, e));
            // Handled is set after running so outer canvases and parents do not react again.
            e.Handled = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Only data in the toolbox format allows a copy drop; anything else shows no drop
            // effect and runs no command.
            if (e.Data.GetDataPresent(ToolBoxItemFormat))
            {
                e.Effects = DragDropEffects.Copy;
                ExecuteCommand(this.ToolDragOverCommand, new EventToCommandArgs(this, this.ToolDragOverCommand, null, e));
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Always handled, so the drag effect set here is not changed further up.
            e.Handled = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            // Runs for every drag that leaves the canvas, whatever its data format.
            ExecuteCommand(this.ToolDragLeaveCommand, new EventToCommandArgs(this, this.ToolDragLeaveCommand, null, e));
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var dragArgs = e.Data.GetData(ToolBoxItemFormat) as ToolBoxItemDragArgs;
            // Drops of other formats, or with no ViewModel, are ignored and left unhandled.
            if (dragArgs == null || dragArgs.ViewModelToDrop == null)
            {
                return;
            }

            var viewModel = dragArgs.ViewModelToDrop;
            // Only FormItemViewModel positions are set from the drop point; other ViewModels go to
            // the command unchanged.
            var formItem = viewModel as FormItemViewModel;
            if (formItem != null)
            {
                var position = e.GetPosition(this);
                // Each axis is snapped on its own through AdjustPosition.
                formItem.X = this.AdjustPosition(position.X);
                formItem.Y = this.AdjustPosition(position.Y);
            }

            var droppedArgs = new LayoutCanvasToolDroppedEventArgs(viewModel);
            ExecuteCommand(this.ToolDroppedCommand, new EventToCommandArgs(this, this.ToolDroppedCommand, null, droppedArgs));
            e.Handled = true;
        }

        #endregion イベントハンドラ

        #region 内部処理

        private static void ExecuteCommand(ICommand command, object parameter)
        {
            // A missing or non-executable command is skipped without error, so all of these
            // commands are optional.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private double AdjustPosition(double position)
        {
            // XOR makes Alt reverse the setting: snapping on with Alt held, or off without Alt,
            // gives the raw position.
            if (this.IsSnapToGrid ^ this.IsAltPressing)
            {
                // Rounds to the nearest grid multiple, with ties going to the even multiple. With
                // a unit of 10, 25 → 2.5 → 2 → 20, and 35 → 3.5 → 4 → 40.
                return Math.Round(position / GridLineUnitX, 0, MidpointRounding.ToEven) * GridLineUnitY;
            }
            return position;
        }

        /// <summary>
        /// Depth-first and lazy. Children of a LayoutItem are searched too, so items inside a table
        /// cell item are returned after that item.
        /// </summary>
        private static IEnumerable<LayoutItem> GetLayoutItems(DependencyObject parent)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var item = child as LayoutItem;
                if (item != null)
                {
                    yield return item;
                }
                foreach (var descendant in GetLayoutItems(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// 画面の選択状態を SelectedControls に書き戻す
        /// </summary>
        internal void PublishSelection()
        {
            // Also stops the SelectedControls assignment below from coming back through
            // OnSelectedControlsChanged.
            if (this._isUpdatingSelection)
            {
                return;
            }
            this._isUpdatingSelection = true;
            try
            {
                // Distinct keeps one entry when several items share one target, such as a
                // DataContext. Items whose target is null are left out.
                this.SelectedControls = this.Selection
                    .Select(x => x.SelectionTarget)
                    .Where(x => x != null)
                    .Distinct()
                    .ToList();
            }
            finally
            {
                this._isUpdatingSelection = false;
            }
        }

        /// <summary>
        /// ビューモデルから SelectedControls が設定された時、画面の選択状態を合わせる
        /// </summary>
        private void OnSelectedControlsChanged()
        {
            // A change that came from PublishSelection is not applied back to the items.
            if (this._isUpdatingSelection)
            {
                return;
            }
            this._isUpdatingSelection = true;
            try
            {
                // A null value is treated as an empty selection, so every item is unselected.
                var selected = this.SelectedControls == null ? new List<ISelectable>() : this.SelectedControls.ToList();
                foreach (var item in GetLayoutItems(this))
                {
                    var target = item.SelectionTarget;
                    // Items with no target are always unselected, even if they were selected on
                    // screen.
                    item.IsSelected = target != null && selected.Contains(target);
                }
            }
            finally
            {
                this._isUpdatingSelection = false;
            }
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var oldCollection = oldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                // Unsubscribing from the old collection stops it from rebuilding this canvas after
                // it has been replaced.
                oldCollection.CollectionChanged -= this.ItemsSource_CollectionChanged;
            }
            var newCollection = newValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += this.ItemsSource_CollectionChanged;
            }
            // Also runs when neither value is observable, so a plain list is shown once and later
            // changes to it are not seen.
            this.RebuildItems();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any kind of collection change rebuilds every item, not just the changed ones.
            this.RebuildItems();
        }

        /// <summary>
        /// ItemsSource のビューモデルごとに LayoutItem を作り直す (位置、大きさ、重なり順、選択状態はビューモデルとバインドする)
        /// </summary>
        private void RebuildItems()
        {
            // Only LayoutItem children are removed; other children of the canvas stay. ToList lets
            // the removal happen while looping.
            foreach (var item in this.Children.OfType<LayoutItem>().ToList())
            {
                this.Children.Remove(item);
            }
            if (this.ItemsSource == null)
            {
                return;
            }

            foreach (var viewModel in this.ItemsSource)
            {
                // The ViewModel is both DataContext and Content, so the bindings below use its
                // properties and SelectionTarget without the flag falls back to the ViewModel.
                var item = new LayoutItem { DataContext = viewModel, Content = viewModel };
                item.SetBinding(LeftProperty, new Binding("X") { Mode = BindingMode.TwoWay });
                item.SetBinding(TopProperty, new Binding("Y") { Mode = BindingMode.TwoWay });
                item.SetBinding(WidthProperty, new Binding("Width") { Mode = BindingMode.TwoWay });
                item.SetBinding(HeightProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
                item.SetBinding(MinWidthProperty, new Binding("MinWidth") { Mode = BindingMode.OneWay });
                item.SetBinding(MinHeightProperty, new Binding("MinHeight") { Mode = BindingMode.OneWay });
                item.SetBinding(ZIndexProperty, new Binding("ScreenZIndex") { Mode = BindingMode.OneWay });
                // Binding IsSelected two-way lets a rebuilt item take its selection back from the
                // ViewModel.
                item.SetBinding(LayoutItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                this.Children.Add(item);
            }
        }

        private void UpdateGridLine()
        {
            // A null layer means the canvas is not loaded yet; the Loaded handler calls this
            // again.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            if (this.IsShowGridLine && this._gridLineAdorner == null)
            {
                // Hit testing is off, so the lines do not catch clicks meant for the canvas or its
                // items.
                this._gridLineAdorner = new GridLineAdorner(this) { IsHitTestVisible = false };
                layer.Add(this._gridLineAdorner);
            }
            else if (!this.IsShowGridLine && this._gridLineAdorner != null)
            {
                layer.Remove(this._gridLineAdorner);
                this._gridLineAdorner = null;
            }
        }

        /// <summary>
        /// 子要素の右端と下端までを大きさとする (スクロールのため)
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // The base Canvas measure gives every child its DesiredSize, which the loop below
            // reads.
            base.MeasureOverride(constraint);
            var size = new Size();
            foreach (UIElement element in this.InternalChildren)
            {
                var left = GetLeft(element);
                var top = GetTop(element);
                left = double.IsNaN(left) ? 0 : left;
                top = double.IsNaN(top) ? 0 : top;
                // The result is the farthest right and bottom edge of any child. For example, a
                // child at Left 100 with a desired width of 50 makes the width at least 150.
                size.Width = Math.Max(size.Width, left + element.DesiredSize.Width);
                size.Height = Math.Max(size.Height, top + element.DesiredSize.Height);
            }
            // A set Width or Height takes the place of the measured extent.
            if (!double.IsNaN(this.Width)) size.Width = this.Width;
            if (!double.IsNaN(this.Height)) size.Height = this.Height;
            return size;
        }

        #endregion 内部処理
    }
}
