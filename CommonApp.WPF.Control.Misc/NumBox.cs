/*
 * Wraps a NumBoxBase placed in its template. OnApplyTemplate finds the first NumBoxBase in the
 * visual tree, copies DecimalDigit, CheckLength and Value into it, and subscribes to its
 * TextChanged so that Value follows the typing. Later changes to these properties on NumBox are
 * forwarded to the inner box once it exists; before the template is applied they are only held on
 * NumBox. The static constructor supplies a default template holding just one NumBoxBase and makes
 * NumBox itself unfocusable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obtato.CommonApp.WPF.Control.Misc
{
    /// <summary>
    /// テンプレートに置いた NumBoxBase で数値を入力するコントロール。Value、DecimalDigit、CheckLength を
    /// テンプレートの中の NumBoxBase と同期する。テンプレートを指定しないときは NumBoxBase 1 つだけのテンプレートを使う。
    /// </summary>
    public class NumBox : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?), typeof(NumBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty DecimalDigitProperty =
            DependencyProperty.Register("DecimalDigit", typeof(int), typeof(NumBox), new PropertyMetadata(0, OnDecimalDigitChanged));

        public static readonly DependencyProperty CheckLengthProperty =
            DependencyProperty.Register("CheckLength", typeof(int), typeof(NumBox), new PropertyMetadata(0, OnCheckLengthChanged));

        /// <summary>
        /// The inner box of the current template; null before the template is applied or when the
        /// template holds no NumBoxBase.
        /// </summary>
        private NumBoxBase _inner;

        static NumBox()
        {
            var template = new ControlTemplate(typeof(NumBox));
            template.VisualTree = new FrameworkElementFactory(typeof(NumBoxBase));
            TemplateProperty.OverrideMetadata(typeof(NumBox), new FrameworkPropertyMetadata(template));
            // NumBox itself takes no focus, so Tab and clicks land on the inner text box.
            FocusableProperty.OverrideMetadata(typeof(NumBox), new FrameworkPropertyMetadata(false));
        }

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

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template can be applied again; unsubscribing from the old inner box stops it
            // from still writing to Value.
            if (_inner != null)
                _inner.TextChanged -= Inner_TextChanged;
            _inner = FindInner(this);
            if (_inner == null)
                return;
            // Digit limits go in before Value. Value is set while TextChanged is still
            // unsubscribed, so the resulting text change does not echo back into NumBox.
            _inner.DecimalDigit = DecimalDigit;
            _inner.CheckLength = CheckLength;
            _inner.Value = Value;
            _inner.TextChanged += Inner_TextChanged;
        }

        private void Inner_TextChanged(object sender, TextChangedEventArgs e)
        {
            // NumBoxBase parses its Value before it raises TextChanged, so this reads the value
            // for the new text.
            Value = _inner.Value;
        }

        /// <summary>
        /// Depth-first search in child order; the first NumBoxBase found is used, and nested ones
        /// are not looked at.
        /// </summary>
        private static NumBoxBase FindInner(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as NumBoxBase ?? FindInner(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumBox)d;
            // Values that came from the inner box are not written back to it. Decimal equality
            // ignores scale, so 1.5 and 1.50 count as equal here.
            if (box._inner != null && box._inner.Value != (decimal?)e.NewValue)
                box._inner.Value = (decimal?)e.NewValue;
        }

        private static void OnDecimalDigitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumBox)d;
            if (box._inner != null)
                box._inner.DecimalDigit = (int)e.NewValue;
        }

        private static void OnCheckLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumBox)d;
            if (box._inner != null)
                box._inner.CheckLength = (int)e.NewValue;
        }
    }
}
