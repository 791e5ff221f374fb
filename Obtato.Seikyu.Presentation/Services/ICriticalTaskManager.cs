/*
 * Contract for raising and clearing a flag around work that must finish.
 */
namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 中断できない処理(データの作成・復元など)の実行中かどうかを知らせる。実行中はログオフ・シャットダウンを止める。
    /// </summary>
    public interface ICriticalTaskManager
    {
        void SetExecutingCriticalTask(bool executing);
    }
}
