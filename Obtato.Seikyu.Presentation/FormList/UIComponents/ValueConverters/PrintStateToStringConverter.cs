/*
 * One-way converter that unboxes a PrintState and returns the label from
 * PrintStateHelper.ToDisplayString; null gives null and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.FormList.UIComponents.ValueConverters
{
    public class PrintStateToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value of any other type throws on this cast.
            Model.PrintState printState = (Model.PrintState)value;

            return PrintStateHelper.ToDisplayString(printState);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
