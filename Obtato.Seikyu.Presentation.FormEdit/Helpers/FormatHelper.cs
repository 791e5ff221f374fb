/*
 * Turns strings, amounts, dates and page numbers into the text shown in form controls. Amounts get
 * a negative marker, a yen prefix or suffix and thousands separators as the options ask. Dates can
 * be written in Japanese era notation. Page numbers combine the current page and the total.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class FormatHelper
    {
        public static string StringFormatToDisplayString(string data, string prefix, string suffix)
        {
            // Null or empty data gives an empty string, so the prefix and suffix appear only
            // around real content.
            if (string.IsNullOrEmpty(data)) { return string.Empty; }
            return prefix + data + suffix;
        }

        public static string NumFormatToDisplayString(decimal? data, bool isDisplayComma = true, NumberPrefix numberPrefix = NumberPrefix.None, NumberSuffix numberSuffix = NumberSuffix.None, NegateFormat numberNegate = NegateFormat.Minus)
        {
            if (data == null) { return string.Empty; }

            var ret = new StringBuilder();
            // The sign is written on its own and the magnitude comes from Math.Abs. For example,
            // -1234.5 with Bracket, a Yen suffix and commas traces to "(" + "1,234.5" + "円" + ")".
            if (data < 0)
            {
                // A negate format other than Minus or Bracket drops the sign entirely.
                ret.Append(numberNegate == NegateFormat.Minus ? "-" : numberNegate == NegateFormat.Bracket ? "(" : string.Empty);
            }

            ret.Append(numberPrefix == NumberPrefix.Yen ? @"\" : string.Empty);
            ret.Append(isDisplayComma ? FormatComma(Math.Abs((decimal)data)) : Math.Abs((decimal)data).ToString());
            ret.Append(numberSuffix == NumberSuffix.Yen ? @"円" : numberSuffix == NumberSuffix.Hyphen ? @"-" : string.Empty);

            if (data < 0)
            {
                ret.Append(numberNegate == NegateFormat.Bracket ? @")" : string.Empty);
            }
            return ret.ToString();
        }

        private static string FormatComma(decimal d)
        {
            // Only the truncated integer part is grouped. The fraction is copied as written by
            // decimal.ToString, so the decimal's scale survives: 1234.50m becomes "1,234.50".
            string result = String.Format("{0:#,0.####}", Math.Truncate(Math.Abs(d)));

            if (result.IndexOf(".") >= 0)
            {
                result = result.Substring(0, result.IndexOf("."));
            }

            string value = string.Empty;
            string nStr = d.ToString();
            if (nStr.IndexOf('.') != -1)
            {
                value = nStr.Substring(nStr.IndexOf('.'));
            }

            return result + value;
        }

        public static string DateFormatToDisplayString(DateTime date, Era era, string format)
        {
            string displayString = null;

            if (era == Era.None)
            {
                displayString = date.ToString(format, CultureInfo.InvariantCulture);
            }
            else if (era == Era.Japanese)
            {
                string eraFormat = null;
                // A format with M but no MM counts as unpadded, and this also selects a one-digit
                // era year.
                bool isSingleMonth = format.Contains("M") && !format.Contains("MM");
                // The era and its year always move to the front, wherever y stood. For example,
                // "yyyy/MM/dd" becomes "ggyy/MM/dd", and "yyyy年M月" becomes "ggy年M月".
                if (format.Contains("y"))
                {
                    eraFormat = "gg";
                    eraFormat += isSingleMonth ? "y" : "yy";
                    eraFormat += format.Replace("y", "");
                }
                else
                { eraFormat = format; }

                var provider = new CultureInfo("ja-JP", true);
                // The JapaneseCalendar must be set for "gg" and "y" to give era names and era
                // years instead of Gregorian ones.
                provider.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                displayString = DateTimeToString(date, eraFormat, provider);
                // The culture may write an era's first year as 元年. Here it is rewritten as 1年 or
                // 01年 to match the month padding.
                displayString = displayString.Replace("元年", isSingleMonth ? "1年" : "01年");
            }
            else
            {
                // Any era other than None or Japanese is rejected.
                throw new NotSupportedException();
            }

            return displayString;
        }

        public static string DateTimeToString(DateTime date, string format, IFormatProvider culture)
        {
            return date.ToString(format, culture);
        }

        public static string PageFormatToDisplayString(int pageIndex, int pageSize, NumberOfPagesFormat numberOfPagesFormat)
        {
            // A total smaller than the current index shows as "*". For example, page 3 with a
            // total of 2 and CurrentSlashTotal gives "3 / *".
            string size = pageSize < pageIndex ? "*" : pageSize.ToString();
            switch (numberOfPagesFormat)
            {
                case NumberOfPagesFormat.CurrentSlashTotal:
                    return pageIndex.ToString() + " / " + size;
                case NumberOfPagesFormat.CurrentSlashTotalWithHyphen:
                    return "- " + pageIndex.ToString() + " / " + size + " -";
                case NumberOfPagesFormat.Current:
                    return pageIndex.ToString();
                default:
                    return string.Empty;
            }
        }
    }
}
