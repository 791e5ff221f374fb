/*
 * Holds one page of a form layout: its size, the child control view models drawn on it, a per-page
 * undo/redo history and the margin reserved around the drawing area. Setting PageHeight or
 * PageWidth updates the matching canvas size and then recomputes ControlMargin, and any change to
 * Controls also recomputes it unless the suspend command has paused that. LoadLayout applies the
 * page dimensions, and LoadControls turns layout models into view models. While editing data,
 * tables first get only position and size; DelayLoadTables later hands them their full models in
 * the same order. Undo and Redo run on the CommandManager, relayout every table, then raise
 * UndoExecuted or RedoExecuted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Undo;
using ICommand = System.Windows.Input.ICommand;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.PresentationCore.Commands;
using CommandManager = Obtato.Seikyu.BizLogic.Undo.CommandManager;
using FormEditFormViewModel = Obtato.Seikyu.Presentation.FormEdit.DataEditor.FormViewModel;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
	/// <summary>
	/// Page ViewModel
	/// </summary> 
	public class PageViewModel : FormChildViewModel, IForm
	{
		/// <summary>
		/// Subtracted from the page size to get the canvas size; for example, a PageWidth of 210
		/// gives a CanvasWidth of 206.
		/// </summary>
		protected const double CANVAS_MARGIN = 4d;

		private CommandManager _commandManager;
		/// <summary>
		/// Set by SuspendRecalcMarginCommand. While it is true, RecalcMargin returns at once, so
		/// ControlMargin keeps its last value until ResumeRecalcMarginCommand clears the flag and
		/// recalculates.
		/// </summary>
		private bool _isSuspendingRecalcMargin;
		private ICommand _undoCommand;
		private ICommand _redoCommand;
		private ICommand _beginRecordChanges;
		private ICommand _endRecordChanges;
		private ICommand _suspendRecalcMarginCommand;
		private ICommand _resumeRecalcMarginCommand;
		/// <summary>
		/// Each side of this value is the floor for the same side in RecalcMargin: 150 left and
		/// right, 30 top and bottom.
		/// </summary>
		private Thickness _defaultControlMargin = new Thickness(150, 30, 150, 30);

		private LayoutType _layoutType;
		/// <summary>
		/// The change args are static, so every instance shares them and raising a notification
		/// needs no new allocation.
		/// </summary>
		private static PropertyChangedEventArgs _layoutTypeChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.LayoutType);

		private PageSize _pageSize;
		private static PropertyChangedEventArgs _pageSizeChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.PageSize);

		private double _pageHeight;
		private static PropertyChangedEventArgs _pageHeightChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.PageHeight);

		private double _pageWidth;
		private static PropertyChangedEventArgs _pageWidthChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.PageWidth);

		private double _canvasHeight;
		private static PropertyChangedEventArgs _canvasHeightChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.CanvasHeight);

		private double _canvasWidth;
		private static PropertyChangedEventArgs _canvasWidthChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.CanvasWidth);

		private FrameworkElement _printRoot;
		private static PropertyChangedEventArgs _printRootChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.PrintRoot);
		 
		/// <summary>
		/// Readonly and never replaced, so the CollectionChanged handler attached in the
		/// constructor stays attached for the page's whole life.
		/// </summary>
		private readonly ObservableCollection<LayoutControlViewModel> _controls = new ObservableCollection<LayoutControlViewModel>();

		private int _pageIndex;
		private static PropertyChangedEventArgs _pageIndexChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.PageIndex);

		/// <summary>
		/// Starting value of 50 on each side, used until RecalcMargin first assigns a computed
		/// margin.
		/// </summary>
		private Thickness _controlMargin = new Thickness(50);
		private static PropertyChangedEventArgs _controlMarginChangeArgs = ObservableHelper.CreateArgs<PageViewModel>(x => x.ControlMargin);

		public PageViewModel()
		{
			InitializeCommandFunction();

			// Every page creates its own CommandManager, so undo and redo history is kept per page
			// rather than shared.
			CommandManager = new CommandManager(this);
			CommandManager.MaxCount = 50;

			// Any add, remove, replace or clear on Controls triggers RecalcMargin.
			Controls.CollectionChanged += Controls_CollectionChanged;
		}

		/// <summary>
		/// コマンドの初期化
		/// </summary>
		private void InitializeCommandFunction()
		{
			LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(Loaded);
		}

		/// <summary>
		/// 読み込まれた時のイベントハンドラ
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand LoadedCommand { get; private set; }
		/// <summary>
		/// The command parameter becomes PrintRoot. A parameter that is not a FrameworkElement sets
		/// PrintRoot to null.
		/// </summary>
		private void Loaded(EventToCommandArgs args)
		{
			if (args == null) return;
			PrintRoot = args.CommandParameter as FrameworkElement;
		}

		/// <summary>
		/// Undo操作
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand UndoCommand
		{
			get
			{
				// Created once and cached in the field. CanExecute is false after OnDispose clears
				// CommandManager, or when there is nothing to undo. After a successful undo,
				// OnUndoExecuted relayouts the tables and notifies subscribers.
				return _undoCommand = _undoCommand ?? new SimpleCommand<object, object>(x => CommandManager?.CanUndo ?? false, x =>
				{
					if (CommandManager == null) return;
					CommandManager.Undo();

					OnUndoExecuted();
				});
			}
		}


		/// <summary>
		/// Redo操作
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand RedoCommand
		{
			get
			{
				// Mirrors UndoCommand: cached on first access, disabled when CommandManager is
				// null or cannot redo, and followed by OnRedoExecuted.
				return _redoCommand = _redoCommand ?? new SimpleCommand<object, object>(x => CommandManager?.CanRedo ?? false, x =>
				{
					if (CommandManager == null) return;
					CommandManager.Redo();

					OnRedoExecuted();
				});
			}
		}

		/// <summary>
		/// 変更の記録開始
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand BeginRecordChangesCommand
		{
			get
			{
				// Paired with EndRecordChangesCommand to mark the start and end of a recorded
				// change on the CommandManager. After disposal, both commands do nothing.
				return _beginRecordChanges = _beginRecordChanges ?? new SimpleCommand<object, object>(x =>
				{
					if (CommandManager == null) return;
					CommandManager.TryBegin();
				});
			}
		}

		/// <summary>
		/// 変更の記録終了
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand EndRecordChangesCommand
		{
			get
			{
				return _endRecordChanges = _endRecordChanges ?? new SimpleCommand<object, object>(x =>
				{
					if (CommandManager == null) return;
					CommandManager.End();
				});
			}
		}

		/// <summary>
		/// マージン再計算を一時中断
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand SuspendRecalcMarginCommand
		{
			get
			{
				// Only raises the flag. Margin recalculation from page-size or collection changes
				// is skipped until the resume command runs.
				return _suspendRecalcMarginCommand = _suspendRecalcMarginCommand ?? new SimpleCommand<object, object>(x =>
				{
					_isSuspendingRecalcMargin = true;
				});
			}
		}

		/// <summary>
		/// マージン再計算を再開
		/// </summary>
		[Hierarchy(StatusType = TargetType.Ignore)]
		public ICommand ResumeRecalcMarginCommand
		{
			get
			{
				// The flag must be cleared before RecalcMargin, or the call would return early.
				// Any changes made while paused are covered by this single recalculation.
				return _resumeRecalcMarginCommand = _resumeRecalcMarginCommand ?? new SimpleCommand<object, object>(x =>
				{
					_isSuspendingRecalcMargin = false;
					RecalcMargin();
				});
			}
		}

		/// <summary>
		/// 履歴管理コレクション
		/// </summary>
		public CommandManager CommandManager
		{
			get { return _commandManager; }
			private set { _commandManager = value; }
		}

		/// <summary>
		/// 種類
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public LayoutType LayoutType
		{
			get { return _layoutType; }
			set
			{
				// The equality check means assigning the same value raises no notification.
				if (_layoutType == value) return;
				_layoutType = value;
				NotifyPropertyChanged(_layoutTypeChangeArgs);
			}
		}

		/// <summary>
		/// 用紙サイズ
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public PageSize PageSize
		{
			get { return _pageSize; }
			set
			{
				if (_pageSize == value) return;
				_pageSize = value;
				NotifyPropertyChanged(_pageSizeChangeArgs);
			}
		}

		/// <summary>
		/// 高さ(mm)
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public double PageHeight
		{
			get { return _pageHeight; }
			set
			{
				if (_pageHeight == value) return;
				_pageHeight = value;
				// Order matters: the canvas height is updated and notified before PageHeight
				// itself, and the margin is recomputed last, using the new height.
				OnPageHeightChanged();
				NotifyPropertyChanged(_pageHeightChangeArgs);
				RecalcMargin();
			}
		}

		/// <summary>
		/// 幅(mm)
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public double PageWidth
		{
			get { return _pageWidth; }
			set
			{
				if (_pageWidth == value) return;
				_pageWidth = value;
				OnPageWidthChanged();
				NotifyPropertyChanged(_pageWidthChangeArgs);
				RecalcMargin();
			}
		}

		/// <summary>
		/// 描画領域高さ
		/// </summary>
		public double CanvasHeight
		{
			get { return _canvasHeight; }
			set
			{
				if (_canvasHeight == value) return;
				_canvasHeight = value;
				NotifyPropertyChanged(_canvasHeightChangeArgs);
			}
		}

		/// <summary>
		/// 描画領域幅
		/// </summary>
		public double CanvasWidth
		{
			get { return _canvasWidth; }
			set
			{
				if (_canvasWidth == value) return;
				_canvasWidth = value;
				NotifyPropertyChanged(_canvasWidthChangeArgs);
			}
		}

		/// <summary>
		/// プリント対象
		/// </summary>
		public FrameworkElement PrintRoot
		{
			get { return _printRoot; }
			private set 
			{
				if (_printRoot == value) return;
				_printRoot = value;
				NotifyPropertyChanged(_printRootChangeArgs);
			}
		} 

		/// <summary>
		/// 子要素
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public ObservableCollection<LayoutControlViewModel> Controls
		{
			get { return _controls; }
		}

		/// <summary>
		/// Sorts form items by Y, then X, then Z, and assigns TabIndex from 1 as items are
		/// enumerated. Controls at (Y=10,X=50), (Y=10,X=20) and (Y=5,X=100) get TabIndex 3, 2 and
		/// 1. Tab indexes change only when the result is enumerated, and only for the items
		/// reached.
		/// </summary>
		public IEnumerable<FormItemViewModel> ControlsOrderedByCoordinate
		{ 
			get
			{
				var orderedList = Controls
					.OfType<FormItemViewModel>()
					.OrderBy(c => c.Y)
					.ThenBy(c => c.X)
					.ThenBy(c => c.Z);

				var i = 0;
				foreach(var item in orderedList)
				{
					item.TabIndex = ++i;
					yield return item; 
				}
			}			
		}
		 
		/// <summary>
		/// Unlike the other setters, this one notifies on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		public int PageIndex
		{
			get { return _pageIndex; }
			set
			{
				_pageIndex = value;
				NotifyPropertyChanged(_pageIndexChangeArgs);
			}
		}

		/// <summary>
		/// ページ描画領域の自動余白
		/// </summary>
		public Thickness ControlMargin
		{
			// Notifies on every assignment. RecalcMargin is the code here that assigns it.
			get { return _controlMargin; }
			set
			{
				_controlMargin = value;
				NotifyPropertyChanged(_controlMarginChangeArgs);
			}
		}

		/// <summary>
		/// Undo操作時のイベントハンドラ
		/// </summary>
		public event EventHandler UndoExecuted;

		/// <summary>
		/// Redo操作時のイベントハンドラ
		/// </summary>
		public event EventHandler RedoExecuted;
		 
		/// <summary>
		/// 帳票レイアウトの読み込み
		/// </summary>
		/// <param name="layout">レイアウト</param>
		public virtual void LoadLayout(LayoutBase layout)
		{
			// PageSize is set first, then height and width. The height and width setters each
			// recompute the margin whenever the value differs.
			PageSize = layout.PageSize;
			PageHeight = layout.PageHeight;
			PageWidth = layout.PageWidth;
		}

		/// <summary>
		/// Yields top-level controls first, then the children of left-align panels, then table
		/// header input controls. Footer input controls follow only when the footer row exists and
		/// IsShowFooter is true, and item-row input controls come last. Panel children are expanded
		/// one level only, and cells without an input control are skipped.
		/// </summary>
		public IEnumerable<LayoutControlViewModel> GetControlsAllWithRecursive()
		{
			foreach (var item in Controls)
			{
				yield return item;
			}

			var leftAlignLayouts = Controls.OfType<LeftAlignPanelViewModel>();
			var leftAlignControls = leftAlignLayouts.SelectMany(l => l.Controls, (l, c) => c);
			foreach (var item in leftAlignControls)
			{
				yield return item;
			}

			// The queries run lazily, so each later section enumerates Controls again when it is
			// reached.
			var tables = Controls.OfType<TableViewModel>();

			// ヘッダーの各コントロール
			var headerControls = tables
				.Where(t => t.TableHeaderRow != null)
				.SelectMany(t => t.TableHeaderRow.TableCells, (t, c) => new { t, c })
				.Where(a => a.c.InputControl != null)
				.Select(a => a.c.InputControl as LayoutControlViewModel);
			foreach (var item in headerControls)
			{
				yield return item;
			}

			// フッターの各コントロール
			var footerControls = tables
				.Where(t => t.TableFooterRow != null && t.TableLayout.IsShowFooter)
				.SelectMany(t => t.TableFooterRow.TableCells, (t, c) => new { t, c })
				.Where(a => a.c.InputControl != null)
				.Select(a => a.c.InputControl as LayoutControlViewModel);
			foreach (var item in footerControls)
			{
				yield return item;
			}

			// 明細の各コントロール
			var itemControls = tables
				.Where(t => t.TableItemRowLayout != null)
				.SelectMany(t => t.TableItemRowLayout.TableCells, (t, c) => new { t, c })
				.Where(a => a.c.InputControl != null)
				.Select(a => a.c.InputControl as LayoutControlViewModel);
			foreach (var item in itemControls)
			{
				yield return item;
			}
		}

		/// <summary>
		/// ページのテーブルを更新する (表示するページが替わったとき、明細をこのページの分に数え直す)
		/// </summary>
		public virtual void UpdateTables()
		{
			// PageIndex is assigned before UpdateFormItems so that the table recounts its detail
			// items for this page.
			foreach (TableViewModel table in Controls.OfType<TableViewModel>())
			{
				table.PageIndex = PageIndex;
				table.UpdateFormItems();
			}
		}

		/// <summary>
		/// 親プロパティの参照変更時の通知イベント
		/// </summary>
		protected override void OnParentContentChanged()
		{
			base.OnParentContentChanged();
		}

		/// <summary>
		/// 子コントロールの読み込み
		/// </summary>
		/// <param name="controls"></param>
		protected void LoadControls(ObservableCollection<LayoutControlBase> controls)
		{
			// A null argument leaves the current controls untouched. Otherwise Clear and each Add
			// raise CollectionChanged, and so trigger RecalcMargin each time.
			if (controls == null) return;

			Controls.Clear();

			foreach (var control in controls)
			{
				var controlViewModel = ILayoutControlHelper.ToViewModel(control);

				InitializeChild(controlViewModel);

				// While editing data, a table gets only its position and size here;
				// DelayLoadTables assigns its full model later. Every other control, and tables
				// outside data edit, get their model at once.
				var tableControlViewModel = controlViewModel as TableViewModel;
				if (tableControlViewModel != null && IsInDataEdit)
				{
					tableControlViewModel.IsDelayLoaded = false;
					tableControlViewModel.LoadOnlyPositionAndSize(control as TablePanel);
				}
				else
				{
					controlViewModel.Model = control;
				}

				Controls.Add(controlViewModel);
			}

			// Recomputes the margin once more after every control has been added.
			RecalcMargin();
		}

		/// <summary>
		/// データ編集中の場合はtrue
		/// </summary>
		protected bool IsInDataEdit
		{
			get { return ParentContent is FormEditFormViewModel; }
		}

		/// <summary>
		/// データ編集でのTableの表示高速化対応
		/// </summary>
		/// <param name="controls"></param>
		protected void DelayLoadTables(ObservableCollection<LayoutControlBase> controls)
		{
			if (Controls == null || controls == null) return;

			// Pairs the n-th TableViewModel in Controls with the n-th TablePanel in the argument
			// by position, so both must keep the table order LoadControls produced. The loop stops
			// once Current yields no further table view model.
			var enumerator = Controls.OfType<TableViewModel>().GetEnumerator();
			foreach (var control in controls.OfType<TablePanel>())
			{
				enumerator.MoveNext();
				var tableViewModel = enumerator.Current;
				if (tableViewModel == null) break;

				tableViewModel.Model = control;
			}
		}

		/// <summary>
		/// ページ高さ,幅からの描画マージンの再計算
		/// </summary>
		public void RecalcMargin()
		{
			// While suspended, ControlMargin is left unchanged.
			if (_isSuspendingRecalcMargin) return;

			double MinXCoodinateOffset = _defaultControlMargin.Left;
			double MaxXCoodinateOffset = _defaultControlMargin.Right;
			double MinYCoodinateOffset = _defaultControlMargin.Top;
			double MaxYCoodinateOffset = _defaultControlMargin.Bottom;

			// Each side takes the largest of its default and how far any control reaches past that
			// page edge plus the default. With PageWidth 210, a control at X=-20 and Width 50
			// gives Left = max(150, 20+150) = 170, and Right = max(150, -30) = 150. A control at
			// X=200 and Width 40 gives Right = 200+40-210+150 = 180.
			foreach (var control in Controls.OfType<FormItemViewModel>())
			{
				MinXCoodinateOffset = Math.Max(MinXCoodinateOffset, control.X * -1 + _defaultControlMargin.Left);
				MinYCoodinateOffset = Math.Max(MinYCoodinateOffset, control.Y * -1 + _defaultControlMargin.Top);
				MaxXCoodinateOffset = Math.Max(MaxXCoodinateOffset, control.X + control.Width - PageWidth + _defaultControlMargin.Right);
				MaxYCoodinateOffset = Math.Max(MaxYCoodinateOffset, control.Y + control.Height - PageHeight + _defaultControlMargin.Bottom);
			}

			ControlMargin = new Thickness(MinXCoodinateOffset, MinYCoodinateOffset, MaxXCoodinateOffset, MaxYCoodinateOffset);
		}
		  
		/// <summary>
		/// ページ高さ変更時のイベントハンドラ
		/// </summary>
		protected virtual void OnPageHeightChanged()
		{
			// The canvas height is always the page height less CANVAS_MARGIN.
			CanvasHeight = PageHeight - CANVAS_MARGIN;
		}

		/// <summary>
		/// ページ幅変更時のイベントハンドラ
		/// </summary>
		protected virtual void OnPageWidthChanged()
		{
			CanvasWidth = PageWidth - CANVAS_MARGIN;
		}

		/// <summary>
		/// 描画要素が追加,削除された際のイベントハンドラ
		/// </summary>
		private void Controls_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RecalcMargin();
		}

		/// <summary>
		/// Undo実行時に呼ばれる完了後の処理
		/// </summary>
		protected void OnUndoExecuted()
		{
			// Tables are relaid out after the undo and before subscribers hear of it, so handlers
			// see the updated layout.
			foreach (var table in Controls.OfType<TableViewModel>())
			{
				table.UpdateLayout();
			}

			// Returns early when nothing is subscribed.
			if (UndoExecuted == null) return;

			UndoExecuted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Redo実行時に呼ばれる完了後の処理
		/// </summary>
		protected void OnRedoExecuted()
		{
			// Same order as OnUndoExecuted: the tables relayout first, then RedoExecuted is
			// raised.
			foreach (var table in Controls.OfType<TableViewModel>())
			{
				table.UpdateLayout();
			}

			if (RedoExecuted == null) return;

			RedoExecuted(this, EventArgs.Empty);
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		protected override void OnDispose()
		{
			// Setting CommandManager to null disables the undo and redo commands and turns the
			// record commands into no-ops. Clearing Controls after disposing each control raises
			// CollectionChanged, which recalculates the margin over an empty collection.
			base.OnDispose();
			CommandManager = null;
			PrintRoot = null;

			if (Controls != null)
			{
				foreach (var control in Controls)
				{
					control.Dispose();
				}
				Controls.Clear();
			}

			// Dropping the handlers releases the subscribers this page was holding.
			UndoExecuted = null;
			RedoExecuted = null;
		}
	}
}
