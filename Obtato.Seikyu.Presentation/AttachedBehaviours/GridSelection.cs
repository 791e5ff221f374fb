/*
 * Connects an Infragistics XamDataGrid to view-model values through attached properties. When
 * IsEnabled is true, the grid's SelectedItems.Records is handed out through SelectedRecords each
 * time the grid loads. The request properties work as one-shot triggers: each callback acts when
 * its value becomes true or non-null, then resets it with SetCurrentValue, which keeps the
 * binding. Setting a request to its reset value does nothing.
 */
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Obtato.Seikyu.PresentationCore.Controls;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// XamDataGrid の選択行の集まりをビューモデルに渡す。
    /// <code>b:GridSelection.SelectedRecords="{Binding SelectedRecords, Mode=OneWayToSource}"</code>
    /// ビューモデルからの一回ごとの要求 (選択の解除、並べ直し、行の表示、フォーカス) もグリッドに伝える。
    /// <code>b:GridSelection.ClearRequest="{Binding IsSelectedRecordClear}" b:GridSelection.ResortRequest="{Binding IsReSort}"
    /// b:GridSelection.ScrollTarget="{Binding ScrollTarget}" b:GridSelection.FocusRequest="{Binding IsGridFocus}"</code>
    /// 要求を果たすと値を戻す (バインドは残る) ので、同じ値の次の要求も届く。
    /// </summary>
    public static class GridSelection
    {
        /// <summary>
        /// Written with SetCurrentValue from the Loaded handler, so a OneWayToSource binding passes
        /// the record collection to the view model.
        /// </summary>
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
            // The value is written on each Loaded event. A grid that is already loaded when
            // IsEnabled becomes true gets no value until it loads again.
            grid.Loaded += (s, args) => grid.SetCurrentValue(SelectedRecordsProperty, grid.SelectedItems.Records);
        }
    

        public static readonly DependencyProperty ClearRequestProperty =
            DependencyProperty.RegisterAttached("ClearRequest", typeof(bool), typeof(GridSelection), new PropertyMetadata(false, OnClearRequestChanged));

        public static readonly DependencyProperty ResortRequestProperty =
            DependencyProperty.RegisterAttached("ResortRequest", typeof(bool), typeof(GridSelection), new PropertyMetadata(false, OnResortRequestChanged));

        public static readonly DependencyProperty ScrollTargetProperty =
            DependencyProperty.RegisterAttached("ScrollTarget", typeof(object), typeof(GridSelection), new PropertyMetadata(null, OnScrollTargetChanged));

        public static readonly DependencyProperty FocusRequestProperty =
            DependencyProperty.RegisterAttached("FocusRequest", typeof(bool), typeof(GridSelection), new PropertyMetadata(false, OnFocusRequestChanged));

        public static bool GetClearRequest(DependencyObject obj)
        {
            return (bool)obj.GetValue(ClearRequestProperty);
        }

        /// <summary>true になると選択を解除する</summary>
        public static void SetClearRequest(DependencyObject obj, bool value)
        {
            obj.SetValue(ClearRequestProperty, value);
        }

        public static bool GetResortRequest(DependencyObject obj)
        {
            return (bool)obj.GetValue(ResortRequestProperty);
        }

        /// <summary>true になると今の並び順で並べ直す (追加・変更した行を並びの位置へ)</summary>
        public static void SetResortRequest(DependencyObject obj, bool value)
        {
            obj.SetValue(ResortRequestProperty, value);
        }

        public static object GetScrollTarget(DependencyObject obj)
        {
            return obj.GetValue(ScrollTargetProperty);
        }

        /// <summary>その項目の行だけを選び、見える所までスクロールする</summary>
        public static void SetScrollTarget(DependencyObject obj, object value)
        {
            obj.SetValue(ScrollTargetProperty, value);
        }

        public static bool GetFocusRequest(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusRequestProperty);
        }

        /// <summary>true になるとグリッドにフォーカスを移す</summary>
        public static void SetFocusRequest(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusRequestProperty, value);
        }

        private static void OnClearRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as XamDataGrid;
            if (grid == null || !(bool)e.NewValue)
            {
                return;
            }
            // Only the selected records are cleared. The flag is then reset, so the next true
            // triggers again.
            grid.SelectedItems.Records.Clear();
            grid.SetCurrentValue(ClearRequestProperty, false);
        }

        private static void OnResortRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-sorting needs the grid type cast to here, which exposes SortCommand. On any other
            // grid the request is ignored and the flag stays true, so a later true raises no
            // change.
            var grid = d as ElvevioDataGrid;
            if (grid == null || !(bool)e.NewValue)
            {
                return;
            }
            // SortCommand runs with a null parameter.
            grid.SortCommand.Execute(null);
            grid.SetCurrentValue(ResortRequestProperty, false);
        }

        private static void OnScrollTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as XamDataGrid;
            if (grid == null || e.NewValue == null)
            {
                return;
            }
            // Searches only the DataRecords in grid.Records and compares each DataItem with the
            // target by reference. A target that is equal but not the same instance is not found.
            var record = grid.Records.OfType<DataRecord>().FirstOrDefault(x => x.DataItem == e.NewValue);
            if (record != null)
            {
                // The selection is replaced by this single record before the row is scrolled into
                // view.
                grid.SelectedItems.Records.Clear();
                grid.SelectedItems.Records.Add(record);
                var container = grid.ItemContainerGenerator.ContainerFromItem(record) as FrameworkElement;
                // When no FrameworkElement container is returned, the record stays selected but is
                // not scrolled into view.
                if (container != null)
                {
                    container.BringIntoView();
                }
            }
            // The reset runs even when no record matched, so an unmatched target is dropped.
            grid.SetCurrentValue(ScrollTargetProperty, null);
        }

        private static void OnFocusRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as XamDataGrid;
            if (grid == null || !(bool)e.NewValue)
            {
                return;
            }
            // The result of Focus is ignored, and the flag is reset whether or not focus moved.
            grid.Focus();
            grid.SetCurrentValue(FocusRequestProperty, false);
        }
    }
}
