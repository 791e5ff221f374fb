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
        double Width { get; set; }

        /// <summary>
        /// 高さ
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// 1ページ目だけに出すか
        /// </summary>
        bool IsFirstPageOnly { get; set; }

        /// <summary>
        /// 最終ページだけに出すか
        /// </summary>
        bool IsLastPageOnly { get; set; }

        /// <summary>
        /// レイアウトの設定を使用するか
        /// </summary>
        bool IsUseLayout { get; }

        /// <summary>
        /// 座標を使用するか
        /// </summary>
        bool IsUseCoordinate { get; }

        /// <summary>
        /// 高さを使用するか
        /// </summary>
        bool IsUseHeight { get; }

        /// <summary>
        /// 幅を使用するか
        /// </summary>
        bool IsUseWidth { get; }

        /// <summary>
        /// ページ指定を使用するか
        /// </summary>
        bool IsUsePageOnly { get; }

        /// <summary>
        /// X座標
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// Y座標
        /// </summary>
        double Y { get; set; }
    }
}
