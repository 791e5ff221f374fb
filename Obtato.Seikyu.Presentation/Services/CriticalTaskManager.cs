/*
 * Sets the critical-task flag on whichever MainWindowViewModel the Unity container returns; the
 * container is asked again on every call.
 */
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.MainWindow;
using Unity;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 実行中の印をメイン画面のビューモデルに付ける(App.OnSessionEnding がそれを見る)。
    /// </summary>
    public class CriticalTaskManager : ICriticalTaskManager
    {
        public void SetExecutingCriticalTask(bool executing)
        {
            UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>().ExecutingCriticalTask = executing;
        }
    }
}
