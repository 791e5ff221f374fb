/*
 * Builds the menu item view models for one menu category when the view first loads. LoadedCommand
 * calls OnLoaded, which returns early if IsLoaded is already true. Otherwise it fills a default
 * item list (only in safe mode), creates one view model per item of MenuCategory, appends the
 * defaults for the data management category and runs the base load handling. MenuCategory and
 * IsSafeMode therefore need to be set before the load command runs. DeleteMenuItem removes an item
 * both from the parent menu's model and from MenuItems.
 */
namespace Obtato.Seikyu.Presentation.Menu.CommandMenu
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Unity;
    using Infragistics.Windows.Controls;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Model.Helpers;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.PresentationCore.Commands;

    public class CommandMenuViewModel : ChildViewModelBase
    {
        #region 定数
        /// <summary>
        /// Fixed width exposed through MenuWidth.
        /// </summary>
        private const int MENU_WIDTH = 600;
        #endregion

        #region フィールド
        #region PropertyChangedEventArgs

        private static readonly PropertyChangedEventArgs _menuItemsChangeArgs = ObservableHelper.CreateArgs<CommandMenuViewModel>(x => x.MenuItems);

        #endregion

        /// <summary>
        /// Rebuilt on each full load; it stays empty unless IsSafeMode is true.
        /// </summary>
        private List<MenuItemType> _dataManagementDefaultList;

        private ObservableCollection<MenuItemViewModel> _menuItems;
        #endregion

        #region コンストラクタ
        public CommandMenuViewModel()
            : base()
        {
            this.InitializeCommandFunction();
        }

        #endregion

        #region メソッド
        #region Public
        #region Override

        /// <summary>
        /// ロード時に行うメソッド
        /// </summary>
        private void OnLoaded(EventToCommandArgs args)
        {            
            // Once loaded, later load events leave the existing items as they are.
            if (IsLoaded)
            {
                return;
            }

            // The default list must exist first, because InitializeMenuItems appends it through
            // AddDefaultMenuItems.
            InitializeDefaultList();
            InitializeMenuItems();

            base.OnWindowLoaded();
        }
        #endregion
        #endregion

        #region Protected
        #endregion

        #region Private

        private void InitializeCommandFunction()
        {
            // The constructor only wires this command; no items are built until it is invoked.
            LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(x => OnLoaded(x));
        }

        #endregion
        #endregion

        #region Properties

        public System.Windows.Input.ICommand LoadedCommand
        {
            get;
            private set;
        }

        #region Binding Property変数

        /// <summary>
        /// Raises no notification and is read only during loading, so changing it afterwards does
        /// not rebuild MenuItems.
        /// </summary>
        public CommandMenuCategory MenuCategory
        {
            get;
            set;
        }

        public bool IsSafeMode
        {
            get;
            set;
        }

        public ObservableCollection<MenuItemViewModel> MenuItems
        {
            get { return _menuItems; }
            set
            {
                // インスタンスが変更された場合
                if (_menuItems != value)
                {
                    _menuItems = value;
                    NotifyPropertyChanged(_menuItemsChangeArgs);
                }
            }
        }

        public int MenuWidth
        {
            get
            {
                return MENU_WIDTH;
            }
        }

        #endregion

        #endregion

        #region 初期化用メソッド群

        /// <summary>
        /// 規定リストの初期化
        /// </summary>
        private void InitializeDefaultList()
        {
            _dataManagementDefaultList = new List<MenuItemType>();

            // Outside safe mode the list stays empty, so the data management category gets no
            // extra items.
            if (IsSafeMode)
            {
                // 得意先
                _dataManagementDefaultList.Add(MenuItemType.EnterpriseDataCreate);
                // 商品
                _dataManagementDefaultList.Add(MenuItemType.EnterpriseDataRestore);
                // 仕入先
                _dataManagementDefaultList.Add(MenuItemType.EnterpriseDataSelect);
                // 見積書
                _dataManagementDefaultList.Add(MenuItemType.Backup);
            }
        }

        /// <summary>
        /// メニューアイテムの初期化
        /// </summary>
        private void InitializeMenuItems()
        {
            // A new collection is assigned and notified even when MenuCategory is null and the
            // menu stays empty.
            MenuItems = new ObservableCollection<MenuItemViewModel>();

            if (MenuCategory == null)
            {
                return;
            }
            
            // Category items come first in model order; each one gets a container-resolved view
            // model with this as Parent.
            for (int i = 0; i < MenuCategory.MenuItems.Count; i++)
            {
                MenuItemViewModel vm = UnitySingleton.Instance.Container.Resolve<MenuItemViewModel>();
                vm.Parent = this;
                vm.Model = MenuCategory.MenuItems[i];
                MenuItems.Add(vm);
            }

            // Defaults are appended after the category's own items, so they sit at the end of the
            // menu.
            AddDefaultMenuItems();
        }

        /// <summary>
        /// 各カテゴリ別で固定で登録しておくメニュー項目を取得する
        /// ※基本的に後方に固定で配置する場合に使用する
        /// </summary>
        private void AddDefaultMenuItems()
        {
            // Only the data management category has defaults; every other category type adds
            // nothing.
            MenuCategoryType categoryType = this.MenuCategory.CategoryType;

            switch (categoryType)
            {
                // データ管理オプションメニュー
                case MenuCategoryType.DataManagementMenu:
                    this.AddDefaultMenuItems(_dataManagementDefaultList);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 引数リストのデフォルトメニューを追加する
        /// </summary>
        private void AddDefaultMenuItems(List<MenuItemType> defaultList)
        {
            for (int i = 0; i < defaultList.Count; i++)
            {
                MenuItemViewModel vm = UnitySingleton.Instance.Container.Resolve<MenuItemViewModel>();
                vm.Parent = this;                
                // Each default gets a new model built from its type, not an item taken from
                // MenuCategory.
                vm.Model = MenuItemTypeHelper.CreateMenuItem(defaultList[i]);
                MenuItems.Add(vm);
            }
        }
        #endregion

        #region アイテムの削除用メソッド
        /// <summary>
        /// カテゴリ内からメニューアイテムを削除する
        /// その後、再描画も行う
        /// </summary>
        internal void DeleteMenuItem(MenuItem menuItem)
        {
            // The model-side delete goes through the parent MenuViewModel before the view model is
            // removed here.
            MenuViewModel parent = this.Parent as MenuViewModel;            
            
            // モデル上から削除
            parent.DeleteMenuItem(menuItem);

            // ビュー上から削除
            for (int i = 0; i < MenuItems.Count; i++)
            {
                // Matched by model reference; only the first match is removed, and the loop then
                // ends.
                if (MenuItems[i].Model == menuItem)
                {
                    MenuItems.RemoveAt(i);
                    return;
                }
            }
        }
        #endregion
    }
}
