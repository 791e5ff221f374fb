namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// 書式タブで表示を切り替えられる項目
    /// </summary>
    public enum FormatChangeItemType
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// 得意先コード
        /// </summary>
        CustomerCode,

        /// <summary>
        /// 得意先担当者部署
        /// </summary>
        CustomerDepartment,

        /// <summary>
        /// 得意先担当者役職
        /// </summary>
        CustomerPosition,

        /// <summary>
        /// 得意先担当者敬称
        /// </summary>
        CustomerTitle,

        /// <summary>
        /// 得意先の電話番号
        /// </summary>
        CustomerTel,

        /// <summary>
        /// 得意先のFAX番号
        /// </summary>
        CustomerFax,

        /// <summary>
        /// 自社宛名
        /// </summary>
        MailingHouse,

        /// <summary>
        /// 商品コード
        /// </summary>
        ProductCode,

        /// <summary>
        /// 税区分
        /// </summary>
        TaxTypeString,

        /// <summary>
        /// 消費税額
        /// </summary>
        ConsumptionTax,

        /// <summary>
        /// 税抜合計額
        /// </summary>
        TotalWithoutTax,

        /// <summary>
        /// 内消費税
        /// </summary>
        RecieptIncludedTax,

        /// <summary>
        /// ページ番号
        /// </summary>
        PageIndex,
    }
}
