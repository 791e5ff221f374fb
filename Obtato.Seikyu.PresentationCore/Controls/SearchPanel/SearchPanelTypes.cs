namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>日付の検索方法。</summary>
    public enum SearchDatePanelType
    {
        /// <summary>指定しない（すべて）。</summary>
        All,
        /// <summary>期間を指定する。</summary>
        Range,
        /// <summary>本日からの相対で指定する。</summary>
        Relative,
    }

    /// <summary>相対指定の日付の単位。</summary>
    public enum SearchDatePanelRelativeUnit
    {
        /// <summary>日。</summary>
        Day,
        /// <summary>月。</summary>
        Month,
        /// <summary>年。</summary>
        Year,
    }

    /// <summary>評価（ランク）の検索方法。</summary>
    public enum SearchRatingPanelType
    {
        /// <summary>指定しない（すべて）。</summary>
        All,
        /// <summary>範囲を指定する。</summary>
        Range,
    }
}
