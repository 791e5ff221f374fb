namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の行の構成を持つ部品
    /// </summary>
    public interface ITableRowLayout
    {
        /// <summary>
        /// 行の構成
        /// </summary>
        TableRowLayoutArgsViewModel TableRowLayout { get; }

        /// <summary>
        /// 行パネルの設定を使用するか
        /// </summary>
        bool IsUseTableRowPanel { get; }

        /// <summary>
        /// 行の設定を使用するか
        /// </summary>
        bool IsUseTableRow { get; }
    }
}
