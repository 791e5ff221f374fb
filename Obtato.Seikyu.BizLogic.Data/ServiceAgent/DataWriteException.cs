/*
 * An exception for a failed data write, derived from DataServiceException, carrying a message and
 * the inner exception that caused it.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// データの書き込みに失敗したときの例外
    /// </summary>
    [Serializable]
    public class DataWriteException : DataServiceException
    {
        public DataWriteException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
