/*
 * Serializable model of a menu: categories, which either list MenuItems or carry none, items that
 * pair an action type with an ActionArgument, and fixed IDs and names. Action arguments are a
 * small class tree under ActionArgument, so a MenuItem's Args is stored as the base type and its
 * concrete subclass holds the fields.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
    /// <summary>
    /// メニューの分類の基底クラス
    /// </summary>
    [Serializable]
    public abstract class MenuCategoryBase
    {
        /// <summary>
        /// Left unset, this is Normal, the enum's zero value.
        /// </summary>
        public MenuCategoryType CategoryType { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// メニュー項目を並べる分類
    /// </summary>
    [Serializable]
    public class CommandMenuCategory : MenuCategoryBase
    {
        public CommandMenuCategory()
        {
            // The list starts empty so items can be added at once; the public setter can still
            // replace it or set it to null.
            MenuItems = new ObservableCollection<MenuItem>();
        }

        public ObservableCollection<MenuItem> MenuItems { get; set; }
    }

    /// <summary>
    /// 項目を持たない分類 (帳票テンプレート、お気に入り検索など)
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
        /// Typed as the base class; callers must cast to FormEditActionArgument or
        /// FormListActionArgument to read their fields.
        /// </summary>
        public ActionArgument Args { get; set; }
    }

    /// <summary>
    /// メニューの動作の引数
    /// </summary>
    [Serializable]
    public class ActionArgument
    {
        /// <summary>
        /// 引数なし
        /// </summary>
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
        /// Nullable, so the argument can leave the form type unset.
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
        /// 一覧に使うお気に入り検索の ID
        /// </summary>
        public Guid FavoriteID { get; set; }
    }

    /// <summary>
    /// システムが使う固定の ID
    /// </summary>
    public static class SystemID
    {
        /// <summary>
        /// 見積書の一覧のお気に入り検索
        /// </summary>
        public static readonly Guid FavoriteIDViewQuote = new Guid("862e09eb-5fee-4561-ad68-e40a837a2690");

        /// <summary>
        /// 納品書・請求書の一覧のお気に入り検索
        /// </summary>
        public static readonly Guid FavoriteIDViewDeliveryInvoice = new Guid("d103cca8-2d1f-4b9d-9bc0-53828e002f8d");

        /// <summary>
        /// 領収証の一覧のお気に入り検索
        /// </summary>
        public static readonly Guid FavoriteIDViewReciept = new Guid("3d4b181f-6dd3-4379-9fac-04265adda1df");
    }

    /// <summary>
    /// 請求20の製品情報
    /// </summary>
    public static class ElvevioEnvironment
    {
        /// <summary>
        /// 製品名 (レジストリのキー名)
        /// </summary>
        public static string Product
        {
            get { return "Seikyu"; }
        }

        /// <summary>
        /// レジストリのバージョン
        /// </summary>
        public static string VersionForReg
        {
            get { return "20.0"; }
        }

        /// <summary>
        /// 請求DBSのレジストリのキー名
        /// </summary>
        public static string ProductPathForDBS
        {
            get { return "ObtatoSeikyu"; }
        }
    }
}
