namespace Obtato.Seikyu.PresentationCore.ViewModels.FormEdit
{
    /// <summary>
    /// 印刷プレビューのページ数確認の引数。
    /// </summary>
    public interface IPrintPreviewArgs
    {
        /// <summary>確認を求めた帳票編集。</summary>
        IFormEdit Source { get; }

        /// <summary>ほかのタブで開いている印刷プレビューのページ数。</summary>
        int OtherTabOpenPreviewPage { get; set; }
    }
}
