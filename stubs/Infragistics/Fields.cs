// Stand-in for the field layout types of Infragistics' XamDataGrid (Infragistics.Windows.DataPresenter), which is not served.
// A field is one column: a property of the data items, shown with a label and a width. Usable from XAML
// (<igDP:FieldLayout><igDP:Field Name="Code" Label="コード" Width="80"/></igDP:FieldLayout>). An UnboundField shows
// the value at its BindingPath (for example a property of a property) under its own Name.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// The fields (columns) of the grid's records and the order they are sorted in.
    /// </summary>
    [ContentProperty("Fields")]
    public class FieldLayout
    {
        public FieldLayout()
        {
            Fields = new FieldCollection(this);
            SortedFields = new FieldSortDescriptionCollection(this);
        }

        public FieldCollection Fields { get; }

        /// <summary>The sort keys, first key first. The grid re-sorts its records whenever this changes.</summary>
        public FieldSortDescriptionCollection SortedFields { get; }

        internal XamDataGrid Owner { get; set; }

        internal bool IsInitialized { get; set; }
    }

    public class FieldLayoutCollection : ObservableCollection<FieldLayout>
    {
        private readonly XamDataGrid _owner;

        internal FieldLayoutCollection(XamDataGrid owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, FieldLayout item)
        {
            item.Owner = _owner;
            base.InsertItem(index, item);
            _owner.OnFieldLayoutsChanged();
        }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        private readonly FieldLayout _layout;

        internal FieldCollection(FieldLayout layout)
        {
            _layout = layout;
        }

        protected override void InsertItem(int index, Field item)
        {
            item.Owner = _layout;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// One column of the grid: the data item property Name, shown under Label.
    /// </summary>
    public class Field : INotifyPropertyChanged
    {
        /// <summary>Width of a column that has neither a Width nor an auto-sized width.</summary>
        internal const double DefaultWidth = 100;

        private object _label;
        private Visibility _visibility = Visibility.Visible;
        private FieldLength? _width;
        private double _cellWidth = DefaultWidth;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The name of the data items' property this field shows.</summary>
        public string Name { get; set; }

        /// <summary>The path, from the data item, of the value the field shows: its Name (an UnboundField's BindingPath).</summary>
        internal virtual string ValuePath
        {
            get { return Name; }
        }

        /// <summary>The header text; the Name when not set.</summary>
        public object Label
        {
            get { return _label ?? Name; }
            set { _label = value; OnPropertyChanged("Label"); }
        }

        public FieldSettings Settings { get; set; }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>The set width; null (or Auto) when the column takes its auto-sized width.</summary>
        public FieldLength? Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
                if (value.HasValue && value.Value.UnitType == FieldLengthUnitType.Pixel)
                {
                    SetCellWidth(value.Value.Value);
                }
            }
        }

        /// <summary>The width the column's cells and label take: the set Width, else the last auto-sized width.</summary>
        public double CellWidthResolved
        {
            get { return _cellWidth; }
        }

        /// <summary>The natural width of the label, as measured by the last PerformAutoSize (0 before).</summary>
        public double LabelWidthResolved { get; private set; }

        /// <summary>The position of the field in its layout.</summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.Fields.IndexOf(this); }
        }

        /// <summary>True for the layout's first field, which identifies the record.</summary>
        public bool IsPrimary
        {
            get { return Index == 0; }
        }

        /// <summary>Whether the field's cells can be edited: the field's setting, else the grid's, else true.</summary>
        public bool AllowEditResolved
        {
            get
            {
                if (Settings != null && Settings.AllowEdit.HasValue) return Settings.AllowEdit.Value;
                var grid = Owner == null ? null : Owner.Owner;
                if (grid != null && grid.FieldSettings != null && grid.FieldSettings.AllowEdit.HasValue) return grid.FieldSettings.AllowEdit.Value;
                return true;
            }
        }

        internal FieldLayout Owner { get; set; }

        /// <summary>
        /// Sizes the column to its content: the label, the shown cells, or both. The set Width is dropped,
        /// and CellWidthResolved becomes the measured width.
        /// </summary>
        public void PerformAutoSize(FieldAutoSizeOptions options, FieldAutoSizeScope scope)
        {
            var grid = Owner == null ? null : Owner.Owner;
            if (grid == null) return;

            double labelWidth, cellsWidth;
            grid.MeasureField(this, out labelWidth, out cellsWidth);
            double width = 0;
            if ((options & FieldAutoSizeOptions.Label) != 0)
            {
                LabelWidthResolved = labelWidth;
                width = labelWidth;
            }
            if ((options & FieldAutoSizeOptions.DataCells) != 0)
            {
                width = Math.Max(width, cellsWidth);
            }
            // Nothing shown yet: the column keeps its width.
            if (width <= 0) return;

            _width = null;
            OnPropertyChanged("Width");
            SetCellWidth(width);
        }

        private void SetCellWidth(double width)
        {
            if (_cellWidth == width) return;
            _cellWidth = width;
            OnPropertyChanged("CellWidthResolved");
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A field that is not a property of the data items by its Name: it shows the value at BindingPath
    /// (<igDP:UnboundField Name="FormType" BindingPath="Item.ListFormType" Label="種別"/>).
    /// </summary>
    public class UnboundField : Field
    {
        public PropertyPath BindingPath { get; set; }

        internal override string ValuePath
        {
            get { return BindingPath == null ? Name : BindingPath.Path; }
        }
    }

    /// <summary>
    /// Settings of a field, or of all fields when set on the grid.
    /// </summary>
    public class FieldSettings
    {
        /// <summary>Whether cells can be edited; null leaves it to the grid (editable by default).</summary>
        public bool? AllowEdit { get; set; }
    }

    public enum FieldLengthUnitType
    {
        /// <summary>The column takes its auto-sized width.</summary>
        Auto,
        Pixel,
    }

    /// <summary>
    /// A field's width: a number of pixels, or Auto.
    /// </summary>
    [TypeConverter(typeof(FieldLengthConverter))]
    public struct FieldLength
    {
        public FieldLength(double value)
            : this(value, FieldLengthUnitType.Pixel)
        {
        }

        public FieldLength(double value, FieldLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }

        public FieldLengthUnitType UnitType { get; }
    }

    /// <summary>
    /// Reads a FieldLength from XAML: "Auto" or a number of pixels.
    /// </summary>
    public class FieldLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null) return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
            {
                return new FieldLength(0, FieldLengthUnitType.Auto);
            }
            return new FieldLength(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    [Flags]
    public enum FieldAutoSizeOptions
    {
        None = 0,
        Label = 1,
        DataCells = 2,
        All = Label | DataCells,
    }

    public enum FieldAutoSizeScope
    {
        /// <summary>The cells the grid shows.</summary>
        Default,
    }

    /// <summary>
    /// One sort key: a field (or the name of a data item property) and a direction.
    /// </summary>
    public class FieldSortDescription
    {
        private string _fieldName;

        public Field Field { get; set; }

        /// <summary>The property sorted by; the Field's name when not set.</summary>
        public string FieldName
        {
            get { return _fieldName ?? (Field == null ? null : Field.Name); }
            set { _fieldName = value; }
        }

        public ListSortDirection Direction { get; set; }
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
        private readonly FieldLayout _layout;

        internal FieldSortDescriptionCollection(FieldLayout layout)
        {
            _layout = layout;
        }

        protected override void InsertItem(int index, FieldSortDescription item)
        {
            // A key given by name only is tied to the layout's field of that name, if there is one.
            if (item.Field == null && item.FieldName != null)
            {
                foreach (var field in _layout.Fields)
                {
                    if (field.Name == item.FieldName)
                    {
                        item.Field = field;
                        break;
                    }
                }
            }
            base.InsertItem(index, item);
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (_layout.Owner != null) _layout.Owner.ApplySort();
        }
    }
}
