using System;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 名前で登録した画面を、ビューモデルを DataContext にして表示するサービス。
    /// </summary>
    public interface IUIVisualizerService
    {
        /// <summary>画面の型を名前で登録する。</summary>
        void Register(string key, Type winType);

        /// <summary>登録した画面をモードレスで表示する。</summary>
        /// <param name="key">登録名。</param>
        /// <param name="state">画面の DataContext にするビューモデル。</param>
        /// <param name="setOwner">表示中の画面を親にするかどうか。</param>
        /// <param name="completedProc">画面が閉じたときに呼ばれる処理。不要なら null。</param>
        void Show(string key, object state, bool setOwner, EventHandler completedProc);

        /// <summary>登録した画面をモーダルで表示し、ダイアログの結果を返す。</summary>
        bool? ShowDialog(string key, object state);
    }
}
