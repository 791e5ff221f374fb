using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 商品の検索用の情報(商品 1 件に 1 行)。入力候補の検索と並べ替え、表示単価の計算に使う。
    /// </summary>
    [Serializable]
    public class ProductInfo
    {
        /// <summary>商品の ID</summary>
        public Guid ID { get; set; }

        /// <summary>商品コード</summary>
        public string ProductCode { get; set; }

        /// <summary>商品名</summary>
        public string ProductName { get; set; }

        /// <summary>税込単価</summary>
        public decimal? EachWithTax { get; set; }

        /// <summary>税抜単価</summary>
        public decimal? EachWithoutTax { get; set; }

        /// <summary>税区分の ID</summary>
        public Guid TaxTypeID { get; set; }

        /// <summary>メモ</summary>
        public string Memo { get; set; }

        /// <summary>並び順(よく使うものほど大きい。頻度スコア)</summary>
        public int OrderNo { get; set; }
    }
}
