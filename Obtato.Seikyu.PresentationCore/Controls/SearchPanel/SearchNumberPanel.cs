/*
 * Numeric range search panel with two text boxes bound to nullable decimal bounds; a null bound is
 * left open, and every change to either bound raises CriteriaChanged through RegisterCriteria.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 数値の範囲で絞り込む検索パネル。どちらかの端を空にすると、その側は制限しない。
    /// </summary>
    public class SearchNumberPanel : SearchPanelBase
    {
        public static readonly DependencyProperty FromNumberProperty =
            RegisterCriteria("FromNumber", typeof(decimal?), typeof(SearchNumberPanel), null);

        public static readonly DependencyProperty ToNumberProperty =
            RegisterCriteria("ToNumber", typeof(decimal?), typeof(SearchNumberPanel), null);

        public SearchNumberPanel()
        {
            var panel = CreateLayout();
            var range = new StackPanel { Orientation = Orientation.Horizontal };
            var from = new TextBox { MinWidth = 60 };
            // The text boxes bind straight to decimal? properties with no converter, so turning
            // the typed text into a number is left to the binding's default conversion.
            Bind(from, TextBox.TextProperty, FromNumberProperty);
            var to = new TextBox { MinWidth = 60 };
            Bind(to, TextBox.TextProperty, ToNumberProperty);
            range.Children.Add(from);
            range.Children.Add(new TextBlock { Text = "～", Margin = new Thickness(4, 0, 4, 0) });
            // Both bounds are kept as entered; the panel itself neither compares nor swaps them.
            range.Children.Add(to);
            panel.Children.Add(range);
        }

        /// <summary>下限（含む）。null は制限なし。</summary>
        public decimal? FromNumber
        {
            get { return (decimal?)GetValue(FromNumberProperty); }
            set { SetValue(FromNumberProperty, value); }
        }

        /// <summary>上限（含む）。null は制限なし。</summary>
        public decimal? ToNumber
        {
            get { return (decimal?)GetValue(ToNumberProperty); }
            set { SetValue(ToNumberProperty, value); }
        }
    }
}
