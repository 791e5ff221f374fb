/*
 * Number entry in a text box. Typed and pasted input is checked by building the text it would
 * produce and testing it with IsAcceptable, which allows unfinished entries such as "-". Every
 * text change is parsed into Value, and a Value set from outside rewrites the text in invariant
 * form; _isTextChanging keeps the two directions from feeding each other. When focus leaves, text
 * that is not a number is replaced by BackupText.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obtato.CommonApp.WPF.Control.Misc
{
    /// <summary>
    /// 数値を入力するテキストボックス。入力できるのは数字、小数点 1 つ、先頭のマイナスだけで、
    /// 入力中の文字列は Value (解釈できないときは null) に反映される。
    /// </summary>
    public class NumBoxBase : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?), typeof(NumBoxBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty DecimalDigitProperty =
            DependencyProperty.Register("DecimalDigit", typeof(int), typeof(NumBoxBase), new PropertyMetadata(0));

        public static readonly DependencyProperty CheckLengthProperty =
            DependencyProperty.Register("CheckLength", typeof(int), typeof(NumBoxBase), new PropertyMetadata(0));

        /// <summary>
        /// True while OnTextChanged writes Value, so OnValueChanged leaves the typed text
        /// untouched.
        /// </summary>
        private bool _isTextChanging;

        public NumBoxBase()
        {
            // Pasting does not go through PreviewTextInput, so it gets its own check.
            DataObject.AddPastingHandler(this, OnPasting);
        }

        /// <summary>
        /// 入力値。空欄や解釈できない文字列のときは null。
        /// </summary>
        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 入力できる小数の桁数。0 のときは整数だけ。
        /// </summary>
        public int DecimalDigit
        {
            get { return (int)GetValue(DecimalDigitProperty); }
            set { SetValue(DecimalDigitProperty, value); }
        }

        /// <summary>
        /// 入力できる整数部の桁数。0 のときは制限しない。
        /// </summary>
        public int CheckLength
        {
            get { return (int)GetValue(CheckLengthProperty); }
            set { SetValue(CheckLengthProperty, value); }
        }

        /// <summary>
        /// 最後に確定した文字列。フォーカスを失ったときに数値として解釈できない文字列が残っていれば、これに戻す。
        /// </summary>
        public string BackupText { get; set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumBoxBase)d;
            // While the value follows the typed text, the text is left as the user typed it.
            if (box._isTextChanging)
                return;
            var value = (decimal?)e.NewValue;
            // Invariant culture always uses "." and keeps the decimal's scale, e.g. 1234.50m
            // becomes "1234.50"; null becomes empty text.
            var text = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            box.Text = text;
            box.BackupText = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            _isTextChanging = true;
            try
            {
                // Value is updated before the base raises TextChanged, so TextChanged handlers
                // already see the parsed value; partial text such as "-" gives null.
                Value = Parse(Text);
                base.OnTextChanged(e);
            }
            finally
            {
                _isTextChanging = false;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Checks the whole resulting text, not just the new characters. Example: "3.1" with
            // DecimalDigit 1 refuses a "4" typed at the end, since "3.14" has two decimals.
            if (!IsAcceptable(ComposeText(e.Text)))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // An entry left unfinished, such as "-" or ".", is put back to the last accepted text;
            // otherwise the current text becomes the new BackupText.
            if (Text.Length != 0 && !Parse(Text).HasValue)
                Text = BackupText ?? string.Empty;
            else
                BackupText = Text;
            base.OnLostFocus(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var pasted = e.DataObject.GetData(typeof(string)) as string;
            // Clipboard data with no string form cancels the paste; surrounding whitespace is
            // trimmed before checking.
            if (pasted == null || !IsAcceptable(ComposeText(pasted.Trim())))
                e.CancelCommand();
        }

        /// <summary>
        /// The text as it would read with the input replacing the current selection.
        /// </summary>
        private string ComposeText(string input)
        {
            var text = Text ?? string.Empty;
            var start = SelectionStart;
            // Example: text "123" with the second character selected and input "9" gives "193".
            return text.Substring(0, start) + input + text.Substring(start + SelectionLength);
        }

        /// <summary>
        /// Accepts partial entries such as "", "-", "12." as well as complete numbers within the digit limits.
        /// </summary>
        private bool IsAcceptable(string text)
        {
            // Only one leading minus is stripped; any further "-" fails the digit check below. A
            // lone "-" leaves an empty body, which passes.
            var body = text.StartsWith("-") ? text.Substring(1) : text;
            if (body.Any(c => c != '.' && (c < '0' || c > '9')))
                return false;
            var parts = body.Split('.');
            if (parts.Length > 2)
                return false;
            if (parts.Length == 2 && parts[1].Length > DecimalDigit)
                return false;
            // Also refuses a trailing point such as "12.", whose empty fraction passed the
            // previous check.
            if (DecimalDigit == 0 && parts.Length == 2)
                return false;
            // Counts only digits before the point, without the sign. With CheckLength 3, "-123"
            // passes and "1234" is refused.
            if (CheckLength > 0 && parts[0].Length > CheckLength)
                return false;
            return true;
        }

        private static decimal? Parse(string text)
        {
            decimal result;
            // Only a leading sign and a decimal point are allowed, so whitespace or thousands
            // separators make the text unparsable and give null.
            return decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result)
                ? result
                : (decimal?)null;
        }
    }
}
