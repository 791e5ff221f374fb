/*
 * Gives each MenuItemType a Japanese label and builds the MenuItem a menu shows for it;
 * MenuCategoryTypeHelper uses these items to fill its default categories. CreateMenuItem produces
 * three shapes. The create items open a form editor through FormEditActionArgument, the view items
 * open a form list through FormListActionArgument keyed by a SystemID favorite ID, and the rest
 * carry an action of the same name with ActionArgument.Empty. Custom is the exception, getting
 * only its type and an empty argument. Every item that has a Name takes it from ToDisplayString,
 * so the two switches must list the same values.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class MenuItemTypeHelper
    {
        /// <summary>
        /// Covers nineteen values, one label each, and any other value throws NotSupportedException
        /// carrying the value's name. CreateMenuItem calls this for Name, so a new item type given
        /// a case only in CreateMenuItem would still fail here with that exception.
        /// </summary>
        public static string ToDisplayString(this MenuItemType type)
        {
            switch (type)
            {
                case MenuItemType.CreateQuote:
                    return "見積書の作成";
                case MenuItemType.CreateDeliveryInvoice:
                    return "納品書・請求書の作成";
                case MenuItemType.CreateReciept:
                    return "領収証の作成";
                case MenuItemType.ViewQuote:
                    return "見積書の一覧";
                case MenuItemType.ViewDeliveryInvoice:
                    return "納品書・請求書の一覧";
                case MenuItemType.ViewReciept:
                    return "領収証の一覧";
                case MenuItemType.Customers:
                    return "得意先台帳";
                case MenuItemType.Products:
                    return "商品台帳";
                case MenuItemType.Setting:
                    return "設定";
                case MenuItemType.CSVImport:
                    return "CSVインポート";
                case MenuItemType.DataManagementCreate:
                    return "新規作成";
                case MenuItemType.DataManagementBackup:
                    return "バックアップ";
                case MenuItemType.DataManagementSelect:
                    return "データの選択";
                case MenuItemType.DataManagementRestore:
                    return "データの復元";
                // These two labels are the same text as the FormTemplate and FavoriteSearch
                // category labels in MenuCategoryTypeHelper, but they are separate literals, so
                // changing one does not change the other.
                case MenuItemType.FormTemplateList:
                    return "帳票テンプレート";
                case MenuItemType.FavoriteSearchList:
                    return "お気に入り検索";
                // Custom has a label here although CreateMenuItem never asks for it, since it
                // leaves the Custom item's Name unset.
                case MenuItemType.Custom:
                    return "カスタム";
                case MenuItemType.VersionInfo:
                    return "バージョン情報";
                case MenuItemType.InvokeObtatoDrive:
                    return "ミドリドライブを開く";
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// Each call returns a new MenuItem, and for create and view items the argument object is
        /// newly constructed too, so editing one such item's Args cannot touch another's. An
        /// unlisted value throws NotSupportedException with no message, unlike ToDisplayString.
        /// </summary>
        public static MenuItem CreateMenuItem(this MenuItemType itemType)
        {
            switch (itemType)
            {
                // The three create cases differ only in IconType and FormType and all use
                // MenuActionType.FormEdit with DataSourceType.Data. For example, CreateReciept
                // yields a FormEdit item whose argument names FormType.Reciept.
                case MenuItemType.CreateQuote:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.CreateQuote,
                        ActionType = MenuActionType.FormEdit,
                        Args = new FormEditActionArgument()
                        {
                            DataSourceType = DataSourceType.Data,
                            FormType = FormType.Quote
                        }
                    };

                case MenuItemType.CreateDeliveryInvoice:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.CreateDeliveryInvoice,
                        ActionType = MenuActionType.FormEdit,
                        Args = new FormEditActionArgument()
                        {
                            DataSourceType = DataSourceType.Data,
                            FormType = FormType.DeliveryInvoice
                        }
                    };

                case MenuItemType.CreateReciept:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.CreateReciept,
                        ActionType = MenuActionType.FormEdit,
                        Args = new FormEditActionArgument()
                        {
                            DataSourceType = DataSourceType.Data,
                            FormType = FormType.Reciept
                        }
                    };

                // The three view cases use MenuActionType.FormList and differ only in the icon and
                // in the SystemID favorite ID placed in FormListActionArgument; unlike the create
                // cases, no FormType is given, so the favorite ID alone tells the three lists
                // apart.
                case MenuItemType.ViewQuote:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.ViewQuote,
                        ActionType = MenuActionType.FormList,
                        Args = new FormListActionArgument()
                        {
                            FavoriteID = SystemID.FavoriteIDViewQuote
                        }
                    };

                case MenuItemType.ViewDeliveryInvoice:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.ViewDeliveryInvoice,
                        ActionType = MenuActionType.FormList,
                        Args = new FormListActionArgument()
                        {
                            FavoriteID = SystemID.FavoriteIDViewDeliveryInvoice
                        }
                    };

                case MenuItemType.ViewReciept:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.ViewReciept,
                        ActionType = MenuActionType.FormList,
                        Args = new FormListActionArgument()
                        {
                            FavoriteID = SystemID.FavoriteIDViewReciept
                        }
                    };

                // From here on, every case except Custom follows one pattern: the icon and action
                // are the same-named members of MenuIconType and MenuActionType, and Args is
                // ActionArgument.Empty, carrying no payload.
                case MenuItemType.Customers:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.Customers,
                        ActionType = MenuActionType.Customers,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.Products:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.Products,
                        ActionType = MenuActionType.Products,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.Setting:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.Setting,
                        ActionType = MenuActionType.Setting,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.CSVImport:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.CSVImport,
                        ActionType = MenuActionType.CSVImport,
                        Args = ActionArgument.Empty
                    };

                // The four data-management items appear here in create, restore, select, backup
                // order, the same order in which MenuCategoryTypeHelper adds them to the
                // DataManagement default.
                case MenuItemType.DataManagementCreate:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.DataManagementCreate,
                        ActionType = MenuActionType.DataManagementCreate,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.DataManagementRestore:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.DataManagementRestore,
                        ActionType = MenuActionType.DataManagementRestore,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.DataManagementSelect:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.DataManagementSelect,
                        ActionType = MenuActionType.DataManagementSelect,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.DataManagementBackup:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.DataManagementBackup,
                        ActionType = MenuActionType.DataManagementBackup,
                        Args = ActionArgument.Empty
                    };

                // FormTemplateList and FavoriteSearchList are added by MenuCategoryTypeHelper to
                // the Normal default category, not to the FormTemplate or FavoriteSearch
                // categories.
                case MenuItemType.FormTemplateList:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.FormTemplateList,
                        ActionType = MenuActionType.FormTemplateList,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.FavoriteSearchList:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.FavoriteSearchList,
                        ActionType = MenuActionType.FavoriteSearchList,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.Custom:
                    // Custom sets only ItemType and Args. Name, IconType and ActionType keep
                    // MenuItem's initial values, so whoever creates a Custom item must fill them
                    // in.
                    return new MenuItem()
                    {
                        ItemType = itemType,
                        Args = ActionArgument.Empty
                    };

                // VersionInfo and InvokeObtatoDrive are placed in the DataManagement default
                // category by MenuCategoryTypeHelper.
                case MenuItemType.VersionInfo:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.VersionInfo,
                        ActionType = MenuActionType.VersionInfo,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.InvokeObtatoDrive:
                    return new MenuItem()
                    {
                        Name = itemType.ToDisplayString(),
                        ItemType = itemType,
                        IconType = MenuIconType.InvokeObtatoDrive,
                        ActionType = MenuActionType.InvokeObtatoDrive,
                        Args = ActionArgument.Empty
                    };

                // Reached by any value not listed above, including a new MenuItemType member that
                // has no case here.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
