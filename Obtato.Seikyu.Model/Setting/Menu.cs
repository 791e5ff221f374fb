/*
 * Models the menu as an ordered, observable list of categories. Each category is either a command
 * category with its own observable list of menu items, or a free category with no items. Each item
 * combines a display name with item, icon and action kinds and an argument for the action. Both
 * collections are created in constructors, so a new object never starts with a null list, but
 * their public setters can replace them.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// メニュー(分類の並び)
    /// </summary>
    [Serializable]
    public class Menu
    {
        /// <summary>
        /// Creating the list here lets a caller such as UserSetting add categories right after
        /// construction.
        /// </summary>
        public Menu()
        {
            MenuCategories = new ObservableCollection<MenuCategoryBase>();
        }

        /// <summary>分類</summary>
        public ObservableCollection<MenuCategoryBase> MenuCategories { get; set; }
    }

    /// <summary>
    /// メニューの分類
    /// </summary>
    [Serializable]
    public abstract class MenuCategoryBase
    {
        /// <summary>分類の種類</summary>
        public MenuCategoryType CategoryType { get; set; }

        /// <summary>表示名</summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// メニュー項目を並べる分類
    /// </summary>
    [Serializable]
    public class CommandMenuCategory : MenuCategoryBase
    {
        /// <summary>
        /// The item list is created here so items can be added without a null check.
        /// </summary>
        public CommandMenuCategory()
        {
            MenuItems = new ObservableCollection<MenuItem>();
        }

        /// <summary>メニュー項目</summary>
        public ObservableCollection<MenuItem> MenuItems { get; set; }
    }

    /// <summary>
    /// 項目を持たない分類(画面が内容を決める)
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
        /// <summary>表示名</summary>
        public string Name { get; set; }

        /// <summary>項目の種類</summary>
        public MenuItemType ItemType { get; set; }

        /// <summary>アイコン</summary>
        public MenuIconType IconType { get; set; }

        /// <summary>実行する処理</summary>
        public MenuActionType ActionType { get; set; }

        /// <summary>処理の引数</summary>
        public ActionArgument Args { get; set; }
    }
}
