using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 明細書(レイアウト)のインポート画面。帳票編集 (FormEdit) が実装し、コンテナに登録する。
    /// </summary>
    public interface IImportLayoutDialog
    {
        /// <summary>
        /// インポート画面を表示する。
        /// </summary>
        /// <param name="filePath">取り込むファイル (空なら画面で選ぶ)</param>
        /// <param name="owner">表示元のワークスペース</param>
        void ShowDialog(string filePath, IWorkspace owner);
    }
}
