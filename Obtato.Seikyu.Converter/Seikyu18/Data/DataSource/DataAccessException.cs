/*
 * Defines two exceptions: DataAccessException, which QueryProviderBase uses to wrap query
 * failures, and DataException for stored data that is not as expected.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource
{
    using System;

    /// <summary>
    /// データアクセスで起きた例外です。
    /// </summary>
    [Serializable]
    public class DataAccessException : Exception
    {
        public DataAccessException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original exception as InnerException; QueryProviderBase passes that
        /// exception's message in as this one's message.
        /// </summary>
        public DataAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// 保存データが想定どおりでないときの例外です。
    /// </summary>
    [Serializable]
    public class DataException : Exception
    {
        public DataException(string message)
            : base(message)
        {
        }
    }
}
