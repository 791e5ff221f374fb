/*
 * An exception derived directly from Exception for a failed license check, carrying only a message
 * and no inner exception.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ライセンス認証に失敗した例外。起動時の認証(署名の確認、オンライン認証)が投げ、アプリケーションは
    /// メッセージを出さずに終了する。
    /// </summary>
    [Serializable]
    public class InvalidLicenseAuthException : Exception
    {
        public InvalidLicenseAuthException(string message)
            : base(message)
        {
        }
    }
}
