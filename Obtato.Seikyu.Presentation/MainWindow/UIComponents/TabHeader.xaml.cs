/*
 * A WPF tab-header control that exposes a bindable IsSelected flag and an IsContextMenuOpened
 * flag, which the context menu's opening and closing handlers keep true while the menu is open,
 * and which claims the full size offered during layout.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.MainWindow.UIComponents
{
    /// <summary>
    /// Interaction logic for TabHeader.xaml
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class TabHeader : System.Windows.Controls.UserControl
    {
        public TabHeader()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the value defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TabHeader));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsContextMenuOpenedProperty =
            DependencyProperty.Register("IsContextMenuOpened", typeof(bool), typeof(TabHeader));
        public bool IsContextMenuOpened
        {
            get { return (bool)GetValue(IsContextMenuOpenedProperty); }
            // Only the two context menu handlers below set this through the property.
            private set { SetValue(IsContextMenuOpenedProperty, value); }
        }

        private void TabHeader_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsContextMenuOpened = true;
        }

        private void TabHeader_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            this.IsContextMenuOpened = false;
        }

        #region サイズ調整
        /// <summary>
        /// 外接フレームサイズ調整処理.
        /// 引数正誤チェックなし.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Still measures the children, but its desired size is discarded.
            base.MeasureOverride(availableSize);

            // The control desires exactly what it is offered: offered 200x30, it reports 200x30
            // whatever its content measures.
            return availableSize;
        }
        #endregion
    }
}
