/*
 * Exception type for presentation-layer failures that carries only a message and no inner
 * exception.
 */
using System;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 画面側の処理を続けられないときの例外(IPC の二重起動、認証エラーなど)。
    /// </summary>
    [Serializable]
    public class PresentationException : Exception
    {
        public PresentationException(string message)
            : base(message)
        {
        }
    }
}
