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

        #region 記録する対象
        /// <summary>
        /// 通常の値
        /// </summary>
        Normal,

        /// <summary>
        /// 値
        /// </summary>
        Value,

        /// <summary>
        /// プロパティ
        /// </summary>
        Property,

        /// <summary>
        /// 状態
        /// </summary>
        Status,

        /// <summary>
        /// 仮想の状態
        /// </summary>
        VirtualStatus,

        /// <summary>
        /// データ
        /// </summary>
        Data,

        /// <summary>
        /// 所有者のデータ
        /// </summary>
        OwnerData,

        /// <summary>
        /// 追跡する値
        /// </summary>
        Track,

        /// <summary>
        /// 自身の値
        /// </summary>
        Self,

        /// <summary>
        /// 画面の状態
        /// </summary>
        UIState,

        /// <summary>
        /// レイアウトコントロール
        /// </summary>
        LayoutControl,

        /// <summary>
        /// 子
        /// </summary>
        Child,

        /// <summary>
        /// 複合
        /// </summary>
        Complex,

        /// <summary>
        /// オブジェクト
        /// </summary>
        Obj,

        /// <summary>
        /// 共有
        /// </summary>
        Share,

        /// <summary>
        /// リスト
        /// </summary>
        List,
        #endregion
    }
}
