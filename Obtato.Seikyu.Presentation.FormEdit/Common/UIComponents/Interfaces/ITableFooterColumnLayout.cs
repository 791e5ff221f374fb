namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表のフッター列の構成を持つ部品
    /// </summary>
    public interface ITableFooterColumnLayout
    {
        /// <summary>
        /// 源泉徴収税額が空のとき列を隠すか
        /// </summary>
        bool ColumnHideIfGensenEmpty { get; set; }

        /// <summary>
        /// 源泉徴収税額が空のとき列を隠す設定を使用するか
        /// </summary>
        bool IsUseColumnHideIfGensenEmpty { get; }
    }
}
