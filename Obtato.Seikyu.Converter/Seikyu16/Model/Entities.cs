/*
 * Holds the serializable model classes for input history, customers, products, favourites,
 * recently created forms and statistics. They are stored as BinaryFormatter graphs inside Storage
 * rows, which write the backing fields of these auto-properties. Renaming a property or moving a
 * class out of this namespace therefore changes what existing data deserializes into.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu16.Model
{
    /// <summary>
    /// 入力履歴(使用回数、使用日時)を持つモデル
    /// </summary>
    public interface IFrecency
    {
        /// <summary>
        /// Customer, Product and SalesPersonSealWithFrecency implement this. GeneralInput has the
        /// same members but does not implement it, so it cannot be passed where an IFrecency is
        /// expected.
        /// </summary>
        int UsedCount { get; set; }
        ObservableCollection<DateTime> UsedDates { get; set; }
        int FrecencyScore { get; set; }
    }

    /// <summary>
    /// 入力履歴と評価を持つモデル
    /// </summary>
    public interface IFrecencyWithRating : IFrecency
    {
        /// <summary>
        /// Rating is the only member added over IFrecency.
        /// </summary>
        int Rating { get; set; }
    }

    /// <summary>
    /// 汎用入力(件名、摘要、担当者など)
    /// </summary>
    [Serializable]
    public class GeneralInput
    {
        public string Text { get; set; }
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
    }

    /// <summary>
    /// 得意先
    /// </summary>
    [Serializable]
    public class Customer : IFrecencyWithRating
    {
        public Guid ID { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
        public int FrecencyScore { get; set; }
        public int Rating { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerKana { get; set; }
        public string Zip { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }
        public string ContactPerson { get; set; }
        public string Title { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// DateCreated and DateUpdated are non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool UserDefined { get; set; }
    }

    /// <summary>
    /// 商品
    /// </summary>
    [Serializable]
    public class Product : IFrecencyWithRating
    {
        public Guid ID { get; set; }
        public string ProductCode { get; set; }
        public string ProductKana { get; set; }
        public string ProductName { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Both prices are nullable and independent; nothing here derives one from the other or
        /// from TaxTypeID.
        /// </summary>
        public decimal? EachWithTax { get; set; }
        public decimal? EachWithoutTax { get; set; }
        public Guid TaxTypeID { get; set; }
        public string Memo { get; set; }
        public DateTime DateUpdated { get; set; }
        public DateTime DateCreated { get; set; }
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
        public int Rating { get; set; }
        public bool UserDefined { get; set; }
    }

    /// <summary>
    /// お気に入り検索
    /// </summary>
    [Serializable]
    public class Favorite
    {
        public Guid ID { get; set; }
    }

    /// <summary>
    /// 最近作成した帳票
    /// </summary>
    [Serializable]
    public class RecentlyCreatedForm
    {
        public Guid FormID { get; set; }
        /// <summary>
        /// FormType is kept as the enum's number in stored data, so the member order in Enums.cs
        /// matters here.
        /// </summary>
        public FormType FormType { get; set; }
        public string FormNo { get; set; }
        public string CustomerName { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>
    /// 統計情報
    /// </summary>
    [Serializable]
    public class Statics
    {
        /// <summary>
        /// Null when no date has been recorded.
        /// </summary>
        public DateTime? LastFormDate { get; set; }
    }
}
