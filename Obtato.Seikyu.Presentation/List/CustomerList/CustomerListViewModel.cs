/*
 * Loads every customer record through the DAO, wraps each in a CustomerViewModel, and shows a
 * filtered subset in a grid with a detail panel beside it. Three collections hold this state
 * together: _modelList holds the raw models used for frecency scoring, _allCustomerList holds
 * every wrapped row, and CustomerList holds what the search panel's query lets through. Loading
 * runs on a worker thread, and the result comes back through BeginInvoke to ExecuteRefreshList,
 * which filters the rows, builds a fresh detail panel and re-enables commands. Edits arrive from
 * the detail panel's SaveEvent, from inline grid saves, and from Mediator messages sent by other
 * screens, and each of these updates the collections directly. Deletion runs on its own worker
 * thread, and while it runs, IsDeleting blocks the output commands and closing. Label printing,
 * address-book and invoice output, CSV export and the column and panel layout persisted in the
 * registry are handled here as well.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    /// <summary>
    /// ViewModel of 得意先一覧
    /// </summary>
    public class CustomerListViewModel : ListViewModelBase<Customer>
    {
        /// <summary>
        /// 得意先台帳
        /// </summary>
        private const string CUSTOMER_CSV = "得意先台帳.csv";

        #region プロパティ

        #region 自前プロパティ

        #region Service Property

        /// <summary>
        /// 郵便番号参照処理
        /// </summary>
        [Dependency]
        public IZipService ZipService
        {
            get
            {
                return _zipService;
            }

            set
            {
                // Assigning the same instance returns early, and no change notification is raised
                // in either case. The service is copied into the detail panel and into each row
                // only when they are created, so a later assignment does not reach rows that
                // already exist.
                if (ReferenceEquals(_zipService, value))
                {
                    return;
                }

                _zipService = value;
            }
        }

        /// <summary>
        /// CSV処理
        /// </summary>
        [Dependency]
        public ICsvService CsvService { get; set; }

        /// <summary>
        /// ファイルシステム
        /// </summary>
        [Dependency]
        public IFileSystemService FileSystemService { get; set; }

        #endregion

        /// <summary>
        /// 詳細エリア
        /// </summary>
        public CustomerDetailViewModel DetailPanel
        {
            get
            {
                return _detailPanel;
            }

            set
            {
                // There is no equality check, so assigning a new panel always subscribes it and
                // raises a notification, even when the value is null.
                _detailPanel = value;
                if (_detailPanel != null)
                {
                    // The weak wrapper routes saves made in the panel to SaveCustomer without the
                    // panel's event keeping this list alive. ExecuteRefreshList assigns a new
                    // panel on every reload, and each new panel is subscribed here.
                    _detailPanel.SaveEvent += EventHandlerUtils.MakeWeak<DetailPanelEditEventArgs<CustomerViewModel>>(
                        new EventHandler<DetailPanelEditEventArgs<CustomerViewModel>>(SaveCustomer),
                        eh => _detailPanel.SaveEvent -= eh);
                    // The panel receives the logger, dialog service and zip service this list
                    // holds at the moment of assignment, so those must already be injected;
                    // ExecuteRefreshList only assigns the panel after loading, when they are.
                    _detailPanel.Logger = Logger;
                    _detailPanel.DialogService = DialogService;
                    _detailPanel.ZipService = ZipService;
                }

                NotifyPropertyChanged(_detailPanelChangedEventArgs);
            }
        }

        /// <summary>
        /// 表示リスト
        /// </summary>
        public ObservableCollection<CustomerViewModel> CustomerList
        {
            get
            {
                return _customerList;
            }

            set
            {
                // SearchCustomer replaces the whole collection on every filter, so bindings see a
                // new instance rather than item-level changes. OnDispose disposes the rows held by
                // this field.
                _customerList = value;
                NotifyPropertyChanged(_customerListChangedEventArgs);
            }
        }

        /// <summary>
        /// スクロール対象
        /// </summary>
        public CustomerViewModel ScrollTarget
        {
            get
            {
                return _scrollTarget;
            }

            set
            {
                // Set by SaveCustomer and CopyRowCommandExecute to the row just added or saved, so
                // the view can scroll to it.
                _scrollTarget = value;
                NotifyPropertyChanged(_scrollTargetChangedEventArgs);
            }
        }
        #endregion #自前プロパティ

        /// <summary>
        /// SaveCustomer sets this after a save so the view can return focus to the grid.
        /// </summary>
        public bool IsGridFocus
        {
            get
            {
                return _isGridFocus;
            }

            set
            {
                _isGridFocus = true;
                NotifyPropertyChanged(_isGridFocusChangedEventArgs);
            }
        }

        /// <summary>
        /// 検索パネル表示切替えコマンド
        /// </summary>
        public ICommand ShowSearchPanelCommand { get; private set; }

        /// <summary>
        /// 検索パネル
        /// </summary>
        public CustomerSearchPanelViewModel SearchPanel { get; private set; }

        /// <summary>
        /// 得意先検索パネルが表示中であるか取得する。
        /// </summary>
        public bool IsShowSearchPanel
        {
            get
            {
                return _isShowSearchPanel;
            }
            set
            {
                // The notification is raised only on an actual change, so bindings see one event
                // per toggle.
                if (_isShowSearchPanel != value)
                {
                    _isShowSearchPanel = value;
                    NotifyPropertyChanged(_isShowSearchPanelChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// 画面がロードされたことによるフォーカス状態であるか取得する。
        /// </summary>
        public bool IsLoadedFocus
        {
            // Defaults to true in its field. The constructor turns it off when the search panel is
            // restored as visible, because the panel's clear button then takes the initial focus.
            get
            {
                return _isLoadedFocus;
            }
            set
            {
                if (_isLoadedFocus != value)
                {
                    _isLoadedFocus = value;
                    NotifyPropertyChanged(_isLoadedFocusChangedEventArgs);
                }
            }
        }

        #region AddCommand
        /// <summary>
        /// Created lazily on first access and cached. Its CanExecute returns false while a delete
        /// is running.
        /// </summary>
        private SimpleCommand<object, object> _printLabelCommand;
        public SimpleCommand<object, object> PrintLabelCommand
        {
            get
            {
                if (_printLabelCommand != null)
                {
                    return _printLabelCommand;
                }

                _printLabelCommand = new SimpleCommand<object, object>(
                    x => !IsDeleting,
                    PrintLabelCommandClick);
                return _printLabelCommand;
            }
        }
        /// <summary>
        /// Collects the models behind the selected rows and prepares the label-printing form with
        /// them. The form is opened as a new workspace only when a printer driver is registered;
        /// otherwise an error message is shown and nothing opens.
        /// </summary>
        private void PrintLabelCommandClick(object sender)
        {
            // With no selection there is nothing to print, so no form is resolved.
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                return;
            }

            List<Customer> customerList = new List<Customer>();
            foreach (DataRecord record in SelectedRecords)
            {
                // Each selected grid record is expected to carry a CustomerViewModel as its
                // DataItem, and its Model is what the form receives.
                customerList.Add((record.DataItem as CustomerViewModel).Model);
            }

            var viewModel = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
            viewModel.InitializePrintCustomerLabels(customerList);
            // The form is already initialized at this point, but the check happens before it
            // becomes visible, so a missing driver leaves no half-open workspace.
            if (viewModel.IsRegisterPrinterDriver() == false)
            {
                UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Resources.Message004_M043, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The main window listens for this message and inserts the form as a workspace, with
            // this list passed as the source.
            Mediator.Instance.NotifyColleagues<InsertWorkspaceArgs>("InsertWorkspaceMessage", new InsertWorkspaceArgs(this, viewModel));
        }
        #endregion

        #region AddressbookOutputCommand
        private SimpleCommand<object, object> _addressbookOutputCommand;
        /// <summary>
        /// Same lazy creation and delete-time guard as PrintLabelCommand.
        /// </summary>
        public SimpleCommand<object, object> AddressbookOutputCommand
        {
            get
            {
                if (_addressbookOutputCommand != null)
                {
                    return _addressbookOutputCommand;
                }

                _addressbookOutputCommand = new SimpleCommand<object, object>(
                    x => !IsDeleting,
                    AddressbookOutputCommandClick);
                return _addressbookOutputCommand;
            }
        }
        /// <summary>
        /// Works in two phases. First it writes the selected customers into a temporary XML file;
        /// then it hands that file to the IAtenaService module. A failure in either phase is logged
        /// and shown as a message, and the second phase always restores the modal state.
        /// </summary>
        private void AddressbookOutputCommandClick(object sender)
        {
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                return;
            }

            Logger.Info("住所録の書き出し");

            string addressBookFile;
            string addressBookFileXml;
            try
            {
                // MakeAddressBook throws if the settings query returns no rows. That exception
                // lands in the catch below and is reported as a file-creation failure.
                var addressBook = MakeAddressBook();

                var xs = new CustomerInfoXMLSerializer();
                // GetTempFileName creates an empty .tmp file, which is renamed to .xml so that the
                // path the serializer writes to, and that the module later receives, carries the
                // .xml extension.
                addressBookFile = Path.GetTempFileName();
                addressBookFileXml = Path.ChangeExtension(addressBookFile, ".xml");
                File.Move(addressBookFile, addressBookFileXml);
                xs.Write(addressBook, addressBookFileXml);
            }
            catch (Exception err)
            {
                Logger.Error(err, "住所録データファイルの作成に失敗");
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.MessageCommon_M001, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                IAtenaService atena = UnitySingleton.Instance.Container.Resolve<IAtenaService>();
                // The main window is put into a modal state around the external call, and the
                // finally block turns it back off on both success and failure.
                Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", true);

                // The temporary file is deleted as soon as this call returns or throws, so it
                // lives only for the duration of the call.
                atena.RunAddressBook(addressBookFileXml);
            }
            catch (Exception err)
            {
                Logger.Error(err, "宛名出力モジュールの呼び出しに失敗");
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.MessageCommon_M002, MessageBoxButton.OK, MessageBoxImage.Hand);
                // On failure the file is removed here before returning, because the deletion at
                // the end of the method is skipped.
                File.Delete(addressBookFileXml);
                return;
            }
            finally
            {
                Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", false);
            }

            File.Delete(addressBookFileXml);
        }
        #endregion

        #region InvoiceOutputCommand
        private SimpleCommand<object, object> _invoiceOutputCommand;
        /// <summary>
        /// Same lazy creation and delete-time guard as the other output commands. The getter name
        /// differs from the field name, and the view binds to this property name as written.
        /// </summary>
        public SimpleCommand<object, object> InovoiceOutputCommand
        {
            get
            {
                if (_invoiceOutputCommand != null)
                {
                    return _invoiceOutputCommand;
                }

                _invoiceOutputCommand = new SimpleCommand<object, object>(
                    x => !IsDeleting,
                    InvoiceOutputCommandClick);
                return _invoiceOutputCommand;
            }
        }
        /// <summary>
        /// Extends the address-book flow with a second temporary file for invoice settings. The
        /// address-book XML is written first, then the settings file is created and loaded, and
        /// both files go to RunInvoice. Each failure path deletes whichever temporary files already
        /// exist.
        /// </summary>
        private void InvoiceOutputCommandClick(object sender)
        {
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                return;
            }

            Logger.Info("送り状の書き出し");

            string addressBookFile;
            string addressBookFileXml;
            AddressBook addressBook;
            CustomerInfoXMLSerializer xs;
            try
            {
                addressBook = MakeAddressBook();

                xs = new CustomerInfoXMLSerializer();
                addressBookFile = Path.GetTempFileName();
                addressBookFileXml = Path.ChangeExtension(addressBookFile, ".xml");
                File.Move(addressBookFile, addressBookFileXml);
                xs.Write(addressBook, addressBookFileXml);
            }
            catch (Exception err)
            {
                Logger.Error(err, "住所録データファイルの作成に失敗");
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.MessageCommon_M001, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            InvoiceInfoXMLManager manager = new InvoiceInfoXMLManager();
            string invoiceInfoFile;
            string invoiceInfoFileXml;
            try
            {
                // Like the address-book file, this starts as an empty temporary file renamed to
                // .xml, and the manager's Load is pointed at that fresh path.
                invoiceInfoFile = Path.GetTempFileName();
                invoiceInfoFileXml = Path.ChangeExtension(invoiceInfoFile, ".xml");
                File.Move(invoiceInfoFile, invoiceInfoFileXml);
                manager.Load(invoiceInfoFileXml);
            }
            catch (Exception err)
            {
                Logger.Error(err, "送り状設定情報ファイルの作成に失敗");
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.MessageCommon_M001, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Only the address-book file exists yet at this point, so it is the only file
                // removed here.
                File.Delete(addressBookFileXml);
                return;
            }

            try
            {
                IAtenaService atena = UnitySingleton.Instance.Container.Resolve<IAtenaService>();
                // Modal state is held for the duration of the external call, and the finally block
                // releases it on every path.
                Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", true);

                atena.RunInvoice(addressBookFileXml, invoiceInfoFileXml);
            }
            catch (Exception err)
            {
                Logger.Error(err, "宛名出力モジュールの呼び出しに失敗");
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.MessageCommon_M002, MessageBoxButton.OK, MessageBoxImage.Hand);
                File.Delete(addressBookFileXml);
                File.Delete(invoiceInfoFileXml);
                return;
            }
            finally
            {
                Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", false);
            }

            // After the module returns, the manager saves back to the same settings path, and then
            // both temporary files are deleted.
            manager.Save(invoiceInfoFileXml);
            File.Delete(addressBookFileXml);
            File.Delete(invoiceInfoFileXml);
        }
        #endregion
        #endregion プロパティ

        #region フィールド
        /// <summary>
        /// Starts as true so a normal load gives initial focus. The constructor sets it to false
        /// when the search panel is restored as visible.
        /// </summary>
        private bool _isLoadedFocus = true;
        /// <summary>
        /// These argument objects are created once by the static constructor and shared by every
        /// instance, so property notifications allocate nothing.
        /// </summary>
        private static PropertyChangedEventArgs _detailPanelChangedEventArgs;
        private static PropertyChangedEventArgs _customerListChangedEventArgs;
        private static PropertyChangedEventArgs _scrollTargetChangedEventArgs;
        private static PropertyChangedEventArgs _isGridFocusChangedEventArgs;
        private static PropertyChangedEventArgs _isShowSearchPanelChangedEventArgs;
        private static PropertyChangedEventArgs _isLoadedFocusChangedEventArgs;
        /// <summary>
        /// Holds the raw models that FrecencyManager.SetFrecencyWithRating scores. ReadCustomerFile
        /// replaces it on each load, and additions and deletions keep it in step.
        /// </summary>
        private List<Customer> _modelList = new List<Customer>();
        /// <summary>
        /// The unfiltered set of rows. SearchCustomer always filters from here, so rows hidden by a
        /// search still exist and reappear when the criteria change.
        /// </summary>
        private List<CustomerViewModel> _allCustomerList = new List<CustomerViewModel>();
        private IZipService _zipService;
        private CustomerDetailViewModel _detailPanel;
        private ObservableCollection<CustomerViewModel> _customerList;
        private CustomerViewModel _scrollTarget;
        private bool _isGridFocus;
        bool _isShowSearchPanel;
        #endregion

        #region 初期化

        /// <summary>
        /// プロパティ変更通知の引数を生成します。
        /// </summary>
        static CustomerListViewModel()
        {
            // Each argument is built from a property expression, so the notified name follows the
            // property if it is renamed.
            _detailPanelChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.DetailPanel);
            _customerListChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.CustomerList);
            _scrollTargetChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.ScrollTarget);
            _isGridFocusChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.IsGridFocus);
            _isShowSearchPanelChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.IsShowSearchPanel);
            _isLoadedFocusChangedEventArgs = ObservableHelper.CreateArgs<CustomerListViewModel>(x => x.IsLoadedFocus);
        }

        /// <summary>
        /// このクラスのデフォルトのコンストラクタです。
        /// </summary>
        public CustomerListViewModel()
            : this(UnitySingleton.Instance.Container)
        {
        }

        /// <summary>
        /// 得意先一覧画面ViewModelのコンストラクタです。
        /// </summary>
        /// <param name="container">Unityコンテナ</param>
        public CustomerListViewModel(IUnityContainer container)
            : base()
        {
            ////Title
            DisplayName = "得意先台帳";
            // Selects the help topic opened from this screen.
            Topic = HelpTopic.CustomerList;

            ////AlwaysShowFields
            AlwaysShowFields = "CustomerCode,CustomerName";

            ////DisplayIconUri
            DisplayIconUri = new Uri("/Resources/Images/TabIcon/CustomersMenuIcon.ico", UriKind.RelativeOrAbsolute);

            ////Mediator
            Mediator.Instance.RegisterHandler<ListAddArgs<CustomerListViewModel>>("AddCustomerListWorkspaceMessage", CheckDuplicate);
            // Other screens push newly created customers with AddCustomerMessage, and request a
            // reload on the caller's thread with RefreshCustomerMessageInSync. The duplicate-check
            // handler registered just above answers GetDuplicateViewModel.
            Mediator.Instance.RegisterHandler<List<Customer>>("AddCustomerMessage", AddCustomerViewModel);
            Mediator.Instance.RegisterHandler<Action>("RefreshCustomerMessageInSync", RefreshCustomerListInSync);

            ////検索パネル
            SearchPanel = container.Resolve<CustomerSearchPanelViewModel>();
            // Every change to the search criteria re-runs the filter through the weak handler, so
            // the panel does not keep this list alive.
            SearchPanel.CriteriaChanged += EventHandlerUtils.MakeWeak<EventArgs>(
                new EventHandler<EventArgs>(SearchCustomer),
                eh => SearchPanel.CriteriaChanged -= eh);

            ////検索表示パネル表示切替えコマンド
            ShowSearchPanelCommand = new SimpleCommand<object, object>(
                x => !IsDisableCommand,
                parameter =>
                {
                    // The command does not toggle the flag itself; it acts on the value it finds
                    // and then persists that value.
                    Logger.Info("検索パネル表示切り替え");
                    // When the panel is shown, focus goes to its clear button. When it is hidden,
                    // its clear-condition command is executed.
                    if (_isShowSearchPanel)
                    {
                        SearchPanel.ClearButtonFocus = true;
                    }
                    else
                    {
                        // 検索条件をクリアする
                        SearchPanel.ClearSearchConditionCommand.Execute(null);
                    }

                    // Stores the state that the constructor reads back on the next start.
                    RegistoryService.TryWriteBool(RegistoryKey.StateShowCustomerSearch, _isShowSearchPanel);
                });

            // 検索パネルの表示状態を復帰する。
            bool isShowSearch;
            // The result of the read is ignored, and whatever value lands in isShowSearch becomes
            // the initial panel state.
            container.Resolve<IRegistoryService>().TryReadBool(RegistoryKey.StateShowCustomerSearch, out isShowSearch);
            IsShowSearchPanel = isShowSearch;
            // When the panel starts visible, the load-time focus flag is cleared, and
            // OnLoadedCommand's after-action gives focus to the panel's clear button instead.
            if (IsShowSearchPanel)
            {
                IsLoadedFocus = false;
            }

            int height = 0;
            // When the read fails, the error is logged and height keeps its initial 0, which is
            // then applied anyway.
            if (!container.Resolve<IRegistoryService>().TryReadInt(RegistoryKey.StateDetailPanelHeightCustomer, out height))
            {
                container.Resolve<ILogger>().Error(Resources.Log_RegReadError + "<key:{0}>", RegistoryKey.StateDetailPanelHeightCustomer.Name.ToString());
            }

            SetDetailPanelHeight(height);
        }

        /// <summary>
        /// Broadcasts a request that reaches CheckDuplicate on every registered customer list,
        /// including this one. The first other instance with a workspace records itself, so the
        /// result is that instance, or null when none is open.
        /// </summary>
        public override IWorkspace GetDuplicateViewModel()
        {
            ListAddArgs<CustomerListViewModel> args = new ListAddArgs<CustomerListViewModel>(this);
            Mediator.Instance.NotifyColleagues("AddCustomerListWorkspaceMessage", args);
            return args.DuplicateViewModel;
        }
        #endregion

        #region コマンド処理
        protected override void OnLoadedCommand(object param)
        {
            // Loading runs only on the first Loaded event; later events, such as re-showing the
            // tab, only keep IsLoaded true.
            if (IsLoaded == false)
            {
                Logger.Info("得意先台帳表示");
                // Tells the base class which registry key holds the detail-panel visibility for
                // this screen.
                StateShowCustomerDetailKey = RegistoryKey.StateShowCustomerDetail;
                // Commands stay disabled until ExecuteRefreshList re-enables them, and
                // IsOnClosingExecute uses this flag with the wait cursor to detect closing during
                // a load.
                IsDisableCommand = true;
                SearchPanel.IsEnableClear = false;
                if (_zipService != null)
                {
                    try
                    {
                        // A failure is only logged, and the list still loads without postal-code
                        // lookup.
                        _zipService.Initialize();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "郵便番号辞書がありません。");
                    }
                }

                // This runs on the UI thread after the rows are in place, which re-enables the
                // clear button and, when the search panel is visible, gives it focus.
                Action afterAction = () =>
                {
                    SearchPanel.IsEnableClear = true;
                    if (IsShowSearchPanel)
                    {
                        SearchPanel.ClearButtonFocus = true;
                    }
                };

                RefreshList(afterAction);
            }

            IsLoaded = true;
        }

        /// <summary>
        /// Starts a worker thread for the data read and queues the UI update back with BeginInvoke.
        /// The column settings and the wait cursor are applied right after the thread starts,
        /// usually before the data arrives; ExecuteRefreshList restores the cursor only while it is
        /// still the wait cursor.
        /// </summary>
        private void RefreshList(Action afterAction)
        {
            Thread thread = new Thread(() =>
            {
                // This read happens off the UI thread. Only the BeginInvoke block below touches
                // the bound collections.
                ObservableCollection<CustomerViewModel> customers = ReadCustomerFile();

                this.BeginInvoke(new Action(() =>
                {
                    ExecuteRefreshList(customers);
                    if (afterAction != null)
                    {
                        afterAction();
                    }
                }));
            });
            thread.Start();

            // テーブルの表示設定
            ReadRegistry();

            CursorManager.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// Unlike RefreshList, this reads the data on the caller's thread and blocks it. The list
        /// update and afterAction are still queued with BeginInvoke, so they run after this method
        /// returns.
        /// </summary>
        private void RefreshCustomerListInSync(Action afterAction)
        {
            ObservableCollection<CustomerViewModel> customers = ReadCustomerFile();

            this.BeginInvoke(new Action(() =>
            {
                ExecuteRefreshList(customers);
                if (afterAction != null)
                {
                    afterAction();
                }
            }));
        }

        /// <summary>
        /// Replaces the full row set, applies the current search, and then builds a new detail
        /// panel showing the total count. If closing began during the load, it stops after
        /// filtering and leaves commands disabled.
        /// </summary>
        private void ExecuteRefreshList(IList<CustomerViewModel> customers)
        {
            _allCustomerList = new List<CustomerViewModel>(customers);
            // Filtering runs before DetailPanel is replaced, so on the first load SearchCustomer
            // skips the count update, and the count is set explicitly below.
            SearchCustomer();
            if (IsClosingWhenLoading)
            {
                return;
            }

            ReadShowDetailRegistry();

            DetailPanel = new CustomerDetailViewModel(null, false);
            DetailPanel.IsCountView = true;
            DetailPanel.IsAllCount = true;
            // This is the count of the filtered list, not of every loaded customer.
            DetailPanel.SelectedCount = CustomerList.Count;

            IsDisableCommand = false;
            if (CursorManager.Cursor == Cursors.Wait)
            {
                CursorManager.Cursor = CursorManager.PrevCursor;
            }
        }

        /// <summary>
        /// 列の表示が切り替わった時のコマンド変更
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnVisibilityChangedCommand(EventToCommandArgs e)
        {
            // Persists a column's visibility when the user shows or hides it. The grid column's
            // label selects the registry key, so any column label not listed here throws
            // NotSupportedException.
            if (e == null)
            {
                return;
            }

            Logger.Info("列の表示切り替え");
            var args = e.EventArgs as FieldVisibilityChangedEventArgs;
            if (args == null)
            {
                return;
            }

            RegistoryKey registoryKey;
            switch (args.Field.Label.ToString())
            {
                case "得意先名カナ":
                    registoryKey = RegistoryKey.StateCustomerColumnShowCustomerNameKana;
                    break;
                case "郵便番号":
                    registoryKey = RegistoryKey.StateCustomerColumnShowZip;
                    break;
                case "住所1":
                    registoryKey = RegistoryKey.StateCustomerColumnShowAddress1;
                    break;
                case "住所2":
                    registoryKey = RegistoryKey.StateCustomerColumnShowAddress2;
                    break;
                case "TEL":
                    registoryKey = RegistoryKey.StateCustomerColumnShowTel;
                    break;
                case "FAX":
                    registoryKey = RegistoryKey.StateCustomerColumnShowFax;
                    break;
                case "役職":
                    registoryKey = RegistoryKey.StateCustomerColumnShowPosition;
                    break;
                case "部署":
                    registoryKey = RegistoryKey.StateCustomerColumnShowDepartment;
                    break;
                case "担当者":
                    registoryKey = RegistoryKey.StateCustomerColumnShowContactPerson;
                    break;
                case "敬称":
                    registoryKey = RegistoryKey.StateCustomerColumnShowTitle;
                    break;
                case "評価":
                    registoryKey = RegistoryKey.StateCustomerColumnShowRating;
                    break;
                case "メモ":
                    registoryKey = RegistoryKey.StateCustomerColumnShowMemo;
                    break;
                case "更新日時":
                    registoryKey = RegistoryKey.StateCustomerColumnShowDateUpdated;
                    break;
                case "作成日時":
                    registoryKey = RegistoryKey.StateCustomerColumnShowDateCreated;
                    break;
                default:
                    throw new NotSupportedException(string.Format("不明なカラム：{0}", args.Field.Label.ToString()));
            }

            // Stores true only for Visible. ReadRegistry reads these same keys on the next load to
            // rebuild HiddenColumns.
            RegistoryService.TryWriteBool(registoryKey, args.NewVisibility == Visibility.Visible);
        }
        #endregion

        /// <summary>
        /// Drives the detail panel from the selection. No selection shows the count of listed rows;
        /// one selection shows that row in read mode; several show their count. For example, with 3
        /// rows selected, IsAllCount becomes false and SelectedCount becomes 3.
        /// </summary>
        protected override void OnSlectedChanged(SelectedRecordCollection records)
        {
            // DetailPanel is dereferenced without a check, so this relies on ExecuteRefreshList
            // having already created it.
            if (records == null || records.Count == 0)
            {
                DetailPanel.IsCountView = true;
                DetailPanel.IsAllCount = true;
                DetailPanel.SelectedCount = CustomerList.Count;
                return;
            }

            if (records.Count == 1)
            {
                var item = ((DataRecord)records[0]).DataItem as CustomerViewModel;
                DetailPanel.IsCountView = false;
                DetailPanel.SelectedViewModel = item;
                DetailPanel.IsEditMode = false;
            }
            else
            {
                DetailPanel.IsCountView = true;
                DetailPanel.IsAllCount = false;
                DetailPanel.SelectedCount = records.Count;
            }
        }

        /// <summary>
        /// Handles saves from inline grid edits. The model is stamped with the current time,
        /// written through the DAO's UpdateWithoutFrecency, and then shown in the detail panel.
        /// </summary>
        protected override void SaveCommandFromList(object sender, EventArgs e)
        {
            Logger.Info("一覧編集-編集確定");

            var item = sender as CustomerViewModel;
            if (item != null)
            {
                item.Model.DateUpdated = DateTime.Now;
                DaoManager.GetDao<ICustomerDao>().UpdateWithoutFrecency(item.Model);
                DetailPanel.SelectedViewModel = item;
            }
        }

        /// <summary>
        /// お気に入りコマンド実行
        /// </summary>
        /// <param name="parameter">評価</param>
        protected override void ChangeRatingCommandExecute(object parameter)
        {
            // The rating arrives as any object and is parsed from its string form; for example "3"
            // becomes 3, and a non-numeric value does nothing.
            if (parameter == null)
            {
                return;
            }

            int rating;
            if (!int.TryParse(parameter.ToString(), out rating))
            {
                return;
            }

            if (SelectedRecords == null)
            {
                return;
            }

            // Every selected row gets the same rating.
            foreach (Record record in SelectedRecords)
            {
                var dr = (DataRecord)record;
                var item = dr.DataItem as CustomerViewModel;
                if (item != null)
                {
                    item.CustomerRating.SetRating(rating);
                    // The detail panel shows a single customer only when exactly one row is
                    // selected, so only then is its rating display refreshed.
                    if (SelectedRecords.Count == 1)
                    {
                        DetailPanel.CustomerRating.UpdateRatingDisplay(item.CustomerRating.Value, item.CustomerRating.IsAutoRating);
                    }
                }
            }
        }

        /// <summary>
        /// 新規コマンド実行
        /// </summary>
        /// <param name="sender"></param>
        protected override void NewRowCommandExecute(object sender)
        {
            // Clears the selection before the panel switches to new-entry mode, which keeps the
            // selection handler from overwriting the blank form.
            IsSelectedRecordClear = true;
            IsShowDetailPanel = true;
            DetailPanel.IsCountView = false;

            DetailPanel.CancelFocus = true;
            // The first argument is null, so the panel has no existing row to fill from.
            DetailPanel.SetDetailData(null, true);
            DetailPanel.CustomerCodeFocus = true;
        }

        /// <summary>
        /// 編集コマンド実行
        /// </summary>
        /// <param name="sender"></param>
        protected override void EditRowCommandExecute(object sender)
        {
            // Editing applies only to a single selected row; any other count is ignored.
            if (SelectedRecords.Count != 1)
            {
                return;
            }

            IsShowDetailPanel = true;
            DetailPanel.SelectedViewModel = ((DataRecord)SelectedRecords[0]).DataItem as CustomerViewModel;
            DetailPanel.IsCountView = false;
            DetailPanel.IsEditMode = true;
            DetailPanel.CustomerCodeFocus = true;
        }

        /// <summary>
        /// 複製コマンド実行
        /// </summary>
        /// <param name="sender"></param>
        protected override void CopyRowCommandExecute(object sender)
        {
            // Builds a new Customer from the selected one field by field, so the creation and
            // update timestamps are not carried over. The copy is written to the data file first,
            // and the row is added to the grid only when that write succeeds.
            Logger.Info("複製");
            if (SelectedRecords.Count != 1)
            {
                return;
            }

            var item = ((DataRecord)SelectedRecords[0]).DataItem as CustomerViewModel;
            if (item == null)
            {
                return;
            }

            Customer model = new Customer();
            model.Address1 = item.Model.Address1;
            model.Address2 = item.Model.Address2;
            model.ContactPerson = item.Model.ContactPerson;
            // The customer code is copied unchanged, so the new record starts with the same code
            // as its source.
            model.CustomerCode = item.Model.CustomerCode;
            model.CustomerKana = item.Model.CustomerKana;
            // The suffix is six characters long. For example, a 44-character name becomes 50
            // characters and takes the suffix, while a 45-character name is copied without it.
            if (item.Model.CustomerName.Length + " - コピー".Length <= 50)
            {
                model.CustomerName = item.Model.CustomerName + " - コピー";
            }
            else
            {
                model.CustomerName = item.Model.CustomerName;
            }
            model.Department = item.Model.Department;
            model.Fax = item.Model.Fax;
            model.Memo = item.Model.Memo;
            model.Position = item.Model.Position;
            model.Rating = item.Model.Rating;
            model.Tel = item.Model.Tel;
            model.Title = item.Model.Title;
            model.UserDefined = item.Model.UserDefined;
            model.Zip = item.Model.Zip;
            model.FrecencyScore = item.Model.FrecencyScore;
            model.UsedCount = item.Model.UsedCount;
            model.UsedDates = item.Model.UsedDates;

            // AddModelToFile reports failure with false, and in that case nothing is added to the
            // lists.
            if (!AddModelToFile(model))
            {
                return;
            }

            var newItem = CreateListItem(model);
            // The copy goes into both the visible list and the full list, so it stays in the grid
            // after the next filter.
            CustomerList.Add(newItem);
            _allCustomerList.Add(newItem);

            IsReSort = true;

            ////新しい行を編集中としてマーク
            ScrollTarget = newItem;
        }

        /// <summary>
        /// 削除コマンド実行
        /// </summary>
        /// <param name="sender"></param>
        protected override void DeleteRowCommandExecute(object sender)
        {
            // Asks for confirmation, then deletes the selected customers on a worker thread while
            // IsDeleting blocks the output commands and closing.
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                return;
            }

            if (DialogService.ShowG901("得意先") != MessageBoxResult.Yes)
            {
                return;
            }

            Logger.Info("削除");
            // Set before the thread starts, so IsOnClosingExecute refuses to close from this point
            // on.
            IsDeleting = true;

            // 別スレッドで実行
            Thread th = new Thread((() =>
            {
                List<CustomerViewModel> selectedItems = new List<CustomerViewModel>();
                foreach (DataRecord record in SelectedRecords)
                {
                    var item = record.DataItem as CustomerViewModel;
                    if (item != null)
                    {
                        selectedItems.Add(item);
                    }
                }

                // Each customer is deleted separately. Rows whose DeleteListData call returns
                // false stay in every list.
                foreach (CustomerViewModel target in selectedItems)
                {
                    Action action = null;
                    if (DeleteListData(target.Model, "得意先"))
                    {
                        // The visible collection is bound to the grid, so its removal goes through
                        // Invoke on the UI thread, while the two plain lists are changed on the
                        // worker thread.
                        action = () => CustomerList.Remove(target);
                        Invoke(action);
                        _modelList.Remove(target.Model);
                        _allCustomerList.Remove(target);
                    }
                }

                // After all deletions, the UI thread leaves edit mode, re-filters, clears the
                // deleting flag, restores the cursor, re-enables commands and clears the
                // selection.
                this.BeginInvoke(new Action(() =>
                {
                    DetailPanel.IsEditMode = false;
                    SearchCustomer();

                    IsDeleting = false;
                    // カーソルを「待ち」から戻す
                    if (CursorManager.Cursor == Cursors.Wait)
                    {
                        CursorManager.Cursor = CursorManager.PrevCursor;
                    }

                    IsDisableCommand = false;
                    if (SearchPanel != null)
                    {
                        SearchPanel.IsEnableClear = true;
                    }

                    // 一覧の選択をクリアする
                    Invoke(new Action(() => { IsAllSelected = false; }));
                }));
            }));

            // The wait cursor and disabled commands set below are undone by the completion block
            // above.
            th.Start();
            ////Note: カーソルを砂時計にする
            CursorManager.Cursor = Cursors.Wait;
            ////Note: ファンクション使用不可
            IsDisableCommand = true;
            if (SearchPanel != null)
            {
                SearchPanel.IsEnableClear = false;
            }
        }

        /// <summary>
        /// 詳細エリア表示切替コマンド
        /// </summary>
        /// <param name="sender"></param>
        protected override void ShowDetailCommandExecute(object sender)
        {
            // Only the flag is flipped, and the panel's visibility follows through the base class.
            Logger.Info("詳細枠表示切り替え");
            IsShowDetailPanel = !IsShowDetailPanel;
        }

        /// <summary>
        /// CSVエクスポート
        /// </summary>
        /// <param name="sender"></param>
        protected override void ExportCsvCommandExecute(object sender)
        {
            // Exports only the selected rows to a CSV file the user chooses. The starting
            // directory comes from the registry, and falls back to the key's default and then to
            // the Personal folder.
            Logger.Info("CSVエクスポート（得意先台帳）;");
            string initPath;
            try
            {
                initPath = RegistoryService.ReadString(RegistoryKey.StateExchangePath);
            }
            catch
            {
                initPath = RegistoryKey.StateExchangePath.Default.ToString();
            }

            // A remembered directory that no longer exists is replaced with the user's Personal
            // folder.
            if (!FileSystemService.DirectoryExists(initPath))
            {
                initPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            string filePath = CUSTOMER_CSV;

            // The modal state covers only the save dialog, not the file write that follows.
            Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", true);
            var result = DialogService.ShowSaveDialog(
                  Properties.Resources.CsvSaveDialogTitle,
                  Properties.Resources.CsvSaveDialogDefaultExtensions,
                  Properties.Resources.CsvSaveDialogFilter,
                  initPath,
                  ref filePath);
            Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", false);

            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            CursorManager.Cursor = Cursors.Wait;
            // The chosen directory is stored before the write, so it is remembered even if the
            // export fails.
            RegistoryService.TryWriteString(RegistoryKey.StateExchangePath, FileSystemService.GetDirectoryName(filePath));

            try
            {
                try
                {
                    PerformanceLogger.StartTime("得意先台帳 Export");
                    List<Customer> selectedList = new List<Customer>();
                    // Only selected rows are exported; with nothing selected, an empty list is
                    // passed to the CSV service.
                    foreach (DataRecord record in SelectedRecords)
                    {
                        var item = record.DataItem as CustomerViewModel;
                        if (item != null)
                        {
                            selectedList.Add(item.Model);
                        }
                    }

                    CsvService.OutputCustomerCsv(filePath, selectedList);
                    PerformanceLogger.EndTime("得意先台帳 Export");
                    DialogService.Show(
                        string.Format(Resources.Message005_M001, "得意先"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                catch (Exception err)
                {
                    // A write failure is logged and shown to the user and is not rethrown, so the
                    // cursor is restored by the outer finally.
                    Logger.Error(err, Properties.Resources.Log_FileWriteError, err.Message);
                    DialogService.ShowG903("CSVファイル", err.Message);
                }
            }
            finally
            {
                if (CursorManager.Cursor == Cursors.Wait)
                {
                    CursorManager.Cursor = CursorManager.PrevCursor;
                }
            }
        }

        /// <summary>
        /// 閉じる（×ボタン、ALT＋F4でウインドウが閉じる時に実行されるコマンド）
        /// </summary>
        /// <param name="sender"></param>
        /// <returns>False = キャンセル</returns>
        protected override bool IsOnClosingExecute()
        {
            // A disabled-command state with a wait cursor and no delete means a load is still
            // running. IsClosingWhenLoading is set so the ReadCustomerFile loop stops early and
            // ExecuteRefreshList skips the panel setup.
            if (IsDeleting == false && IsDisableCommand == true && CursorManager.Cursor == Cursors.Wait)
            {
                CursorManager.Cursor = CursorManager.PrevCursor;
                IsClosingWhenLoading = true;
            }

            // Closing is refused while the delete thread is running.
            if (IsDeleting)
            {
                return false;
            }

            // With no detail panel shown, or no edit in progress, there is nothing to save and the
            // window closes.
            if (IsShowDetailPanel == false || DetailPanel.IsEditMode == false)
            {
                ////正常に終了
                return true;
            }

            // No closes without saving and Cancel keeps the window open; any other answer goes on
            // to validation and saving.
            MessageBoxResult messageBoxResult = DialogService.ShowG907("得意先");

            if (messageBoxResult == MessageBoxResult.No)
            {
                ////正常に終了
                return true;
            }
            else if (messageBoxResult == MessageBoxResult.Cancel)
            {
                ////閉じる処理をキャンセル
                return false;
            }

            ////必須入力チェック
            if (!DetailPanel.IsRequiredDataValid())
            {
                // When required data is missing, the user is told, focus goes to the customer-name
                // field, and closing is cancelled.
                DialogService.ShowG906("得意先名");
                DetailPanel.CustomerNameFocus = true;
                ////閉じる処理をキャンセル
                return false;
            }

            // 上書き保存をする
            return DetailPanel.Save();
        }

        /// <summary>
        /// 終了時の情報、終了時・切り替え時・再ロード時の情報を取得する
        /// </summary>
        protected override void WriteRegistry()
        {
            // The panel height is saved only while the panel is shown; a write failure is logged
            // and does not block the other steps.
            if (IsShowDetailPanel)
            {
                // 詳細枠情報を取得
                int height = GetDetailPanelHeight();
                if (!RegistoryService.TryWriteInt(RegistoryKey.StateDetailPanelHeightCustomer, height))
                {
                    Logger.Error(Resources.Log_RegWriteError + "<key:{0}>", RegistoryKey.StateDetailPanelHeightCustomer.Name.ToString());
                }
            }
        }

        protected override void OnDispose()
        {
            // Disposes the rows held in the current CustomerList, then runs the base class
            // disposal.
            if (_customerList != null)
            {
                foreach (CustomerViewModel item in _customerList)
                {
                    item.Dispose();
                }
            }

            base.OnDispose();
        }

        /// <summary>
        /// レジストリ情報を取得します
        /// </summary>
        private void ReadRegistry()
        {
            // Rebuilds HiddenColumns from the 14 visibility flags that
            // OnColumnVisibilityChangedCommand writes; each flag that reads false adds that
            // column's name. For example, when only zip and memo read false, the result is
            // "CustomerZip,CustomerMemo".
            bool customerKana;
            bool zip;
            bool address1;
            bool address2;
            bool tel;
            bool fax;
            bool position;
            bool department;
            bool contactPerson;
            bool title;
            bool rating;
            bool memo;
            bool dateUpdated;
            bool dateCreated;

            List<String> hiddenColumns = new List<string>();
            // The return values of these reads are ignored, and each out value is used as written
            // by the service.
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowCustomerNameKana, out customerKana);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowZip, out zip);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowAddress1, out address1);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowAddress2, out address2);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowTel, out tel);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowFax, out fax);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowPosition, out position);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowDepartment, out department);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowContactPerson, out contactPerson);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowTitle, out title);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowRating, out rating);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowMemo, out memo);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowDateUpdated, out dateUpdated);
            RegistoryService.TryReadBool(RegistoryKey.StateCustomerColumnShowDateCreated, out dateCreated);

            // フィールド名ではなくカラム名なので注意
            if (!customerKana)
            {
                hiddenColumns.Add("CustomerKana");
            }

            if (!zip)
            {
                hiddenColumns.Add("CustomerZip");
            }

            if (!address1)
            {
                hiddenColumns.Add("CustomerAddress1");
            }

            if (!address2)
            {
                hiddenColumns.Add("CustomerAddress2");
            }

            if (!tel)
            {
                hiddenColumns.Add("CustomerTel");
            }

            if (!fax)
            {
                hiddenColumns.Add("CustomerFax");
            }

            if (!position)
            {
                hiddenColumns.Add("CustomerPosition");
            }

            if (!department)
            {
                hiddenColumns.Add("CustomerDepartment");
            }

            if (!contactPerson)
            {
                hiddenColumns.Add("CustomerContactPerson");
            }

            if (!title)
            {
                hiddenColumns.Add("CustomerTitle");
            }

            if (!rating)
            {
                hiddenColumns.Add("CustomerRating");
            }

            if (!memo)
            {
                hiddenColumns.Add("CustomerMemo");
            }

            if (!dateUpdated)
            {
                // The date columns are named by their model path rather than by a
                // Customer-prefixed name.
                hiddenColumns.Add("Model.DateUpdated");
            }

            if (!dateCreated)
            {
                hiddenColumns.Add("Model.DateCreated");
            }
           
            HiddenColumns = String.Join(",", hiddenColumns.ToArray());
        }

        /// <summary>
        /// Replaces _modelList with every customer from the DAO, scores them, and wraps each one
        /// for the grid. It runs on RefreshList's worker thread or on the caller's thread in the
        /// sync refresh. An exception ends the read and returns the rows built so far, possibly
        /// none.
        /// </summary>
        private ObservableCollection<CustomerViewModel> ReadCustomerFile()
        {
            var customerList = new ObservableCollection<CustomerViewModel>();

            try
            {
                _modelList = DaoManager.GetDao<ICustomerDao>().GetQuery().ToList();

                FrecencyManager.SetFrecencyWithRating(_modelList);
                int countInLoop = 0;
                foreach (Customer item in _modelList)
                {
                    customerList.Add(CreateListItem(item));
                    countInLoop++;

                    // This check lets a close during loading stop the loop after the current item.
                    if (IsClosingWhenLoading)
                    {
                        break;
                    }
                    
                    // DoEvents runs after every 100th item; with 250 customers it runs twice,
                    // after the 100th and the 200th.
                    if (countInLoop == 100)
                    {
                        countInLoop = 0;
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch
            {
            }

            return customerList;
        }

        /// <summary>
        /// Maps each selected customer, in selection order, to a Person for the address-book XML,
        /// and adds a header built from the first settings record's user info. Each entry gets
        /// ContactType "1".
        /// </summary>
        private AddressBook MakeAddressBook()
        {
            List<Customer> customerList = new List<Customer>();
            foreach (DataRecord record in SelectedRecords)
            {
                // Each selected record must carry a CustomerViewModel. Any failure here propagates
                // to the caller's catch, which shows the file-creation error.
                customerList.Add((record.DataItem as CustomerViewModel).Model);
            }

            Person[] data = new Person[customerList.Count];
            for (int i = 0; i < customerList.Count; i++)
            {
                data[i] = new Person();
                data[i].Code = customerList[i].CustomerCode;
                data[i].Name = customerList[i].ContactPerson;
                data[i].Suffix = customerList[i].Title;
                data[i].OfficeMemo = customerList[i].Memo;
                data[i].ContactType = "1";
                data[i].OfficeAddressCode = customerList[i].Zip;
                data[i].OfficeAddress1 = customerList[i].Address1;
                data[i].OfficeAddress2 = customerList[i].Address2;
                data[i].OfficePhone = customerList[i].Tel;
                data[i].OfficeFAX = customerList[i].Fax;
                data[i].Oranization = customerList[i].CustomerName;
                data[i].OranizationHurigana = customerList[i].CustomerKana;
                data[i].Department = customerList[i].Department;
                data[i].JobTitle = customerList[i].Position;
            }

            Header header = new Header();
            ////自社情報取得
            ISettingDao settingDao = UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<ISettingDao>();
            if (settingDao != null)
            {
                // First throws when the settings query returns no rows, and the output commands
                // report that as a file-creation failure.
                UserInfo yc = settingDao.GetQuery().AsEnumerable().Take(1).First().UserInfo;
                header.CompanyName = yc.BusinessName;
                header.CompanyAddressCode = yc.Zip;
                header.CompanyAddress1 = yc.Address1;
                header.CompanyAddress2 = yc.Address2;
                header.CompanyPhone = yc.Tel;
            }

            var addressBook = new AddressBook();
            addressBook.Company = header;
            addressBook.Data = data;
            return addressBook;
        }

        #region 明細処理系メソッド

        /// <summary>
        /// 得意先を保存します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCustomer(object sender, DetailPanelEditEventArgs<CustomerViewModel> e)
        {
            // The sender is expected to be the edited Customer model, and the event carries the
            // row being edited, or null for a new entry. New entries are written to the file and
            // added to the lists; existing ones are stamped and saved. Both paths end by marking
            // the row as the scroll target.
            if (!(sender is Customer))
            {
                return;
            }

            if (e == null)
            {
                return;
            }

            CustomerViewModel target = e.ChangeTarget;
            if (target == null)
            {
                // A missing target means there is no existing row, so a new wrapper is built
                // around the sent model.
                target = CreateListItem(sender as Customer);
            }

            if (e.IsAdd)
            {
                ////新規
                ////モデルを書き込もうとしてみる
                _modelList.Add(target.Model);
                FrecencyManager.SetFrecencyWithRating(_modelList);
                if (!AddModelToFile(sender as Customer))
                {
                    _modelList.Remove(target.Model);
                    throw new Exception();
                }

                ////一覧に追加
                CustomerList.Add(target);
                _allCustomerList.Add(target);
            }
            else
            {
                ////保存
                (sender as Customer).DateUpdated = DateTime.Now;
                // A false result from SaveChanged is turned into an exception, and the list is
                // left unchanged.
                if (!SaveChanged(sender as Customer, "得意先"))
                {
                    throw new Exception();
                }
            }

            IsReSort = true;

            ////新しい行を編集中としてマーク
            ScrollTarget = target;
            IsGridFocus = true;
        }

        /// <summary>
        /// 得意先Vo型から表示リスト型に変換
        /// </summary>
        /// <param name="model"></param>
        /// <returns>表示リスト型</returns>
        private CustomerViewModel CreateListItem(Customer model)
        {
            // Every row receives this list's dialog service, zip service and logger at creation,
            // so later changes to those properties do not reach existing rows.
            CustomerViewModel vm = new CustomerViewModel()
            {
                Model = model,
                DialogService = this.DialogService,
                ZipService = this.ZipService,
                Logger = this.Logger,
            };
            // Inline saves and rating changes from each row come back here through weak handlers,
            // so the rows do not keep this list alive.
            vm.SaveCommand += EventHandlerUtils.MakeWeak<EventArgs>(new EventHandler<EventArgs>(SaveCommandFromList), eh => vm.SaveCommand -= eh);
            vm.RefreshRatingEvent += EventHandlerUtils.MakeWeak<EventArgs>(new EventHandler<EventArgs>(OnRefreshRating), eh => vm.RefreshRatingEvent -= eh);

            return vm;
        }

        /// <summary>
        /// 評価完了時のイベントを受け取る
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">未使用</param>
        private void OnRefreshRating(object sender, EventArgs e)
        {
            // Ignores its arguments and re-scores every loaded model, because a rating change can
            // shift the scores of other rows.
            FrecencyManager.SetFrecencyWithRating(_modelList);
        }

        /// <summary>
        /// 重複画面チェック
        /// </summary>
        /// <param name="args">重複管理パラメータ</param>
        private void CheckDuplicate(ListAddArgs<CustomerListViewModel> args)
        {
            // Does nothing if another instance has already answered, or if this one has no
            // workspace yet.
            if (args.DuplicateViewModel != null || IsNotSetWorkspace)
            {
                return;
            }

            // The instance that asked records null for itself, so only a different open list is
            // reported as the duplicate.
            args.SetDulicateViewModel(ReferenceEquals(args.Source, this) ? null : this);
        }
        #endregion

        /// <summary>
        /// 検索実行
        /// </summary>
        /// <param name="sender">show</param>
        /// <param name="args">EventArgs</param>
        private void SearchCustomer(object sender, EventArgs args)
        {
            // Adapter that lets the search panel's CriteriaChanged event run the parameterless
            // search.
            SearchCustomer();
        }

        /// <summary>
        /// 得意先検索実行
        /// </summary>
        private void SearchCustomer()
        {
            // Runs the search panel's query over every row and replaces CustomerList with the
            // matches, then sets the detail panel's count to the number of matches when a panel
            // exists.
            Logger.Info("検索実行");
            if (_allCustomerList != null)
            {
                var filteredCustomers =
                    SearchPanel.BuildSearchQuery(_allCustomerList.AsQueryable()).ToList();
                CustomerList = new ObservableCollection<CustomerViewModel>(filteredCustomers);
                if (DetailPanel != null)
                {
                    DetailPanel.SelectedCount = CustomerList.Count;
                }
            }
        }

        /// <summary>
        /// 得意先一覧Viewmodelへの追加
        /// </summary>
        /// <param name="addList">得意先Voリスト</param>
        private void AddCustomerViewModel(List<Customer> addList)
        {
            // Before the first load, CustomerList is null and added customers are ignored; the
            // later load reads them from the DAO anyway.
            if (CustomerList == null)
            {
                return;
            }

            // The models are scored before their rows are created.
            _modelList.AddRange(addList);
            FrecencyManager.SetFrecencyWithRating(_modelList);
            foreach (var item in addList)
            {
                var newItem = CreateListItem(item);
                // New rows are appended to the visible list without passing through the search
                // panel's query.
                CustomerList.Add(newItem);
                _allCustomerList.Add(newItem);
            }

            // Re-scores every model again after the rows are added, then sets IsReSort, as the
            // other add paths do.
            OnRefreshRating(null, null);
            IsReSort = true;
        }
    }
}
