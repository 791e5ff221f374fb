// Stand-in for the record and selection types of Infragistics' XamDataGrid (Infragistics.Windows.DataPresenter), which is not served.
// A record wraps one data item of the grid's DataSource; a cell is one field of one record.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// A row of the grid.
    /// </summary>
    public abstract class Record : INotifyPropertyChanged
    {
        private bool _isSelected;

        internal Record()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Whether the record is in the grid's SelectedItems.Records.</summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
    }

    /// <summary>
    /// The record of one data item.
    /// </summary>
    public class DataRecord : Record
    {
        internal DataRecord(object dataItem)
        {
            DataItem = dataItem;
            Cells = new CellCollection(this);
        }

        public object DataItem { get; }

        public CellCollection Cells { get; }
    }

    /// <summary>
    /// The cells of a record, one per field.
    /// </summary>
    public class CellCollection
    {
        private readonly DataRecord _record;
        private readonly Dictionary<Field, Cell> _cells = new Dictionary<Field, Cell>();

        internal CellCollection(DataRecord record)
        {
            _record = record;
        }

        public Cell this[Field field]
        {
            get
            {
                Cell cell;
                if (!_cells.TryGetValue(field, out cell))
                {
                    cell = new Cell(_record, field);
                    _cells.Add(field, cell);
                }
                return cell;
            }
        }
    }

    /// <summary>
    /// One field of one record.
    /// </summary>
    public class Cell
    {
        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public DataRecord Record { get; }

        public Field Field { get; }

        /// <summary>The element showing the cell, while there is one.</summary>
        internal CellValuePresenter Presenter { get; set; }
    }

    /// <summary>
    /// The grid's records in the order shown (sorted). Changes are announced as a whole (Reset).
    /// </summary>
    public class RecordCollection : ReadOnlyCollection<Record>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        internal RecordCollection()
            : base(new List<Record>())
        {
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        internal void Reset(IEnumerable<Record> records)
        {
            var list = (List<Record>)Items;
            list.Clear();
            list.AddRange(records);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Holds the grid's records.
    /// </summary>
    public class RecordManager
    {
        internal RecordManager(RecordCollection current)
        {
            Current = current;
        }

        /// <summary>The records shown, in their shown order.</summary>
        public RecordCollection Current { get; }
    }

    /// <summary>
    /// What is selected in the grid.
    /// </summary>
    public class SelectedItemsHolder
    {
        internal SelectedItemsHolder(XamDataGrid owner)
        {
            Records = new SelectedRecordCollection(owner);
        }

        public SelectedRecordCollection Records { get; }
    }

    /// <summary>
    /// The selected records. Adding or removing a record selects or deselects it; a record is held once.
    /// </summary>
    public class SelectedRecordCollection : ObservableCollection<Record>
    {
        private readonly XamDataGrid _owner;

        internal SelectedRecordCollection(XamDataGrid owner)
        {
            _owner = owner;
        }

        /// <summary>Selects the records not yet selected, announcing the change once.</summary>
        public void AddRange(Record[] records)
        {
            CheckReentrancy();
            var added = false;
            foreach (var record in records)
            {
                if (record == null || Items.Contains(record)) continue;
                record.IsSelected = true;
                Items.Add(record);
                added = true;
            }
            if (!added) return;
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _owner.RaiseSelectedItemsChanged();
        }

        protected override void InsertItem(int index, Record item)
        {
            if (item == null || Items.Contains(item)) return;
            item.IsSelected = true;
            base.InsertItem(index, item);
            _owner.RaiseSelectedItemsChanged();
        }

        protected override void SetItem(int index, Record item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Items[index].IsSelected = false;
            base.RemoveItem(index);
            _owner.RaiseSelectedItemsChanged();
        }

        protected override void ClearItems()
        {
            if (Items.Count == 0) return;
            foreach (var record in Items)
            {
                record.IsSelected = false;
            }
            base.ClearItems();
            _owner.RaiseSelectedItemsChanged();
        }
    }
}
