/*
 * Keeps the navigation bar in step with a MenuViewModel: it shows one NaviControl heading per
 * category, highlights the current one and passes the user's pick back to the view model. Changes
 * to the data context, the view model's properties and the category collection all lead to
 * RebuildNavigationItems or ShowSelectedCategory. Each handler is detached from the old view model
 * and collection before it is attached to the new ones. A pick from the navigation control reaches
 * ChangeCategory first, which highlights it, then SelectCategory, whose CurrentContent change
 * returns through Menu_PropertyChanged and highlights it again from the view model's side.
 */
namespace Obtato.Seikyu.Presentation.Menu
{
	using System;
	using System.Collections.Generic;
	using Obtato.Common.Core;
	using Obtato.CommonApp.Navi;
	using Obtato.CommonApp.Navi.Controls;
	using System.Windows.Threading;
	using Obtato.Seikyu.BizLogic;
	using Obtato.Seikyu.PresentationCore.Dialog;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Obtato.Seikyu.Presentation.Menu.SupportAndService;
	using Obtato.Seikyu.Presentation.Properties;
	using System.Windows;

	/// <summary>
	/// MenuView.xaml に対する相互作用ロジック
	/// </summary>
	[CoverageExclusive("Viewクラスのため")]
	public partial class MenuView
	{
		public MenuView()
		{
			InitializeComponent();
			Loaded += MenuView_Loaded;
            // Subscribed before the menu is set up, so early selection events are not missed.
            BaseNavi.SendSelectCategoryEventHandle_Parent += new BaseNaviControl.SendSelectCategoryEventHandler(ChangeCategory);
            // The colour is opaque, with RGB 233, 84, 107.
            BaseNavi.SetCatgoryMenu(null, new SolidColorBrush(Color.FromArgb(255, 233, 84, 107)));

            BaseNavi.InitGuideContents(new IntPtr(0), 3, Properties.Resources.URL_SupportTop, "");

            // 分類の見出しはビューモデルの分類の並びから作り、選ばれた分類をビューモデルに伝える。
            BaseNavi.SendSelectCategoryEventHandle_Parent += new BaseNaviControl.SendSelectCategoryEventHandler(SelectCategory);
            // Each new data context leads to a full rebuild of the headings.
            DataContextChanged += MenuView_DataContextChanged;
		}

		private void MenuView_Loaded(object sender, RoutedEventArgs e)
		{
			PerformanceLogger.EndTime("起動");
		}

        private void MenuView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model's handlers are removed first, so a replaced view model no longer
            // drives this view.
            var oldMenu = e.OldValue as MenuViewModel;
            if (oldMenu != null)
            {
                oldMenu.PropertyChanged -= Menu_PropertyChanged;
                WatchCategories(oldMenu.CategoryMenuItems, false);
            }
            var newMenu = e.NewValue as MenuViewModel;
            if (newMenu != null)
            {
                newMenu.PropertyChanged += Menu_PropertyChanged;
                WatchCategories(newMenu.CategoryMenuItems, true);
            }
            // This is null when the context is not a MenuViewModel, so a later WatchCategories
            // call with it does nothing.
            _watchedCategories = newMenu == null ? null : newMenu.CategoryMenuItems;
            RebuildNavigationItems();
        }

        private System.Collections.ObjectModel.ObservableCollection<ViewModels.ChildViewModelBase> _watchedCategories;

        private void Menu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var menu = (MenuViewModel)sender;
            if (e.PropertyName == "CategoryMenuItems")
            {
                // The view model raises this change even when the same collection is assigned
                // again, so detaching before attaching keeps the handler from being added twice.
                WatchCategories(_watchedCategories, false);
                _watchedCategories = menu.CategoryMenuItems;
                WatchCategories(_watchedCategories, true);
                RebuildNavigationItems();
            }
            else if (e.PropertyName == "CurrentContent")
            {
                // Only the highlight changes here; the headings stay as they were built.
                ShowSelectedCategory();
            }
        }

        private void WatchCategories(System.Collections.ObjectModel.ObservableCollection<ViewModels.ChildViewModelBase> categories, bool watch)
        {
            if (categories == null)
                return;
            if (watch)
                categories.CollectionChanged += Categories_CollectionChanged;
            else
                categories.CollectionChanged -= Categories_CollectionChanged;
        }

        private void Categories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every add, removal or clear rebuilds all headings; in InitializeMenuContents, for
            // example, the Clear and each Add all cause a rebuild.
            RebuildNavigationItems();
        }

        /// <summary>
        /// 分類ごとに見出し (NaviControl) を作って並べ直す。
        /// </summary>
        private void RebuildNavigationItems()
        {
            // The list is cleared before the null check, so a missing view model or collection
            // leaves the bar empty.
            BaseNavi.NavigationItems.Clear();
            var menu = DataContext as MenuViewModel;
            if (menu == null || menu.CategoryMenuItems == null)
                return;
            foreach (var category in menu.CategoryMenuItems)
            {
                // Headings are added in CategoryMenuItems order, which keeps each heading's
                // position equal to its category number.
                BaseNavi.NavigationItems.Add(new NaviControl { DataContext = category });
            }
            ShowSelectedCategory();
        }

        /// <summary>
        /// 表示中の分類の見出しを濃く、ほかを薄く表示する。
        /// </summary>
        private void ShowSelectedCategory()
        {
            var menu = DataContext as MenuViewModel;
            if (menu == null || menu.CategoryMenuItems == null || BaseNavi.NavigationItems.Count == 0)
                return;
            // IndexOf gives the current content's position. For example, when the second of three
            // categories is current it returns 1, so the second heading turns opaque; it returns
            // -1 when the content is not in the list.
            ChangeCategory(BaseNavi, new SendSelectCategoryEventArgs(menu.CategoryMenuItems.IndexOf(menu.CurrentContent)));
        }

        /// <summary>
        /// 選ばれた分類を表示する。
        /// </summary>
        private void SelectCategory(object sender, SendSelectCategoryEventArgs e)
        {
            var menu = DataContext as MenuViewModel;
            // Category numbers outside 0 to Count-1 are ignored, and CurrentContent keeps its
            // value.
            if (menu == null || menu.CategoryMenuItems == null || e.categoryNo < 0 || e.categoryNo >= menu.CategoryMenuItems.Count)
                return;
            // When this is a different category, the view model raises CurrentContent, and
            // ShowSelectedCategory applies the highlight again.
            menu.CurrentContent = menu.CategoryMenuItems[e.categoryNo];
        }

        private void ChangeCategory(object sender, SendSelectCategoryEventArgs e)
        {
            // Items are taken in display order, so position i matches the category number sent by
            // the navigation control.
            var vm = BaseNavi.NavigationItems as IEnumerable<UserControl>;
			int i = 0;
			// Each item is cast to NaviControl, the type RebuildNavigationItems adds; an item of
			// any other type would throw here.
			foreach (NaviControl model in vm)
			{
				// The selected category is shown fully opaque and all others at half opacity; a
				// number outside the range dims every item.
				if (e.categoryNo == i)
					model.ControlBorder.Opacity = 1;
				else
					model.ControlBorder.Opacity = 0.5;

				i++;
			}
        }
	}
}
