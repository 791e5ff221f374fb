/*
 * Exception thrown when a business operation fails; it carries the name of the failed item and the
 * exception that caused it.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Commands
{
    /// <summary>
    /// 業務処理に失敗したときの例外。失敗した項目の名前と元の例外を持つ。
    /// </summary>
    [Serializable]
    public class BizCommandException : Exception
    {
        /// <summary>
        /// Reuses the inner exception's message, or passes null when innerException is null.
        /// </summary>
        public BizCommandException(Exception innerException, string item)
            : base(innerException != null ? innerException.Message : null, innerException)
        {
            this.Item = item;
        }

        /// <summary>失敗した項目の名前。</summary>
        public string Item { get; private set; }
    }
}
