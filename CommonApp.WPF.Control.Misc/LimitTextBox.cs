/*
 * When the application-wide IsDeleteControlCode is on, any text change that brings in control
 * characters is replaced by the same text without them, and the caret keeps its place among the
 * remaining characters. _isRemoving stops the replacement's own TextChanged from being filtered
 * again.
 */
using System.Linq;
using System.Windows.Controls;

namespace Obtato.CommonApp.WPF.Control.Misc
{
    /// <summary>
    /// 入力できる文字を制限するテキストボックス。
    /// </summary>
    public class LimitTextBox : TextBox
    {
        /// <summary>
        /// true のとき、入力や貼り付けで入った制御文字 (改行、タブなど) を取り除く。アプリケーション全体の設定。
        /// </summary>
        public static bool IsDeleteControlCode { get; set; }

        private bool _isRemoving;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (IsDeleteControlCode && !_isRemoving)
            {
                var text = Text;
                if (text.Any(char.IsControl))
                {
                    // The caret stays after the same non-control characters it followed before.
                    var caret = CaretIndex;
                    // Example: "ab\r\ncd" with the caret at 4 (after the line break) has 2 control
                    // characters before it, so the caret moves to 2, between "b" and "c".
                    var removedBeforeCaret = text.Take(caret).Count(char.IsControl);
                    _isRemoving = true;
                    try
                    {
                        Text = new string(text.Where(c => !char.IsControl(c)).ToArray());
                    }
                    finally
                    {
                        _isRemoving = false;
                    }
                    CaretIndex = caret - removedBeforeCaret;
                    // The unfiltered change is not passed to the base; the nested change raised by
                    // the Text assignment already went through base.OnTextChanged.
                    return;
                }
            }
            base.OnTextChanged(e);
        }
    }
}
