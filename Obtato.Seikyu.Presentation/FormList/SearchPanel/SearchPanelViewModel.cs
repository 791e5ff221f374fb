/*
 * Builds a search panel for a form list. It has twelve filter conditions and a list of saved
 * favourite searches. The constructor resolves each condition's wrapper and editor from the Unity
 * container, fills the customer and product pick lists and the favourites through a query object,
 * and then subscribes one PropertyChanged handler per editor. Each handler turns its editor's
 * value into the matching criterion on the parent FormListViewModel's Favorite, asks the parent to
 * QueryData, and clears the selected favourite. SetSearchCondition copies a Favorite back into the
 * editors while the handlers are detached, and the IsDeleteEvents flag records whether they are
 * attached. The save command stores a copy of the parent's conditions as a new favourite and
 * reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

using Obtato.CommonApp.Navi;

using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.AttachedBehaviours;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.DetailList;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Model;

using Unity;

namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    /// <summary>
    /// Every handler and both commands cast Parent to FormListViewModel and read or replace its
    /// Favorite. The panel therefore needs a FormListViewModel parent before any editor changes,
    /// the conditions are cleared, or a favourite is saved.
    /// </summary>
    public class SearchPanelViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Maximum number of distinct names offered in the customer and product pick lists.
        /// </summary>
        const int _frequencyListCount = 7;

        /// <summary>
        /// True means the child PropertyChanged handlers are currently detached. AddEvents and
        /// DeleteEvents check this flag, so calling either one twice does nothing. The
        /// CriteriaSelectedFavorite setter also reads it to decide whether to push a favorite to
        /// the parent.
        /// </summary>
        bool IsDeleteEvents { get; set; }

        /// <summary>
        /// The handlers are kept in fields so DeleteEvents removes exactly the delegates that
        /// AddEvents added.
        /// </summary>
        private PropertyChangedEventHandler _selectChohyoViewModel_PropertyChanged;
        private PropertyChangedEventHandler _formDateViewModel_PropertyChanged;
        private PropertyChangedEventHandler _chohyoNumberViewModel_PropertyChanged;
        private PropertyChangedEventHandler _customerViewModel_PropertyChanged;
        private PropertyChangedEventHandler _tantoshaViewModel_PropertyChanged;
        private PropertyChangedEventHandler _shohinViewModel_PropertyChanged;
        private PropertyChangedEventHandler _modifyDateViewModel_PropertyChanged;
        private PropertyChangedEventHandler _createDateViewModel_PropertyChanged;
        private PropertyChangedEventHandler _printViewModel_PropertyChanged;
        private PropertyChangedEventHandler _nyukinViewModel_PropertyChanged;
        private PropertyChangedEventHandler _layoutViewModel_PropertyChanged;
        private PropertyChangedEventHandler _memoViewModel_PropertyChanged;

        /// <summary>
        /// The customer and product handlers compare against this name. Only SearchText changes
        /// rerun the search; other property changes on those list view models are ignored.
        /// </summary>
        static PropertyChangedEventArgs _searchTextChangeArgs = ObservableHelper.CreateArgs<SearchTextViewModel>(x => x.SearchText);

        /// <summary>
        /// Assigned once, in the constructor. It is read by the two pick-list builders and by
        /// SetupFavorite. The setter is private, so the query source can only be swapped from
        /// inside this class.
        /// </summary>
        private ISearchPanelViewModelQuery searchPanelViewModelQuery { get; set; }

        #region コンストラクタ - Constructors
        /// <summary>
        /// Each Setup method wires one condition in the same way. It resolves a SearchItemViewModel
        /// wrapper, gives it this panel as Parent and a display name, calls SetTitle, resolves the
        /// editor, hangs the editor on the wrapper's ConditionViewModel, and builds the handler
        /// delegate without attaching it.
        /// </summary>
        public SearchPanelViewModel()
        {
            // Starts as true so that the AddEvents call at the end of the constructor actually
            // subscribes the handlers.
            IsDeleteEvents = true;

            // Resolved before any Setup call because the customer and product list builders log
            // through it when they catch a DataException during construction.
            Logger = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();
            // Must be assigned before SetupCustomer, SetupShohin and SetupFavorite, because all
            // three read from it while the constructor runs.
            this.searchPanelViewModelQuery = new SearchPanelViewModelQuery();

            // The order of these calls follows the order of the conditions in the panel.
            // SetupFavorite comes after the condition setups, and none of the setups depends on
            // another.
            SetupChohyoCondition();
            SetupChohyoDate();
            SetupChohyoNumber();
            SetupCustomer();
            SetupTantosha();
            SetupShohin();
            SetupModifyDate();
            SetupCreateDate();
            SetupPrint();
            SetupNyukin();
            SetupLayout();
            SetupMemo();
            SetupFavorite();

            // Must run after every Setup method, because AddEvents dereferences each child view
            // model that they create.
            AddEvents();
        }
        #endregion

        #region 検索条件帳票種別 - Search Condition Chohyo Type
        private void SetupChohyoCondition()
        {
            // The wrapper carries the title and the open state. The editor attached below carries
            // the value the handler reads.
            ChohyoConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            ChohyoConditionViewModel.Parent = this;
            ChohyoConditionViewModel.DisplayName = "帳票";
            ChohyoConditionViewModel.SetTitle();
            // Only the form-type condition sets IsOpen. None of the other Setup methods touches
            // it.
            ChohyoConditionViewModel.IsOpen = true;

            SelectChohyoViewModel = UnitySingleton.Instance.Container.Resolve<SelectItemCollection>();
            ChohyoConditionViewModel.ConditionViewModel = SelectChohyoViewModel;
            // The enum type given here is the one SelectChohyoViewModel_PropertyChanged casts
            // SelectedValue back to. SetSearchCondition also writes SelectedValue as an int of
            // this same enum, so all three places must agree on SearchFormType.
            SelectChohyoViewModel.Initialize(typeof(SearchFormType));
            // Only the delegate is created here. Nothing listens to the editor until AddEvents
            // runs at the end of the constructor.
            _selectChohyoViewModel_PropertyChanged = new PropertyChangedEventHandler(SelectChohyoViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件帳票日付 - Search Condition Chohyo Data
        private void SetupChohyoDate()
        {
            ChohyoDateConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            ChohyoDateConditionViewModel.Parent = this;
            ChohyoDateConditionViewModel.DisplayName = "帳票日付";
            ChohyoDateConditionViewModel.SetTitle();

            // Three conditions use a SearchDateViewModel editor: form date, update date and
            // creation date. Each handler converts its editor through DateViewModelToDateCriteria.
            FormDateViewModel = UnitySingleton.Instance.Container.Resolve<SearchDateViewModel>();
            ChohyoDateConditionViewModel.ConditionViewModel = FormDateViewModel;

            _formDateViewModel_PropertyChanged = new PropertyChangedEventHandler(FormDateViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件帳票番号 - Search Condition Chohyo Number
        private void SetupChohyoNumber()
        {
            ChohyoNumberConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            ChohyoNumberConditionViewModel.Parent = this;
            ChohyoNumberConditionViewModel.DisplayName = "帳票番号";
            ChohyoNumberConditionViewModel.SetTitle();

            ChohyoNumberViewModel = UnitySingleton.Instance.Container.Resolve<SearchTextViewModel>();
            // The form-number editor is the only one set to HALF. Every other text and list editor
            // in this panel uses ALL.
            ChohyoNumberViewModel.ImeType = IMEType.HALF;
            ChohyoNumberConditionViewModel.ConditionViewModel = ChohyoNumberViewModel;
            _chohyoNumberViewModel_PropertyChanged = new PropertyChangedEventHandler(ChohyoNumberViewModel_PropertyChanged);

        }
        #endregion

        #region 検索条件得意先 - Search Condition Customer
        private void SetupCustomer()
        {
            // Customer and product use SearchListViewModel. Besides the typed SearchText, it
            // carries a pick list in SelectTextCollection.
            CustomerConditionViewModel = UnitySingleton.Instance.Container.Resolve <SearchItemViewModel>();
            CustomerConditionViewModel.Parent = this;
            CustomerConditionViewModel.DisplayName = "得意先";
            CustomerConditionViewModel.SetTitle();

            CustomerViewModel = UnitySingleton.Instance.Container.Resolve<SearchListViewModel>();
            CustomerViewModel.ImeType = IMEType.ALL;
            CustomerConditionViewModel.ConditionViewModel = CustomerViewModel;
            // The pick list is filled once, at construction, and is not refreshed afterwards.
            CustomerViewModel.SelectTextCollection = this.GetFrequencyCustomerList();
            
            _customerViewModel_PropertyChanged = new PropertyChangedEventHandler(this.CustomerViewModel_PropertyChanged);
        }
        #endregion


        #region 検索条件得意先担当者 - Search Condition Customer Tantosha
        private void SetupTantosha()
        {
            TantoshaConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            TantoshaConditionViewModel.Parent = this;
            TantoshaConditionViewModel.DisplayName = "得意先担当者";
            TantoshaConditionViewModel.SetTitle();

            TantoshaViewModel = UnitySingleton.Instance.Container.Resolve<SearchTextViewModel>();
            TantoshaViewModel.ImeType = IMEType.ALL;
            TantoshaConditionViewModel.ConditionViewModel = TantoshaViewModel;

            _tantoshaViewModel_PropertyChanged = new PropertyChangedEventHandler(TantoshaViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件商品 - Search Condition Shohin
        private void SetupShohin()
        {
            ShohinConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            ShohinConditionViewModel.Parent = this;
            ShohinConditionViewModel.DisplayName = "商品";
            ShohinConditionViewModel.SetTitle();

            ShohinViewModel = UnitySingleton.Instance.Container.Resolve<SearchListViewModel>();
            ShohinViewModel.ImeType = IMEType.ALL;
            ShohinConditionViewModel.ConditionViewModel = ShohinViewModel;
            // Filled once, like the customer list, from the seven most recent distinct product
            // names.
            ShohinViewModel.SelectTextCollection = this.GetFrequencyProductList();

            _shohinViewModel_PropertyChanged = new PropertyChangedEventHandler(this.ShohinViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件更新日時 - Search Condition Modify Date
        private void SetupModifyDate()
        {
            ModifyDateConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            ModifyDateConditionViewModel.Parent = this;
            ModifyDateConditionViewModel.DisplayName = "更新日時";
            ModifyDateConditionViewModel.SetTitle();

            // The update-date and creation-date conditions follow the form-date wiring exactly.
            // Only the display name and the Favorite member their handlers write differ.
            ModifyDateViewModel = UnitySingleton.Instance.Container.Resolve<SearchDateViewModel>();
            ModifyDateConditionViewModel.ConditionViewModel = ModifyDateViewModel;

            _modifyDateViewModel_PropertyChanged = new PropertyChangedEventHandler(ModifyDateViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件作成日時 - Search Condition Create Date
        private void SetupCreateDate()
        {
            CreateDateConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            CreateDateConditionViewModel.Parent = this;
            CreateDateConditionViewModel.DisplayName = "作成日時";
            CreateDateConditionViewModel.SetTitle();

            CreateDateViewModel = UnitySingleton.Instance.Container.Resolve<SearchDateViewModel>();
            CreateDateConditionViewModel.ConditionViewModel = CreateDateViewModel;

            _createDateViewModel_PropertyChanged = new PropertyChangedEventHandler(CreateDateViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件印刷済 - Search Condition Print
        private void SetupPrint()
        {
            PrintConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            PrintConditionViewModel.Parent = this;
            PrintConditionViewModel.DisplayName = "印刷";
            PrintConditionViewModel.SetTitle();

            PrintViewModel = UnitySingleton.Instance.Container.Resolve<SelectItemCollection>();
            PrintConditionViewModel.ConditionViewModel = PrintViewModel;
            // Initialized with SearchPrintState, the enum that PrintViewModel_PropertyChanged
            // casts to and that SetSearchCondition writes back as an int.
            PrintViewModel.Initialize(typeof(SearchPrintState));

            _printViewModel_PropertyChanged = new PropertyChangedEventHandler(PrintViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件入金 - Search Condition Nyukin
        private void SetupNyukin()
        {
            NyukinConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            NyukinConditionViewModel.Parent = this;
            NyukinConditionViewModel.DisplayName = "入金";
            NyukinConditionViewModel.SetTitle();

            NyukinViewModel = UnitySingleton.Instance.Container.Resolve<SelectItemCollection>();
            NyukinConditionViewModel.ConditionViewModel = NyukinViewModel;
            // Initialized with SearchMoneyReceiving, which NyukinViewModel_PropertyChanged and
            // SetSearchCondition both use for SelectedValue.
            NyukinViewModel.Initialize(typeof(SearchMoneyReceiving));

            _nyukinViewModel_PropertyChanged = new PropertyChangedEventHandler(NyukinViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件レイアウト - Search Condition Layout Name
        private void SetupLayout()
        {
            LayoutConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            LayoutConditionViewModel.Parent = this;
            LayoutConditionViewModel.DisplayName = "レイアウト";
            LayoutConditionViewModel.SetTitle();

            LayoutViewModel = UnitySingleton.Instance.Container.Resolve<SearchTextViewModel>();
            LayoutViewModel.ImeType = IMEType.ALL;
            LayoutConditionViewModel.ConditionViewModel = LayoutViewModel;

            _layoutViewModel_PropertyChanged = new PropertyChangedEventHandler(LayoutViewModel_PropertyChanged);
        }
        #endregion

        #region 検索条件メモ - Search Condition Memo
        private void SetupMemo()
        {
            MemoConditionViewModel = UnitySingleton.Instance.Container.Resolve<SearchItemViewModel>();
            MemoConditionViewModel.Parent = this;
            MemoConditionViewModel.DisplayName = "メモ";
            MemoConditionViewModel.SetTitle();

            MemoViewModel = UnitySingleton.Instance.Container.Resolve<SearchTextViewModel>();
            MemoViewModel.ImeType = IMEType.ALL;
            MemoConditionViewModel.ConditionViewModel = MemoViewModel;

            _memoViewModel_PropertyChanged = new PropertyChangedEventHandler(MemoViewModel_PropertyChanged);
        }
        #endregion

        #region お気に入り検索 - Search Criteria Favorite
        /// <summary>
        /// Always assigns a new list instance, so the reference check in the FavoriteSearchList
        /// setter sees a change and notifies the view.
        /// </summary>
        private void SetupFavorite()
        {
            // The favourites are gathered into a fresh list first, so the property below is only
            // assigned once the reload has finished.
            var copyFavoriteSearchList = new List<Favorite>();

            // Empties the previous list instance in place before the reload, so anything still
            // holding that instance sees it empty. The constructor's call finds the list still
            // null and skips this.
            if (this.FavoriteSearchList != null) { this.FavoriteSearchList.Clear(); }
            // ToList runs the query here. The visible favourites therefore arrive sorted by name
            // and then by newest dates, and that order is kept in the panel. When building the
            // query fails, an empty query comes back and the list ends up empty.
            var favoriteList = this.searchPanelViewModelQuery.GetFavoriteListQuery().ToList();

            foreach (var item in favoriteList)
            {
                copyFavoriteSearchList.Add(item);
            }

            // ToList makes another new instance. The FavoriteSearchList setter compares
            // references, so this assignment always notifies.
            FavoriteSearchList = copyFavoriteSearchList.ToList();
        }
        #endregion

        /// <summary>
        /// Returns up to _frequencyListCount distinct customer names, highest OrderNo first.
        /// Duplicate names do not use up a slot, so for A, A, B the list is A, B with five slots
        /// left. An empty source gives an empty list. On DataException the error is logged and
        /// whatever was collected so far is returned.
        /// </summary>
        private List<string> GetFrequencyCustomerList()
        {
            // Names are collected in first-seen order. That is the query's order, highest OrderNo
            // first.
            var customerList = new List<string>();

            // A local countdown of free slots. Example: rows A, B, A, C, D, E, F, G, H count down
            // 7 to 6 for A and 5 for B. The second A is skipped, then C, D, E and F bring it to 1.
            // G makes it 0 and the loop breaks, so H is never read and the list holds seven names.
            var frequencyListCount = _frequencyListCount;

            try
            {
                // The query is deferred and only runs when the foreach reads it. Any DataException
                // raised while it is read is caught below.
                var customerCollection = this.searchPanelViewModelQuery.GetCustomerListQuery();

                foreach (var customer in customerCollection)
                {
                    // List.Contains uses default string equality. Names that differ in case or
                    // width therefore count as distinct names and each take a slot.
                    if (!customerList.Contains(customer.CustomerName))
                    {
                        customerList.Add(customer.CustomerName);

                        frequencyListCount--;

                        // The countdown only happens inside the "not yet present" branch, so it
                        // counts distinct names, not rows.
                        if (frequencyListCount <= 0) { break; }
                    }
                }
            }
            catch (DataException exception)
            {
                // The error is logged and not rethrown, so construction continues with a shorter
                // or empty pick list.
                Logger.Error(exception, "ファイルが読み込めませんでした。");
            }

            return customerList;
        }

        /// <summary>
        /// Same rule as the customer list: up to _frequencyListCount distinct product names,
        /// highest OrderNo first, and a partial list on DataException.
        /// </summary>
        private List<string> GetFrequencyProductList()
        {
            // Parallel to GetFrequencyCustomerList, but over ProductName. The same seven-slot
            // countdown, duplicate skipping and logging apply.
            var productList = new List<string>();
            var frequencyListCount = _frequencyListCount;

            try
            {
                // The query is already ordered by OrderNo descending inside the query object.
                var productCollection = this.searchPanelViewModelQuery.GetProductListQuery();

                foreach (var product in productCollection)
                {
                    if (!productList.Contains(product.ProductName))
                    {
                        productList.Add(product.ProductName);

                        frequencyListCount--;

                        if (frequencyListCount <= 0) { break; }
                    }
                }
            }
            catch (DataException exception)
            {
                Logger.Error(exception, "ファイルが読み込めませんでした。");
            }

            return productList;
        }

        #region Events

        /// <summary>
        /// Subscribes all twelve handlers and then marks them attached. The constructor and
        /// SetSearchCondition call it after their batch of work, and the clear command calls it
        /// after replacing the parent's Favorite. Each follows a DeleteEvents call, except in the
        /// constructor, where the flag starts as true.
        /// </summary>
        private void AddEvents()
        {
            // Without this guard a second call would subscribe every handler again, and each
            // change would rerun the search twice.
            if(!IsDeleteEvents) { return; }

            SelectChohyoViewModel.PropertyChanged += _selectChohyoViewModel_PropertyChanged;
            FormDateViewModel.PropertyChanged += _formDateViewModel_PropertyChanged;
            ChohyoNumberViewModel.PropertyChanged += _chohyoNumberViewModel_PropertyChanged;

            CustomerViewModel.PropertyChanged += _customerViewModel_PropertyChanged;
            TantoshaViewModel.PropertyChanged += _tantoshaViewModel_PropertyChanged;
            ShohinViewModel.PropertyChanged += _shohinViewModel_PropertyChanged;

            ModifyDateViewModel.PropertyChanged += _modifyDateViewModel_PropertyChanged;
            CreateDateViewModel.PropertyChanged += _createDateViewModel_PropertyChanged;

            PrintViewModel.PropertyChanged += _printViewModel_PropertyChanged;

            NyukinViewModel.PropertyChanged += _nyukinViewModel_PropertyChanged;

            LayoutViewModel.PropertyChanged += _layoutViewModel_PropertyChanged;

            MemoViewModel.PropertyChanged += _memoViewModel_PropertyChanged;

            // Cleared only after every subscription, so the flag reads as attached once all twelve
            // handlers are in place. From then on, CriteriaSelectedFavorite forwards non-null
            // selections to the parent.
            IsDeleteEvents = false;
        }

        /// <summary>
        /// Unsubscribes the same twelve delegate instances that AddEvents added. While they are
        /// detached, editor changes neither update the parent Favorite nor rerun QueryData.
        /// </summary>
        private void DeleteEvents()
        {
            // Mirrors the guard in AddEvents; removing handlers that are not attached is skipped.
            if(IsDeleteEvents) { return; }

            SelectChohyoViewModel.PropertyChanged -= _selectChohyoViewModel_PropertyChanged;
            FormDateViewModel.PropertyChanged -= _formDateViewModel_PropertyChanged;
            ChohyoNumberViewModel.PropertyChanged -= _chohyoNumberViewModel_PropertyChanged;

            CustomerViewModel.PropertyChanged -= _customerViewModel_PropertyChanged;
            TantoshaViewModel.PropertyChanged -= _tantoshaViewModel_PropertyChanged;
            ShohinViewModel.PropertyChanged -= _shohinViewModel_PropertyChanged;

            ModifyDateViewModel.PropertyChanged -= _modifyDateViewModel_PropertyChanged;
            CreateDateViewModel.PropertyChanged -= _createDateViewModel_PropertyChanged;

            PrintViewModel.PropertyChanged -= _printViewModel_PropertyChanged;

            NyukinViewModel.PropertyChanged -= _nyukinViewModel_PropertyChanged;

            LayoutViewModel.PropertyChanged -= _layoutViewModel_PropertyChanged;

            MemoViewModel.PropertyChanged -= _memoViewModel_PropertyChanged;

            // While this flag is true, the CriteriaSelectedFavorite setter stops forwarding
            // selections to the parent until AddEvents clears it.
            IsDeleteEvents = true;
        }

        protected override void OnDispose()
        {
            // Handlers are detached before base disposal so children no longer call back into this
            // instance.
            DeleteEvents();

            base.OnDispose();
        }

        /// <summary>
        /// Maps the panel's form-type choice to the model's FormType. 領収証 maps to 領収書, and any
        /// other value, including 指定しない, leaves the criterion null, meaning no filter. The order
        /// is: update the criterion, rerun the search, then drop the favourite selection, because
        /// the conditions no longer match a saved favourite.
        /// </summary>
        private void SelectChohyoViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            PerformanceLogger.StartTime("帳票種別検索");
            // The sender is the SelectItemCollection initialized with SearchFormType, so
            // SelectedValue is cast straight to that enum.
            var vm = d as SelectItemCollection;

            // 変更時は、Model.Favorite.FormTypeCriteriaも更新する
            var searchFormType = (SearchFormType)vm.SelectedValue;
            // Stays null unless one of the four named form types matches. Example: choosing 請求明細書
            // sets FormType.Detailed, and 見積書 sets FormType.Quote.
            FormType? formType = null;

            switch (searchFormType)
            {
                case SearchFormType.見積書:
                    formType = FormType.Quote;
                    break;
                case SearchFormType.請求書:
                    formType = FormType.DeliveryInvoice;
                    break;
                case SearchFormType.請求明細書:
                    formType = FormType.Detailed;
                    break;
                case SearchFormType.領収証:
                    formType = FormType.Receipt;
                    break;
                default:
                    //指定しない
                    break;
            }
            (this.Parent as FormListViewModel).Favorite.FormTypeCriteria = formType;

            (this.Parent as FormListViewModel).QueryData();
            // Assigning null never pushes anything to the parent Favorite, because the setter only
            // forwards non-null values.
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// There is no filter on the property name here. Every PropertyChanged the form-date editor
        /// raises rebuilds the whole DateCriteria, writes it to FormDateCriteria and reruns the
        /// query.
        /// </summary>
        private void FormDateViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchDateViewModel;
            (this.Parent as FormListViewModel).Favorite.FormDateCriteria = this.DateViewModelToDateCriteria(vm);
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// SearchText is copied into FormNoCriteria as it is, including null or empty text. Like
        /// the date handlers, this one reacts to every notification from its editor.
        /// </summary>
        private void ChohyoNumberViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchTextViewModel;
            (Parent as FormListViewModel).Favorite.FormNoCriteria = vm.SearchText;
            (Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// _searchTextChangeArgs is built from SearchTextViewModel but is used here to filter
        /// SearchListViewModel notifications. Only the property name string is compared, so the two
        /// types just need to share the SearchText name.
        /// </summary>
        private void CustomerViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            // Filters to SearchText so that other notifications from the list view model do not
            // trigger a search.
            if (e.PropertyName == _searchTextChangeArgs.PropertyName)
            {
                var vm = d as SearchListViewModel;
                (this.Parent as FormListViewModel).Favorite.CustomerNameCriteria = vm.SearchText;
                (this.Parent as FormListViewModel).QueryData();
                ClearCriteriaSelectedFavorite();
            }
        }

        /// <summary>
        /// The contact-person text goes to ContactPersonCriteria. As with the other plain text
        /// editors, every notification updates the criterion, reruns the query and clears the
        /// favourite selection.
        /// </summary>
        private void TantoshaViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchTextViewModel;
            (this.Parent as FormListViewModel).Favorite.ContactPersonCriteria = vm.SearchText;
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        private void ShohinViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            // Same filter as the customer handler.
            if (e.PropertyName == _searchTextChangeArgs.PropertyName)
            {
                var vm = d as SearchListViewModel;
                (this.Parent as FormListViewModel).Favorite.ProductNameCriteria = vm.SearchText;
                (this.Parent as FormListViewModel).QueryData();
                ClearCriteriaSelectedFavorite();
            }
        }

        /// <summary>
        /// Same conversion as the form-date handler, written to DateUpdatedCriteria instead.
        /// </summary>
        private void ModifyDateViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchDateViewModel;
            (this.Parent as FormListViewModel).Favorite.DateUpdatedCriteria = this.DateViewModelToDateCriteria(vm);
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }
        /// <summary>
        /// Same conversion again, written to DateCreatedCriteria.
        /// </summary>
        private void CreateDateViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchDateViewModel;
            (this.Parent as FormListViewModel).Favorite.DateCreatedCriteria = this.DateViewModelToDateCriteria(vm);
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// Maps 印刷済 to PrintState.PRINTED and 未印刷 to 未印刷; anything else gives null, meaning no filter.
        /// </summary>
        private void PrintViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            // The sender is PrintViewModel, initialized with SearchPrintState, so SelectedValue is
            // cast to that enum.
            var vm = d as SelectItemCollection;

            // 変更時は、Model.Favorite.PrintedCriteriaも更新する
            var printState = (SearchPrintState)vm.SelectedValue;
            // Example: 未印刷 maps to PrintState.NONPRINT. 指定しない leaves null, so the parent's
            // PrintedCriteria is cleared, not left at its old value.
            PrintState? printed = null;

            switch (printState)
            {
                case SearchPrintState.印刷済:
                    printed = PrintState.PRINTED;
                    break;
                case SearchPrintState.未印刷:
                    printed = PrintState.NONPRINT;
                    break;
                default:
                    //指定しない
                    break;
            }

            (this.Parent as FormListViewModel).Favorite.PrintedCriteria = printed;
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// Maps each payment choice to its PaidState; 指定しない or any unknown value gives null.
        /// </summary>
        private void NyukinViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SelectItemCollection;

            // 変更時は、Model.Favorite.PaidCriteriaも更新する
            var nyukin = (SearchMoneyReceiving)vm.SelectedValue;
            // 対象外 maps to PaidState.Unset. That is a set criterion, different from null, so
            // choosing it still filters. Only 指定しない or an unlisted value keeps null.
            PaidState? paid = null;

            switch (nyukin)
            {
                case SearchMoneyReceiving.入金済:
                    paid = PaidState.Paid;
                    break;
                case SearchMoneyReceiving.未入金:
                    paid = PaidState.NotPaid;
                    break;
                case SearchMoneyReceiving.対象外:
                    paid = PaidState.Unset;
                    break;
                default:
                    //指定しない
                    break;
            }

            (this.Parent as FormListViewModel).Favorite.PaidCriteria = paid;
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// The layout-name text goes to LayoutNameCriteria. The update, query and
        /// selection-clearing steps run in the same order as in the other handlers.
        /// </summary>
        private void LayoutViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchTextViewModel;
            (this.Parent as FormListViewModel).Favorite.LayoutNameCriteria = vm.SearchText;
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// The memo text goes to MemoCriteria, with the same three steps in the same order.
        /// </summary>
        private void MemoViewModel_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            var vm = d as SearchTextViewModel;
            (this.Parent as FormListViewModel).Favorite.MemoCriteria = vm.SearchText;
            (this.Parent as FormListViewModel).QueryData();
            ClearCriteriaSelectedFavorite();
        }

        /// <summary>
        /// The favourite currently selected in the panel's list. Every condition handler resets it
        /// to null after an edit, because the edited conditions no longer come from a saved entry.
        /// </summary>
        private Favorite _criteriaSelectedFavorite;
        static PropertyChangedEventArgs _criteriaSelectedFavoriteChangedEventArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.CriteriaSelectedFavorite);
        public Favorite CriteriaSelectedFavorite
        {
            get { return _criteriaSelectedFavorite; }
            set
            {
                // Favourites are equal when their IDs are equal, so assigning a different instance
                // with the same ID neither stores it nor notifies.
                var comparer = new FavoriteComparer();
                // Going from null to a favourite, from a favourite to null, or from one ID to
                // another counts as a change. Going from null to null, or to another instance with
                // the same ID, does not.
                if (comparer.Equals(_criteriaSelectedFavorite, value) == false)
                {
                    // The value is stored and announced before anything is forwarded, so the view
                    // shows the selection even when the flag blocks the parent update.
                    _criteriaSelectedFavorite = value;
                    NotifyPropertyChanged(_criteriaSelectedFavoriteChangedEventArgs);

                    // The favourite is forwarded to the parent only while the handlers are
                    // attached. A null favourite is never forwarded. During SetSearchCondition or
                    // a save, which run with the flag set, selecting a favourite leaves the parent
                    // Favorite untouched.
                    if(IsDeleteEvents == false)
                    {
                        if(_criteriaSelectedFavorite != null)
                        {
                            (Parent as FormListViewModel).Favorite = _criteriaSelectedFavorite;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a DateCriteria from the date view model. Unknown methods map to 指定しない and unknown
        /// units map to days. The To date is moved to the last time of its day, so a range ending
        /// on a given day includes records from later that day. Both absolute and relative fields
        /// are always copied, whichever method is selected.
        /// </summary>
        private DateCriteria DateViewModelToDateCriteria(SearchDateViewModel vm)
        {
            // A new DateCriteria is built on every call. The date handlers therefore replace the
            // parent's criterion object instead of mutating the one it already holds.
            DateCriteria dateCriteria = new DateCriteria();

            // Example: 相対指定 gives Relative and 絶対指定 gives Absolute. 指定しない, or any value not
            // listed, gives Undefined.
            switch (vm.SelectedMethod)
            {
                case SearchDateMethod.絶対指定:
                    dateCriteria.DateCriteriaType = DateCriteriaType.Absolute;
                    break;
                case SearchDateMethod.相対指定:
                    dateCriteria.DateCriteriaType = DateCriteriaType.Relative;
                    break;
                default:
                    dateCriteria.DateCriteriaType = DateCriteriaType.Undefined;
                    break;
            }

            // AbsoluteFromDate is copied unchanged, time included. Only the To side is moved to
            // the last time of its day, and a null DateTo stays null.
            dateCriteria.AbsoluteFromDate = vm.DateFrom;
            // 時間で指定されない日付の場合は、時分秒に23:59:59を設定する
            dateCriteria.AbsoluteToDate = vm.DateTo.HasValue ? (DateTime?)DataUtility.ToTheDaysLastTime(vm.DateTo.Value) : null;

            // Example: a relative count of 3 with unit か月 gives RelativeValue 3 and RelativeUnit
            // M. With 年 the unit would be Y, and with 日 or any unlisted unit it is D.
            dateCriteria.RelativeValue = vm.RelativeCount;

            switch (vm.SelectedDateUnit)
            {
                case SearchDateUnit.か月:
                    dateCriteria.RelativeUnit = CalendarUnit.M;
                    break;
                case SearchDateUnit.年:
                    dateCriteria.RelativeUnit = CalendarUnit.Y;
                    break;
                default:
                    dateCriteria.RelativeUnit = CalendarUnit.D;
                    break;
            }

            return dateCriteria;
        }

        /// <summary>
        /// Inverse of DateViewModelToDateCriteria. Unknown criteria types become 指定しない and unknown
        /// units become 日. DateTo is copied as stored, already at the day's last time.
        /// </summary>
        private void DateCriteriaToDateViewModel(DateCriteria dateCriteria, SearchDateViewModel vm)
        {
            // Starts at 指定しない, so Undefined or any type not listed selects it.
            SearchDateMethod searchDateMethod = SearchDateMethod.指定しない;
            switch(dateCriteria.DateCriteriaType)
            {
                case DateCriteriaType.Relative:
                    searchDateMethod = SearchDateMethod.相対指定;
                    break;
                case DateCriteriaType.Absolute:
                    searchDateMethod = SearchDateMethod.絶対指定;
                    break;
            }

            // These writes may raise the editor's own notifications. SetSearchCondition calls this
            // with the handlers detached, so the writes do not feed back into the parent Favorite
            // or trigger a query.
            vm.SelectedMethod = searchDateMethod;
            vm.DateFrom = dateCriteria.AbsoluteFromDate;
            vm.DateTo = dateCriteria.AbsoluteToDate;
            vm.RelativeCount = dateCriteria.RelativeValue;
            // Starts at 日, so D or any unit not listed selects it.
            SearchDateUnit searchDateUnit = SearchDateUnit.日;
            switch(dateCriteria.RelativeUnit)
            {
                case CalendarUnit.M:
                    searchDateUnit = SearchDateUnit.か月;
                    break;
                case CalendarUnit.Y:
                    searchDateUnit = SearchDateUnit.年;
                    break;
            }
            vm.SelectedDateUnit = searchDateUnit;
        }

        // お気に入り検索条件セット処理
        public void SetSearchCondition(Favorite favorite)
        {
            // 検索条件セットの都度再帰的な処理が走る(なかなか検索できない)ので一旦すべてのイベントを削除する
            DeleteEvents();

            // 帳票種別検索条件
            SearchFormType searchFormType = SearchFormType.指定しない;
            // favorite and its three DateCriteria members are dereferenced without null checks, so
            // callers must pass a Favorite with those criteria set. Example: a FormTypeCriteria of
            // Receipt selects 領収証, and a null FormTypeCriteria keeps 指定しない.
            if (favorite.FormTypeCriteria.HasValue)
            {
                switch (favorite.FormTypeCriteria.Value)
                {
                    case FormType.Quote:
                        searchFormType = SearchFormType.見積書;
                        break;
                    case FormType.DeliveryInvoice:
                        searchFormType = SearchFormType.請求書;
                        break;
                    case FormType.Detailed:
                        searchFormType = SearchFormType.請求明細書;
                        break;
                    case FormType.Receipt:
                        searchFormType = SearchFormType.領収証;
                        break;
                    default:
                        break;
                }
            }
            // SelectedValue holds the enum as an int, so the mapped value is cast. A missing
            // criterion selects 指定しない.
            SelectChohyoViewModel.SelectedValue = (int)searchFormType;

            // 帳票日付検索条件
            DateCriteriaToDateViewModel(favorite.FormDateCriteria, this._formDateViewModel);

            // 帳票番号検索条件
            ChohyoNumberViewModel.SearchText = favorite.FormNoCriteria;

            // 得意先検索条件
            CustomerViewModel.SearchText = favorite.CustomerNameCriteria;

            // 得意先担当者検索条件
            TantoshaViewModel.SearchText = favorite.ContactPersonCriteria;

            // 商品検索条件
            ShohinViewModel.SearchText = favorite.ProductNameCriteria;

            // 更新日時検索条件
            DateCriteriaToDateViewModel(favorite.DateUpdatedCriteria, this._modifyDateViewModel);

            // 作成日時検索条件
            DateCriteriaToDateViewModel(favorite.DateCreatedCriteria, this._createDateViewModel);

            // 印刷済検索条件
            SearchPrintState searchPrintState = SearchPrintState.指定しない;
            // Same pattern as the form type: a null PrintedCriteria, or a state not listed, keeps
            // 指定しない.
            if (favorite.PrintedCriteria.HasValue)
            {
                switch (favorite.PrintedCriteria.Value)
                {
                    case PrintState.PRINTED:
                        searchPrintState = SearchPrintState.印刷済;
                        break;
                    case PrintState.NONPRINT:
                        searchPrintState = SearchPrintState.未印刷;
                        break;
                    default:
                        break;
                }
            }
            // A missing or unmapped print state selects 指定しない.
            PrintViewModel.SelectedValue = (int)searchPrintState;

            // 入金検索条件
            SearchMoneyReceiving searchMoneyReceiving = SearchMoneyReceiving.指定しない;
            // PaidState.Unset comes back as 対象外, the reverse of the mapping in
            // NyukinViewModel_PropertyChanged. A null PaidCriteria keeps 指定しない.
            if (favorite.PaidCriteria.HasValue)
            {
                switch (favorite.PaidCriteria.Value)
                {
                    case PaidState.Paid:
                        searchMoneyReceiving = SearchMoneyReceiving.入金済;
                        break;
                    case PaidState.NotPaid:
                        searchMoneyReceiving = SearchMoneyReceiving.未入金;
                        break;
                    case PaidState.Unset:
                        searchMoneyReceiving = SearchMoneyReceiving.対象外;
                        break;
                    default:
                        break;
                }
            }
            // A missing or unmapped payment state selects 指定しない.
            NyukinViewModel.SelectedValue = (int)searchMoneyReceiving;

            //　レイアウト検索条件
            LayoutViewModel.SearchText = favorite.LayoutNameCriteria;

            // メモ検索条件
            MemoViewModel.SearchText = favorite.MemoCriteria;

            // お気に入り選択状態
            CriteriaSelectedFavorite = SearchFavoriteSearchList(favorite);

            // Handlers are reattached only after every field and the favourite selection are set.
            // This avoids one search per assignment, and the selection does not write back to the
            // parent Favorite.
            AddEvents();
        }

        #region プロパティ - Properties
        /// <summary>
        /// Every property in this region follows one pattern: compare references, store the value,
        /// and notify with cached event args. Assigning the instance already held does nothing.
        /// </summary>
        private SearchItemViewModel _chohyoConditionViewModel;
        static PropertyChangedEventArgs _chohyoConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ChohyoConditionViewModel);
        public SearchItemViewModel ChohyoConditionViewModel
        {
            get
            {
                return _chohyoConditionViewModel;
            }

            set
            {
                if (_chohyoConditionViewModel != value)
                {
                    _chohyoConditionViewModel = value;
                    this.NotifyPropertyChanged(_chohyoConditionViewModelChangeArgs);
                }
            }
        }

        private SelectItemCollection _selectChohyoViewModel;
        static PropertyChangedEventArgs _selectChohyoViewModelChangedArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.SelectChohyoViewModel);
        /// <summary>
        /// Replacing an editor through its setter does not move its handler. AddEvents and
        /// DeleteEvents act on whatever instance the property holds when they run, so an editor
        /// swapped between those calls keeps or misses the subscription accordingly.
        /// </summary>
        public SelectItemCollection SelectChohyoViewModel
        {
            get
            {
                return _selectChohyoViewModel;
            }

            set
            {
                if (_selectChohyoViewModel != value)
                {
                    _selectChohyoViewModel = value;
                    this.NotifyPropertyChanged(_selectChohyoViewModelChangedArgs);
                }
            }
        }
       
        private SearchItemViewModel _chohyoDateConditionViewModel;
        static PropertyChangedEventArgs _chohyoDateConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ChohyoDateConditionViewModel);
        public SearchItemViewModel ChohyoDateConditionViewModel
        {
            get
            {
                return _chohyoDateConditionViewModel;
            }

            set
            {
                if (_chohyoDateConditionViewModel != value)
                {
                    _chohyoDateConditionViewModel = value;
                    this.NotifyPropertyChanged(_chohyoDateConditionViewModelChangeArgs);
                }
            }
        }

        private SearchDateViewModel _formDateViewModel;
        static PropertyChangedEventArgs _formDateViewModelChabgeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.FormDateViewModel);
        /// <summary>
        /// SetSearchCondition reaches this editor through the _formDateViewModel field, while
        /// AddEvents and the setup use the property. Both refer to the same object.
        /// </summary>
        public SearchDateViewModel FormDateViewModel
        {
            get
            {
                return _formDateViewModel;
            }

            set
            {
                if (_formDateViewModel != value)
                {
                    _formDateViewModel = value;
                    this.NotifyPropertyChanged(_formDateViewModelChabgeArgs);
                }
            }
        }

        private SearchItemViewModel _chohyoNumberConditionViewModel;
        static PropertyChangedEventArgs _chohyoNumberConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ChohyoNumberConditionViewModel);
        public SearchItemViewModel ChohyoNumberConditionViewModel
        {
            get
            {
                return _chohyoNumberConditionViewModel;
            }

            set
            {
                if (_chohyoNumberConditionViewModel != value)
                {
                    _chohyoNumberConditionViewModel = value;
                    this.NotifyPropertyChanged(_chohyoNumberConditionViewModelChangeArgs);
                }
            }
        }

        private SearchTextViewModel _chohyoNumberViewModel;
        static PropertyChangedEventArgs _chohyoNumberViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ChohyoNumberViewModel);
        public SearchTextViewModel ChohyoNumberViewModel
        {
            get
            {
                return _chohyoNumberViewModel;
            }

            set
            {
                if (_chohyoNumberViewModel != value)
                {
                    _chohyoNumberViewModel = value;
                    this.NotifyPropertyChanged(_chohyoNumberViewModelChangeArgs);
                }
            }
        }
        
        private SearchItemViewModel _customerConditionViewModel;
        static PropertyChangedEventArgs _customerConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.CustomerConditionViewModel);
        public SearchItemViewModel CustomerConditionViewModel
        {
            get
            {
                return _customerConditionViewModel;
            }

            set
            {
                if (_customerConditionViewModel != value)
                {
                    _customerConditionViewModel = value;
                    this.NotifyPropertyChanged(_customerConditionViewModelChangeArgs);
                }
            }
        }

        private SearchListViewModel _customerViewModel;
        static PropertyChangedEventArgs _customerViewModelChangedArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.CustomerViewModel);
        /// <summary>
        /// The pick list is assigned only in SetupCustomer. A SearchListViewModel assigned here
        /// later would start without the seven customer names.
        /// </summary>
        public SearchListViewModel CustomerViewModel
        {
            get { return _customerViewModel; }
            set
            {
                if (_customerViewModel != value)
                {
                    _customerViewModel = value;
                    this.NotifyPropertyChanged(_customerViewModelChangedArgs);
                }
            }
        }

        private SearchItemViewModel _tantoshaConditionViewModel;
        static PropertyChangedEventArgs _tantoshaConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.TantoshaConditionViewModel);
        public SearchItemViewModel TantoshaConditionViewModel
        {
            get
            {
                return _tantoshaConditionViewModel;
            }

            set
            {
                if (_tantoshaConditionViewModel != value)
                {
                    _tantoshaConditionViewModel = value;
                    this.NotifyPropertyChanged(_tantoshaConditionViewModelChangeArgs);
                }
            }
        }

        private SearchTextViewModel _tantoshaViewModel;
        static PropertyChangedEventArgs _tantoshaViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.TantoshaViewModel);
        public SearchTextViewModel TantoshaViewModel
        {
            get
            {
                return _tantoshaViewModel;
            }

            set
            {
                if (_tantoshaViewModel != value)
                {
                    _tantoshaViewModel = value;
                    this.NotifyPropertyChanged(_tantoshaViewModelChangeArgs);
                }
            }
        }

        private SearchItemViewModel _shohinConditionViewModel;
        static PropertyChangedEventArgs _shohinConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ShohinConditionViewModel);
        public SearchItemViewModel ShohinConditionViewModel
        {
            get
            {
                return _shohinConditionViewModel;
            }

            set
            {
                if (_shohinConditionViewModel != value)
                {
                    _shohinConditionViewModel = value;
                    this.NotifyPropertyChanged(_shohinConditionViewModelChangeArgs);
                }
            }
        }

        private SearchListViewModel _shohinViewModel;
        static PropertyChangedEventArgs _shohinViewModelChangeAegs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ShohinViewModel);
        public SearchListViewModel ShohinViewModel
        {
            get { return _shohinViewModel; }
            set
            {
                if (_shohinViewModel != value)
                {
                    _shohinViewModel = value;
                    this.NotifyPropertyChanged(_shohinViewModelChangeAegs);
                }
            }
        }

        private SearchItemViewModel _modifyDateConditionViewModel;
        static PropertyChangedEventArgs _modifyDateConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ModifyDateConditionViewModel);
        public SearchItemViewModel ModifyDateConditionViewModel
        {
            get
            {
                return _modifyDateConditionViewModel;
            }

            set
            {
                if (_modifyDateConditionViewModel != value)
                {
                    _modifyDateConditionViewModel = value;
                    this.NotifyPropertyChanged(_modifyDateConditionViewModelChangeArgs);
                }
            }
        }

        private SearchDateViewModel _modifyDateViewModel;
        PropertyChangedEventArgs _modifyDateViewModelChabgeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.ModifyDateViewModel);
        public SearchDateViewModel ModifyDateViewModel
        {
            get
            {
                return _modifyDateViewModel;
            }

            set
            {
                if (_modifyDateViewModel != value)
                {
                    _modifyDateViewModel = value;
                    this.NotifyPropertyChanged(_modifyDateViewModelChabgeArgs);
                }
            }
        }

        private SearchItemViewModel _createDateConditionViewModel;
        static PropertyChangedEventArgs _createDateConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.CreateDateConditionViewModel);
        public SearchItemViewModel CreateDateConditionViewModel
        {
            get
            {
                return _createDateConditionViewModel;
            }

            set
            {
                if (_createDateConditionViewModel != value)
                {
                    _createDateConditionViewModel = value;
                    this.NotifyPropertyChanged(_createDateConditionViewModelChangeArgs);
                }
            }
        }

        private SearchDateViewModel _createDateViewModel;
        PropertyChangedEventArgs _createDateViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.CreateDateViewModel);
        public SearchDateViewModel CreateDateViewModel
        {
            get
            {
                return _createDateViewModel;
            }

            set
            {
                if (_createDateViewModel != value)
                {
                    _createDateViewModel = value;
                    this.NotifyPropertyChanged(_createDateViewModelChangeArgs);
                }
            }
        }

        private SearchItemViewModel _printConditionViewModel;
        static PropertyChangedEventArgs _printConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.PrintConditionViewModel);
        public SearchItemViewModel PrintConditionViewModel
        {
            get
            {
                return _printConditionViewModel;
            }

            set
            {
                if (_printConditionViewModel != value)
                {
                    _printConditionViewModel = value;
                    this.NotifyPropertyChanged(_printConditionViewModelChangeArgs);
                }
            }
        }

        private SelectItemCollection _printViewModel;
        static PropertyChangedEventArgs _printViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.PrintViewModel);
        public SelectItemCollection PrintViewModel
        {
            get
            {
                return _printViewModel;
            }

            set
            {
                if (_printViewModel != value)
                {
                    _printViewModel = value;
                    this.NotifyPropertyChanged(_printViewModelChangeArgs);
                }
            }
        }

        private SearchItemViewModel _nyukinConditionViewModel;
        static PropertyChangedEventArgs _nyukinConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.NyukinConditionViewModel);
        public SearchItemViewModel NyukinConditionViewModel
        {
            get
            {
                return _nyukinConditionViewModel;
            }

            set
            {
                if (_nyukinConditionViewModel != value)
                {
                    _nyukinConditionViewModel = value;
                    this.NotifyPropertyChanged(_nyukinConditionViewModelChangeArgs);
                }
            }
        }

        private SelectItemCollection _nyukinViewModel;
        static PropertyChangedEventArgs _nyukinViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.NyukinViewModel);
        public SelectItemCollection NyukinViewModel
        {
            get
            {
                return _nyukinViewModel;
            }

            set
            {
                if (_nyukinViewModel != value)
                {
                    _nyukinViewModel = value;
                    this.NotifyPropertyChanged(_nyukinViewModelChangeArgs);
                }
            }
        }

        private List<Favorite> _favoriteSearchList;
        static PropertyChangedEventArgs _favoriteSearchListChangedEventArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.FavoriteSearchList);
        /// <summary>
        /// Only a reference comparison is done. Adding to or clearing the list in place raises no
        /// notification, which is why SetupFavorite always assigns a new List.
        /// </summary>
        public List<Favorite> FavoriteSearchList
        {
            get
            {
                return _favoriteSearchList;
            }
            set
            {
                if (_favoriteSearchList != value)
                {
                    _favoriteSearchList = value;
                    this.NotifyPropertyChanged(_favoriteSearchListChangedEventArgs);
                }
            }
        }

        private SearchItemViewModel _layoutConditionViewModel;
        static PropertyChangedEventArgs _layoutConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.LayoutConditionViewModel);
        public SearchItemViewModel LayoutConditionViewModel
        {
            get
            {
                return _layoutConditionViewModel;
            }

            set
            {
                if (_layoutConditionViewModel != value)
                {
                    _layoutConditionViewModel = value;
                    this.NotifyPropertyChanged(_layoutConditionViewModelChangeArgs);
                }
            }
        }

        private SearchTextViewModel _layoutViewModel;
        static PropertyChangedEventArgs _layoutViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.LayoutViewModel);
        public SearchTextViewModel LayoutViewModel
        {
            get
            {
                return _layoutViewModel;
            }

            set
            {
                if (_layoutViewModel != value)
                {
                    _layoutViewModel = value;
                    this.NotifyPropertyChanged(_layoutViewModelChangeArgs);
                }
            }
        }

        private SearchItemViewModel _memoConditionViewModel;
        static PropertyChangedEventArgs _memoConditionViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.MemoConditionViewModel);
        public SearchItemViewModel MemoConditionViewModel
        {
            get
            {
                return _memoConditionViewModel;
            }

            set
            {
                if (_memoConditionViewModel != value)
                {
                    _memoConditionViewModel = value;
                    this.NotifyPropertyChanged(_memoConditionViewModelChangeArgs);
                }
            }
        }

        private SearchTextViewModel _memoViewModel;
        static PropertyChangedEventArgs _memoViewModelChangeArgs = ObservableHelper.CreateArgs<SearchPanelViewModel>(x => x.MemoViewModel);
        public SearchTextViewModel MemoViewModel
        {
            get
            {
                return _memoViewModel;
            }

            set
            {
                if (_memoViewModel != value)
                {
                    _memoViewModel = value;
                    this.NotifyPropertyChanged(_memoViewModelChangeArgs);
                }
            }
        }
        #endregion

        #region コマンド：検索条件をクリアする - Clear Search Condition
        /// <summary>
        /// Created on first read and then cached, so every binding gets the same command instance.
        /// </summary>
        private SimpleCommand<object, object> _clearSearchConditionCommand;
        public SimpleCommand<object, object> ClearSearchConditionCommand
        {
            get
            {
                if (this._clearSearchConditionCommand == null)
                {
                    this._clearSearchConditionCommand = new SimpleCommand<object, object>(this.OnClearSearchConditionCommand);
                }

                return this._clearSearchConditionCommand;
            }
        }

        /// <summary>
        /// Handlers are detached while the parent Favorite is replaced with an empty one, then
        /// reattached.
        /// </summary>
        private void OnClearSearchConditionCommand(object sender)
        {
            // ひとつひとつをセットしていくと無意味な処理が入るためデリゲートにイベント発生のお願いをしない(処理がおもたくなる)
            DeleteEvents();

            // クリアがかかった時点でMainWindow(FormListViewModel.Favorite)の持つ変数をクリア状態にする
            (Parent as FormListViewModel).Favorite = new Favorite();

            // Between the two calls, only the parent's Favorite is replaced. This method writes
            // none of the editors and does not change the favourite selection.
            AddEvents();
        }
        #endregion

        #region コマンド：検索条件を保存する - Save Search Condition
        private SimpleCommand<object, object> _saveSearchConditionCommand;
        public SimpleCommand<object, object> SaveSearchConditionCommand
        {
            get
            {
                if (this._saveSearchConditionCommand == null)
                {
                    this._saveSearchConditionCommand = new SimpleCommand<object, object>(this.OnSaveSearchConditionCommand);
                }

                return this._saveSearchConditionCommand;
            }
        }

        /// <summary>
        /// Requires the parent's TopAreaViewModel to be a DetailListViewModel, whose DialogService
        /// shows both dialogs. The steps are: ask for a name, copy the parent's conditions, store
        /// the copy, reload the list, select the stored entry, broadcast it, and confirm.
        /// </summary>
        private void OnSaveSearchConditionCommand(object sender)
        {
            var _detailListViewModel = (Parent as FormListViewModel).TopAreaViewModel as DetailListViewModel;
            var dlg = _detailListViewModel.DialogService;
            // Used as the confirmation text, and with 名 appended as the name prompt.
            var message = "お気に入り検索";

            // 検索名入力ダイヤログ
            string searchName = string.Empty;

            // Cancelling the name dialog returns without saving anything.
            if (dlg.ShowG909(message + "名", out searchName) != System.Windows.MessageBoxResult.OK) { return; }

            // Logged only after the user confirms a name and before the copy is made.
            Logger.Info("検索条件登録");
            Favorite _Favorite = new Favorite();
            // A deep copy, so later edits to the parent's current conditions do not change the
            // saved favourite. It then gets a fresh ID, and its created and updated times are set
            // to the same moment.
            _Favorite = (Parent as FormListViewModel).Favorite.DeepCopy<Favorite>();
            // With a new Guid, the copy does not share an ID with the favourite its conditions
            // came from. FavoriteComparer and SearchFavoriteSearchList would otherwise treat the
            // two as the same entry.
            _Favorite.ID = Guid.NewGuid();
            _Favorite.FavoriteName = searchName;
            // Must be true: GetFavoriteListQuery keeps only visible favourites. Without it the
            // reload below would not list the new entry, and the selection lookup would return
            // null.
            _Favorite.Visibility = true;
            _Favorite.DateUpdated = _Favorite.DateCreated = DateTime.Now;

            try
            {
                // The DAO is resolved through IDaoManager from the container on every save.
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var _searchPanelDao = daoManager.GetDao<IFavoriteDao>();
                // Only DataAccessException is caught below. Any other exception leaves the command
                // here with nothing listed or announced.
                _searchPanelDao.Create(_Favorite);
            }
            catch (DataAccessException)
            {
                // When the save fails, the method returns without refreshing the list, selecting
                // the favourite, or notifying anyone.
                return;
            }

            // ひとつひとつをセットしていくと無意味な処理が入るためデリゲートにイベント発生のお願いをしない(処理がおもたくなる)
            IsDeleteEvents = true;

            // 保存したお気に入り検索追加
            SetupFavorite();

            // The flag is true at this point, so the setter does not push the new favourite back
            // to the parent, which already holds these conditions. Only the flag is changed here;
            // the subscribed handlers stay as they were.
            CriteriaSelectedFavorite = SearchFavoriteSearchList(_Favorite);

            // Restores the flag to match the handlers, which remained attached throughout.
            IsDeleteEvents = false;

            // 検索条件ダイアログに追加メッセージを飛ばす
            Mediator.Instance.NotifyColleagues<Favorite>("AddFavoriteMessage", _Favorite);

            // The success dialog is shown only after the favourite has been stored, listed and
            // announced.
            dlg.ShowG912(message);
        }
        #endregion

        /// <summary>
        /// Returns the instance held in FavoriteSearchList with the same ID, not the argument
        /// itself, so a bound selection matches an item of the list. Returns null for a null
        /// argument or when no entry has that ID.
        /// </summary>
        private Favorite SearchFavoriteSearchList(Favorite favorite)
        {
            if (favorite == null)
                return favorite;

            // AsEnumerable runs the lookup in memory over the current list. After the
            // constructor's SetupFavorite, FavoriteSearchList holds a list, possibly empty, so an
            // ID with no match returns null.
            return FavoriteSearchList.AsEnumerable().FirstOrDefault(x => x.ID == favorite.ID);
        }

        /// <summary>
        /// Called last by all twelve handlers, after QueryData, so the selection clears only once
        /// the new search has been requested.
        /// </summary>
        private void ClearCriteriaSelectedFavorite()
        {
            CriteriaSelectedFavorite = null;
        }

        /// <summary>
        /// Keeps the three data reads apart from the view model. Each method returns a deferred
        /// query that is already filtered and ordered.
        /// </summary>
        public interface ISearchPanelViewModelQuery
        {
            IQueryable<CustomerInfo> GetCustomerListQuery();
            IQueryable<ProductInfo> GetProductListQuery();
            IQueryable<Favorite> GetFavoriteListQuery();
        }

        /// <summary>
        /// The implementation the constructor creates directly. Each method resolves IDaoManager
        /// from the container on every call.
        /// </summary>
        public class SearchPanelViewModelQuery : ISearchPanelViewModelQuery
        {
            public IQueryable<CustomerInfo> GetCustomerListQuery()
            {
                try
                {
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    // Highest OrderNo first. The query is deferred, so only exceptions raised
                    // while building it are caught here; errors during enumeration reach the
                    // caller.
                    var customerCollection = daoManager.GetDao<ICustomerInfoDao>().GetQuery().OrderByDescending(x => x.OrderNo);

                    return customerCollection;
                }
                catch (DataAccessException)
                {
                    // When the data access fails, an empty query is returned, so callers see no
                    // entries instead of an exception.
                    return new CustomerInfo[] {}.AsQueryable();
                }
            }

            public IQueryable<ProductInfo> GetProductListQuery()
            {
                try
                {
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    // Same shape as the customer query: ordered by OrderNo descending, with an
                    // empty query when a DataAccessException is raised while it is built.
                    var productCollection = daoManager.GetDao<IProductInfoDao>().GetQuery().OrderByDescending(x => x.OrderNo);

                    return productCollection;
                }
                catch (DataAccessException)
                {
                    return new ProductInfo[] {}.AsQueryable();
                }
            }

            public IQueryable<Favorite> GetFavoriteListQuery()
            {
                try
                {
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    // Only visible favourites, ordered by name, then by newest update, then by
                    // newest creation.
                    var favoriteCollection = daoManager.GetDao<IFavoriteDao>().GetQuery()
                        .Where(x => x.Visibility)
                        .OrderBy(x => x.FavoriteName)
                        .ThenByDescending(x => x.DateUpdated)
                        .ThenByDescending(x => x.DateCreated);

                    return favoriteCollection;
                }
                catch (DataAccessException)
                {
                    // An empty query, as in the other two methods, so SetupFavorite ends with an
                    // empty list instead of an exception.
                    return new Favorite[] {}.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Compares favourites by ID only. Two nulls are equal, and a null never equals a non-null
        /// favourite.
        /// </summary>
        private class FavoriteComparer : IEqualityComparer<Favorite>
        {
            /// <summary>
            /// Lifting each ID to Guid? lets object.Equals handle the null cases: null with null is
            /// true, null with a value is false, and two values compare by Guid equality.
            /// </summary>
            public bool Equals(Favorite x, Favorite y)
            {
                var baseKeyX = x != null ? (Guid?)x.ID : null;
                var baseKeyY = y != null ? (Guid?)y.ID : null;
                return object.Equals(baseKeyX, baseKeyY);
            }
            /// <summary>
            /// Hashes only the ID, matching Equals for non-null favourites.
            /// </summary>
            public int GetHashCode(Favorite obj)
            {
                return obj.ID.GetHashCode();
            }
        }
    }
}
