/*
 * Gives a new user setting a ready-made menu built from four default categories.
 */
using System;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 利用者の設定。新しく作るとメニューは既定のメニュー(日常業務、得意先・商品・設定、事業所データ、サポート・サービス)になる。
    /// </summary>
    [Serializable]
    public class UserSetting
    {
        public UserSetting()
        {
            // Each Add takes the default category for its type from RestoreDefaultMenuCategory.
            // The order of the calls is the order in the collection, and FormTemplate,
            // FavoriteMenu and Free are not added.
            Menu = new Menu();
            Menu.MenuCategories.Add(MenuCategoryType.NormalMenu.RestoreDefaultMenuCategory());
            Menu.MenuCategories.Add(MenuCategoryType.ControlMenu.RestoreDefaultMenuCategory());
            Menu.MenuCategories.Add(MenuCategoryType.DataManagementMenu.RestoreDefaultMenuCategory());
            Menu.MenuCategories.Add(MenuCategoryType.SupportAndService.RestoreDefaultMenuCategory());
        }

        /// <summary>メニュー</summary>
        public Menu Menu { get; set; }
    }
}
