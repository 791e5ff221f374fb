/*
 * The view model behind the candidate tab. It works out the candidate mode (product, customer or
 * general) from the owning layout control's type, then fills the title, sort choices and search
 * targets for that mode. After that, it rebuilds the Items array whenever the search text, sort
 * choice or search target changes. Product and customer modes query a DAO, filter on the selected
 * target and sort by the selected order. General mode picks one of several DAOs, orders by score
 * and text, and filters in memory. The constructor has to set InputCandidateType before
 * initializing and loading, because both steps branch on it. The sort choice is stored in the
 * registry service as "Code", "Name" or "Frecency".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Unity;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using System.Globalization;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.Media;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// 候補タブのViewModelです。
    /// </summary>
    public class CandidateTabViewModel : FormEditChildViewModel
    {
        /// <summary>
        /// このビューモデルを所有するLayoutControlViewModel
        /// </summary>
        LayoutControlViewModel _layoutVm;

        /// <summary>
        /// 検索条件
        /// </summary>
        string _searchText = string.Empty;

        /// <summary>
        /// プロパティーの変更通知用
        /// </summary>
        PropertyChangedEventArgs _searchTextChangeArgs = ObservableHelper.CreateArgs<CandidateTabViewModel>(vm => vm.SearchText);

        /// <summary>
        /// 候補の配列
        /// </summary>
        CandidateItem[] _items;

        /// <summary>
        /// プロパティーの変更通知用
        /// </summary>
        PropertyChangedEventArgs _itemsChangeArgs = ObservableHelper.CreateArgs<CandidateTabViewModel>(vm => vm.Items);

        /// <summary>
        /// 並び替え条件
        /// </summary>
        string _selectedSortItem;

        /// <summary>
        /// 検索対象
        /// </summary>
        string _selectedTargetItem = "すべて";

        /// <summary>
        /// フォーカスが移譲されているか。
        /// </summary>
        private bool _SearchFocus;

        /// <summary>
        /// プロパティーの変更通知用
        /// </summary>
        private static PropertyChangedEventArgs _SearchFocusChangeArgs = ObservableHelper.CreateArgs<CandidateTabViewModel>(x => x.SearchFocus);

        /// <summary>
        /// Bound to the view's lost-focus event. It closes the candidate tabs on the founder's top
        /// option panel unless the newly focused element sits inside a CandidateTabView or is
        /// itself a ComboBoxItem. This keeps the tab open while the user moves within it or opens a
        /// combo box's dropdown.
        /// </summary>
        public ICommand LostFocusCommand { get; private set; }

        /// <summary>
        /// 候補の種類
        /// </summary>
        public CandidateType InputCandidateType { get; private set; }

        /// <summary>
        /// 候補の種類のタイトル
        /// </summary>
        public string CandidateTitle { get; private set; }

        #region 取得プロパティー

        /// <summary>
        /// 並び替え候補
        /// </summary>
        public string[] SortItems { get; private set; }

        /// <summary>
        /// 検索対象
        /// </summary>
        public string[] SearchTargetItems { get; private set; }

        /// <summary>
        /// 並び替え候補のコンボボックス表示 
        /// </summary>
        public bool SortOrderVisibility { get; private set; }

        /// <summary>
        /// 検索条件
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Equal text skips the rebuild entirely. UpdateCandidates runs before the
                // notification, so listeners of SearchText already see the filtered Items.
                if (_searchText != value)
                {
                    _searchText = value;
                    UpdateCandidates();
                    NotifyPropertyChanged(_searchTextChangeArgs);
                }
            }
        }

        /// <summary>
        /// 候補の配列
        /// </summary>
        public CandidateItem[] Items
        {
            get { return _items; }
            set
            {
                // This is a reference comparison on the array. UpdateCandidates always builds a
                // new array, so every successful rebuild raises a notification, even when the
                // contents are unchanged.
                if (_items != value)
                {
                    _items = value;
                    NotifyPropertyChanged(_itemsChangeArgs);
                }
            }
        }

        /// <summary>
        /// 並び替え条件
        /// </summary>
        public string SelectedSortItem
        {
            get { return _selectedSortItem; }
            set
            {
                // The order is saved to the registry first, then the list is rebuilt. A failed
                // registry write is only logged and does not stop the rebuild. This setter raises
                // no change notification of its own.
                if (_selectedSortItem != value)
                {
                    _selectedSortItem = value;
                    ChangeSortItem();
                    UpdateCandidates();
                }
            }
        }

        /// <summary>
        /// 検索対象
        /// </summary>
        public string SelectedTargetItem
        {
            get { return _selectedTargetItem; }
            set
            {
                // There is no equality check, so choosing the same target again still re-runs the
                // whole query. No change notification is raised here.
                _selectedTargetItem = value;
                UpdateCandidates();
            }
        }

        /// <summary>
        /// フォーカスが移譲されているか。
        /// </summary>
        public bool SearchFocus
        {
            get { return _SearchFocus; }
            set
            {
                if (_SearchFocus != value)
                {
                    // Notifies only on a real change. A second call that sets true while the flag
                    // is already true raises nothing.
                    _SearchFocus = value;
                    NotifyPropertyChanged(_SearchFocusChangeArgs);
                }
            }
        }
        #endregion

        #region Private Property

        /// <summary>
        /// 伝票基準日
        /// </summary>
        private DateTime FormTaxBaseDate { get; set; }

        /// <summary>
        /// 消費税計算ロジッククラス
        /// </summary>
        public ITaxRateTypeUtility TaxRateTypeUtility { get; set; }


        #endregion

        #region コンストラクタ

        /// <summary>
        /// 候補ビューのコンストラクター
        /// </summary>
        /// <param name="viewModel">入力候補を表示するレイアウトコントロール</param>
        public CandidateTabViewModel(LayoutControlViewModel viewModel)
        {
            // The steps below run in a fixed order: resolve the tax utility, set the candidate
            // type, initialize the mode's settings, wire the focus command, and finally load the
            // first list.
            DisplayName = "候補";

            this._layoutVm = viewModel;

            // Resolved before anything else because the first product-mode UpdateCandidates at the
            // end of the constructor uses it to compute prices.
            this.TaxRateTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxRateTypeUtility>();

            // Must come before InitailizeCandidate. Until this runs, InputCandidateType holds its
            // default value, and initialization would pick the wrong branch.
            SetCandidateType(_layoutVm);

            // 入力候補情報の初期化
            InitailizeCandidate(InputCandidateType);

            this.LostFocusCommand = new SimpleCommand<object, object>((obj) =>
            {
                // 候補タブから元の画面にフォーカスを移す処理
                FormEditViewModel parent = this._layoutVm.Founder;

                // Walks up from the element that now holds keyboard focus to find an enclosing
                // CandidateTabView. If nothing has focus, or the focused element is not a
                // DependencyObject, castA is null.
                CandidateTabView castA = DependencyObjectHelper.GetParentObject<CandidateTabView>(System.Windows.Input.Keyboard.FocusedElement as DependencyObject);

                if (ReferenceEquals(null, castA))
                {
                    if ((System.Windows.Input.Keyboard.FocusedElement as ComboBoxItem) == null)
                    {
                        // 検索部分でも候補Viewでもなかった場合は候補タブを閉じる
                        DataEditorOptionPanelViewModel castB = parent.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
                        // Focus has moved somewhere other than the tab or a dropdown item, so
                        // every candidate tab is removed from the option panel.
                        castB.RemoveCandidateTabs();
                    }
                }
            });

            // This first load runs after InitailizeCandidate has set _selectedSortItem directly,
            // bypassing the setter. So the stored order is applied here without being written back
            // to the registry.
            UpdateCandidates();
        }



        #endregion

        #region Event

        /// <summary>
        /// 検索条件のテキストボックスにフォーカスを移動させる
        /// </summary>
        public void SearchConditionFocus(string str)
        {
            // The flag is set before the text so the view can move focus to the search box.
            // Assigning the text triggers a rebuild, but only if it differs from the current text.
            SearchFocus = true;
            SearchText = str;
        }

        #endregion

        #region Private

        /// <summary>
        /// 候補の初期化
        /// </summary>
        /// <param name="cType">候補の初期化</param>
        private void InitailizeCandidate(CandidateType cType)
        {
            IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

            if (cType == CandidateType.InputProductCandidate)
            {
                // 現在の伝票基準日を取得（消費税額計算で使用）
                Logger.Info("商品入力候補表示");

                // Product prices depend on the date used to choose a tax rate, so the form's tax
                // base date is captured once here.
                FormEditViewModel formVm = this._layoutVm.Founder;

                // The date is taken only when the main area is a FormViewModel. Otherwise
                // FormTaxBaseDate keeps DateTime's default value.
                if (formVm.MainAreaViewModel is FormViewModel)
                {
                    FormTaxBaseDate = ((FormViewModel)formVm.MainAreaViewModel).TaxBaseDate;
                }

                try
                {
                    IRegistoryService registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

                    String inName = registoryService.ReadString(RegistoryKey.StateProductOrder);
                    // ConvertString maps "Code" and "Name" to labels, and any other value,
                    // including null, to the frequency label. If the read throws,
                    // _selectedSortItem stays null, which the sort methods also treat as frequency
                    // order.
                    _selectedSortItem = this.ConvertString(inName);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "レジストリーが読み込めませんでした。");
                }

                CandidateTitle = "商品入力候補";
                // These labels must match, character for character, the strings compared in
                // SortCustomerInfo, SortProductInfo and ConvertBack. A label that matches none of
                // them falls through to frequency order.
                SortItems = new String[] { "よく使用する順", "コード順", "名前順" };
                // These labels must match the comparisons in SearchProductCandidate. The field's
                // initial value "すべて" falls to the final branch, which searches every field.
                SearchTargetItems = new String[] { "商品コード", "商品名", "メモ", "単価", "すべて" };
                SortOrderVisibility = true;
            }
            else if (cType == CandidateType.InputCustomerCandidate)
            {
                Logger.Info("得意先入力候補表示");

                try
                {
                    IRegistoryService registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

                    String inName = registoryService.ReadString(RegistoryKey.StateCustomerOrder);
                    // Same read as the product branch, but under the customer key, so customer and
                    // product sort orders are remembered separately.
                    _selectedSortItem = this.ConvertString(inName);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "レジストリーが読み込めませんでした。");
                }

                CandidateTitle = "得意先入力候補";
                SortItems = new String[] { "よく使用する順", "コード順", "名前順" };
                // The customer search has no price target. These labels are compared in
                // SearchCustomerCandidate, and "すべて" matches the combined branch there.
                SearchTargetItems = new String[] { "得意先コード", "得意先名", "メモ", "すべて" };
                SortOrderVisibility = true;
            }
            else
            {
                Logger.Info("汎用入力候補表示");

                // This switch only chooses a title. Which DAO is queried is decided separately in
                // UpdateCandidates, which has a matching switch.
                switch (this._layoutVm.LayoutControlType)
                {
                    case LayoutControlType.Abstract:
                        CandidateTitle = "摘要入力候補";
                        break;

                    case LayoutControlType.SalesPerson:
                        CandidateTitle = "自社担当者入力候補";
                        break;


                    // 以下は見積の候補
                    case LayoutControlType.QuoteSubject:
                        CandidateTitle = "件名入力候補";
                        break;

                    case LayoutControlType.QuoteDeliveryDueDate:
                        CandidateTitle = "納入期限入力候補";
                        break;

                    case LayoutControlType.QuoteDealProcess:
                        CandidateTitle = "取引方法入力候補";
                        break;

                    case LayoutControlType.QuoteDeliveryPlace:
                        CandidateTitle = "納入場所入力候補";
                        break;

                    case LayoutControlType.QuoteExpirationDate:
                        CandidateTitle = "有効期限入力候補";
                        break;

                    default:
                        CandidateTitle = "入力候補";
                        break;
                }

                // General candidates always use a fixed score-and-text order. SortItems is never
                // set in this branch and stays null, so the sort combo is hidden.
                SortOrderVisibility = false;

                // Only "すべて" is offered in this mode. UpdateCandidates ignores the target in
                // general mode and always matches on Text.
                SearchTargetItems = new String[] { "すべて" };
            }
        }

        /// <summary>
        /// Persists the current sort label as "Code", "Name" or "Frecency". The customer key is
        /// used only in customer mode; every other mode writes the product key.
        /// </summary>
        private void ChangeSortItem()
        {
            Logger.Info(CandidateTitle + "並び替え");

            try
            {
                string inName = this.ConvertBack(SelectedSortItem);
                RegistoryKey key = (InputCandidateType == CandidateType.InputCustomerCandidate) ? RegistoryKey.StateCustomerOrder : RegistoryKey.StateProductOrder;

                IRegistoryService registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
                registoryService.WriteString(key, inName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "レジストリーが書き込めませんでした。");
                return;
            }
        }

        /// <summary>
        /// 入力候補の種類を取得する
        /// </summary>
        /// <param name="vm"></param>
        private void SetCandidateType(LayoutControlViewModel vm)
        {
            // Product code and product name controls map to product mode, and customer code and
            // customer name controls map to customer mode. Every other control type, listed or
            // not, falls through to general mode.
            switch (vm.LayoutControlType)
            {

                // 商品
                case LayoutControlType.ProductCode:
                case LayoutControlType.ProductName:
                    InputCandidateType = CandidateType.InputProductCandidate;
                    break;

                // 得意先
                case LayoutControlType.CustomerCode:
                case LayoutControlType.CustomerName:
                    InputCandidateType = CandidateType.InputCustomerCandidate;
                    break;

                // 摘要入力
                case LayoutControlType.Abstract:

                // 自社担当者入力
                case LayoutControlType.SalesPerson:

                // 以下は汎用候補
                case LayoutControlType.QuoteSubject:

                case LayoutControlType.QuoteDeliveryDueDate:

                case LayoutControlType.QuoteDealProcess:

                case LayoutControlType.QuoteDeliveryPlace:

                case LayoutControlType.QuoteExpirationDate:
                default:
                    InputCandidateType = CandidateType.InputGeneralCandidate;
                    break;
            }
        }

        /// <summary>
        /// 候補を更新する
        /// </summary>
        private void UpdateCandidates()
        {

            // Only DataAccessException is swallowed; in that case Items keeps its previous array.
            // Other exceptions propagate to the caller, including the NotSupportedException thrown
            // for a general-mode layout type that has no DAO below.
            try
            {
                if (InputCandidateType == CandidateType.InputCustomerCandidate)
                {
                    var query = SearchCustomerCandidate();
                    // The customer query is deferred, so ToArray is where it actually runs. That
                    // keeps the data access inside this try block.
                    Items = query.Select(c => new CandidateItem(_layoutVm, c, SearchText)).ToArray();
                }
                else if (InputCandidateType == CandidateType.InputProductCandidate)
                {
                    var query = SearchProductCandidate();

                    // ToArray builds every CandidateItem immediately using TaxRateTypeUtility.
                    // After that, the utility's cache is cleared, so cached rates do not carry
                    // over to the next search.
                    Items = query.Select(p => new CandidateItem(this._layoutVm, p, this.SearchText, this.TaxRateTypeUtility, FormTaxBaseDate)).ToArray();
                    TaxRateTypeUtility.ClearCache();
                }
                else
                {
                    // 汎用候補の場合の処理

                    IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

                    CompareInfo ci = CultureInfo.CurrentCulture.CompareInfo;
                    // These options make the match ignore case, hiragana versus katakana, and full
                    // versus half width. For example, "abc" matches "ＡＢＣ", and "カ" matches "か".
                    CompareOptions option = CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;

                    IQueryable<GeneralInput> query;
                    switch (this._layoutVm.LayoutControlType)
                    {
                        case LayoutControlType.Abstract:
                            query = daoManager.GetDao<IAbstractDao>().GetQuery();
                            break;

                        case LayoutControlType.SalesPerson:
                            query = daoManager.GetDao<ISalesPersonDao>().GetQuery();
                            break;

                        // 見積画面の入力文字候補
                        case LayoutControlType.QuoteSubject:
                            query = daoManager.GetDao<IQuoteSubjectDao>().GetQuery();
                            break;

                        case LayoutControlType.QuoteDeliveryDueDate:
                            query = daoManager.GetDao<IQuoteDeliveryDueDateDao>().GetQuery();
                            break;

                        case LayoutControlType.QuoteDealProcess:
                            query = daoManager.GetDao<IQuoteDealProcessDao>().GetQuery();
                            break;

                        case LayoutControlType.QuoteDeliveryPlace:
                            query = daoManager.GetDao<IQuoteDeliveryPlaceDao>().GetQuery();
                            break;

                        case LayoutControlType.QuoteExpirationDate:
                            query = daoManager.GetDao<IQuoteExpirationDateDao>().GetQuery();
                            break;


                        default:
                            throw new NotSupportedException();
                    }

                    // Ordering is part of the query, and ToList materializes it before FindAll
                    // filters in memory with the culture-aware comparison. With an empty
                    // SearchText, IndexOf returns 0, so every row is kept.
                    var items = query.OrderByDescending(x=>x.FrecencyScore).ThenBy(x => x.Text).ToList().FindAll(x => { return ci.IndexOf(x.Text, SearchText, option) >= 0; });
                    // FindAll keeps the order from the query, so the candidates appear highest
                    // score first, with ties broken by text.
                    Items = items.Select(g => new CandidateItem(_layoutVm, g, SearchText)).ToArray();

                }
            }
            catch (DataAccessException) { }
        }

        /// <summary>
        /// 得意先候補検索クエリーの生成（遅延評価）
        /// </summary>
        protected IEnumerable<CustomerInfo> SearchCustomerCandidate()
        {
            // Returns a deferred sequence, and nothing is read until the caller enumerates it. A
            // null or empty SearchText skips filtering and returns every customer, sorted.
            IEnumerable<CustomerInfo> query = null;

            IQueryable<CustomerInfo> customerQuery = UnitySingleton.Instance.Container.Resolve<IDaoManager>()
                                                            .GetDao<ICustomerInfoDao>()
                                                            .GetQuery();

            if (string.IsNullOrEmpty(SearchText))
            {
                return SortCustomerInfo(customerQuery);
            }

            if (SelectedTargetItem == "得意先コード")
            {
                // The filters stay on the IQueryable, so they are applied when UpdateCandidates
                // enumerates the result, together with the sort.
                query = customerQuery.Where(x => x.CustomerCode.Contains(SearchText));
            }
            else if (SelectedTargetItem == "得意先名")
            {
                query = customerQuery.Where(x => x.CustomerName.Contains(SearchText));
            }
            else if (SelectedTargetItem == "メモ")
            {
                query = customerQuery.Where(x => x.Memo.Contains(SearchText));
            }
            else
            {
                // Any target other than the three named ones, including "すべて", matches if any of
                // code, memo or name contains the text.
                query = customerQuery.Where(x => x.CustomerCode.Contains(SearchText)
                                     || x.Memo.Contains(SearchText)
                                     || x.CustomerName.Contains(SearchText));
            }

            return SortCustomerInfo(query);
        }

        /// <summary>
        /// Applies the order named by SelectedSortItem. A null or unrecognized label gets the
        /// frequency order in the last branch.
        /// </summary>
        protected IEnumerable<CustomerInfo> SortCustomerInfo(IEnumerable<CustomerInfo> query)
        {
            if (SelectedSortItem == "コード順")
            {
                query = query.OrderBy(x => x.CustomerCode)
                                .ThenBy(x => x.CustomerName)
                                .ThenByDescending(x => x.OrderNo);
            }
            else if (SelectedSortItem == "名前順")
            {
                // 文字列ソートは辞書順に短い順(かな優先、漢字次点)で実装してあるDaoに色々設定を入れ込んだので、これで良い
                query = query.OrderBy(x => x.CustomerName)
                                .ThenBy(x => x.CustomerCode)
                                .ThenByDescending(x => x.OrderNo);
            }
            else
            {
                // The frequency order puts the highest OrderNo first. Code and then name break
                // ties, so rows with equal OrderNo still come out in a stable order.
                query = query.OrderByDescending(x => x.OrderNo)
                                .ThenBy(x => x.CustomerCode)
                                .ThenBy(x => x.CustomerName);
            }

            return query;

        }

        /// <summary>
        /// 商品候補検索クエリーの生成（遅延評価）
        /// </summary>
        protected IEnumerable<ProductInfo> SearchProductCandidate()
        {
            //消費税計算ロジッククラスのキャッシュクリア（毎回呼び出しの前にクリアする仕様なので）
            TaxRateTypeUtility.ClearCache();

            // The cache is cleared before any price is computed, so rates are looked up fresh for
            // this search.
            IEnumerable<ProductInfo> query = null;

            IQueryable<ProductInfo> productQuery = UnitySingleton.Instance.Container.Resolve<IDaoManager>()
                                                            .GetDao<IProductInfoDao>()
                                                            .GetQuery();
            // 端数処理区分
            FractionHandling fractionHandling = (this._layoutVm.ParentContent as FormViewModel).Founder.ConsumptionTaxFractionHandling;

            // 税計算区分
            TaxCounting taxCounting = (this._layoutVm.ParentContent as FormViewModel).TaxCounting.Value;

            // 選択行から入力済みの税計算区分を得る
            TableCellViewModel cell = this._layoutVm.Parent as TableCellViewModel;
            TableItemRowViewModel row = cell.Parent as TableItemRowViewModel;
            // Walks from this control up to its table cell, then to its row, to reach the row's
            // data. rowData is null when that data is not a FormItemRowDataViewModel.
            FormItemRowDataViewModel rowData = row.Data as FormItemRowDataViewModel;
            
            // 選択行から税基準日を得る
            DateTime taxBaseDate = (rowData != null) ? rowData.TaxBaseDateTime : FormTaxBaseDate;

            if (this._layoutVm.Founder.FormType == FormType.Detailed)
            {
                // For detailed forms, the row's tax counting replaces the form-level value.
                // Without row data, it becomes default(TaxCounting).
                taxCounting = (rowData != null) ? ((FormDetailedItemRowDataViewModel)rowData).TaxCounting : default(TaxCounting);
            }

            // No.49関連　商品検索窓からの検索結果をすべて候補表示、商品単価はすべて計算値を表示させる
            if (String.IsNullOrEmpty(SearchText))
            {
                // 画面から取得した標準税率と端数処理区分から、商品情報の商品単価を計算する
                return SortProductInfo(productQuery, taxCounting, fractionHandling, taxBaseDate);
            }

            // The code, name and memo targets stay in the query. The price and all-fields targets
            // compute each product's display price in C#, so they load every product with ToList
            // first and then filter in memory.
            if (SelectedTargetItem == "商品コード")
            {
                query = productQuery.Where(x => x.ProductCode.Contains(SearchText));
            }
            else if (SelectedTargetItem == "商品名")
            {
                query = productQuery.Where(x => x.ProductName.Contains(SearchText));
            }
            else if (SelectedTargetItem == "メモ")
            {
                query = productQuery.Where(x => x.Memo.Contains(SearchText));
            }
            else if (SelectedTargetItem == "単価")
            {
                //IRStd IntType対応 2012/02 ここから
                List<ProductInfo> tempList = productQuery.ToList();
                // Each product's price is computed from its own tax type's default rate on
                // taxBaseDate, and ProductHelper.IsMatchPrice decides whether it matches the
                // search text.
                query = tempList.Where(x => ProductHelper.IsMatchPrice(ProductHelper.CalucDisplayPrice(x, taxCounting, fractionHandling, TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDate, x.TaxTypeID , true).TaxRate), SearchText));
                //IRStd IntType対応 2012/02 ここまで
            }
            else
            {
                //IRStd IntType対応 2012/02 ここから
                List<ProductInfo> tempList = productQuery.ToList();
                // In the all-fields search, ProductHelper decides text matches, unlike the
                // single-field targets above, which use Contains. Results can therefore differ
                // between searching one field and searching all fields.
                query = tempList.Where(x => ProductHelper.IsMatchString(x.ProductCode, SearchText) ||
                    ProductHelper.IsMatchString(x.ProductName, SearchText) ||
                    ProductHelper.IsMatchPrice(ProductHelper.CalucDisplayPrice(x, taxCounting, fractionHandling, TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDate, x.TaxTypeID , true).TaxRate), SearchText) ||
                    ProductHelper.IsMatchString(x.Memo, SearchText));
                //IRStd IntType対応 2012/02 ここまで
            }

            // 画面から取得した標準税率と端数処理区分から、商品情報の商品単価を計算する
            return SortProductInfo(query, taxCounting, fractionHandling, taxBaseDate);
        }

        /// <summary>
        /// Every ordering ends with keys that break ties. The computed display price is one of
        /// those keys, so it is calculated per product during sorting, using the same rate rules as
        /// the price filter. A null or unrecognized label uses frequency order.
        /// </summary>
        private IEnumerable<ProductInfo> SortProductInfo(IEnumerable<ProductInfo> query, TaxCounting taxCounting, FractionHandling fractionHandling, DateTime taxBaseDateTime)
        {
            if (SelectedSortItem == "コード順")
            {
                //IRStd IntType対応 2012/02 ここから
                return query.OrderBy(x => x.ProductCode)
                                .ThenBy(x => x.ProductName)
                                .ThenBy(x => ProductHelper.CalucDisplayPrice(x, taxCounting, fractionHandling, TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDateTime, x.TaxTypeID , true).TaxRate))
                                .ThenByDescending(x => x.OrderNo);
                //IRStd IntType対応 2012/02 ここまで
            }
            else if (SelectedSortItem == "名前順")
            {
                // 文字列ソートは辞書順に短い順(かな優先、漢字次点)で実装してあるDaoに色々設定を入れ込んだので、これで良い
                //IRStd IntType対応 2012/02 ここから
                return query.OrderBy(x => x.ProductName)
                                .ThenBy(x => x.ProductCode)
                                .ThenBy(x => ProductHelper.CalucDisplayPrice(x, taxCounting, fractionHandling, TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDateTime, x.TaxTypeID , true).TaxRate))
                                .ThenByDescending(x => x.OrderNo);
                //IRStd IntType対応 2012/02 ここまで
            }

            // Frecency順
            return query.OrderByDescending(x => x.OrderNo)
                            .ThenBy(x => x.ProductCode)
                            .ThenBy(x => x.ProductName)
                            .ThenBy(x => ProductHelper.CalucDisplayPrice(x, taxCounting, fractionHandling, TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDateTime, x.TaxTypeID , true).TaxRate));
        }

        /// <summary>
        /// 登録情報から参使用情報を登録情報に変換
        /// </summary>
        /// <param name="str">登録情報</param>
        /// <returns>参使用情報</returns>
        protected string ConvertString(String str)
        {
            // Maps the stored registry value to a display label. "Code" becomes "コード順" and "Name"
            // becomes "名前順". Anything else, including null or "Frecency", becomes "よく使用する順".
            switch (str)
            {
                case "Code":
                    return "コード順";

                case "Name":
                    return "名前順";

                default:
                    return "よく使用する順";
            }

        }

        /// <summary>
        /// 使用情報から登録情報を登録情報に変換
        /// </summary>
        /// <param name="str">使用情報</param>
        /// <returns>登録情報</returns>
        protected string ConvertBack(String str)
        {
            // Inverse of ConvertString, used when saving. "コード順" becomes "Code", "名前順" becomes
            // "Name", and any other label becomes "Frecency". So a round trip such as "Code", then
            // "コード順", then "Code" returns the original value.
            switch (str)
            {
                case "コード順":
                    return "Code";

                case "名前順":
                    return "Name";

                default:
                    return "Frecency";
            }
        }

        #endregion
    }
}
