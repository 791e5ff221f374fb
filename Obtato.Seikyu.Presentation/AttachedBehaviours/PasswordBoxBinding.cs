/*
 * Connects a PasswordBox's text to a bindable attached string property in both directions. A class
 * handler, registered once for every PasswordBox, copies typed text into the attached property.
 * The property callback copies bound values back into the box. Equality checks on each side keep
 * the two paths from feeding each other endlessly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// PasswordBox の入力をビューモデルの文字列プロパティにつなぐ (PasswordBox.Password はバインドできないため)。
    /// </summary>
    public static class PasswordBoxBinding
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxBinding),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        static PasswordBoxBinding()
        {
            // 入力は表示した時点から渡す (初期値が既定値と同じでも PasswordChanged をつなぐ)
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnBoxPasswordChanged));
        }

        private static void OnBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // Boxes where the attached property has no local value or binding are skipped, so
            // PasswordBoxes that don't use this behaviour are left alone.
            if (box.ReadLocalValue(PasswordProperty) != DependencyProperty.UnsetValue)
            {
                // The property is two-way by default, so setting it here pushes the typed text out
                // to the bound source.
                SetPassword(box, box.Password);
            }
        }

        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null)
            {
                return;
            }
            // A null from the binding is treated as an empty password.
            var value = (string)e.NewValue ?? string.Empty;
            // Assigning only on a real difference stops the echo from SetPassword after typing
            // from rewriting the box and raising PasswordChanged again.
            if (box.Password != value)
            {
                box.Password = value;
            }
        }
    }
}
