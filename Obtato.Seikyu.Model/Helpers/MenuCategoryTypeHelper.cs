/*
 * Builds menu categories: CreateMenuCategory makes an empty category of the class that fits its
 * type, and RestoreDefaultMenuCategory fills in the fixed default items for the categories that
 * have them. Default items are created from MenuItemType values through CreateMenuItem and added
 * in the order they are listed. Display names come from ToDisplayString, which throws for any type
 * it has no name for.
 */
using System;

namespace Obtato.Seikyu.Model.Helpers
{
    /// <summary>
    /// メニューの分類の作成と、既定のメニューの作成。
    /// </summary>
    public static class MenuCategoryTypeHelper
    {
        /// <summary>
        /// 空の分類を作成します。帳票テンプレート、お気に入り検索、サポート・サービスは FreeMenuCategory、
        /// それ以外は CommandMenuCategory です。利用者が追加する分類(Free)には表示名を付けません。
        /// </summary>
        /// <param name="categoryType">分類の種類</param>
        public static MenuCategoryBase CreateMenuCategory(this MenuCategoryType categoryType)
        {
            switch (categoryType)
            {
                case MenuCategoryType.NormalMenu:
                case MenuCategoryType.ControlMenu:
                case MenuCategoryType.DataManagementMenu:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = ToDisplayString(categoryType)
                    };
                case MenuCategoryType.FormTemplate:
                case MenuCategoryType.FavoriteMenu:
                case MenuCategoryType.SupportAndService:
                    return new FreeMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = ToDisplayString(categoryType)
                    };
                // Free is handled separately because ToDisplayString throws NotSupportedException
                // for it, so setting Name here would fail.
                case MenuCategoryType.Free:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType
                    };
                // Any other type throws NotSupportedException carrying the type name, so a new
                // MenuCategoryType member needs a case here.
                default:
                    throw new NotSupportedException(categoryType.ToString());
            }
        }

        /// <summary>
        /// 既定の項目を入れた分類を作成します(日常業務、得意先・商品・設定、事業所データ、サポート・サービス)。
        /// それ以外の分類には既定がありません。
        /// </summary>
        /// <param name="categoryType">分類の種類</param>
        public static MenuCategoryBase RestoreDefaultMenuCategory(this MenuCategoryType categoryType)
        {
            switch (categoryType)
            {
                case MenuCategoryType.NormalMenu:
                    // The order of these arguments is the order in which the items are added to
                    // MenuItems.
                    return CreateCommandMenuCategory(categoryType,
                        MenuItemType.Print,
                        MenuItemType.ExportPdf,
                        MenuItemType.SetSeikyuPeriod,
                        MenuItemType.AddFavorit,
                        MenuItemType.Settlement,
                        MenuItemType.DissolutionSettlement,
                        MenuItemType.TemporarySaved,
                        MenuItemType.ReleaseTemporarySaved);
                case MenuCategoryType.ControlMenu:
                    return CreateCommandMenuCategory(categoryType,
                        MenuItemType.GotoBusinessMenu,
                        MenuItemType.BusinessPrint,
                        MenuItemType.FormTemplateRegister,
                        MenuItemType.Page9);
                case MenuCategoryType.DataManagementMenu:
                    return CreateCommandMenuCategory(categoryType,
                        MenuItemType.EnterpriseDataCreate,
                        MenuItemType.EnterpriseDataRestore,
                        MenuItemType.EnterpriseDataSelect,
                        MenuItemType.Backup,
                        MenuItemType.CompanyLaterAttachedSetting,
                        MenuItemType.EndDataEntry);
                // Support and service has no fixed item list; its default is the same empty
                // FreeMenuCategory that CreateMenuCategory returns.
                case MenuCategoryType.SupportAndService:
                    return CreateMenuCategory(categoryType);
                // FormTemplate, FavoriteMenu and Free have no default and throw
                // NotSupportedException.
                default:
                    throw new NotSupportedException(categoryType.ToString());
            }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        private static string ToDisplayString(MenuCategoryType type)
        {
            switch (type)
            {
                case MenuCategoryType.NormalMenu:
                    return "日常業務";
                case MenuCategoryType.ControlMenu:
                    return "得意先・商品・設定";
                case MenuCategoryType.FormTemplate:
                    return "帳票テンプレート";
                case MenuCategoryType.FavoriteMenu:
                    return "お気に入り検索";
                case MenuCategoryType.DataManagementMenu:
                    return "事業所データ";
                case MenuCategoryType.SupportAndService:
                    return "サポート ・ サービス";
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        private static MenuCategoryBase CreateCommandMenuCategory(MenuCategoryType categoryType, params MenuItemType[] itemTypes)
        {
            // The cast holds only for the types CreateMenuCategory maps to CommandMenuCategory.
            // Passing FormTemplate, FavoriteMenu or SupportAndService would throw
            // InvalidCastException.
            var category = (CommandMenuCategory)CreateMenuCategory(categoryType);
            foreach (var itemType in itemTypes)
            {
                category.MenuItems.Add(itemType.CreateMenuItem());
            }
            return category;
        }
    }
}
