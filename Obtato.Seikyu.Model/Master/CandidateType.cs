namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 入力候補の種類
    /// </summary>
    public enum CandidateType
    {
        /// <summary>得意先</summary>
        InputCustomerCandidate,
        /// <summary>商品</summary>
        InputProductCandidate,
        /// <summary>汎用入力</summary>
        InputGeneralCandidate,
    }
}
