/*
 * Plain EventArgs carrying one LayoutControlViewModel to event handlers; unlike
 * LayoutCanvasToolDroppedEventArgs it has no Cancel flag.
 */
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// ViewModelを丸ごと送りたい時に使う汎用引数クラス
    /// </summary>
    /// <remarks>
    /// EventArgsの派生クラスです。
    /// </remarks>
    public class LayoutControlViewModelEventArgs : System.EventArgs
    {
        #region プロパティ

        /// <summary>
        /// 送るコマンドパラメータ的なもの
        /// </summary>
        public LayoutControlViewModel ViewModel { get; private set; }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// 引数ありコンストラクタ
        /// </summary>
        /// <param name="vm">コマンドパラメータ</param>
        public LayoutControlViewModelEventArgs(LayoutControlViewModel vm)
        {
            // Stores the reference as given, null included; the private setter keeps it fixed for
            // the event's lifetime.
            this.ViewModel = vm;
        }
        #endregion
    }
}
