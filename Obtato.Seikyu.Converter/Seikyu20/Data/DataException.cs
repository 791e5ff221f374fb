/*
 * Defines an exception for failures while reading or writing data, built from a message only.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// データの読み書きで発生した例外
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
