/*
 * Date search panel built in code: three radio buttons choose between no condition, an explicit
 * from–to range, and a count of days, months or years back from today. Each radio button and each
 * sub-panel binds to SearchType through EnumMatchConverter, so checking a button sets SearchType
 * and only the matching sub-panel is enabled. Every condition property is registered through
 * RegisterCriteria, so any change to it raises CriteriaChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 日付で絞り込む検索パネル。期間指定か、本日からの相対指定を選ぶ。
    /// </summary>
    public class SearchDatePanel : SearchPanelBase
    {
        /// <summary>
        /// Defaults to All, so a new panel starts with no date condition and both sub-panels
        /// disabled.
        /// </summary>
        public static readonly DependencyProperty SearchTypeProperty =
            RegisterCriteria("SearchType", typeof(SearchDatePanelType), typeof(SearchDatePanel), SearchDatePanelType.All);

        /// <summary>
        /// The range and relative values stay stored when SearchType moves away from their mode, so
        /// a consumer must read SearchType to know which of them applies.
        /// </summary>
        public static readonly DependencyProperty RangeFromDateProperty =
            RegisterCriteria("RangeFromDate", typeof(DateTime?), typeof(SearchDatePanel), null);

        public static readonly DependencyProperty RangeToDateProperty =
            RegisterCriteria("RangeToDate", typeof(DateTime?), typeof(SearchDatePanel), null);

        public static readonly DependencyProperty RelativeNumberProperty =
            RegisterCriteria("RelativeNumber", typeof(int?), typeof(SearchDatePanel), null);

        public static readonly DependencyProperty RelativeUnitProperty =
            RegisterCriteria("RelativeUnit", typeof(SearchDatePanelRelativeUnit), typeof(SearchDatePanel), SearchDatePanelRelativeUnit.Day);

        public SearchDatePanel()
        {
            // CreateLayout puts the title in place and installs the DockPanel as Content; the
            // StackPanel added last fills the rest.
            var panel = CreateLayout();
            var content = new StackPanel();

            var all = new RadioButton { Content = "指定しない" };
            // The three radio buttons have no GroupName but share the same parent StackPanel,
            // which WPF uses to make them mutually exclusive.
            Bind(all, ToggleButton.IsCheckedProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchDatePanelType.All);

            var range = new RadioButton { Content = "期間を指定" };
            // Example: checking this button sends true back, the converter returns Range and
            // SearchType becomes Range; the "指定しない" button then converts Range to false and
            // unchecks, and its false coming back is ignored.
            Bind(range, ToggleButton.IsCheckedProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchDatePanelType.Range);
            var rangePanel = new StackPanel { Orientation = Orientation.Horizontal };
            var from = new DatePicker();
            Bind(from, DatePicker.SelectedDateProperty, RangeFromDateProperty);
            var to = new DatePicker();
            Bind(to, DatePicker.SelectedDateProperty, RangeToDateProperty);
            rangePanel.Children.Add(from);
            rangePanel.Children.Add(new TextBlock { Text = "～", Margin = new Thickness(4, 0, 4, 0) });
            rangePanel.Children.Add(to);
            // Enabling the whole row rather than each picker turns both dates on and off together
            // with the Range choice.
            Bind(rangePanel, UIElement.IsEnabledProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchDatePanelType.Range);

            var relative = new RadioButton { Content = "本日から" };
            Bind(relative, ToggleButton.IsCheckedProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchDatePanelType.Relative);
            var relativePanel = new StackPanel { Orientation = Orientation.Horizontal };
            var number = new TextBox { MinWidth = 40 };
            // The text box is bound to an int?, so typed text reaches RelativeNumber only after
            // the binding converts it to a number.
            Bind(number, TextBox.TextProperty, RelativeNumberProperty);
            // The items are the boxed enum values themselves, so SelectedItem maps straight onto
            // RelativeUnit.
            var unit = new ComboBox { ItemsSource = Enum.GetValues(typeof(SearchDatePanelRelativeUnit)) };
            Bind(unit, Selector.SelectedItemProperty, RelativeUnitProperty);
            relativePanel.Children.Add(number);
            relativePanel.Children.Add(unit);
            relativePanel.Children.Add(new TextBlock { Text = "以内", Margin = new Thickness(4, 0, 0, 0) });
            Bind(relativePanel, UIElement.IsEnabledProperty, SearchTypeProperty, EnumMatchConverter.Instance, SearchDatePanelType.Relative);

            content.Children.Add(all);
            content.Children.Add(range);
            content.Children.Add(rangePanel);
            content.Children.Add(relative);
            content.Children.Add(relativePanel);
            panel.Children.Add(content);
        }

        /// <summary>検索方法。</summary>
        public SearchDatePanelType SearchType
        {
            get { return (SearchDatePanelType)GetValue(SearchTypeProperty); }
            set { SetValue(SearchTypeProperty, value); }
        }

        /// <summary>期間の開始日。null は制限なし。</summary>
        public DateTime? RangeFromDate
        {
            get { return (DateTime?)GetValue(RangeFromDateProperty); }
            set { SetValue(RangeFromDateProperty, value); }
        }

        /// <summary>期間の終了日。null は制限なし。</summary>
        public DateTime? RangeToDate
        {
            get { return (DateTime?)GetValue(RangeToDateProperty); }
            set { SetValue(RangeToDateProperty, value); }
        }

        /// <summary>本日からさかのぼる数。</summary>
        public int? RelativeNumber
        {
            get { return (int?)GetValue(RelativeNumberProperty); }
            set { SetValue(RelativeNumberProperty, value); }
        }

        /// <summary>本日からさかのぼる単位。</summary>
        public SearchDatePanelRelativeUnit RelativeUnit
        {
            get { return (SearchDatePanelRelativeUnit)GetValue(RelativeUnitProperty); }
            set { SetValue(RelativeUnitProperty, value); }
        }
    }
}
