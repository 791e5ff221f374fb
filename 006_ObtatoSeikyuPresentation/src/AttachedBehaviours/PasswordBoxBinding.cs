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

        private static readonly DependencyProperty IsAttachedProperty =
            DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(PasswordBoxBinding), new PropertyMetadata(false));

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
            if (!(bool)box.GetValue(IsAttachedProperty))
            {
                box.SetValue(IsAttachedProperty, true);
                box.PasswordChanged += (s, args) => SetPassword(box, box.Password);
            }
            var value = (string)e.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
        }
    }
}
