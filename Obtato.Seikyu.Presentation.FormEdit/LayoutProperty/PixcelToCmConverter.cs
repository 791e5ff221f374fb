/*
 * Shows a double length as centimetre text rounded to two decimals and parses edited text back
 * into a length for the binding; any source value that is not a double shows as empty text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Conversion;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutProperty
{
    /// <summary>
    /// レイアウトプロパティの長さ (1/96 インチ単位) を cm の文字列で表示し、入力された cm を長さに戻す。
    /// 空や数値でない入力は null (値なし) として返す。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    [ValueConversion(typeof(double?), typeof(string))]
    public class PixcelToCmConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double))
            {
                return string.Empty;
            }
            // "0.##" drops trailing zeros after rounding, so a cm result of 2.5 shows as "2.5" and
            // 3.0 as "3"; the binding's culture picks the decimal separator.
            return Math.Round(DoubleHelper.PixcelToCm((double)value), 2).ToString("0.##", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double cm;
            // A non-string value becomes null through the as cast and fails the parse, so it is
            // returned as null just like empty or non-numeric text.
            if (!double.TryParse(value as string, NumberStyles.Float, culture, out cm))
            {
                return null;
            }
            return cm.CmToPixcel();
        }
    }
}
