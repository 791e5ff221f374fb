using System.Windows;
using Infragistics.Windows.DataPresenter;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// XamDataGrid の選択行の集まりをビューモデルに渡す。
    /// <code>b:GridSelection.SelectedRecords="{Binding SelectedRecords, Mode=OneWayToSource}"</code>
    /// </summary>
    public static class GridSelection
    {
        public static readonly DependencyProperty SelectedRecordsProperty =
            DependencyProperty.RegisterAttached("SelectedRecords", typeof(SelectedRecordCollection), typeof(GridSelection), new PropertyMetadata(null));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridSelection), new PropertyMetadata(false, OnIsEnabledChanged));

        public static SelectedRecordCollection GetSelectedRecords(DependencyObject obj)
        {
            return (SelectedRecordCollection)obj.GetValue(SelectedRecordsProperty);
        }

        public static void SetSelectedRecords(DependencyObject obj, SelectedRecordCollection value)
        {
            obj.SetValue(SelectedRecordsProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>true にすると、表示されたときに選択行の集まりを SelectedRecords に入れる</summary>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as XamDataGrid;
            if (grid == null || !(bool)e.NewValue)
            {
                return;
            }
            grid.Loaded += (s, args) => grid.SetCurrentValue(SelectedRecordsProperty, grid.SelectedItems.Records);
        }
    }
}
