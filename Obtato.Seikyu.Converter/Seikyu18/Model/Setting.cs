/*
 * Holds the application settings as serializable data. Setting groups the user menu settings, form
 * options, business information, a ReduceSetting and account details. The menu is a list of
 * categories holding menu items, and each item's action takes an ActionArgument subclass. The file
 * also defines fixed Guids and constant strings used as identifiers.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu18.Model
{
    /// <summary>
    /// 設定
    /// </summary>
    [Serializable]
    public class Setting
    {
        public UserSetting UserSetting { get; set; }
        public FormOption FormOption { get; set; }
        public UserInfo UserInfo { get; set; }
        public ReduceSetting ReduceSetting { get; set; }
        public AccountInfo AccountInfo { get; set; }
    }

    /// <summary>
    /// 利用者ごとの設定
    /// </summary>
    [Serializable]
    public class UserSetting
    {
        public Menu Menu { get; set; }
    }

    /// <summary>
    /// メニューの設定
    /// </summary>
    [Serializable]
    public class Menu
    {
        /// <summary>
        /// MenuCategories is typed by the abstract base, so an entry can be a CommandMenuCategory
        /// with its own MenuItems or a FreeMenuCategory that stores no items here.
        /// </summary>
        public ObservableCollection<MenuCategoryBase> MenuCategories { get; set; }
    }

    /// <summary>
    /// 帳票のオプション設定
    /// </summary>
    [Serializable]
    public class FormOption
    {
        public DefaultFormDate DefaultFormDate { get; set; }
        /// <summary>
        /// Basic amounts and tax amounts each get their own FractionHandling.
        /// </summary>
        public FractionHandling BasicFractionHandling { get; set; }
        public FractionHandling TaxFractionHandling { get; set; }
        public Era Era { get; set; }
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
    /// 自社情報
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public string BusinessName { get; set; }
        public string BusinessNumber { get; set; }
        public string Zip { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
    }

    /// <summary>
    /// 口座振替などのアカウント情報(16版から引き継ぐ)
    /// </summary>
    [Serializable]
    public class AccountInfo
    {
        /// <summary>
        /// Bank, branch and account codes and numbers are strings, so this class does no numeric
        /// parsing or validation.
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
    /// 軽減税率の設定
    /// </summary>
    [Serializable]
    public class ReduceSetting
    {
    }

    /// <summary>
    /// メニューのカテゴリの基底クラス
    /// </summary>
    [Serializable]
    public abstract class MenuCategoryBase
    {
        /// <summary>
        /// CategoryType is stored in addition to the concrete subclass, and nothing here keeps the
        /// two consistent.
        /// </summary>
        public MenuCategoryType CategoryType { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// メニュー項目を並べるカテゴリ
    /// </summary>
    [Serializable]
    public class CommandMenuCategory : MenuCategoryBase
    {
        public CommandMenuCategory()
        {
            // Because the collection is created here, items can be added to a newly constructed
            // category at once; the setter still allows replacing it, including with null.
            MenuItems = new ObservableCollection<MenuItem>();
        }

        public ObservableCollection<MenuItem> MenuItems { get; set; }
    }

    /// <summary>
    /// 中身を画面が決めるカテゴリ(帳票テンプレート、お気に入り検索など)
    /// </summary>
    [Serializable]
    public class FreeMenuCategory : MenuCategoryBase
    {
    }

    /// <summary>
    /// メニュー項目
    /// </summary>
    [Serializable]
    public class MenuItem
    {
        public string Name { get; set; }
        public MenuItemType ItemType { get; set; }
        public MenuIconType IconType { get; set; }
        public MenuActionType ActionType { get; set; }
        /// <summary>
        /// Args is typed as the base ActionArgument, so reaching DataSourceType, FormType or
        /// FavoriteID requires a cast to the subclass.
        /// </summary>
        public ActionArgument Args { get; set; }
    }

    /// <summary>
    /// メニュー項目の動作の引数
    /// </summary>
    [Serializable]
    public class ActionArgument
    {
        /// <summary>引数なし</summary>
        public static readonly ActionArgument Empty = new ActionArgument();
    }

    /// <summary>
    /// 帳票作成の引数
    /// </summary>
    [Serializable]
    public class FormEditActionArgument : ActionArgument
    {
        public DataSourceType DataSourceType { get; set; }
        /// <summary>
        /// FormType is nullable, so a form-edit argument can be created without one.
        /// </summary>
        public FormType? FormType { get; set; }
    }

    /// <summary>
    /// 帳票一覧の引数
    /// </summary>
    [Serializable]
    public class FormListActionArgument : ActionArgument
    {
        /// <summary>
        /// FavoriteID is a Guid of the same type as the SystemID constants below.
        /// </summary>
        public Guid FavoriteID { get; set; }
    }

    /// <summary>
    /// 帳票作成の元データ
    /// </summary>
    public enum DataSourceType
    {
        Data
    }

    /// <summary>
    /// システムで決まっている ID
    /// </summary>
    public static class SystemID
    {
        /// <summary>
        /// Each Guid is parsed once from its literal, when SystemID is first used.
        /// </summary>
        public static readonly Guid FavoriteIDViewQuote = new Guid("862e09eb-5fee-4561-ad68-e40a837a2690");
        public static readonly Guid FavoriteIDViewDeliveryInvoice = new Guid("d103cca8-2d1f-4b9d-9bc0-53828e002f8d");
        public static readonly Guid FavoriteIDViewReciept = new Guid("3d4b181f-6dd3-4379-9fac-04265adda1df");
    }

    /// <summary>
    /// 請求18の実行環境
    /// </summary>
    public static class ElvevioEnvironment
    {
        /// <summary>製品名(レジストリのキー名)</summary>
        public static string Product
        {
            // Each getter returns the same literal on every call, and there is no setter.
            get { return "Seikyu"; }
        }

        /// <summary>レジストリのバージョンのキー名</summary>
        public static string VersionForReg
        {
            get { return "18.0"; }
        }

        /// <summary>販売応援/管理用のレジストリのキー名</summary>
        public static string ProductPathForDBS
        {
            get { return "ObtatoSeikyu"; }
        }
    }
}
