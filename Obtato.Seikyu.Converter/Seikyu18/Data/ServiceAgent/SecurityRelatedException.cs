using System;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.Converter.Seikyu18.Data.ServiceAgent
{
    /// <summary>
    /// Webサービス関連の特殊な例外
    /// </summary>
    [Serializable]
    public class SecurityRelatedException : DataServiceException
    {
        /// <summary>
        /// InnerException付きメッセージから作成
        /// </summary>
        public SecurityRelatedException(string message, Exception inner) : base(message, inner) { }
    }
}
