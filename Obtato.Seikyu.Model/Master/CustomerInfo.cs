using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 得意先の検索用の情報(得意先 1 件に 1 行)。入力候補の検索と並べ替えに使う。
    /// </summary>
    [Serializable]
    public class CustomerInfo
    {
        /// <summary>得意先の ID</summary>
        public Guid ID { get; set; }

        /// <summary>得意先コード</summary>
        public string CustomerCode { get; set; }

        /// <summary>得意先名</summary>
        public string CustomerName { get; set; }

        /// <summary>メモ</summary>
        public string Memo { get; set; }

        /// <summary>並び順(よく使うものほど大きい。頻度スコア)</summary>
        public int OrderNo { get; set; }
    }
}
