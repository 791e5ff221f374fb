/*
 * Moves keyboard focus to an element when its IsFocused flag turns true, waiting for Loaded if the
 * element is not loaded yet. The flag is reset to false once focus leaves the element or cannot be
 * taken.
 */
using System.Windows;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// ビューモデルのフォーカスの要求 (bool) を画面部品のフォーカスにつなぐ。
    /// <code>b:FocusBinding.IsFocused="{Binding IsSaveButtonFocus}"</code>
    /// true になるとその部品にフォーカスを移す (まだ読み込まれていなければ読み込まれたとき)。
    /// フォーカスが外れると false に戻す (バインドは双方向で残る) ので、次の true の要求も届く。
    /// </summary>
    public static class FocusBinding
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusBinding),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFocusedChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            // Only a change to true requests focus. Setting true while the flag is already true
            // raises no callback.
            if (element == null || !(bool)e.NewValue)
            {
                return;
            }
            if (element.IsLoaded)
            {
                Focus(element);
            }
            else
            {
                // Removing the handler before adding it keeps at most one Loaded handler, even if
                // true is set repeatedly before the element loads.
                element.Loaded -= OnLoaded;
                element.Loaded += OnLoaded;
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= OnLoaded;
            // The flag is checked again because it may have returned to false before the element
            // loaded.
            if (GetIsFocused(element))
            {
                Focus(element);
            }
        }

        private static void Focus(FrameworkElement element)
        {
            // The same remove-then-add order keeps at most one LostFocus handler on the element.
            element.LostFocus -= OnLostFocus;
            element.LostFocus += OnLostFocus;
            // Focus returns false when the element cannot take focus, for example when it is
            // disabled or not focusable. The flag is then reset at once, so the next true is seen
            // as a change.
            if (!element.Focus())
            {
                element.SetCurrentValue(IsFocusedProperty, false);
            }
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.LostFocus -= OnLostFocus;
            element.SetCurrentValue(IsFocusedProperty, false);
        }
    }
}
