/*
 * Turns MenuCategoryType values into Japanese labels, empty category objects, and pre-filled
 * default categories. CreateMenuCategory picks the concrete category class and sets its Name from
 * ToDisplayString. The RestoreDefault methods start from that empty category and append MenuItems
 * built by MenuItemTypeHelper.CreateMenuItem in a fixed order. Every call constructs new objects,
 * so nothing is kept between calls. A value with no case throws NotSupportedException in each
 * public method.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class MenuCategoryTypeHelper
    {
        /// <summary>
        /// Gives the fixed label for each of the seven listed category types. Any other value
        /// throws NotSupportedException whose message is the value's name, and CreateMenuCategory
        /// uses this label for Name.
        /// </summary>
        public static string ToDisplayString(this MenuCategoryType type)
        {
            switch (type)
            {
                case MenuCategoryType.Normal:
                    return "日常業務";
                case MenuCategoryType.Control:
                    return "得意先・商品・設定";
                case MenuCategoryType.FormTemplate:
                    return "帳票テンプレート";
                case MenuCategoryType.FavoriteSearch:
                    return "お気に入り検索";
                case MenuCategoryType.DataManagement:
                    return "事業所データ";
                case MenuCategoryType.SupportAndService:
                    return "サポート ・ サービス";
                case MenuCategoryType.Custom:
                    return "カスタム";
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// Normal, Control, DataManagement and Custom become CommandMenuCategory, while
        /// FormTemplate, FavoriteSearch and SupportAndService become FreeMenuCategory; the
        /// RestoreDefault helpers below depend on the first group being CommandMenuCategory. A
        /// value not listed throws NotSupportedException with no message.
        /// </summary>
        public static MenuCategoryBase CreateMenuCategory(this MenuCategoryType categoryType)
        {
            switch (categoryType)
            {
                case MenuCategoryType.Normal:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                case MenuCategoryType.Control:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                case MenuCategoryType.FormTemplate:
                    return new FreeMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                case MenuCategoryType.FavoriteSearch:
                    return new FreeMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                case MenuCategoryType.DataManagement:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                case MenuCategoryType.SupportAndService:
                    return new FreeMenuCategory()
                    {
                        CategoryType = categoryType,
                        Name = categoryType.ToDisplayString()
                    };
                // Custom gets no Name, so ToDisplayString is not called and the name keeps
                // whatever CommandMenuCategory starts with, leaving the caller to set it.
                case MenuCategoryType.Custom:
                    return new CommandMenuCategory()
                    {
                        CategoryType = categoryType
                    };
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only Normal, Control, DataManagement and SupportAndService have defaults; FormTemplate,
        /// FavoriteSearch and Custom fall to the default branch and throw NotSupportedException.
        /// </summary>
        public static MenuCategoryBase RestoreDefaultMenuCategory(this MenuCategoryType categoryType)
        {
            switch (categoryType)
            {
                case MenuCategoryType.Normal:
                    return RestoreDefaultNormalMenuCategory();
                case MenuCategoryType.Control:
                    return RestoreDefaultControlMenuCategory();
                case MenuCategoryType.DataManagement:
                    return RestoreDefaultDataManagementMenuCategory();
                case MenuCategoryType.SupportAndService:
                    // SupportAndService has no default items, so its default is just the empty
                    // FreeMenuCategory from CreateMenuCategory.
                    return MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.SupportAndService);
                default:
                    throw new NotSupportedException();
            }
        }

        private static MenuCategoryBase RestoreDefaultNormalMenuCategory()
        {
            // The as cast yields null if CreateMenuCategory ever returns something other than a
            // CommandMenuCategory for Normal, and the first Add would then throw
            // NullReferenceException, so the two switches must stay in step; the same holds for
            // Control and DataManagement below.
            var menu = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Normal) as CommandMenuCategory;

            // Items are appended in display order: the three create actions, the form template
            // list, the three view lists, then the favorite search list, eight items in all.
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.CreateQuote));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.CreateDeliveryInvoice));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.CreateReciept));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.FormTemplateList));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.ViewQuote));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.ViewDeliveryInvoice));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.ViewReciept));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.FavoriteSearchList));

            return menu;
        }

        private static MenuCategoryBase RestoreDefaultControlMenuCategory()
        {
            var menu = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Control) as CommandMenuCategory;

            // Four items in this order: products, customers, settings, then CSV import.
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.Products));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.Customers));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.Setting));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.CSVImport));

            return menu;
        }

        private static MenuCategoryBase RestoreDefaultDataManagementMenuCategory()
        {
            var menu = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.DataManagement) as CommandMenuCategory;

            // Six items: the four data-management actions in create, restore, select, backup
            // order, followed by VersionInfo and InvokeObtatoDrive.
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.DataManagementCreate));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.DataManagementRestore));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.DataManagementSelect));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.DataManagementBackup));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.VersionInfo));
            menu.MenuItems.Add(MenuItemTypeHelper.CreateMenuItem(MenuItemType.InvokeObtatoDrive));

            return menu;
        }
    }
}
