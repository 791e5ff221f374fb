/*
 * Keeps keyboard focus in a WPF popup window consistent while the window loses and regains
 * activation. When focus leaves the whole window, the element that lost it is remembered and
 * logical focus is parked on the window itself. On activation, that remembered element gets focus
 * back if it is still visible; otherwise the window takes focus. On closing, keyboard focus moves
 * to the main scroll area unless the close was cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutProperty
{
    /// <summary>
    /// Interaction logic for LayoutPropertyPopupView.xaml
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutPropertyPopupView : Window
    {
        // フォーカスが外れている間に最後に持っていた要素
        private UIElement _lastFocused;

        public LayoutPropertyPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Window クローズ時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // This is checked after the base call, so handlers attached to Closing have already
            // had a chance to cancel.
            if (!e.Cancel)
            {
                System.Windows.Input.Keyboard.Focus(this.MainScroll);
            }
        }

        /// <summary>
        /// Window アクティベート時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Reads the window's logical focus. After OnLostKeyboardFocus runs, this is typically
            // the window itself, which is the case the next branch restores from.
            var elem = System.Windows.Input.FocusManager.GetFocusedElement(this) as UIElement;

            // 現在 Window レベルでフォーカスされていて、フォーカスが外れる前に内部の特定要素をフォーカスしていた場合
            if (elem == this && _lastFocused != null && _lastFocused.IsVisible)
            {
                _lastFocused.Focus();
                return;
            }

            // 現在 Window レベルでフォーカスされている場合は、Window 自身にフォーカスを持たせる
            if (elem == this)
            {
                this.Focus();
                return;
            }

            // 現在フォーカスを持っている要素が非表示になったら、Window 自身にフォーカスを持たせる
            if (elem != null && !elem.IsVisible)
            {
                this.Focus();
                return;
            }
        }

        /// <summary>
        /// Window の IsKeyboardFocusWithin == false 時かつ Window 全体でフォーカスが外れたとき
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (this.IsKeyboardFocusWithin)
            {
                // 内部要素にフォーカスあり
                return;
            }

            // The window itself is not recorded, so an inner element remembered earlier is kept
            // rather than overwritten.
            if (e.OldFocus != this)
            {
                _lastFocused = e.OldFocus as UIElement;
            }

            // 大本の Window 要素にフォーカスを持たせる
            System.Windows.Input.FocusManager.SetFocusedElement(this, this);
        }
    }
}
