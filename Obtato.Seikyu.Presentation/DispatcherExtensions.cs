using System;
using System.Windows.Threading;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// Dispatcher の補助
    /// </summary>
    public static class DispatcherExtensions
    {
        /// <summary>
        /// 呼び出し元が Dispatcher のスレッドならそのまま実行し、別スレッドなら Dispatcher のスレッドで実行する (終わるまで待つ)。
        /// </summary>
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
