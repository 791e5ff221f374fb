namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// ページ番号の書式
    /// </summary>
    public enum NumberOfPagesFormat
    {
        /// <summary>
        /// 現在のページ（1）
        /// </summary>
        Current,

        /// <summary>
        /// 現在のページ/総ページ数（1/2）
        /// </summary>
        CurrentSlashTotal,

        /// <summary>
        /// ハイフン付きの現在のページ/総ページ数（- 1/2 -）
        /// </summary>
        CurrentSlashTotalWithHyphen,
    }
}
