/*
 * Custom attribute that can only be placed on classes and enums. It marks a type to be left out of
 * coverage analysis and can carry an optional free-text reason, which is read back through Reason.
 */
#region

using System;

#endregion

namespace Obtato.Common.Core
{
    /// <summary>
    ///     対象のクラスをカバレッジ分析対象から除外するための属性です。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public class CoverageExclusiveAttribute : Attribute
    {
        #region property

        private readonly string _reason;

        #endregion

        #region construct

        /// <summary>
        ///     <see cref="CoverageExclusiveAttribute"/>のインスタンスを生成します。
        /// </summary>
        public CoverageExclusiveAttribute()
        {
        }

        /// <summary>
        ///     指定した理由を保持したを<see cref="CoverageExclusiveAttribute"/>のインスタンスを生成します。
        /// </summary>
        /// <param name="reason">除外理由</param>
        public CoverageExclusiveAttribute(string reason)
        {
            _reason = reason;
        }

        /// <summary>
        /// Read-only. It returns null when the parameterless constructor was used, because _reason
        /// is then never assigned.
        /// </summary>
        public string Reason
        {
            get { return _reason; }
        }

        #endregion
    }
}
