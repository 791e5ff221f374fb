namespace Obtato.Seikyu.BizLogic.Undo
{
    using System;

    using Obtato.Common.Core;

    /// <summary>
    /// 階層の対象を指定する属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    [CoverageExclusive("外部環境との依存関係が強いため")]
    public class HierarchyAttribute : Attribute
    {
        /// <summary>
        /// 対象の種別を取得・設定します。
        /// </summary>
        public TargetType StatusType { get; set; }

        /// <summary>
        /// リスト順序かを取得・設定します。
        /// </summary>
        public bool IsListOrder { get; set; }
    }
}
