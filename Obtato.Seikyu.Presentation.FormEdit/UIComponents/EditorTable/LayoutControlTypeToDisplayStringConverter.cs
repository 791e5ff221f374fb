/*
 * Turns a LayoutControlType value into the name shown on screen, using
 * LayoutControlTypeHelper.ToDisplayString, for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.BizLogic.Media
{
    /// <summary>
    /// コントロールの種類を画面に出す名前 (LayoutControlTypeHelper.ToDisplayString) にする
    /// </summary>
    public class LayoutControlTypeToDisplayStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or any other type gives an empty string instead of an exception.
            if (!(value is LayoutControlType))
            {
                return string.Empty;
            }
            return LayoutControlTypeHelper.ToDisplayString((LayoutControlType)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display names are never turned back into values, so the binding must be one-way.
            throw new NotSupportedException();
        }
    }
}
