/*
 * Loads stored form records into a list view, narrowed by search criteria and ordered by a sort
 * setting kept in the registry. The constructor resolves its services from the Unity container and
 * reads three registry settings: sort order, list style and detail panel state. The list-style
 * setting decides whether a ContentsListViewModel or a GridListViewModel becomes ListViewModel, so
 * the registry must be read before that choice. QueryData gets a Favorite from the helper, builds
 * a deferred IQueryable from the form DAO, and passes it through a fixed chain of filters.
 * SortData then orders the query, stores it in QueryResult, reloads the list items and refreshes
 * the detail panel.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.FormList.DetailPanel;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.BizLogic.Data;
using System.Windows;

#endregion

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    public partial class DetailListViewModel : ChildViewModelBase
    {
        #region Fields

        #region Constants

        private const double DefaultDetailPanelHeight = 300;

        #endregion

        #region Private

        private int InvalidItemCount = 0;

        /// <summary>
        /// Reset to false at the start of every QueryData call.
        /// </summary>
        private bool IsDispatchedDeleteInvalidItem;

        /// <summary>
        /// Built once in the constructor from item_PropertyChanged and kept in this field.
        /// </summary>
        private PropertyChangedEventHandler _item_PropertyChanged;

        /// <summary>
        /// Deferred query last stored by SortData, already filtered and ordered.
        /// </summary>
        private IQueryable<FormInfo> _queryResult;
        /// <summary>
        /// Created once from an expression naming the property, so the property name is not
        /// hard-coded as a string; the static instance is shared by every view model of this type.
        /// </summary>
        private static PropertyChangedEventArgs _queryResultChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.QueryResult);

        private ObservableCollection<FormListItemViewModel> _listItemCollection;
        private static PropertyChangedEventArgs _listItemCollectionChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.ListItemCollection);

        private ObservableCollection<FormListItemViewModel> _selectedItemCollection;
        private PropertyChangedEventArgs _selectedItemCollectionChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.SelectedItemCollection);

        private bool _isInvoiceFamily;
        private static PropertyChangedEventArgs _isInvoiceFamilyChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.IsInvoiceFamily);

        private bool _isShowCopyCommand;
        private static PropertyChangedEventArgs _isShowCopyCommandChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.IsShowCopyCommand);

        /// <summary>
        /// Display labels for the sort choices; the constructor fills in three of them.
        /// </summary>
        private List<string> _selectOrderNames;
        private static PropertyChangedEventArgs _selectOrderNamesChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.SelectOrderNames);

        /// <summary>
        /// Current sort key; SortData switches on it, and GetSortOrderFromRegistory sets it from
        /// the registry.
        /// </summary>
        private FormOrder _listFormOrder;
        private static PropertyChangedEventArgs _listFormOrderChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.ListFormOrder);

        private int _listFormOrderIndex;
        private static PropertyChangedEventArgs _listFormOrderIndexChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.ListFormOrderIndex);

        private bool _isShowContentsList;
        private PropertyChangedEventArgs _isShowContentsListChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x =>
                                                                                                                           x.IsShowContentsList);

        /// <summary>
        /// Defaults to shown; GetDetailPanelStatusFromRegistory overwrites it in the constructor
        /// and also falls back to true if the read fails.
        /// </summary>
        private bool _isShowDetailPanel = true;
        private static PropertyChangedEventArgs _isShowDetailPanelChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.IsShowDetailPanel);

        private GridLength _detailPanelHeight;
        private static PropertyChangedEventArgs _detailPanelHeightChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.DetailPanelHeight);

        /// <summary>
        /// Either a ContentsListViewModel or a GridListViewModel, chosen in the constructor from
        /// IsShowContentsList.
        /// </summary>
        private ChildViewModelBase _listViewModel;
        private static PropertyChangedEventArgs _listViewModelChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.ListViewModel);

        private ChildViewModelBase _bottomAreaViewModel;
        private static PropertyChangedEventArgs _bottomAreaViewModelChangeArgs = ObservableHelper.CreateArgs<DetailListViewModel>(x => x.BottomAreaViewModel);

        /// <summary>
        /// Backing fields for the list and form commands exposed by this view model.
        /// </summary>
        private SimpleCommand<object, object> _showContentsListCommand;
        private SimpleCommand<object, object> _showDetailPanelCommand;
        private SimpleCommand<object, object> _openFormCommand;
        private SimpleCommand<object, object> _copyFormCommand;
        private SimpleCommand<object, object> _copyQuoteFormCommand;
        private SimpleCommand<object, object> _copyDeliveryFormCommand;
        private SimpleCommand<object, object> _deleteFormCommand;
        private SimpleCommand<object, object> _printFormCommand;
        private SimpleCommand<object, object> _addDetailedFormCommand;
        private SimpleCommand<object, object> _addRecieptFormCommand;
        private SimpleCommand<object, object> _showFormHistoryCommand;
        private SimpleCommand<object, object> _addFormTemplateCommand;
        private SimpleCommand<object, object> _invoiceOutputCommand;

        #endregion

        #region Protected

        // なし

        #endregion

        #endregion

        #region Properties

        #region Public

        private IDetailListViewModelHelper detailListViewModelHelper { get; set; }

        /// <summary>
        /// Resolved from the container in the constructor.
        /// </summary>
        public ITaxRateTypeUtility TaxRateTypeUtility { get; set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Services are resolved first because the registry readers below use both RegistoryService
        /// and Logger, and the readers must finish before ListViewModel is chosen.
        /// </summary>
        public DetailListViewModel()
        {
            Logger = UnitySingleton.Instance.Container.Resolve<ILogger>();
            RegistoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            DialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            TaxRateTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxRateTypeUtility>();

            // Three sort labels are added before the stored sort order is read.
            SelectOrderNames = new List<string>();
            SelectOrderNames.Add("帳票日付");
            SelectOrderNames.Add("更新日時");
            SelectOrderNames.Add("作成日時");

            // 前回起動時の並び順をレジストリより取得する。
            this.GetSortOrderFromRegistory();

            // 一覧表示画面の表示切替え方式をレジストリから取得し、当該モードに従って画面の表示を切替える。
            GetShowFormListdisplayTypeFromRegistory();

            // Reads detail panel visibility and height; a failed read falls back to defaults
            // instead of throwing.
            GetDetailPanelStatusFromRegistory();

            // IsShowContentsList has just been set by the registry read, so the stored list style
            // decides which child view model is resolved. Parent is set before Initialize runs.
            if (IsShowContentsList) {
                ListViewModel = UnitySingleton.Instance.Container.Resolve<ContentsListViewModel>();
                ListViewModel.Parent = this;
                ((ContentsListViewModel) ListViewModel).Initialize();
            } else {
                ListViewModel = UnitySingleton.Instance.Container.Resolve<GridListViewModel>();
                ListViewModel.Parent = this;
                ((GridListViewModel) ListViewModel).Initialize();
            }
            // The detail panel view model takes this instance as its parent, just as the list view
            // model does.
            BottomAreaViewModel = UnitySingleton.Instance.Container.Resolve<DetailPanelViewModel>();
            BottomAreaViewModel.Parent = this;
            // Data access manager; QueryData gets the form DAO from it.
            Context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            detailListViewModelHelper = new DetailListViewModelHelper();
            ListItemCollection = new ObservableCollection<FormListItemViewModel>();
            SelectedItemCollection = new ObservableCollection<FormListItemViewModel>();
            ErrorCodes = new List<ErrorOnMakeingFormDetailed>();
            // The handler delegate is stored once so the same instance is available wherever it is
            // attached or detached.
            _item_PropertyChanged = item_PropertyChanged;
            CancelEditMemo = false;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Runs the same three registry reads as the constructor, but does not swap or rebuild
        /// ListViewModel.
        /// </summary>
        private void ReadRegistory()
        {
            GetSortOrderFromRegistory();
            GetShowFormListdisplayTypeFromRegistory();
            GetDetailPanelStatusFromRegistory();
        }

        /// <summary>
        /// Parses the stored string as a FormOrder name. For example, "DateUpdated" gives
        /// FormOrder.DateUpdated. A null or unknown string makes Enum.Parse throw, and the catch
        /// falls back to MonthInserted. A numeric string parses even when no member has that value;
        /// SortData then matches no case and adds no ordering.
        /// </summary>
        private void GetSortOrderFromRegistory()
        {
            string SortOrderValue = string.Empty;
            try {
                SortOrderValue = RegistoryService.ReadString(RegistoryKey.StateFormOrder);
                ListFormOrder = (FormOrder) Enum.Parse(typeof (FormOrder), SortOrderValue);
            }
            catch (Exception ex) {
                Logger.Error(ex, "レジストリーが読み込めませんでした。");
                ListFormOrder = FormOrder.MonthInserted;
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive string "Detail" selects the grid list. Any other stored
        /// value selects the contents list. A null value is turned into an exception so that it
        /// ends in the catch, which also selects the contents list.
        /// </summary>
        private void GetShowFormListdisplayTypeFromRegistory()
        {
            string ShowFormListDisplayTypeValue = null;
            try {
                ShowFormListDisplayTypeValue = RegistoryService.ReadString(RegistoryKey.StateShowFormListDisplayType);
                if (ShowFormListDisplayTypeValue == null) {
                    throw new Exception();
                }
                if (ShowFormListDisplayTypeValue == "Detail") {
                    IsShowContentsList = false;
                } else // ShowFormListDisplayTypeValueが"Detail"以外のすべての場合
	            {
                    IsShowContentsList = true;
                }
            } catch (Exception ex) {
                Logger.Error(ex, "レジストリーが読み込めませんでした。");
                IsShowContentsList = true;
            }
        }

        /// <summary>
        /// Visibility falls back to true on any read error. The height is read separately, so a
        /// failed visibility read does not stop the height read.
        /// </summary>
        private void GetDetailPanelStatusFromRegistory()
        {
            try {
                IsShowDetailPanel = RegistoryService.ReadBool(RegistoryKey.StateShowFormDetail);
            }
            catch (Exception ex) {
                Logger.Error(ex, "レジストリーが読み込めませんでした。");
                IsShowDetailPanel = true;
            }

            #region ParseDetailPanleHeight

            {
                var value = 0;
                // TryReadInt reports failure instead of throwing. The failure is only logged, and
                // SetDetailPanelHeight is called either way with whatever TryReadInt left in
                // value.
                if (!RegistoryService.TryReadInt(RegistoryKey.StateDetailPanelHeightForm, out value))
                {
                    Logger.Error(Resources.Log_RegReadError + "<key:{0}>", RegistoryKey.StateDetailPanelHeightForm.Name.ToString());
                }
                SetDetailPanelHeight(value);
            }

            #endregion
        }

        /// <summary>
        /// Returns false if building the filtered query or sorting and loading it raises a
        /// DataException, and true otherwise. The favorite supplying the criteria is looked up from
        /// Parent through the helper.
        /// </summary>
        public bool QueryData()
        {
            Logger.Info("帳票リスト表示");

            var favorite = this.detailListViewModelHelper.GetFavorite(Parent);
            var queryResult = default(IQueryable<FormInfo>);
            this.IsDispatchedDeleteInvalidItem = false;

            try {
                // GetQuery and the Where calls only compose a deferred query. Errors from running
                // it can therefore surface later inside SortData, which catches DataException
                // itself.
                queryResult = Context.GetDao<IFormInfoDao>().GetQuery();
                queryResult = FilterQueryResult(favorite, queryResult);
            }
            catch (DataException ex) {
                Logger.Error(ex, "ファイルが読み込めませんでした。");
                return false;
            }
            if (!SortData(queryResult, false))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Each step wraps the previous query in another condition, so all criteria must hold
        /// together. A criterion that is not set leaves the query unchanged.
        /// </summary>
        private IQueryable<FormInfo> FilterQueryResult(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            queryResult = FilterByFormType(favorite, queryResult);
            queryResult = FilterByFormDate(favorite, queryResult);
            queryResult = FilterByCutomerName(favorite, queryResult);
            queryResult = FilterByCutomerPerson(favorite, queryResult);
            queryResult = FilterByProductName(favorite, queryResult);
            queryResult = FilterByDateUpdated(favorite, queryResult);
            queryResult = FilterByDateCreated(favorite, queryResult);
            queryResult = FilterByPrinted(favorite, queryResult);
            queryResult = FilterByPaid(favorite, queryResult);
            queryResult = FilterByLayout(favorite, queryResult);
            queryResult = FilterByMemo(favorite, queryResult);

            // Rows with ReductionUseFlag set are always excluded, whatever the favorite holds.
            queryResult = queryResult.Where(x => x.ReductionUseFlag == false);

            // Form number filtering is applied last, after the ReductionUseFlag exclusion.
            queryResult = FilterByFormNo(favorite, queryResult);

            return queryResult;
        }

        /// <summary>
        /// The helper filter runs only when a form type criterion has a value; with no value every
        /// form type passes.
        /// </summary>
        private IQueryable<FormInfo> FilterByFormType(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (favorite.FormTypeCriteria.HasValue)
            {
                queryResult = this.detailListViewModelHelper.FilterByFormType(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Relative mode keeps forms dated from a computed start date up to the present. Absolute
        /// mode applies each inclusive bound only if that bound is set. Undefined, and any value
        /// not listed, leaves the query unfiltered.
        /// </summary>
        private IQueryable<FormInfo> FilterByFormDate(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            switch (favorite.FormDateCriteria.DateCriteriaType)
            {
                case DateCriteriaType.Relative:
                    if (favorite.FormDateCriteria.RelativeValue.HasValue) {
                    // The start date is computed here, once, and passed through
                    // KeepDateWithinDbLimit before it is captured by the query.
                    var dateCompare = GetRelativeCompareDate(favorite.FormDateCriteria).KeepDateWithinDbLimit();
                    queryResult = queryResult.Where(x => x.FormDate >= dateCompare && x.FormDate <= DateTime.Now);
                    }
                    break;

                case DateCriteriaType.Absolute:
                    if (favorite.FormDateCriteria.AbsoluteFromDate != null) {
                        // Unlike the relative case, this lambda captures favorite itself, so the
                        // bound is read from the criteria object when the provider evaluates the
                        // query, not at this point.
                        queryResult = queryResult.Where(x => x.FormDate >= favorite.FormDateCriteria.AbsoluteFromDate.Value.KeepDateWithinDbLimit());
                    }
                    if (favorite.FormDateCriteria.AbsoluteToDate != null) {
                        queryResult = queryResult.Where(x => x.FormDate <= favorite.FormDateCriteria.AbsoluteToDate.Value.KeepDateWithinDbLimit());
                    }
                    break;

                case DateCriteriaType.Undefined:
                    break;
            }
            return queryResult;
        }

        /// <summary>
        /// An empty or null form number means no filtering on form number.
        /// </summary>
        private IQueryable<FormInfo> FilterByFormNo(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.FormNoCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByFormNo(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Only a non-empty customer name reaches the helper filter.
        /// </summary>
        private IQueryable<FormInfo> FilterByCutomerName(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.CustomerNameCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByCutomerName(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Only a non-empty contact person criterion reaches the helper filter.
        /// </summary>
        private IQueryable<FormInfo> FilterByCutomerPerson(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.ContactPersonCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByCutomerPerson(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Only a non-empty product name reaches the helper filter.
        /// </summary>
        private IQueryable<FormInfo> FilterByProductName(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.ProductNameCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByProductName(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Uses the same relative, absolute and undefined rules as FilterByFormDate, applied to
        /// DateUpdated.
        /// </summary>
        private IQueryable<FormInfo> FilterByDateUpdated(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            switch (favorite.DateUpdatedCriteria.DateCriteriaType)
            {
                case DateCriteriaType.Relative:
                    if (favorite.DateUpdatedCriteria.RelativeValue.HasValue) {
                    var dateCompare = GetRelativeCompareDate(favorite.DateUpdatedCriteria).KeepDateWithinDbLimit();
                    queryResult = queryResult.Where(x => x.DateUpdated >= dateCompare && x.DateUpdated <= DateTime.Now);
                    }
                    break;

                case DateCriteriaType.Absolute:
                    if (favorite.DateUpdatedCriteria.AbsoluteFromDate != null) {
                        queryResult = queryResult.Where(x => x.DateUpdated >= favorite.DateUpdatedCriteria.AbsoluteFromDate.Value.KeepDateWithinDbLimit());
                    }
                    if (favorite.DateUpdatedCriteria.AbsoluteToDate != null) {
                        queryResult = queryResult.Where(x => x.DateUpdated <= favorite.DateUpdatedCriteria.AbsoluteToDate.Value.KeepDateWithinDbLimit());
                    }
                    break;
                case DateCriteriaType.Undefined:
                    break;
            }
            return queryResult;
        }

        /// <summary>
        /// Uses the same relative, absolute and undefined rules as FilterByFormDate, applied to
        /// DateCreated.
        /// </summary>
        private IQueryable<FormInfo> FilterByDateCreated(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            switch (favorite.DateCreatedCriteria.DateCriteriaType)
            {
                case DateCriteriaType.Relative:
                    if (favorite.DateCreatedCriteria.RelativeValue.HasValue) {
                    var dateCompare = GetRelativeCompareDate(favorite.DateCreatedCriteria).KeepDateWithinDbLimit();
                    queryResult = queryResult.Where(x => x.DateCreated >= dateCompare && x.DateCreated <= DateTime.Now);
                    }
                    break;

                case DateCriteriaType.Absolute:
                    if (favorite.DateCreatedCriteria.AbsoluteFromDate != null) {
                        queryResult = queryResult.Where(x => x.DateCreated >= favorite.DateCreatedCriteria.AbsoluteFromDate.Value.KeepDateWithinDbLimit());
                    }
                    if (favorite.DateCreatedCriteria.AbsoluteToDate != null) {
                        queryResult = queryResult.Where(x => x.DateCreated <= favorite.DateCreatedCriteria.AbsoluteToDate.Value.KeepDateWithinDbLimit());
                    }
                    break;
                case DateCriteriaType.Undefined:
                    break;
            }
            return queryResult;
        }

        /// <summary>
        /// PrintedCriteria is nullable; null means printed and unprinted forms both pass.
        /// </summary>
        private IQueryable<FormInfo> FilterByPrinted(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (favorite.PrintedCriteria.HasValue)
            {
                queryResult = this.detailListViewModelHelper.FilterByPrinted(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// PaidCriteria is nullable; null means paid and unpaid forms both pass.
        /// </summary>
        private IQueryable<FormInfo> FilterByPaid(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (favorite.PaidCriteria.HasValue)
            {
                queryResult = this.detailListViewModelHelper.FilterByPaid(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Only a non-empty layout name reaches the helper filter.
        /// </summary>
        private IQueryable<FormInfo> FilterByLayout(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.LayoutNameCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByLayout(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Only a non-empty memo criterion reaches the helper filter.
        /// </summary>
        private IQueryable<FormInfo> FilterByMemo(Favorite favorite, IQueryable<FormInfo> queryResult)
        {
            if (!string.IsNullOrEmpty(favorite.MemoCriteria))
            {
                queryResult = this.detailListViewModelHelper.FilterByMemo(favorite, queryResult);
            }
            return queryResult;
        }

        /// <summary>
        /// Public so a caller can re-sort an existing query; keepSelected is passed on to
        /// ReloadListItem. Returns false only when a DataException occurs while ordering or
        /// reloading, and in that case the detail panel is not refreshed.
        /// </summary>
        public bool SortData(IQueryable<FormInfo> query, bool keepSelected)
        {
            try {
                switch (ListFormOrder) {
                    case FormOrder.FormDate:
                        // Newest form date comes first, and ties are ordered by oldest update
                        // first. For example, two forms dated on the same day, updated at 10:00
                        // and 09:00, are listed as 09:00 then 10:00.
                        query = query.OrderByDescending(x => x.FormDate).ThenBy(x => x.DateUpdated);
                        break;
                    case FormOrder.DateUpdated:
                        query = query.OrderByDescending(x => x.DateUpdated);
                        break;
                    case FormOrder.MonthInserted:
                        // Newest creation date comes first, with the same oldest-update-first tie
                        // rule as the FormDate case.
                        query = query.OrderByDescending(x => x.DateCreated).ThenBy(x => x.DateUpdated);
                        break;
                }

                // QueryResult is stored before the reload. If ReloadListItem then throws a
                // DataException, QueryResult already holds the new query even though the method
                // returns false.
                QueryResult = query;

                ReloadListItem(keepSelected);
            }
            catch (DataException ex) {
                Logger.Error(ex, "ファイルが読み込めませんでした。");
                return false;
            }

            // Runs only after the list has been reloaded without error.
            UpdateDetailPanel();

            return true;
        }

        #endregion

        #region Private

        #endregion

        #endregion
    }
}
