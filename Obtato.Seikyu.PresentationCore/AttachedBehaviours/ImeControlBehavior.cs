/*
 * Lets XAML set one IMEType value on an input element as an attached property, and turns each
 * value into the matching WPF InputMethod settings when it changes. Because the callback runs only
 * on a change, the default None does nothing until another value has been set and is then set back
 * to None.
 */
using System.Windows;
using System.Windows.Input;

namespace Obtato.Seikyu.PresentationCore.AttachedBehaviours
{
    /// <summary>
    /// 入力欄の IME の使い方。
    /// </summary>
    public enum IMEType
    {
        /// <summary>IME の状態を変えない。</summary>
        None,
        /// <summary>IME をオンにして、全角ひらがなで入力する。</summary>
        Hiragana,
        /// <summary>IME をオフにして、英数字で入力する（IME は使える）。</summary>
        Alphabet,
        /// <summary>全角・半角とも入力できる（IME を使える）。</summary>
        ALL,
        /// <summary>半角だけを入力する（IME を使えない）。</summary>
        HALF,
    }

    /// <summary>
    /// 添付プロパティで入力欄の IME を制御する。
    /// </summary>
    public static class ImeControlBehavior
    {
        public static readonly DependencyProperty IMETypeProperty =
            DependencyProperty.RegisterAttached("IMEType", typeof(IMEType), typeof(ImeControlBehavior),
                new PropertyMetadata(IMEType.None, OnIMETypeChanged));

        public static IMEType GetIMEType(DependencyObject obj)
        {
            return (IMEType)obj.GetValue(IMETypeProperty);
        }

        public static void SetIMEType(DependencyObject obj, IMEType value)
        {
            obj.SetValue(IMETypeProperty, value);
        }

        /// <summary>
        /// Each case sets only the InputMethod values it names; for example ALL leaves the
        /// conversion mode and HALF leaves the preferred state as an earlier case set them, because
        /// neither clears them.
        /// </summary>
        private static void OnIMETypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((IMEType)e.NewValue)
            {
                case IMEType.Hiragana:
                    InputMethod.SetIsInputMethodEnabled(d, true);
                    InputMethod.SetPreferredImeState(d, InputMethodState.On);
                    // Native combined with FullShape asks the IME for full-width Japanese input.
                    InputMethod.SetPreferredImeConversionMode(d, ImeConversionModeValues.Native | ImeConversionModeValues.FullShape);
                    break;
                case IMEType.Alphabet:
                    InputMethod.SetIsInputMethodEnabled(d, true);
                    InputMethod.SetPreferredImeState(d, InputMethodState.Off);
                    InputMethod.SetPreferredImeConversionMode(d, ImeConversionModeValues.Alphanumeric);
                    break;
                case IMEType.ALL:
                    InputMethod.SetIsInputMethodEnabled(d, true);
                    InputMethod.SetPreferredImeState(d, InputMethodState.DoNotCare);
                    break;
                case IMEType.HALF:
                    InputMethod.SetIsInputMethodEnabled(d, false);
                    break;
                // Also reached by any integer cast to IMEType that matches no named value.
                default:
                    // None は既定に戻す。
                    d.ClearValue(InputMethod.IsInputMethodEnabledProperty);
                    d.ClearValue(InputMethod.PreferredImeStateProperty);
                    d.ClearValue(InputMethod.PreferredImeConversionModeProperty);
                    break;
            }
        }
    }
}
