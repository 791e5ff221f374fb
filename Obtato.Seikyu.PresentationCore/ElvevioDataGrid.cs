/*
 * Extends an Infragistics XamDataGrid so that grid edit mode starts only on request: a delayed
 * single click on the sole selected row, F2, Tab or Up/Down while editing, or setting IsEditing.
 * Any other start of edit mode is cancelled in OnEditModeStarting. Each time the grid updates its
 * own state, it assigns the private flag _isEditing first and the IsEditing dependency property
 * second. That order lets the property-changed callback tell an outside request from the grid's
 * own update. OnSorted rewrites sorting to the clicked column plus the SubsequentSortKey columns,
 * and SortCommand re-applies the current sort on load and after each edit. Column visibility comes
 * from comma-separated name lists and a cached header context menu, and all column lookups use
 * only FieldLayouts[0].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Collections.Specialized;
using Obtato.Seikyu.BizLogic.Media;

namespace Obtato.Seikyu.PresentationCore.Controls
{
    public class ElvevioDataGrid : XamDataGrid
    {
        #region フィールド定義

        /// <summary>列幅自動調整時に加算するピクセル数。</summary>
        private const double PixcelForAdjustWidth = 2;

        /// <summary>編集中かどうかを表す値。true: 編集中、false: 編集中でない。</summary>
        private bool _isEditing;

        /// <summary>フィールドヘッダの右クリック時に表示するコンテキストメニュー。</summary>
        private ContextMenu _fieldHeaderContextMenu;

        /// <summary>列ソート方向を保持する変数。</summary>
        private ListSortDirection _listSortDirection;

        /// <summary>クリックされたセル。</summary>
        private CellValuePresenter _clickCell;

        /// <summary>クリックされた時間。</summary>
        private int _clickTimestamp;

        /// <summary>列幅を変更中のフィールド。</summary>
        private HashSet<Field> _changingFields = new HashSet<Field>();

        #endregion

        #region プロパティ定義

        /// <summary>
        /// Comma-separated sort entries that OnSorted applies after the clicked column. Each entry
        /// is a field name, optionally followed by one space and Desc, e.g. "Date Desc,Id"; any
        /// second word other than Desc sorts ascending.
        /// </summary>
        public static readonly DependencyProperty SubsequentSortKeyProperty
            = DependencyProperty.Register("SubsequentSortKey", typeof(string), typeof(ElvevioDataGrid));
        public string SubsequentSortKey
        {
            get { return (string)GetValue(SubsequentSortKeyProperty); }
            set { SetValue(SubsequentSortKeyProperty, value); }
        }
        /// <summary>可視プロパティ: カンマ区切りの列名。グリッドを起動したときに、非表示とする列を示す。すべての列を可視にしたい場合は、NULLを指定すればよい。</summary>
        public static readonly DependencyProperty HiddenFieldsProperty
            = DependencyProperty.Register("HiddenFields", typeof(string), typeof(ElvevioDataGrid));
        public string HiddenFields
        {
            get { return (string)GetValue(HiddenFieldsProperty); }
            set { SetValue(HiddenFieldsProperty, value); }
        }
        /// <summary>可視プロパティ: カンマ区切りの列名。コンテキストメニューで表示・非表示を指定できる列を示す。それ以外の列は、常時可視となる。
        /// <c>HiddenFields</c> と <c>AlwaysShowFields</c> の値は、競合しても構わない。</summary>
        public static readonly DependencyProperty AlwaysShowFieldsProperty
            = DependencyProperty.Register("AlwaysShowFields", typeof(string), typeof(ElvevioDataGrid));
        public string AlwaysShowFields
        {
            get { return (string)GetValue(AlwaysShowFieldsProperty); }
            set { SetValue(AlwaysShowFieldsProperty, value); }
        }
        /// <summary>可視プロパティ: カンマ区切りの列名。コンテキストメニューで列を非表示にできる列を指定する。それ以外の列は、常時非表示となる。
        /// <c>HiddenFields</c> と <c>AlwaysHideFields</c> の値は、競合しても構わない。</summary>
        public static readonly DependencyProperty AlwaysHideFieldsProperty
            = DependencyProperty.Register("AlwaysHideFields", typeof(string), typeof(ElvevioDataGrid));
        public string AlwaysHideFields
        {
            get { return (string)GetValue(AlwaysHideFieldsProperty); }
            set { SetValue(AlwaysHideFieldsProperty, value); }
        }

        /// <summary>すべてのチェックボックスがチェックされているかどうかを示す値。</summary>
        public static readonly DependencyProperty IsAllSelectedProperty
            = DependencyProperty.Register("IsAllSelected", typeof(bool), typeof(ElvevioDataGrid));
        public bool IsAllSelected
        {
            get { return (bool)GetValue(IsAllSelectedProperty); }
            set { SetValue(IsAllSelectedProperty, value); }
        }

        /// <summary>フィールドヘッダのコンテキストメニューを表示するかどうかを示す値。</summary>
        public static readonly DependencyProperty IsFieldHeaderContextMenuEnabledProperty
            = DependencyProperty.Register("IsFieldHeaderContextMenuEnabled", typeof(bool), typeof(ElvevioDataGrid));
        public bool IsFieldHeaderContextMenuEnabled
        {
            get { return (bool)GetValue(IsFieldHeaderContextMenuEnabledProperty); }
            set { SetValue(IsFieldHeaderContextMenuEnabledProperty, value); }
        }

        /// <summary>セルのコンテキストメニュー。</summary>
        public static readonly DependencyProperty CellContextMenuProperty
            = DependencyProperty.Register("CellContextMenu", typeof(ContextMenu), typeof(ElvevioDataGrid));
        /// <summary>
        /// Hides the base CellContextMenu with a separate dependency property. OnContextMenuOpening
        /// copies its value into the grid's ContextMenu when the right-click lands inside a
        /// record's cell area.
        /// </summary>
        public new ContextMenu CellContextMenu
        {
            get { return (ContextMenu)GetValue(CellContextMenuProperty); }
            set { SetValue(CellContextMenuProperty, value); }
        }

        /// <summary>IsEditing が変更されたときのイベントハンドラ。</summary>
        private static void OnIsEditingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Runs for every change of IsEditing, including the grid's own chained assignments.
            // Those set _isEditing first, so the checks below skip them, and only an outside
            // change such as a binding starts or ends editing.
            var dataGrid = depObj as ElvevioDataGrid;
            var isEditing = (bool)e.NewValue;
            if (isEditing)
            {
                if (!dataGrid._isEditing)
                {
                    // SetActiveCell indexes the editable fields and the selected records, so it is
                    // only called when CanEdit holds. StartEditMode checks CanEdit again and
                    // pushes IsEditing back to false when editing is not possible.
                    if (dataGrid.CanEdit)
                        dataGrid.SetActiveCell();
                    dataGrid.StartEditMode();
                }
            }
            else
            {
                // An outside false while editing commits the record through EndEditMode. The
                // grid's own false assignments arrive with _isEditing already false and do nothing
                // here.
                if (dataGrid._isEditing) dataGrid.EndEditMode();
            }
        }

        /// <summary>編集中かどうかを表す値。true: 編集中、false: 編集中でない。</summary>
        public static readonly DependencyProperty IsEditingProperty
            = DependencyProperty.Register("IsEditing", typeof(bool), typeof(ElvevioDataGrid), new PropertyMetadata(false, OnIsEditingChanged));
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        /// <summary>選択されたレコードのコレクション。</summary>
        public static readonly DependencyProperty SelectedRecordsProperty
            = DependencyProperty.Register("SelectedRecords", typeof(SelectedRecordCollection), typeof(ElvevioDataGrid));
        public SelectedRecordCollection SelectedRecords
        {
            get { return (SelectedRecordCollection)GetValue(SelectedRecordsProperty); }
            set { SetValue(SelectedRecordsProperty, value); }
        }

        /// <summary>フィールドの表示・非表示が変更されたときのイベント。</summary>
        public event FieldVisibilityChangedEventHandler FieldVisibilityChanged;

        /// <summary>セルがダブルクリックされたときのイベント。</summary>
        public event MouseButtonEventHandler CellDoubleClick;

        #endregion

        #region コンストラクタ

        public ElvevioDataGrid()
        {
            // The commands are created first because the Loaded handler and the header menu refer
            // to them.
            this.InitializeCommandFunction();
            this.Loaded += ElvevioDataGrid_Loaded;
            // Watches the current record collection only to clear IsAllSelected when the
            // collection becomes empty.
            this.RecordManager.Current.CollectionChanged += ElvevioDataGrid_CollectionChanged;

            this.FieldLayoutInitialized += ElvevioDataGrid_FieldLayoutInitialized;
        }

        /// <summary>
        /// Gives each field of a newly initialized layout a handler that resizes the field whenever
        /// its resolved cell width changes.
        /// </summary>
        void ElvevioDataGrid_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            Action<Field> action = f =>
            {
                f.PropertyChanged += (s, arg) =>
                {
                    if (arg.PropertyName == "CellWidthResolved")
                    {
                        // Assigning Width below raises CellWidthResolved again for the same field.
                        // _changingFields marks the field while the handler runs, so that nested
                        // notification returns at once.
                        if (_changingFields.Contains(f))
                            return;
                        _changingFields.Add(f);
                        // Example: a label width of 80 and a cell width of 60 give maxWidth 80, so
                        // a field whose Width is unset or not 80 is set to 82 pixels.
                        var maxWidth = Math.Max(f.LabelWidthResolved, f.CellWidthResolved);
                        if (f.Width == null || f.Width.Value.Value != maxWidth)
                        {
                            // Width is set to zero first, so the final pixel assignment is a
                            // change from zero rather than from the previous width.
                            f.Width = new FieldLength(0);
                            f.Width = new FieldLength(maxWidth + 2, FieldLengthUnitType.Pixel);
                        }
                        _changingFields.Remove(f);
                    }
                };
            };

            foreach (var field in e.FieldLayout.Fields)
            {
                action(field);
            }
        }
        #endregion

        #region 保護メソッド定義

        /// <summary>
        /// Editing needs at least one selected record and at least one visible editable field in
        /// the first layout.
        /// </summary>
        private bool CanEdit
        {
            // The Where clause skips collapsed columns, so an editable but hidden column alone
            // does not allow editing; FieldLayouts[0] must exist.
            get { return SelectedItems.Records.Count != 0 && FieldLayouts[0].Fields.Where(x => x.AllowEditResolved && x.Visibility == Visibility.Visible).Any(); }
        }

        /// <summary>編集を開始する。</summary>
        public void StartEditMode()
        {
            // A call made while already editing does nothing, so a repeated F2 or a late delayed
            // click cannot restart the edit.
            if (_isEditing) return;

            // Otherwise IsEditing is pushed back to false, so a binding that set it true is reset.
            if (CanEdit)
            {
                // Without an active cell, the first visible editable field by Index is used. It is
                // taken on the active record when that record is selected, otherwise on the first
                // selected record.
                if (ActiveCell == null)
                {
                    var field = this.GetEditTargetField(null, false);
                    if (SelectedItems.Records.Contains(ActiveRecord))
                    {
                        ActiveCell = ((DataRecord)ActiveRecord).Cells[field];
                    }
                    else
                    {
                        ActiveCell = ((DataRecord)SelectedItems.Records[0]).Cells[field];
                    }
                }
                // The flag is set before the property and before the command. OnIsEditingChanged
                // therefore ignores this change, and OnEditModeStarting, which cancels any start
                // while IsEditing is false, lets the command through.
                IsEditing = _isEditing = true;
                DataPresenterCommands.StartEditMode.Execute(null, this);
            }
            else
            {
                IsEditing = _isEditing = false;
            }
        }

        /// <summary>編集を終了する。</summary>
        public void EndEditMode()
        {
            if (_isEditing)
            {
                // Commits through the grid's command only when this grid started the edit. Both
                // flags are cleared even when no edit was running.
                DataPresenterCommands.EndEditModeAndCommitRecord.Execute(null, this);
            }

            IsEditing = _isEditing = false;
        }

        /// <summary>選択アイテム変更時のイベントを処理する。</summary>
        protected override void OnSelectedItemsChanged(SelectedItemsChangedEventArgs args)
        {
            base.OnSelectedItemsChanged(args);

            // Compares counts only. With 10 records and 10 selected it gives true; an empty grid
            // with nothing selected also gives true, and the collection-changed handler sets it
            // back to false when the records become empty.
            IsAllSelected = Records.Count == SelectedItems.Records.Count;
        }

        /// <summary>コンテキストメニュー表示時のイベントを処理する。</summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // 一旦、すべてのコンテキストメニューを削除し、右クリックされた場所に応じて、適切なコンテキストメニューを表示する。
            ContextMenu = null;

            // フィールドの見出し部分を右クリックしたらフィールドヘッダ用のコンテキストメニューを設定する。
            var labelPresenter = ((DependencyObject)(e.OriginalSource)).GetParentObject<LabelPresenter>();
            // The header menu is created lazily and cached. Only the resize-one-column item
            // receives the right-clicked field's name as its parameter, so that command sizes the
            // column under the mouse.
            if (labelPresenter != null && IsFieldHeaderContextMenuEnabled)
            {
                if (_fieldHeaderContextMenu == null) _fieldHeaderContextMenu = this.CreateFieldHeaderContextMenu();
                ContextMenu = _fieldHeaderContextMenu;
                foreach (var item in this.ContextMenu.Items)
                {
                    var menuItem = item as MenuItem;

                    if (menuItem != null && menuItem.Command == ResizeColumnCommand)
                    {
                        menuItem.CommandParameter = labelPresenter.Field.Name;
                    }
                }
            }

            // セルを右クリックしたらセル用のコンテキストメニューを設定する。
            var cellArea = ((DependencyObject)(e.OriginalSource)).GetParentObject<DataRecordCellArea>();
            // Checked after the header case, so a right-click inside a record's cell area uses
            // CellContextMenu. Outside both areas, ContextMenu stays null.
            if (cellArea != null)
            {
                ContextMenu = CellContextMenu;

                // 未選択行のセルを右クリックしたときは、その行だけを選択し直す。
                if (!this.SelectedItems.Records.Contains(cellArea.Record))
                {
                    this.SelectedItems.Records.Clear();
                    this.SelectedItems.Records.Add(cellArea.Record);
                }
            }

			// The base handler runs after ContextMenu has been replaced, so it works with the menu
			// chosen here.
			base.OnContextMenuOpening(e);
        }

        protected override void OnSorting(SortingEventArgs args)
        {
            // Stores the direction that OnSorted applies, because OnSorted rebuilds SortedFields
            // and discards the grid's own choice. A null SortDescription on the current primary
            // column falls back to ascending.
            base.OnSorting(args);
            // 先頭のソート列と同じ列がソートされたら、その列のソート方向を引き継ぐ。
            if (FieldLayouts[0].SortedFields.Count != 0)
            {
                if (FieldLayouts[0].SortedFields[0].Field != args.Field)
                {
                    this._listSortDirection = ListSortDirection.Ascending;

                }
                else
                {
                    this._listSortDirection = args.SortDescription == null
                        ? ListSortDirection.Ascending
                        : args.SortDescription.Direction;
                }
            }
            // ほかの列が一つもソートされていなかったら、昇順ソートする。
            else
            {
                this._listSortDirection = ListSortDirection.Ascending;
            }
        }

        /// <summary>ソート時のイベントを処理する。</summary>
        protected override void OnSorted(SortedEventArgs args)
        {
            // Clearing leaves the clicked column as the only user-chosen sort, then the subsequent
            // keys are appended. Example: clicking Name with SubsequentSortKey "Date Desc,Id"
            // gives Name, then Date descending, then Id ascending.
            base.OnSorted(args);

            // 既定動作では複数列ソートは順に行われてしまうので、ソートされているフィールドをすべて削除して、そのあと活性のソートフィールドを追加する。
            FieldLayouts[0].SortedFields.Clear();
            FieldLayouts[0].SortedFields.Add(new FieldSortDescription() { Direction = this._listSortDirection, Field = args.Field });

            // 最初ソートに続けて行うソートを予め登録しておく。
            var fieldNames = SubsequentSortKey == null ? new string[0] : SubsequentSortKey.Split(',');
            foreach (var fieldName in fieldNames)
            {
                // Entries are split on single spaces and read exactly as written. Only the first
                // word names the field, and only the second word is checked for Desc.
                var fieldNameSeed = fieldName.Split(' ');
                // ソートされたフィールドは除く。
                if (fieldNameSeed[0] != args.Field.Name)
                {
                    if (fieldNameSeed.Length == 1)
                    {
                        FieldLayouts[0].SortedFields.Add(new FieldSortDescription()
                        {
                            FieldName = fieldNameSeed[0],
                            Direction = ListSortDirection.Ascending
                        });
                    }
                    else
                    {
                        FieldLayouts[0].SortedFields.Add(new FieldSortDescription()
                        {
                            FieldName = fieldNameSeed[0],
                            Direction = fieldNameSeed[1] == "Desc" ? ListSortDirection.Descending : ListSortDirection.Ascending
                        });
                    }
                }
            }
        }

        /// <summary>マウスの左ボタンが押下されたときのイベントハンドラ。</summary>
        // 編集モードへ移行しないと、編集できないが、単一クリックで編集できるように変更する。
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The cell under the pointer and the click time are recorded on every press, including
            // presses that start no timer. Any later click therefore makes a pending delayed start
            // mismatch and give up.
            this._clickCell = (e.OriginalSource as DependencyObject).GetParentObject<CellValuePresenter>();
            this._clickTimestamp = e.Timestamp;

            // Single-click editing applies only to a plain first click on an editable cell of the
            // row that is already the only selected row. A first click on another row just selects
            // it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control
                && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift
                && !this._isEditing
                && e.ClickCount == 1
                && this._clickCell != null
                && this._clickCell.Record.IsSelected
                && this.SelectedItems.Records.Count == 1
                && this._clickCell.Field.AllowEditResolved)
            {
                // Delegate BeginInvoke runs WaitEditMode on a thread pool thread, so the UI thread
                // stays free during the wait.
                new CellClickCallback(this.WaitEditMode).BeginInvoke(this._clickCell, this._clickTimestamp, null, null);
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        private delegate void CellClickCallback(CellValuePresenter cell, int timestamp);

        private void WaitEditMode(CellValuePresenter cell, int timestamp)
        {
            // If no other click arrives within 500 ms, the recorded cell and timestamp still
            // match. The second press of a double click changes the timestamp, so a double click
            // never starts editing through this path.
            Thread.Sleep(500);
            if (cell == this._clickCell && timestamp == this._clickTimestamp)
            {
                // WPF objects belong to their dispatcher thread, so the start is marshalled back
                // through Dispatcher.Invoke. It goes to the cell-and-timestamp overload, which
                // checks the state again.
                cell.Dispatcher.Invoke(new CellClickCallback(this.StartEditMode), cell, timestamp);
            }
        }

        /// <summary>マウスの左ボタンがダブルクリックされたときのイベントハンドラ。</summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // CellDoubleClick is raised only for left double clicks inside a record's cell area
            // while not editing. The base handler still runs afterwards.
            if (e.ChangedButton == MouseButton.Left && !this._isEditing && this.CellDoubleClick != null)
            {
                var cellArea = (e.OriginalSource as DependencyObject).GetParentObject<DataRecordCellArea>();
                if (cellArea != null)
                {
                    this.CellDoubleClick(this, e);
                }
            }

            base.OnPreviewMouseDoubleClick(e);
        }

        /// <summary>キーが押下されたときのイベントハンドラ。</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // 編集中でないときにキーが押下されたらアクティブセルをクリアして、
            // 編集モードに移行したときにまた編集対象セルをアクティブにする。
            if (!this._isEditing)
            {
                // Outside edit mode the active cell is dropped on any key. StartEditMode then
                // picks the edit target itself instead of reusing an old cell.
                if (this.ActiveCell != null)
                {
                    this.ActiveCell = null;
                }
            }

            switch (e.Key)
            {
                case Key.Tab:
                    this.OnTabKeyDown(e);
                    break;
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    this.OnArrowKeyDown(e);
                    break;
                case Key.Return:
                    this.OnEnterKeyDown(e);
                    break;
                case Key.Escape:
                    this.OnEscapeKeyDown(e);
                    break;
                case Key.F2:
                    // With zero or several selected rows, F2 returns before the base handler, so
                    // the grid's own F2 handling is skipped as well.
                    if (this.SelectedItems.Records.Count != 1) return;

                    this.StartEditMode();

                    // Ctrl+F2のときは、既定動作で値貼り付けとなるので抜ける
                    if (Keyboard.Modifiers == ModifierKeys.Control) return;
                    // Marking F2 handled keeps the key from reaching further handlers once editing
                    // has started here.
                    e.Handled = true;
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>編集モードへの移行時のイベントを処理する。</summary>
        protected override void OnEditModeStarting(EditModeStartingEventArgs args)
        {
            // Any edit start not requested through StartEditMode, such as typing, arrives with
            // IsEditing false. It is cancelled after the active cell's record is added to
            // SelectedRecords.
            if (!this.IsEditing)
            {
                this.SelectedRecords.Add(this.ActiveCell.Record);

                args.Cancel = true;
                return;
            }

            base.OnEditModeStarting(args);

            // Both flags are set here as well, so an accepted edit always leaves them true.
            IsEditing = _isEditing = true;

            // Data items that implement IEditableObject get BeginEdit. Escape or a cancelled end
            // can then roll back with CancelEdit, and OnEditModeEnded commits with EndEdit.
            var editableObject = args.Cell.Record.DataItem as IEditableObject;
            if (editableObject != null)
            {
                editableObject.BeginEdit();
            }

            this.SelectedItems.Records.Add(args.Cell.Record);
        }

        /// <summary>編集モードの終了時のイベントを処理する。</summary>
        protected override void OnEditModeEnding(EditModeEndingEventArgs args)
        {
            base.Focus();
            base.OnEditModeEnding(args);

            IsEditing = _isEditing = false;
            // A cancelled end rolls back the data item, then clears Cancel so that leaving edit
            // mode still goes ahead.
            if (args.Cancel)
            {
                var editableObject = args.Cell.Record.DataItem as IEditableObject;
                if (editableObject != null)
                {
                    editableObject.CancelEdit();
                }
                args.Cancel = false;
            }
        }

        /// <summary>編集モードの終了時のイベントを処理する。</summary>
        protected override void OnEditModeEnded(EditModeEndedEventArgs args)
        {
            base.OnEditModeEnded(args);

            var editableObject = args.Cell.Record.DataItem as IEditableObject;
            if (editableObject != null)
            {
                editableObject.EndEdit();
            }
            // Re-applies the current sort so a record whose value was edited moves to its sorted
            // position.
            this.SortCommand.Execute(null);
        }

        #endregion

        #region プライベートメソッド定義

        /// <summary>ロード時のイベントを処理する。</summary>
        private void ElvevioDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectedRecords is given the grid's own selection collection itself, so binders see
            // later selection changes through the same instance.
            this.SelectedRecords = this.SelectedItems.Records;
            // Ctrl+A runs ChangeAllSelectionCommand with true, which adds every unselected record
            // to the selection.
            this.InputBindings.Add(new KeyBinding(this.ChangeAllSelectionCommand, Key.A, ModifierKeys.Control) { CommandParameter = true });
            // Visibility is applied before the header menu is built, because the menu's check
            // marks read the visibility at that moment.
            this.SetFieldsVisibility();
            if (this.IsFieldHeaderContextMenuEnabled)
            {
                this._fieldHeaderContextMenu = this.CreateFieldHeaderContextMenu();
                this.ContextMenu = this._fieldHeaderContextMenu;
            }
            this.SortCommand.Execute(null);
            // Unsubscribing makes these steps, including adding the Ctrl+A binding and the initial
            // sort, run only on the first Loaded event.
            this.Loaded -= ElvevioDataGrid_Loaded;
        }

        /// <summary>レコードのコレクション変更時のイベントを処理する。</summary>
        private void ElvevioDataGrid_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the change to an empty list matters here; other changes leave IsAllSelected to
            // OnSelectedItemsChanged.
            if (this.Records.Count == 0)
            {
                this.IsAllSelected = false;
            }
        }

        /// <summary>アクティブセルを設定する。</summary>
        private void SetActiveCell()
        {
            // Makes the same choice as StartEditMode: the first visible editable field, on the
            // active record when it is selected, otherwise on the first selected record.
            // SelectedItems.Records must not be empty.
            var field = this.GetEditTargetField(null, false);
            if (SelectedItems.Records.Contains(ActiveRecord))
            {
                ActiveCell = ((DataRecord)ActiveRecord).Cells[field];
            }
            else
            {
                ActiveCell = ((DataRecord)SelectedItems.Records[0]).Cells[field];
            }
        }

        /// <summary>フィールドの初期表示・非表示を設定する。</summary>
        private void SetFieldsVisibility()
        {
            // Only FieldLayouts[0] is affected, and names must match exactly with no trimming. For
            // example, "A,B" hides A and B, while "A, B" looks for a field named " B".
            if (this.FieldLayouts.Count == 0) return;

            if (this.HiddenFields != null)
            {
                var hideTheseColumns = this.HiddenFields.Split(',');
                Action<Field> setVisibility = c =>
                {
                    if (hideTheseColumns.Contains(c.Name))
                    {
                        c.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        c.Visibility = Visibility.Visible;
                    }
                };
                foreach (var field in this.FieldLayouts[0].Fields)
                {
                    setVisibility(field);
                }
            }
            else
            {
                // A null list makes every field visible, which also undoes any earlier collapse.
                Action<Field> setVisibility = c =>
                {
                    c.Visibility = Visibility.Visible;
                };
                foreach (var field in this.FieldLayouts[0].Fields)
                {
                    setVisibility(field);
                }
            }
        }

        /// <summary>フィールドヘッダ用のコンテキストメニューを作成する。</summary>
        private ContextMenu CreateFieldHeaderContextMenu()
        {
            // Returns null while no layout exists. The cache then stays null, so
            // OnContextMenuOpening tries again on the next header right-click.
            if (this.FieldLayouts.Count == 0) return null;

            var result = new ContextMenu();
            var resizeColumn = new MenuItem();
            resizeColumn.Header = "列のサイズを自動的に変更する(_S)";
            resizeColumn.Command = this.ResizeColumnCommand;
            result.Items.Add(resizeColumn);
            var resizeAllColumns = new MenuItem();
            resizeAllColumns.Header = "すべての列のサイズを自動的に変更する(_A)";
            resizeAllColumns.Command = this.ResizeAllColumnsCommand;
            result.Items.Add(resizeAllColumns);
            result.Items.Add(new Separator());
            // Fields listed in AlwaysHideFields get no item at all. Primary fields and fields in
            // AlwaysShowFields get a disabled item, so none of these can be toggled from the menu.
            var alwaysShowFields = this.AlwaysShowFields == null ? new string[0] : this.AlwaysShowFields.Split(',');
            var alwaysHideFields = this.AlwaysHideFields == null ? new string[0] : this.AlwaysHideFields.Split(',');
            foreach (var field in this.FieldLayouts[0].Fields)
            {
                if (alwaysHideFields.Contains(field.Name))
                {
                    continue;
                }

                var changeVisibility = new MenuItem();
                changeVisibility.Header = field.Label.ToString();
                changeVisibility.IsEnabled = !field.IsPrimary;
                if (changeVisibility.IsEnabled)
                {
                    changeVisibility.IsEnabled = !alwaysShowFields.Contains(field.Name);
                }
                // IsCheckable flips the check mark on click, in step with
                // ChangeColumnVisibilityCommand toggling the field named in CommandParameter.
                changeVisibility.IsCheckable = true;
                changeVisibility.IsChecked = field.Visibility == Visibility.Visible;
                changeVisibility.Command = this.ChangeColumnVisibilityCommand;
                changeVisibility.CommandParameter = field.Name;

                result.Items.Add(changeVisibility);
            }

            return result;
        }

        /// <summary>編集モードを開始する。</summary>
        private void StartEditMode(CellValuePresenter cell, int timestamp)
        {
            // Repeats the checks from OnPreviewMouseLeftButtonDown, because the selection or the
            // field's editability may have changed during the wait.
            if (cell == this._clickCell && timestamp == this._clickTimestamp
                && cell.Record.IsSelected
                && this.SelectedItems.Records.Count == 1
                && cell.Field.AllowEditResolved)
            {
                // The clicked cell becomes active, so StartEditMode edits it instead of choosing
                // the first editable field.
                this.ActiveCell = cell.Record.Cells[cell.Field];
                this.StartEditMode();
            }
        }

        /// <summary>Escapeキーが押下されたときのイベントハンドラ。</summary>
        private void OnEscapeKeyDown(KeyEventArgs e)
        {
            // Outside edit mode, Escape is left unchanged for the grid's own handling.
            if (!this._isEditing) return;

            base.Focus();
            // Rolls back the data item's pending edit. e.Handled stays false, so the base grid
            // still processes Escape afterwards.
            var editableObject = this.ActiveCell.Record.DataItem as IEditableObject;
            if (editableObject != null)
            {
                editableObject.CancelEdit();
            }
        }

        /// <summary>Enterキーが押下されたときのイベントハンドラ。</summary>
        private void OnEnterKeyDown(KeyEventArgs e)
        {
            // Enter is consumed only when it ends an edit. EndEditMode commits the edit and clears
            // both flags.
            e.Handled = this._isEditing;
            this.EndEditMode();
        }

        /// <summary>Tabキーが押下されたときのイベントハンドラ。</summary>
        private void OnTabKeyDown(KeyEventArgs e)
        {
            // Ctrl+Tabは処理しない。
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) return;

            // Shift 付きのTabは逆方向にフォーカス移動する。
            var isShift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            var direction = isShift
                                ? System.Windows.Input.FocusNavigationDirection.Previous
                                : System.Windows.Input.FocusNavigationDirection.Next;

            var traversalRequest = new System.Windows.Input.TraversalRequest(direction);

            // While editing, Tab commits the edit and moves to the next or previous visible
            // editable field, wrapping across records. It then restarts editing there.
            if (this._isEditing)
            {
                this.EndEditMode();

                // With no active cell there is no position to move from, so focus moves on like an
                // ordinary Tab.
                if (this.ActiveCell == null)
                {
                    MoveFocus(Keyboard.FocusedElement, traversalRequest);
                    e.Handled = true;
                    return;
                }

                int rowIndex = this.Records.IndexOf(this.ActiveRecord);
                // Example: editable fields with Index 1, 3 and 5 and the active cell on 5. Tab
                // picks 1, and since 5 is not less than 1, GetEditTargetRecord moves to the next
                // record, or from the last record to record 0.
                var field = this.GetEditTargetField(this.ActiveCell.Field, isShift);
                var record = this.GetEditTargetRecord(field, isShift);

                ActiveCell = ActiveCell = ((DataRecord)record).Cells[field];
                // The target cell is scrolled into view before editing starts on it.
                this.BringCellIntoView(this.ActiveCell);
                this.StartEditMode();
                e.Handled = true;
            }
            else
            {
                MoveFocus(Keyboard.FocusedElement, traversalRequest);
                e.Handled = true;
            }
        }

        /// <summary>矢印キーが押下されたときのイベントハンドラ。</summary>
        private void OnArrowKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Left and Right are swallowed outside edit mode and passed on to the editor while
                // editing. Up and Down outside edit mode keep the grid's default behaviour.
                e.Handled = !this._isEditing;
            }
            else if (this._isEditing)
            {
                if (e.Key == Key.Up)
                {
                    // While editing, Up does nothing on the first record; Down does the same on
                    // the last record.
                    if (Records.IndexOf(ActiveRecord) == 0)
                    {
                        e.Handled = true;
                        return;
                    }

                    // The edit is committed before the move, and editing restarts on the new cell.
                    // Handled keeps the grid from moving the cell a second time.
                    this.EndEditMode();
                    DataPresenterCommands.CellAbove.Execute(null, this);
                }
                else
                {
                    if (Records.IndexOf(ActiveRecord) == Records.Count - 1)
                    {
                        e.Handled = true;
                        return;
                    }

                    this.EndEditMode();
                    DataPresenterCommands.CellBelow.Execute(null, this);
                }
                this.StartEditMode();
                e.Handled = true;
            }
        }

        /// <summary>編集対象の次・前のフィールドを取得する。</summary>
        private Field GetEditTargetField(Field field, bool previous)
        {
            // Collects the visible editable fields in Index order and steps through them
            // cyclically. Indexing [0] below needs at least one such field.
            var editableFields = new List<Field>();
            foreach (var field1 in this.FieldLayouts[0].Fields)
            {
                if (field1.Visibility == Visibility.Visible && field1.AllowEditResolved)
                {
                    editableFields.Add(field1);
                }
            }
            editableFields.Sort((x, y) => x.Index - y.Index);

            var targetIndex = editableFields.IndexOf(field);
            // A null or non-editable current field yields the first editable field, which is how
            // StartEditMode and SetActiveCell pick their default.
            if (targetIndex == -1)
            {
                return editableFields[0];
            }

            if (previous)
            {
                // The steps wrap around: previous from the first field gives the last, and next
                // from the last gives the first.
                return (targetIndex == 0) ? editableFields[editableFields.Count - 1] : editableFields[targetIndex - 1];
            }
            //NextEditTargetField
            return (targetIndex == editableFields.Count - 1) ? editableFields[0] : editableFields[targetIndex + 1];
        }

        /// <summary>編集対象の次・前のレコードを取得する。</summary>
        private Record GetEditTargetRecord(Field targetField, bool previous)
        {
            // Moving backward stays on the active record only when the target field lies before
            // the current one. Otherwise it steps to the previous record, wrapping from record 0
            // to the last.
            var targetIndex = Records.IndexOf(ActiveRecord);
            if (previous)
            {
                if (ActiveCell.Field.Index > targetField.Index)
                {
                    return ActiveRecord;
                }
                else if (targetIndex == 0)
                {
                    return Records[Records.Count - 1];
                }
                return Records[targetIndex - 1];
            }
            //Next
            if (ActiveCell.Field.Index < targetField.Index)
            {
                return ActiveRecord;
            }
            else if (targetIndex == Records.Count - 1)
            {
                return Records[0];
            }
            return Records[targetIndex + 1];
        }

        /// <summary>フォーカスを移動する。</summary>
        private static void MoveFocus(IInputElement element, System.Windows.Input.TraversalRequest request)
        {
            // Keyboard.FocusedElement may be either element kind, and each has its own MoveFocus;
            // other kinds are ignored.
            if (element is FrameworkElement)
            {
                ((FrameworkElement)element).MoveFocus(request);
            }
            if (element is FrameworkContentElement)
            {
                ((FrameworkContentElement)element).MoveFocus(request);
            }
        }
        #endregion

        #region コマンド定義

        /// <summary>全選択コマンド。</summary>
        public ICommand ChangeAllSelectionCommand { get; private set; }

        /// <summary>列幅自動変更コマンド。フィールド名が渡る。</summary>
        public ICommand ResizeColumnCommand { get; private set; }

        /// <summary>すべての列幅自動変更コマンド。</summary>
        public ICommand ResizeAllColumnsCommand { get; private set; }

        /// <summary>列の可視プロパティ変更コマンド。フィールド名が渡る。</summary>
        public ICommand ChangeColumnVisibilityCommand { get; private set; }

        /// <summary>ソートを上書きするための制御用。</summary>
        public ICommand SortCommand { get; set; }

        /// <summary>コマンドを初期化する。</summary>
        private void InitializeCommandFunction()
        {
            this.ChangeAllSelectionCommand = new PresentationCore.Commands.SimpleCommand<object, bool>(x => OnChangeAllSelection(x));
            // Auto-sizes the field in FieldLayouts[0] whose name equals the parameter set by
            // OnContextMenuOpening. An unknown name changes nothing.
            this.ResizeColumnCommand = new PresentationCore.Commands.SimpleCommand<object, string>(x =>
                {
                    foreach (var extracted in this.FieldLayouts[0].Fields)
                    {
                        if (x == extracted.Name)
                        {
                            extracted.PerformAutoSize(FieldAutoSizeOptions.All, FieldAutoSizeScope.Default);
                        }
                    }
                });
            // Auto-sizes every field of the first layout, visible or not.
            this.ResizeAllColumnsCommand = new PresentationCore.Commands.SimpleCommand<object, object>(x =>
                {
                    foreach (var extracted in this.FieldLayouts[0].Fields)
                    {
                        extracted.PerformAutoSize(FieldAutoSizeOptions.All, FieldAutoSizeScope.Default);
                    }
                });
            this.ChangeColumnVisibilityCommand = new PresentationCore.Commands.SimpleCommand<object, string>(x => this.OnColumnVisibilityChanging(x));
            // SortCommand ignores its parameter and only re-applies the current sort through
            // OnSort.
            this.SortCommand = new PresentationCore.Commands.SimpleCommand<object, string>(_ => this.OnSort());
        }

        /// <summary>チェックボックス全選択時のイベントを処理する。</summary>
        private void OnChangeAllSelection(bool isChecked)
        {
            if (isChecked)
            {
                // 未選択のレコードをすべて選択する。
                var records = from r in this.Records where !this.SelectedItems.Records.Contains(r) select r;
                // ToArray materializes the query before AddRange, because the query reads
                // SelectedItems.Records while AddRange modifies that collection.
                this.SelectedItems.Records.AddRange(records.ToArray());
            }
            else
            {
                // Unchecking clears the whole selection through the grid's ClearAllSelected
                // command.
                DataPresenterCommands.ClearAllSelected.Execute(null, this);
            }
        }

        /// <summary>列の可視プロパティ変更時の処理。</summary>
        private void OnColumnVisibilityChanging(string columnHeader)
        {
            foreach (var field in this.FieldLayouts[0].Fields)
            {
                if (columnHeader == field.Name)
                {
                    var prevVisibility = field.Visibility;
                    // Anything not Visible, including Hidden, becomes Visible, and Visible becomes
                    // Collapsed. The event carries both values, e.g. Visible to Collapsed.
                    var visibility = prevVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    field.Visibility = visibility;
                    // 可視プロパティ変更後のイベント発行
                    if (this.FieldVisibilityChanged != null)
                    {
                        this.FieldVisibilityChanged(this, new FieldVisibilityChangedEventArgs(field, prevVisibility, visibility));
                    }
                }
            }
        }


        /// <summary>ソート上書き時の処理</summary>
        private void OnSort()
        {
            // Removing and re-adding the same sort descriptions makes the grid sort again with
            // unchanged keys. The array copy is needed because SortedFields is cleared before the
            // loop adds the descriptions back.
            if (FieldLayouts.Count == 0) return;

            FieldSortDescription[] copy = new FieldSortDescription[FieldLayouts[0].SortedFields.Count];
            FieldLayouts[0].SortedFields.CopyTo(copy, 0);
            FieldLayouts[0].SortedFields.Clear();
            for (int i = 0; i < copy.Length; i++)
            {
                FieldLayouts[0].SortedFields.Add(copy[i]);
            }
        }
        #endregion
    }
}
