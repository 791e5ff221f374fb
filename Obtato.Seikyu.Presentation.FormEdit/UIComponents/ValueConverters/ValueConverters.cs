/*
 * WPF value converters that turn bound layout-model values into what the form editor shows. They
 * produce formatted dates, numbers, form numbers and page text, margins, Japanese font names, IME
 * modes and a text-box flag. The multi-value converters read their inputs by position, so each
 * MultiBinding must supply its values in the order the converter casts them. The date,
 * plain-string, form-number and number converters share one fallback: when the formatted text
 * comes out empty, the converter parameter is parsed as a LayoutControlType and shown as "<name>",
 * or as nothing for label types. Every ConvertBack throws, so these bindings only work one-way.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Seikyu.PresentationCore.AttachedBehaviours;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters
{
    /// <summary>
    /// Formats a date for display. values[0] is a nullable DateTime, values[1] is a format pattern
    /// read through ToString, and values[2] is an Era; the text itself comes from
    /// FormatHelper.DateFormatToDisplayString.
    /// </summary>
    public class DateFormatToDisplayTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null values[0] passes this check on purpose, because an unset date must reach the
            // placeholder branch below. Malformed input returns an empty string, which clears the
            // target instead of leaving its old text.
            if (values == null || values.Length < 3 || !(values[0] is DateTime?) && values[0] != null || values[1] == null || !(values[2] is Era))
            {
                return string.Empty;
            }
            DateTime? date = (DateTime?)values[0];
            string format = values[1].ToString();
            Era era = (Era)values[2];
            // A missing date skips the formatter and becomes an empty string, so it takes the same
            // placeholder path as a format that yields no text.
            var str = !date.HasValue ? string.Empty : FormatHelper.DateFormatToDisplayString(date.Value, era, format);
            if (string.IsNullOrEmpty(str))
            {
                try
                {
                    // The converter parameter must name a LayoutControlType. If the parameter is
                    // null or not a valid name, ToString or Parse throws and the catch returns
                    // empty text. Label types show nothing, and every other type shows "<display
                    // name>" so an empty field still shows what kind of field it is.
                    var type = EnumHelper.Parse<LayoutControlType>(parameter.ToString());
                    return LayoutControlTypeHelper.IsLabel(type) ? string.Empty : string.Format("<{0}>", LayoutControlTypeHelper.ToDisplayString(type));
                }
                catch
                {
                    return string.Empty;
                }
            }

            return str;
        }
        /// <summary>
        /// Throws, so this converter works only in a one-way MultiBinding.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }

    /// <summary>文字列に対して表示用文字列を取得する。
    /// 文字列が空のとき、所定の文字列とみなし、表示用文字列に変換する</summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class DisplayStringToDisplayTextConverter : IValueConverter
    {
        /// <summary>所定の値から変換を行う
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and "" both take the placeholder path. A string of spaces is not empty and is
            // returned unchanged.
            if (value == null || value.ToString() == string.Empty)
            {
                try
                {
                    var type = EnumHelper.Parse<LayoutControlType>(parameter.ToString());
                    return LayoutControlTypeHelper.IsLabel(type) ? string.Empty : string.Format("<{0}>", LayoutControlTypeHelper.ToDisplayString(type));
                }
                catch
                {
                    return string.Empty;
                }
            }

            // Any non-empty value is passed through as the same object, whether or not it is a
            // string.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Builds a margin from the Thickness given as the converter parameter. Each side set to NaN is
    /// filled with the bound number, and the other sides keep their fixed values.
    /// </summary>
    public class DoubleToMarginConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Without a Thickness parameter there is no template to fill, so the current margin is
            // left unchanged.
            if (!(parameter is Thickness))
            {
                return Binding.DoNothing;
            }

            // Unboxing copies the struct, so the assignments below never change the shared
            // parameter. Each call therefore starts again from the original NaN markers.
            var thickness = (Thickness)parameter;
            var d = 0.0;
            // Parsing through ToString accepts both numeric values and numeric strings.
            // Double.TryParse here uses the current culture, not the culture argument. A value
            // that does not parse leaves the margin unchanged.
            if (!System.Double.TryParse(value.ToString(), out d))
            {
                return Binding.DoNothing;
            }

            // Example: parameter (Left NaN, Top 0, Right NaN, Bottom 0) with value 5 gives Left 5,
            // Top 0, Right 5, Bottom 0.
            if (Double.IsNaN(thickness.Top))
            {
                thickness.Top = d;
            }

            if (Double.IsNaN(thickness.Left))
            {
                thickness.Left = d;
            }

            if (Double.IsNaN(thickness.Right))
            {
                thickness.Right = d;
            }

            if (Double.IsNaN(thickness.Bottom))
            {
                thickness.Bottom = d;
            }
            return thickness;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(FontFamily), typeof(string))]
    public class FontFamilyToDisplayTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a FontFamily, including null, leaves the target unchanged.
            var fontFamily = value as FontFamily;
            if (fontFamily == null)
            {
                return Binding.DoNothing;
            }

            // FamilyNames is keyed by XmlLanguage. The name registered for "ja-jp" is preferred,
            // and when the font has none, the FontFamily's own string form is used instead.
            return fontFamily
                .FamilyNames
                .Where(fn => fn.Key == System.Windows.Markup.XmlLanguage.GetLanguage("ja-jp"))
                .Select(fn => fn.Value)
                .AsEnumerable()
                .FirstOrDefault() ?? fontFamily.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
    
    /// <summary>
    /// Chooses an input mode from the field type: types in the first list get IMEType.Alphabet,
    /// types in the second list get IMEType.Hiragana, and every other type gets IMEType.None.
    /// </summary>
    public class LayoutControlTypeToIMETypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }
            // A boxed value of another type cannot be cast below, so it leaves the target
            // unchanged like null does.
            if (!(value is LayoutControlType))
            {
                return Binding.DoNothing;
            }
            var type = (LayoutControlType)value;
            switch (type)
            {
                case LayoutControlType.InvoiceDetailedNumber:
                case LayoutControlType.InvoiceDetailedDate:
                case LayoutControlType.InvoiceDetailedDepartmentCode:
                case LayoutControlType.InvoiceProductUnitPrice:
                case LayoutControlType.InvoiceProductCost:
                case LayoutControlType.InvoiceProductTax:
                case LayoutControlType.InvoiceTax:
                case LayoutControlType.InvoicePerfectDetailedDate:
                case LayoutControlType.InvoiceDetailedPerfectInvoiceNumber:
                case LayoutControlType.InvoicePerfectHeaderPrice:
                case LayoutControlType.InvoicePerfectHeaderPriceWithTax:
                case LayoutControlType.InvoiceOmission:
                case LayoutControlType.InvoiceNotRequired:
                case LayoutControlType.InvoiceDetailed:
                case LayoutControlType.InvoiceDetailedCount:
                case LayoutControlType.InvoiceDetailedUnitPrice:
                case LayoutControlType.InvoiceProductRequest:
                case LayoutControlType.InvoiceDetailedCost:
                case LayoutControlType.InvoiceDetailedTax:
                case LayoutControlType.ProductNumber:
                case LayoutControlType.MarginTax:
                case LayoutControlType.MarginTaxPreTax:
                case LayoutControlType.PartRequest:
                case LayoutControlType.MultipleInvoice:
                case LayoutControlType.PartInvoiceNumber:
                case LayoutControlType.PartTotalAmount:
                case LayoutControlType.LastInvoiceDetailedNumber:
                case LayoutControlType.LastInvoiceDetailedDate:
                    return IMEType.Alphabet;
                case LayoutControlType.InvoiceHeaderStaffName1:
                case LayoutControlType.LastInvoiceHeaderStaffName1:
                case LayoutControlType.InvoiceHeaderStaffName2:
                case LayoutControlType.LastInvoiceHeaderStaffName2:
                case LayoutControlType.InvoiceHeaderStaffName3:
                case LayoutControlType.LastInvoiceHeaderStaffName3:
                case LayoutControlType.InvoicePostWork1:
                case LayoutControlType.InvoiceWorkDate:
                case LayoutControlType.PostWorkDate:
                case LayoutControlType.InvoiceStaffName:
                case LayoutControlType.InvoiceWorkDocumentName:
                case LayoutControlType.InvoiceCustomerNumber:
                case LayoutControlType.InvoiceCustomerName:
                case LayoutControlType.PartBilledDepartmentCode:
                case LayoutControlType.PartCustomerStaffName:
                case LayoutControlType.InvoiceHeaderDepartmentName:
                case LayoutControlType.ProductName:
                case LayoutControlType.Description:
                case LayoutControlType.InvoiceDetailedDescriptionFirst:
                case LayoutControlType.PartBilledDepartmentName:
                case LayoutControlType.PartDetailedWork:
                case LayoutControlType.LastInvoiceCustomerNumber:
                case LayoutControlType.LastInvoiceCustomerName:
                    return IMEType.Hiragana;
            }
            // Types missing from both lists fall through to here. This includes types that
            // LayoutControlTypeToIsTextBoxConverter treats as text boxes, such as ProductCount and
            // Summary, so a new editable type may need an entry in both switches.
            return IMEType.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true for the listed field types and false for every other LayoutControlType. This
    /// list is kept separately from the IME mapping above.
    /// </summary>
    public class LayoutControlTypeToIsTextBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-LayoutControlType value, including null, leaves the target unchanged rather
            // than returning false.
            if (!(value is LayoutControlType))
            {
                return Binding.DoNothing;
            }
            var type = (LayoutControlType)value;
            switch (type)
            {
                case LayoutControlType.InvoiceHeaderDepartmentName:
                case LayoutControlType.InvoiceHeaderStaffName1:
                case LayoutControlType.InvoiceHeaderStaffName2:
                case LayoutControlType.InvoiceHeaderStaffName3:
                case LayoutControlType.InvoiceDetailedDate:
                case LayoutControlType.InvoiceWorkDate:
                case LayoutControlType.InvoicePostWork1:
                case LayoutControlType.InvoiceDetailedNumber:
                case LayoutControlType.InvoiceDetailedDepartmentCode:
                case LayoutControlType.InvoiceProductUnitPrice:
                case LayoutControlType.InvoiceProductCost:
                case LayoutControlType.InvoiceProductTax:
                case LayoutControlType.InvoiceTax:
                case LayoutControlType.InvoicePerfectDetailedDate:
                case LayoutControlType.InvoiceDetailedPerfectInvoiceNumber:
                case LayoutControlType.InvoicePerfectHeaderPrice:
                case LayoutControlType.InvoicePerfectHeaderPriceWithTax:
                case LayoutControlType.InvoiceOmission:
                case LayoutControlType.InvoiceStaffName:
                case LayoutControlType.InvoiceWorkDocumentName:
                case LayoutControlType.InvoiceCustomerNumber:
                case LayoutControlType.InvoiceCustomerName:
                case LayoutControlType.Summary:
                case LayoutControlType.InvoiceDetailedSummary:
                case LayoutControlType.InvoiceDetailed:
                case LayoutControlType.InvoiceDetailedCount:
                case LayoutControlType.InvoiceDetailedUnitPrice:
                case LayoutControlType.InvoiceProductRequest:
                case LayoutControlType.InvoiceDetailedCost:
                case LayoutControlType.InvoiceDetailedTax:
                case LayoutControlType.ProductNumber:
                case LayoutControlType.ProductName:
                case LayoutControlType.ProductCount:
                case LayoutControlType.ProductUnitPrice:
                case LayoutControlType.ProductCost:
                case LayoutControlType.ProductTax:
                case LayoutControlType.MarginTax:
                case LayoutControlType.MarginTaxPreTax:
                case LayoutControlType.InvoiceDetailedDescriptionFirst:
                case LayoutControlType.Description:
                case LayoutControlType.InvoiceAmount:
                case LayoutControlType.EndingDate:
                case LayoutControlType.InvoiceProductDate:
                case LayoutControlType.PartWorkDate:
                case LayoutControlType.PartDetailedWork:
                case LayoutControlType.PartDetailedDate:
                case LayoutControlType.PartProductDate:
                case LayoutControlType.PartRequest:
                case LayoutControlType.MultipleInvoice:
                case LayoutControlType.PartInvoiceNumber:
                case LayoutControlType.PartTotalAmount:
                case LayoutControlType.PartBilledDepartmentName:
                case LayoutControlType.PartBilledDepartmentCode:
                case LayoutControlType.PartCustomerStaffName:
                    return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a form number. values[0] is the number, and values[1] and values[2] are an optional
    /// prefix and suffix, with null treated as "".
    /// </summary>
    public class FormNoToDisplayTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 3)
            {
                return Binding.DoNothing;
            }
            int intValue = 0;
            // A null values[0] becomes a null string, which int.TryParse rejects. Non-integer text
            // is rejected the same way, and both go to the placeholder text.
            if (!int.TryParse(values[0] == null ? null : values[0].ToString(), out intValue))
            {
                try
                {
                    var type = EnumHelper.Parse<LayoutControlType>(parameter.ToString());
                    return LayoutControlTypeHelper.IsLabel(type) ? string.Empty : string.Format("<{0}>", LayoutControlTypeHelper.ToDisplayString(type));
                }
                catch
                {
                    return string.Empty;
                }
            }

            var strPrefix = values[1] == null ? "" : values[1].ToString();
            var strSuffix = values[2] == null ? "" : values[2].ToString();
            // The number is padded to eight digits but never cut. Example: 42 with "No." and "-"
            // gives "No.00000042-", while 123456789 keeps all nine digits.
            return strPrefix + string.Format("{0:00000000}", intValue) + strSuffix;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }

    /// <summary>
    /// Formats a nullable decimal using, in order, the comma flag, NumberPrefix, NumberSuffix and
    /// NegateFormat taken from values[1] through values[4].
    /// </summary>
    public class NumFormatToDisplayTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null number is allowed so that it can reach the placeholder path. Any other
            // mismatch returns null, which clears the target.
            if (values == null || values.Length < 5
                || (!(values[0] is decimal?) && values[0] != null)
                || (!(values[1] is Boolean))
                || (!(values[2] is NumberPrefix))
                || (!(values[3] is NumberSuffix))
                || (!(values[4] is NegateFormat)))
            {
                return null;
            }
            decimal? number = (decimal?)values[0];
            bool isDecimalCommaDisplayed = (bool)values[1];
            NumberPrefix numberPrefix = (NumberPrefix)values[2];
            NumberSuffix numberSuffix = (NumberSuffix)values[3];
            NegateFormat negateFormat = (NegateFormat)values[4];
            // A parameter that does not parse as a LayoutControlType is ignored here, so the value
            // is formatted without the overflow mask.
            try
            {
                var type = EnumHelper.Parse<LayoutControlType>(parameter.ToString());
                if (type == LayoutControlType.ProductCount || type == LayoutControlType.ProductUnitPrice)
                {
                    // For quantity and unit-price fields, magnitudes of one billion or more are
                    // shown as nine asterisks. Example: 999,999,999 is formatted normally, while
                    // 1,000,000,000 or -1,000,000,000 shows "*********". A null number fails both
                    // comparisons.
                    if ((number >= 1000000000) && number !=null || (number <= -1000000000) && number != null)
                    {
                        return "*********";
                    }
                }
            }
            catch { }
            
            var str = FormatHelper.NumFormatToDisplayString(number, isDecimalCommaDisplayed, numberPrefix, numberSuffix, negateFormat);
            // An empty formatter result, such as for a null number, falls back to the same
            // "<display name>" placeholder used by the other converters.
            if (string.IsNullOrEmpty(str))
            {
                try
                {
                    var type = EnumHelper.Parse<LayoutControlType>(parameter.ToString());
                    return LayoutControlTypeHelper.IsLabel(type) ? string.Empty : string.Format("<{0}>", LayoutControlTypeHelper.ToDisplayString(type));
                }
                catch
                {
                    return string.Empty;
                }
            }

            return str;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }

    /// <summary>
    /// Same five inputs as NumFormatToDisplayTextConverter, plus a TaxCounting in values[5] that
    /// can replace the number with fixed text.
    /// </summary>
    public class NumFormatWithTaxCountingToDisplayTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Fixed Japanese text shown instead of the amount when the tax-counting mode is
        /// DontAlwaysFractionCalculate.
        /// </summary>
        const string ExcludedDetailedString = "請求時に合算";
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 6
                || (!(values[0] is decimal?) && values[0] != null)
                || (!(values[1] is Boolean))
                || (!(values[2] is NumberPrefix))
                || (!(values[3] is NumberSuffix))
                || (!(values[4] is NegateFormat))
                || !(values[5] is TaxCounting))
            {
                return null;
            }
            decimal? number = (decimal?)values[0];
            bool isDecimalCommaDisplayed = (bool)values[1];
            NumberPrefix numberPrefix = (NumberPrefix)values[2];
            NumberSuffix numberSuffix = (NumberSuffix)values[3];
            NegateFormat negateFormat = (NegateFormat)values[4];
            TaxCounting taxCounting = (TaxCounting)values[5];
            // This check comes before formatting, so in this mode the number, even a null one, is
            // never shown.
            if (taxCounting == TaxCounting.DontAlwaysFractionCalculate)
            {
                return ExcludedDetailedString;
            }

            // This converter has no placeholder fallback, so whatever FormatHelper returns, even
            // an empty string, is shown as is.
            return FormatHelper.NumFormatToDisplayString(number, isDecimalCommaDisplayed, numberPrefix, numberSuffix, negateFormat);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }

    /// <summary>
    /// Builds page text from the current page in values[0], the page count in values[1] and the
    /// NumberOfPagesFormat in values[2].
    /// </summary>
    public class PageFormatToDisplayTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int currentPage = 0;
            int pageCount = 0;
            // Both page values are parsed through ToString, so ints and numeric strings are
            // accepted. A null or non-integer value fails the check.
            if (values == null || values.Length < 3 || values[0] == null || !int.TryParse(values[0].ToString(), out currentPage)
                || values[1] == null || !int.TryParse(values[1].ToString(), out pageCount)
                || !(values[2] is NumberOfPagesFormat))
            {
                // Unlike the text converters above, bad input here leaves the old page text in
                // place instead of clearing it.
                return Binding.DoNothing;
            }
            var numberOfPagesFormat = (NumberOfPagesFormat)values[2];
            return FormatHelper.PageFormatToDisplayString(currentPage, pageCount, numberOfPagesFormat);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }
}
