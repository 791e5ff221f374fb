namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// タイル（複数面付け）の帳票
    /// </summary>
    public interface ITile
    {
        /// <summary>
        /// 上下の余白
        /// </summary>
        double TopBottomMargin { get; set; }

        /// <summary>
        /// 左右の余白
        /// </summary>
        double RightLeftMargin { get; set; }

        /// <summary>
        /// 列数
        /// </summary>
        int ColumnCount { get; set; }

        /// <summary>
        /// 行数
        /// </summary>
        int RowCount { get; set; }
    }
}
