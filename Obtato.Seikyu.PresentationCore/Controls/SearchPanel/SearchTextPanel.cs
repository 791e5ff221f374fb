/*
 * Text search panel: one text box bound two-way to Text and updated on each keystroke, so typing
 * raises CriteriaChanged once per change.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 文字列で絞り込む検索パネル。
    /// </summary>
    public class SearchTextPanel : SearchPanelBase
    {
        /// <summary>
        /// Defaults to string.Empty rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            RegisterCriteria("Text", typeof(string), typeof(SearchTextPanel), string.Empty);

        public SearchTextPanel()
        {
            var panel = CreateLayout();
            var textBox = new TextBox();
            Bind(textBox, TextBox.TextProperty, TextProperty);
            panel.Children.Add(textBox);
        }

        /// <summary>検索する文字列。</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
