/*
 * Keeps four template columns of a table in step and moves keyboard focus across them. The columns
 * are a kind combo grid, an item cell panel, a tax combo grid and a calc combo grid. Four shared
 * indices record the current position: a grid row and column for the combo grids, and an item row
 * and column for the panel. Focus events, row toggle clicks and panel row selection write these
 * indices, and the Move methods step them and call SetCurrentFocus until an element accepts focus.
 * IsInEdit and IsFreeze follow the mouse and focus. Changes to TableInfo, ItemRows or IsFullLayout
 * after load rebuild the grid rows, and Unloaded tears everything down once.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.Messages;
using Obtato.Seikyu.PresentationCore.Controls;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    [Obtato.Common.Core.CoverageExclusive("Viewクラスのため")]
    public sealed partial class DetailsTableControl : UserControl
    {
        #region 定数

        /// <summary>
        /// 行ヘッダセル。
        /// </summary>
        private const int HEADER_CELL = -1;

        /// <summary>
        /// 内容の行番号。
        /// </summary>
        private int gridRowIndex = -1;

        /// <summary>
        /// 内容の列番号。
        /// </summary>
        private int gridColIndex = -1;

        /// <summary>
        /// 項目の列番号。
        /// </summary>
        private int itemColIndex = -1;

        /// <summary>
        /// 項目の行番号。
        /// </summary>
        private int itemRowIndex = -1;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Creates a new DetailsTableControl.
        /// </summary>
        public DetailsTableControl()
        {
            // The position fields start at -1, meaning nothing is tracked. The item row index is
            // kept one above the grid row index: the GotFocus handlers and toggle clicks set
            // itemRowIndex to gridRowIndex + 1, and RowSelected sets gridRowIndex to itemRowIndex
            // - 1.
            InitializeComponent();

            // 明細表 (テンプレートの中の DetailsTablePanel) の行選択は上がってくるイベントで受ける
            this.AddHandler(DetailsTablePanel.RowSelectedEvent, new RoutedEventHandler(PART_CustomDataControl_RowSelected));

            // Setup happens in the constructor and Loaded, and teardown in Unloaded. Unloaded also
            // detaches both of these handlers, so the teardown runs once per instance and a later
            // reload does not repeat DetailsTableControl_Loaded.
            this.Loaded += DetailsTableControl_Loaded;
            this.Unloaded += DetailsTableControl_Unloaded;
            // Subscribes to mouse-over and focus changes in the constructor, so IsInEdit tracks
            // this control from its first layout pass.
            HandleIsInEditChanging();
        }
        #endregion

        #region イベント

        /// <summary>
        /// コントロール表示時に実行します。
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void DetailsTableControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This first use of the TempItemTable getter searches the template and caches the
            // panel in tempItemTable. Table_LayoutUpdated relies on that field being filled,
            // because it reads the field directly.
            TempItemTable.Visibility = Visibility.Hidden;

            // DataContext must be a TableViewModel at load time, since the cast result is used
            // without a null check. This is the view model's own LayoutUpdated event, not the WPF
            // one.
            var tableInfo = this.DataContext as TableViewModel;
            tableInfo.LayoutUpdated += Table_LayoutUpdated;

            // Builds the grid rows now, because the property callbacks skip TemplateGridInit while
            // IsLoaded is false.
            TemplateGridInit();
        }

        /// <summary>
        /// コントロール非表示時に実行します。
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void DetailsTableControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // DependencyPropertyDescriptor.AddValueChanged keeps a reference to the handler until
            // it is removed, so both registrations made in HandleIsInEditChanging are removed
            // here.
            var dpd = DependencyPropertyDescriptor.FromProperty(
                IsMouseOverProperty, GetType());
            dpd.RemoveValueChanged(this, OnMouseOverOrFocusedChanged);

            dpd = DependencyPropertyDescriptor.FromProperty(
                IsFocusedProperty, GetType());
            dpd.RemoveValueChanged(this, OnMouseOverOrFocusedChanged);

            // Also removes the third subscription made in HandleIsInEditChanging.
            this.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;

            this.Loaded -= DetailsTableControl_Loaded;
            this.Unloaded -= DetailsTableControl_Unloaded;

            // This unsubscribe comes before tempItemTable is nulled at the end of the method, so
            // the view model cannot call Table_LayoutUpdated with a null panel afterwards.
            var tableInfo = this.DataContext as TableViewModel;
            if (tableInfo != null)
            {
                tableInfo.LayoutUpdated -= Table_LayoutUpdated;
            }

            // Setting these to null fires OnTableInfoChanged and OnItemRowsChanged, which raise
            // the routed change events with a null new value whenever the old value was set.
            TableInfo = null;
            ItemRows = null;
            this.DataContext = null;
            this.Content = null;

            // The cached side grids, the item panel and the control itself all get their
            // descendant bindings and children removed through these extension methods.
            DependencyObject[] childControls = {
                tempSelectGrid,
                tempKindGrid,
                tempTaxGrid,
                tempCalcGrid,
                tempItemTable,
                this
            };

            foreach (DependencyObject childControl in childControls)
            {
                childControl.RemoveChildsBindings();
                childControl.RemoveChildren();
            }

            // Walks up the TemplatedParent chain, not the visual tree. Each templating
            // ContentControl or ContentPresenter drops its content, and each presenter also drops
            // its DataContext.
            for (FrameworkElement frameworkElement = this.TemplatedParent as FrameworkElement;
                    frameworkElement != null;
                    frameworkElement = frameworkElement.TemplatedParent as FrameworkElement)
            {
                if (frameworkElement is ContentControl)
                {
                    (frameworkElement as ContentControl).Content = null;
                }
                // ContentPresenter does not derive from ContentControl, so this second test is
                // separate and also clears its DataContext.
                if (frameworkElement is ContentPresenter)
                {
                    (frameworkElement as ContentPresenter).Content = null;
                    (frameworkElement as ContentPresenter).DataContext = null;
                }
            }
            // Clears only the panel cache. The combo grid caches keep their references.
            tempItemTable = null;
        }

        /// <summary>
        /// Runs when the view model reports a layout change. It removes the cell selection from the
        /// tracked item row and resets the panel's current cell, leaving the tracked indices
        /// unchanged.
        /// </summary>
        private void Table_LayoutUpdated(object sender, EventArgs e)
        {
            tempItemTable.ClearSelectCell(this.itemRowIndex);
            tempItemTable.ResetCurrentCell();
        }

        /// <summary>
        /// キー押下時に実行します。
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void CustomerControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are judged by the element that actually has keyboard focus, which may be a
            // nested text box or combo inside a cell template.
            var focusedControl = Keyboard.FocusedElement as FrameworkElement;
            if (focusedControl != null)
            {
                // ？子要素であるか。
                var childViewModel = focusedControl.DataContext as FormEditChildViewModel;
                if (childViewModel != null)
                {
                    // ？テキストボックスの場合
                    var cellControl = childViewModel.Parent as TableCellViewModel;
                    // While a panel cell is editing, only Enter is intercepted. Every other key,
                    // including the arrows and Tab, returns unhandled so the editor receives it.
                    if (cellControl != null && cellControl.IsEditing)
                    {
                        // ？Enterを押した場合
                        if (e.Key == Key.Return)
                        {
                            var keyControl = focusedControl as SearchableTextBox;
                            if (keyControl != null)
                            {
                                // The searchable text box gets the Enter first, before the focus
                                // move below takes the key.
                                keyControl.OnPreviewEnterCellMove(sender, e);
                            }

                            // ？修飾キーが押下されていない場合
                            if (Keyboard.Modifiers == ModifierKeys.None)
                            {
                                // Plain Enter moves forward like Tab, and Shift+Enter moves
                                // backward. With any other modifier, Enter is left unhandled.
                                MoveTab();
                                e.Handled = true;
                            }
                            else if (Keyboard.Modifiers == ModifierKeys.Shift)
                            {
                                MoveShiftTab();
                                e.Handled = true;
                            }
                        }
                        // Returns even when the key was not Enter, so the navigation below never
                        // runs for an editing cell.
                        return;
                    }
                }
            }

            // ？一覧アイテムがフォーカスされている場合
            if (focusedControl is ComboBoxItem)
            {
                // An open combo list owns the arrow and Enter keys. Without these two returns the
                // table would move focus away in the middle of a list selection.
                return;
            }

            // ？ドロップダウンが開いている場合
            var combo = focusedControl as ComboBox;
            if (combo != null && combo.IsDropDownOpen)
            {
                return;
            }

            // ？コントロールキーが押下されている場合
            if (Keyboard.Modifiers != ModifierKeys.None &&
                    Keyboard.Modifiers != ModifierKeys.Shift)
            {
                // Only no modifier or exactly Shift passes this test. Ctrl+C, Alt+arrow and
                // similar keys go on to the focused element unchanged.
                return;
            }

            // ？SHIFTが押下されて
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // ？TABまたは、Enterの場合
                if (e.Key == Key.Tab ||
                        e.Key == Key.Return)
                {
                    // After the filter above, the modifiers are exactly Shift here. Shift+Tab and
                    // Shift+Enter step backward, and Shift with an arrow key falls through
                    // unhandled.
                    MoveShiftTab();
                    e.Handled = true;
                    return;
                }

            }
            else
            {
                // ？TABまたは、Enterの場合
                if (e.Key == Key.Tab ||
                        e.Key == Key.Return)
                {
                    // Unmodified keys: Tab and Enter move forward, and each arrow key moves one
                    // step through MoveLeft, MoveRight, MoveUp or MoveDown. Every handled key sets
                    // Handled, so the default WPF focus move does not also happen.
                    MoveTab();
                    e.Handled = true;
                    return;
                }
                // ？左が押下さた場合
                else if (e.Key == Key.Left)
                {
                    MoveLeft();
                    e.Handled = true;
                    return;
                }
                // ？右が押下さた場合
                else if (e.Key == Key.Right)
                {
                    MoveRight();
                    e.Handled = true;
                    return;
                }
                // ？上が押下さた場合
                else if (e.Key == Key.Up)
                {
                    MoveUp();
                    e.Handled = true;
                    return;
                }
                // ？下が押下さた場合
                else if (e.Key == Key.Down)
                {
                    MoveDown();
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Records the kind combo's position when it gets focus, by any means. The cell selection
        /// on the previously tracked item row is cleared first. The row is read from the combo's
        /// templated parent, which must be a direct child of the kind grid.
        /// </summary>
        private void PART_KindComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TempItemTable.ClearSelectCell(this.itemRowIndex);
            var combo = sender as ComboBox;
            // Example: a combo in grid row 2 sets gridRowIndex 2, gridColIndex 0 (TEMP_KIND_INDEX)
            // and itemRowIndex 3.
            this.gridRowIndex = Grid.GetRow(combo.TemplatedParent as UIElement);
            this.gridColIndex = TEMP_KIND_INDEX;
            this.itemRowIndex = this.gridRowIndex + 1;
            // Marking GotFocus handled keeps the routed event from bubbling further.
            e.Handled = true;
        }

        /// <summary>
        /// Same bookkeeping as the kind combo, with the column set to TEMP_TAX_INDEX.
        /// </summary>
        private void PART_TaxComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TempItemTable.ClearSelectCell(this.itemRowIndex);
            var control = sender as ComboBox;
            this.gridRowIndex = Grid.GetRow(control.TemplatedParent as UIElement);
            this.gridColIndex = TEMP_TAX_INDEX;
            this.itemRowIndex = this.gridRowIndex + 1;
            e.Handled = true;
        }

        /// <summary>
        /// Same bookkeeping as the kind combo, with the column set to TEMP_CALC_INDEX.
        /// </summary>
        private void PART_CalcComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TempItemTable.ClearSelectCell(this.itemRowIndex);
            var control = sender as ComboBox;
            this.gridRowIndex = Grid.GetRow(control.TemplatedParent as UIElement);
            this.gridColIndex = TEMP_CALC_INDEX;
            this.itemRowIndex = this.gridRowIndex + 1;
            e.Handled = true;
        }

        /// <summary>
        /// Row selection through the toggle buttons works like a radio group. All other toggles are
        /// unchecked and every panel row is deselected before the clicked row is applied.
        /// </summary>
        private void PART_SelectToggleButton_Click(object sender, RoutedEventArgs e)
        {
            var control = sender as ToggleButton;
            // Grid rows map to panel rows shifted by one. Example: a toggle in grid row 0 selects
            // RowControls[1].
            var currentIndex = Grid.GetRow(control.TemplatedParent as UIElement) + 1;

            foreach (UIElement child in TempSelectGrid.Children)
            {
                var toggle = FindToggleForInternal(child);
                if (toggle != null && toggle != control)
                {
                    toggle.IsChecked = false;
                }
            }
            // The cell selection on the previously tracked row is cleared, so a row selection and
            // a cell selection never coexist.
            TempItemTable.ClearSelectCell(this.itemRowIndex);
            this.TempItemTable.RowControls.ForEach(row =>
            {
                row.IsSelected = false;
            });

            // When the click unchecks the toggle, all rows stay deselected and the four indices
            // keep their previous values.
            if (control.IsChecked != null && control.IsChecked.Value)
            {
                this.TempItemTable.RowControls[currentIndex].IsSelected = true;
                this.itemRowIndex = currentIndex;
                currentIndex--;
                this.gridRowIndex = currentIndex;
                // The column is set to HEADER_CELL (-1). MoveTab's call to MoveToBack then raises
                // it to 0, so the next Tab lands on the kind combo of the same grid row.
                // MoveShiftTab raises it to 0 and then moves to the previous row's calc combo.
                this.gridColIndex = HEADER_CELL;
            }
        }

        /// <summary>
        /// Handles the panel's bubbling RowSelected event, which is subscribed with AddHandler in
        /// the constructor. Focus is pulled onto CustomerControl first, so the key handlers receive
        /// later keys.
        /// </summary>
        private void PART_CustomDataControl_RowSelected(object sender, RoutedEventArgs e)
        {
            if (!CustomerControl.IsFocused)
            {
                CustomerControl.Focus();
                Keyboard.Focus(CustomerControl);
            }
            // The routed args must be RowPointEventArgs, since RowIndex and ColumnIndex are read
            // from them without a null check.
            var rowPointEventArgs = e as RowPointEventArgs;

            if (this.itemRowIndex != rowPointEventArgs.RowIndex)
            {
                // An item row index of -1 means no row was tracked, so there is no old selection
                // to clear.
                if (this.itemRowIndex >= 0)
                {
                    TempItemTable.ClearSelectCell(this.itemRowIndex);
                }
                this.itemRowIndex = rowPointEventArgs.RowIndex;
            }
            this.itemColIndex = rowPointEventArgs.ColumnIndex;
            // Selecting a cell puts the position in the panel column. Example: panel row 4, column
            // 2 gives itemRowIndex 4, itemColIndex 2, gridRowIndex 3 and gridColIndex 1.
            this.gridRowIndex = this.itemRowIndex - 1;
            this.gridColIndex = TEMP_SELECT_INDEX;

            // A cell selection replaces any toggle row selection, so every toggle is unchecked and
            // every row is deselected.
            foreach (UIElement child in TempSelectGrid.Children)
            {
                var toggle = FindToggleForInternal(child);
                if (toggle != null)
                {
                    toggle.IsChecked = false;
                }
            }
            this.TempItemTable.RowControls.ForEach(row =>
            {
                row.IsSelected = false;
            });
        }

        /// <summary>
        /// Focus moving between children of this control, or leaving while the pointer is still
        /// over it, keeps the current position. Only a real exit unlatches IsFreeze, ends edit mode
        /// and resets all four indices.
        /// </summary>
        private void CustomerControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsMouseOver || IsKeyboardFocusWithin)
            {
                return;
            }
            this.IsFreeze = false;
            this.IsInEdit = false;
            ClearControlValue();
        }

        /// <summary>
        /// A right-click on a row's grid selects that row before its context menu appears. The
        /// grid's first child must be the row's ToggleButton.
        /// </summary>
        private void Grid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var control = sender as Grid;
            var toggle = control.Children[0] as ToggleButton;
            toggle.IsChecked = true;
            toggle.Focus();
            Keyboard.Focus(toggle);
            // Reuses the click logic with the toggle as sender. The toggle is already checked at
            // this point, so the row is selected and the indices are set.
            PART_SelectToggleButton_Click(toggle, e);
        }

        /// <summary>
        /// A single shared RowContextMenu resource is re-targeted to whichever element raised the
        /// event and opened by hand. Handled stops WPF from opening its own menu as well.
        /// </summary>
        private void PART_SelectToggleButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var control = this.Resources["RowContextMenu"] as ContextMenu;
            control.PlacementTarget = e.Source as System.Windows.UIElement;
            control.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Row-level clipboard keys, active only when Control is the sole modifier. Each command's
        /// CanExecute is asked with null but executed with the row's Data.
        /// </summary>
        private void PART_SelectToggleButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                // The toggle's DataContext must be a TableItemRowViewModel whose ParentContent is
                // a FormViewModel. Neither cast is checked.
                var datacontext = ((ToggleButton)e.Source).DataContext as TableItemRowViewModel;
                var parentContext = datacontext.ParentContent as FormViewModel;

                if (parentContext.AddCopyClipboardCommand.CanExecute(null))
                {
                    parentContext.AddCopyClipboardCommand.Execute(datacontext.Data);
                }
            }

            if (e.Key == Key.X && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                var datacontext = ((ToggleButton)e.Source).DataContext as TableItemRowViewModel;
                var parentContext = datacontext.ParentContent as FormViewModel;

                if (parentContext.AddCutClipboardCommand.CanExecute(null))
                {
                    parentContext.AddCutClipboardCommand.Execute(datacontext.Data);
                }
            }
            if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                var datacontext = ((ToggleButton)e.Source).DataContext as TableItemRowViewModel;
                var parentContext = datacontext.ParentContent as FormViewModel;

                if (parentContext.PasteFormItemRowsCommand.CanExecute(null))
                {
                    parentContext.PasteFormItemRowsCommand.Execute(datacontext.Data);
                }
            }
        }

        /// <summary>
        /// Handles the Tab keys that the preview handler let through, for example from an editing
        /// cell. Here Shift is tested as a bit, so Ctrl+Shift+Tab also moves backward.
        /// </summary>
        private void CustomerControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    MoveShiftTab();
                }
                else
                {
                    MoveTab();
                }
                e.Handled = true;
                return;
            }

            // Escape clears both the copy and the cut clipboard state. Both commands run without a
            // CanExecute check, so TableInfo.ParentContent must be a FormViewModel.
            if (e.Key == Key.Escape)
            {
                var formViewModel = this.TableInfo.ParentContent as FormViewModel;

                formViewModel.RemoveCopyClipboardCommand.Execute(null);
                formViewModel.RemoveCutClipboardCommand.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// When no position is tracked (all four indices are -1, as after ClearControlValue),
        /// bring-into-view requests are swallowed so enclosing scroll viewers do not jump.
        /// </summary>
        private void CustomerControl_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (this.gridColIndex < 0 &&
                    this.gridRowIndex < 0 &&
                    this.itemColIndex < 0 &&
                    this.itemRowIndex < 0)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region IsInEdit

        /// <summary>
        /// The callback raises the plain CLR IsInEditChanged event. WPF calls it only when the
        /// value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsInEditProperty = DependencyProperty.Register(
                "IsInEdit", typeof(bool), typeof(DetailsTableControl), new UIPropertyMetadata(false, (d, e) => {
                    var control = d as DetailsTableControl;
                    control.OnIsInEditChanged();
                }));

        /// <summary>
        /// IsInEditが変更された時に実行します。
        /// </summary>
        public event EventHandler IsInEditChanged;

        public bool IsInEdit
        {
            get { return (bool)GetValue(IsInEditProperty); }
            set { SetValue(IsInEditProperty, value); }
        }

        /// <summary>
        /// With no subscribers the event field is null, so the early return avoids a null
        /// invocation.
        /// </summary>
        private void OnIsInEditChanged()
        {
            if (this.IsInEditChanged == null)
            {
                return;
            }
            this.IsInEditChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// All three sources feed UpdateIsInEdit. The two property-descriptor registrations are
        /// removed again in Unloaded.
        /// </summary>
        private void HandleIsInEditChanging()
        {
            var dpd = DependencyPropertyDescriptor.FromProperty(
                IsMouseOverProperty, GetType());
            dpd.AddValueChanged(this, OnMouseOverOrFocusedChanged);

            dpd = DependencyPropertyDescriptor.FromProperty(
                IsFocusedProperty, GetType());
            dpd.AddValueChanged(this, OnMouseOverOrFocusedChanged);

            this.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
        }


        /// <summary>
        /// Mouse-over and focus changes apply IsInEdit immediately.
        /// </summary>
        private void OnMouseOverOrFocusedChanged(object sender, EventArgs args)
        {
            UpdateIsInEdit(false);
        }

        /// <summary>
        /// Keyboard-focus-within changes apply IsInEdit through the dispatcher.
        /// </summary>
        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            UpdateIsInEdit(true);
        }

        /// <summary>
        /// Works out whether the control should be in edit mode. Once IsFreeze is true the method
        /// does nothing, so IsInEdit holds until CustomerControl_LostFocus or a Tab exit in MoveTab
        /// or MoveShiftTab sets IsFreeze back to false.
        /// </summary>
        private void UpdateIsInEdit(bool useWait)
        {
            if (this.IsFreeze)
            {
                return;
            }

            // Gaining focus latches IsFreeze. The value computed below still applies on this call,
            // but later mouse movement no longer turns edit mode off.
            if (!IsFreeze && (IsFocused || IsKeyboardFocusWithin))
            {
                this.IsFreeze = true;
            }

            // Non-short-circuit ORs. Any one of mouse over, focused or keyboard focus within means
            // editable.
            var canEdit = IsMouseOver | IsFocused | IsKeyboardFocusWithin;
            if (!canEdit)
            {
                // An element focused inside a Popup, such as an open combo list, is not a
                // descendant of this control in the visual tree. It still counts as editing, so an
                // open list keeps edit mode on.
                var focuedControl = Keyboard.FocusedElement as Control;
                if (focuedControl != null && focuedControl.Parent is Popup)
                {
                    canEdit = true;
                }
            }

            if (this.IsInEdit != canEdit)
            {
                if (useWait)
                {
                    // The canEdit value captured now is applied later at Normal priority. By then
                    // the focus state may have changed again.
                    this.Dispatcher.BeginInvoke(new Action(() => UpdateIsInEditLogic(canEdit)), DispatcherPriority.Normal);
                }
                else
                {
                    UpdateIsInEditLogic(canEdit);
                }
            }
        }

        private void UpdateIsInEditLogic(bool canEdit)
        {
            SetValue(IsInEditProperty, canEdit);
        }

        #endregion IsInEdit

        #region TableInfo

        /// <summary>
        /// TableInfo, ItemRows and IsFullLayout follow one pattern. The change callback rebuilds
        /// the grids only once the control is loaded, then raises a bubbling routed event carrying
        /// the old and new values.
        /// </summary>
        public static readonly DependencyProperty TableInfoProperty =
            DependencyProperty.Register("TableInfo", typeof(TableViewModel), typeof(DetailsTableControl),
                    new FrameworkPropertyMetadata(null,
                            new PropertyChangedCallback(OnTableInfoChanged)));

        public static readonly RoutedEvent TableInfoChangedEvent =
            EventManager.RegisterRoutedEvent("TableInfoChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<TableViewModel>), typeof(DetailsTableControl));

        public TableViewModel TableInfo
        {
            get { return (TableViewModel)this.GetValue(TableInfoProperty); }
            set { this.SetValue(TableInfoProperty, value); }
        }

        private static void OnTableInfoChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var dtc = (DetailsTableControl)sender;
            // Before load the template parts may not exist yet. DetailsTableControl_Loaded calls
            // TemplateGridInit later in that case.
            if (dtc.IsLoaded)
            {
                dtc.TemplateGridInit();
            }

            var routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<TableViewModel>((TableViewModel)args.OldValue,
                    (TableViewModel)args.NewValue, TableInfoChangedEvent);
            dtc.OnTableInfoChanged(routedPropertyChangedEventArgs);
        }

        /// <summary>
        /// A CLR wrapper over the routed event, so handlers attached with += go through AddHandler
        /// and RemoveHandler.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<TableViewModel> TableInfoChanged
        {
            add { AddHandler(TableInfoChangedEvent, value); }
            remove { RemoveHandler(TableInfoChangedEvent, value); }
        }
        
        private void OnTableInfoChanged(RoutedPropertyChangedEventArgs<TableViewModel> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region ItemRows
        /// <summary>
        /// The side grids get one row per ItemRows entry. Assigning a different collection rebuilds
        /// them after load, while adding or removing items in the same collection does not trigger
        /// this callback.
        /// </summary>
        public static readonly DependencyProperty ItemRowsProperty =
            DependencyProperty.Register("ItemRows", typeof(ObservableCollection<TableItemRowViewModel>), typeof(DetailsTableControl),
                    new FrameworkPropertyMetadata(null,
                            new PropertyChangedCallback(OnItemRowsChanged)));

        public static readonly RoutedEvent ItemRowsChangedEvent =
            EventManager.RegisterRoutedEvent("ItemRowsChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<ObservableCollection<TableItemRowViewModel>>), typeof(DetailsTableControl));

        public ObservableCollection<TableItemRowViewModel> ItemRows
        {
            get { return (ObservableCollection<TableItemRowViewModel>)this.GetValue(ItemRowsProperty); }
            set { this.SetValue(ItemRowsProperty, value); }
        }

        private static void OnItemRowsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var dtc = (DetailsTableControl)sender;
            if (dtc.IsLoaded)
            {
                dtc.TemplateGridInit();
            }

            var routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<ObservableCollection<TableItemRowViewModel>>(
                    (ObservableCollection<TableItemRowViewModel>)args.OldValue, (ObservableCollection<TableItemRowViewModel>)args.NewValue,
                    ItemRowsChangedEvent);
            dtc.OnItemRowsChanged(routedPropertyChangedEventArgs);
        }

        public event RoutedPropertyChangedEventHandler<ObservableCollection<TableItemRowViewModel>> ItemRowsChanged
        {
            add { AddHandler(ItemRowsChangedEvent, value); }
            remove { RemoveHandler(ItemRowsChangedEvent, value); }
        }

        private void OnItemRowsChanged(RoutedPropertyChangedEventArgs<ObservableCollection<TableItemRowViewModel>> args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region IsFullLayout
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsFullLayoutProperty = DependencyProperty.Register(
                "IsFullLayout", typeof(bool), typeof(DetailsTableControl),
                new FrameworkPropertyMetadata(true, OnIsFullLayoutChanged));

        public static readonly RoutedEvent IsFullLayoutChangedEvent =
            EventManager.RegisterRoutedEvent("IsFullLayoutChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<bool>), typeof(DetailsTableControl));
        
        public bool IsFullLayout
        {
            get { return (bool)GetValue(IsFullLayoutProperty); }
            set { SetValue(IsFullLayoutProperty, value); }
        }

        /// <summary>
        /// After load, the new value is pushed to the item panel, when it has been found, before
        /// the grids are rebuilt.
        /// </summary>
        private static void OnIsFullLayoutChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var dtc = (DetailsTableControl)sender;
            if (dtc.IsLoaded)
            {
                if (dtc.TempItemTable != null)
                {
                    dtc.TempItemTable.IsFullLayout = (bool)args.NewValue;
                }
                dtc.TemplateGridInit();
            }

            var routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue,
                    (bool)args.NewValue, IsFullLayoutChangedEvent);
            dtc.OnIsFullLayoutChanged(routedPropertyChangedEventArgs);
        }

        public event RoutedPropertyChangedEventHandler<bool> IsFullLayoutChanged
        {
            add { AddHandler(IsFullLayoutChangedEvent, value); }
            remove { RemoveHandler(IsFullLayoutChangedEvent, value); }
        }

        private void OnIsFullLayoutChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region IsFreeze

        /// <summary>
        /// IsFreeze has no behavior of its own here beyond raising IsFreezeChanged. UpdateIsInEdit
        /// reads it as the latch that stops edit-mode updates.
        /// </summary>
        public static readonly DependencyProperty IsFreezeProperty = DependencyProperty.Register(
                "IsFreeze", typeof(bool), typeof(DetailsTableControl),
                new FrameworkPropertyMetadata(false, OnIsFreezeChanged));

        public static readonly RoutedEvent IsFreezeChangedEvent =
            EventManager.RegisterRoutedEvent("IsFreezeChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<bool>), typeof(DetailsTableControl));

        public bool IsFreeze
        {
            get { return (bool)GetValue(IsFreezeProperty); }
            set { SetValue(IsFreezeProperty, value); }
        }

        private static void OnIsFreezeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var dtc = (DetailsTableControl)sender;

            var routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue,
                    (bool)args.NewValue, IsFreezeChangedEvent);
            dtc.OnIsFreezeChanged(routedPropertyChangedEventArgs);
        }

        public event RoutedPropertyChangedEventHandler<bool> IsFreezeChanged
        {
            add { AddHandler(IsFreezeChangedEvent, value); }
            remove { RemoveHandler(IsFreezeChangedEvent, value); }
        }

        private void OnIsFreezeChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region HeaderOffset

        /// <summary>
        /// Read-only to outside code. Only TemplateGridInit sets it, and its default is 0.0.
        /// </summary>
        private static readonly DependencyPropertyKey HeaderOffsetKey = DependencyProperty
                .RegisterReadOnly("HeaderOffset", typeof(double), typeof(DetailsTableControl), new PropertyMetadata());

        public static readonly DependencyProperty HeaderOffsetProperty = HeaderOffsetKey.DependencyProperty;

        public double HeaderOffset
        {
            get { return (double)GetValue(HeaderOffsetProperty); }
            private set { SetValue(HeaderOffsetKey, value); }
        }


        #endregion HeaderOffset

        #region Functions
        /// <summary>
        /// 選択部のグリッド。
        /// </summary>
        private Grid tempSelectGrid;

        /// <summary>
        /// 区分のグリッド。
        /// </summary>
        private Grid tempKindGrid;

        /// <summary>
        /// 課税区分のグリッド。
        /// </summary>
        private Grid tempTaxGrid;

        /// <summary>
        /// 計上有無区分のグリッド。
        /// </summary>
        private Grid tempCalcGrid;

        /// <summary>
        /// 選択部のグリッド。
        /// </summary>
        private Grid TempSelectGrid
        {
            // Two-step lookup: first the named column container inside CustomerControl, then the
            // PART_CustomerGrid inside that container. A null result is not cached, so the search
            // repeats on each access until it succeeds, after which the found grid is reused.
            get
            {
                if (tempSelectGrid == null)
                {
                    tempSelectGrid = FindPanelForInternal(CustomerControl, "PART_CustomSelectGrid") as Grid;
                    tempSelectGrid = FindPanelForInternal(tempSelectGrid, "PART_CustomerGrid") as Grid;
                }
                return tempSelectGrid;
            }
        }

        /// <summary>
        /// 区分のグリッド。
        /// </summary>
        private Grid TempKindGrid
        {
            get
            {
                if (tempKindGrid == null)
                {
                    tempKindGrid = FindPanelForInternal(CustomerControl, "PART_CustomKindGrid") as Grid;
                    tempKindGrid = FindPanelForInternal(tempKindGrid, "PART_CustomerGrid") as Grid;
                }
                return tempKindGrid;
            }
        }

        /// <summary>
        /// 課税区分のグリッド。
        /// </summary>
        private Grid TempTaxGrid
        {
            get
            {
                if (tempTaxGrid == null)
                {
                    tempTaxGrid = FindPanelForInternal(CustomerControl, "PART_CustomTaxGrid") as Grid;
                    tempTaxGrid = FindPanelForInternal(tempTaxGrid, "PART_CustomerGrid") as Grid;
                }
                return tempTaxGrid;
            }
        }

        /// <summary>
        /// 計上有無区分のグリッド。
        /// </summary>
        private Grid TempCalcGrid
        {
            get
            {
                if (tempCalcGrid == null)
                {
                    tempCalcGrid = FindPanelForInternal(CustomerControl, "PART_CustomCalcGrid") as Grid;
                    tempCalcGrid = FindPanelForInternal(tempCalcGrid, "PART_CustomerGrid") as Grid;
                }
                return tempCalcGrid;
            }
        }

        /// <summary>
        /// 項目のグリッド。
        /// </summary>
        private DetailsTablePanel tempItemTable = null;

        /// <summary>
        /// 項目のグリッド。
        /// </summary>
        private DetailsTablePanel TempItemTable
        {
            get
            {
                // Same two-step lookup for the item panel. The Unloaded handler resets this cache
                // to null.
                if (tempItemTable == null)
                {
                    var itemGrid = FindPanelForInternal(CustomerControl, "PART_CustomItemdGrid");
                    tempItemTable = FindPanelForInternal(itemGrid, "PART_CustomItemControl") as DetailsTablePanel;
                }
                return tempItemTable;
            }
        }
        /// <summary>
        /// Column slots of the position model. Tab order follows the numbers: kind 0, item panel 1,
        /// tax 2, calc 3, then the next row.
        /// </summary>
        private const int TEMP_SELECT_INDEX = 1;
        private const int TEMP_KIND_INDEX = 0;
        private const int TEMP_TAX_INDEX = 2;
        private const int TEMP_CALC_INDEX = 3;

        #region 関数

        /// <summary>
        /// 子要素から指定した名前のコントロールを検索します。
        /// </summary>
        /// <param name="item">処理を実行するコントロール</param>
        /// <param name="ctlName">コントロールを検索する名前</param>
        /// <returns>検索結果</returns>
        private static FrameworkElement FindPanelForInternal(DependencyObject item, string ctlName)
        {
            // Depth-first, pre-order search. Each child's Name is tested before descending into
            // that child and before its later siblings, so the first match in visual-tree order
            // wins. Returns null when nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                var child = VisualTreeHelper.GetChild(item, i) as FrameworkElement;
                if (child != null && child.Name == ctlName)
                {
                    return child;
                }

                // The recursion takes the raw child, so elements that are not FrameworkElements
                // are still searched through.
                child = FindPanelForInternal(VisualTreeHelper.GetChild(item, i), ctlName);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// 子要素からコンボボックスを検索します。
        /// </summary>
        /// <param name="item">処理を実行するコントロール</param>
        /// <returns>検索結果</returns>
        private static ComboBox FindComboForInternal(DependencyObject item)
        {
            // Same depth-first order as FindPanelForInternal, matching on type and returning the
            // first ComboBox found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                var child = VisualTreeHelper.GetChild(item, i) as ComboBox;
                if (child != null)
                {
                    return child;
                }

                child = FindComboForInternal(VisualTreeHelper.GetChild(item, i));
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// 子要素からトグルボタンを検索します。
        /// </summary>
        /// <param name="item">処理を実行するコントロール</param>
        /// <returns>検索結果</returns>
        private static ToggleButton FindToggleForInternal(DependencyObject item)
        {
            // Returns the first ToggleButton in depth-first order. CheckBox and RadioButton also
            // derive from ToggleButton and would match.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                var child = VisualTreeHelper.GetChild(item, i) as ToggleButton;
                if (child != null)
                {
                    return child;
                }

                child = FindToggleForInternal(VisualTreeHelper.GetChild(item, i));
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// テーブルのグリッドを初期化します。
        /// </summary>
        private void TemplateGridInit()
        {
            // ？表示情報がない場合は処理不要
            if (this.TableInfo == null || this.ItemRows == null)
            {
                // Needs both the table view model and the row collection. Without either one the
                // method returns and the grids keep their current rows.
                return;
            }

            // ？行数が設定されている場合
            if (TempSelectGrid != null)
            {
                // ？グリッドの行を初期化する
                TempSelectGrid.RowDefinitions.Clear();
                // Replaces the rows with one Auto-height row per item, so each row sizes to its
                // content. Example: 5 items give rows 0 to 4, one for each combo the template
                // places.
                for (var i = 0; i < this.ItemRows.Count(); i++)
                {
                    var row = new RowDefinition();
                    row.Height = new GridLength(0, GridUnitType.Auto);
                    TempSelectGrid.RowDefinitions.Add(row);
                }
            }

            // ？行数が設定されている場合
            if (TempKindGrid != null)
            {
                // ？グリッドの行を初期化する
                TempKindGrid.RowDefinitions.Clear();
                for (var i = 0; i < this.ItemRows.Count(); i++)
                {
                    var row = new RowDefinition();
                    row.Height = new GridLength(0, GridUnitType.Auto);
                    TempKindGrid.RowDefinitions.Add(row);
                }
            }

            // ？行数が設定されている場合
            if (TempTaxGrid != null)
            {
                // ？グリッドの行を初期化する
                TempTaxGrid.RowDefinitions.Clear();
                for (var i = 0; i < this.ItemRows.Count(); i++)
                {
                    var row = new RowDefinition();
                    row.Height = new GridLength(0, GridUnitType.Auto);
                    TempTaxGrid.RowDefinitions.Add(row);
                }
            }

            // ？行数が設定されている場合
            if (TempCalcGrid != null)
            {
                // ？グリッドの行を初期化する
                TempCalcGrid.RowDefinitions.Clear();
                for (var i = 0; i < this.ItemRows.Count(); i++)
                {
                    var row = new RowDefinition();
                    row.Height = new GridLength(0, GridUnitType.Auto);
                    TempCalcGrid.RowDefinitions.Add(row);
                }
            }

            // The calc grid container is assumed to be present, with at least one row definition,
            // whenever the item container is found. Only the item container is checked for null.
            var calcParetPanel = FindPanelForInternal(CustomerControl, "PART_CustomCalcGrid") as Grid;
            var itemParetPanel = FindPanelForInternal(CustomerControl, "PART_CustomItemdGrid") as Grid;
            if (itemParetPanel != null)
            {
                //  ？ヘッダーの高さが最低値より低ければ
                if (this.TableInfo.TableHeaderRow.TableRowLayout.RowHeight < calcParetPanel.RowDefinitions[0].MinHeight)
                {
                    // Pads the item panel's first row up to the side columns' minimum header
                    // height. Example: MinHeight 30 and RowHeight 24 give row height 6 and
                    // HeaderOffset -6.
                    var offset = calcParetPanel.RowDefinitions[0].MinHeight - this.TableInfo.TableHeaderRow.TableRowLayout.RowHeight;
                    itemParetPanel.RowDefinitions[0].Height = new GridLength(offset);
                    this.HeaderOffset = offset * -1;
                }
                else
                {
                    // When no padding is needed, only HeaderOffset is reset to 0. The item
                    // container's first row keeps whatever height it already had.
                    this.HeaderOffset = 0;
                }
            }
        }

        /// <summary>
        /// Resets the whole position: unchecks every toggle, clears the tracked row's cell
        /// selection, deselects all rows and sets all four indices to -1. The RequestBringIntoView
        /// handler treats that state as nothing to scroll to.
        /// </summary>
        void ClearControlValue()
        {
            foreach (UIElement child in TempSelectGrid.Children)
            {
                var toggle = FindToggleForInternal(child);
                if (toggle != null)
                {
                    toggle.IsChecked = false;
                }
            }
            // Runs before the indices are reset, because it needs the row that still holds the
            // selection.
            TempItemTable.ClearSelectCell(this.itemRowIndex);
            this.TempItemTable.RowControls.ForEach(row =>
            {
                row.IsSelected = false;
            });
            this.gridColIndex = -1;
            this.gridRowIndex = -1;
            this.itemColIndex = -1;
            this.itemRowIndex = -1;
        }

        /// <summary>
        /// Moves forward in Tab order. MoveToBack advances the indices and SetCurrentFocus tries
        /// each candidate, skipping any slot that cannot take focus. When the last slot of the last
        /// row is passed, state is cleared and focus leaves the control to the next element.
        /// </summary>
        void MoveTab()
        {
            // With nothing tracked, Tab starts at panel row 0. If that row cannot take focus, the
            // loop advances through tax and calc at grid row -1, where no combo can match, and
            // then wraps to the kind combo of grid row 0.
            if (itemColIndex < 0 && itemRowIndex < 0)
            {
                itemColIndex = 0;
                itemRowIndex = 0;
                gridColIndex = TEMP_SELECT_INDEX;
            }
            else if (gridColIndex != TEMP_SELECT_INDEX)
            {
                // The panel column is excluded here because inside the panel SetCurrentFocus first
                // tries MoveCellToNext. Leaving the panel happens in the loop below, once the
                // panel reports no next cell.
                if (!MoveToBack())
                {
                    // Exit path: reaches the end of the last row. Unlatching IsFreeze and ending
                    // edit mode before MoveFocus keeps the control from staying in edit mode after
                    // focus has gone.
                    ClearControlValue();
                    IsFreeze = false;
                    IsInEdit = false;
                    var request = new TraversalRequest(FocusNavigationDirection.Next);
                    MoveFocus(request);
                    return;
                }
            }

            // Next|First: inside a row with a selected cell, Next advances within the panel.
            // Entering a row with no selected cell, First selects its start cell.
            while (!SetCurrentFocus(Direction.Next | Direction.First))
            {
                if (!MoveToBack())
                {
                    ClearControlValue();
                    IsFreeze = false;
                    IsInEdit = false;
                    var request = new TraversalRequest(FocusNavigationDirection.Next);
                    MoveFocus(request);
                    return;
                }
            }
        }

        /// <summary>
        /// Mirror of MoveTab, built on MoveToFront and Previous|Last. Leaving the first slot moves
        /// focus to the previous element outside the control.
        /// </summary>
        void MoveShiftTab()
        {
            // With nothing tracked, Shift+Tab starts at the calc column of the bottom row.
            // Example: RowCount 5 with a footer gives grid row 5 and item row 6; without a footer
            // it gives grid row 4 and item row 5.
            if (itemColIndex < 0 && itemRowIndex < 0)
            {
                itemColIndex = 0;
                gridColIndex = TEMP_CALC_INDEX;
                if (this.TableInfo.TableLayout.IsShowFooter)
                {
                    this.gridRowIndex = this.TableInfo.TableLayout.RowCount;
                    this.itemRowIndex = this.TableInfo.TableLayout.RowCount + 1;
                }
                else
                {
                    this.gridRowIndex = this.TableInfo.TableLayout.RowCount - 1;
                    this.itemRowIndex = this.TableInfo.TableLayout.RowCount;
                }
            }
            else if (gridColIndex != TEMP_SELECT_INDEX)
            {
                // HEADER_CELL (-1), set by a toggle click, is first raised to 0. MoveToFront then
                // moves from the kind column to the previous row's calc combo.
                if (gridColIndex < 0)
                {
                    gridColIndex = 0;
                }
                if (!MoveToFront())
                {
                    ClearControlValue();
                    IsFreeze = false;
                    IsInEdit = false;

                    var request = new TraversalRequest(FocusNavigationDirection.Previous);
                    MoveFocus(request);
                    return;
                }
            }

            // Previous|Last: inside the panel with a selected cell, Previous steps back. Entering
            // a row with no selected cell, Last selects its last cell.
            while (!SetCurrentFocus(Direction.Previous | Direction.Last))
            {
                if (!MoveToFront())
                {
                    ClearControlValue();
                    IsFreeze = false;
                    IsInEdit = false;
                    var request = new TraversalRequest(FocusNavigationDirection.Previous);
                    MoveFocus(request);
                    return;
                }
            }
        }

        /// <summary>
        /// Moves one slot left within the current row and never wraps to another row. If no slot to
        /// the left takes focus, all four indices are restored and the original element is focused
        /// again.
        /// </summary>
        void MoveLeft()
        {
            if (this.itemColIndex < 0 && this.itemRowIndex < 0)
            {
                return;
            }

            // The kind column is the leftmost slot, so Left there does nothing.
            if (gridColIndex == TEMP_KIND_INDEX) return;

            var currentItemRowIndex = this.itemRowIndex;
            var currentItemColIndex = this.itemColIndex;
            var currentGridRowIndex = this.gridRowIndex;
            var currentGridColIndex = this.gridColIndex;

            // In the panel the index is left in place, so SetCurrentFocus first tries
            // MoveCellToLeft. If that fails, the loop drops to the kind column.
            if (gridColIndex != TEMP_SELECT_INDEX)
            {
                gridColIndex--;
            }

            var isSet = false;
            while (gridColIndex >= TEMP_KIND_INDEX)
            {
                // Left|Last: when entering the panel from the tax column with no selected cell,
                // Last selects the row's last cell.
                isSet = SetCurrentFocus(Direction.Left | Direction.Last);
                if (isSet)
                {
                    break;
                }
                gridColIndex--;
            }

            if (!isSet)
            {
                this.itemRowIndex = currentItemRowIndex;
                this.itemColIndex = currentItemColIndex;
                this.gridRowIndex = currentGridRowIndex;
                this.gridColIndex = currentGridColIndex;
                // With the indices restored, Rest refocuses the saved combo, or resets the panel's
                // current cell when no cell is selected there.
                SetCurrentFocus(Direction.Rest);
            }
        }

        /// <summary>
        /// Moves one slot right, trying the panel, then tax, then calc. From the kind column,
        /// Right|First enters the panel at the row's start cell. If nothing takes focus, all four
        /// indices are restored.
        /// </summary>
        void MoveRight()
        {
            if (this.itemColIndex < 0 && this.itemRowIndex < 0)
            {
                return;
            }

            var currentItemRowIndex = this.itemRowIndex;
            var currentItemColIndex = this.itemColIndex;
            var currentGridRowIndex = this.gridRowIndex;
            var currentGridColIndex = this.gridColIndex;

            if (gridColIndex != TEMP_SELECT_INDEX)
            {
                gridColIndex++;
            }

            var isSet = false;
            while (gridColIndex <= TEMP_CALC_INDEX)
            {
                isSet = SetCurrentFocus(Direction.Right | Direction.First);
                if (isSet)
                {
                    break;
                }
                gridColIndex++;
            }

            if (!isSet)
            {
                this.itemRowIndex = currentItemRowIndex;
                this.itemColIndex = currentItemColIndex;
                this.gridRowIndex = currentGridRowIndex;
                this.gridColIndex = currentGridColIndex;
                SetCurrentFocus(Direction.Rest);
            }
        }

        /// <summary>
        /// Moves up one row in the same column. Combo columns stop at grid row 0. The panel column
        /// can go one row further, to item row 0, which has no grid row.
        /// </summary>
        void MoveUp()
        {
            if (this.itemColIndex < 0 && this.itemRowIndex < 0)
            {
                return;
            }

            // ？最後の行であった場合はフッター部へ移動
            if (IsLastRow())
            {
                // On the last row with a footer shown, the indices are not changed. Top is tried
                // at the current position, and Rest follows if that fails.
                if (this.TableInfo.TableLayout.IsShowFooter)
                {
                    if (!SetCurrentFocus(Direction.Top))
                    {
                        SetCurrentFocus(Direction.Rest);
                    }
                    return;
                }
            }

            var currentItemRowIndex = this.itemRowIndex;
            var currentItemColIndex = this.itemColIndex;
            var currentGridRowIndex = this.gridRowIndex;
            var currentGridColIndex = this.gridColIndex;

            // At grid row 0 the combo columns are not decremented, so the loop refocuses the same
            // combo and Up stays put.
            if (gridColIndex != TEMP_SELECT_INDEX &&
                    gridRowIndex > 0)
            {
                // ？先頭でない場合
                gridRowIndex--;
                itemRowIndex--;
            }

            var isSet = false;
            // Example in the panel column: item row 1 (grid row 0) with no cell above steps to
            // grid row -1 and item row 0. The panel row is still tried, and the loop stops below
            // that.
            while (gridRowIndex >= 0 ||
                    (gridColIndex == TEMP_SELECT_INDEX && itemRowIndex >= 0))
            {
                isSet = SetCurrentFocus(Direction.Top);
                if (isSet)
                {
                    break;
                }

                gridRowIndex--;
                itemRowIndex--;
            }

            if (!isSet)
            {
                this.itemRowIndex = currentItemRowIndex;
                this.itemColIndex = currentItemColIndex;
                this.gridRowIndex = currentGridRowIndex;
                this.gridColIndex = currentGridColIndex;
                SetCurrentFocus(Direction.Rest);
            }
        }

        /// <summary>
        /// Moves down one row in the same column. The bounds come from RowCount and IsShowFooter,
        /// and the same last-row footer rule as MoveUp applies.
        /// </summary>
        void MoveDown()
        {
            if (this.itemColIndex < 0 && this.itemRowIndex < 0)
            {
                return;
            }

            if (IsLastRow())
            {
                if (this.TableInfo.TableLayout.IsShowFooter)
                {
                    if (!SetCurrentFocus(Direction.Down))
                    {
                        SetCurrentFocus(Direction.Rest);
                    }
                    return;
                }
            }

            var currentItemRowIndex = this.itemRowIndex;
            var currentItemColIndex = this.itemColIndex;
            var currentGridRowIndex = this.gridRowIndex;
            var currentGridColIndex = this.gridColIndex;

            // In combo columns the row is advanced only while itemRowIndex <= RowCount. In the
            // panel column it is not advanced first, so MoveCellToDown is tried within the current
            // row.
            if (gridColIndex != TEMP_SELECT_INDEX && this.itemRowIndex <= this.TableInfo.TableLayout.RowCount)
            {
                gridRowIndex++;
                itemRowIndex++;
            }

            var isSet = false;
            // The search goes up to grid row RowCount, the footer row, when the footer is shown,
            // and stops before it otherwise. If no row below takes focus, all four indices
            // are restored and Rest re-focuses the original cell.
            while (this.gridRowIndex < this.TableInfo.TableLayout.RowCount ||
                    (this.TableInfo.TableLayout.IsShowFooter &&
                    this.gridRowIndex == this.TableInfo.TableLayout.RowCount))
            {
                isSet = SetCurrentFocus(Direction.Down);
                if (isSet)
                {
                    break;
                }

                gridRowIndex++;
                itemRowIndex++;
            }

            // No row below accepted focus, so the saved position is restored and the original
            // element is focused again.
            if (!isSet)
            {
                this.itemRowIndex = currentItemRowIndex;
                this.itemColIndex = currentItemColIndex;
                this.gridRowIndex = currentGridRowIndex;
                this.gridColIndex = currentGridColIndex;
                SetCurrentFocus(Direction.Rest);
            }
        }

        /// <summary>
        /// Advances the indices one slot in Tab order and returns false only at the calc column of
        /// the last row.
        /// </summary>
        bool MoveToBack()
        {
            // ？最終行以外で最終項目の場合は次の行の1項目に移動
            if (!IsLastRow() && gridColIndex == TEMP_CALC_INDEX)
            {
                gridColIndex = 0;
                // Post-increment: gridRowIndex takes the old itemRowIndex and itemRowIndex then
                // goes up by one. Example: grid 2 and item 3 become grid 3 and item 4, keeping the
                // one-row gap.
                this.gridRowIndex = itemRowIndex++;
                return true;
            }

            // ？フォーカスを進められる場合
            if (gridColIndex < TEMP_CALC_INDEX)
            {
                // Covers kind to panel, panel to tax, tax to calc, and HEADER_CELL (-1) to kind.
                gridColIndex++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps the indices one slot backward and returns false only in column 0 with item row 0.
        /// </summary>
        bool MoveToFront()
        {
            // ？先頭項目（区分）の場合は前の行の最終項目に移動
            if (itemRowIndex > 0 && gridColIndex == TEMP_KIND_INDEX)
            {
                // The guard tests itemRowIndex, not gridRowIndex. Example: kind at grid row 0
                // (item row 1) moves to calc at grid row -1. No combo matches there, so the caller
                // keeps stepping back to tax and then to the panel at item row 0.
                gridColIndex = TEMP_CALC_INDEX;
                gridRowIndex--;
                itemRowIndex--;
                return true;
            }

            // ？フォーカスを戻せる場合
            if (gridColIndex > 0)
            {
                // Steps from calc to tax, tax to panel, or panel to kind within the same row.
                gridColIndex--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to focus the slot named by the current indices and returns whether it succeeded.
        /// The combo columns ignore direction. The panel column uses direction to choose between
        /// moving inside a row that already has a selected cell and entering a row that does not.
        /// </summary>
        bool SetCurrentFocus(Direction direction)
        {
            // ？区分項目の場合
            if (gridColIndex == TEMP_KIND_INDEX)
            {
                return SetKindFocus();
            }
            // ？項目の場合
            else if (gridColIndex == TEMP_SELECT_INDEX)
            {
                // Whether the tracked row already has a selected cell decides between the relative
                // moves and the entry selections below.
                if (TempItemTable.IsCellSelected(this.itemRowIndex))
                {
                    // Direction is combined with |, so each flag is tested with a mask. Next and
                    // Previous are checked first, which means Next|First, with a cell selected,
                    // uses MoveCellToNext.
                    if ((direction & Direction.Next) == Direction.Next)
                    {
                        return TempItemTable.MoveCellToNext();
                    }
                    else if ((direction & Direction.Previous) == Direction.Previous)
                    {
                        return TempItemTable.MoveCellToPrevious();
                    }
                    // With a cell selected, Rest matches none of these tests and the method
                    // returns false without acting.
                    if ((direction & Direction.Left) == Direction.Left)
                    {
                        return TempItemTable.MoveCellToLeft();
                    }
                    else if ((direction & Direction.Right) == Direction.Right)
                    {
                        return TempItemTable.MoveCellToRight();
                    }
                    else if ((direction & Direction.Top) == Direction.Top)
                    {
                        return TempItemTable.MoveCellToUp();
                    }
                    else if ((direction & Direction.Down) == Direction.Down)
                    {
                        return TempItemTable.MoveCellToDown();
                    }
                }
                else
                {
                    // Entering a row: First and Last pick its start or last cell.
                    if ((direction & Direction.First) == Direction.First)
                    {
                        return TempItemTable.SelectStartCell(this.itemRowIndex);
                    }
                    else if ((direction & Direction.Last) == Direction.Last)
                    {
                        return TempItemTable.SelectLastCell(this.itemRowIndex);
                    }
                    else if ((direction & Direction.Top) == Direction.Top)
                    {
                        // Moving up enters the row through SelectBottomCell, and moving down
                        // through SelectTopCell. Both keep the remembered item column.
                        return TempItemTable.SelectBottomCell(
                                this.itemRowIndex, this.itemColIndex);
                    }
                    else if ((direction & Direction.Down) == Direction.Down)
                    {
                        return TempItemTable.SelectTopCell(
                                this.itemRowIndex, this.itemColIndex);
                    }
                    else if ((direction & Direction.Rest) == Direction.Rest)
                    {
                        // Rest leaves the indices alone and only resets the panel's current cell,
                        // reporting success.
                        TempItemTable.ResetCurrentCell();
                        return true;
                    }
                }
            }
            else if (gridColIndex == TEMP_TAX_INDEX)
            {
                // ？経過税区分項目の場合
                return SetTaxFocus();
            }
            else if (gridColIndex == TEMP_CALC_INDEX)
            {
                // ？計上有無区分項目の場合
                return SetCalcFocus();
            }

            return false;
        }

        /// <summary>
        /// 現在フォーカスしている行が最終行であるかを取得します。　
        /// </summary>
        /// <returns>true:最終行、false;最終行以外</returns>
        bool IsLastRow()
        {
            // The last row depends on the footer. Example: with RowCount 5, the last item row is 6
            // when the footer is shown and 5 when it is not.
            if (this.TableInfo.TableLayout.IsShowFooter &&
                    itemRowIndex > this.TableInfo.TableLayout.RowCount)
            {
                return true;
            }
            else if (!this.TableInfo.TableLayout.IsShowFooter &&
                    itemRowIndex >= this.TableInfo.TableLayout.RowCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 区分項目をフォーカスします。
        /// </summary>
        /// <returns>フォーカス設定結果</returns>
        bool SetKindFocus()
        {
            // Finds the kind combo placed in the tracked grid row. Only a combo's presence is
            // required; unlike tax and calc, disabled combos still take focus here.
            foreach (UIElement child in TempKindGrid.Children)
            {
                var combo = FindComboForInternal(child);
                if (combo != null)
                {
                    // The row is read from the grid's direct child, not from the combo. Grid.Row
                    // is never negative, so a gridRowIndex of -1 never matches.
                    var index = Grid.GetRow(child);
                    if (this.gridRowIndex == index)
                    {
                        // Focus and Keyboard.Focus are both called. The GotFocus handlers then
                        // record the same position again.
                        combo.Focus();
                        Keyboard.Focus(combo);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 経過税区分項目をフォーカスします。
        /// </summary>
        /// <returns>フォーカス設定結果</returns>
        bool SetTaxFocus()
        {
            foreach (UIElement child in TempTaxGrid.Children)
            {
                var combo = FindComboForInternal(child);
                // A disabled tax combo is skipped, so navigation passes over it.
                if (combo != null && combo.IsEnabled)
                {
                    var index = Grid.GetRow(child);
                    if (this.gridRowIndex == index)
                    {
                        combo.Focus();
                        Keyboard.Focus(combo);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 計上有無区分項目をフォーカスします。
        /// </summary>
        /// <returns>フォーカス設定結果</returns>
        bool SetCalcFocus()
        {
            foreach (UIElement child in TempCalcGrid.Children)
            {
                var combo = FindComboForInternal(child);
                // A calc combo must be both enabled and Visible. Hidden or collapsed ones are
                // skipped just like disabled ones.
                if (combo != null && combo.IsEnabled && combo.Visibility == Visibility.Visible)
                {
                    var index = Grid.GetRow(child);
                    if (this.gridRowIndex == index)
                    {
                        combo.Focus();
                        Keyboard.Focus(combo);
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #endregion
    }
}
