using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// サービスエージェント(レジストリ、ファイル、外部サービス)の処理で発生した例外。
    /// The original error, when there is one, is kept as the inner exception.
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
}
