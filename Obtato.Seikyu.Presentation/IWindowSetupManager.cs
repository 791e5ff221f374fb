/*
 * Declares a single parameterless Setup step for window initialization.
 */
namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// ウィンドウ初期化設定処理クラスのインターフェース
    /// </summary>
    public interface IWindowSetupManager
    {
        void Setup();
    }
}
