/*
 * Common base for the search panels: it holds the title, registers condition properties so that
 * any change raises CriteriaChanged, and supplies layout and binding helpers. A subclass
 * constructor calls CreateLayout once, adds its inputs to the returned DockPanel, and binds them
 * with Bind to its own RegisterCriteria properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 検索パネルの基底クラス。見出しを持ち、検索条件が変わると CriteriaChanged を起こす。
    /// </summary>
    public abstract class SearchPanelBase : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(SearchPanelBase));

        /// <summary>見出し。</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>検索条件が変わったときに発生する。</summary>
        public event EventHandler<EventArgs> CriteriaChanged;

        /// <summary>検索条件の依存関係プロパティを、変更で CriteriaChanged を起こすように登録する。</summary>
        protected static DependencyProperty RegisterCriteria(string name, Type propertyType, Type ownerType, object defaultValue)
        {
            // BindsTwoWayByDefault makes outside bindings on these properties two-way without
            // stating Mode.
            return DependencyProperty.Register(name, propertyType, ownerType,
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCriteriaPropertyChanged));
        }

        /// <summary>
        /// The cast assumes the property's owner derives from SearchPanelBase, as it does in every
        /// RegisterCriteria call in these panels.
        /// </summary>
        private static void OnCriteriaPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SearchPanelBase)d).RaiseCriteriaChanged();
        }

        private void RaiseCriteriaChanged()
        {
            var handler = CriteriaChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>見出しと入力欄を横に並べた内容を作る。</summary>
        protected DockPanel CreateLayout()
        {
            var panel = new DockPanel { LastChildFill = true };
            var title = new TextBlock { Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });
            // Docking the title at the top leaves the input, added as the last child, to fill the
            // space below it.
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            // Setting Content here replaces anything set before, so a panel calls this once.
            Content = panel;
            return panel;
        }

        /// <summary>子の要素のプロパティを、このパネルのプロパティに双方向で結び付ける。</summary>
        protected void Bind(FrameworkElement element, DependencyProperty targetProperty, DependencyProperty sourceProperty, IValueConverter converter = null, object converterParameter = null)
        {
            // The path is the source property's name resolved on this panel; with
            // UpdateSourceTrigger.PropertyChanged each keystroke in a text box updates the panel
            // property and raises CriteriaChanged at once.
            element.SetBinding(targetProperty, new Binding(sourceProperty.Name)
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = converter,
                ConverterParameter = converterParameter,
            });
        }
    }
}
