/*
 * Formats a possibly null amount by its tax-counting mode, keeping the amount's own decimal places
 * and a leading minus sign.
 */
using System;
using System.Globalization;
using System.Text;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.FormList.UIComponents.ValueConverters
{
    public class TaxWithTaxCountingToStringConverter : System.Windows.Data.IMultiValueConverter
    {
        private const string ExcludedDetailedString = "請求時に合算";

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value[0] must be a decimal or null and value[1] a TaxCounting; anything else, or
            // fewer than two values, yields null.
            if (value == null || value.Length < 2 || ((!(value[0] is Decimal?)) && value[0] != null) || !(value[1] is TaxCounting))
            {
                return null;
            }
            var moneyNullable = value[0] as Decimal?;

            TaxCounting taxCounting = (TaxCounting)value[1];
            // In this mode the fixed label is shown whatever the amount, even a null one.
            if (taxCounting == TaxCounting.DontAlwaysFractionCalculate)
            {
                return ExcludedDetailedString;
            }
            if (!moneyNullable.HasValue)
            {
                return string.Empty;
            }
            var outputStringBuilder = new StringBuilder();
            //マイナス処理
            if (moneyNullable.Value < 0)
            {
                outputStringBuilder.Append("-");
            }

            //ABS値
            outputStringBuilder.Append(FormatComma(Math.Abs(moneyNullable.Value)));

            return outputStringBuilder.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Joins the grouped integer part with the fraction as d.ToString() prints it, so trailing
        /// zeros survive: 1234.50m gives "1,234" plus ".50", and Convert turns -1234.50m into
        /// "-1,234.50". Both use the current culture.
        /// </summary>
        private static string FormatComma(decimal d)
        {
            string numeric = string.Format("{0:#,0.####}", Math.Truncate(Math.Abs(d)));

            if (numeric.IndexOf(".") >= 0)
                numeric = numeric.Substring(0, numeric.IndexOf("."));

            //末尾が「.」のとき、消えてしまうので対処
            string decimalPart = string.Empty;
            string strD = d.ToString();
            int pointIndex = strD.IndexOf('.');
            if (pointIndex != -1)
                decimalPart = strD.Substring(pointIndex);

            return numeric + decimalPart;
        }
    }
}
