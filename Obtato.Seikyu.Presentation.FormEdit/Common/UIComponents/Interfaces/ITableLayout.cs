namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の構成を持つ部品
    /// </summary>
    public interface ITableLayout
    {
        /// <summary>
        /// 表の構成
        /// </summary>
        TableLayoutArgsViewModel TableLayout { get; }

        /// <summary>
        /// 列の設定を使用するか
        /// </summary>
        bool IsUseTableColumn { get; }

        /// <summary>
        /// 行の設定を使用するか
        /// </summary>
        bool IsUseTableRow { get; }

        /// <summary>
        /// フッターの設定を使用するか
        /// </summary>
        bool IsUseTableFooter { get; }
    }
}
