/*
 * Switches the application-wide cursor override and keeps one level of history: setting null, then
 * Wait, then Arrow leaves PrevCursor at Wait, and the first null is lost.
 */
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// Mouse.OverrideCursor で画面全体のカーソルを切り替える。設定前のカーソルを PrevCursor に覚える。
    /// </summary>
    public class CursorManager : ICursorManager
    {
        public Cursor Cursor
        {
            get { return Mouse.OverrideCursor; }
            set
            {
                this.PrevCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = value;
            }
        }

        public Cursor PrevCursor { get; private set; }
    }
}
