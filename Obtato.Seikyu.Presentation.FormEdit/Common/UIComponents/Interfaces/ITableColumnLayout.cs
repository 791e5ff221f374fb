namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の列の構成を持つ部品
    /// </summary>
    public interface ITableColumnLayout
    {
        /// <summary>
        /// 列幅
        /// </summary>
        double ColumnWidth { get; set; }

        /// <summary>
        /// 列の設定を使用するか
        /// </summary>
        bool IsUseTableColumn { get; }
    }
}
