namespace Obtato.CommonApp.CCProxy
{
    /// <summary>
    /// 処理結果の種別
    /// </summary>
    public enum ResultType
    {
        /// <summary>成功</summary>
        OK,
        /// <summary>失敗</summary>
        Error,
    }

    /// <summary>
    /// CCProxy の処理結果
    /// </summary>
    public class CCProxyResult
    {
        public CCProxyResult(ResultType resultType)
        {
            ResultType = resultType;
        }

        public ResultType ResultType { get; }
    }
}
