/*
 * Maps an enum property to a bool such as a radio button's IsChecked by comparing it with the
 * converter parameter; with parameter Range, value Range gives true and value All gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 列挙値がパラメータと等しいかを bool にする。true に戻されたときはパラメータの値にする。
    /// </summary>
    internal sealed class EnumMatchConverter : IValueConverter
    {
        public static readonly EnumMatchConverter Instance = new EnumMatchConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false coming back returns Binding.DoNothing, so unchecking one radio button leaves
            // the source as the newly checked button set it.
            return value is bool && (bool)value ? parameter : Binding.DoNothing;
        }
    }
}
