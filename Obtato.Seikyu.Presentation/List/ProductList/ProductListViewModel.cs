/*
 * Drives the product ledger list screen. It loads every product and the tax types on a background
 * thread and wraps each product in a row view model. The rows are then filtered through the search
 * panel into the bound ProductList. Grid selection, the detail panel and the unit-update panel are
 * kept in step: selection changes switch the detail panel between a count view and a single-item
 * view, and saves from the grid or the detail panel go to the product DAO and refresh the tax-type
 * search list. Mediator messages let other screens add products, request refreshes or clear the
 * selection. Column visibility, search-panel state and detail height are persisted through the
 * registry service, and IsDisableCommand with a wait cursor blocks commands while loading or
 * deleting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Unity;
using Unity.Injection;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.PresentationCore.ViewModels;

using System.IO;
using System.Text;
using System.Windows.Forms;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// Implements IProductViewModelSelectable so the unit-update panel, which receives this
    /// instance as its Selectable, can read the current selection through SelectedViewModels.
    /// </summary>
    public class ProductListViewModel : ListViewModelBase<Product>, IProductViewModelSelectable
    {
        #region フィールド

        /// <summary>
        /// The detail panel is replaced by a new instance on every ExecuteRefreshList, and the
        /// property setter wires each new instance to this list.
        /// </summary>
        private ProductDetailViewModel _detailPanel;
        /// <summary>
        /// Holds the filtered rows bound to the grid. SearchProducts replaces it with a new
        /// collection; copy, add and delete change it in place.
        /// </summary>
        private ObservableCollection<ProductViewModel> _productList;
        /// <summary>
        /// Holds every loaded row, unfiltered. It stays null until the first load completes, and
        /// SearchProducts does nothing while it is null.
        /// </summary>
        private List<ProductViewModel> _allProductList;
        /// <summary>
        /// Holds the Product models read by ReadProductFile. It is passed to FrecencyManager for
        /// rating recalculation, and adds and deletes keep it in step with the rows.
        /// </summary>
        private List<Product> _modelList;

        /// <summary>
        /// The PropertyChangedEventArgs fields are built once in the static constructor, so each
        /// notification reuses the same instance.
        /// </summary>
        private static PropertyChangedEventArgs _detailPanelChangedEventArgs;

        private static PropertyChangedEventArgs _productListChangedEventArgs;

        private bool _isShowSearchPanel;
        private static PropertyChangedEventArgs _isShowSearchPanelChangedEventArgs;

        /// <summary>
        /// Starts true. The constructor sets it to false when the search panel is shown at startup,
        /// so the initial focus can go to the search panel instead of the grid.
        /// </summary>
        private bool _isLoadedFocus = true;
        private static PropertyChangedEventArgs _isLoadedFocusChangedEventArgs;

        /// <summary>
        /// Has no backing field because IsShowWorkPanel is computed. These args are raised whenever
        /// one of its inputs changes.
        /// </summary>
        private static PropertyChangedEventArgs _isShowWorkPanelChangedEventArgs;

        private static PropertyChangedEventArgs _scrollTargetChangedEventArgs;
        /// <summary>
        /// Set after a copy, a save or an in-grid edit so the grid can scroll to the affected row.
        /// </summary>
        private ProductViewModel _scrollTarget;

        private bool _isGridFocus;
        private static PropertyChangedEventArgs _isGridFocusChangedEventArgs;

        #endregion

        #region プロパティ

        public ProductDetailViewModel DetailPanel
        {
            get { return _detailPanel; }
            // Each assignment hands the logger and dialog service to the new panel and subscribes
            // SaveProduct to its SaveEvent through EventHandlerUtils.MakeWeak, which is given the
            // lambda that unsubscribes it.
            set
            {
                _detailPanel = value;
                NotifyPropertyChanged(_detailPanelChangedEventArgs);
                // The change notification is raised before this check, so assigning null still
                // notifies but skips the wiring.
                if (_detailPanel != null)
                {
                    _detailPanel.Logger = Logger;
                    _detailPanel.DialogService = DialogService;
                    _detailPanel.SaveEvent += EventHandlerUtils.MakeWeak<DetailPanelEditEventArgs<ProductViewModel>>(
                        this.SaveProduct, eh => _detailPanel.SaveEvent -= eh);
                }
            }
        }

        /// <summary>
        /// Maps the grid's selected records to their row view models. It returns an empty sequence
        /// when SelectedRecords is null, and records that are not DataRecords or whose DataItem is
        /// not a ProductViewModel are dropped by the OfType filters.
        /// </summary>
        public IEnumerable<ProductViewModel> SelectedViewModels
        {
            get
            {
                return (this.SelectedRecords == null) ? new ProductViewModel[0].AsEnumerable() :
                    (from o in this.SelectedRecords.OfType<DataRecord>().Select(o => o.DataItem).OfType<ProductViewModel>()
                     where o != null
                     select o);
            }
        }

        public ICommand ShowSearchPanelCommand { get; private set; }

        public ICommand ShowUpdateUnitPanelCommand { get; private set; }

        public ProductSearchPanelViewModel SearchPanel { get; private set; }

        public ProductUnitUpdateViewModel UnitUpdatePanel { get; private set; }

        /// <summary>
        /// Acts only on a real change. When a registry service is present, the new state is written
        /// to StateShowProductSearch so the next screen opening can restore it.
        /// </summary>
        public bool IsShowSearchPanel
        {
            get { return _isShowSearchPanel; }
            set
            {
                if (_isShowSearchPanel != value)
                {
                    _isShowSearchPanel = value;
                    NotifyPropertyChanged(_isShowSearchPanelChangedEventArgs);
                    if (this.RegistoryService != null)
                    {
                        this.RegistoryService.TryWriteBool(RegistoryKey.StateShowProductSearch, value);
                    }
                }
            }
        }

        public bool IsLoadedFocus
        {
            get { return _isLoadedFocus; }
            set
            {
                if (_isLoadedFocus != value)
                {
                    _isLoadedFocus = value;
                    NotifyPropertyChanged(_isLoadedFocusChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// True when the detail panel is shown or when the unit-update panel exists and is visible.
        /// Change notifications come from PostSetIsShowDetailPanel and from the handler the
        /// constructor attaches to the unit-update panel.
        /// </summary>
        public bool IsShowWorkPanel
        {
            get { return (this.IsShowDetailPanel || (this.UnitUpdatePanel != null && this.UnitUpdatePanel.IsVisible)); }
        }

        /// <summary>
        /// Called by the base class after IsShowDetailPanel changes. It raises IsShowWorkPanel
        /// because that property depends on the flag.
        /// </summary>
        protected override void PostSetIsShowDetailPanel()
        {
            base.PostSetIsShowDetailPanel();
            NotifyPropertyChanged(_isShowWorkPanelChangedEventArgs);
        }

        public ObservableCollection<ProductViewModel> ProductList
        {
            get { return _productList; }
            set
            {
                // Skipped only for the same instance. SearchProducts always builds a new
                // collection, so every search raises the notification.
                if (ReferenceEquals(_productList, value))
                {
                    return;
                }
                _productList = value;
                NotifyPropertyChanged(_productListChangedEventArgs);
            }
        }

        /// <summary>
        /// Has no equality check, so assigning the same row again still raises the notification and
        /// can scroll to it once more.
        /// </summary>
        public ProductViewModel ScrollTarget
        {
            get { return _scrollTarget; }
            set
            {
                _scrollTarget = value;
                NotifyPropertyChanged(_scrollTargetChangedEventArgs);
            }
        }

        /// <summary>
        /// The notification is raised on every assignment, even though the stored value does not
        /// change, so each set can prompt the view again.
        /// </summary>
        public bool IsGridFocus
        {
            get { return _isGridFocus; }
            set
            {
                // true固定（フォールバックが必要なため）
                _isGridFocus = true;
                NotifyPropertyChanged(_isGridFocusChangedEventArgs);
            }
        }

        /// <summary>
        /// Injected by the container through the Dependency attribute and used only by
        /// ReadTaxTypeItemList, which runs on the background load thread.
        /// </summary>
        [Dependency]
        public ITaxTypeUtility TaxTypeUtility { get; set; }

        /// <summary>
        /// Rebuilt on each asynchronous refresh. It is the base of every row's TaxTypeItemList and
        /// is passed to each new detail panel.
        /// </summary>
        public List<TaxTypeItem> DefaultTaxTypeList { get; private set; }

        /// <summary>
        /// Holds the logically deleted tax types. CreateListItem adds one to a row's list only when
        /// that row's product refers to it.
        /// </summary>
        public List<TaxTypeItem> LogicalDeleteTaxTypeList { get; private set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Builds the cached change args from property expressions, so renaming a property keeps
        /// its notification name in step.
        /// </summary>
        static ProductListViewModel()
        {
            _detailPanelChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.DetailPanel);
            _productListChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.ProductList);
            _isShowSearchPanelChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.IsShowSearchPanel);
            _isLoadedFocusChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.IsLoadedFocus);
            _isShowWorkPanelChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.IsShowWorkPanel);
            _scrollTargetChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.ScrollTarget);
            _isGridFocusChangedEventArgs = ObservableHelper.CreateArgs<ProductListViewModel>(x => x.IsGridFocus);
        }

        /// <summary>
        /// Used when no container is supplied: it takes the container from UnitySingleton and runs
        /// the injection constructor.
        /// </summary>
        public ProductListViewModel() :
            this(UnitySingleton.Instance.Container)
        {
        }

        /// <summary>
        /// Runs in this order: sets the display settings, registers the mediator handlers, resolves
        /// and wires both panels, creates the commands, then restores the search-panel flag and the
        /// detail-panel height from the registry.
        /// </summary>
        [InjectionConstructor]
        public ProductListViewModel(IUnityContainer container)
        {
            this.DisplayName = "商品台帳";
            this.Topic = HelpTopic.ProductLedger_ProductLedger; // ヘルプトピック
            this.AlwaysShowFields = "ProductCode,ProductName";
            this.DisplayIconUri = new Uri("/Resources/Images/TabIcon/ProductsMenuIcon.ico", UriKind.RelativeOrAbsolute);

            // メッセージ受信設定
            Mediator.Instance.RegisterHandler<ListAddArgs<ProductListViewModel>>(
                "AddProductListWorkspaceMessage", this.CheckDuplicate);
            // Other screens send a list of newly registered products here, and AddProductViewModel
            // appends them to this screen.
            Mediator.Instance.RegisterHandler<List<Product>>(
                "AddProductMessage", this.AddProductViewModel);
            Mediator.Instance.RegisterHandler<Action>(
                "RefreshProductMessage", this.RefreshProductList);
            // The in-sync variant reads the products on the calling thread, but the list update
            // still goes through BeginInvoke.
            Mediator.Instance.RegisterHandler<Action>(
                "RefreshProductMessageInSync", RefreshProductListInSync);

            // The message passes an optional callback; OnCsvExported clears the grid selection and
            // then runs it.
            Mediator.Instance.RegisterHandler<Action>("RefreshSelectedStatusMessage", OnCsvExported);

            this.SearchPanel = container.Resolve<ProductSearchPanelViewModel>();
            // Every change of the search criteria reruns SearchProducts on the loaded rows.
            this.SearchPanel.CriteriaChanged += EventHandlerUtils.MakeWeak<EventArgs>(this.SearchProducts,
                eh => this.SearchPanel.CriteriaChanged -= eh);

            this.UnitUpdatePanel = container.Resolve<ProductUnitUpdateViewModel>();
            // Giving the panel this instance lets it read the current selection when UpdateStatus
            // runs.
            this.UnitUpdatePanel.Selectable = this;
            this.UnitUpdatePanel.PropertyChanged += (sender, args) =>
            {
                // Builds args on each event only to get the IsVisible property name, then forwards
                // the change as an IsShowWorkPanel notification.
                if (args.PropertyName == ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsVisible).PropertyName)
                {
                    NotifyPropertyChanged(_isShowWorkPanelChangedEventArgs);
                }
            };

            this.ShowSearchPanelCommand = new SimpleCommand<object, object>
                (x => !this.IsDisableCommand,
                 parameter =>
                 {
                     // The toggle button has already flipped the flag: true means the panel has
                     // just been shown.
                     if (_isShowSearchPanel)         // 非表示時に実行
                     {
                         // The panel is now shown, so focus moves to its clear button.
                         this.SearchPanel.ClearButtonFocus = true;
                     }
                     else
                     {
                         // The panel is now hidden, so its search conditions are reset through its
                         // clear command.
                         this.SearchPanel.ClearSearchConditionCommand.Execute(null);
                     }
                 });

            this.ShowUpdateUnitPanelCommand = new SimpleCommand<object, object>
                (x => !this.IsDisableCommand,
                 parameter =>
                 {
                     // An edit in progress in the detail panel is cancelled before the unit-update
                     // panel takes over. This uses DetailPanel, which is first created when the
                     // list load completes.
                     if (this.DetailPanel.IsEditMode)
                     {
                         this.DetailPanel.CancelCommand.Execute(null);
                     }
                     // Setting IsVisible raises the panel's PropertyChanged, and the handler from
                     // the constructor turns that into an IsShowWorkPanel notification.
                     this.UnitUpdatePanel.IsVisible = true;
                     this.UnitUpdatePanel.UpdateStatus();
                     this.UnitUpdatePanel.TaxRadioButtonFocus = true;
                 });

            bool isShowSearch;
            IRegistoryService registory = (IRegistoryService)container.Resolve(typeof(IRegistoryService));
            // Reads through a locally resolved registry service. The setter below persists the
            // value only when this.RegistoryService is already set.
            registory.TryReadBool(RegistoryKey.StateShowProductSearch, out isShowSearch);
            this.IsShowSearchPanel = isShowSearch;

            // 初期表示時に、検索パネルが表示ならば、検索パネルへフォーカスを設定する
            if (this.IsShowSearchPanel)
            {
                this.IsLoadedFocus = false;
            }

            int height = 0;
            // A failed read is only logged. SetDetailPanelHeight is still called with whatever
            // value TryReadInt left in height.
            if (!registory.TryReadInt(RegistoryKey.StateDetailPanelHeightProduct, out height))
            {
                container.Resolve<Slf.ILogger>().Error(Resources.Log_RegReadError + "<key:{0}>", RegistoryKey.StateDetailPanelHeightProduct.Name.ToString());
            }
            this.SetDetailPanelHeight(height);
        }

        /// <summary>
        /// Broadcasts a request that every open product list receives in CheckDuplicate. The first
        /// other instance with a workspace records itself in args, and the result is null when none
        /// does.
        /// </summary>
        public override IWorkspace GetDuplicateViewModel()
        {
            var args = new ListAddArgs<ProductListViewModel>(this);
            Mediator.Instance.NotifyColleagues("AddProductListWorkspaceMessage", args);
            return args.DuplicateViewModel;
        }

        #endregion

        #region 表示イベント処理

        /// <summary>
        /// Runs the load only on the first Loaded event. The search panel's clear button stays
        /// disabled until the refresh callback re-enables it, and the callback focuses that button
        /// when the search panel is shown.
        /// </summary>
        protected override void OnLoadedCommand(object param)
        {
            if (!this.IsLoaded)
            {
                Logger.Info("商品台帳表示");
                this.SearchPanel.IsEnableClear = false;
                RefreshProductList(
                    () =>
                    {
                        this.SearchPanel.IsEnableClear = true;
                        if (this.IsShowSearchPanel)
                        {
                            this.SearchPanel.ClearButtonFocus = true;
                        }
                    });
            }
            this.IsLoaded = true;
        }

        /// <summary>
        /// 商品リストの表示を行います。(非同期処理）
        /// </summary>
        /// <param name="afterAction">処理完了後に処理するAction</param>
        private void RefreshProductList(Action afterAction)
        {
            // Tax types are read before products because CreateListItem, called from
            // ReadProductFile, copies DefaultTaxTypeList into each row. BeginInvoke moves the list
            // update and the callback to the UI thread.
            Thread thread = new Thread(
                () =>
                {
                    this.ReadTaxTypeItemList();
                    ObservableCollection<ProductViewModel> products = this.ReadProductFile();
                    this.BeginInvoke(
                        new Action(() =>
                        {
                            ExecuteRefreshList(products);
                            if (afterAction != null)
                            {
                                afterAction();
                            }
                        }));
                });
            thread.Start();
            // Runs on the calling thread while the background read is still going, so the
            // hidden-column settings are in place before the rows arrive.
            ReadRegistry();

            if (CursorManager.Cursor != Cursors.Wait)
            {
                CursorManager.Cursor = Cursors.Wait;
            }
            // Commands stay disabled until ExecuteRefreshList re-enables them on the UI thread.
            this.IsDisableCommand = true; // 画面内全ボタンを無効化
        }

        /// <summary>
        /// 商品リストの表示を行います。(同期処理）
        /// </summary>
        /// <param name="afterAction">処理完了後に処理するAction</param>
        private void RefreshProductListInSync(Action afterAction)
        {
            // Does not reread the tax types; the rows reuse the lists from the last asynchronous
            // refresh. It neither sets the wait cursor nor disables commands.
            ObservableCollection<ProductViewModel> products = this.ReadProductFile();
            this.BeginInvoke(
                new Action(() =>
                {
                    ExecuteRefreshList(products);
                    if (afterAction != null)
                    {
                        afterAction();
                    }
                }));
        }

        /// <summary>
        /// 商品リストの表示を実行する
        /// </summary>
        /// <param name="products">商品リスト</param>
        private void ExecuteRefreshList(IList<ProductViewModel> products)
        {
            // Must be set before ReadShowDetailRegistry below, which reads the detail-panel
            // visibility through this key.
            this.StateShowCustomerDetailKey = RegistoryKey.StateShowProductDetail;

            // Copies the list, so later adds and removes on _allProductList leave the loaded
            // collection untouched.
            this._allProductList = new List<ProductViewModel>(products);
            this.SearchPanel.RefreshTaxTypeSearchList(this._allProductList);
            // The search runs before the closing check, so ProductList is filled even when the
            // screen is closing during the load.
            this.SearchProducts();

            // When closing interrupted the load, the method stops here. Commands stay disabled,
            // and the cursor was already restored by IsOnClosingExecute.
            if (this.IsClosingWhenLoading)
            {
                return;
            }

            this.ReadShowDetailRegistry();

            // Each refresh creates a new detail panel with the current tax-type lists. The
            // DetailPanel setter wires its logger, dialog service and save handler.
            this.DetailPanel = new ProductDetailViewModel(null, false, this.DefaultTaxTypeList, this.LogicalDeleteTaxTypeList);

            this.DetailPanel.IsCountView = true;
            this.DetailPanel.IsAllCount = true;
            // Nothing is selected after a refresh, so the panel starts in count view showing the
            // total number of filtered rows.
            this.DetailPanel.SelectedCount = this.ProductList.Count;

            this.IsDisableCommand = false;

            // The cursor is restored only if it is still the wait cursor, so a cursor set
            // elsewhere is left alone.
            if (CursorManager.Cursor == Cursors.Wait)
            {
                CursorManager.Cursor = CursorManager.PrevCursor;
            }
        }

        /// <summary>
        /// CSVエクスポートを実行した際の動作設定（画面遷移の検知）
        /// </summary>
        private void OnCsvExported(Action afterAction)
        {
            // Marshalled to the UI thread because the message can arrive from elsewhere.
            // IsSelectedRecordClear asks the base list to drop the grid selection before the
            // callback runs.
            this.BeginInvoke(
                new Action(() =>
                {
                    this.IsSelectedRecordClear = true;
                    if (afterAction != null)
                    {
                        afterAction();
                    }
                }));
        }

        /// <summary>
        /// 列の表示切り替えボタン押下時の処理
        /// </summary>
        protected override void OnColumnVisibilityChangedCommand(EventToCommandArgs e)
        {
            // Ignores calls without args and events that are not field-visibility changes.
            if (e == null)
                return;

            FieldVisibilityChangedEventArgs args = e.EventArgs as FieldVisibilityChangedEventArgs;
            if (args == null)
                return;

            Logger.Info("列の表示切り替え");

            RegistoryKey registory;
            // Maps the column label text to its registry key. Only these nine labels are accepted,
            // and any other label throws NotSupportedException, so a new hideable column needs a
            // case here and a matching entry in ReadRegistry.
            switch (args.Field.Label.ToString())
            {
                case "商品名カナ":
                    registory = RegistoryKey.StateProductColumnShowProductNameKana;
                    break;
                case "単位":
                    registory = RegistoryKey.StateProductColumnShowUnit;
                    break;
                case "税込単価":
                    registory = RegistoryKey.StateProductColumnShowEachWithTax;
                    break;
                case "税抜単価":
                    registory = RegistoryKey.StateProductColumnShowEachWithoutTax;
                    break;
                case "課税区分":
                    registory = RegistoryKey.StateProductColumnShowTaxClass;
                    break;
                case "評価":
                    registory = RegistoryKey.StateProductColumnShowRating;
                    break;
                case "メモ":
                    registory = RegistoryKey.StateProductColumnShowMemo;
                    break;
                case "更新日時":
                    registory = RegistoryKey.StateProductColumnShowDateUpdated;
                    break;
                case "作成日時":
                    registory = RegistoryKey.StateProductColumnShowDateCreated;
                    break;
                default:
                    throw new NotSupportedException(String.Format("不明なカラム：{0}", args.Field.Label.ToString()));
            }

            // Stores true when the column became visible and false otherwise; ReadRegistry reads
            // these flags on the next refresh.
            this.RegistoryService.TryWriteBool(registory, args.NewVisibility == Visibility.Visible);
        }

        /// <summary>
        /// 一覧のレコード選択変更時の処理
        /// </summary>
        protected override void OnSlectedChanged(SelectedRecordCollection records)
        {
            // With no selection the panel shows the total row count. One row shows that product in
            // read-only mode, and several rows show the selected count with IsAllCount false; for
            // example, 3 selected rows give SelectedCount 3.
            if (records == null || records.Count == 0)
            {
                this.DetailPanel.IsCountView = true;
                this.DetailPanel.IsAllCount = true;
                this.DetailPanel.SelectedCount = this.ProductList.Count;
            }
            else if (records.Count == 1)
            {
                // Assumes the single selected record is a DataRecord.
                ProductViewModel vm = (records[0] as DataRecord).DataItem as ProductViewModel;
                this.DetailPanel.IsCountView = false;
                this.DetailPanel.SelectedViewModel = vm;
                this.DetailPanel.IsEditMode = false;
            }
            else
            {
                this.DetailPanel.IsCountView = true;
                this.DetailPanel.IsAllCount = false;
                this.DetailPanel.SelectedCount = records.Count;
            }

            // Runs for every selection change so the unit-update panel reflects the new selection.
            this.UnitUpdatePanel.UpdateStatus();
        }

        /// <summary>
        /// 一覧の編集を反映する
        /// </summary>
        protected override void SaveCommandFromList(object sender, EventArgs e)
        {
            // Handles the SaveCommand that each row raises after an in-grid edit; CreateListItem
            // subscribes it.
            Logger.Info("一覧編集-編集確定");

            ProductViewModel prodViewModel = sender as ProductViewModel;
            if (prodViewModel == null)
                return;

            // フォーカスを外す代わりにスクロール対象とする
            if (this.SelectedRecords.Count != 0 &&
                (this.SelectedRecords[0] as DataRecord).DataItem != prodViewModel)
            {
                this.ScrollTarget = prodViewModel;
            }

            // 最終更新日時を更新
            prodViewModel.Model.DateUpdated = DateTime.Now;

            // 課税区分の入れ替え
            var oldProduct = this.DaoManager.GetDao<IProductDao>().GetQuery().AsEnumerable().FirstOrDefault(x => x.ID == prodViewModel.Model.ID);   // 更新前のデータ
            this.DaoManager.GetDao<IProductDao>().UpdateWithoutFrecency(prodViewModel.Model);
            // Refreshes the detail panel with the edited row.
            this.DetailPanel.SelectedViewModel = prodViewModel;

            // When the tax type changed and the row's list holds the old tax type with an empty
            // DisplayName and a deleted model, that entry is removed from the row's choices.
            if (oldProduct != null && (oldProduct.TaxTypeID != prodViewModel.Model.TaxTypeID))                // 課税区分が変わっていれば
            {
                if (prodViewModel.TaxTypeItemList.Any(x => x.TaxTypeId == oldProduct.TaxTypeID) &&            // かつ、依存した課税区分があるかつ、
                    String.IsNullOrEmpty(prodViewModel.TaxTypeItemList.First(x => x.TaxTypeId == oldProduct.TaxTypeID).DisplayName))// 表示名がなければ
                {
                    // 更新時点で一覧から削除されていれば削除する
                    var taxTypeModel = prodViewModel.TaxTypeItemList.First(x => x.TaxTypeId == oldProduct.TaxTypeID);
                    if (taxTypeModel.Model.Deleted)
                    {
                        prodViewModel.TaxTypeItemList.Remove(taxTypeModel);
                    }
                }
            }
            // Rebuilt because the set of tax types in use may have changed.
            this.SearchPanel.RefreshTaxTypeSearchList(this._allProductList);
        }

        /// <summary>
        /// 星評価ボタン押下処理
        /// </summary>
        protected override void ChangeRatingCommandExecute(object parameter)
        {
            // A parameter that does not parse as an integer is ignored.
            int param;
            if (!Int32.TryParse(parameter.ToString(), out param))
                return;

            if (this.SelectedRecords == null)
                return;

            foreach (Record row in this.SelectedRecords)
            {
                DataRecord record = (DataRecord)row;
                ProductViewModel product = record.DataItem as ProductViewModel;
                if (product != null)
                {
                    // 選択行の評価更新
                    product.ProductRating.SetRating(param);
                    // The detail panel shows a single product, so its rating display is updated
                    // only when exactly one row is selected.
                    if (this.SelectedRecords.Count == 1)
                    {
                        this.DetailPanel.ProductRating.UpdateRatingDisplay(product.ProductRating.Value, product.ProductRating.IsAutoRating);
                    }
                }
            }
        }

        /// <summary>
        /// 新規作成コマンドの押下処理
        /// </summary>
        protected override void NewRowCommandExecute(object sender)
        {
            // Clears the selection and opens the detail panel. SetDetailData(null, true) starts a
            // blank entry, and focus moves to the product code field.
            this.IsSelectedRecordClear = true;
            this.IsShowDetailPanel = true;
            this.DetailPanel.IsCountView = false;

            this.DetailPanel.CancelFocus = true;
            this.DetailPanel.SetDetailData(null, true);
            this.DetailPanel.ProductCodeFocus = true;
        }

        /// <summary>
        /// 編集コマンドの押下処理
        /// </summary>
        protected override void EditRowCommandExecute(object sender)
        {
            // Editing needs exactly one selected row. The unit-update panel is hidden so the
            // detail panel becomes the work panel in edit mode.
            if (this.SelectedRecords.Count != 1)
                return;

            this.UnitUpdatePanel.IsVisible = false;

            this.IsShowDetailPanel = true;
            this.DetailPanel.SelectedViewModel = (this.SelectedRecords[0] as DataRecord).DataItem as ProductViewModel;
            this.DetailPanel.IsCountView = false;
            this.DetailPanel.IsEditMode = true;
            this.DetailPanel.ProductCodeFocus = true;
        }

        /// <summary>
        /// 複製コマンドの押下処理
        /// </summary>
        protected override void CopyRowCommandExecute(object sender)
        {
            // Copies the source's fields one by one into a new Product. ID, DateCreated and
            // DateUpdated are not taken from the source.
            Logger.Info("複製");

            // 選択行の情報を取得
            if (this.SelectedRecords.Count != 1)
                return;

            ProductViewModel productViewModel = (this.SelectedRecords[0] as DataRecord).DataItem as ProductViewModel;

            // 価格、課税区分などを複製し、コード、商品名を変更する
            var copyModel = new Product();
            copyModel.EachWithoutTax = productViewModel.Model.EachWithoutTax;
            copyModel.EachWithTax = productViewModel.Model.EachWithTax;
            copyModel.FrecencyScore = productViewModel.Model.FrecencyScore;
            copyModel.Memo = productViewModel.Model.Memo;
            copyModel.ProductCode = productViewModel.Model.ProductCode;
            copyModel.ProductKana = productViewModel.Model.ProductKana;
            // 商品名の文字数が50を超えない場合は末尾に -「コピー」を付与する。
            if ((productViewModel.Model.ProductName.Length + " - コピー".Length) <= 50)
            {
                copyModel.ProductName = productViewModel.Model.ProductName + " - コピー";
            }
            else
            {
                copyModel.ProductName = productViewModel.Model.ProductName;
            }
            copyModel.Rating = productViewModel.Model.Rating;
            copyModel.TaxTypeID = productViewModel.Model.TaxTypeID;
            copyModel.Unit = productViewModel.Model.Unit;
            copyModel.UsedCount = productViewModel.Model.UsedCount;
            copyModel.UsedDates = productViewModel.Model.UsedDates;
            copyModel.UserDefined = productViewModel.Model.UserDefined;

            // データの保存
            if (!this.AddModelToFile(copyModel))
            {
                // 保存失敗時は処理終了
                return;
            }

            // The copy is added to both the filtered and the full list without rerunning the
            // search. IsReSort asks the grid to re-sort, and ScrollTarget brings the new row into
            // view.
            ProductViewModel copyViewModel = this.CreateListItem(copyModel);
            this.ProductList.Add(copyViewModel);
            this._allProductList.Add(copyViewModel);
            IsReSort = true;
            ScrollTarget = copyViewModel;
        }

        /// <summary>
        /// 削除コマンドの押下処理
        /// </summary>
        protected override void DeleteRowCommandExecute(object sender)
        {
            // Nothing is deleted without a selection. Only a No answer to the confirmation aborts;
            // any other result goes ahead.
            if (this.SelectedRecords == null || this.SelectedRecords.Count == 0)
                return;

            // メッセージボックス表示
            MessageBoxResult result = this.DialogService.ShowG901("商品");
            if (result == MessageBoxResult.No)
                return;

            Logger.Info("削除");

            // While this flag is set, IsOnClosingExecute refuses to close the screen.
            IsDeleting = true;
            Thread thread = new Thread(
                () =>
                {
                    // Collects the targets first, so removing rows from ProductList does not
                    // disturb the loop over SelectedRecords.
                    List<ProductViewModel> deleteTargets = new List<ProductViewModel>();
                    foreach (Record row in this.SelectedRecords)
                    {
                        DataRecord record = (DataRecord)row;
                        ProductViewModel product = record.DataItem as ProductViewModel;
                        if (product != null)
                        {
                            deleteTargets.Add(product);
                        }
                    }

                    foreach (var target in deleteTargets)
                    {
                        // Only rows whose data was deleted are removed. Invoke blocks this thread
                        // until the UI thread has removed the row; the model and full-list
                        // removals then run on this thread.
                        if (this.DeleteListData(target.Model, "商品") == true)
                        {
                            Invoke(new Action(() => this.ProductList.Remove(target)));
                            _modelList.Remove(target.Model);
                            _allProductList.Remove(target);
                        }
                    }

                    // 明細パネル非表示、検索再適用
                    this.BeginInvoke(
                        new System.Action(() =>
                        {
                            // Runs on the UI thread after every target has been processed. It
                            // leaves edit mode, rebuilds the tax-type search list, reapplies the
                            // search, clears IsDeleting, restores the cursor and re-enables the
                            // commands.
                            this.DetailPanel.IsEditMode = false;
                            this.SearchPanel.RefreshTaxTypeSearchList(this._allProductList);
                            this.SearchProducts();

                            this.IsDeleting = false;
                            if (CursorManager.Cursor == Cursors.Wait)
                            {
                                CursorManager.Cursor = CursorManager.PrevCursor;
                            }
                            this.IsDisableCommand = false;
                            if (this.SearchPanel != null)
                            {
                                this.SearchPanel.IsEnableClear = true;
                            }
                            // Resets the select-all state after the deletion.
                            Invoke(new System.Action(() => { this.IsAllSelected = false; }));
                        }));
                });
            thread.Start();

            // Set on the UI thread right after the thread starts. The BeginInvoke callback above
            // undoes these three settings.
            CursorManager.Cursor = Cursors.Wait;
            this.IsDisableCommand = true; // 画面内全ボタンを無効化
            if (this.SearchPanel != null)
            {
                this.SearchPanel.IsEnableClear = false;
            }
        }

        /// <summary>
        /// 明細枠表示ボタン押下時処理
        /// </summary>
        protected override void ShowDetailCommandExecute(object sender)
        {
            Logger.Info("詳細枠表示切り替え");
            // Flips the panel state; PostSetIsShowDetailPanel then raises IsShowWorkPanel.
            this.IsShowDetailPanel = !this.IsShowDetailPanel;
        }

        /// <summary>
        /// エクスポートボタン押下時の処理
        /// </summary>
        protected override void ExportCsvCommandExecute(object sender)
        {
            // The outer finally resets the Windows Forms cursor on every exit, including the early
            // return after a write error.
            try
            {
                Logger.Info("CSVエクスポート（商品台帳）");
                string initialDirectory;
                try
                {
                    // If the registry read fails, the error is logged and the key's default path
                    // is used. A directory that does not exist falls back to the user's Personal
                    // folder.
                    initialDirectory = RegistoryService.ReadString(RegistoryKey.StateExchangePath);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, Resources.Log_RegReadError + "{0}", ex.Message);
                    initialDirectory = RegistoryKey.StateExchangePath.Default.ToString();
                }
                if (!Directory.Exists(initialDirectory))
                {
                    initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                // Builds the dialog filter as label|pattern pairs joined by '|', giving three
                // choices.
                StringBuilder dialogFilter = new StringBuilder();
                dialogFilter.Append("CSVファイル(*.csv)|*.csv");
                dialogFilter.Append("|テキストファイル(*.txt)|*.txt");
                dialogFilter.Append("|すべて(*.*)|*.*");

                string filePath = "商品台帳.csv";
                // The modal state is broadcast as true before the save dialog and false after it
                // closes, whatever the result.
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
                DialogResult result = this.DialogService.ShowSaveDialog("ファイルを保存する", Resources.CsvSaveDialogDefaultExtensions, dialogFilter.ToString(), initialDirectory, ref filePath);
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
                if (result == DialogResult.OK)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // Remembers the chosen file's directory as the start folder for the next
                    // export. A write failure is only logged, and the export goes on.
                    string exportDir = Path.GetDirectoryName(filePath);
                    try
                    {
                        RegistoryService.WriteString(RegistoryKey.StateExchangePath, exportDir);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, Resources.Log_RegWriteError, ex.Message);
                    }

                    try
                    {
                        PerformanceLogger.StartTime("商品台帳 Export");
                        // On a write failure the error is logged and shown, and the method returns
                        // without the success message.
                        this.CreateCsvFile(filePath);
                        PerformanceLogger.EndTime("商品台帳 Export");
                        this.DialogService.Show(String.Format(Resources.Message005_M001, "商品"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        Logger.Error(ex, Resources.Log_FileWriteError, ex.Message);
                        this.DialogService.ShowG903("CSVファイル", ex.Message);
                        return;
                    }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// CSV出力ファイルの作成
        /// </summary>
        private void CreateCsvFile(string fileName)
        {
            // Writes the file as Shift_JIS and overwrites any existing file. Each selected record
            // becomes one LF-terminated line with every field quoted and embedded quotes doubled,
            // so He said "hi" is written as "He said ""hi""". The ID is braced inside its quotes,
            // and no header row is written.
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(
                fileName, false, System.Text.Encoding.GetEncoding("shift_jis")))
            {
                // Iterates SelectedRecords, not ProductList, so only the selected rows are
                // exported, in selection order.
                foreach (Record row in this.SelectedRecords)
                {
                    DataRecord record = (DataRecord)row;
                    ProductViewModel product = record.DataItem as ProductViewModel;
                    writer.Write("\"{" + product.Model.ID + "}\"");                 // ID
                    writer.Write(",");
                    writer.Write("\"" + product.ProductCode.Replace("\"", "\"\"") + "\""); // 品目コード(ダブルクォート補正）
                    writer.Write(",");
                    writer.Write("\"" + product.ProductName.Replace("\"", "\"\"") + "\""); // 品目名(ダブルクォート補正）
                    writer.Write(",");
                    writer.Write("\"" + product.ProductKana.Replace("\"", "\"\"") + "\""); // 商品カナ(ダブルクォート補正）
                    writer.Write(",");
                    writer.Write("\"" + product.Unit.Replace("\"", "\"\"") + "\"");        // 単位(ダブルクォート補正）
                    writer.Write(",");
                    writer.Write("\"" + product.EachWithoutTax + "\"");                   // 税抜単価
                    writer.Write(",");
                    writer.Write("\"" + product.EachWithTax + "\"");                      // 税込単価
                    writer.Write(",");
                    writer.Write("\"" + product.TaxClassListItem.TaxTypeName.Replace("\"", "\"\"") + "\""); // 課税区分名称(ダブルクォート補正）
                    writer.Write(",");
                    writer.Write("\"" + product.Memo.Replace("\"", "\"\"") + "\"");  // メモ(ダブルクォート補正）
                    writer.Write("\n");
                }
            }
        }

        #endregion

        #region 入力確認処理

        /// <summary>
        /// 閉じる際の処理
        /// </summary>
        protected override bool IsOnClosingExecute()
        {
            // 一覧の初期読み込み中であれば、読み込みを中断する
            {
                // A running load shows as disabled commands with a wait cursor and no delete in
                // progress. The cursor is restored and IsClosingWhenLoading is set, so
                // ReadProductFile stops early and ExecuteRefreshList returns before building the
                // detail panel.
                if (!this.IsDeleting && this.IsDisableCommand &&
                    CursorManager.Cursor == Cursors.Wait)
                {
                    CursorManager.Cursor = CursorManager.PrevCursor;
                    this.IsClosingWhenLoading = true;
                }
            }
            // Closing during a delete is refused; the user must wait for the background thread to
            // finish.
            if (this.IsDeleting)
            {
                return false;
            }

            // 明細パネルの表示を行っているか確認
            if (!this.IsShowDetailPanel || !this.DetailPanel.IsEditMode)
                return true;

            // メッセージボックス表示
            MessageBoxResult result = this.DialogService.ShowG907("商品");

            // 編集中内容を破棄
            if (result == MessageBoxResult.No)
                return true;

            // 処理を中止
            if (result == MessageBoxResult.Cancel)
                return false;

            // 保存前処理
            if (!this.DetailPanel.IsRequiredDataValid())
            {
                // Reached only when the user chose to save. Missing required data keeps the screen
                // open and focuses the product name; otherwise closing depends on whether
                // DetailPanel.Save succeeds.
                this.DialogService.ShowG906("商品名");
                this.DetailPanel.ProductNameFocus = true;
                return false;
            }

            // 編集中のデータを保存
            return this.DetailPanel.Save();
        }

        #endregion

        #region レジストリ書き込み

        /// <summary>
        /// レジストリへ状態を保存する
        /// </summary>
        protected override void WriteRegistry()
        {
            // The detail-panel height is saved only while the panel is shown. A failed write is
            // logged and not reported to the user.
            if (this.IsShowDetailPanel)
            {
                int height = GetDetailPanelHeight();
                if (!this.RegistoryService.TryWriteInt(RegistoryKey.StateDetailPanelHeightProduct, height))
                {
                    Logger.Error(Resources.Log_RegWriteError + "<key:{0}>", RegistoryKey.StateDetailPanelHeightProduct.Name.ToString());
                }
            }
        }

        #endregion

        #region 終了処理

        /// <summary>
        /// 終了処理
        /// </summary>
        protected override void OnDispose()
        {
            // コレクション内で Message （文字列プロパティ）を参照しているため、解放時にクラッシュする。
            if (this._productList != null)
            {
                // Disposes each row in the currently filtered list before the base disposal runs.
                foreach (ProductViewModel viewModel in this._productList)
                {
                    viewModel.Dispose();
                }
            }

            base.OnDispose();
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 商品のモデルから一覧行クラスへの変換を行います。
        /// </summary>
        private ProductViewModel CreateListItem(Product model)
        {
            // Each row gets its own copy of the default tax types. A logically deleted tax type
            // matching the product goes first. A tax type found in neither list gets a placeholder
            // with the product's ID, an empty name, Deleted true and OrderNo -1. For example,
            // defaults [A, B] and product type D give [D, A, B].
            List<TaxTypeItem> taxTypes = this.DefaultTaxTypeList.ToList();
            var logicalDeleteTaxType = this.LogicalDeleteTaxTypeList.AsEnumerable().FirstOrDefault(x => x.TaxTypeId == model.TaxTypeID);
            if (logicalDeleteTaxType != null)
            {
                taxTypes.Insert(0, logicalDeleteTaxType);
            }
            if (!this.DefaultTaxTypeList.Any(x => x.TaxTypeId == model.TaxTypeID) &&
                !this.LogicalDeleteTaxTypeList.Any(x => x.TaxTypeId == model.TaxTypeID))
            {
                taxTypes.Insert(0, new TaxTypeItem(
                    new TaxType() { ID = model.TaxTypeID, Name = string.Empty, Deleted = true, OrderNo = -1 }));
            }

            ProductViewModel vm = new ProductViewModel() { TaxTypeItemList = taxTypes, Model = model };
            // The row's SaveCommand and RefreshRatingEvent are subscribed through MakeWeak, each
            // with its unsubscribe lambda.
            vm.SaveCommand += EventHandlerUtils.MakeWeak<EventArgs>(
                this.SaveCommandFromList, eh => vm.SaveCommand -= eh);
            vm.RefreshRatingEvent += EventHandlerUtils.MakeWeak<EventArgs>(this.OnRefreshRating, eh => vm.RefreshRatingEvent -= eh);
            return vm;
        }

        /// <summary>
        /// レーティングの再計算を行います。
        /// </summary>
        private void OnRefreshRating(object sender, EventArgs e)
        {
            // Recomputes frecency and ratings over every model in _modelList, not only the row
            // that raised the event.
            FrecencyManager.SetFrecencyWithRating(_modelList);
        }

        /// <summary>
        /// 商品の編集ウィンドウからの反映を行います。
        /// </summary>
        private void SaveProduct(object sender, DetailPanelEditEventArgs<ProductViewModel> e)
        {
            // The sender is the edited Product model. A sender that is not a Product, or null
            // args, are ignored.
            Product productModel = sender as Product;
            if (productModel == null)
                return;

            if (e == null)
                return;

            ProductViewModel target = e.ChangeTarget;

            // 新規作成ならば一覧行を作成する
            if (target == null)
            {
                // A null ChangeTarget means the product has no row yet, so one is created from the
                // model.
                target = this.CreateListItem(sender as Product);
            }

            // For a new product, the model joins _modelList and ratings are recomputed before it
            // is persisted. If persisting fails, it is taken back out and an exception is thrown
            // to whoever raised SaveEvent.
            if (e.IsAdd)
            {
                _modelList.Add(target.Model);
                FrecencyManager.SetFrecencyWithRating(_modelList);
                if (!this.AddModelToFile(sender as Product))
                {
                    //モデル登録失敗時、モデルから追加した要素を削除する
                    _modelList.Remove(target.Model);
                    throw new Exception();
                }
                this.ProductList.Add(target);
                _allProductList.Add(target);
            }
            else
            {
                (sender as Product).DateUpdated = DateTime.Now;
                // For an edit, the update time is stamped and the change is saved; a failed save
                // also throws.
                if (!this.SaveChanged(sender as Product, "商品"))
                {
                    throw new Exception();
                }
            }
            // Both the add and the edit paths refresh the tax-type search list, then request a
            // re-sort, a scroll to the row and grid focus.
            this.SearchPanel.RefreshTaxTypeSearchList(this._allProductList);
            IsReSort = true;
            ScrollTarget = target;
            IsGridFocus = true;
        }

        /// <summary>
        /// レジストリからの隠し列の設定を行います。
        /// </summary>
        private void ReadRegistry()
        {
            // 隠したいカラムのデータベース名を文字列配列で持っておく。
            List<string> hidden = new List<string>();

            // Each flag is read through TryReadBool; a false flag hides that column.
            bool isShowProductNameKana;
            bool isShowUnit;
            bool isShowEachWithTax;
            bool isShowEachWithoutTax;
            bool isShowTaxClass;
            bool isShowRating;
            bool isShowMemo;
            bool isShowDateUpdated;
            bool isShowDateCreated;
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowProductNameKana, out isShowProductNameKana);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowUnit, out isShowUnit);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowEachWithTax, out isShowEachWithTax);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowEachWithoutTax, out isShowEachWithoutTax);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowTaxClass, out isShowTaxClass);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowRating, out isShowRating);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowMemo, out isShowMemo);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowDateUpdated, out isShowDateUpdated);
            RegistoryService.TryReadBool(RegistoryKey.StateProductColumnShowDateCreated, out isShowDateCreated);
            // The hidden names are grid field binding paths, not labels, and must match the
            // columns handled in OnColumnVisibilityChangedCommand.
            if (!isShowProductNameKana)
            {
                hidden.Add("ProductKana");

            }
            if (!isShowUnit)
            {
                hidden.Add("Unit");
            }
            if (!isShowEachWithTax)
            {
                hidden.Add("EachWithTax");
            }
            if (!isShowEachWithoutTax)
            {
                hidden.Add("EachWithoutTax");
            }
            if (!isShowTaxClass)
            {
                hidden.Add("TaxClassListItem");
            }
            if (!isShowRating)
            {
                hidden.Add("ProductRating");
            }
            if (!isShowMemo)
            {
                hidden.Add("Memo");
            }
            if (!isShowDateUpdated)
            {
                hidden.Add("Model.DateUpdated");

            }
            if (!isShowDateCreated)
            {
                hidden.Add("Model.DateCreated");
            }
            // Joined with commas; for example, hiding only the kana and memo columns gives
            // "ProductKana,Memo".
            this.HiddenColumns = String.Join(",", hidden.ToArray());
        }

        /// <summary>
        /// 課税区分のリストを取得して保持します。
        /// </summary>
        private void ReadTaxTypeItemList()
        {
            // New lists are assigned at the start of each read, on the background thread. A
            // DataAccessException is swallowed, leaving whatever was added before the failure,
            // possibly nothing.
            DefaultTaxTypeList = new List<TaxTypeItem>();
            LogicalDeleteTaxTypeList = new List<TaxTypeItem>();
            try
            {
                foreach (var taxType in TaxTypeUtility.GetTaxType())
                {
                    DefaultTaxTypeList.Add(new TaxTypeItem(taxType));
                }
                foreach (var taxType in TaxTypeUtility.GetLogicalDeletedTaxType())
                {
                    LogicalDeleteTaxTypeList.Add(new TaxTypeItem(taxType));
                }
            }
            catch (DataAccessException)
            {
            }
        }

        /// <summary>
        /// 商品一覧をロードする
        /// </summary>
        private ObservableCollection<ProductViewModel> ReadProductFile()
        {
            // Loads all products, computes frecency and ratings, then builds one row per model.
            // The loop stops after the current row once closing begins. Any exception is swallowed
            // and the rows built so far are returned, possibly none.
            ObservableCollection<ProductViewModel> productList = new ObservableCollection<ProductViewModel>();
            try
            {
                _modelList = this.DaoManager.GetDao<IProductDao>().GetQuery().ToList();
                FrecencyManager.SetFrecencyWithRating(_modelList);
                foreach (Product product in _modelList)
                {
                    productList.Add(this.CreateListItem(product));
                    if (this.IsClosingWhenLoading)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return productList;
        }

        /// <summary>
        /// 重複画面のチェックを行います。
        /// </summary>
        private void CheckDuplicate(ListAddArgs<ProductListViewModel> args)
        {
            // Does nothing when another instance already answered or when this one has no
            // workspace. The requesting instance answers null, so it never finds itself as a
            // duplicate.
            if (args.DuplicateViewModel != null || IsNotSetWorkspace)
            {
                return;
            }
            args.SetDulicateViewModel(
                ReferenceEquals(args.Source, this) ? null : this);
        }

        /// <summary>
        /// 検索条件の変更時のイベントハンドラです。
        /// </summary>
        private void SearchProducts(object sender, EventArgs args)
        {
            // Adapts the search panel's CriteriaChanged event to the parameterless search.
            SearchProducts();
        }

        /// <summary>
        /// 商品を検索し、一覧に反映します。
        /// </summary>
        private void SearchProducts()
        {
            // 未読み込みの場合は処理しない
            if (this._allProductList == null)
                return;

            // The search panel applies its criteria to the full list. The result becomes a new
            // ProductList, so the grid always rebinds, and the detail count and unit-panel status
            // follow the new row count.
            var query = this.SearchPanel.BuildSearchQuery(this._allProductList.AsQueryable());
            this.ProductList = new ObservableCollection<ProductViewModel>(query.ToList());

            if (this.DetailPanel != null)
                this.DetailPanel.SelectedCount = ProductList.Count;

            this.UnitUpdatePanel.UpdateStatus();
        }

        /// <summary>
        /// 商品の新規登録一括登録による商品一覧の追加を行います。
        /// </summary>
        private void AddProductViewModel(List<Product> addList)
        {
            // Ignored before the first load has filled ProductList.
            if (this.ProductList == null)
                return;

            // The new models join _modelList and ratings are recomputed before their rows are
            // built.
            _modelList.AddRange(addList);
            FrecencyManager.SetFrecencyWithRating(_modelList);

            foreach (Product model in addList)
            {
                // The new rows go into both the filtered view and _allProductList, so the next
                // search keeps them.
                ProductViewModel item = CreateListItem(model);
                this.ProductList.Add(item);
                this._allProductList.Add(item);
            }
            // Recomputes the ratings again after all the new rows exist, then asks the grid to
            // re-sort.
            OnRefreshRating(null, null);
            IsReSort = true;
        }

        #endregion
    }
}
