using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 権限不足(レジストリ、作業フォルダー)による例外。
    /// Derives from DataServiceException, so catch this before the base type.
    /// </summary>
    [Serializable]
    public class SecurityRelatedException : DataServiceException
    {
        public SecurityRelatedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
