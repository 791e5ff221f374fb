/*
 * Carries the dialog result that a view model passes with a close request; the window service
 * assigns it to DialogResult for modal windows.
 */
using System;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// ビューモデルが画面を閉じるよう求めるときの引数。
    /// </summary>
    public class CloseRequestEventArgs : EventArgs
    {
        public CloseRequestEventArgs(bool? result)
        {
            Result = result;
        }

        /// <summary>ダイアログの結果。</summary>
        public bool? Result { get; private set; }
    }
}
