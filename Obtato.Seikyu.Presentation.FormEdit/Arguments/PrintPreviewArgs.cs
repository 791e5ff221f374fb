using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// 印刷プレビュー時用のひきすう
    /// 自身のタブで印刷プレビュー時と、
    /// その他のタブで印刷プレビュー時では、引数の内容を変更する必要がでてくるため、
    /// 専用のプロパティを作成
    /// 拡張性を見据え、Viewmodelに公開しているよりシンプルなインターフェースで実装
    /// データも通常印刷で必要な最低限のデータのみ保持する様にし実装では
    /// FormEditViewModel.Body_Layout(自身のタブで印刷プレビュー時)、
    /// FormEditViewModel.Body_Formを切り替え更新する。
    /// </summary>
    /// <seealso cref="Obtato.Seikyu.PresentationCore.ViewModels.FormEdit.IPrintPreviewArgs" />
    public class PrintPreviewArgs : IPrintPreviewArgs
    {
        /// <summary>
        /// 印刷ファイルの元
        /// </summary>
        public IFormEdit Source { get; private set; }

        /// <summary>
        /// その他のタブの印刷プレビュー時のページを開く場合に設定
        /// （２ページ目を開く場合は１を設定）
        /// </summary>
        public int OtherTabOpenPreviewPage { get; set; }

        /// <summary>
        /// 印刷プレビュー時用コンストラクタ
        /// </summary>
        /// <param name="formEditViewModel">印刷対象のフォームエディタViewModel</param>
        public PrintPreviewArgs(IFormEdit formEditViewModel)
        {
            // The source is stored by reference, so the preview reads its current state, not a
            // snapshot.
            Source = formEditViewModel;
            // The page index is zero-based. 0 opens the first page, and 2 would open the third.
            OtherTabOpenPreviewPage = 0;
        }
    }
}
