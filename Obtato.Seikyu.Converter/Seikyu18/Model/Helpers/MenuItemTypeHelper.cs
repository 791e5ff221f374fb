/*
 * Turns a MenuItemType into its label and into a ready MenuItem. CreateMenuItem calls
 * ToDisplayString for the Name of every item except Custom, so both switches have to list the same
 * values. The default category builders in MenuCategoryTypeHelper call CreateMenuItem once for
 * each item they add, so a value missing here makes restoring that category throw.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	/// <summary>
	/// Gives each MenuItemType its display name and a ready MenuItem with icon, action and action
	/// arguments.
	/// </summary>
	public static class MenuItemTypeHelper
	{
		/// <summary>
		/// FormTemplateList and FavoriteSearchList use the same text as the FormTemplate and
		/// FavoriteSearch categories. Any value without a case throws NotSupportedException naming
		/// it.
		/// </summary>
		public static string ToDisplayString(this MenuItemType type)
		{
			// Matching uses only the enum value, and the labels are literal strings in this
			// switch. Changing the wording of a menu entry means editing the case here, and every
			// MenuItem built afterwards takes the new text.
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
			case MenuItemType.FormTemplateList:
				return "帳票テンプレート";
			case MenuItemType.FavoriteSearchList:
				return "お気に入り検索";
			// Custom has a label here, but CreateMenuItem never calls this method for Custom. The
			// label is only reached by calling ToDisplayString directly, and a Custom MenuItem
			// still has no Name.
			case MenuItemType.Custom:
				return "カスタム";
			case MenuItemType.VersionInfo:
				return "バージョン情報";
			case MenuItemType.InvokeObtatoDrive:
				return "弥生ドライブを開く";
			default:
				throw new NotSupportedException(type.ToString());
			}
		}

		/// <summary>
		/// The items follow three patterns. Create items open FormEdit on DataSourceType.Data with
		/// the matching FormType. View items open FormList bound to their own SystemID favorite ID.
		/// All the others take ActionArgument.Empty, and their icon and action share the item
		/// type's name. A new item type needs a case both here and in ToDisplayString, or it
		/// throws.
		/// </summary>
		public static MenuItem CreateMenuItem(this MenuItemType itemType)
		{
			// Each call builds a new MenuItem, so a category that adds the same item type twice
			// gets two separate objects. The case order here has no effect on menu order; the
			// restore methods in MenuCategoryTypeHelper decide that through the order of their Add
			// calls.
			switch (itemType)
			{
			// Worked example: CreateQuote gives the label 見積書の作成, icon CreateQuote, action
			// FormEdit, and arguments with DataSourceType.Data and FormType.Quote wrapped as a
			// nullable FormType.
			case MenuItemType.CreateQuote:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.CreateQuote,
					ActionType = MenuActionType.FormEdit,
					Args = new FormEditActionArgument
					{
						DataSourceType = DataSourceType.Data,
						FormType = new FormType?(FormType.Quote)
					}
				};
			// A single FormType.DeliveryInvoice serves this item even though its label names both
			// the delivery note and the invoice.
			case MenuItemType.CreateDeliveryInvoice:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.CreateDeliveryInvoice,
					ActionType = MenuActionType.FormEdit,
					Args = new FormEditActionArgument
					{
						DataSourceType = DataSourceType.Data,
						FormType = new FormType?(FormType.DeliveryInvoice)
					}
				};
			case MenuItemType.CreateReciept:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.CreateReciept,
					ActionType = MenuActionType.FormEdit,
					Args = new FormEditActionArgument
					{
						DataSourceType = DataSourceType.Data,
						FormType = new FormType?(FormType.Reciept)
					}
				};
			// Each list item has a fixed favorite ID of its own; nothing here builds or checks it.
			case MenuItemType.ViewQuote:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.ViewQuote,
					ActionType = MenuActionType.FormList,
					Args = new FormListActionArgument
					{
						FavoriteID = SystemID.FavoriteIDViewQuote
					}
				};
			// Like the other list items, this one carries only a FavoriteID and no FormType. The
			// form kind comes from the fixed ID, not from anything set here.
			case MenuItemType.ViewDeliveryInvoice:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.ViewDeliveryInvoice,
					ActionType = MenuActionType.FormList,
					Args = new FormListActionArgument
					{
						FavoriteID = SystemID.FavoriteIDViewDeliveryInvoice
					}
				};
			case MenuItemType.ViewReciept:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.ViewReciept,
					ActionType = MenuActionType.FormList,
					Args = new FormListActionArgument
					{
						FavoriteID = SystemID.FavoriteIDViewReciept
					}
				};
			// Customers comes before Products in this switch, but
			// RestoreDefaultControlMenuCategory adds Products first. The restored menu follows the
			// Add order, not this one.
			case MenuItemType.Customers:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.Customers,
					ActionType = MenuActionType.Customers,
					Args = ActionArgument.Empty
				};
			case MenuItemType.Products:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.Products,
					ActionType = MenuActionType.Products,
					Args = ActionArgument.Empty
				};
			case MenuItemType.Setting:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.Setting,
					ActionType = MenuActionType.Setting,
					Args = ActionArgument.Empty
				};
			case MenuItemType.CSVImport:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.CSVImport,
					ActionType = MenuActionType.CSVImport,
					Args = ActionArgument.Empty
				};
			// The four DataManagement items follow the same pattern as the ledger items. Their
			// restored order in the DataManagement category is Create, Restore, Select, Backup,
			// which is not the order of these cases.
			case MenuItemType.DataManagementCreate:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.DataManagementCreate,
					ActionType = MenuActionType.DataManagementCreate,
					Args = ActionArgument.Empty
				};
			case MenuItemType.DataManagementRestore:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.DataManagementRestore,
					ActionType = MenuActionType.DataManagementRestore,
					Args = ActionArgument.Empty
				};
			case MenuItemType.DataManagementSelect:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.DataManagementSelect,
					ActionType = MenuActionType.DataManagementSelect,
					Args = ActionArgument.Empty
				};
			case MenuItemType.DataManagementBackup:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.DataManagementBackup,
					ActionType = MenuActionType.DataManagementBackup,
					Args = ActionArgument.Empty
				};
			// FormTemplateList and FavoriteSearchList open their own actions with empty arguments.
			// They do not reuse FormList with a favorite ID, unlike the three View items.
			case MenuItemType.FormTemplateList:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.FormTemplateList,
					ActionType = MenuActionType.FormTemplateList,
					Args = ActionArgument.Empty
				};
			case MenuItemType.FavoriteSearchList:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.FavoriteSearchList,
					ActionType = MenuActionType.FavoriteSearchList,
					Args = ActionArgument.Empty
				};
			// Custom is the only item without Name, IconType or ActionType. Those stay at whatever
			// MenuItem sets them to by default.
			case MenuItemType.Custom:
				return new MenuItem
				{
					ItemType = itemType,
					Args = ActionArgument.Empty
				};
			// VersionInfo sits in the DataManagement default category, just before the last item
			// added there.
			case MenuItemType.VersionInfo:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.VersionInfo,
					ActionType = MenuActionType.VersionInfo,
					Args = ActionArgument.Empty
				};
			case MenuItemType.InvokeObtatoDrive:
				return new MenuItem
				{
					Name = itemType.ToDisplayString(),
					ItemType = itemType,
					IconType = MenuIconType.InvokeObtatoDrive,
					ActionType = MenuActionType.InvokeObtatoDrive,
					Args = ActionArgument.Empty
				};
			// This throw carries no message, while ToDisplayString puts the value's name in its
			// exception. A missing case here therefore gives a bare NotSupportedException unless
			// ToDisplayString is called first.
			default:
				throw new NotSupportedException();
			}
		}
	}
}
