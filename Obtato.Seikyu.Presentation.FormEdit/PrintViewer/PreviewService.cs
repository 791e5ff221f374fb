/*
 * Builds a print preview for the edited forms and prints it in jobs of at most PageMaxCountInJob
 * pages. The constructor creates a hidden HwndSource whose root StackPanel hosts off-screen page
 * views, and InitItems builds the side control panel in staged dispatcher callbacks.
 * InitiPreviewContent and UpdatePreviewContent start a background thread that runs CreateTarget on
 * the UI thread and hands the resulting pages to the print-setting handler. The preview control
 * then reports back through PageDataChanged, which sets IsPageDataOK and swaps the wait view for
 * the preview view. ExecPrint re-renders the preview for each job index, yields each job's
 * document to PrintingCore, marks the forms printed and closes the preview. The flags
 * _isUpdatingPreview and IsPageDataOK, together with CurrentJobIndex, coordinate the thread, the
 * dispatcher callbacks and the paging loops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Unity;
using Obtato.CommonApp.Print.OutputDevice;
using Obtato.CommonApp.Print.OutputDevice.Controls;
using Obtato.CommonApp.Print.OutputDevice.PDF;
using Obtato.CommonApp.Print.Window;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    /// <summary>
    /// The service itself is passed as job information to the page control and to
    /// PrintingCore.ExecPrint, so paging state such as CurrentJobIndex and LastJobIndex is read
    /// from here.
    /// </summary>
    public class PreviewService : INotifyPropertyChanged, IPrintJobInfo, IPrintPageControlJobInfo
    {
        /// <summary>
        /// Links the form, printer, page, copy and margin controls with the preview. It is set in
        /// InitItems and nulled by PreviewTidy, after which the background rebuild and
        /// PageDataChanged skip their work.
        /// </summary>
        private PrintSettingHandler _handler;
        private FormSelector _formSelector;
        /// <summary>
        /// Hidden host that gives the off-screen page views in PreviewBackGround a presentation
        /// source. It is disposed in PreviewTidy.
        /// </summary>
        private HwndSource _dummyRootWindow;
        /// <summary>
        /// Its UpdateLayoutName is called after every content rebuild, so the displayed layout name
        /// follows the current first form.
        /// </summary>
        private LayoutNameViewModel _layoutName;


        internal PrintPreviewControl PreviewPanel { get; set; }

        /// <summary>
        /// Holds the page views created by CreateTarget. CreateTarget clears it at the start of
        /// each run, so views from the previous job are dropped before new ones are added.
        /// </summary>
        internal StackPanel PreviewBackGround { get; set; }

        /// <summary>
        /// Side panel that receives the form selector, layout name, printer, page, copy, offset and
        /// zoom controls in that order.
        /// </summary>
        internal StackPanel ControlerPanel { get; set; }

        /// <summary>
        /// Assigned from outside this class. Its IsPrinting value blocks NextJobPage and
        /// PreviewJobPage and changes how CreateTarget treats an empty job.
        /// </summary>
        internal PrintCommandButtonViewModel PrintCommandButtonViewModel { get; set; }

        internal FormEditChildViewModel PreviewViewModel { get; set; }

        /// <summary>
        /// Shown in Founder.MainAreaViewModel while content is rebuilt. PageDataChanged casts it to
        /// WaitCircleViewModel to hide the printing message.
        /// </summary>
        internal FormEditChildViewModel WaitViewModel { get; set; }

        internal FormEditViewModel Founder { get; set; }

        /// <summary>
        /// Cached so that ExecPrintCommandUpdate raises the notification without creating new event
        /// args on each call.
        /// </summary>
        private static PropertyChangedEventArgs _execPrintCommandChangeArgs = ObservableHelper.CreateArgs<PreviewService>(x => x.ExecPrintCommand);

        public ICommand ExecPrintCommand { get; set; }

        private bool _isPageDataOK;

        /// <summary>
        /// Becomes true once the preview control has reported pages for the layout the rebuild
        /// started with. The paging loops spin until it turns true. The setter rebuilds the print
        /// command, refreshes the button and enables the form selector only while the data is
        /// ready.
        /// </summary>
        internal bool IsPageDataOK
        {
            get { return this._isPageDataOK; }
            set
            {
                this._isPageDataOK = value;
                this.ExecPrintCommandUpdate();
                if (this.PrintCommandButtonViewModel != null)
                    this.PrintCommandButtonViewModel.Refresh();

                if (_formSelector != null)
                    _formSelector.IsEnabled = value;
            }
        }
        private bool _isTablesOK;

        /// <summary>
        /// Second condition for the print command. Its setter rebuilds the command so the new value
        /// is seen.
        /// </summary>
        internal bool IsTablesOK
        {
            get { return this._isTablesOK; }
            set
            {
                this._isTablesOK = value;
                this.ExecPrintCommandUpdate();
            }
        }

        /// <summary>
        /// Set true by UpdatePreviewData and false by PageDataChanged once pages arrive for the
        /// unchanged layout.
        /// </summary>
        public bool IsUpdatingPreviewData { get; private set; }

        private ObservableCollection<MainContentViewModel> _viewsForms;

        /// <summary>
        /// Layout of the first form, captured when a rebuild starts. PageDataChanged compares it
        /// with the current layout and starts another rebuild if the two differ.
        /// </summary>
        private LayoutBase _currentLayout;

        /// <summary>
        /// The static constructor runs once before the type is first used, so the PDF writer is
        /// initialised before any instance exists.
        /// </summary>
        static PreviewService()
        {
            PDFWriter.PDFWriterInitialize("PDFWRITER-SERIAL-PLACEHOLDER");
        }

        /// <summary>
        /// Queues the action at Normal dispatcher priority.
        /// </summary>
        private static void DeleyInvokeDispather(Action action)
        {
            DeleyInvokeDispather(action, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// BeginInvoke returns at once, and any exception thrown by the action is discarded. When
        /// no WPF Application exists, nothing is queued and the action never runs.
        /// </summary>
        private static void DeleyInvokeDispather(Action action, System.Windows.Threading.DispatcherPriority priority)
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { try { action(); } catch { } }), priority);
            }
        }

        /// <summary>
        /// Blocks the calling thread until the UI thread has run the action, and exceptions reach
        /// the caller. The background rebuild uses this to wait for UI-thread work.
        /// </summary>
        private static void InvokeDispather(Action action)
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Replaces the command with a new instance whose CanExecute reads both flags when queried.
        /// Raising PropertyChanged lets bindings pick up the new instance.
        /// </summary>
        public void ExecPrintCommandUpdate()
        {
            this.ExecPrintCommand = null;
            this.ExecPrintCommand = new SimpleCommand<object, EventToCommandArgs>(
                    _ => this.IsPageDataOK && this.IsTablesOK,
                    _ => ExecPrint());
            this.NotifyPropertyChanged(_execPrintCommandChangeArgs);
        }

        /// <summary>
        /// Backing field for PrintRange. It starts as an empty list.
        /// </summary>
        private IEnumerable<int> _printRange = new List<int>();
        /// <summary>
        /// True while a background rebuild is in progress. Clearing it makes the rebuild stop at
        /// its next checkpoint, including inside CreateTarget's page loop.
        /// </summary>
        private bool _isUpdatingPreview = false;

        public PreviewService(ViewModelBaseEX parent, FormEditViewModel founder)
        {
            // Stays IntPtr.Zero when there is no main window, so the hidden host is then created
            // without a parent.
            IntPtr hwnd = IntPtr.Zero;
            try
            {
                var windowInteropHelper = new WindowInteropHelper(System.Windows.Application.Current.MainWindow);
                hwnd = windowInteropHelper.Handle;
            }
            catch { } // プロセスに設定されているwindowがない場合はexceptionが発生するのでスルー

            // With zero size, zero position and no style bits, the window is never shown. It only
            // gives PreviewBackGround a root to render in.
            this._dummyRootWindow = new HwndSource(0, 0, 0, 0, 0, 0, 0, string.Empty, hwnd, true); // HwndSourceの設定時にVisualをセットしないといけないので
            this.PreviewBackGround = new StackPanel();
            this._dummyRootWindow.RootVisual = this.PreviewBackGround;
            this.Founder = founder;
            // The command must exist before InitItems runs, because the context menu item takes
            // ExecPrintCommand at the moment it is created.
            this.ExecPrintCommandUpdate();

            this.InitItems(parent);
        }

        /// <summary>
        /// Runs the first load. If Founder reports that the preview page limit is exceeded, the
        /// preview closes at once. Otherwise the content is rebuilt without dummy pages, and the
        /// init action either reports that there is nothing to print and closes, or sets up the
        /// handler controls and checks the selector button that matches FormType.
        /// </summary>
        internal void InitiPreviewContent(ObservableCollection<MainContentViewModel> viewsForms)
        {
            this._viewsForms = viewsForms;
            try
            {   // 印刷プレビューが使用できる上限を超えた?
                if (this.Founder.IsExceedLimitPrintPreviewPage())
                {
                    this.ClosePrevicew();
                    return;
                }
            }
            catch { } // exceptionの場合は従来通りの処理へ
            this.UpdatePreviewContentInternal(false, () =>
            {
                // A count below 1 means CreateTarget added no page views, for example because
                // every form has PageCount 0 and dummy pages are off during the first load.
                if (this.CreateSourceVisual().Count() < 1)
                {
                    DeleyInvokeDispather(() =>
                    {
                        UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Properties.Resources.Message004_M024, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        this.ClosePrevicew();
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    return;
                }
                // Invoke is used because the init action runs on the background thread, and the
                // controls must be set up before the layout buttons change.
                InvokeDispather(() => this._handler.InitControls());

                // フォーカス制御中は描画タイミングを考慮する等の余分な処理抑止のため
                // UpdateNestinglFlg = true を設定する
                this.UpdateNestinglFlg = true;
                // ボタン制御
                switch (this.Founder.FormType)
                {
                    case FormType.Detailed:
                        // Remembers the shown layout as the detail layout, so switching between
                        // detail and total returns to it.
                        this.DetailLayout = this._viewsForms.AsEnumerable().First().Layout;
                        InvokeDispather(() => this._formSelector.ButtonSelectDetail.IsChecked = true);
                        break;
                    case FormType.集計表:
                        this.TotalLayout = this._viewsForms.AsEnumerable().First().Layout;
                        InvokeDispather(() => this._formSelector.ButtonSelectTotal.IsChecked = true);
                        break;
                }
                this.UpdateNestinglFlg = false;
            });
        }
        /// <summary>
        /// Later rebuilds pass makeDummyPage true, so a form with PageCount 0 still shows its first
        /// page. The init action only records the current layout for the form type.
        /// </summary>
        internal void UpdatePreviewContent()
        {
            this.UpdatePreviewContentInternal(true, () =>
            {
                switch (this.Founder.FormType)
                {
                    case FormType.Detailed:
                        this.DetailLayout = _viewsForms.AsEnumerable().First().Layout;
                        break;
                    case FormType.集計表:
                        this.TotalLayout = _viewsForms.AsEnumerable().First().Layout;
                        break;
                }
            });
        }

        /// <summary>
        /// Set true in the finally block after a background rebuild ends. Nothing in this class
        /// resets it.
        /// </summary>
        private bool isUpdatePreviewContent;

        public bool IsUpdatePreviewContent
        {
            get { return this.isUpdatePreviewContent; }
        }

        /// <summary>
        /// Clears the preview, copies the printing message into the wait circle, shows the wait
        /// view and sets IsPageDataOK false, which disables printing and the selector. A
        /// below-normal-priority thread then does the rebuild, returning to the UI thread for each
        /// piece of UI work.
        /// </summary>
        private void UpdatePreviewContentInternal(bool makeDummyPage, Action initAction)
        {
            this.PreviewPanel.ClearDocument();
            var waitCircle = this.WaitViewModel as WaitCircleViewModel;
            var defaultPreview = this.PreviewViewModel as PrintPreviewModel;
            if (waitCircle != null && defaultPreview != null)
            {
                waitCircle.PrintingMessage = defaultPreview.PrintingMessage;
                waitCircle.ShowPrintingMessage = defaultPreview.ShowPrintingMessage;
            }
            this.Founder.MainAreaViewModel = this.WaitViewModel;

            this.IsPageDataOK = false;
            Thread updateThread = new Thread((ThreadStart)delegate
            {
                // After PreviewTidy, _handler is null, so a rebuild queued for a closed preview
                // does nothing.
                if (this._handler != null)
                {
                    try
                    {
                        _isUpdatingPreview = true;
                        this._currentLayout = this._viewsForms.AsEnumerable().First().Layout;
                        // 一時層ファイル作成のために、テーブルの入力状態を解除するます
                        foreach (var viewForm in this._viewsForms)
                        {
                            foreach (var item in viewForm.GetChildControls().OfType<TableViewModel>())
                            {
                                item.IsEditing = false;
                                item.UpdateFormItems();
                            }
                        }
                        // 別スレッドから作成しないとフリーズする
                        InvokeDispather(() =>
                        {
                            try
                            {
                                // CreateTarget creates WPF controls, so it runs on the UI thread.
                                // Its result is applied only if the rebuild was not aborted in the
                                // meantime, and on failure the previous PrintTarget stays in
                                // place.
                                var target = CreateTarget(makeDummyPage, this._viewsForms);
                                if (_isUpdatingPreview)
                                {
                                    this._handler.PrintTarget = target;
                                }
                            }
                            catch
                            {
                            }
                        });
                        // Abort checkpoints: UpdatePreviewData(true) or a finished callback can
                        // clear the flag between steps.
                        if (!_isUpdatingPreview)
                            return;

                        if (initAction != null)
                            initAction();

                        if (!_isUpdatingPreview)
                            return;

                        this._layoutName.UpdateLayoutName();
                        DeleyInvokeDispather(delegate
                        {
                            if (this._handler != null && _isUpdatingPreview)
                            {
                                // Shows the target's description in the printer control, then
                                // hands the page list to the preview.
                                this._handler.PrinterControl.CurrentChohyo = this._handler.PrintTarget.Description;
                                this._handler.UpdatePreview(this.CreateSourceVisual());
                            }

                            // ここで無限ループに陥ることがまれにある、その際はapplet通知のタイミングおかしいと考えられる
                            if (((LastJobIndex != 0 && LastJobIndex != CurrentJobIndex) &&
                                this.CreateSourceVisual().Count() != this.PageMaxCountInJob)
                                || ((LastJobIndex == 0 || (LastJobIndex == CurrentJobIndex && CurrentJobIndex != 0)) &&
                                   this.CreateSourceVisual().Count() != (this.PageCount - (CurrentJobIndex * this.PageMaxCountInJob))))
                            {
                                _isUpdatingPreview = false;
                                UpdatePreviewData(true);
                            }

                            // Re-checks the selector button that matches the form type after the
                            // rebuild.
                            this.UpdateFormSelector();
                            _isUpdatingPreview = false;
                        });
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatePreviewContent = true;
                    }
                }
            });
            updateThread.Priority = ThreadPriority.BelowNormal;
            updateThread.Start();
        }

        /// <summary>
        /// Pumps the WinForms message loop, but only while the printing message is shown, so queued
        /// messages can run while CreateTarget holds the UI thread.
        /// </summary>
        private void PrintingDoEvents()
        {
            var preview = this.PreviewViewModel as PrintPreviewModel;
            if (preview != null && preview.ShowPrintingMessage)
                System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Produces a target with one item keyed "FORM" whose pages are the PrintRoot of each page
        /// view created here. CreateSourceVisual reads the pages back through the same key.
        /// </summary>
        private IPrintTarget CreateTarget(bool makeDummyPage, System.Collections.ObjectModel.ObservableCollection<MainContentViewModel> viewsForms)
        {
            // MEMO 同じ処理を繰り返し実行することを考慮するため、事前印刷用にクリーンアップ
            this.PreviewBackGround.Children.Clear();
            var pages = new List<PrintPage>();

            // ------------------関数x---------------------------
            Action<PageViewModel, UserControl, PrintPage> AddFunction = (currentpage, view, printArea) =>
            {
                this.PrintingDoEvents();
                view.DataContext = currentpage;
                this.PrintingDoEvents();
                this.PreviewBackGround.Children.Add(view);
                this.PrintingDoEvents();
                pages.Add(printArea);
            };
            // ------------------関数y---------------------------
            Action<PageViewModel> AddPage = page =>
            {
                // Only FormSectionsViewModel and TilesViewModel pages produce a view. Any other
                // page type, and null, adds nothing.
                if (page is FormSectionsViewModel)
                {
                    this.PrintingDoEvents();
                    var fs = new PrintPreviewFormSectionsView();
                    this.PrintingDoEvents();
                    AddFunction(page, fs, fs.PrintRoot);
                }
                else if (page is TilesViewModel)
                {
                    this.PrintingDoEvents();
                    var pvf = new PrintPreviewFormTileView();
                    this.PrintingDoEvents();
                    AddFunction(page, pvf, pvf.PrintRoot);
                }
            };

            foreach (var form in viewsForms)
            {
                // In dummy mode, a form with PageCount 0 adds one page: its own first page, or,
                // for a MultiFormViewModel without pages, the first page of its first inner form.
                if (makeDummyPage && form.PageCount == 0)
                {
                    if (form.Pages.Count < 1)
                    {
                        var multiform = form as MultiFormViewModel;
                        if (multiform != null)
                        {
                            var firstForm = multiform.Forms.AsEnumerable().FirstOrDefault();
                            if (firstForm != null)
                            {
                                var firstPage = firstForm.Pages.AsEnumerable().FirstOrDefault();
                                AddPage(firstPage);
                            }
                        }
                        continue;
                    }
                    AddPage(form.Pages.Take(1).First());
                }
                else
                {
                    // Takes the current job's slice of each form. For example, with PageCount 25,
                    // 10 pages per job and CurrentJobIndex 2, it takes 25 pages, skips 20 and
                    // keeps 10, which leaves pages 21 to 25.
                    var targetPages = form.Pages.Take(form.PageCount).Skip(this.PageMaxCountInJob * this.CurrentJobIndex).Take(this.PageMaxCountInJob).AsEnumerable();
                    if (targetPages.Count() == 0)
                    {
                        // When a later job has no pages for this form and no print is running, the
                        // preview steps back one job.
                        if ((this.CurrentJobIndex > 0) && (!this.PrintCommandButtonViewModel.IsPrinting))
                            this.PreviewJobPage();
                        continue;
                    }

                    foreach (var page in targetPages)
                    {
                        this.PrintingDoEvents();
                        AddPage(page);
                        // Stops adding pages once the rebuild has been aborted.
                        if (!_isUpdatingPreview)
                            break;
                    }
                    continue;
                }
            }
            this.PrintingDoEvents();
            // The key "FORM" must match the lookup in CreateSourceVisual.
            var shoshiStyle = new PrintTaishoItem("FORM", pages);
            var target = new PrintTarget();
            target.AddItem(shoshiStyle);
            return target;
        }

        /// <summary>
        /// Builds the handler and the control panel. Settings are read from Print.xml and
        /// PrintDefault.xml under the roaming application data folder. The form control, preview
        /// panel, form selector and layout name are created at once. The printer control, then the
        /// page, copy and offset controls, then the zoom control and the control linking follow in
        /// three nested deferred dispatcher callbacks.
        /// </summary>
        protected void InitItems(ViewModelBaseEX parent)
        {
            var elementMargin = default(Thickness);
            this._handler = new PrintSettingHandler();
            var SettingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Obtato\Seikyu\Print.xml";
            var selectPrinterPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Obtato\Seikyu\PrintDefault.xml";
            PrintControlBase.DialogTitle = Properties.Resources.ApplicationName;

            this.ControlerPanel = new StackPanel();
            this.ControlerPanel.Margin = new Thickness(10, 0, 10, 0);
            elementMargin = new Thickness(0, 10, 0, 0);

            IPrintControlContext context = null;
            // The form control's PrintContext is shared by the preview panel and by every control
            // created later.
            var formControl = new PrintFormControl(null, SettingFilePath, selectPrinterPath, PrintControlBase.ControlStyleMode.Tabbed) { Margin = elementMargin };
            context = formControl.PrintContext;
            this._handler.FormControl = formControl;

            // ここから印刷ビューアの初期設定
            this.PreviewPanel = new PrintPreviewControl(context);
            this._handler.PreviewControl = this.PreviewPanel;
            // Zoom is limited to the range 10 to 400.
            this.PreviewPanel.MaxZoomSize = 400;
            this.PreviewPanel.MinZoomSize = 10;
            this.PreviewPanel.PageDataChanged += this.PageDataChanged;
            // The dialog open and close callbacks tell other colleagues through the Mediator that
            // a modal state starts or ends.
            this.PreviewPanel.OnOpenDialog = () =>
                Mediator.Instance.NotifyColleagues<Boolean>("SetModalStateMessage", true);
            this.PreviewPanel.OnCloseDialog = () =>
                Mediator.Instance.NotifyColleagues<Boolean>("SetModalStateMessage", false);
            this.PreviewPanel.ContextMenu = new ContextMenu();
            // The menu item takes the command instance that exists at this point.
            this.PreviewPanel.ContextMenu.Items.Add(new MenuItem()
            {
                Header = "印刷実行(_P)",
                Command = this.ExecPrintCommand,
            });
            // ここまで印刷ビューアの初期設定

            // 帳票選択
            this._formSelector = new FormSelector();
            this._formSelector.Margin = elementMargin;
            var fsvm = new FormSelectorViewModel(this.Founder) { Parent = parent, Founder = this.Founder, Service = this };
            this._formSelector.DataContext = fsvm;
            this.ControlerPanel.Children.Add(this._formSelector);
            // 帳票名
            var layoutName = new LayoutName();
            layoutName.Margin = elementMargin;
            this._layoutName = new LayoutNameViewModel(this) { Parent = parent, Founder = this.Founder };
            layoutName.DataContext = this._layoutName;
            this.ControlerPanel.Children.Add(layoutName);

            DeleyInvokeDispather(() =>
            {
                var printerControl = new PrintPrinterControl(context) { Margin = elementMargin, FileDialog = new SeikyuPrintFileDialog() };
                this._handler.PrinterControl = printerControl;
                this.ControlerPanel.Children.Add(printerControl);

                DeleyInvokeDispather(() =>
                {


                    var pageControl = new PrintPageControl(context);
                    // Gives the page control this service as its job information for paging.
                    pageControl.PrintPageControlJobInfo = this;
                    pageControl.Margin = elementMargin;
                    this._handler.PageControl = pageControl;
                    this.ControlerPanel.Children.Add(pageControl);
                    var copyControl = new PrintCopyControl(context) { Margin = elementMargin };
                    this._handler.CopyControl = copyControl;
                    this.ControlerPanel.Children.Add(copyControl);
                    var marginControl = new PrintOffsetControl(context) { Margin = elementMargin };
                    this._handler.MarginControl = marginControl;
                    this.ControlerPanel.Children.Add(marginControl);
                    DeleyInvokeDispather(() =>
                    {

                        var zoomControl = new ZoomControl();
                        zoomControl.Margin = elementMargin;
                        zoomControl.DataContext = new ZoomControlViewModel(this);
                        this.ControlerPanel.Children.Add(zoomControl);

                        this._handler.LinkControls(() =>
                        {
                            // Do Nothing
                        });

                        // Subscribed last, so the handler asks for pages through
                        // CreateSourceVisual only after all controls are linked.
                        this._handler.CreateSourcePrintPage += this.CreateSourceVisual;
                    });
                });
            });
        }

        /// <summary>
        /// A count of 0 is ignored. If the layout is unchanged since the rebuild started, the
        /// method shows the preview, hides the message, resets the page range and marks the data
        /// ready. If the layout has changed, it starts another rebuild instead.
        /// </summary>
        private void PageDataChanged(int num)
        {
            if (this._handler == null)
                return;
            if (num != 0)
            {
                var currentlayout = this._viewsForms.AsEnumerable().First().Layout;

                if (this._currentLayout == currentlayout)
                {
                    // 描画が終了したらプレビュー中のViewModelを削除
                    this.Founder.MainAreaViewModel = this.PreviewViewModel;
                    (this.WaitViewModel as WaitCircleViewModel).ShowPrintingMessage = false;

                    // The first report after a reset does a full page-range reset and ticks "all
                    // pages" in the print tab. Later reports do a partial reset.
                    if (!this._pageRangeInitialized)
                    {
                        this._handler.PageControl.ResetPageRange(true);
                        this._pageRangeInitialized = true;

                        // 「すべてのページ」を選択状態へ変更
                        var layoutOptionPane = this.Founder.TopOptionAreaViewModel as PrintOptionViewModel;
                        if (layoutOptionPane != null)
                        {
                            var layoutTab = layoutOptionPane.LayoutOptionTabs.OfType<PrintTabViewModel>().AsEnumerable().FirstOrDefault();
                            if (layoutTab != null) layoutTab.PrintAllPage = true;
                        }
                    }
                    else
                    {
                        this._handler.PageControl.ResetPageRange(false);
                    }
                    this.IsPageDataOK = true;
                    IsUpdatingPreviewData = false;
                    return;
                }
                else
                {
                    this.UpdatePreviewData();
                }
            }
        }

        /// <summary>
        /// Any failure, such as a null handler, no target or a missing "FORM" key, yields an empty
        /// list. InitiPreviewContent relies on this empty list to detect that there is nothing to
        /// print.
        /// </summary>
        protected IEnumerable<PrintPage> CreateSourceVisual()
        {
            try
            {
                var shosiPage = this._handler.PrintTarget.ShoshikiList["FORM"].AsEnumerable().First();
                return shosiPage.Pages;
            }
            catch
            {
                return new List<PrintPage>();
            }
        }

        /// <summary>
        /// Tidies first, then runs the founder's after-close command.
        /// </summary>
        public void ClosePrevicew()
        {
            this.PreviewTidy();
            Founder.AfterThePrintViewerIsClosedCommand.Execute(null);
        }

        /// <summary>
        /// Releases the off-screen views and disposes the hidden host. It nulls _handler and
        /// _viewsForms, so later PageDataChanged calls and queued rebuild steps return early, and
        /// LayoutName returns an empty string.
        /// </summary>
        public void PreviewTidy()
        {
            this.PrintCommandButtonViewModel = null;
            this.PreviewBackGround.Children.Clear();
            this._dummyRootWindow.RootVisual = null;
            this._dummyRootWindow.Dispose();
            this._viewsForms = null;
            this._handler = null;
        }

        /// <summary>
        /// Runs only when WarnCheck passes. The job progress message appears only when there is
        /// more than one job. After a successful print the forms are marked printed and the preview
        /// closes. A NotSupportedException keeps the preview open with an error dialog, and any
        /// other exception passes on after the finally block hides the message.
        /// </summary>
        public void ExecPrint()
        {
            PerformanceLogger.StartTime("印刷");
            if (WarnCheck())
            {
                try // 印刷メッセージ表示
                {
                    this.PrintCommandButtonViewModel.IsPrinting = true;
                    if (PrintPreviewPageCountHelper.ToPageCount(this.Founder.PrintPreviewPageCount) < this.PageCount)
                    {
                        var preview = this.PreviewViewModel as PrintPreviewModel;
                        if (preview != null)
                        {
                            // Job numbers are shown 1-based, for example "2" of "3" while
                            // CurrentJobIndex is 1 and LastJobIndex is 2.
                            preview.PrintingMessage = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M046, this.CurrentJobIndex + 1, this.LastJobIndex + 1);
                            preview.ShowPrintingMessage = true;
                        }
                    }
                    this.PrintCommandButtonViewModel.Refresh();
                    // PrintingCore receives a lazy sequence of document factories, one per job,
                    // built by CreatePrintPageEnumerator.
                    PrintingCore.ExecPrint(this._handler.PrinterControl, new EnumerableCreator<Func<OutputDocument>>(this.CreatePrintPageEnumerator), this);
                    UpdatePrintFlag();
                    ClosePrevicew();
                }
                catch (NotSupportedException e)
                {
                    // 出力先が出力できない時 (PDF 出力エンジンなど): 印刷の経路のメッセージを出し、プレビューを開いたまま続ける
                    this.Founder.Logger.Error(e, "印刷できませんでした。");
                    this.PrintCommandButtonViewModel.IsPrinting = false;
                    this.PrintCommandButtonViewModel.Refresh();
                    UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(e.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    var preview = this.PreviewViewModel as PrintPreviewModel;
                    if (preview != null)
                        preview.ShowPrintingMessage = false;
                }
            }
        }


        /// <summary>
        /// Yields one factory per job. The factory for job i re-renders the preview unless i is 0
        /// and job 0 is already shown. For example, if job 2 is on screen, job 0 is rebuilt first.
        /// The factory then waits for IsPageDataOK and for dispatcher idle, updates the message and
        /// returns the printer control's current document.
        /// </summary>
        IEnumerator<Func<OutputDocument>> CreatePrintPageEnumerator()
        {
            var count = this.GetViewCount(this._viewsForms);
            for (var i = 0; i < count; ++i)
            {
                yield return () =>
                {
                    if (0 != i
                        || 0 != this.CurrentJobIndex)
                    {

                        this.CurrentJobIndex = i;
                        this.IsPageDataOK = false;
                        this.UpdatePreviewData();
                        while (!this.IsPageDataOK)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            Thread.Sleep(100);
                        }
                        // 自動スクロール(見切れ)の対応
                        // プリントプレビューが表示されるタイミングで放置すると、
                        // スクロールを行い見切れの問題が発生する。
                        // そのため、プレビューが表示されるタイミングまで待つ。
                        GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
                        var isRendered = false;
                        // ApplicationIdle priority runs after pending layout and render work, so
                        // the flag turns true only once the new pages have been drawn.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            isRendered = true;
                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        while (!isRendered)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            Thread.Sleep(100);
                        }
                    }
                    var preview = this.PreviewViewModel as PrintPreviewModel;
                    if (preview != null)
                        preview.PrintingMessage = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M046, this.CurrentJobIndex + 1, this.LastJobIndex + 1);
                    return this._handler.PrinterControl.CurrentDocument;
                };
            }

            // Logged once the consumer has enumerated past the last job.
            PerformanceLogger.EndTime("印刷");
        }

        /// <summary>
        /// Counts jobs as total pages divided by the job size, rounded up. For example, 25 pages at
        /// 10 per job gives 3 jobs, and zero pages counts as 1 page, which gives 1 job.
        /// </summary>
        private int GetViewCount(IEnumerable<MainContentViewModel> forms)
        {
            var pageCount = forms.Sum(f => f.PageCount);
            pageCount = (pageCount == 0) ? 1 : pageCount;
            return (int)Math.Ceiling((double)pageCount / PageMaxCountInJob);
        }

        /// <summary>
        /// Only the 帳票 data source is updated. New forms get Printed set on their in-memory models.
        /// Existing forms are reloaded through the form DAO, marked printed and saved, and then a
        /// notification carries the IDs collected so far, even after a DataAccessException.
        /// </summary>
        private void UpdatePrintFlag()
        {
            if (this.Founder.IsNewForm
                && this.Founder.DataSourceType == DataSourceType.帳票) // 更新日時、印刷済フラグは次回判定等に利用していないので非データベースモードの場合は更新対象から除外
            {
                foreach (var item in this.Founder.FormViewModels)
                {
                    var form = item.Model as FormBase;
                    if (form != null)
                        form.Printed = true;
                }
            }
            else
            {
                if (this.Founder.DataSourceType == DataSourceType.帳票) // 更新日時、印刷済フラグは次回判定等に利用していないので非データベースモードの場合は更新対象から除外
                {
                    var formIds = new List<Guid>();
                    var manager = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.DataSource.IDaoManager>();
                    try
                    {
                        foreach (var form in this.Founder.Forms)
                        {
                            formIds.Add(form.ID);
                            var currentform = manager.GetDao<IFormDao>().GetQuery().Where(f => f.ID == form.ID).AsEnumerable().Take(1).FirstOrDefault();
                            if (currentform != null)
                            {
                                currentform.Printed = true;
                                manager.GetDao<IFormDao>().Update(currentform);
                            }
                        }
                    }
                    catch (DataAccessException) { /*印刷済フラグの更新に失敗しても印刷することを優先する*/}
                    Mediator.Instance.NotifyColleagues("ChangeFormMessge", formIds);
                }
            }
        }

        /// <summary>
        /// Returns true without checks for Detailed, Receipt and AddressList6. For other types, the
        /// first form or inner form whose withholding type is not Non, whose value is set and whose
        /// control is hidden triggers an OK/Cancel dialog, and the result is true only for OK.
        /// </summary>
        internal Boolean WarnCheck()
        {
            switch (this.Founder.FormType)
            {
                case FormType.Detailed:
                case FormType.Receipt:
                case FormType.AddressList6:
                    return true;
                case FormType.集計表: // 集計表側のdisableを確認する
                default:
                    foreach (var vf in this._viewsForms)
                    {
                        var viewForm = vf as MultiFormViewModel;
                        if (viewForm != null)
                        {
                            foreach (var formvm in viewForm.Forms)
                            {
                                if (formvm.GensenZeigakuType.Value != GensenZeigakuType.Non) // 源泉税が部分同性しない設定の場合はguard
                                {
                                    if (formvm.GensenZeigaku.Value == null) continue; // 源泉税コントロールの値がnullの場合は計算対象外とする
                                    if (!formvm.IsGensenzeiControlVisible()) { return UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Properties.Resources.Message004_M022, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK; }
                                }
                            }
                        }
                        var targetvm = vf as FormViewModel;
                        if (targetvm == null || targetvm.GensenZeigakuType.Value == GensenZeigakuType.Non) continue; // targetvmがnullと源泉税が部分同性しない設定は計算対象外とする
                        if (targetvm.GensenZeigaku.Value == null) continue; // 源泉税コントロールの値がnullの場合は計算対象外とする
                        if (!targetvm.IsGensenzeiControlVisible()) { return UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Properties.Resources.Message004_M022, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK; }
                    }
                    return true;
            }
        }

        private LayoutBase _detailLayout;

        /// <summary>
        /// Falls back to the layout of the founder's first form until a layout is assigned.
        /// </summary>
        public LayoutBase DetailLayout
        {
            get
            {
                if (this._detailLayout == null)
                    this._detailLayout = this.Founder.Forms[0].Layout;
                return this._detailLayout;
            }
            set
            {
                this._detailLayout = value;
            }
        }

        private LayoutBase _totalLayout;
        /// <summary>
        /// Loads the standard 集計表 layout on first read. If loading fails, it logs the error and
        /// returns null, and the load is tried again on the next read.
        /// </summary>
        public LayoutBase TotalLayout
        {
            get
            {
                if (this._totalLayout == null)
                {
                    try
                    {
                        this._totalLayout = Presentation.Dialog.FormTypeHelper.GetStandardLayout(FormType.集計表);
                    }
                    catch (Exception e)
                    {
                        this.Founder.Logger.Error("ファイルが読み込めませんせんでした。", e.Message);
                    }
                }
                return this._totalLayout;
            }
            set
            {
                this._totalLayout = value;
            }
        }

        private bool _pageRangeInitialized;
        /// <summary>
        /// With resetPrintRange true, the preview returns to job 0 and the next PageDataChanged
        /// does a full page-range reset. The rebuild itself is queued on the dispatcher.
        /// </summary>
        public void UpdatePreviewData(bool resetPrintRange = false)
        {
            if (resetPrintRange)
            {
                this._pageRangeInitialized = false;
                this.CurrentJobIndex = 0;
            }
            this.IsUpdatingPreviewData = true;
            DeleyInvokeDispather(this.UpdatePreviewContent);
        }

        /// <summary>
        /// Acts only when the top option area is a PrintOptionViewModel. If the founder accepts the
        /// layout, the layout tab selects it; otherwise the selector buttons are set back to match
        /// the form type.
        /// </summary>
        public void ChangeLayout(bool isTotal)
        {
            var layout = isTotal ? this.TotalLayout : this.DetailLayout;
            var layoutOptionPane = this.Founder.TopOptionAreaViewModel as PrintOptionViewModel;
            if (layoutOptionPane != null)
            {
                if (this.Founder.SelectLayout(layout))
                {
                    var layoutTab = layoutOptionPane.LayoutOptionTabs.OfType<LayoutTabViewModel>().AsEnumerable().FirstOrDefault();
                    if (layoutTab != null) layoutTab.SelectLayoutItem(layout);
                }
                else
                {
                    this.UpdateFormSelector();
                }
            }
        }

        /// <summary>
        /// True only while this class sets the selector buttons itself.
        /// </summary>
        public bool UpdateNestinglFlg { get; private set; }
        public void UpdateFormSelector()
        {
            this.UpdateNestinglFlg = true;
            switch (this.Founder.FormType)
            {
                case FormType.Detailed: this._formSelector.ButtonSelectDetail.IsChecked = true; break;
                case FormType.集計表: this._formSelector.ButtonSelectTotal.IsChecked = true; break;
                default: break;
            }
            this.UpdateNestinglFlg = false;
        }

        /// <summary>
        /// Empty before the content is initialised and after PreviewTidy.
        /// </summary>
        public string LayoutName
        {
            get
            {
                if (this._viewsForms == null) return string.Empty;
                return this._viewsForms.AsEnumerable().First().Layout.LayoutName;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            var h = this.PropertyChanged;
            if (h != null)
            {
                h(this, args);
            }
        }

        /// <summary>
        /// True only when more than one writer is registered.
        /// </summary>
        public static bool IsRegisterPrinterDriver()
        {
            var count = IWriterUtil.GetAllWriters().Count();
            return count > 1;
        }


        public IEnumerable<int> PrintRange
        {
            get { return _printRange; }
            set { this._printRange = value; }
        }

        /// <summary>
        /// Read from the founder's PrintPreviewPageCount setting on every access.
        /// </summary>
        public int PageMaxCountInJob
        {
            get { return PrintPreviewPageCountHelper.ToPageCount(this.Founder.PrintPreviewPageCount); }
        }

        /// <summary>
        /// Total pages of all forms, at least 1. Any failure, such as _viewsForms being null, also
        /// gives 1.
        /// </summary>
        public int PageCount
        {
            get
            {
                try
                {
                    var pageCount = this._viewsForms.Sum(f => f.PageCount);
                    return (pageCount == 0) ? 1 : pageCount;
                }
                catch { return 1; }
            }
        }

        /// <summary>
        /// Zero-based index of the last job. On failure it returns 1.
        /// </summary>
        public int LastJobIndex
        {
            get
            {
                try
                {
                    return this.GetViewCount(this._viewsForms) - 1;
                }
                catch { return 1; }
            }
        }

        /// <summary>
        /// Zero-based job being shown. It is changed by the paging methods, by the print enumerator
        /// and by UpdatePreviewData(true).
        /// </summary>
        public int CurrentJobIndex { get; private set; }

        /// <summary>
        /// Ignored while printing or when already at the last job. Otherwise it blocks the UI
        /// thread, pumping messages every 100 ms until the preview reports the new job, then
        /// requests a collection.
        /// </summary>
        public void NextJobPage()
        {
            if (this.PrintCommandButtonViewModel.IsPrinting) return;
            if (this.CurrentJobIndex == this.LastJobIndex) return;
            this.CurrentJobIndex += 1;
            this.IsPageDataOK = false;
            this.PrintCommandButtonViewModel.Refresh();
            this.UpdatePreviewData();
            while (!this.IsPageDataOK) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(100); }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
        }

        /// <summary>
        /// Mirrors NextJobPage in the other direction, stopping at job 0.
        /// </summary>
        public void PreviewJobPage()
        {
            if (this.PrintCommandButtonViewModel.IsPrinting) return;
            if (this.CurrentJobIndex == 0) return;
            this.CurrentJobIndex -= 1;
            this.IsPageDataOK = false;
            this.PrintCommandButtonViewModel.Refresh();
            this.UpdatePreviewData();
            while (!this.IsPageDataOK) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(100); }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
        }
    }
}
