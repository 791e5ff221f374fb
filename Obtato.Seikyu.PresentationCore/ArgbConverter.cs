/*
 * Combines four bound channel values into a solid colour brush for a multi-binding; conversion
 * runs one way only.
 */
using System;

using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Obtato.Seikyu.PresentationCore.Controls
{
    public class ArgbConverter : IMultiValueConverter
    {
        /// <summary>
        /// Values are read in the order A, R, G, B and each goes through Convert.ToByte, so bound
        /// values must lie in 0–255; for example 255, 0, 128, 0 gives an opaque green brush.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var a = System.Convert.ToByte(values[0]);
            var r = System.Convert.ToByte(values[1]);
            var g = System.Convert.ToByte(values[2]);
            var b = System.Convert.ToByte(values[3]);
            return new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
