/*
 * One-way converter that unboxes a PaidState and returns the label from
 * PaidStateHelper.ToDisplayString; null gives null and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.FormList.UIComponents.ValueConverters
{
    public class PaidStateToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value of any other type throws on this cast.
            Model.PaidState paidState = (Model.PaidState)value;

            return PaidStateHelper.ToDisplayString(paidState);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
