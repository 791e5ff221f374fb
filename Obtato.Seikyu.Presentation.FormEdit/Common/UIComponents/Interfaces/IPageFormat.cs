namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;

    /// <summary>
    /// ページ番号の書式を持つ部品
    /// </summary>
    public interface IPageFormat
    {
        /// <summary>
        /// ページ番号の書式
        /// </summary>
        NumberOfPagesFormat NumberOfPagesFormat { get; set; }

        /// <summary>
        /// 現在のページ番号
        /// </summary>
        int CurrentPageNo { get; set; }

        /// <summary>
        /// ページ数
        /// </summary>
        int PageSize { get; set; }
    }
}
