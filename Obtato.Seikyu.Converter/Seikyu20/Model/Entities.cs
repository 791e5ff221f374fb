/*
 * Declares the serializable settings and master-data models: customers and products with usage
 * history and a rating, input candidates, favorites, recent forms, and a Setting object grouping
 * user, form, account and data-management options. The types only hold values; nothing in them
 * computes the frecency score or checks ranges.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
    /// <summary>
    /// 入力履歴 (使用回数と使用日時) を持つモデル
    /// </summary>
    public interface IFrecency
    {
        /// <summary>
        /// 頻度スコア (使用回数と使用日時から計算)
        /// </summary>
        int FrecencyScore { get; set; }

        /// <summary>
        /// 使用回数
        /// </summary>
        int UsedCount { get; set; }

        /// <summary>
        /// 使用日時 (新しいものから)
        /// </summary>
        ObservableCollection<DateTime> UsedDates { get; set; }
    }

    /// <summary>
    /// 入力履歴と評価を持つモデル
    /// </summary>
    public interface IFrecencyWithRating : IFrecency
    {
        /// <summary>
        /// 評価 (1～5)
        /// </summary>
        int Rating { get; set; }
    }

    /// <summary>
    /// お客様
    /// </summary>
    [Serializable]
    public class Customer : IFrecencyWithRating
    {
        /// <summary>
        /// None of these classes has a constructor, so every reference property, UsedDates
        /// included, starts null and every DateTime starts at DateTime.MinValue until assigned.
        /// </summary>
        public Guid ID { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Nothing enforces the 1 to 5 range, and an unset Rating is 0.
        /// </summary>
        public int Rating { get; set; }
        /// <summary>
        /// Stored as a plain value; changing UsedCount or UsedDates leaves it as it was.
        /// </summary>
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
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
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool UserDefined { get; set; }
    }

    /// <summary>
    /// 品目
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
        /// Both prices are nullable, so either one can be absent independently of the other.
        /// </summary>
        public decimal? EachWithTax { get; set; }
        public decimal? EachWithoutTax { get; set; }
        /// <summary>
        /// A Guid, so an unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid TaxTypeID { get; set; }
        public string Memo { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public int Rating { get; set; }
        public bool UserDefined { get; set; }
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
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
        /// <summary>
        /// Keyed by FormID rather than an ID of its own; FormType, FormNo and CustomerName are held
        /// as values here, not as a reference to the form.
        /// </summary>
        public Guid FormID { get; set; }
        public FormType FormType { get; set; }
        public string FormNo { get; set; }
        public string CustomerName { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>
    /// 汎用入力 (担当者、概要、見積書の各項目の入力候補)
    /// </summary>
    [Serializable]
    public class GeneralInput
    {
        /// <summary>
        /// Carries the same three usage properties as IFrecency but does not implement it, so code
        /// typed to IFrecency cannot accept a GeneralInput.
        /// </summary>
        public string Text { get; set; }
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
    }

    /// <summary>
    /// 設定
    /// </summary>
    [Serializable]
    public class Setting
    {
        /// <summary>
        /// Each section is a separate object and stays null until assigned, so a Setting created
        /// empty has none of them.
        /// </summary>
        public UserSetting UserSetting { get; set; }
        public FormOption FormOption { get; set; }
        public UserInfo UserInfo { get; set; }
        public AccountInfo AccountInfo { get; set; }

        /// <summary>
        /// 事業所データの設定
        /// </summary>
        public DataManagementSetting DataManagement { get; set; }
    }

    /// <summary>
    /// 利用者の設定
    /// </summary>
    [Serializable]
    public class UserSetting
    {
        public Menu Menu { get; set; }
    }

    /// <summary>
    /// メニュー
    /// </summary>
    [Serializable]
    public class Menu
    {
        /// <summary>
        /// The element type is MenuCategoryBase, so serializing a Menu needs every category's
        /// runtime type to be serializable as well.
        /// </summary>
        public ObservableCollection<MenuCategoryBase> MenuCategories { get; set; }
    }

    /// <summary>
    /// 帳票の作成に関する設定
    /// </summary>
    [Serializable]
    public class FormOption
    {
        /// <summary>
        /// Basic and tax rounding are chosen independently and are non-nullable here, while a
        /// form's own Rounding is nullable.
        /// </summary>
        public FractionHandling BasicFractionHandling { get; set; }
        public FractionHandling TaxFractionHandling { get; set; }
        public TaxCounting DefaultTaxCounting { get; set; }
        public bool FormSerialNo { get; set; }
        public PrintPreviewPageCount PrintPreviewPageCount { get; set; }
        public bool CustomerAutoSave { get; set; }
        public bool ProductAutoSave { get; set; }
        public bool ShowFormTotal { get; set; }
        public bool ShowTaxWarning { get; set; }
        public bool ShowCandidateTab { get; set; }
        public bool ShowTaxBySubtotal { get; set; }
    }

    /// <summary>
    /// 振込先
    /// </summary>
    [Serializable]
    public class AccountInfo
    {
        /// <summary>
        /// All held as strings, so codes and the account number keep any leading zeros.
        /// </summary>
        public string BankName { get; set; }
        public string BankKana { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        public string BranchKana { get; set; }
        public string BranchCode { get; set; }
        public string AccountType { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string AccountKana { get; set; }
    }

    /// <summary>
    /// 自社情報
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// FormBase has its own fields for these values, with Own added before Zip, the addresses,
        /// Tel and Fax.
        /// </summary>
        public string BusinessName { get; set; }
        public string BusinessNumber { get; set; }
        public string Zip { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
    }

    /// <summary>
    /// 事業所データの設定
    /// </summary>
    [Serializable]
    public class DataManagementSetting
    {
        /// <summary>
        /// 事業所データのパスワード (暗号化した文字列。空の場合はパスワードなし)
        /// </summary>
        public string Password { get; set; }
    }

    /// <summary>
    /// 各種統計
    /// </summary>
    [Serializable]
    public class Statics
    {
        /// <summary>
        /// Nullable, so it stays null until a date is set.
        /// </summary>
        public DateTime? LastFormDate { get; set; }
    }

    /// <summary>
    /// 宅配送り状のフォーム設定
    /// </summary>
    [Serializable]
    public class CourierFormSetting
    {
        /// <summary>
        /// フォーム情報の XML
        /// </summary>
        public string Data { get; set; }
    }
}
