namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の明細フッター行の構成を持つ部品
    /// </summary>
    public interface ITableItemFooterRowLayout
    {
        /// <summary>
        /// 明細フッター行の種類
        /// </summary>
        Obtato.Seikyu.Model.ItemFooterType ItemFooterType { get; set; }

        /// <summary>
        /// 明細フッター行の文字列
        /// </summary>
        string Text { get; set; }
    }
}
