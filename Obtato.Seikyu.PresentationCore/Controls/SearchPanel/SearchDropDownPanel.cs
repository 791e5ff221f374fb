/*
 * Drop-down search panel: a single ComboBox whose items, display path and selection are bound
 * two-way to this control's own properties. Only SelectedItem is registered as a criterion, so
 * choosing an item raises CriteriaChanged while replacing the item list or display path does not.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 一覧から選んで絞り込む検索パネル。
    /// </summary>
    public class SearchDropDownPanel : SearchPanelBase
    {
        /// <summary>
        /// Plain registration with no metadata gives a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SearchDropDownPanel));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(SearchDropDownPanel));

        public static readonly DependencyProperty SelectedItemProperty =
            RegisterCriteria("SelectedItem", typeof(object), typeof(SearchDropDownPanel), null);

        public SearchDropDownPanel()
        {
            var panel = CreateLayout();
            var comboBox = new ComboBox();
            Bind(comboBox, ItemsControl.ItemsSourceProperty, ItemsSourceProperty);
            Bind(comboBox, ItemsControl.DisplayMemberPathProperty, DisplayMemberPathProperty);
            // The ComboBox matches SelectedItem against its items, so a value set from outside
            // shows as selected only if it equals one of the items in ItemsSource.
            Bind(comboBox, Selector.SelectedItemProperty, SelectedItemProperty);
            panel.Children.Add(comboBox);
        }

        /// <summary>選択肢。</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>選択肢の表示に使うプロパティ名。</summary>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>選ばれた項目。</summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
    }
}
