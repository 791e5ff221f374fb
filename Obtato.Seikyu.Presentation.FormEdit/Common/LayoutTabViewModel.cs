/*
 * Backs the layout tab of the form editor, listing layout templates by category and running the
 * commands that select, edit, export, import, copy and download them. When the owning Founder is
 * set, OnFounderChanged builds the category list for the Founder's form type and, if needed, adds
 * the Founder's current layout as a temporary entry. The show-all toggle is read from the registry
 * at construction, written back on each change, and applied by rebuilding the list or removing
 * hidden panels. The preview side calls the internal methods to rebuild, prune, reselect or
 * recount the list. Most actions check Founder.CancelSave after moving focus and stop if it has
 * been set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
	public sealed class LayoutTabViewModel : FormEditChildViewModel
	{
		#region フィールド

		private bool _editLayoutButtonFocus;
		private static readonly PropertyChangedEventArgs _editLayoutButtonFocusChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.EditLayoutButtonFocus);

		private bool _exportButtonFocus;
		private static readonly PropertyChangedEventArgs _exportButtonFocusChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.ExportButtonFocus);

		private bool _importButtonFocus;
		private static readonly PropertyChangedEventArgs _importButtonFocusChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.ImportButtonFocus);

		private bool _downloadTemplateButtonFocus;
		private static readonly PropertyChangedEventArgs _downloadTemplateButtonFocusChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.DownloadTemplateButtonFocus);

		/// <summary>
		/// Resolved once from the Unity container when the view model is constructed, and used only
		/// to start the template download URL.
		/// </summary>
		private Obtato.Seikyu.BizLogic.Data.ServiceAgent.IProcessProxy _processProxy = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.ServiceAgent.IProcessProxy>();

		#endregion

		public LayoutTabViewModel()
		{
			// The registry state is read before the commands are built, so _showAllItem already
			// holds its stored value by the time any command runs.
			DisplayName = "レイアウト";

			InitializeReadRegistry();
			InitializeCommandFunction();
		}

		private void InitializeCommandFunction()
		{
			SelectLayoutCommand = new SimpleCommand<object, LayoutBase>(SelectLayout);
			EditLayoutCommand = new SimpleCommand<object, object>(
				x =>
				{
					// 印刷ビューの時は無効
					return Founder.MainAreaViewModel as WaitCircleViewModel == null;
				},
				EditLayout);
			ExportSelectedLayoutCommand = new SimpleCommand<object, object>(
				x =>
				{
					// 印刷ビューの時は無効
					return Founder.MainAreaViewModel as WaitCircleViewModel == null;
				},
				ExportSelectedLayout);
			ImportSelectedLayoutCommand = new SimpleCommand<object, object>(
				x =>
				{
					// 印刷ビューの時は無効
					return Founder.MainAreaViewModel as WaitCircleViewModel == null;
				},
				ImportSelectedLayout);
			DownloadTemplateCommand = new SimpleCommand<object, object>(
				x =>
				{
					// This command has no can-execute check, so it stays enabled while the other
					// commands are disabled.
					OpenUrl(Obtato.Seikyu.Presentation.Properties.Resources.URL_DownloadTemplate);
				});
			CopySelectedLayoutCommand = new SimpleCommand<object, LayoutBase>(CopySelectedLayout);
			LoadedCommand = new SimpleCommand<object, object>(Load);
		}

		public void OpenUrl(string url)
		{
			// CancelSave is cleared and focus is moved to the button before the flag is checked
			// again, so anything that sets CancelSave in reaction to the focus change stops the
			// action.
			Founder.CancelSave = false;
			DownloadTemplateButtonFocus = true;
			if (Founder.CancelSave)
			{
				return;
			}

			// A null or empty URL returns quietly without starting anything.
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			_processProxy.Start(url);
			return;
		}

		#region コマンド

		public ICommand SelectLayoutCommand { get; private set; }

		public ICommand EditLayoutCommand { get; private set; }

		public ICommand ExportSelectedLayoutCommand { get; private set; }

		public ICommand ImportSelectedLayoutCommand { get; private set; }

		public ICommand DownloadTemplateCommand { get; private set; }

		public ICommand LoadedCommand { get; private set; }
		/// <summary>
		/// Unlike the other commands, this one has a public setter, so it can be replaced after
		/// construction.
		/// </summary>
		public ICommand CopySelectedLayoutCommand
		{
			get; set;
		}

		#endregion

		public bool EditLayoutButtonFocus
		{
			get { return _editLayoutButtonFocus; }
			set
			{
				if (_editLayoutButtonFocus != value)
				{
					_editLayoutButtonFocus = value;
					NotifyPropertyChanged(_editLayoutButtonFocusChangeArgs);
				}
			}
		}

		public bool ExportButtonFocus
		{
			get { return _exportButtonFocus; }
			set
			{
				if (_exportButtonFocus != value)
				{
					_exportButtonFocus = value;
					NotifyPropertyChanged(_exportButtonFocusChangeArgs);
				}
			}
		}

		public bool ImportButtonFocus
		{
			get { return _importButtonFocus; }
			set
			{
				if (_importButtonFocus != value)
				{
					_importButtonFocus = value;
					NotifyPropertyChanged(_importButtonFocusChangeArgs);
				}
			}
		}

		public bool DownloadTemplateButtonFocus
		{
			get { return _downloadTemplateButtonFocus; }
			set
			{
				if (_downloadTemplateButtonFocus != value)
				{
					_downloadTemplateButtonFocus = value;
					NotifyPropertyChanged(_downloadTemplateButtonFocusChangeArgs);
				}
			}
		}

		#region レジストリー

		// レジストリーから読み出し
		private void InitializeReadRegistry()
		{
			// The field is assigned directly instead of through ShowAllItem, so reading the value
			// neither writes it back to the registry nor raises PropertyChanged.
			var regService = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.ServiceAgent.IRegistoryService>();
			try
			{
				_showAllItem = regService.ReadBool(Obtato.Seikyu.BizLogic.Data.ServiceAgent.RegistoryKey.StateShowAllLayout);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "レジストリーが読み込めませんでした。");

				// If the registry read fails, the tab falls back to showing every layout.
				_showAllItem = true;
			}

		}

		private bool _showAllItem;
		private static readonly PropertyChangedEventArgs _showAllItemChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.ShowAllItem);

		#endregion

		#region パネル操作

		private void SelectLayout(LayoutBase layout)
		{
			// The Founder is told first, then every category marks the matching panel, so
			// selection stays the same across all categories.
			Founder.SelectLayoutCommand.Execute(layout);
			foreach (var item in LayoutCategories)
			{
				item.SelectLayout(layout);
			}
		}

		private LayoutPanelViewModel GetSelectedLayoutPanelViewModel()
		{
			// Returns the first selected panel across all categories, in category order, or null
			// if no panel is selected.
			var selectedLayout = LayoutCategories.SelectMany(x => x.LayoutTemplates)
				.AsEnumerable()
				.FirstOrDefault(x => x.IsSelected);
			return selectedLayout;

		}

		private void EditLayout(object args)
		{
			Founder.CancelSave = false;
			EditLayoutButtonFocus = true;

			if (Founder.CancelSave)
			{
				return;
			}


			// The nested loops stop at the first selected panel, so only one layout is edited even
			// if more than one is marked as selected.
			LayoutBase selectedLayout = null;
			foreach (var category in LayoutCategories)
			{
				foreach (var layout in category.LayoutTemplates)
				{
					if (layout.IsSelected)
					{
						selectedLayout = layout.Model;
						break;
					}
				}
				if (selectedLayout != null)
				{
					break;
				}
			}

			if (selectedLayout != null)
			{
				// A deep copy is edited so that the panel's own model stays unchanged until the
				// editor is done with it.
				var startLayout = DeepCopyHelper.DeepCopy(selectedLayout);
				startLayout.CanChange = true; // 強制的にチェンジブル
				startLayout.UsuallyUse = false;
				startLayout.Visibility = true;


				// 請求書フォームフラグがあったら、解除させる
				var supply = LayoutHelper.GetControlsAllWithRecursive(startLayout).Where(c => c.IsSupplyForm).ToList();
				if (supply.Count != 0)
				{
					var r = UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M002,
						MessageBoxButton.YesNoCancel,
						MessageBoxImage.Question);

					// Yes clears the flags and continues, No keeps them and continues, and Cancel
					// or any other result stops the edit without opening the editor.
					switch (r)
					{
						case MessageBoxResult.No:
							break;
						default:
							return;
						case MessageBoxResult.Yes:
							foreach (var control in supply)
							{
								control.IsSupplyForm = false;
							}
							break;
					}
				}

				Founder.EditLayout(startLayout);

			}
		}

		private void ExportSelectedLayout(object args)
		{
			// The selected panel is read before focus moves to the Export button, so a focus
			// change cannot change which layout is exported.
			LayoutPanelViewModel selectedLayout = GetSelectedLayoutPanelViewModel();
			Founder.CancelSave = false;
			ExportButtonFocus = true;
			if (Founder.CancelSave)
			{
				return;
			}

			if (selectedLayout != null)
			{
				selectedLayout.ExportLayoutCommand.Execute(null);
			}
		}

		private void ImportSelectedLayout(object args)
		{
			Founder.CancelSave = false;
			ImportButtonFocus = true;
			if (Founder.CancelSave)
			{
				return;
			}

			// The modal-state message is raised before the import dialog opens and cleared after
			// it closes, so other parts of the UI can act as if a modal window is open.
			Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
			Founder.ShowImportLayoutDialog();
			Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
		}

		private void CopySelectedLayout(LayoutBase layout)
		{
			var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
			string layoutName;
			// The name dialog starts with the source layout's name, and any result other than OK
			// cancels the copy before anything is created.
			var dr = dialogService.ShowG909("レイアウトテンプレート名", out layoutName, layout.LayoutName);
			if (dr != MessageBoxResult.OK)
			{
				return;
			}

			LayoutCategoryViewModel targetLayoutCategory = null;
			// A copy always goes to the opposite category, so a Quote layout becomes a
			// DeliveryInvoice layout and the reverse. Any other form type throws, and First throws
			// if the target category is not in the list.
			switch (layout.FormType)
			{
				case FormType.Quote:
					targetLayoutCategory = LayoutCategories.Where(x => x.FormType == FormType.DeliveryInvoice).AsEnumerable().First();
					break;
				case FormType.DeliveryInvoice:
					targetLayoutCategory = LayoutCategories.Where(x => x.FormType == FormType.Quote).AsEnumerable().First();
					break;
				default:
					throw new InvalidOperationException();
			}
			var copyLayout = DeepCopyHelper.DeepCopy(layout);
			// The new ID keeps the stored copy separate from its source, and the copy is always
			// visible and changeable.
			copyLayout.ID = Guid.NewGuid();
			copyLayout.FormType = targetLayoutCategory.FormType;
			copyLayout.UsuallyUse = false;
			copyLayout.Visibility = true;
			copyLayout.CanChange = true;
			copyLayout.LayoutModifiedDate = DateTime.Now;

			copyLayout.LayoutName = layoutName;

			// 請求書フォームフラグがあったら、解除させる
			var supply = LayoutHelper.GetControlsAllWithRecursive(copyLayout).Where(c => c.IsSupplyForm).ToList();
			// Unlike EditLayout, the copy clears every supply-form flag without asking the user.
			foreach (var control in supply)
			{
				control.IsSupplyForm = false;
			}

			var repository = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.DataSource.IDaoManager>()
				.GetDao<Obtato.Seikyu.BizLogic.Data.DataSource.ILayoutTemplateDao>();
			// The copy is stored through the DAO before its panel is added, so the new panel shows
			// a layout that has already been saved.
			repository.Create(copyLayout);

			// デフォルトレイアウトのModelをloadをビュー直前に移させたら、initializeが必要になる
			var panelViewModel = UnitySingleton.Instance.Container.Resolve<LayoutPanelViewModel>();
			InitializeChild(panelViewModel);

			panelViewModel.Parent = targetLayoutCategory;
			panelViewModel.Model = copyLayout;
			panelViewModel.LayoutName = copyLayout.LayoutName;
			targetLayoutCategory.LayoutTemplates.Add(panelViewModel);

			panelViewModel.LayoutPanelFocus = true;
			// Both the Founder and every category select the new copy, and
			// ChangedLayoutPanelViewModel then reports which panel was added.
			Founder.SelectLayout(copyLayout);
			SelectLayout(copyLayout);

			ChangedLayoutPanelViewModel = panelViewModel;
		}
		#endregion

		public ObservableCollection<LayoutCategoryViewModel> LayoutCategories
		{
			get { return _layoutCategories; }
		}
		private readonly ObservableCollection<LayoutCategoryViewModel> _layoutCategories = new ObservableCollection<LayoutCategoryViewModel>();

		public bool ShowAllItem
		{
			get { return _showAllItem; }
			set
			{
				if (_showAllItem != value)
				{
					_showAllItem = value;
					Logger.Info("レイアウト一覧表示切替");

					// A failed registry write is only logged, and the display still switches and
					// PropertyChanged is still raised.
					try
					{
						var regService = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.ServiceAgent.IRegistoryService>();
						regService.WriteBool(Obtato.Seikyu.BizLogic.Data.ServiceAgent.RegistoryKey.StateShowAllLayout, _showAllItem);
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "レジストリーが書き込めませんでした。");
					}

					SwitchLayoutPanelDisplay(_showAllItem);
					NotifyPropertyChanged(_showAllItemChangeArgs);
				}
			}
		}

		public LayoutPanelViewModel ChangedLayoutPanelViewModel
		{
			get { return _changedLayoutPaneViewModel; }
			set
			{
				if (_changedLayoutPaneViewModel != value)
				{
					_changedLayoutPaneViewModel = value;
					NotifyPropertyChanged(_changedLayoutPaneViewModelChangeArgs);
				}
			}
		}
		private LayoutPanelViewModel _changedLayoutPaneViewModel;
		private static readonly PropertyChangedEventArgs _changedLayoutPaneViewModelChangeArgs = ObservableHelper.CreateArgs<LayoutTabViewModel>(x => x.ChangedLayoutPanelViewModel);

		protected override void OnFounderChanged()
		{
			// The categories must exist before AddSelectedLayout runs, because it looks up the
			// category that matches the Founder's form type.
			AddLayoutCategory();
			AddSelectedLayout();
		}

		#region ロードイベント

		private void AddLayoutCategory()
		{
			switch (Founder.FormType)
			{
				case FormType.Quote:
				case FormType.DeliveryInvoice:
					LayoutCategories.Add(CreateLayoutCategory(FormType.Quote));
					LayoutCategories.Add(CreateLayoutCategory(FormType.DeliveryInvoice));
					break;
				// A Detailed or 集計表 Founder always gets a Detailed category. The 集計表 category is
				// added only when the ViewScreen flags include PrintViewer.
				case FormType.Detailed:
				case FormType.集計表:
					LayoutCategories.Add(CreateLayoutCategory(FormType.Detailed));
					if ((Founder.ViewScreen & Arguments.ViewScreen.PrintViewer) == Arguments.ViewScreen.PrintViewer)
					{
						// プレビュー
						LayoutCategories.Add(CreateLayoutCategory(FormType.集計表));
					}
					break;
				case FormType.Receipt:
					LayoutCategories.Add(CreateLayoutCategory(FormType.Receipt));
					break;
				case FormType.AddressList6:
					LayoutCategories.Add(CreateLayoutCategory(FormType.AddressList6));
					break;
				default:
					// Any other form type throws, so a Founder with such a type cannot build this
					// tab.
					throw new NotSupportedException();
			}
		}

		private LayoutCategoryViewModel CreateLayoutCategory(FormType formType)
		{
			var layoutCategory = new LayoutCategoryViewModel();
			// InitializeChild is called before Initialize, so the category already has its parent
			// context while it loads its templates.
			InitializeChild(layoutCategory);
			layoutCategory.Initialize(formType);
			return layoutCategory;
		}

		/// <summary>
		/// 保有しているレイアウトから該当フォームのレイアウトカテゴリへ追加
		/// </summary>
		private void AddSelectedLayout()
		{
			var layoutCategory = LayoutCategories.First(c => c.FormType == Founder.FormType);

			// If the Founder's layout is not among the category's templates, it is inserted at the
			// top as a temporary panel that shares the Founder's layout object.
			if (!layoutCategory.LayoutTemplates.Any(l => l.Model.ID == Founder.Layout.ID))
			{
				// デフォルトレイアウトのModelをloadをビュー直前に移させたら、initializeが必要になる
				var panelViewModel = UnitySingleton.Instance.Container.Resolve<LayoutPanelViewModel>();
				InitializeChild(panelViewModel);

				panelViewModel.Parent = layoutCategory;
				panelViewModel.Model = Founder.Layout;
				panelViewModel.LayoutName = "一時レイアウト";
				panelViewModel.IsTemporaryLayout = true;
				layoutCategory.LayoutTemplates.Insert(0, panelViewModel);
			}
		}
		#endregion

		#region プレビュー側からの更新

		internal void RefreshLayoutList()
		{
			// Becomes true when every panel in every category is hidden, and also when there are
			// no panels at all, because All returns true on an empty sequence.
			IsAllItemDisplay = LayoutCategories.SelectMany(o => o.LayoutTemplates).All(o => !o.Visibility);
		}

		internal void SelectLayoutItem(LayoutBase layout)
		{
			foreach (var item in LayoutCategories)
			{
				item.SelectLayout(layout);
			}
		}

		#endregion

		#region Tag編集の展開で作ったので、簡単に処理をしますよー

		/// <summary>
		/// プレビュー側からの更新
		/// </summary>
		internal void RefreshDisplayProperty()
		{
			// Clearing and re-adding the categories builds every panel from scratch, which brings
			// back the hidden panels that RemoveNonDisplayLayout took out.
			LayoutCategories.Clear();
			AddLayoutCategory();
			AddSelectedLayout();
		}

		/// <summary>
		/// プレビュー側からの更新時のオールアイテム表示可否
		/// </summary>
		public bool IsAllItemDisplay
		{
			get { return _isAllItemDisplay; }
			set
			{
				if (_isAllItemDisplay != value)
				{
					_isAllItemDisplay = value;
					NotifyPropertyChanged(_isAllItemDisplayChangeArg);
				}
			}
		}
		private bool _isAllItemDisplay;
		private static PropertyChangedEventArgs _isAllItemDisplayChangeArg = ObservableHelper.CreateArgs<LayoutTabViewModel>(o => o.IsAllItemDisplay);

		internal void RemoveNonDisplayLayout()
		{
			// コレクションを舐めるけど、ゴミを消す
			foreach (var category in LayoutCategories)
			{
				// The matches are copied to a list first so the collection is not changed while it
				// is being enumerated. Hidden panels that are still selected are kept.
				var nonLayout = category.LayoutTemplates.Where(x => !x.Visibility && !x.IsSelected).ToList();
				foreach (var layout in nonLayout)
				{
					category.LayoutTemplates.Remove(layout);
				}
			}
		}

		private void SwitchLayoutPanelDisplay(bool b)
		{
			// True rebuilds the full list, and false prunes the hidden panels from the current
			// list.
			if (b)
			{
				RefreshDisplayProperty();
			}
			else
			{
				RemoveNonDisplayLayout();
			}
		}
		#endregion

		private void Load(object o)
		{
			// Applies the saved show-all setting when the view loads, so hidden panels are removed
			// if the registry value was false.
			SwitchLayoutPanelDisplay(ShowAllItem);
		}
	}
}
