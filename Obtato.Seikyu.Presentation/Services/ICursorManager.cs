using System.Windows.Input;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 画面全体のマウスカーソルを切り替える。
    /// </summary>
    public interface ICursorManager
    {
        /// <summary>画面全体のカーソル。null で各要素のカーソルに戻る。</summary>
        Cursor Cursor { get; set; }

        /// <summary>最後に Cursor を設定する前のカーソル。</summary>
        Cursor PrevCursor { get; }
    }
}
