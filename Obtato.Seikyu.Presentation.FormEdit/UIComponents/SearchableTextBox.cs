/*
 * Provides a cell text box that can push its current Text to the bound source on demand, just
 * before Enter moves to another cell.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// 明細表のセルで使う入力テキストボックス。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class SearchableTextBox : TextBox
    {
        /// <summary>
        /// Enterでセルを移動する前に呼ばれます。入力中の文字列を確定します。
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        public void OnPreviewEnterCellMove(object sender, KeyEventArgs e)
        {
            // Without a binding on Text there is nothing to commit, so the call does nothing.
            // Otherwise UpdateSource writes the text now, whatever update trigger the binding
            // uses.
            var expression = GetBindingExpression(TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }
        }
    }
}
