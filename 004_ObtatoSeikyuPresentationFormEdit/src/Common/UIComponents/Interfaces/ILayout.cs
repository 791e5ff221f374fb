namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 位置と大きさを持つ部品
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// 幅
        /// </summary>
        double Width { get; }

        /// <summary>
        /// 高さ
        /// </summary>
        double Height { get; }

        /// <summary>
        /// 1ページ目だけに出すか
        /// </summary>
        bool IsFirstPageOnly { get; set; }

        /// <summary>
        /// 最終ページだけに出すか
        /// </summary>
        bool IsLastPageOnly { get; set; }
    }
}
