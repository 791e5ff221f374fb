namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 罫線の種類
    /// </summary>
    public enum LineType
    {
        /// <summary>実線(太さ1)</summary>
        Solid,
        /// <summary>線なし</summary>
        No,
        /// <summary>点線</summary>
        Dot,
        /// <summary>破線</summary>
        Dash,
        /// <summary>太線(太さ3)</summary>
        太線,
        /// <summary>長破線</summary>
        LongDash,
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify,
    }

    public enum StringOrientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// ボックスのデータの種類。Set はデータに結び付いた(流し込み)ボックス、String は固定の文字。
    /// </summary>
    public enum BoxDataType
    {
        Set,
        String,
        None,
    }

    /// <summary>
    /// ボックスの書式の種類
    /// </summary>
    public enum BoxFormatType
    {
        UserDefined,
        Num,
        Date,
        Pagination,
    }

    /// <summary>
    /// 画像の用途
    /// </summary>
    public enum ImageUseType
    {
        UserSpecific,
        PublisherName,
        Thumbnail,
    }

    /// <summary>
    /// 用紙サイズ
    /// </summary>
    public enum PageSize
    {
        A4,
        A4horizontal,
        A5horizontal,
        A5,
        Other,
    }

    /// <summary>
    /// 印刷プレビューで一度に作るページ数
    /// </summary>
    public enum PrintPreviewPageCount
    {
        OnePage,
        LowSize,
        HighSize,
    }

    /// <summary>
    /// レイアウトテンプレートのキャッシュ状態。起動時は NotCached で、読み込みが終わると Cached になる。
    /// </summary>
    public enum LayoutTemplateCacheStatus
    {
        NotCached,
        Cached,
    }

    /// <summary>
    /// レイアウトの種類(セクション / タイル)
    /// </summary>
    public enum LayoutType
    {
        Section,
        Tile,
    }
}
