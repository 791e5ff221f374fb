// Stand-in for DataPresenterCommands of Infragistics' XamDataGrid (Infragistics.Windows.DataPresenter), which is not served.
// Routed commands the grid handles itself: Execute(null, grid).
using System.Windows.Input;

namespace Infragistics.Windows.DataPresenter
{
    public static class DataPresenterCommands
    {
        /// <summary>Puts the active cell into edit mode.</summary>
        public static readonly RoutedCommand StartEditMode = new RoutedCommand("StartEditMode", typeof(DataPresenterCommands));

        /// <summary>Ends the edit mode, keeping what was typed.</summary>
        public static readonly RoutedCommand EndEditModeAndCommitRecord = new RoutedCommand("EndEditModeAndCommitRecord", typeof(DataPresenterCommands));

        /// <summary>Moves the active cell (and the selection) to the record above.</summary>
        public static readonly RoutedCommand CellAbove = new RoutedCommand("CellAbove", typeof(DataPresenterCommands));

        /// <summary>Moves the active cell (and the selection) to the record below.</summary>
        public static readonly RoutedCommand CellBelow = new RoutedCommand("CellBelow", typeof(DataPresenterCommands));

        /// <summary>Deselects every record.</summary>
        public static readonly RoutedCommand ClearAllSelected = new RoutedCommand("ClearAllSelected", typeof(DataPresenterCommands));
    }
}
