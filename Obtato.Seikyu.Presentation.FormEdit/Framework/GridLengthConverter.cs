/*
 * Lets a bound double drive a Grid column width or row height in pixels, and converts the pixel
 * value back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obtato.Seikyu.Presentation.FormEdit.Framework
{
    /// <summary>
    /// 幅・高さ（ピクセル値の double）と Grid の列幅・行高さ（GridLength）を相互に変換します。
    /// </summary>
    [ValueConversion(typeof(double), typeof(GridLength))]
    public class GridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is cast directly, so it must be a boxed double. For example, 120.0 becomes
            // a 120-pixel GridLength.
            return new GridLength((double)value, GridUnitType.Pixel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Value is returned, so a star length of 2* comes back as 2.
            return ((GridLength)value).Value;
        }
    }
}
