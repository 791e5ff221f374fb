/*
 * Defines the exception the data access layer raises for its own failures, optionally wrapping the
 * underlying cause as the inner exception.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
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
}
