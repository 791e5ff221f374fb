namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// データ編集画面に出すエラーポップアップの種類
    /// </summary>
    public enum PopupErrorType
    {
        /// <summary>
        /// 消費税
        /// </summary>
        Shouhizei,

        /// <summary>
        /// 税別の消費税
        /// </summary>
        ZeibetuShouhizei,

        /// <summary>
        /// 復興特別所得税
        /// </summary>
        FukkoTokubetuZei,

        /// <summary>
        /// 端数処理
        /// </summary>
        Rounding,

        /// <summary>
        /// 税率
        /// </summary>
        TaxError,

        /// <summary>
        /// レイアウトの変更
        /// </summary>
        ChangeLayoutError,
    }
}
