/*
 * Builds menu items from a MenuItemType. CreateMenuItem picks an icon, an action and arguments for
 * each type. Every returning case except FormatTemplate goes through CreateItem, which takes the
 * display name from ToDisplayString. CreateFormEditItem and CreateFormListItem start from
 * CreateItem and then swap the shared empty argument for a new typed argument. A type added to the
 * enum needs a case in CreateMenuItem. Unless it is built by hand like FormatTemplate, it also
 * needs a case in ToDisplayString, or either switch throws NotSupportedException.
 */
using System;

namespace Obtato.Seikyu.Model.Helpers
{
    /// <summary>
    /// メニュー項目の作成。項目の種類ごとに表示名、アイコン、処理、引数を決める。
    /// </summary>
    public static class MenuItemTypeHelper
    {
        /// <summary>
        /// メニュー項目を作成します。呼ぶたびに新しいインスタンスを返します。
        /// FormatTemplate(利用者が追加する項目)は種類と空の引数だけを設定し、残りは呼び出し側が設定します。
        /// </summary>
        /// <param name="itemType">項目の種類</param>
        public static MenuItem CreateMenuItem(this MenuItemType itemType)
        {
            switch (itemType)
            {
                // 帳票の作成: 新規帳票をその帳票の種類で作る
                case MenuItemType.Print:
                    // CreateFormEditItem sets MenuActionType.FormEdit itself, so these three cases
                    // choose only the icon and the FormType stored in the argument; for example,
                    // Print gives FormType.Quote.
                    return CreateFormEditItem(itemType, MenuIconType.CreateQuote, FormType.Quote);
                case MenuItemType.ExportPdf:
                    return CreateFormEditItem(itemType, MenuIconType.CreateInvoice, FormType.DeliveryInvoice);
                case MenuItemType.SetSeikyuPeriod:
                    return CreateFormEditItem(itemType, MenuIconType.CreateReceipt, FormType.Receipt);

                // 帳票の一覧: 帳票の種類ごとのお気に入り検索(システムで用意したもの)で一覧を開く
                case MenuItemType.Settlement:
                    // CreateFormListItem sets MenuActionType.FormList and stores the given
                    // SystemID favorite ID in a FormListActionArgument, so the icon is the only
                    // other choice made per case.
                    return CreateFormListItem(itemType, MenuIconType.ViewQuote, SystemID.FavoriteIDViewQuote);
                case MenuItemType.DissolutionSettlement:
                    return CreateFormListItem(itemType, MenuIconType.ViewInvoice, SystemID.FavoriteIDViewDeliveryInvoice);
                case MenuItemType.TemporarySaved:
                    return CreateFormListItem(itemType, MenuIconType.ViewReceipt, SystemID.FavoriteIDViewReciept);

                // From here on, no case carries an argument: CreateItem leaves Args as
                // ActionArgument.Empty, so the action alone decides what the item does.
                case MenuItemType.BusinessPrint:
                    return CreateItem(itemType, MenuIconType.CustomerView, MenuActionType.ShowCustomerList);
                case MenuItemType.GotoBusinessMenu:
                    return CreateItem(itemType, MenuIconType.ProductView, MenuActionType.ShowProductList);
                case MenuItemType.FormTemplateRegister:
                    return CreateItem(itemType, MenuIconType.Setting, MenuActionType.Setting);
                case MenuItemType.Page9:
                    return CreateItem(itemType, MenuIconType.CSVImport, MenuActionType.InvokeCsvImport);

                case MenuItemType.EnterpriseDataCreate:
                    return CreateItem(itemType, MenuIconType.DataManagementCreate, MenuActionType.CreateBackup);
                case MenuItemType.Backup:
                    return CreateItem(itemType, MenuIconType.DataManagementBackup, MenuActionType.BackupData);
                case MenuItemType.EnterpriseDataSelect:
                    return CreateItem(itemType, MenuIconType.DataManagementSelect, MenuActionType.SelectiveBackupData);
                case MenuItemType.EnterpriseDataRestore:
                    return CreateItem(itemType, MenuIconType.DataManagementRestore, MenuActionType.RestoreData);

                case MenuItemType.AddFavorit:
                    return CreateItem(itemType, MenuIconType.ShowFormTemplate, MenuActionType.ShowFormTemplate);
                case MenuItemType.ReleaseTemporarySaved:
                    return CreateItem(itemType, MenuIconType.ShowFavoriteSearch, MenuActionType.ShowFavoriteSearch);

                case MenuItemType.FormatTemplate:
                    // This item is built by hand rather than through CreateItem, so no display
                    // name is looked up for this type here.
                    return new MenuItem()
                    {
                        ItemType = itemType,
                        Args = ActionArgument.Empty
                    };

                case MenuItemType.CompanyLaterAttachedSetting:
                    return CreateItem(itemType, MenuIconType.OnlineUpdate, MenuActionType.ShowVersionInfo);
                case MenuItemType.EndDataEntry:
                    return CreateItem(itemType, MenuIconType.InvokeObtatoDrive, MenuActionType.InvokeDBS);

                default:
                    // The message is the enum member's name, or its number when the value is not a
                    // defined member; for example, (MenuItemType)999 throws with "999".
                    throw new NotSupportedException(itemType.ToString());
            }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        private static string ToDisplayString(MenuItemType type)
        {
            // Each type built through CreateItem needs a case here, because CreateItem calls this
            // for every item and the default throws; the names are hard-coded Japanese strings.
            switch (type)
            {
                case MenuItemType.Print:
                    return "見積書の作成";
                case MenuItemType.ExportPdf:
                    return "納品書・請求書の作成";
                case MenuItemType.SetSeikyuPeriod:
                    return "領収証の作成";
                case MenuItemType.Settlement:
                    return "見積書の一覧";
                case MenuItemType.DissolutionSettlement:
                    return "納品書・請求書の一覧";
                case MenuItemType.TemporarySaved:
                    return "領収証の一覧";
                case MenuItemType.BusinessPrint:
                    return "得意先台帳";
                case MenuItemType.GotoBusinessMenu:
                    return "商品台帳";
                case MenuItemType.FormTemplateRegister:
                    return "設定";
                case MenuItemType.Page9:
                    return "CSVインポート";
                case MenuItemType.EnterpriseDataCreate:
                    return "新規作成";
                case MenuItemType.Backup:
                    return "バックアップ";
                case MenuItemType.EnterpriseDataSelect:
                    return "データの選択";
                case MenuItemType.EnterpriseDataRestore:
                    return "データの復元";
                case MenuItemType.AddFavorit:
                    return "帳票テンプレート";
                case MenuItemType.ReleaseTemporarySaved:
                    return "お気に入り検索";
                case MenuItemType.FormatTemplate:
                    return "カスタム";
                case MenuItemType.CompanyLaterAttachedSetting:
                    return "バージョン情報";
                case MenuItemType.EndDataEntry:
                    return "ミドリドライブを開く";
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// Base factory for the table-driven items: Name comes from ToDisplayString, and Args
        /// starts as the single static ActionArgument.Empty instance shared by every item. Callers
        /// that need arguments therefore assign a new object rather than changing that shared one.
        /// </summary>
        private static MenuItem CreateItem(MenuItemType itemType, MenuIconType iconType, MenuActionType actionType)
        {
            return new MenuItem()
            {
                Name = ToDisplayString(itemType),
                ItemType = itemType,
                IconType = iconType,
                ActionType = actionType,
                Args = ActionArgument.Empty
            };
        }

        private static MenuItem CreateFormEditItem(MenuItemType itemType, MenuIconType iconType, FormType formType)
        {
            var item = CreateItem(itemType, iconType, MenuActionType.FormEdit);
            // Replaces the shared empty argument with a new FormEditActionArgument; FormTemplateID
            // is left null, and DataSourceType is always 帳票 for these items.
            item.Args = new FormEditActionArgument()
            {
                DataSourceType = Model.DataSourceType.帳票,
                FormType = formType
            };
            return item;
        }

        private static MenuItem CreateFormListItem(MenuItemType itemType, MenuIconType iconType, Guid favoriteID)
        {
            var item = CreateItem(itemType, iconType, MenuActionType.FormList);
            // Only FavoriteID is set, taken unchanged from the caller.
            item.Args = new FormListActionArgument()
            {
                FavoriteID = favoriteID
            };
            return item;
        }
    }
}
