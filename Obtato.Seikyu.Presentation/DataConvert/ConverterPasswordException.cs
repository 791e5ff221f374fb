using System;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.DataConvert
{
    /// <summary>
    /// データ変換パスワードチェックエラー Exception
    /// </summary>
    [CoverageExclusiveAttribute("Exceptionクラスのため")]
    public class ConverterPasswordException : System.Exception
    {
        /// <summary>
        /// データ変換パスワードチェックエラー初期化
        /// </summary>
        public ConverterPasswordException()
        {
        }

        /// <summary>
        /// データ変換パスワードチェックエラー初期化
        /// </summary>
        public ConverterPasswordException(string messge)
            : base(messge)
        {
        }

        /// <summary>
        /// データ変換パスワードチェックエラー初期化
        /// </summary>
        public ConverterPasswordException(string messge, Exception exception)
            : base(messge, exception)
        {
        }
    }
}
