// Stand-in for XamDataGrid of Infragistics' DataPresenter (NetAdvantage for WPF), which is not served.
// A plain WPF ItemsControl: DataSource's items become DataRecords, shown one row each under a header of
// field labels. It selects records by click (Ctrl and Shift extend), sorts by a clicked label or by the
// layout's SortedFields, edits the active cell in a TextBox bound to the data item, and raises the grid's
// events (Sorting/Sorted, EditModeStarting/Ending/Ended, SelectedItemsChanged, FieldLayoutInitialized)
// through protected virtual On… methods that a derived grid overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataGrid : ItemsControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(XamDataGrid), new PropertyMetadata(null, OnDataSourceChanged));

        private static ControlTemplate _template;

        /// <summary>The records in the data source's order, before sorting.</summary>
        private readonly List<DataRecord> _sourceOrder = new List<DataRecord>();
        private readonly List<LabelPresenter> _labels = new List<LabelPresenter>();
        private Panel _header;
        private Cell _activeCell;
        private Record _activeRecord;
        private Cell _editCell;
        private bool _preparingLayout;

        /// <summary>The layout whose fields the grid took from the items' properties (none declared).</summary>
        private FieldLayout _generatedLayout;

        static XamDataGrid()
        {
            RegisterCommand(DataPresenterCommands.StartEditMode, g => g.StartEditing());
            RegisterCommand(DataPresenterCommands.EndEditModeAndCommitRecord, g => g.EndEditing(true, false));
            RegisterCommand(DataPresenterCommands.CellAbove, g => g.MoveActiveRecord(-1));
            RegisterCommand(DataPresenterCommands.CellBelow, g => g.MoveActiveRecord(1));
            RegisterCommand(DataPresenterCommands.ClearAllSelected, g => g.SelectedItems.Records.Clear());
        }

        public XamDataGrid()
        {
            FieldLayouts = new FieldLayoutCollection(this);
            FieldSettings = new FieldSettings();
            Records = new RecordCollection();
            RecordManager = new RecordManager(Records);
            SelectedItems = new SelectedItemsHolder(this);
            Template = _template ?? (_template = CreateTemplate());
            ItemsSource = Records;
        }

        public event EventHandler<EditModeStartingEventArgs> EditModeStarting;

        public event EventHandler<EditModeEndingEventArgs> EditModeEnding;

        public event EventHandler<EditModeEndedEventArgs> EditModeEnded;

        public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized;

        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;

        public event EventHandler<SortingEventArgs> Sorting;

        public event EventHandler<SortedEventArgs> Sorted;

        /// <summary>The items shown, one record each.</summary>
        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>The field layouts; the first one gives the columns. Made from the items' properties when none has fields.</summary>
        public FieldLayoutCollection FieldLayouts { get; }

        /// <summary>Settings for every field that has none of its own.</summary>
        public FieldSettings FieldSettings { get; set; }

        /// <summary>The records, in the order shown.</summary>
        public RecordCollection Records { get; }

        public RecordManager RecordManager { get; }

        public SelectedItemsHolder SelectedItems { get; }

        /// <summary>The record last clicked or moved to.</summary>
        public Record ActiveRecord
        {
            get { return _activeRecord; }
        }

        /// <summary>The cell that StartEditMode edits. Setting another cell ends an edit in progress.</summary>
        public Cell ActiveCell
        {
            get { return _activeCell; }
            set
            {
                if (_activeCell == value) return;
                if (_editCell != null && _editCell != value) EndEditing(true, true);
                _activeCell = value;
                if (value != null) _activeRecord = value.Record;
            }
        }

        /// <summary>The scrolling part of the grid (its ScrollOwner is the grid's ScrollViewer), once the template is applied.</summary>
        public IScrollInfo ScrollInfo
        {
            get { return FindScrollInfo(this); }
        }

        /// <summary>Scrolls the cell's record into view.</summary>
        public void BringCellIntoView(Cell cell)
        {
            if (cell == null) return;
            if (cell.Presenter != null)
            {
                cell.Presenter.BringIntoView();
                return;
            }
            var container = ItemContainerGenerator.ContainerFromItem(cell.Record) as FrameworkElement;
            if (container != null) container.BringIntoView();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _header = GetTemplateChild("PART_Header") as Panel;
            PrepareLayout(null);
            RebuildHeader();
        }

        protected virtual void OnSelectedItemsChanged(SelectedItemsChangedEventArgs args)
        {
            SelectedItemsChanged?.Invoke(this, args);
        }

        protected virtual void OnSorting(SortingEventArgs args)
        {
            Sorting?.Invoke(this, args);
        }

        protected virtual void OnSorted(SortedEventArgs args)
        {
            Sorted?.Invoke(this, args);
        }

        protected virtual void OnEditModeStarting(EditModeStartingEventArgs args)
        {
            EditModeStarting?.Invoke(this, args);
        }

        protected virtual void OnEditModeEnding(EditModeEndingEventArgs args)
        {
            EditModeEnding?.Invoke(this, args);
        }

        protected virtual void OnEditModeEnded(EditModeEndedEventArgs args)
        {
            EditModeEnded?.Invoke(this, args);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DataRecordCellArea;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRecordCellArea();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            ((DataRecordCellArea)element).Attach(this, (DataRecord)item, DefaultLayout);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ((DataRecordCellArea)element).Detach();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled) return;

            var source = e.OriginalSource as DependencyObject;
            var label = FindAncestor<LabelPresenter>(source);
            if (label != null)
            {
                if (EndEditing(true, false)) SortByField(label.Field);
                e.Handled = true;
                return;
            }

            var area = FindAncestor<DataRecordCellArea>(source);
            if (area == null || area.Record == null) return;
            var presenter = FindAncestor<CellValuePresenter>(source);
            if (_editCell != null)
            {
                // A click in the edited cell stays with its editor; elsewhere it ends the edit first.
                if (presenter != null && presenter.Cell == _editCell) return;
                if (!EndEditing(true, false)) return;
            }

            SelectByClick(area.Record);
            _activeRecord = area.Record;
            _activeCell = presenter == null ? null : area.Record.Cells[presenter.Field];
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;

            switch (e.Key)
            {
                case Key.Escape:
                    if (_editCell != null)
                    {
                        EndEditing(false, false);
                        e.Handled = true;
                    }
                    break;
                case Key.Return:
                    if (_editCell != null)
                    {
                        EndEditing(true, false);
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                case Key.Down:
                    if (_editCell == null)
                    {
                        MoveActiveRecord(e.Key == Key.Up ? -1 : 1);
                        e.Handled = true;
                    }
                    break;
            }
        }

        internal FieldLayout DefaultLayout
        {
            get { return FieldLayouts.Count == 0 ? null : FieldLayouts[0]; }
        }

        internal bool IsCellInEditMode(Cell cell)
        {
            return cell != null && cell == _editCell;
        }

        internal void RaiseSelectedItemsChanged()
        {
            OnSelectedItemsChanged(new SelectedItemsChangedEventArgs());
        }

        /// <summary>Called when a layout is added (from XAML, say): the records are laid out again.</summary>
        internal void OnFieldLayoutsChanged()
        {
            if (_preparingLayout) return;
            RebuildRecords();
            RebuildHeader();
        }

        /// <summary>Puts the records in the order of the first layout's SortedFields (data source order when none).</summary>
        internal void ApplySort()
        {
            EndEditing(true, true);
            var layout = DefaultLayout;
            var keys = layout == null
                ? new List<FieldSortDescription>()
                : layout.SortedFields.Where(k => !string.IsNullOrEmpty(k.FieldName)).ToList();
            IEnumerable<Record> ordered = _sourceOrder;
            if (keys.Count > 0)
            {
                // OrderBy is stable: records with equal keys keep their data source order.
                ordered = _sourceOrder
                    .Select(r => new KeyValuePair<DataRecord, object[]>(r, keys.Select(k => GetPathValue(r.DataItem, SortPath(layout, k))).ToArray()))
                    .OrderBy(p => p.Value, new SortKeyComparer(keys))
                    .Select(p => (Record)p.Key)
                    .ToList();
            }
            Records.Reset(ordered);
        }

        /// <summary>The natural widths of a field's label and of its widest shown cell.</summary>
        internal void MeasureField(Field field, out double labelWidth, out double cellsWidth)
        {
            labelWidth = 0;
            cellsWidth = 0;
            foreach (var label in _labels)
            {
                if (label.Field == field) labelWidth = Math.Max(labelWidth, label.MeasureNaturalWidth());
            }
            foreach (DataRecord record in Records)
            {
                var presenter = record.Cells[field].Presenter;
                if (presenter != null) cellsWidth = Math.Max(cellsWidth, presenter.MeasureNaturalWidth());
            }
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (XamDataGrid)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null) oldItems.CollectionChanged -= grid.OnDataSourceCollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null) newItems.CollectionChanged += grid.OnDataSourceCollectionChanged;
            // Fields taken from the old items' properties give way to those of the new items (another table, other columns).
            var generated = grid._generatedLayout;
            if (generated != null && e.OldValue != null)
            {
                grid.EndEditing(true, true);
                generated.SortedFields.Clear();
                generated.Fields.Clear();
                generated.IsInitialized = false;
                grid._generatedLayout = null;
            }
            grid.RebuildRecords();
            if (generated != null && !generated.IsInitialized) grid.RebuildHeader();
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CheckAccess())
            {
                RebuildRecords();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(RebuildRecords));
            }
        }

        /// <summary>Makes the records again from DataSource, keeping the record (and its selection) of each item still there.</summary>
        private void RebuildRecords()
        {
            EndEditing(true, true);
            var items = DataSource == null ? new List<object>() : DataSource.Cast<object>().ToList();
            PrepareLayout(items.Count == 0 ? null : items[0]);

            var reusable = new Dictionary<object, DataRecord>(ReferenceComparer.Instance);
            foreach (var record in _sourceOrder)
            {
                if (record.DataItem != null && !reusable.ContainsKey(record.DataItem)) reusable.Add(record.DataItem, record);
            }
            _sourceOrder.Clear();
            foreach (var item in items)
            {
                DataRecord record;
                if (item != null && reusable.TryGetValue(item, out record))
                {
                    reusable.Remove(item);
                }
                else
                {
                    record = new DataRecord(item);
                }
                _sourceOrder.Add(record);
            }
            ApplySort();

            // Records whose item left the data source leave the selection too.
            var kept = new HashSet<Record>(_sourceOrder);
            foreach (var record in SelectedItems.Records.Where(r => !kept.Contains(r)).ToList())
            {
                SelectedItems.Records.Remove(record);
            }
            if (_activeRecord != null && !kept.Contains(_activeRecord))
            {
                _activeRecord = null;
                _activeCell = null;
            }
        }

        /// <summary>
        /// Readies the first layout: without fields, it takes one per property of the first item. Raises
        /// FieldLayoutInitialized once the layout has fields.
        /// </summary>
        private void PrepareLayout(object firstItem)
        {
            if (FieldLayouts.Count == 0)
            {
                if (firstItem == null) return;
                _preparingLayout = true;
                try
                {
                    FieldLayouts.Add(new FieldLayout());
                }
                finally
                {
                    _preparingLayout = false;
                }
            }
            var layout = FieldLayouts[0];
            if (layout.IsInitialized) return;
            if (layout.Fields.Count == 0)
            {
                if (firstItem == null) return;
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(firstItem))
                {
                    if (property.IsBrowsable) layout.Fields.Add(new Field { Name = property.Name, Label = property.DisplayName });
                }
                _generatedLayout = layout;
            }
            layout.IsInitialized = true;
            RebuildHeader();
            FieldLayoutInitialized?.Invoke(this, new FieldLayoutInitializedEventArgs(layout));
        }

        private void RebuildHeader()
        {
            _labels.Clear();
            if (_header == null) return;
            _header.Children.Clear();
            var layout = DefaultLayout;
            if (layout == null) return;
            foreach (var field in layout.Fields)
            {
                var label = new LabelPresenter(field);
                _labels.Add(label);
                _header.Children.Add(label);
            }
        }

        private void StartEditing()
        {
            var cell = _activeCell;
            if (cell == null || _editCell != null || !cell.Field.AllowEditResolved) return;

            var args = new EditModeStartingEventArgs(cell);
            OnEditModeStarting(args);
            if (args.Cancel) return;

            _editCell = cell;
            BringCellIntoView(cell);
            // A cell not shown yet gets its editor when its row is made.
            if (cell.Presenter != null) cell.Presenter.ShowEditor();
        }

        /// <summary>
        /// Ends the edit mode. Without acceptChanges the data item gets back its value from before the edit.
        /// Returns false when a handler cancelled the end (never when forced).
        /// </summary>
        private bool EndEditing(bool acceptChanges, bool force)
        {
            var cell = _editCell;
            if (cell == null) return true;

            if (!acceptChanges && cell.Presenter != null) cell.Presenter.RestoreValue();
            var args = new EditModeEndingEventArgs(cell, force);
            OnEditModeEnding(args);
            if (args.Cancel && !force) return false;

            _editCell = null;
            if (cell.Presenter != null)
            {
                if (cell.Presenter.IsKeyboardFocusWithin) Focus();
                cell.Presenter.ShowValue();
            }
            OnEditModeEnded(new EditModeEndedEventArgs(cell));
            return true;
        }

        /// <summary>Moves the active record (and cell) by delta records and selects only that record.</summary>
        private void MoveActiveRecord(int delta)
        {
            if (Records.Count == 0) return;
            var index = _activeRecord == null ? -1 : Records.IndexOf(_activeRecord);
            var target = index < 0 ? (delta > 0 ? 0 : Records.Count - 1) : index + delta;
            if (target < 0 || target >= Records.Count) return;
            if (!EndEditing(true, false)) return;

            var record = (DataRecord)Records[target];
            var field = _activeCell == null ? null : _activeCell.Field;
            _activeRecord = record;
            _activeCell = field == null ? null : record.Cells[field];
            SelectedItems.Records.Clear();
            SelectedItems.Records.Add(record);
            var container = ItemContainerGenerator.ContainerFromItem(record) as FrameworkElement;
            if (container != null) container.BringIntoView();
        }

        private void SelectByClick(DataRecord record)
        {
            var selected = SelectedItems.Records;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (selected.Contains(record)) selected.Remove(record); else selected.Add(record);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && _activeRecord != null && Records.Contains(_activeRecord))
            {
                var from = Records.IndexOf(_activeRecord);
                var to = Records.IndexOf(record);
                selected.Clear();
                selected.AddRange(Records.Skip(Math.Min(from, to)).Take(Math.Abs(to - from) + 1).ToArray());
            }
            else if (selected.Count != 1 || selected[0] != record)
            {
                selected.Clear();
                selected.Add(record);
            }
        }

        /// <summary>Sorts by a clicked label: ascending, or descending when the field is already the first key ascending.</summary>
        private void SortByField(Field field)
        {
            var layout = field.Owner;
            if (layout == null) return;

            var direction = ListSortDirection.Ascending;
            if (layout.SortedFields.Count > 0
                && layout.SortedFields[0].FieldName == field.Name
                && layout.SortedFields[0].Direction == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            var description = new FieldSortDescription { Field = field, Direction = direction };
            OnSorting(new SortingEventArgs(field, description));
            layout.SortedFields.Clear();
            layout.SortedFields.Add(description);
            OnSorted(new SortedEventArgs(field));
        }

        /// <summary>The value path a sort key sorts by: that of its field (or of the layout's field of its name), else its name.</summary>
        private static string SortPath(FieldLayout layout, FieldSortDescription key)
        {
            var field = key.Field ?? layout.Fields.FirstOrDefault(f => f.Name == key.FieldName);
            return field == null ? key.FieldName : field.ValuePath;
        }

        /// <summary>The value at a property path ("Total", "Item.FormDate") of a data item; null when a step is missing or null.</summary>
        internal static object GetPathValue(object item, string path)
        {
            object owner;
            var property = FindPathProperty(item, path, out owner);
            return property == null ? null : property.GetValue(owner);
        }

        /// <summary>The property at the end of a property path of a data item, and the object that holds it.</summary>
        internal static PropertyDescriptor FindPathProperty(object item, string path, out object owner)
        {
            owner = item;
            if (item == null || string.IsNullOrEmpty(path)) return null;
            var steps = path.Split('.');
            for (var i = 0; ; i++)
            {
                var property = TypeDescriptor.GetProperties(owner).Find(steps[i], false);
                if (property == null || i == steps.Length - 1) return property;
                owner = property.GetValue(owner);
                if (owner == null) return null;
            }
        }

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return (T)element;
        }

        private static IScrollInfo FindScrollInfo(DependencyObject element)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var scrollInfo = child as IScrollInfo;
                if (scrollInfo != null && scrollInfo.ScrollOwner != null) return scrollInfo;
                scrollInfo = FindScrollInfo(child);
                if (scrollInfo != null) return scrollInfo;
            }
            return null;
        }

        private static void RegisterCommand(RoutedCommand command, Action<XamDataGrid> action)
        {
            CommandManager.RegisterClassCommandBinding(typeof(XamDataGrid), new CommandBinding(command, (sender, e) =>
            {
                action((XamDataGrid)sender);
                e.Handled = true;
            }));
        }

        /// <summary>Border, then a ScrollViewer holding the label row (PART_Header) above the record rows.</summary>
        private static ControlTemplate CreateTemplate()
        {
            var header = new FrameworkElementFactory(typeof(StackPanel), "PART_Header");
            header.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var rows = new FrameworkElementFactory(typeof(ItemsPresenter));
            var content = new FrameworkElementFactory(typeof(StackPanel));
            content.AppendChild(header);
            content.AppendChild(rows);
            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.AppendChild(content);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(scrollViewer);
            var template = new ControlTemplate(typeof(XamDataGrid)) { VisualTree = border };
            template.Seal();
            return template;
        }

        /// <summary>Compares the sort key values of two records, key by key.</summary>
        private sealed class SortKeyComparer : IComparer<object[]>
        {
            private readonly List<FieldSortDescription> _keys;

            public SortKeyComparer(List<FieldSortDescription> keys)
            {
                _keys = keys;
            }

            public int Compare(object[] x, object[] y)
            {
                for (var i = 0; i < _keys.Count; i++)
                {
                    var result = CompareValues(x[i], y[i]);
                    if (result != 0) return _keys[i].Direction == ListSortDirection.Descending ? -result : result;
                }
                return 0;
            }

            private static int CompareValues(object a, object b)
            {
                if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
                if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
                return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
