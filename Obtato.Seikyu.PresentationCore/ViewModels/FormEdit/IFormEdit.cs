namespace Obtato.Seikyu.PresentationCore.ViewModels.FormEdit
{
    /// <summary>
    /// 帳票編集タブ。
    /// </summary>
    public partial interface IFormEdit : IWorkspace
    {
        /// <summary>プリンタドライバが設定されているか。</summary>
        bool IsRegisterPrinterDriver();

        /// <summary>印刷プレビューを表示しているときのページ数。表示していなければ 0。</summary>
        int GetPreviewPages();
    }
}
