/*
 * Signals a failed data conversion; the three constructors pass the message and the inner
 * exception straight through to Exception.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// データ変換に失敗したことを表す例外。
    /// </summary>
    public class ConverterException : Exception
    {
        public ConverterException()
        {
        }

        public ConverterException(string message)
            : base(message)
        {
        }

        public ConverterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
