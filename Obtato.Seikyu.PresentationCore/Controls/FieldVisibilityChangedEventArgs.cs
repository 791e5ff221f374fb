/*
 * Carries a grid column whose visibility changed, with its visibility before and after, plus the
 * matching handler delegate for events that report such changes.
 */
using System;
using System.Windows;
using Infragistics.Windows.DataPresenter;

namespace Obtato.Seikyu.PresentationCore.Controls
{
    /// <summary>
    /// グリッドの列の表示・非表示が変わったときの引数。
    /// </summary>
    public class FieldVisibilityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The three values are fixed here and the setters are private, so handlers receive a
        /// snapshot taken when the args are built.
        /// </summary>
        public FieldVisibilityChangedEventArgs(Field field, Visibility oldVisibility, Visibility newVisibility)
        {
            Field = field;
            OldVisibility = oldVisibility;
            NewVisibility = newVisibility;
        }

        /// <summary>表示・非表示が変わった列。</summary>
        public Field Field { get; private set; }

        /// <summary>変更前の表示状態。</summary>
        public Visibility OldVisibility { get; private set; }

        /// <summary>変更後の表示状態。</summary>
        public Visibility NewVisibility { get; private set; }
    }

    /// <summary>グリッドの列の表示・非表示が変わったときのハンドラ。</summary>
    public delegate void FieldVisibilityChangedEventHandler(object sender, FieldVisibilityChangedEventArgs e);
}
