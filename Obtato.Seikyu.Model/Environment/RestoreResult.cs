namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 事業所データの復元の結果
    /// </summary>
    public enum RestoreResult
    {
        /// <summary>復元した</summary>
        Success,
        /// <summary>復元しなかった(失敗、取り消し)</summary>
        Fail,
        /// <summary>開いている画面を閉じられなかった</summary>
        TabClearCansel,
    }
}
