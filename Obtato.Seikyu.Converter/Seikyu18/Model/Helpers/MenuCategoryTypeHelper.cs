/*
 * Maps each MenuCategoryType to a display label, builds an empty category object for it, and
 * rebuilds the preset item list for categories that have one. CreateMenuCategory picks the
 * concrete class (CommandMenuCategory or FreeMenuCategory) and gets the Name from ToDisplayString.
 * RestoreDefaultMenuCategory starts from that empty object and appends items made by
 * MenuItemType.CreateMenuItem. All three public methods throw NotSupportedException for values
 * they don't handle.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class MenuCategoryTypeHelper
	{
		/// <summary>
		/// Returns the fixed Japanese label that CreateMenuCategory uses as a category's Name. For
		/// an unknown value, the exception message is the enum value's name.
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
		/// Normal, Control, DataManagement and Custom yield CommandMenuCategory. FormTemplate,
		/// FavoriteSearch and SupportAndService yield FreeMenuCategory. No items are added here.
		/// </summary>
		public static MenuCategoryBase CreateMenuCategory(this MenuCategoryType categoryType)
		{
			switch (categoryType)
			{
			case MenuCategoryType.Normal:
				return new CommandMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			case MenuCategoryType.Control:
				return new CommandMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			case MenuCategoryType.FormTemplate:
				return new FreeMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			case MenuCategoryType.FavoriteSearch:
				return new FreeMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			case MenuCategoryType.DataManagement:
				return new CommandMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			case MenuCategoryType.SupportAndService:
				return new FreeMenuCategory
				{
					CategoryType = categoryType,
					Name = categoryType.ToDisplayString()
				};
			// Unlike every other case, Custom leaves Name unset.
			case MenuCategoryType.Custom:
				return new CommandMenuCategory
				{
					CategoryType = categoryType
				};
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Only Normal, Control, DataManagement and SupportAndService have defaults. FormTemplate,
		/// FavoriteSearch and Custom throw, just as unknown values do.
		/// </summary>
		public static MenuCategoryBase RestoreDefaultMenuCategory(this MenuCategoryType categoryType)
		{
			switch (categoryType)
			{
			case MenuCategoryType.Normal:
				return MenuCategoryTypeHelper.RestoreDefaultNormalMenuCategory();
			case MenuCategoryType.Control:
				return MenuCategoryTypeHelper.RestoreDefaultControlMenuCategory();
			case MenuCategoryType.DataManagement:
				return MenuCategoryTypeHelper.RestoreDefaultDataManagementMenuCategory();
			case MenuCategoryType.SupportAndService:
				// SupportAndService gets no preset items, so its default is the newly created,
				// empty FreeMenuCategory.
				return (categoryType.CreateMenuCategory() as FreeMenuCategory);
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The as-cast depends on CreateMenuCategory returning a CommandMenuCategory for Normal;
		/// any other type would leave the variable null, and the first Add would throw. Eight items
		/// are appended in this order, from CreateQuote first to FavoriteSearchList last.
		/// </summary>
		private static MenuCategoryBase RestoreDefaultNormalMenuCategory()
		{
			CommandMenuCategory commandMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Normal) as CommandMenuCategory;
			commandMenuCategory.MenuItems.Add(MenuItemType.CreateQuote.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.CreateDeliveryInvoice.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.CreateReciept.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.FormTemplateList.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.ViewQuote.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.ViewDeliveryInvoice.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.ViewReciept.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.FavoriteSearchList.CreateMenuItem());
			return commandMenuCategory;
		}

		/// <summary>
		/// The Control default gets four items, appended as Products, Customers, Setting, then
		/// CSVImport.
		/// </summary>
		private static MenuCategoryBase RestoreDefaultControlMenuCategory()
		{
			CommandMenuCategory commandMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Control) as CommandMenuCategory;
			commandMenuCategory.MenuItems.Add(MenuItemType.Products.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.Customers.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.Setting.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.CSVImport.CreateMenuItem());
			return commandMenuCategory;
		}

		/// <summary>
		/// The DataManagement default gets six items in the order below. Like the other defaults,
		/// it depends on CreateMenuCategory mapping this type to CommandMenuCategory.
		/// </summary>
		private static MenuCategoryBase RestoreDefaultDataManagementMenuCategory()
		{
			CommandMenuCategory commandMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.DataManagement) as CommandMenuCategory;
			commandMenuCategory.MenuItems.Add(MenuItemType.DataManagementCreate.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.DataManagementRestore.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.DataManagementSelect.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.DataManagementBackup.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.VersionInfo.CreateMenuItem());
			commandMenuCategory.MenuItems.Add(MenuItemType.InvokeObtatoDrive.CreateMenuItem());
			return commandMenuCategory;
		}
	}
}
