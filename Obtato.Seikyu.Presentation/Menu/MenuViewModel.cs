/*
 * Builds the main menu's category panels from the stored user setting and keeps the selected panel
 * and the help topic in step. On the first Loaded event, and again whenever the
 * "RefreshMenuContents" message arrives through Mediator, it either creates one child view model
 * per stored menu category or, in safe mode, shows a single data-management panel. If reading the
 * setting throws, it broadcasts "SetSafeMode" and falls back to that panel. DeleteMenuItem edits
 * the cached menu model, saves it, and restores the item if the save fails.
 */
namespace Obtato.Seikyu.Presentation.Menu
{
	using System;
	using System.Linq;
	using System.Collections.ObjectModel;
	using System.Windows.Input;
	using Unity;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Model.Helpers;
	using Obtato.Seikyu.BizLogic;
	using Obtato.Seikyu.BizLogic.Data;
	using Obtato.Seikyu.BizLogic.Data.DataSource;
	using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
	using Obtato.Seikyu.PresentationCore;
	using Obtato.Seikyu.PresentationCore.Commands;
	using Obtato.Seikyu.PresentationCore.Dialog;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.ViewModels;
	using Obtato.Seikyu.Presentation.Menu.CommandMenu;
	using Obtato.Seikyu.Presentation.Menu.SupportAndService;
	using Obtato.Seikyu.Presentation.Properties;
	using Obtato.Seikyu.BizLogic.DI;

	public class MenuViewModel : WorkspaceViewModelBase
	{
		/// <summary>
		/// Set by InitializeMenuContents. DeleteMenuItem edits and saves this same instance, so the
		/// normal menu must have been loaded first.
		/// </summary>
		Model.Menu _menuModel;

		private bool _isSafeMode;
		/// <summary>
		/// These event args are built once per type and shared, so the setters below do not rebuild
		/// them on each change.
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventArgs _isSafeModeChangeArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.IsSafeMode);
		private ICommand _ShowGuideCommand;
		private static System.ComponentModel.PropertyChangedEventArgs _ShowGuideCommandChangeArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.ShowGuideCommand);
		private ICommand _ShowKeigenCommand;
		private static System.ComponentModel.PropertyChangedEventArgs _ShowKeigenCommandChangeArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.ShowKeigenCommand);
		private ObservableCollection<ChildViewModelBase> _categoryMenuItems;
		private static System.ComponentModel.PropertyChangedEventArgs _CategoryMenuItemsChangeArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.CategoryMenuItems);
		private ChildViewModelBase _currentContent;
		private static System.ComponentModel.PropertyChangedEventArgs _currentContentChangeArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.CurrentContent);
		private string _showguidepanelregistrypath;
		private static System.ComponentModel.PropertyChangedEventArgs _ShowGuidePanelRegistryPathChangedArgs = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<MenuViewModel>(x => x.ShowGuidePanelRegistryPath);

		[Dependency]
		public IUnityContainer Container { get; set; }

		[Dependency]
		public IRegistoryService RegistryService { get; set; }

		/// <summary>
		/// This single instance is kept for the view model's lifetime. It is rebuilt with Clear and
		/// Add, and CategoryMenuItems points at it.
		/// </summary>
		private readonly ObservableCollection<ChildViewModelBase> _menuContents = new ObservableCollection<ChildViewModelBase>();

		public MenuViewModel()
			: base()
		{
			DisplayName = "メニュー";

			InitializeCommandFunction();
			// Lets other code rebuild the menu, for example after menu settings change, by sending
			// this message.
			Mediator.Instance.RegisterHandler<object>("RefreshMenuContents", RefreshMenuContents);
		}
		private void InitializeCommandFunction()
		{
			LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(x => OnLoaded(x));
		}

		public ICommand LoadedCommand { get; private set; }

		#region メソッド

		#region 初期化
		private void OnLoaded(EventToCommandArgs args)
		{
			// Once IsLoaded is true, later Loaded events return here, so the menu is not rebuilt
			// on every load.
			if(IsLoaded)	{	return;	}

			// 変数
			ShowGuidePanelRegistryPath = RegistryService.WindowStateNodePath;

			Logger.Info("メニューの表示");

			// IsSafeMode has an internal setter, so it must be set before the view loads to take
			// effect here.
			if (!IsSafeMode)
				InitializeMenuContents();
			else
				InitializeSafeMode();

			base.OnWindowLoaded();
		}
		#endregion

		public bool IsSafeMode
		{
			get { return _isSafeMode; }
			internal set
			{
				if (_isSafeMode != value)
				{
					_isSafeMode = value;
					base.NotifyPropertyChanged(_isSafeModeChangeArgs);
				}
			}
		}
		public ICommand ShowGuideCommand
		{
			get { return _ShowGuideCommand; }
			set { if (_ShowGuideCommand != value ) { _ShowGuideCommand = value; NotifyPropertyChanged(_ShowGuideCommandChangeArgs); } }
		}
		public ICommand ShowKeigenCommand
		{
			get { return _ShowKeigenCommand; }
			set { if (_ShowKeigenCommand != value ) { _ShowKeigenCommand = value; NotifyPropertyChanged(_ShowKeigenCommandChangeArgs); } }
		}

		public ObservableCollection<ChildViewModelBase> MenuContents
		{
			get { return _menuContents; }
		}

		public ObservableCollection<ChildViewModelBase> CategoryMenuItems
		{
			get { return _categoryMenuItems; }
			set { _categoryMenuItems = value; NotifyPropertyChanged(_CategoryMenuItemsChangeArgs); }
		}

		public ChildViewModelBase CurrentContent
		{
			get { return _currentContent; }
			set
			{
				// Setting the same instance again does nothing. Otherwise the new content's help
				// topic becomes this workspace's topic, so the value must be non-null.
				if (_currentContent != value)
				{
					_currentContent = value;
					Topic = value.Topic;

					NotifyPropertyChanged(_currentContentChangeArgs);
				}
			}
		}

		public string ShowGuidePanelRegistryPath
		{
			get { return _showguidepanelregistrypath; }
			set	{ if (ShowGuidePanelRegistryPath == value)	{ return; } _showguidepanelregistrypath = value; NotifyPropertyChanged(_ShowGuidePanelRegistryPathChangedArgs);	}
		}

		private void RefreshMenuContents(object args)
		{
			Logger.Info("メニューの再読み込み");

			if (!IsSafeMode)
				InitializeMenuContents();
			else
				InitializeSafeMode();
		}
		private void InitializeSafeMode()
		{
			// Clearing first keeps a refresh from appending a second copy of the panel.
			MenuContents.Clear();

			var menuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.DataManagementMenu);
			var csvShortCut = CreateMenuContent(menuCategory);
			csvShortCut.DisplayName = menuCategory.Name;
			((CommandMenuViewModel)csvShortCut).IsSafeMode = true;
			MenuContents.Add(csvShortCut);

			CurrentContent = MenuContents[0];
			CategoryMenuItems = MenuContents;
			// Replaces the topic copied by the CurrentContent setter with the safe-mode topic.
			Topic = HelpTopic.MainMenuSafeMode;
		}
        private void InitializeMenuContents()
		{
			MenuContents.Clear();
			try
			{
				var option = Container.Resolve<IDaoManager>();
				// First throws when no setting row exists. That exception lands in the catch below
				// and switches the menu to safe mode.
				var setting = option.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).First();
				_menuModel = setting.UserSetting.Menu;

				var menuModel = setting.UserSetting.Menu;
				foreach (var category in menuModel.MenuCategories)
				{
					var content = CreateMenuContent(category);
					content.DisplayName = category.Name;
					content.Topic = GetHelpTopic(category);
					MenuContents.Add(content);
				}

				// With no stored categories, indexing 0 throws, and the catch below switches to
				// safe mode.
				CurrentContent = MenuContents[0];
				CategoryMenuItems = MenuContents;
				Topic = CurrentContent.Topic;
			}
			catch (Exception)
			{
				// Other listeners switch to safe mode first. InitializeSafeMode then clears any
				// panels already added before the failure.
				Mediator.Instance.NotifyColleagues("SetSafeMode", true);

				InitializeSafeMode();
			}
		}
		/// <summary>
		/// NormalMenu, ControlMenu, DataManagementMenu and Free give a CommandMenuViewModel bound
		/// to the category, cast to CommandMenuCategory. SupportAndService gives a
		/// SupportAndServiceViewModel without a category. Any other type throws
		/// NotSupportedException, which during InitializeMenuContents ends in safe mode.
		/// </summary>
		private ChildViewModelBase CreateMenuContent(MenuCategoryBase category)
		{
			switch (category.CategoryType)
			{
				case MenuCategoryType.NormalMenu:
				case MenuCategoryType.ControlMenu:
				case MenuCategoryType.DataManagementMenu:
				case MenuCategoryType.Free:
                    // This comes from the singleton container, not the injected Container
                    // property.
                    CommandMenuViewModel vm = UnitySingleton.Instance.Container.Resolve<CommandMenuViewModel>();
					vm.Parent = this;
					vm.MenuCategory = (CommandMenuCategory)category;
					return vm;

                case MenuCategoryType.SupportAndService:
                    var supVM = UnitySingleton.Instance.Container.Resolve<SupportAndServiceViewModel>();
                    supVM.Parent = this;
				    return supVM;

				default:
					throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Maps a category type to its help topic. For example, DataManagementMenu gives
		/// MainMenuSafeMode, the same topic InitializeSafeMode sets.
		/// </summary>
		private static HelpTopic GetHelpTopic(MenuCategoryBase category)
		{
			switch (category.CategoryType)
			{
				case MenuCategoryType.NormalMenu:
					return HelpTopic.MainMenuMasterSetting;
				case MenuCategoryType.ControlMenu:
					return HelpTopic.MainMenuHelp;
				case MenuCategoryType.DataManagementMenu:
					return HelpTopic.MainMenuSafeMode;
				case MenuCategoryType.SupportAndService:
					return HelpTopic.MainMenuSupportAndService;
				case MenuCategoryType.Free:
					return HelpTopic.MainMenuInputHelper;
				default:
				   throw new NotSupportedException();
			}
		}

		internal void DeleteMenuItem(MenuItem menuItem)
		{
			// Searches every command category of the cached model and pairs the matching item with
			// the category that holds it.
			var categories =
				from c in _menuModel.MenuCategories.OfType<CommandMenuCategory>()
				from item in c.MenuItems
				where item == menuItem
				select new {	category = c, item = item	};

			// SingleOrDefault throws if the item appears in more than one category.
			var removePair = categories.SingleOrDefault();
			// The index is kept so a failed save can put the item back in the same place.
			var index = removePair.category.MenuItems.IndexOf(removePair.item);
			removePair.category.MenuItems.RemoveAt(index);

			// 削除変更した内容を保存
			try
			{
				var resolver = Container.Resolve<IDaoManager>();
				var dao = resolver.GetDao<ISettingDao>();
				// The setting row is read again, and its menu is replaced by the edited cached
				// model before Update writes it.
				var setting = dao.GetQuery().AsEnumerable().Take(1).First();
				setting.UserSetting.Menu = _menuModel;
				dao.Update(setting);
			}
			catch (DataAccessException)
			{
				// This restores the in-memory menu to match what is stored. The exception is then
				// rethrown for the caller to handle.
				removePair.category.MenuItems.Insert(index, menuItem);
				throw;
			}
		
		}
		#endregion
	}
}
