// Stand-in for the elements of Infragistics' XamDataGrid that show records, cells and labels
// (Infragistics.Windows.DataPresenter), which is not served. Plain WPF borders holding a TextBlock
// (or a TextBox while a cell is edited), bound to the data item's property.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// An element that shows something of a field: its label or one of its cells. It takes the field's
    /// width and visibility.
    /// </summary>
    public abstract class DataItemPresenter : Border
    {
        internal DataItemPresenter(Field field)
        {
            Field = field;
            BorderBrush = SystemColors.ControlLightBrush;
            BorderThickness = new Thickness(0, 0, 1, 1);
            Padding = new Thickness(3, 1, 3, 1);
            SetBinding(VisibilityProperty, new Binding("Visibility") { Source = field });
            SetBinding(WidthProperty, new Binding("CellWidthResolved") { Source = field });
        }

        public Field Field { get; }

        /// <summary>The width the content would take without the field's width.</summary>
        internal double MeasureNaturalWidth()
        {
            if (Child == null) return 0;
            Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return Child.DesiredSize.Width + Padding.Left + Padding.Right + BorderThickness.Left + BorderThickness.Right;
        }
    }

    /// <summary>
    /// The label of a field in the grid's header; clicking it sorts by the field.
    /// </summary>
    public class LabelPresenter : DataItemPresenter
    {
        internal LabelPresenter(Field field)
            : base(field)
        {
            Background = SystemColors.ControlBrush;
            var text = new TextBlock { FontWeight = FontWeights.SemiBold };
            text.SetBinding(TextBlock.TextProperty, new Binding("Label") { Source = field });
            Child = text;
        }
    }

    /// <summary>
    /// One cell: the value of the field's property of the record's data item.
    /// </summary>
    public class CellValuePresenter : DataItemPresenter
    {
        private object _originalValue;

        internal CellValuePresenter(XamDataGrid grid, DataRecord record, Field field)
            : base(field)
        {
            Record = record;
            Cell = record.Cells[field];
            Cell.Presenter = this;
            if (grid.IsCellInEditMode(Cell))
            {
                ShowEditor();
            }
            else
            {
                ShowValue();
            }
        }

        public DataRecord Record { get; }

        internal Cell Cell { get; }

        /// <summary>Replaces the shown value by a TextBox that writes to the data item as it is typed in.</summary>
        internal void ShowEditor()
        {
            _originalValue = XamDataGrid.GetPathValue(Record.DataItem, Field.ValuePath);
            var box = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            if (Record.DataItem != null)
            {
                box.SetBinding(TextBox.TextProperty, new Binding(Field.ValuePath)
                {
                    Source = Record.DataItem,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
            }
            box.Loaded += (s, e) =>
            {
                box.Focus();
                box.SelectAll();
            };
            Child = box;
        }

        /// <summary>Writes back the value the data item had when editing started.</summary>
        internal void RestoreValue()
        {
            object owner;
            var property = XamDataGrid.FindPathProperty(Record.DataItem, Field.ValuePath, out owner);
            if (property != null && !property.IsReadOnly)
            {
                property.SetValue(owner, _originalValue);
            }
        }

        internal void ShowValue()
        {
            var text = new TextBlock();
            if (Record.DataItem != null)
            {
                text.SetBinding(TextBlock.TextProperty, new Binding(Field.ValuePath) { Source = Record.DataItem, Mode = BindingMode.OneWay });
            }
            Child = text;
        }

        internal void Detach()
        {
            if (Cell.Presenter == this) Cell.Presenter = null;
        }
    }

    /// <summary>
    /// The row of one record: its cells side by side, highlighted while the record is selected.
    /// </summary>
    public class DataRecordCellArea : Border
    {
        private readonly List<CellValuePresenter> _cells = new List<CellValuePresenter>();

        public DataRecord Record { get; private set; }

        internal void Attach(XamDataGrid grid, DataRecord record, FieldLayout layout)
        {
            Detach();
            Record = record;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            if (layout != null)
            {
                foreach (var field in layout.Fields)
                {
                    var cell = new CellValuePresenter(grid, record, field);
                    _cells.Add(cell);
                    panel.Children.Add(cell);
                }
            }
            Child = panel;
            record.PropertyChanged += OnRecordPropertyChanged;
            ShowSelection();
        }

        internal void Detach()
        {
            foreach (var cell in _cells)
            {
                cell.Detach();
            }
            _cells.Clear();
            if (Record != null) Record.PropertyChanged -= OnRecordPropertyChanged;
            Record = null;
            Child = null;
        }

        private void OnRecordPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected") ShowSelection();
        }

        private void ShowSelection()
        {
            var selected = Record != null && Record.IsSelected;
            Background = selected ? SystemColors.HighlightBrush : Brushes.Transparent;
            if (selected)
            {
                TextElement.SetForeground(this, SystemColors.HighlightTextBrush);
            }
            else
            {
                ClearValue(TextElement.ForegroundProperty);
            }
        }
    }
}
