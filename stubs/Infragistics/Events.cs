// Stand-in for the event arguments of Infragistics' XamDataGrid (Infragistics.Windows.DataPresenter.Events), which is not served.
// Only the members the program reads or sets.
using System;

namespace Infragistics.Windows.DataPresenter.Events
{
    /// <summary>
    /// Arguments of the events about a cell's edit mode.
    /// </summary>
    public class EditModeEventArgs : EventArgs
    {
        public EditModeEventArgs(Cell cell)
        {
            Cell = cell;
        }

        /// <summary>The cell whose edit mode starts or ends.</summary>
        public Cell Cell { get; }
    }

    /// <summary>
    /// Raised before a cell enters edit mode; Cancel keeps it out.
    /// </summary>
    public class EditModeStartingEventArgs : EditModeEventArgs
    {
        public EditModeStartingEventArgs(Cell cell)
            : base(cell)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised before a cell leaves edit mode, after the editor has written its value to the data item.
    /// Cancel keeps the cell in edit mode, unless Force is set.
    /// </summary>
    public class EditModeEndingEventArgs : EditModeEventArgs
    {
        public EditModeEndingEventArgs(Cell cell, bool force)
            : base(cell)
        {
            Force = force;
        }

        public bool Cancel { get; set; }

        /// <summary>True when the edit mode ends whatever the handlers say (the records are replaced, for example).</summary>
        public bool Force { get; }
    }

    /// <summary>
    /// Raised after a cell has left edit mode.
    /// </summary>
    public class EditModeEndedEventArgs : EditModeEventArgs
    {
        public EditModeEndedEventArgs(Cell cell)
            : base(cell)
        {
        }
    }

    /// <summary>
    /// Raised once a field layout has its fields, before its records are shown.
    /// </summary>
    public class FieldLayoutInitializedEventArgs : EventArgs
    {
        public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout)
        {
            FieldLayout = fieldLayout;
        }

        public FieldLayout FieldLayout { get; }
    }

    /// <summary>
    /// Raised after the selected records have changed.
    /// </summary>
    public class SelectedItemsChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when a field label is clicked, before the records are sorted by that field.
    /// </summary>
    public class SortingEventArgs : EventArgs
    {
        public SortingEventArgs(Field field, FieldSortDescription sortDescription)
        {
            Field = field;
            SortDescription = sortDescription;
        }

        public Field Field { get; }

        /// <summary>The sort the grid is about to apply: ascending, or the opposite of the current direction when the field is already the first sort key.</summary>
        public FieldSortDescription SortDescription { get; }
    }

    /// <summary>
    /// Raised after the records have been sorted by a clicked field label.
    /// </summary>
    public class SortedEventArgs : EventArgs
    {
        public SortedEventArgs(Field field)
        {
            Field = field;
        }

        public Field Field { get; }
    }
}
