/*
 * Hides XamDataGrid columns by name. Whenever the bound name list changes, each field of the first
 * field layout is collapsed if its name is in the list and made visible otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// XamDataGrid の列 (先頭のレイアウトのフィールド) のうち、ビューモデルが名前で挙げたものを隠す。
    /// <code>b:GridFields.HiddenFieldNames="{Binding Parent.InvisibleFields}"</code>
    /// </summary>
    public static class GridFields
    {
        public static readonly DependencyProperty HiddenFieldNamesProperty =
            DependencyProperty.RegisterAttached("HiddenFieldNames", typeof(IEnumerable<string>), typeof(GridFields), new PropertyMetadata(null, OnHiddenFieldNamesChanged));

        public static IEnumerable<string> GetHiddenFieldNames(DependencyObject obj)
        {
            return (IEnumerable<string>)obj.GetValue(HiddenFieldNamesProperty);
        }

        /// <summary>隠すフィールドの名前 (挙げられていないフィールドは表示する)</summary>
        public static void SetHiddenFieldNames(DependencyObject obj, IEnumerable<string> value)
        {
            obj.SetValue(HiddenFieldNamesProperty, value);
        }

        private static void OnHiddenFieldNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as XamDataGrid;
            // When the value changes before any field layout exists, nothing is applied, and this
            // callback runs again only on the next change of the value.
            if (grid == null || grid.FieldLayouts.Count == 0)
            {
                return;
            }
            // A null list shows every field. Names are matched exactly and case-sensitively: with
            // the list [Amount], a field named amount stays visible.
            var names = e.NewValue == null ? new List<string>() : ((IEnumerable<string>)e.NewValue).ToList();
            foreach (var field in grid.FieldLayouts[0].Fields)
            {
                field.Visibility = names.Contains(field.Name) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
