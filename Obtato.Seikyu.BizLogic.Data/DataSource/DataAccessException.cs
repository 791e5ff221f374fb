/*
 * Exception types for the data layer: DataAccessException reports data access failures and keeps
 * the SQLite exception as its inner exception when there is one, and NoConvertException records
 * whether the user should be told that a conversion was skipped.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// データアクセスで発生した例外
    /// </summary>
    [Serializable]
    public class DataAccessException : Exception
    {
        public DataAccessException(string message)
            : base(message)
        {
        }

        public DataAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// データのコンバートを行わなかった (上書きを取りやめた) ときの例外
    /// </summary>
    [Serializable]
    public class NoConvertException : Exception
    {
        /// <summary>
        /// エラーを利用者に知らせる場合 true
        /// </summary>
        public bool NotifyError { get; private set; }

        public NoConvertException(string message, bool notifyError)
            : base(message)
        {
            NotifyError = notifyError;
        }
    }
}
