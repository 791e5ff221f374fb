/*
 * LINQ to SQL entity classes for database tables: each Table attribute names the table and each
 * Column attribute maps a property to a column of the same name. Several classes map only their
 * key column.
 */
using System;
using System.Data.Linq.Mapping;

namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
    /// <summary>
    /// データのバージョン
    /// </summary>
    [Serializable]
    [Table(Name = "SeikyuVersion")]
    public class SeikyuVersion
    {
        /// <summary>
        /// LINQ to SQL uses the primary key to identify rows for change tracking, updates and
        /// deletes.
        /// </summary>
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public string DataVersion { get; set; }
    }

    /// <summary>
    /// 税率区分
    /// </summary>
    [Serializable]
    [Table(Name = "TaxRateType")]
    public class TaxRateType
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        /// <summary>
        /// Mapped to a decimal column, so the rate is held exactly rather than as a binary float.
        /// </summary>
        [Column]
        public decimal TaxRate { get; set; }

        [Column]
        public int OrderNo { get; set; }

        [Column]
        public bool Visibility { get; set; }

        [Column]
        public Guid TaxTypeID { get; set; }

        [Column]
        public DateTime FromDate { get; set; }
    }

    /// <summary>
    /// 画像
    /// </summary>
    [Serializable]
    [Table(Name = "Image")]
    public class Image
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public string Name { get; set; }

        /// <summary>
        /// The whole image is held in memory as one byte array.
        /// </summary>
        [Column]
        public byte[] ImageData { get; set; }
    }

    /// <summary>
    /// お客様情報テーブルの行
    /// </summary>
    [Table(Name = "CustomerInfo")]
    public class CustomerInfo
    {
        /// <summary>
        /// Only the key is mapped, and unlike the classes above this one has no Serializable
        /// attribute.
        /// </summary>
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 品目情報テーブルの行
    /// </summary>
    [Table(Name = "ProductInfo")]
    public class ProductInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 帳票情報テーブルの行
    /// </summary>
    [Table(Name = "FormInfo")]
    public class FormInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 帳票履歴情報テーブルの行
    /// </summary>
    [Table(Name = "FormHistoryInfo")]
    public class FormHistoryInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 帳票雛型情報テーブルの行
    /// </summary>
    [Table(Name = "FormTemplateInfo")]
    public class FormTemplateInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 帳票テンプレート (レイアウト) 情報テーブルの行
    /// </summary>
    [Table(Name = "LayoutTemplateInfo")]
    public class LayoutTemplateInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        /// <summary>
        /// 表示順 (登録時にデータベースが採番)
        /// </summary>
        [Column(IsDbGenerated = true)]
        public int OrderNo { get; set; }
    }
}
