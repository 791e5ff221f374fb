/*
 * Maps rows of the core info tables to classes through LINQ to SQL attributes. Each Table
 * attribute names the database table, and each Column property with no Name is filled from the
 * column of the same name, so renaming a property breaks its mapping. Only the columns declared
 * here are read, and other columns of these tables are left out of queries.
 */
using System;
using System.Data.Linq.Mapping;

namespace Obtato.Seikyu.Converter.Seikyu16.Model
{
    // 基幹情報テーブルの行。LINQ to SQL で読み、DbCommands で書く。

    [Table(Name = "FormInfo")]
    public class FormInfo
    {
        /// <summary>
        /// The primary key lets a DataContext track rows by identity, and most classes here map
        /// nothing but this key.
        /// </summary>
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    [Table(Name = "FormHistoryInfo")]
    public class FormHistoryInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    [Table(Name = "FormTemplateInfo")]
    public class FormTemplateInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    [Table(Name = "LayoutTemplateInfo")]
    public class LayoutTemplateInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        /// <summary>表示順(IDENTITY 列)</summary>
        [Column]
        public int OrderNo { get; set; }
    }

    [Table(Name = "CustomerInfo")]
    public class CustomerInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }

    [Table(Name = "ProductInfo")]
    public class ProductInfo
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }
    }


    [Table(Name = "SeikyuVersion")]
    public class SeikyuVersion
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public string DataVersion { get; set; }
    }

    [Table(Name = "TaxType")]
    public class TaxType
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public int OrderNo { get; set; }
    }

    [Table(Name = "TaxRate")]
    public class TaxRate
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        /// <summary>
        /// TaxTypeID and TaxRateTypeID are Guids of the same type as the keys of TaxType and
        /// TaxRateType. No association attribute links them, so any join has to be written in the
        /// query.
        /// </summary>
        [Column]
        public Guid TaxTypeID { get; set; }

        [Column]
        public Guid TaxRateTypeID { get; set; }

        [Column]
        public DateTime FromDate { get; set; }
    }

    [Table(Name = "TaxRateType")]
    public class TaxRateType
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        /// <summary>
        /// Held as decimal so the rate is kept exactly as stored.
        /// </summary>
        [Column]
        public decimal TaxRate { get; set; }

        [Column]
        public int OrderNo { get; set; }
    }
}
