/*
 * Defines the service-layer exception hierarchy. DataServiceException is the base, and the
 * license, read and write failures derive from it so a single catch can handle them all.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
    /// <summary>
    /// サービスの処理で発生した例外
    /// </summary>
    [Serializable]
    public class DataServiceException : Exception
    {
        public DataServiceException(string message)
            : base(message)
        {
        }

        public DataServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// ライセンス認証が無効な場合の例外
    /// </summary>
    [Serializable]
    public class InvalidLicenseAuthException : DataServiceException
    {
        public InvalidLicenseAuthException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// データの読み込みに失敗した場合の例外
    /// </summary>
    [Serializable]
    public class DataReadException : DataServiceException
    {
        /// <summary>
        /// Read and write failures must be created with the inner exception that caused them; the
        /// license exception carries only a message.
        /// </summary>
        public DataReadException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// データの書き込みに失敗した場合の例外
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
