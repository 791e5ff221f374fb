namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// レイアウトテンプレートのキャッシュが済んだかを確かめる。
    /// </summary>
    public partial interface ILayoutTemplateCacheCheckService
    {
        /// <summary>キャッシュが済むまで待つ。</summary>
        void WaiteLayoutTemolateCached();
    }
}
