namespace Obtato.Seikyu.BizLogic.Undo
{
    using Obtato.Common.Core;

    /// <summary>
    /// 対象の種別
    /// </summary>
    [CoverageExclusive("外部環境との依存関係が強いため")]
    public enum TargetType
    {
        #region StatusType
        /// <summary>
        /// 無視
        /// </summary>
        Ignore,

        /// <summary>
        /// 停止
        /// </summary>
        Stop,

        /// <summary>
        /// 進行
        /// </summary>
        Advance,
        #endregion
    }
}
