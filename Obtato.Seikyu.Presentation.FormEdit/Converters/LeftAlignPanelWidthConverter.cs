/*
 * Converts a collection of layout controls into one width: the sum of the Width of its
 * InputFormItemViewModel items. Items of other types add nothing to the total.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Converters
{
    public class LeftAlignPanelWidthConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not this exact collection type leaves the target unchanged.
            if (!(value is ObservableCollection<LayoutControlViewModel>)) return Binding.DoNothing;

            var items = value as ObservableCollection<LayoutControlViewModel>;
            // An empty collection returns DoNothing rather than 0, so the target keeps its
            // previous width.
            if (items.Count == 0) return Binding.DoNothing;

            double width = 0;

            foreach(var item in items)
            {
                // Example: input items of widths 100 and 80 plus one other control give 180.
                if (item is InputFormItemViewModel)
                {
                    width += (item as InputFormItemViewModel).Width;
                }
            }

            return width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
