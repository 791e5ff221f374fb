/*
 * Holds the customer list's search criteria as bindable properties and turns them into filters
 * over a query of customer view models. Each criterion property raises PropertyChanged when its
 * value changes, and BuildSearchQuery reads the current values to chain one Where clause per
 * filled-in criterion, combining them with AND. The clear command resets the criteria to their
 * starting values while holding back CriteriaChanged, then raises that event once if any property
 * notification fired during the reset. Text matching goes through ProductHelper.IsMatchString, and
 * date criteria are compared by calendar day, either against a fixed range or against a window
 * that ends today.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls.SearchPanel;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Presentation.Dialog;
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    /// <summary>
    /// Setting a criterion here filters nothing by itself; callers apply the criteria by passing a
    /// query to BuildSearchQuery.
    /// </summary>
    public class CustomerSearchPanelViewModel : ViewModelBaseEX
    {
        /// <summary>
        /// Set to true by the constructor's PropertyChanged handler whenever any property of this
        /// object notifies, including ClearButtonFocus and IsEnableClear; ClearSearchCondition
        /// clears it first and checks it afterwards to learn whether the reset changed anything.
        /// </summary>
        protected bool _notifyExecuted;
        /// <summary>
        /// While true, RaiseCriteriaChanged does nothing, so any call made while
        /// ClearSearchCondition is resetting properties is swallowed and only the single raise at
        /// the end of the clear gets through. Both flags are protected, so derived classes can read
        /// or set them too.
        /// </summary>
        protected bool _suppressIssueCriteriaChangedEvent;

        #region CriteriaChanged

        /// <summary>查詢條件 變更。</summary>
        public event EventHandler<EventArgs> CriteriaChanged;
        /// <summary>通知 ViewModel 的查詢條件變更。</summary>
        public void RaiseCriteriaChanged()
        {
            // Raises only when there is a subscriber and suppression is off; a call made during
            // suppression is dropped, not queued for later.
            if (CriteriaChanged != null && !_suppressIssueCriteriaChangedEvent)
                CriteriaChanged(this, EventArgs.Empty);
        }

        #endregion

        #region プロパティ



        private bool _clearButtonFocus;
        /// <summary>
        /// Cached in a static field so every ClearButtonFocus notification reuses this one args
        /// instance; each criterion property below follows the same pattern.
        /// </summary>
        private static PropertyChangedEventArgs _clearButtonFocusChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.ClearButtonFocus);
        public bool ClearButtonFocus
        {
            get { return _clearButtonFocus; }
            set
            {
                if (_clearButtonFocus != value)
                {
                    _clearButtonFocus = value;
                    NotifyPropertyChanged(_clearButtonFocusChangedEventArgs);
                    // Resetting the backing field without notifying turns this property into a
                    // one-shot trigger: the getter reads true only while the notification on the
                    // previous line is being handled, and false afterwards. Because the stored
                    // value goes back to false, the next assignment of true passes the inequality
                    // check and notifies again, while assigning false outside a notification does
                    // nothing.
                    _clearButtonFocus = false;
                }
            }
        }

        /// <summary>查詢條件 Clear。</summary>
        public ICommand ClearSearchConditionCommand { get; private set; }

        /// <summary>検索条件が指定されているか否か。</summary>
        private bool _isEnableClear = true;
        /// <summary>
        /// The backing field starts true without going through the setter, so no CanExecuteChanged
        /// is raised for the initial value.
        /// </summary>
        private static PropertyChangedEventArgs _isEnableClearChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.IsEnableClear);
        public bool IsEnableClear
        {
            get { return _isEnableClear; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment, even
                // of the current value, makes the command re-query CanExecute, which reads this
                // property, and raises PropertyChanged. The cast relies on
                // ClearSearchConditionCommand holding the SimpleCommand created in the
                // constructor; its setter is private, so nothing outside this class replaces it.
                _isEnableClear = value;
                (ClearSearchConditionCommand as SimpleCommand<object, object>).RaiseCanExecuteChanged();
                NotifyPropertyChanged(_isEnableClearChangedEventArgs);
            }
        }
        #region 取引先コード

        private string _criteriaStringCode = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringCodeChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringCode);
        /// <summary>取引先コード」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringCode
        {
            get { return _criteriaStringCode; }
            set
            {
                // String criteria compare by value, so null and empty count as different here:
                // assigning null while the field holds an empty string notifies. BuildSearchQuery
                // skips both through string.IsNullOrEmpty, which is what makes them equivalent as
                // filters. The same setter shape repeats for every text criterion below.
                if (_criteriaStringCode != value)
                {
                    _criteriaStringCode = value;
                    NotifyPropertyChanged(_criteriaStringCodeChangedEventArgs);
                }
            }
        }

        #endregion

        #region 名称1

        private string _criteriaStringName = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringNameChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringName);
        /// <summary>名称1」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringName
        {
            get { return _criteriaStringName; }
            set
            {
                if (_criteriaStringName != value)
                {
                    _criteriaStringName = value;
                    NotifyPropertyChanged(_criteriaStringNameChangedEventArgs);
                }
            }
        }

        #endregion

        #region フリガナ

        private string _criteriaStringKana = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringKanaChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringKana);
        /// <summary>フリガナ」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringKana
        {
            get { return _criteriaStringKana; }
            set
            {
                if (_criteriaStringKana != value)
                {
                    _criteriaStringKana = value;
                    NotifyPropertyChanged(_criteriaStringKanaChangedEventArgs);
                }
            }
        }

        #endregion

        #region 郵便番号

        private string _criteriaStringZip = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringZipChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringZip);
        /// <summary>郵便番号」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringZip
        {
            get { return _criteriaStringZip; }
            set
            {
                if (_criteriaStringZip != value)
                {
                    _criteriaStringZip = value;
                    NotifyPropertyChanged(_criteriaStringZipChangedEventArgs);
                }
            }
        }

        #endregion

        #region 住所１

        private string _criteriaStringAddress1 = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringAddress1ChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringAddress1);
        /// <summary>住所１」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringAddress1
        {
            get { return _criteriaStringAddress1; }
            set
            {
                if (_criteriaStringAddress1 != value)
                {
                    _criteriaStringAddress1 = value;
                    NotifyPropertyChanged(_criteriaStringAddress1ChangedEventArgs);
                }
            }
        }

        #endregion

        #region 住所２

        private string _criteriaStringAddress2 = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringAddress2ChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringAddress2);
        /// <summary>住所２」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringAddress2
        {
            get { return _criteriaStringAddress2; }
            set
            {
                if (_criteriaStringAddress2 != value)
                {
                    _criteriaStringAddress2 = value;
                    NotifyPropertyChanged(_criteriaStringAddress2ChangedEventArgs);
                }
            }
        }

        #endregion

        #region TEL

        private string _criteriaStringTel = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringTelChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringTel);
        /// <summary>TEL」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringTel
        {
            get { return _criteriaStringTel; }
            set
            {
                if (_criteriaStringTel != value)
                {
                    _criteriaStringTel = value;
                    NotifyPropertyChanged(_criteriaStringTelChangedEventArgs);
                }
            }
        }

        #endregion

        #region FAX

        private string _criteriaStringFax = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringFaxChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringFax);
        /// <summary>FAX」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringFax
        {
            get { return _criteriaStringFax; }
            set
            {
                if (_criteriaStringFax != value)
                {
                    _criteriaStringFax = value;
                    NotifyPropertyChanged(_criteriaStringFaxChangedEventArgs);
                }
            }
        }

        #endregion

        #region 部署

        private string _criteriaStringDepartment = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringDepartmentChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringDepartment);
        /// <summary>部署」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringDepartment
        {
            get { return _criteriaStringDepartment; }
            set
            {
                if (_criteriaStringDepartment != value)
                {
                    _criteriaStringDepartment = value;
                    NotifyPropertyChanged(_criteriaStringDepartmentChangedEventArgs);
                }
            }
        }

        #endregion

        #region 役職

        private string _criteriaStringPosition = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringPositionChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringPosition);
        /// <summary>役職」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringPosition
        {
            get { return _criteriaStringPosition; }
            set
            {
                if (_criteriaStringPosition != value)
                {
                    _criteriaStringPosition = value;
                    NotifyPropertyChanged(_criteriaStringPositionChangedEventArgs);
                }
            }
        }

        #endregion

        #region 取引先担当者

        private string _criteriaStringContactPerson = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringContactPersonChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringContactPerson);
        /// <summary>取引先担当者」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringContactPerson
        {
            get { return _criteriaStringContactPerson; }
            set
            {
                if (_criteriaStringContactPerson != value)
                {
                    _criteriaStringContactPerson = value;
                    NotifyPropertyChanged(_criteriaStringContactPersonChangedEventArgs);
                }
            }
        }

        #endregion

        #region 敬称

        private string _criteriaStringTitle = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringTitleChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringTitle);
        /// <summary>敬称」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringTitle
        {
            get { return _criteriaStringTitle; }
            set
            {
                if (_criteriaStringTitle != value)
                {
                    _criteriaStringTitle = value;
                    NotifyPropertyChanged(_criteriaStringTitleChangedEventArgs);
                }
            }
        }

        #endregion

        #region ランク
        
        /// <summary>
        /// All turns the rank filter off; any other value applies the inclusive From–To range from
        /// the next two properties, and BuildSearchQuery does not tell those other values apart.
        /// </summary>
        private SearchRatingPanelType _criteriaRatingSearchType = SearchRatingPanelType.All;
        private static PropertyChangedEventArgs _criteriaRatingSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaRatingSearchType);
        /// <summary>ランク」的查詢條件。</summary>
        public SearchRatingPanelType CriteriaRatingSearchType
        {
            get { return _criteriaRatingSearchType; }
            set
            {
                if (_criteriaRatingSearchType != value)
                {
                    _criteriaRatingSearchType = value;
                    NotifyPropertyChanged(_criteriaRatingSearchTypeChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// The starting values 1 and 5 match what ClearSearchCondition restores, so a cleared panel
        /// matches a new one. Nothing keeps From at or below To.
        /// </summary>
        private int _criteriaRatingFromPoint = 1;
        private static PropertyChangedEventArgs _criteriaRatingFromPointChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaRatingFromPoint);
        /// <summary>ランク」的查詢條件。</summary>
        public int CriteriaRatingFromPoint
        {
            get { return _criteriaRatingFromPoint; }
            set
            {
                if (_criteriaRatingFromPoint != value)
                {
                    _criteriaRatingFromPoint = value;
                    NotifyPropertyChanged(_criteriaRatingFromPointChangedEventArgs);
                }
            }
        }

        private int _criteriaRatingToPoint = 5;
        private static PropertyChangedEventArgs _criteriaRatingToPointChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaRatingToPoint);
        /// <summary>ランク」的查詢條件。</summary>
        public int CriteriaRatingToPoint
        {
            get { return _criteriaRatingToPoint; }
            set
            {
                if (_criteriaRatingToPoint != value)
                {
                    _criteriaRatingToPoint = value;
                    NotifyPropertyChanged(_criteriaRatingToPointChangedEventArgs);
                }
            }
        }

        #endregion

        #region 備考

        private string _criteriaStringMemo = string.Empty;
        private static PropertyChangedEventArgs _criteriaStringMemoChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaStringMemo);
        /// <summary>備考」的查詢條件，null（象徵什麼都不指定）與空字串同等處理。</summary>
        public string CriteriaStringMemo
        {
            get { return _criteriaStringMemo; }
            set
            {
                if (_criteriaStringMemo != value)
                {
                    _criteriaStringMemo = value;
                    NotifyPropertyChanged(_criteriaStringMemoChangedEventArgs);
                }
            }
        }

        #endregion

        #region 更新日

        private SearchDatePanelType _criteriaDateUpdatedSearchType = SearchDatePanelType.All;
        private static PropertyChangedEventArgs _criteriaDateUpdatedSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateUpdatedSearchType);
        /// <summary>更新日」的查詢條件。</summary>
        public SearchDatePanelType CriteriaDateUpdatedSearchType
        {
            get { return _criteriaDateUpdatedSearchType; }
            set
            {
                if (_criteriaDateUpdatedSearchType != value)
                {
                    _criteriaDateUpdatedSearchType = value;
                    NotifyPropertyChanged(_criteriaDateUpdatedSearchTypeChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// A null bound leaves that side of the range open in InRangeDate. Only the record's date
        /// is truncated to midnight there; these bound values are compared as they are stored.
        /// </summary>
        private DateTime? _criteriaDateUpdatedRangeFromDate;
        private static PropertyChangedEventArgs _criteriaDateUpdatedRangeFromDateChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateUpdatedRangeFromDate);
        /// <summary>更新日」的查詢條件。（不考慮時、分、秒）</summary>
        public DateTime? CriteriaDateUpdatedRangeFromDate
        {
            get { return _criteriaDateUpdatedRangeFromDate; }
            set
            {
                if (_criteriaDateUpdatedRangeFromDate != value)
                {
                    _criteriaDateUpdatedRangeFromDate = value;
                    NotifyPropertyChanged(_criteriaDateUpdatedRangeFromDateChangedEventArgs);
                }
            }
        }

        private DateTime? _criteriaDateUpdatedRangeToDate;
        private static PropertyChangedEventArgs _criteriaDateUpdatedRangeToDateChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateUpdatedRangeToDate);
        /// <summary>更新日」的查詢條件。（不考慮時、分、秒）</summary>
        public DateTime? CriteriaDateUpdatedRangeToDate
        {
            get { return _criteriaDateUpdatedRangeToDate; }
            set
            {
                if (_criteriaDateUpdatedRangeToDate != value)
                {
                    _criteriaDateUpdatedRangeToDate = value;
                    NotifyPropertyChanged(_criteriaDateUpdatedRangeToDateChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// Null makes InRangeDateRelative accept every record, so choosing Relative without a
        /// number filters nothing.
        /// </summary>
        private int? _criteriaDateUpdatedRelativeNumber;
        private static PropertyChangedEventArgs _criteriaDateUpdatedRelativeNumberChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateUpdatedRelativeNumber);
        /// <summary>更新日」的查詢條件。（與「現在的日期時刻」的相對比較，null 表示未指定。用下面的 Unit 顯示。）</summary>
        public int? CriteriaDateUpdatedRelativeNumber
        {
            get { return _criteriaDateUpdatedRelativeNumber; }
            set
            {
                if (_criteriaDateUpdatedRelativeNumber != value)
                {
                    _criteriaDateUpdatedRelativeNumber = value;
                    NotifyPropertyChanged(_criteriaDateUpdatedRelativeNumberChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// Starts at the enum's default value, while ClearSearchCondition sets Day explicitly.
        /// </summary>
        private SearchDatePanelRelativeUnit _criteriaDateUpdatedRelativeUnit;
        private static PropertyChangedEventArgs _criteriaDateUpdatedRelativeUnitChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateUpdatedRelativeUnit);
        /// <summary>更新日」的查詢條件。（與「現在的日期時刻」的相對比較的單位。）</summary>
        public SearchDatePanelRelativeUnit CriteriaDateUpdatedRelativeUnit
        {
            get { return _criteriaDateUpdatedRelativeUnit; }
            set
            {
                if (_criteriaDateUpdatedRelativeUnit != value)
                {
                    _criteriaDateUpdatedRelativeUnit = value;
                    NotifyPropertyChanged(_criteriaDateUpdatedRelativeUnitChangedEventArgs);
                }
            }
        }

        #endregion

        #region 登録日

        /// <summary>
        /// Mirrors the updated-date criteria above, applied to the record's creation date under the
        /// same All, Range and Relative rules.
        /// </summary>
        private SearchDatePanelType _criteriaDateCreatedSearchType = SearchDatePanelType.All;
        private static PropertyChangedEventArgs _criteriaDateCreatedSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateCreatedSearchType);
        /// <summary>登録日」的查詢條件。</summary>
        public SearchDatePanelType CriteriaDateCreatedSearchType
        {
            get { return _criteriaDateCreatedSearchType; }
            set
            {
                if (_criteriaDateCreatedSearchType != value)
                {
                    _criteriaDateCreatedSearchType = value;
                    NotifyPropertyChanged(_criteriaDateCreatedSearchTypeChangedEventArgs);
                }
            }
        }

        private DateTime? _criteriaDateCreatedRangeFromDate;
        private static PropertyChangedEventArgs _criteriaDateCreatedRangeFromDateChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateCreatedRangeFromDate);
        /// <summary>登録日」的查詢條件。（不考慮時、分、秒）</summary>
        public DateTime? CriteriaDateCreatedRangeFromDate
        {
            get { return _criteriaDateCreatedRangeFromDate; }
            set
            {
                if (_criteriaDateCreatedRangeFromDate != value)
                {
                    _criteriaDateCreatedRangeFromDate = value;
                    NotifyPropertyChanged(_criteriaDateCreatedRangeFromDateChangedEventArgs);
                }
            }
        }

        private DateTime? _criteriaDateCreatedRangeToDate;
        private static PropertyChangedEventArgs _criteriaDateCreatedRangeToDateChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateCreatedRangeToDate);
        /// <summary>登録日」的查詢條件。（不考慮時、分、秒）</summary>
        public DateTime? CriteriaDateCreatedRangeToDate
        {
            get { return _criteriaDateCreatedRangeToDate; }
            set
            {
                if (_criteriaDateCreatedRangeToDate != value)
                {
                    _criteriaDateCreatedRangeToDate = value;
                    NotifyPropertyChanged(_criteriaDateCreatedRangeToDateChangedEventArgs);
                }
            }
        }

        private int? _criteriaDateCreatedRelativeNumber;
        private static PropertyChangedEventArgs _criteriaDateCreatedRelativeNumberChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateCreatedRelativeNumber);
        /// <summary>登録日」的查詢條件。（與「現在的日期時刻」的相對比較，null 表示未指定。用下面的 Unit 顯示。）</summary>
        public int? CriteriaDateCreatedRelativeNumber
        {
            get { return _criteriaDateCreatedRelativeNumber; }
            set
            {
                if (_criteriaDateCreatedRelativeNumber != value)
                {
                    _criteriaDateCreatedRelativeNumber = value;
                    NotifyPropertyChanged(_criteriaDateCreatedRelativeNumberChangedEventArgs);
                }
            }
        }

        private SearchDatePanelRelativeUnit _criteriaDateCreatedRelativeUnit;
        private static PropertyChangedEventArgs _criteriaDateCreatedRelativeUnitChangedEventArgs = ObservableHelper.CreateArgs<CustomerSearchPanelViewModel>(x => x.CriteriaDateCreatedRelativeUnit);
        /// <summary>登録日」的查詢條件。（與「現在的日期時刻」的相對比較的單位。）</summary>
        public SearchDatePanelRelativeUnit CriteriaDateCreatedRelativeUnit
        {
            get { return _criteriaDateCreatedRelativeUnit; }
            set
            {
                if (_criteriaDateCreatedRelativeUnit != value)
                {
                    _criteriaDateCreatedRelativeUnit = value;
                    NotifyPropertyChanged(_criteriaDateCreatedRelativeUnitChangedEventArgs);
                }
            }
        }

        #endregion


        #endregion
        #region コンストラクタ

        /// <summary>CustomerSearchPanelViewModel 類別的建構式。</summary>
        public CustomerSearchPanelViewModel()
        {
            // CanExecute reads IsEnableClear, and the IsEnableClear setter raises
            // CanExecuteChanged so bound controls re-query it. The command parameter reaches
            // ClearSearchCondition, which ignores it.
            ClearSearchConditionCommand = new SimpleCommand<object, object>(x => IsEnableClear, ClearSearchCondition);
            // Any notification from this object marks _notifyExecuted, including ones that are not
            // criteria; ClearSearchCondition depends on this handler, which is attached for the
            // object's whole lifetime.
            this.PropertyChanged += (x, y) =>
            {
                _notifyExecuted = true;
            };
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Wraps the given query with one Where per active criterion and returns it without
        /// enumerating it. Each lambda reads the criterion properties through this object, so the
        /// values used are the ones current when the query is enumerated, but which filters exist
        /// is fixed now: a criterion that is empty at build time adds no filter even if it is
        /// filled in later. When every criterion is at its cleared value, the query passed in is
        /// returned unchanged.
        /// </summary>
        public IQueryable<CustomerViewModel> BuildSearchQuery(IQueryable<CustomerViewModel> query)
        {
            #region "取引先コード"

            // Null and empty skip the filter; otherwise a row passes only if InRangeString matches
            // its CustomerCode, with a null CustomerCode tested as an empty string. Each text
            // criterion that follows uses the same pattern on its own field.
            if (!string.IsNullOrEmpty(this.CriteriaStringCode))
                query = query
                    .Where(m => InRangeString(m.CustomerCode, this.CriteriaStringCode));

            #endregion

            #region "名称1"

            if (!string.IsNullOrEmpty(this.CriteriaStringName))
                query = query
                    .Where(m => InRangeString(m.CustomerName, this.CriteriaStringName));

            #endregion

            #region "フリガナ"

            if (!string.IsNullOrEmpty(this.CriteriaStringKana))
                query = query
                    .Where(m => InRangeString(m.CustomerKana, this.CriteriaStringKana));

            #endregion

            #region "郵便番号"

            if (!string.IsNullOrEmpty(this.CriteriaStringZip))
                query = query
                    .Where(m => InRangeString(m.CustomerZip, this.CriteriaStringZip));

            #endregion

            #region "住所１"

            if (!string.IsNullOrEmpty(this.CriteriaStringAddress1))
                query = query
                    .Where(m => InRangeString(m.CustomerAddress1, this.CriteriaStringAddress1));

            #endregion

            #region "住所２"

            if (!string.IsNullOrEmpty(this.CriteriaStringAddress2))
                query = query
                    .Where(m => InRangeString(m.CustomerAddress2, this.CriteriaStringAddress2));

            #endregion

            #region "TEL"

            if (!string.IsNullOrEmpty(this.CriteriaStringTel))
                query = query
                    .Where(m => InRangeString(m.CustomerTel, this.CriteriaStringTel));

            #endregion

            #region "FAX"

            if (!string.IsNullOrEmpty(this.CriteriaStringFax))
                query = query
                    .Where(m => InRangeString(m.CustomerFax, this.CriteriaStringFax));

            #endregion

            #region "部署"

            if (!string.IsNullOrEmpty(this.CriteriaStringDepartment))
                query = query
                    .Where(m => InRangeString(m.CustomerDepartment, this.CriteriaStringDepartment));

            #endregion

            #region "役職"

            if (!string.IsNullOrEmpty(this.CriteriaStringPosition))
                query = query
                    .Where(m => InRangeString(m.CustomerPosition, this.CriteriaStringPosition));

            #endregion

            #region "取引先担当者"

            if (!string.IsNullOrEmpty(this.CriteriaStringContactPerson))
                query = query
                    .Where(m => InRangeString(m.CustomerContactPerson, this.CriteriaStringContactPerson));

            #endregion

            #region "敬称"

            if (!string.IsNullOrEmpty(this.CriteriaStringTitle))
                query = query
                    .Where(m => InRangeString(m.CustomerTitle, this.CriteriaStringTitle));

            #endregion

            #region "ランク"
            // Every non-All rank type applies the same inclusive range: with From 2 and To 4,
            // ratings 2, 3 and 4 pass, and with From above To no row passes.
            if (CriteriaRatingSearchType != SearchRatingPanelType.All)
                query = query
                    .Where(m => m.CustomerRating.Value >= CriteriaRatingFromPoint && m.CustomerRating.Value <= CriteriaRatingToPoint);

            #endregion

            #region "備考"

            if (!string.IsNullOrEmpty(this.CriteriaStringMemo))
                query = query
                    .Where(m => InRangeString(m.CustomerMemo, this.CriteriaStringMemo));

            #endregion

            #region "更新日"
            // All adds no filter, and of the other types only Range and Relative add one, so any
            // further value also leaves this date unfiltered.
            if (CriteriaDateUpdatedSearchType != SearchDatePanelType.All) {
                // Range checks DateUpdated, truncated to its date, against the stored bounds;
                // Relative checks it against a window ending today, recomputed by
                // InRangeDateRelative for each row tested.
                if (CriteriaDateUpdatedSearchType == SearchDatePanelType.Range) 
                    query = query
                        .Where(m => InRangeDate(m.Model.DateUpdated, CriteriaDateUpdatedRangeFromDate, CriteriaDateUpdatedRangeToDate));
                else if (CriteriaDateUpdatedSearchType == SearchDatePanelType.Relative)
                    query = query
                        .Where(m => InRangeDateRelative(m.Model.DateUpdated, CriteriaDateUpdatedRelativeNumber, CriteriaDateUpdatedRelativeUnit));
            }
            #endregion

            #region "登録日"
            // Same logic as the updated-date block, applied to DateCreated with its own criteria.
            if (CriteriaDateCreatedSearchType != SearchDatePanelType.All)
            {
                if (CriteriaDateCreatedSearchType == SearchDatePanelType.Range)
                    query = query
                        .Where(m => InRangeDate(m.Model.DateCreated, CriteriaDateCreatedRangeFromDate, CriteriaDateCreatedRangeToDate));
                else if (CriteriaDateCreatedSearchType == SearchDatePanelType.Relative)
                    query = query
                        .Where(m => InRangeDateRelative(m.Model.DateCreated, CriteriaDateCreatedRelativeNumber, CriteriaDateCreatedRelativeUnit));
            }
            #endregion


            return query;
        }




        #region クリアー

        /// <summary>
        /// Resets each criterion to the value it starts with, except that the relative date units
        /// are set to Day explicitly. The parameter is unused.
        /// </summary>
        private void ClearSearchCondition(object parameter)
        {
            // Suppression is switched on before the first assignment so nothing raised during the
            // reset reaches CriteriaChanged subscribers, and _notifyExecuted is cleared so that
            // afterwards it shows whether at least one assignment changed a value or any other
            // property notified.
            _suppressIssueCriteriaChangedEvent = true;
            _notifyExecuted = false;
            // The finally block turns event raising back on even if a setter or a PropertyChanged
            // handler throws, so later edits can still raise CriteriaChanged; in that case the
            // exception propagates and the final raise is skipped.
            try
            {
                #region "取引先コード"

                this.CriteriaStringCode = string.Empty;

                #endregion

                #region "名称1"

                this.CriteriaStringName = string.Empty;

                #endregion

                #region "フリガナ"

                this.CriteriaStringKana = string.Empty;

                #endregion

                #region "郵便番号"

                this.CriteriaStringZip = string.Empty;

                #endregion

                #region "住所１"

                this.CriteriaStringAddress1 = string.Empty;

                #endregion

                #region "住所２"

                this.CriteriaStringAddress2 = string.Empty;

                #endregion

                #region "TEL"

                this.CriteriaStringTel = string.Empty;

                #endregion

                #region "FAX"

                this.CriteriaStringFax = string.Empty;

                #endregion

                #region "部署"

                this.CriteriaStringDepartment = string.Empty;

                #endregion

                #region "役職"

                this.CriteriaStringPosition = string.Empty;

                #endregion

                #region "取引先担当者"

                this.CriteriaStringContactPerson = string.Empty;

                #endregion

                #region "敬称"

                this.CriteriaStringTitle = string.Empty;

                #endregion

                #region "ランク"

                // Rank goes back to All with the same 1-to-5 range the fields start with.
                this.CriteriaRatingSearchType = SearchRatingPanelType.All;
                this.CriteriaRatingFromPoint = 1;
                this.CriteriaRatingToPoint = 5;

                #endregion

                #region "備考"

                this.CriteriaStringMemo = string.Empty;
                #endregion


                #region "更新日"

                // Each of these setters notifies only when the value differs, so a panel already
                // at its cleared values produces no notifications here.
                this.CriteriaDateUpdatedSearchType = SearchDatePanelType.All;

                this.CriteriaDateUpdatedRangeFromDate = null;
                this.CriteriaDateUpdatedRangeToDate = null;

                this.CriteriaDateUpdatedRelativeNumber = null;
                // Assigning Day counts as a change, and so leads to CriteriaChanged below,
                // whenever the previous unit was something else.
                this.CriteriaDateUpdatedRelativeUnit = SearchDatePanelRelativeUnit.Day;

                #endregion

                #region "登録日"

                this.CriteriaDateCreatedSearchType = SearchDatePanelType.All;

                this.CriteriaDateCreatedRangeFromDate = null;
                this.CriteriaDateCreatedRangeToDate = null;

                this.CriteriaDateCreatedRelativeNumber = null;
                this.CriteriaDateCreatedRelativeUnit = SearchDatePanelRelativeUnit.Day;

                #endregion
            }
            finally
            {
                _suppressIssueCriteriaChangedEvent = false;
            }
            // Raised once, after suppression is lifted, and only if some notification happened
            // during the reset: clearing an already clear panel raises nothing, while clearing a
            // panel with one changed field raises exactly one CriteriaChanged.
            if (_notifyExecuted)
                RaiseCriteriaChanged();
        }


        #endregion



        #region 文字列のあいまい検索補助メソッド

        /// <summary>
        /// A null field value is passed as an empty string, so records with a missing value are
        /// still tested against the criterion rather than reaching IsMatchString as null.
        /// </summary>
        private static bool InRangeString(string target, string criteria)
        {
            return ProductHelper.IsMatchString(target ?? string.Empty, criteria);
        }

        #endregion

        #region 日付のあいまい検索補助メソッド

        /// <summary>
        /// Returns whether target, reduced to its calendar date, lies in the inclusive range
        /// from..to, where a null bound leaves that side open.
        /// </summary>
        private static bool InRangeDate(DateTime target, DateTime? from, DateTime? to)
        {
            // 日付のみの比較とする
            target = target.Date;

            // Groups as (from set and target >= from) or from null; a lifted comparison against a
            // null DateTime? is false, so this amounts to "from is null or target >= from", and
            // the same holds for to. Example: a record updated at 15:30 on day D becomes D at
            // midnight, which passes From = D and To = D when both bounds are midnight values.
            if (from != null && target >= from || from == null)
                if (to != null && target <= to || to == null)
                    return true;

            // Reached when either bound excludes target.
            return false;
        }

        /// <summary>
        /// Returns whether target's date falls in a window that starts number units before today
        /// and ends at the end of today, so future dates never match.
        /// </summary>
        private static bool InRangeDateRelative(DateTime target, int? number, SearchDatePanelRelativeUnit unit)
        {
            // A null number means no relative criterion was given, so every record passes.
            if (number == null)
                return true;
            // 日付のみの比較とする
            target = target.Date;

            try
            {
                // The lower bound is inclusive and the upper bound, midnight tomorrow, is
                // exclusive. With Day and 7 the window runs from seven days before today through
                // today, eight calendar days in all; with Month and 1 it starts on the same day
                // number last month, which AddMonths clamps to that month's last day when needed.
                // A negative number puts the lower bound past tomorrow, so nothing matches. Any
                // other unit throws NotSupportedException, which is not caught here.
                if (unit == SearchDatePanelRelativeUnit.Day)
                    return (DateTime.Today.AddDays(-(number.Value)) <= target && DateTime.Today.AddDays(1) > target);
                else if (unit == SearchDatePanelRelativeUnit.Month)
                    return (DateTime.Today.AddMonths(-(number.Value)) <= target && DateTime.Today.AddDays(1) > target);
                else if (unit == SearchDatePanelRelativeUnit.Year)
                    return (DateTime.Today.AddYears(-(number.Value)) <= target && DateTime.Today.AddDays(1) > target);
                else
                    throw new NotSupportedException();
            }
            catch (ArgumentOutOfRangeException)
            {
                // AddDays, AddMonths and AddYears throw ArgumentOutOfRangeException when the
                // result falls outside DateTime's range, such as with a very large number of
                // years; that row is then treated as not matching, and the query does not fail.
                return false;
            }
        }

        #endregion

        #endregion
    }

}
