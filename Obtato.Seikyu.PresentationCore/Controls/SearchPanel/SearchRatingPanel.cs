/*
 * Rating search panel: two radio buttons choose between no condition and a from–to range, and two
 * combo boxes offering 1 to 5 pick the range ends. The radio buttons and the range row bind to
 * SearchType through EnumMatchConverter, so the combo boxes are enabled only for Range.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 評価（ランク 1～5）の範囲で絞り込む検索パネル。
    /// </summary>
    public class SearchRatingPanel : SearchPanelBase
    {
        public static readonly DependencyProperty SearchTypeProperty =
            RegisterCriteria("SearchType", typeof(SearchRatingPanelType), typeof(SearchRatingPanel), SearchRatingPanelType.All);

        /// <summary>
        /// The defaults of 1 and 5 span the whole scale offered by the combo boxes.
        /// </summary>
        public static readonly DependencyProperty FromPointProperty =
            RegisterCriteria("FromPoint", typeof(int), typeof(SearchRatingPanel), 1);

        public static readonly DependencyProperty ToPointProperty =
            RegisterCriteria("ToPoint", typeof(int), typeof(SearchRatingPanel), 5);

        public SearchRatingPanel()
        {
            var panel = CreateLayout();
            var content = new StackPanel();

            var all = new RadioButton { Content = "指定しない" };
            // Checking either button sets SearchType through the converter's ConvertBack; e.g.
            // checking "範囲を指定" makes SearchType Range and raises CriteriaChanged.
            Bind(all, ToggleButton.IsCheckedProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchRatingPanelType.All);
            var range = new RadioButton { Content = "範囲を指定" };
            Bind(range, ToggleButton.IsCheckedProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchRatingPanelType.Range);

            // Both combo boxes share one list of boxed ints, so SelectedItem maps straight onto
            // the int properties, and each end is set independently by its own combo box.
            var points = Enumerable.Range(1, 5).ToList();
            var rangePanel = new StackPanel { Orientation = Orientation.Horizontal };
            var from = new ComboBox { ItemsSource = points };
            Bind(from, Selector.SelectedItemProperty, FromPointProperty);
            var to = new ComboBox { ItemsSource = points };
            Bind(to, Selector.SelectedItemProperty, ToPointProperty);
            rangePanel.Children.Add(from);
            rangePanel.Children.Add(new TextBlock { Text = "～", Margin = new Thickness(4, 0, 4, 0) });
            rangePanel.Children.Add(to);
            // The row is disabled, not hidden, when All is chosen, so the chosen points stay
            // visible and stored.
            Bind(rangePanel, UIElement.IsEnabledProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchRatingPanelType.Range);

            content.Children.Add(all);
            content.Children.Add(range);
            content.Children.Add(rangePanel);
            panel.Children.Add(content);
        }

        /// <summary>検索方法。</summary>
        public SearchRatingPanelType SearchType
        {
            get { return (SearchRatingPanelType)GetValue(SearchTypeProperty); }
            set { SetValue(SearchTypeProperty, value); }
        }

        /// <summary>下限（含む）。</summary>
        public int FromPoint
        {
            get { return (int)GetValue(FromPointProperty); }
            set { SetValue(FromPointProperty, value); }
        }

        /// <summary>上限（含む）。</summary>
        public int ToPoint
        {
            get { return (int)GetValue(ToPointProperty); }
            set { SetValue(ToPointProperty, value); }
        }
    }
}
