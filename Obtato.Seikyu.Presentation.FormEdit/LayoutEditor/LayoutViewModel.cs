/*
 * Edits a form layout and saves it as a template. When a model is assigned, OnModelChanged gives
 * the layout a fresh ID and OnLayoutChanged builds page view models, theme brushes and a new
 * property popup. Commands handle toolbox drops, deletion, z-order and moving between the first
 * page and the rest page, always acting on CurrentPage and SelectedControls. Saving asks for a
 * name, which may choose an existing template to overwrite, renders a PNG thumbnail of page 0,
 * copies editor state into Layout and writes it through the DAOs before handing control back to
 * Founder. LayoutPropertyPopup must exist before SelectedControls changes, because every selection
 * change is forwarded to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Dialog;
using Obtato.Seikyu.Model;
using System.IO;
using System.Windows.Media.Imaging;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.Properties;
using System.Windows;
using System.ComponentModel;
using Unity;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// View model for the layout editor screen. It relies on inherited members such as Model,
    /// Layout, Pages, CurrentPage, PageCount, IsLoading and Founder, and keeps the selection, grid
    /// options and theme brushes in step with the property popup and the registry.
    /// </summary>
    public class LayoutViewModel : MainContentViewModel
    {
        #region Const

        /// <summary>
        /// 印刷プレビューに使用するサイズ
        /// </summary>
        private const int IMAGE_WIDTH = 150;
        private const int IMAGE_HEIGHT = 120;

        /// <summary>
        /// At 96 DPI one bitmap pixel equals one WPF device-independent unit, so the Viewbox
        /// arranged at the pixel size fills the RenderTargetBitmap exactly.
        /// </summary>
        private const int Dpi = 96;
        /// <summary>
        /// Multiplies both thumbnail sides. For example, a 150x112 preview size becomes a 600x448
        /// bitmap.
        /// </summary>
        private const int FACTOR = 4;

        #endregion

        #region Field

        #region Save layout
        
        /// <summary>
        /// When this is non-null, InputLayoutName returns it, together with _oldInfo and
        /// _oldLayout, instead of prompting. Close sets it before calling SaveLayout(null) and
        /// clears it afterwards, so the name dialog is not shown twice.
        /// </summary>
        private string _enteredLayoutName;
        /// <summary>
        /// Template info that Close's name prompt chose to overwrite. It is handed back through
        /// InputLayoutName while _enteredLayoutName is set.
        /// </summary>
        private LayoutTemplateInfo _oldInfo;
        /// <summary>
        /// Stored template that Close's name prompt chose to overwrite. It is null when the layout
        /// is saved as a new record.
        /// </summary>
        private LayoutBase _oldLayout;

        /// <summary>
        /// Set to true by SaveLayout once the layout has been written and the editor is left.
        /// </summary>
        private bool _isLayoutSaved;

        /// <summary>
        /// ID the model carried before OnModelChanged replaced it with a new Guid. InputLayoutName
        /// uses it to recognise the original template record when the user keeps the same name.
        /// </summary>
        private Guid _oldLayoutId;

        #endregion
        #region IsVisible
        private bool _isVisible;
        /// <summary>
        /// The change args are static and built once in the static constructor, so every
        /// notification reuses the same instance.
        /// </summary>
        static PropertyChangedEventArgs _isVisibleChangeArgs;
        #endregion
        #region LayoutPropertyPopup
        private LayoutPropertyPopupViewModel _layoutPropertyPopup;
        static PropertyChangedEventArgs _layoutPropertyPopupChangeArgs;
        #endregion        
        #region IsShowGridLine
        private bool _isShowGridLine;
        static PropertyChangedEventArgs _isShowGridLineChangeArgs;
        #endregion
        #region IsSnapToGrid
        private bool _isSnapToGrid;
        static PropertyChangedEventArgs _isSnapToGridChangeArgs;
        #endregion    
        #region SelectedControls
        /// <summary>
        /// Stays null until the first assignment. Several Can/Execute handlers test for null before
        /// reading it.
        /// </summary>
        private IEnumerable<ISelectable> _selectedControls;
        static PropertyChangedEventArgs _selectedControlsChangeArgs;
        #endregion
        #region IsUseRestPage
        private bool _isUseRestPage;
        static PropertyChangedEventArgs _isUseRestPageChangeArgs;
        #endregion        
        #region IsSingularControlSelection
        /// <summary>
        /// IsSingularControlSelection has no backing field. Its change event is raised from the
        /// SelectedControls setter because its value is computed from the selection.
        /// </summary>
        static PropertyChangedEventArgs _isSingularControlSelectionChangeArgs;
        #endregion
        #region LineTheme
        private Brush _lineTheme;
        static PropertyChangedEventArgs _lineThemeChangeArgs;
        #endregion
        #region BackgroundTheme
        private Brush _backgroundTheme;
        static PropertyChangedEventArgs _backgroundThemeChangeArgs;
        #endregion
        #region FontTheme
        private Brush _fontTheme;
        static PropertyChangedEventArgs _fontThemeChangeArgs;
        #endregion
        #region IsSupplyForm
        private bool _isSupplyForm;
        static PropertyChangedEventArgs _isSupplyFormChangeArgs;
        #endregion
        #region ShowDragAndDropMessage
        private bool _showDragAndDropMessage;
        static PropertyChangedEventArgs _showDragAndDropMessageArgs;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Builds each cached PropertyChangedEventArgs from a property expression, once per type
        /// rather than per instance.
        /// </summary>
        static LayoutViewModel()
        {
            _isVisibleChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.IsVisible);
            _layoutPropertyPopupChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.LayoutPropertyPopup);
            _isShowGridLineChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.IsShowGridLine);
            _isSnapToGridChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.IsSnapToGrid);
            _selectedControlsChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.SelectedControls);
            _isUseRestPageChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseRestPage);
            _isSingularControlSelectionChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.IsSingularControlSelection);
            _lineThemeChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.LineTheme);
            _backgroundThemeChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.BackgroundTheme);
            _fontThemeChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.FontTheme);
            _isSupplyFormChangeArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.IsSupplyForm);
            _showDragAndDropMessageArgs = ObservableHelper.CreateArgs<LayoutViewModel>(x => x.ShowDragAndDropMessage);
        }

        /// <summary>
        /// Only the commands are set up here. Pages, themes and the property popup are created
        /// later in OnLayoutChanged, once a model is assigned.
        /// </summary>
        public LayoutViewModel()
        {
            #region InitializeCommandFunction

            InitializeCommandFunction();

            #endregion
        }

        #endregion

        #region Command

        #region InitializeCommandFunction

        /// <summary>
        /// Each command wraps a handler whose parameter type is the second generic argument. Where
        /// a Can... method is given first, it supplies CanExecute.
        /// </summary>
        private void InitializeCommandFunction()
        {
            SaveLayoutCommand = new SimpleCommand<object, object>(SaveLayout);
            CancelLayoutCommand = new SimpleCommand<object, object>(CancelLayout);
            ShowLayoutPropertyCommand = new SimpleCommand<object, object>(ShowLayoutProperty);
            ShowLayoutPropertyByDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(ShowLayoutPropertyByDoubleClick);
            ToolDragLeaveCommand = new SimpleCommand<object, EventToCommandArgs>(ToolDragLeave);
            ToolDragOverCommand = new SimpleCommand<object, EventToCommandArgs>(ToolDragOver);
            ToolDroppedCommand = new SimpleCommand<object, EventToCommandArgs>(ToolDropped);
            DeleteCommand = new SimpleCommand<object, FormItemViewModel>(CanDelete, Delete);
            BringToFrontCommand = new SimpleCommand<object, FormItemViewModel>(CanBringToFront, BringToFront);
            SendToBackCommand = new SimpleCommand<object, FormItemViewModel>(CanSendToBack, SendToBack);
            MoveNextPageCommand = new SimpleCommand<object, PageViewModel>(CanMoveNextPage, MoveNextPage);
            MovePreviousPageCommand = new SimpleCommand<object, PageViewModel>(CanMovePreviousPage, MovePreviousPage);
        }

        #endregion

        #region SaveLayoutCommand

        /// <summary>
        /// レイアウトを保存するコマンド
        /// </summary>
        public ICommand SaveLayoutCommand { get; private set; }

        /// <summary>
        /// Runs these steps in order: rest-page check, name prompt, footer trimming, thumbnail,
        /// copying state into Layout, database write, closing the popup, and notifying Founder. A
        /// cancelled name, a failed write or a DataAccessException returns before _isLayoutSaved is
        /// set, which Close relies on.
        /// </summary>
        private void SaveLayout(object obj)
        {
            // When the rest page is in use, the second page (index 1) must contain at least one
            // table. Otherwise an error dialog is shown and nothing is saved.
            if (this.IsUseRestPage && !this.Pages[1].Controls.OfType<TableViewModel>().Any())
            {
                var service = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                service.Show(Resources.Message004_M026, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                //ログのみ
                Logger.Info("レイアウトの保存");

                LayoutTemplateInfo oldInfo = null;
                LayoutBase oldLayout = null;
                // oldInfo and oldLayout come back non-null only when the user confirmed
                // overwriting an existing template. In that case oldLayout is passed to
                // UpdateLayout so the save overwrites that template instead of creating a new
                // record.
                var name = this.InputLayoutName(ref oldInfo, ref oldLayout);
                //レイアウト名が入力されていない場合は中止する
                if (name == null)
                {
                    return;
                }

                #region 必要ないEndCondition行を削除する

                //作り直し時に追加したEndCondition行などを全て削除する
                foreach (var table in GetChildControls().OfType<TableViewModel>())
                {
                    // Walking from the last row, trailing rows whose ItemFooterType is None are
                    // removed until the first other row is reached. Example: rows [Total, None,
                    // None] lose both None rows, while [None, Total] loses nothing.
                    foreach (var footerRow in table.TableItemFooterRows.Reverse())//直接変更しないように、Reverseしたものをforeachで回して削除する
                    {
                        if (footerRow.ItemFooterType != ItemFooterType.None)
                        {
                            //連続したEndConditionが無くなる場合は終了
                            break;
                        }
                        table.TableItemFooterRows.Remove(footerRow);
                    }
                }

                #endregion

                // If rendering or the insert throws, the empty catch below leaves this null, and
                // the layout is then saved with a null ImageID.
                Model.Image image = null;
                #region キャプチャして保存

                try
                {
                    // Save leaves the stream positioned at its end, so Position is reset to 0
                    // before reading. Disposing the BinaryReader also closes ms1.
                    var ms1 = new MemoryStream();
                    var encoder = this.CreateBitmap();
                    encoder.Save(ms1);
                    ms1.Position = 0;
                    using (var br = new BinaryReader(ms1))
                    {
                        var lastImage = br.ReadBytes((int)ms1.Length);

                        var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                        var imageDao = daoManager.GetDao<IImageDao>();
                        // The thumbnail is stored as its own image record with a new ID, an empty
                        // name and Visible false. Its ID is what gets written into the layout.
                        image = new Model.Image()
                                {
                                    ID = Guid.NewGuid(),
                                    ImageData = lastImage,
                                    Name = "",
                                    UseType = ImageUseType.Thumbnail,
                                    Visible = false,
                                };
                        imageDao.Create(image);
                    }
                }
                catch
                {
                }

                #endregion

                // Copies page state, name and image ID into Layout. This must run before
                // UpdateLayout, which writes that same Layout object.
                SaveLayout(name, image != null ? image.ID : (Guid?)null);
                // UpdateLayout returns false only after a DataWriteException. The editor then
                // stays open and the popup is not closed.
                if (!this.UpdateLayout(oldLayout, Layout))
                {
                    return;
                }
            }
            catch (DataAccessException)
            {
                // A data-access failure anywhere in the save also leaves the editor open, with
                // _isLayoutSaved unchanged.
                return;
            }

            if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
            {
                this.LayoutPropertyPopup.RaiseCloseRequest();
            }

            //保存が成功したら帳票タブへ戻る（この辺もParentViewからでないと戻れない）
            _isLayoutSaved = true;
            // _isLayoutSaved is set before Founder takes over, so Close can read the result after
            // SaveLayout returns.
            this.Founder.AfterTheLayoutIsSavedCommand.Execute(Layout);
        }

        #endregion

        #region CancelLayoutCommand

        /// <summary>
        /// レイアウト編集をキャンセルするコマンド
        /// </summary>
        public ICommand CancelLayoutCommand { get; private set; }

        /// <summary>
        /// Asks for confirmation first. Only an explicit No keeps the editor open; any other answer
        /// closes the popup and hands back to Founder without saving.
        /// </summary>
        private void CancelLayout(object obj)
        {
            var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            var result = dialog.Show(
                string.Format(Resources.Message004_M015, "レイアウト編集"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                return;
            }

            if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
            {
                this.LayoutPropertyPopup.RaiseCloseRequest();
            }

            //キャンセルが成功したら帳票タブへ戻る（この辺もParentViewからでないと戻れない）
            this.Founder.AfterTheLayoutIsCanceledCommand.Execute(null);
        }

        #endregion

        #region ShowLayoutPropertyCommand

        /// <summary>
        /// プロパティを表示するコマンド
        /// </summary>
        public ICommand ShowLayoutPropertyCommand { get; private set; }

        #endregion

        #region ShowLayoutPropertyByDoubleClickCommand

        /// <summary>
        /// プロパティを表示するコマンド
        /// </summary>
        public ICommand ShowLayoutPropertyByDoubleClickCommand { get; private set; }

        /// <summary>
        /// Only left-button double-clicks open the property popup. Double-clicks that originate on
        /// scroll-bar chrome are ignored, so scrolling does not open properties.
        /// </summary>
        private void ShowLayoutPropertyByDoubleClick(EventToCommandArgs args)
        {
            var mouse = args.EventArgs as System.Windows.Input.MouseButtonEventArgs;
            if (mouse == null)
            {
                return;
            }

            if (mouse.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }
            if (mouse.OriginalSource is Microsoft.Windows.Themes.ScrollChrome)
            {
                return;
            }
            this.ShowLayoutProperty(null);
        }

        /// <summary>
        /// The argument is ignored; the popup always shows the editor's current selection.
        /// </summary>
        private void ShowLayoutProperty(object selectedObject)
        {
            #region プロパティまで消えるので一度消す

            // The popup first receives an empty list, and OnSelectedControlsChanged then assigns
            // the current selection again, so it gets two separate assignments even when the
            // selection itself did not change.
            this.LayoutPropertyPopup.SelectedControls = new List<ISelectable>();
            this.OnSelectedControlsChanged();

            #endregion

            // A closed popup is opened through the dialog service; an open one is only asked to
            // activate, so at most one popup instance is shown.
            if (!this.LayoutPropertyPopup.IsLayoutPropertyOpened)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.ShowLayoutPropertyPopup(this.LayoutPropertyPopup);
            }
            else
            {
                this.LayoutPropertyPopup.RaiseActivateRequest();
            }
        }

        #endregion

        #region ToolDragLeaveCommand

        /// <summary>
        /// ToolがCanvas上から離れました。
        /// </summary>
        public ICommand ToolDragLeaveCommand { get; private set; }

        private void ToolDragLeave(EventToCommandArgs args)
        {
            // Hides the drop hint shown while a tool is dragged over the canvas. ToolDropped
            // clears it as well.
            this.ShowDragAndDropMessage = false;
        }

        #endregion

        #region ToolDragOverCommand

        /// <summary>
        /// ToolをCanvas上でドラッグオーバーしました。
        /// </summary>
        public ICommand ToolDragOverCommand { get; private set; }

        private void ToolDragOver(EventToCommandArgs args)
        {
            this.ShowDragAndDropMessage = true;
        }

        #endregion

        #region ToolDroppedCommand

        /// <summary>
        /// ToolをCanvas上でドロップしました。
        /// </summary>
        public ICommand ToolDroppedCommand { get; private set; }

        /// <summary>
        /// Adds a dropped toolbox item to the current page. Null args or null event args are
        /// ignored.
        /// </summary>
        private void ToolDropped(EventToCommandArgs args)
        {
            if(args == null)
            {
                return;
            }

            if(args.EventArgs == null)
            {
                return;
            }

            var dropped = args.EventArgs as LayoutCanvasToolDroppedEventArgs;

            this.InitializeChild(dropped.ViewModel);

            // The additions below are bracketed by the page's Begin/End record commands, so they
            // are recorded together as one change on CurrentPage.
            this.CurrentPage.BeginRecordChangesCommand.Execute(null);
            // Parent and ParentContent are set before the control joins the page's Controls
            // collection.
            dropped.ViewModel.Parent = this.CurrentPage;
            dropped.ViewModel.ParentContent = this.CurrentPage.ParentContent;
            this.CurrentPage.Controls.Add(dropped.ViewModel);

            // A dropped table is synchronised with the page's other tables and becomes the only
            // selected control. Other dropped items leave the selection unchanged.
            if (dropped.ViewModel is TableViewModel)
            {
                var table = dropped.ViewModel as TableViewModel;
                table.SyncToOtherTableInTheSamePage();
                this.SelectedControls = new List<ISelectable>
                {
                    table
                };
            }

            this.CurrentPage.EndRecordChangesCommand.Execute(null);

            this.ShowDragAndDropMessage = false;
        }
        #endregion

        #region DeleteCommand

        /// <summary>
        /// 選択中のコントロールを削除するコマンド
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// With a FormItemViewModel argument, only that control is checked; otherwise the
        /// FormItemViewModels in the selection are. The result is false when there is nothing to
        /// delete or any candidate is a supply-form control. Example: a selection of a text box and
        /// a supply-form table gives false.
        /// </summary>
        private bool CanDelete(object arg)
        {
            if (arg == null && this.SelectedControls == null)
            {
                return false;
            }
            var controls = new List<FormItemViewModel>();
            if (arg is FormItemViewModel)
            {
                controls.Add(arg as FormItemViewModel);
            }
            else
            {
                if (this.SelectedControls != null)
                {
                    controls.AddRange(this.SelectedControls.OfType<FormItemViewModel>());
                }
            }
            if (controls.Count == 0)
            {
                return false;
            }
            foreach (var control in controls)
            {
                if (control.IsSupplyForm)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// A null control means "delete the selection". Supply-form controls are skipped, and each
        /// remaining control is removed through its own container.
        /// </summary>
        private void Delete(FormItemViewModel control)
        {
            this.CurrentPage.BeginRecordChangesCommand.Execute(null);
            var childs = new List<LayoutControlViewModel>();
            if (control != null)
            {
                childs.Add(control);
            }
            else
            {
                if (this.SelectedControls != null)
                {
                    childs.AddRange(this.SelectedControls.OfType<LayoutControlViewModel>());
                }
            }
            foreach (var cont in childs)
            {
                if (cont.IsSupplyForm)
                {
                    continue;
                }
                this.RemoveFromContainer(cont);
            }
            // Deleted controls are dropped from the selection, while skipped supply-form ones
            // stay. Where is deferred, so the new selection is a query over the previous selection
            // and childs that is evaluated each time it is enumerated.
            this.SelectedControls = this.SelectedControls.Where(c => !childs.Contains(c as LayoutControlViewModel) || ((c as LayoutControlViewModel) != null && (c as LayoutControlViewModel).IsSupplyForm));

            this.CurrentPage.EndRecordChangesCommand.Execute(null);
        }

        #region RemoveFromContainer

        /// <summary>
        /// 親から削除します
        /// </summary>
        private void RemoveFromContainer(LayoutControlViewModel vm)
        {
            // Controls inside a LeftAlignPanel or a table are removed through that container's
            // delete command, so the container updates its own children. Only controls placed
            // directly on the page are removed from CurrentPage.Controls here.
            var ownerLeftAlignPanel = vm.Parent as LeftAlignPanelViewModel;
            if (ownerLeftAlignPanel != null)
            {
                ownerLeftAlignPanel.DeleteCommand.Execute(vm);
                return;
            }

            var ownerTable = vm.Parent as TableViewModel;
            if (ownerTable != null)
            {
                // The table's delete command takes an array of IInputtable, so the control is
                // wrapped in a one-element array.
                ownerTable.DeleteControlCommand.Execute(new[] { vm as IInputtable });
                return;
            }

            this.CurrentPage.Controls.Remove(vm);
        }

        #endregion

        #endregion

        #region BringToFrontCommand

        /// <summary>
        /// 最前面へ移動するコマンド
        /// </summary>
        public ICommand BringToFrontCommand { get; private set; }

        /// <summary>
        /// Raises the target controls above every other FormItemViewModel on the page, preserving
        /// their relative order. Example: other controls with Z 1 and 5 and selected controls with
        /// Z 3 and 2 become 6 (the former 2) and 7 (the former 3). With no other controls,
        /// numbering starts at 1.
        /// </summary>
        private void BringToFront(FormItemViewModel control)
        {
            this.CurrentPage.BeginRecordChangesCommand.Execute(null);
            var controls = new List<FormItemViewModel>();
            IEnumerable<FormItemViewModel> others = null;
            if (control != null)
            {
                controls.Add(control);
                others = this.CurrentPage.Controls.OfType<FormItemViewModel>().Where(x => x != control);
            }
            else if (this.SelectedControls != null)
            {
                controls.AddRange(this.SelectedControls.OfType<FormItemViewModel>());
                others = this.CurrentPage.Controls.OfType<FormItemViewModel>().Where(x => !this.SelectedControls.Contains(x));
            }

            var topZ = 0;
            if (others != null && others.Any())
            {
                topZ = others.Max(x => x.Z);
            }

            // Ordering by current Z before renumbering keeps the stacking order among the moved
            // controls.
            foreach (var item in controls.OrderBy(x => x.Z))
            {
                if (item == null)
                {
                    continue;
                }
                item.Z = ++topZ;
            }
            this.CurrentPage.EndRecordChangesCommand.Execute(null);
        }

        /// <summary>
        /// Rejects an empty target set, and rejects a selection that contains anything other than
        /// FormItemViewModels. Supply-form controls and children of a LeftAlignPanel cannot be
        /// reordered. Example: a selection of three items with one non-FormItem gives false.
        /// </summary>
        private bool CanBringToFront(object arg)
        {
            var control = arg as FormItemViewModel;
            var controls = new List<FormItemViewModel>();
            if (control != null)
            {
                controls.Add(control);
            }
            else if (this.SelectedControls != null)
            {
                controls.AddRange(this.SelectedControls.OfType<FormItemViewModel>());
            }

            if (controls.Count == 0)
            {
                return false;
            }

            if (arg == null && this.SelectedControls != null && controls.Count != this.SelectedControls.Count())
            {
                return false;
            }

            return controls.All(t => !t.IsSupplyForm && !(t.Parent is LeftAlignPanelViewModel));
        }
        #endregion

        #region SendToBackCommand

        /// <summary>
        /// 最背面へ移動するコマンド
        /// </summary>
        public ICommand SendToBackCommand { get; private set; }

        private bool CanSendToBack(object arg)
        {
            // Sending to back has the same preconditions as bringing to front.
            return CanBringToFront(arg);
        }

        /// <summary>
        /// Moves the targets below every other non-supply-form control, keeping their relative
        /// order. Example: others at Z 4 and 9 and targets at 6 and 8 give 8→3 and 6→2, leaving
        /// topZ at 2. With no other controls, numbering starts at -1.
        /// </summary>
        private void SendToBack(FormItemViewModel control)
        {
            this.CurrentPage.BeginRecordChangesCommand.Execute(null);
            var controls = new List<FormItemViewModel>();
            IEnumerable<FormItemViewModel> others = null;
            if (control != null)
            {
                controls.Add(control);
                others = this.CurrentPage.Controls.OfType<FormItemViewModel>().Where(x => !x.IsSupplyForm && x != control);
            }
            else if (this.SelectedControls != null)
            {
                controls.AddRange(this.SelectedControls.OfType<FormItemViewModel>());
                others = this.CurrentPage.Controls.OfType<FormItemViewModel>().Where(x => !x.IsSupplyForm && !this.SelectedControls.Contains(x));
            }

            var topZ = 0;
            if (others != null && others.Any())
            {
                topZ = others.Min(x => x.Z);
            }

            foreach (var item in controls.OrderByDescending(x => x.Z))
            {
                if (item == null)
                {
                    continue;
                }
                item.Z = --topZ;
            }

            {
                // Supply-form controls are pushed further back when needed. Example: if their
                // highest Z is 5 and topZ is 2, diff is 5-2+10=13, so every supply-form Z drops by
                // 13 and 5 becomes -8, below the moved controls.
                var supplyControls = this.CurrentPage.Controls.OfType<FormItemViewModel>().Where(x => x.IsSupplyForm);
                if (supplyControls.Any())
                {
                    var currantmax = supplyControls.Max(vm => vm.Z);

                    if (topZ <= currantmax)
                    {
                        var diff = currantmax - topZ + 10;
                        foreach (var item in supplyControls)
                        {
                            item.Z = item.Z - diff;
                        }
                    }
                }
            }

            this.CurrentPage.EndRecordChangesCommand.Execute(null);
        }
        #endregion

        #region MoveNextPageCommand

        public ICommand MoveNextPageCommand { get; private set; }

        /// <summary>
        /// Moving forward is possible only with the rest page enabled and while the first page
        /// (PageIndex 0) is shown.
        /// </summary>
        private bool CanMoveNextPage(object obj)
        {
            return this.IsUseRestPage && this.CurrentPage.PageIndex == 0;
        }

        private void MoveNextPage(object obj)
        {
            // The leaving page's CommandManager is cleared, and the selection is emptied so that
            // commands do not act on controls of the other page.
            this.CurrentPage.CommandManager.Clear();
            this.CurrentPage = this.Pages[1];
            this.SelectedControls = new List<ISelectable>();
        }
        #endregion

        #region MovePreviousPageCommand

        public ICommand MovePreviousPageCommand { get; private set; }

        private bool CanMovePreviousPage(object obj)
        {
            // Moving back is possible only with the rest page enabled and while the rest page
            // (PageIndex 1) is shown.
            return this.IsUseRestPage && this.CurrentPage.PageIndex == 1;
        }

        private void MovePreviousPage(object obj)
        {
            this.CurrentPage.CommandManager.Clear();
            this.CurrentPage = this.Pages[0];
            this.SelectedControls = new List<ISelectable>();
        }
        #endregion

        #endregion

        #region IsVisible
        /// <summary>
        /// OnIsVisibleChanged runs before the notification, so hiding the editor closes the
        /// property popup.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    this.OnIsVisibleChanged();
                    NotifyPropertyChanged(_isVisibleChangeArgs);
                }
            }
        }
        #endregion
        #region LayoutPropertyPopup
        /// <summary>
        /// ボックスのプロパティのポップアップモデル
        /// </summary>
        public LayoutPropertyPopupViewModel LayoutPropertyPopup
        {
            get { return _layoutPropertyPopup; }
            set
            {
                if (_layoutPropertyPopup != value)
                {
                    _layoutPropertyPopup = value;
                    NotifyPropertyChanged(_layoutPropertyPopupChangeArgs);
                }
            }
        }
        #endregion
        #region IsShowGridLine
        /// <summary>
        /// グリッドの枠線を表示するかどうか
        /// </summary>
        public bool IsShowGridLine
        {
            get { return _isShowGridLine; }
            set
            {
                // There is no equality check here, so every assignment, including the one in
                // Initialize, writes the value back to the registry.
                _isShowGridLine = value;
                this.OnIsShowGridLineChanged();
                NotifyPropertyChanged(_isShowGridLineChangeArgs);
            }
        }

        #endregion
        #region IsSnapToGrid
        /// <summary>
        /// グリッドに合わせる
        /// </summary>
        public bool IsSnapToGrid
        {
            get { return _isSnapToGrid; }
            set
            {
                // As with IsShowGridLine, every assignment is persisted to the registry, even when
                // the value is unchanged.
                _isSnapToGrid = value;
                this.OnIsSnapToGridChanged();
                NotifyPropertyChanged(_isSnapToGridChangeArgs);
            }
        }
        #endregion
        #region SelectedControls
        /// <summary>
        /// 選択中のコントロール
        /// </summary>
        public IEnumerable<ISelectable> SelectedControls
        {
            get { return _selectedControls; }
            set
            {
                if (_selectedControls != value)
                {
                    // The new selection is forwarded to the popup first. Both change events
                    // follow, because IsSingularControlSelection is computed from this value.
                    _selectedControls = value;
                    this.OnSelectedControlsChanged();
                    NotifyPropertyChanged(_selectedControlsChangeArgs);
                    NotifyPropertyChanged(_isSingularControlSelectionChangeArgs);
                }
            }
        }
        #endregion

        #region IsUseRestPage
        /// <summary>
        /// 帳票編集で残りページを使用するかどうか
        /// </summary>
        public bool IsUseRestPage
        {
            get { return _isUseRestPage; }
            set
            {
                if (_isUseRestPage != value)
                {
                    _isUseRestPage = value;
                    this.OnIsUseRestPageChanged();
                    NotifyPropertyChanged(_isUseRestPageChangeArgs);
                }
            }
        }
        #endregion

        #region IsSingularControlSelection
        /// <summary>
        /// 単一コントロールが選択中のとき true
        /// </summary>
        public bool IsSingularControlSelection
        {
            get
            {
                // Enumerates the selection and is true only for exactly one item. Zero or several
                // items give false.
                return this.SelectedControls.Count() == 1;
            }
        }
        #endregion

        #region LineTheme
        /// <summary>
        /// レイアウトの線のテーマカラー
        /// </summary>
        public Brush LineTheme
        {
            get { return _lineTheme; }
            set
            {
                // Brushes are compared by reference, so a new brush of the same colour still
                // counts as a change and is pushed to the controls.
                if (_lineTheme != value)
                {
                    _lineTheme = value;
                    this.OnLineThemeChanged();
                    NotifyPropertyChanged(_lineThemeChangeArgs);
                }
            }
        }
        #endregion
        #region BackgroundTheme
        /// <summary>
        /// レイアウトの背景色のテーマカラー
        /// </summary>
        public Brush BackgroundTheme
        {
            get { return _backgroundTheme; }
            set
            {
                if (_backgroundTheme != value)
                {
                    _backgroundTheme = value;
                    this.OnBackgroundThemeChanged();
                    NotifyPropertyChanged(_backgroundThemeChangeArgs);
                }
            }
        }
        #endregion
        #region FontTheme
        /// <summary>
        /// レイアウトのフォントのテーマカラー
        /// </summary>
        public Brush FontTheme
        {
            get { return _fontTheme; }
            set
            {
                if (_fontTheme != value)
                {
                    _fontTheme = value;
                    this.OnFontThemeChanged();
                    NotifyPropertyChanged(_fontThemeChangeArgs);
                }
            }
        }
        #endregion  
        #region IsSupplyForm
        /// <summary>
        /// 補助帳票のレイアウトを編集中の場合に true
        /// </summary>
        public bool IsSupplyForm
        {
            get { return _isSupplyForm; }
            set
            {
                if (_isSupplyForm != value)
                {
                    // Set in OnLayoutChanged when any control in the layout is a supply-form
                    // control. While it is true, the theme handlers leave the controls' colours
                    // untouched.
                    _isSupplyForm = value;
                    NotifyPropertyChanged(_isSupplyFormChangeArgs);
                }
            }
        }
        #endregion
        #region ShowDragAndDropMessage
        /// <summary>
        /// ドラッグ中表示用のメッセージを表示するかどうか
        /// </summary>
        public bool ShowDragAndDropMessage
        {
            get { return _showDragAndDropMessage; }
            set
            {
                if (_showDragAndDropMessage != value)
                {
                    _showDragAndDropMessage = value;
                    NotifyPropertyChanged(_showDragAndDropMessageArgs);
                }
            }
        }
        #endregion

        #region Method

        #region Initialize

        /// <summary>
        /// 外部から呼ぶ初期化です
        /// </summary>
        public virtual void Initialize()
        {
            // Called from outside after construction. It writes an operation-log entry and
            // restores the grid options from the registry.
            Logger.Info("レイアウト編集の表示");

            var opeLogSrv = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
            opeLogSrv.WriteOpeLogByName(@"レイアウト編集", 01);

            var registryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            bool isShowGridLine = true;
            bool isSnapToGrid = true;
            registryService.TryReadBool(RegistoryKey.StateShowGridLine, out isShowGridLine);
            registryService.TryReadBool(RegistoryKey.StateSnapGridLine, out isSnapToGrid);
            // These assignments go through the setters, so the values read are also written
            // straight back to the registry.
            this.IsShowGridLine = isShowGridLine;
            this.IsSnapToGrid = isSnapToGrid;
        }

        #endregion

        /// <summary>
        /// 作っているレイアウトをインスタンスを直して更新させます
        /// </summary>
        public void UpdateLayout()
        {
            // Asks every table among the child controls to rebuild its layout.
            foreach (var table in this.GetChildControls().OfType<TableViewModel>())
            {
                table.UpdateLayout();
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override bool Close()
        {
            // Yes saves through the normal save path, No discards the edit as CancelLayout does
            // but without a second confirmation, and Cancel keeps the editor open. The return
            // value tells the caller whether closing may go ahead.
            var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            var result = dialog.ShowG907("レイアウト");
            switch (result)
            {
                case MessageBoxResult.Yes:
                    LayoutTemplateInfo oldInfo = null;
                    LayoutBase oldLayout = null;
                    //名前入力へ
                    var name = this.InputLayoutName(ref oldInfo, ref oldLayout);
                    if (name != null)
                    {
                        // Stashing the chosen name and overwrite target makes the nested
                        // SaveLayout reuse them instead of prompting again.
                        _enteredLayoutName = name;
                        _oldInfo = oldInfo;
                        _oldLayout = oldLayout;
                        _isLayoutSaved = false;
                        this.SaveLayout(null);
                        _enteredLayoutName = null;
                        // False when SaveLayout stopped early, for example at the rest-page table
                        // check or on a failed write, so the close is refused.
                        return _isLayoutSaved;
                    }
                    return false;//キャンセル
                case MessageBoxResult.No:
                    if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
                    {
                        this.LayoutPropertyPopup.RaiseCloseRequest();
                    }

                    //キャンセルが成功したら帳票タブへ戻る（この辺もParentViewからでないと戻れない）
                    this.Founder.AfterTheLayoutIsCanceledCommand.Execute(null);
                    return true;
                case MessageBoxResult.Cancel:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// LayoutThisを1ページ目に登録して、2ページ目にコピーを登録する
        /// </summary>
        public void CopyToRestPage()
        {
            // Only section layouts have a rest page. Current state is first written into the model
            // with the existing name and image ID, then the first page's controls are deep-copied
            // into RestPage and the second page view model reloads from the layout.
            var section = Layout as SectionLayout;
            if (section == null)
            {
                return;
            }

            this.SaveLayout(section.LayoutName, section.ImageID);
            section.RestPage.Controls = section.FirstPage.Controls.DeepCopy();
            this.Pages[1].LoadLayout(section);
        }

        #endregion

        #region PropertyChanged method

        /// <summary>
        /// Model更新時コールするメソッド
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            var layout = Model as LayoutBase;
            if (layout == null)
            {
                return;
            }

            #region 編集本体のみのレイアウトに変換する

            // The original ID is kept in _oldLayoutId and the layout gets a new Guid, so it is
            // treated as a separate record unless InputLayoutName selects the original for
            // overwriting.
            this.Layout = layout;
            this._oldLayoutId = this.Layout.ID;
            this.Layout.ID = Guid.NewGuid();

            #endregion
        }

        /// <summary>
        /// レイアウト更新時コールするメソッド
        /// </summary>
        protected override void OnLayoutChanged()
        {
            // IsLoading is set next so the theme and rest-page handlers return early while pages
            // and brushes are rebuilt.
            base.OnLayoutChanged();

            //パフォーマンス向上のためロードが終わるまで処理を止める
            this.IsLoading = true;

            this.Pages = new System.Collections.ObjectModel.ObservableCollection<PageViewModel>();
            this.CurrentPage = this.CreatePage(this.Layout.FormType);
            this.InitializeChild(this.CurrentPage);
            // PageIndex is taken from Pages.Count before adding, giving 0 for the first page and 1
            // for the rest page. The page navigation commands compare against these values.
            this.CurrentPage.PageIndex = this.Pages.Count;
            this.CurrentPage.LoadLayout(this.Layout);
            this.Pages.Add(this.CurrentPage);

            var sectionLayout = this.Layout as SectionLayout;
            // Read before the flag is forced to true below, so this keeps the layout's saved
            // rest-page setting.
            this.IsUseRestPage = sectionLayout != null ? sectionLayout.RestPage.IsEnable : false;

            if (sectionLayout != null)
            {
                // RestPage.IsEnable is temporarily true so that the second page loads rest-page
                // content, then restored to the saved setting. A section layout therefore always
                // has two page view models, while PageCount shows 1 or 2.
                sectionLayout.RestPage.IsEnable = true;
                var page2 = this.CreatePage(this.Layout.FormType);
                this.InitializeChild(page2);
                page2.PageIndex = this.Pages.Count;
                page2.LoadLayout(this.Layout);
                this.Pages.Add(page2);
                sectionLayout.RestPage.IsEnable = IsUseRestPage;
            }
            this.PageCount = this.IsUseRestPage ? 2 : 1;

            this.LineTheme = this.Layout.LineTheme.ToBrush();

            this.BackgroundTheme = this.Layout.BackgroundTheme.ToBrush();

            this.FontTheme = this.Layout.FontTheme.ToBrush();

            this.IsSupplyForm = Layout.GetControlsAllWithRecursive().Any(c => c.IsSupplyForm);

            // The popup is recreated for every new layout and starts with an empty selection. It
            // must exist before any later selection change, since OnSelectedControlsChanged writes
            // to it.
            this.LayoutPropertyPopup = new LayoutPropertyPopupViewModel();
            this.LayoutPropertyPopup.Founder = this.Founder;
            this.LayoutPropertyPopup.ParentContent = this;
            this.LayoutPropertyPopup.SelectedControls = new List<ISelectable>();

            //パフォーマンス向上のためロードが終わるまで処理を止める
            this.IsLoading = false;
        }

        /// <summary>
        /// IsVisibleをOnしました。
        /// </summary>
        protected virtual void OnIsVisibleChanged()
        {
            //表示中ではない場合
            if (!this.IsVisible)
            {
                // Hiding the editor closes an open property popup. Showing it again does not
                // reopen it.
                if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
                {
                    //プロパティポップアップを閉じます
                    this.LayoutPropertyPopup.RaiseCloseRequest();
                }
            }
        }

        /// <summary>
        /// SelectedControlsをOnしました。
        /// </summary>
        protected virtual void OnSelectedControlsChanged()
        {
            // Every selection change is mirrored into the popup, which must already exist.
            this.LayoutPropertyPopup.SelectedControls = this.SelectedControls;
        }

        /// <summary>
        /// LineThemeをOnしました。
        /// </summary>
        protected virtual void OnLineThemeChanged()
        {
            // Does nothing while a supply-form layout is edited or while OnLayoutChanged is still
            // loading. Otherwise the new line brush is applied to every line that follows the
            // theme.
            if (this.IsSupplyForm)
            {
                return;
            }
            if (this.IsLoading)
            {
                return;
            }

            #region 罫線を変更したらアイテムの線をレイアウトの線と同じにする

            // Pass one covers controls that expose a single LineArgs.
            foreach (var item in this.GetControlsAllWithRecursive().OfType<ILineStyle>().Where(c => c.LineArgs.IsUseLineTheme))
            {
                item.LineArgs.LineBrush = this.LineTheme;
            }

            // Pass two covers the nine line settings of every box border. Lines that are null, or
            // that do not use the theme, keep their own brush.
            Action<IBoxBorder, LineArgsViewModel> applyBorder = (box, l) =>
            {
                if (box == null || box.BoxBorder == null)
                {
                    return;
                }

                if (l == null)
                {
                    return;
                }

                if (l.IsUseLineTheme)
                {
                    l.LineBrush = this.LineTheme;
                }
            };

            foreach (var item in this.GetControlsAllWithRecursive().OfType<IBoxBorder>())
            {
                applyBorder(item, item.BoxBorder.LeftLineArgs);
                applyBorder(item, item.BoxBorder.TopLineArgs);
                applyBorder(item, item.BoxBorder.RightLineArgs);
                applyBorder(item, item.BoxBorder.ButtomLineArgs);
                applyBorder(item, item.BoxBorder.TopLeftCornerLineArgs);
                applyBorder(item, item.BoxBorder.TopRightCornerLineArgs);
                applyBorder(item, item.BoxBorder.ButtomRightCornerLineArgs);
                applyBorder(item, item.BoxBorder.ButtomLeftCornerLineArgs);
                applyBorder(item, item.BoxBorder.VerticalLineArgs);
            }

            // Pass three covers the twelve line settings of table borders.
            Action<ITableBorder, LineArgsViewModel> apply = (table, l) =>
            {
                if (table == null || table.TableBorder == null)
                {
                    return;
                }

                if (l == null)
                {
                    return;
                }

                if (l.IsUseLineTheme)
                {
                    l.LineBrush = this.LineTheme;
                }
            };

            // True when one of the four interior table lines (header bottom, item horizontal,
            // footer top, vertical) follows the theme. Only then is the table asked to rebuild its
            // layout.
            Func<TableBorderArgsViewModel, bool> checkArcBorder = (b) =>
            {
                if (b == null)
                {
                    return false;
                }

                if (b.HeaderBottomLine != null && b.HeaderBottomLine.IsUseLineTheme)
                {
                    return true;
                }

                if (b.ItemHorizontalLine != null && b.ItemHorizontalLine.IsUseLineTheme)
                {
                    return true;
                }

                if (b.FooterTopLine != null && b.FooterTopLine.IsUseLineTheme)
                {
                    return true;
                }

                if (b.VerticalLine != null && b.VerticalLine.IsUseLineTheme)
                {
                    return true;
                }

                return false;
            };

            foreach (var item in this.GetControlsAllWithRecursive().OfType<ITableBorder>())
            {
                apply(item, item.TableBorder.HeaderTopLine);
                apply(item, item.TableBorder.HeaderBottomLine);
                apply(item, item.TableBorder.ItemHorizontalLine);
                apply(item, item.TableBorder.FooterTopLine);
                apply(item, item.TableBorder.FooterBottomLine);
                apply(item, item.TableBorder.LeftLine);
                apply(item, item.TableBorder.RightLine);
                apply(item, item.TableBorder.VerticalLine);
                apply(item, item.TableBorder.LeftTopArcLine);
                apply(item, item.TableBorder.RightTopArcLine);
                apply(item, item.TableBorder.LeftBottomArcLine);
                apply(item, item.TableBorder.RightBottomArcLine);

                if (item is TableViewModel)
                {
                    if (checkArcBorder(item.TableBorder))
                    {
                        (item as TableViewModel).UpdateLayout();
                    }
                }
            }

            #endregion

            #region プロパティポップアップが開いている場合は再度選択し直して、線を一度消して表示させます

            if (this.LayoutPropertyPopup != null)
            {
                if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
                {
                    var selectedControls = this.LayoutPropertyPopup.SelectedControls;
                    // Handing the popup a new list with the same items makes it read the controls'
                    // values again, so it shows the new brush.
                    this.LayoutPropertyPopup.SelectedControls = new List<ISelectable>(selectedControls);
                }
            }

            #endregion
        }

        /// <summary>
        /// BackgroundThemeをOnしました。
        /// </summary>
        protected virtual void OnBackgroundThemeChanged()
        {
            // Skipped for supply-form layouts and during loading. Otherwise theme-following
            // controls and table contents get the new background.
            if (this.IsSupplyForm)
            {
                return;
            }

            if (this.IsLoading)
            {
                return;
            }

            #region 背景を変更したらアイテムの背景をレイアウトの背景と同じにする

            foreach (var item in this.GetControlsAllWithRecursive().OfType<IBackground>().Where(c => c.IsUseBackgroundTheme))
            {
                item.Background = this.BackgroundTheme;
            }

            // Table contents are reached through GetTableContents as well as through the recursive
            // control walk.
            foreach (var item in this.GetTableContents().OfType<IBackground>().Where(c => c.IsUseBackgroundTheme))
            {
                item.Background = this.BackgroundTheme;
            }
            #endregion

            #region プロパティポップアップが開いている場合は再度選択し直して、色を一度消して表示させます

            if (this.LayoutPropertyPopup != null)
            {
                if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
                {
                    // The popup is refreshed only when its IsUseBackgroundTheme has a value and
                    // that value is true. A null value skips the refresh.
                    if (this.LayoutPropertyPopup.IsUseBackgroundTheme != null)
                    {
                        if (this.LayoutPropertyPopup.IsUseBackgroundTheme.Value)
                        {
                            var selectedControls = this.LayoutPropertyPopup.SelectedControls;
                            this.LayoutPropertyPopup.SelectedControls = new List<ISelectable>(selectedControls);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// FontThemeをOnしました。
        /// </summary>
        protected virtual void OnFontThemeChanged()
        {
            // Follows the same rules as the background handler, applied to Foreground, with the
            // refresh gated by the popup's IsUseFontTheme.
            if (this.IsSupplyForm)
            {
                return;
            }

            if (this.IsLoading)
            {
                return;
            }

            #region フォントを変更したらアイテムのフォント色をレイアウトのフォント色と同じにする

            foreach (var item in this.GetControlsAllWithRecursive().OfType<ITextStyle>().Where(c => c.IsUseFontTheme))
            {
                item.Foreground = this.FontTheme;
            }

            foreach (var item in this.GetTableContents().OfType<ITextStyle>().Where(c => c.IsUseFontTheme))
            {
                item.Foreground = this.FontTheme;
            }
            #endregion

            #region プロパティポップアップが開いている場合は再度選択し直して、色を一度消して表示させます

            if (this.LayoutPropertyPopup != null)
            {
                if (this.LayoutPropertyPopup.IsLayoutPropertyOpened)
                {
                    if (this.LayoutPropertyPopup.IsUseFontTheme != null)
                    {
                        if (this.LayoutPropertyPopup.IsUseFontTheme.Value)
                        {
                            var selectedControls = this.LayoutPropertyPopup.SelectedControls;
                            this.LayoutPropertyPopup.SelectedControls = new List<ISelectable>(selectedControls);
                        }
                    }
                }
            }
            #endregion
        }
        #region IsUseRestPageProperty method

        /// <summary>
        /// IsUseRestPageを変更しました。
        /// </summary>
        protected virtual void OnIsUseRestPageChanged()
        {
            // During loading, OnLayoutChanged sets PageCount itself. Turning the rest page off
            // returns to the first page, while turning it on does not change pages.
            if (this.IsLoading)
            {
                return;
            }

            this.PageCount = this.IsUseRestPage ? 2 : 1;
            if (!this.IsUseRestPage)
            {
                this.CurrentPage = this.Pages[0];
            }
        }
        #endregion
        #region IsShowGridLineProperty method

        private void OnIsShowGridLineChanged()
        {
            // Persists the grid-line option so that Initialize restores it next time.
            Logger.Info("グリッドの枠線表示");

            var registryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            registryService.TryWriteBool(RegistoryKey.StateShowGridLine, this.IsShowGridLine);
        }

        #endregion
        #region IsSnapToGridProperty method

        private void OnIsSnapToGridChanged()
        {
            // Persists the snap option so that Initialize restores it next time.
            Logger.Info("グリッドの枠線に合わせる");

            var registryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            registryService.TryWriteBool(RegistoryKey.StateSnapGridLine, this.IsSnapToGrid);
        }
        #endregion

        #endregion

        #region Save method

        #region InputLayoutName

        /// <summary>
        /// ユーザーが指定すべき新しいレイアウト名を入力します
        /// </summary>
        /// <returns>レイアウト名。入力なし/キャンセルの場合は、null</returns>
        private string InputLayoutName(ref LayoutTemplateInfo oldInfo, ref LayoutBase oldLayout)
        {
            // Close stashes its answer here so the nested SaveLayout does not ask twice.
            if (_enteredLayoutName != null)
            {
                oldInfo = _oldInfo;
                oldLayout = _oldLayout;
                return _enteredLayoutName;
            }

            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var templateDao = daoManager.GetDao<ILayoutTemplateDao>();
            var infoDao = daoManager.GetDao<ILayoutTemplateInfoDao>();
            var service = UnitySingleton.Instance.Container.Resolve<IDialogService>();

            string name = null;

            var layout = this.Model as LayoutBase;
            // Any non-empty name ends the loop after one pass, so only an empty name prompts
            // again. The dialog is prefilled with the current layout name, and any answer other
            // than OK returns null.
            while (string.IsNullOrEmpty(name))
            {
                name = null;
                oldInfo = null;
                oldLayout = null;
                //入力画面表示
                if (service.ShowG909("レイアウト名", out name, Layout.LayoutName) != MessageBoxResult.OK)
                {
                    return null;
                }
                var n = name;
                //重複確認(自身は無視)
                var result = infoDao
                    .GetQuery()
                    .Where(x => x.FormType == this.Founder.FormType && x.LayoutName == n && !x.Deleted);
                // If no live template of this form type has the name, or the only match cannot be
                // changed, the layout is saved as a new record. Example: a single read-only
                // template named the same gives oldInfo null.
                if (!result.Any() || (result.Count() == 1 && !result.Take(1).First().CanChange))
                {
                    //エラー解消時終了
                    break;
                }

                //編集中のレイアウトと同じ名前の場合は、元のレイアウトを上書き対象とする
                if (layout != null && layout.LayoutName == name)
                {
                    // If the user kept the edited layout's name and its original record is still
                    // changeable, that original record is the one to overwrite.
                    if (result.Any(x => x.ID == _oldLayoutId && x.CanChange))
                    {
                        oldInfo = result.Where(x => x.ID == _oldLayoutId).Take(1).FirstOrDefault();
                        break;
                    }
                }

                //変更可能を優先
                if (result.Count(x => x.CanChange) > 0)
                {
                    //IDはレイアウト名が同じで、更新可能なレイアウトの先頭
                    oldInfo = result.Where(x => x.CanChange).OrderBy(x => x.OrderNo).Take(1).First();
                }
            }

            //重複警告(が、表示を選んだ場合)
            if (oldInfo != null)
            {
                var id = oldInfo.ID;
                // The template is looked up by the info's ID. If it is not found, oldLayout stays
                // null and the save creates a new record.
                oldLayout = templateDao.GetQuery().Where(x => x.ID == id).Take(1).FirstOrDefault();
                if (oldLayout != null)
                {
                    if (service.Show(
                        string.Format(Resources.Message004_M005, name),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        //キャンセル
                        oldInfo = null;
                        oldLayout = null;
                        // Declining the overwrite keeps the entered name but clears the target, so
                        // the layout is saved as a new template with a duplicate name.
                        return name;
                    }
                }
            }
            return name;
        }

        #endregion

        #region UpdateLayout

        /// <summary>
        /// レイアウトを更新する
        /// </summary>
        /// <param name="oldEntity">上書きするレイアウト。新規の場合は null</param>
        /// <param name="newEntity">保存するレイアウト</param>
        /// <returns></returns>
        private bool UpdateLayout(LayoutBase oldEntity, LayoutBase newEntity)
        {
            try
            {
                // An overwrite runs inside a DAO transaction through ILayoutTemplateUtility. A new
                // layout gets yet another fresh ID, is marked not deleted and is inserted.
                if (oldEntity != null)
                {
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    daoManager.Transaction(factory =>
                    {
                        //トランザクション開始
                        var utility = UnitySingleton.Instance.Container.Resolve<ILayoutTemplateUtility>();
                        utility.UpdateLayoutTemplate(oldEntity, newEntity, factory);
                    });
                }
                else
                {
                    newEntity.ID = Guid.NewGuid();
                    newEntity.Deleted = false;
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    var templateDao = daoManager.GetDao<ILayoutTemplateDao>();
                    templateDao.Create(newEntity);
                }
                // Only DataWriteException is turned into false; any other exception reaches the
                // caller.
                return true;
            }
            catch (DataWriteException)
            {
                //書き込みエラー
                return false;
            }
        }
        #endregion

        #region saveMethodLayoutProperty

        private void SaveLayout(string layoutName, Guid? imageID)
        {
            // Editor state is copied into the same Layout object that UpdateLayout writes. Page
            // size comes from CurrentPage, and CanChange is always set to true.
            var layout = Layout;

            layout.PageSize = CurrentPage.PageSize;
            layout.PageHeight = CurrentPage.PageHeight;
            layout.PageWidth = CurrentPage.PageWidth;
            layout.LayoutName = layoutName;
            layout.ImageID = imageID;
            layout.CanChange = true;
            layout.LineTheme = this.LineTheme.ToColorInfo();
            layout.BackgroundTheme = this.BackgroundTheme.ToColorInfo();
            layout.FontTheme = this.FontTheme.ToColorInfo();

            // Tile layouts also take their grid dimensions and margins from the current page, read
            // as TilesViewModel.
            var tileLayout = Layout as TileLayout;
            if (tileLayout != null)
            {
                var page = CurrentPage as TilesViewModel;
                tileLayout.TileColumnCount = page.ColumnCount;
                tileLayout.TileRowCount = page.RowCount;
                tileLayout.TopBottomMargin = page.TopBottomMargin;
                tileLayout.RightLeftMargin = page.RightLeftMargin;
            }
            // Section layouts take their section count from the page, read as
            // FormSectionsViewModel, and store whether the rest page is in use.
            var sectionLayout = Layout as SectionLayout;
            if (sectionLayout != null)
            {
                var page = CurrentPage as FormSectionsViewModel;
                sectionLayout.SectionCount = page.SectionCount;
                sectionLayout.RestPage.IsEnable = this.IsUseRestPage;
            }

            SaveLayoutControls();
        }

        #endregion

        #region SaveMethodImage

        /// <summary>
        /// 1ページ目のサムネイル画像を作成します
        /// </summary>
        private BitmapEncoder CreateBitmap()
        {
            // The thumbnail always renders the first page's print root, whichever page is current.
            var root = Pages[0];

            var cvs = root.PrintRoot;
            bool isClipToBounds = cvs.ClipToBounds;
            // Clipping is forced on for rendering, and the finally block restores the previous
            // value even if rendering throws.
            cvs.ClipToBounds = true;
            try
            {
                int imageSourceWidth = 0;
                int imageSourceHeight = 0;

                // The side that reaches the preview size first gets it in full. Example: an 800x600
                // canvas gives 150x112, and a 600x800 canvas gives 90x120, truncated to whole pixels.
                if (cvs.Width * IMAGE_HEIGHT > cvs.Height * IMAGE_WIDTH)
                {
                    imageSourceWidth = IMAGE_WIDTH;
                    // A square canvas such as 600x600 takes the else branch and gives 120x120, or
                    // 480x480 after FACTOR.
                    imageSourceHeight = (int)(IMAGE_WIDTH * (cvs.Height / cvs.Width));
                }
                else
                {
                    imageSourceWidth = (int)(IMAGE_HEIGHT * (cvs.Width / cvs.Height));
                    imageSourceHeight = IMAGE_HEIGHT;
                }

                //FACTOR倍のサイズで作成する
                imageSourceWidth = imageSourceWidth * FACTOR;
                imageSourceHeight = imageSourceHeight * FACTOR;

                //画像保存用のソースを作る
                RenderTargetBitmap rtb = new RenderTargetBitmap(imageSourceWidth, imageSourceHeight, Dpi, Dpi, System.Windows.Media.PixelFormats.Default);

                // A VisualBrush of the canvas fills a rectangle of the bitmap size. The Viewbox is
                // measured, arranged and updated offscreen so it has a layout before being
                // rendered.
                var r = new Rectangle
                {
                    Fill = new VisualBrush(cvs),
                    Width = imageSourceWidth,
                    Height = imageSourceHeight,
                };
                var vb = new Viewbox();
                vb.Child = r;

                vb.Measure(new Size(imageSourceWidth, imageSourceHeight));
                vb.Arrange(new Rect(0, 0, imageSourceWidth, imageSourceHeight));
                vb.UpdateLayout();

                //上で作ったソースに書き出す　
                rtb.Render(vb);

                // ソースに書き出した物から、書き出す形式を作る
                var result = new PngBitmapEncoder();
                // The encoder holds one PNG frame. The caller saves it to a stream and stores the
                // bytes as the thumbnail image.
                result.Frames.Add(BitmapFrame.Create(rtb));
                return result;
            }
            finally
            {
                cvs.ClipToBounds = isClipToBounds;
            }
        }

        #endregion

        #endregion        
    }
}
