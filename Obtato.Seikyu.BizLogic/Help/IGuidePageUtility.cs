namespace Obtato.Seikyu.BizLogic.Help
{
    /// <summary>
    /// ガイドページ表示
    /// </summary>
    public interface IGuidePageUtility
    {
        /// <summary>
        /// ガイドページを表示します。
        /// </summary>
        void ShowGuide();

        /// <summary>
        /// 軽減税率ガイドページを表示します。
        /// </summary>
        void ShowKeigenGuide();

        /// <summary>
        /// 税区分ガイドページを表示します。
        /// </summary>
        void ShowTaxDivGuide();
    }
}
