/*
 * Backs the right-hand detail pane of the form list. It takes the selection from the parent list
 * view model, loads the matching forms through DAOs resolved from the Unity container, and exposes
 * their fields as change-notifying properties. UpdateDetailPanel is the entry point: it fills
 * FormCount and SelectedCount, then calls SetDetailData, which swaps CurrentItem between a zero-,
 * one- or multi-selection view and fills that view. For a single form, the print state, paid state
 * and memo can be edited: ChangeEditCommand backs them up, CancelCommand restores them, and
 * SaveCommand writes only changed values and then sends a change message through Mediator. The
 * expanded state of the single-form groups is stored in the registry, and IsReadRegistryFlg stops
 * a load from writing straight back.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Data;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using System.Windows;

using System.Collections.ObjectModel;
using System.Windows.Controls;
using CommonApp.Misc.AppLog;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.FormList.DetailList;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;


namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
    /// <summary>
    /// 右側詳細ペインのためのビューモデルです。
    /// </summary>
    public class DetailPanelViewModel : ChildViewModelBase
    {
        /// <summary>
        /// 見積書のタイトルです。
        /// </summary>
        private const string QUOTE_TITLE = "見積書({0})";

        /// <summary>
        /// 納品書・請求書のタイトルです。
        /// </summary>
        private const string DELIVERY_TITLE = "納品書・請求書({0})";

        /// <summary>
        /// 請求明細書のタイトルです。
        /// </summary>
        private const string DETAILED_TITLE = "請求明細書({0})";

        /// <summary>
        /// 領収証のタイトルです。
        /// </summary>
        private const string RECIEPT_TITLE = "領収証({0})";


        /// <summary>
        /// グループに収まっている項目数を表示する文字列フォーマットです。
        /// </summary>
        private const string COUNT_TEXT = "{0}個の項目";

        /// <summary>
        /// フォーム種類の種類が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _listFormTypeChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.ListFormType);

        /// <summary>
        /// 様式が変更された際の通知データです。
        /// </summary>
        private string _layout;
        /// <summary>
        /// Each of these argument objects is a static field, so it is created once for the class
        /// and shared by the change notifications of every instance.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _layoutChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.Layout);

        /// <summary>
        /// 番号の種類が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _formNoChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.FormNo);

        /// <summary>
        /// 日付（作成日時）が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _formDateChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.FormDate);

        /// <summary>
        /// 得意先ＣＤが変更された際の通知データです。
        /// </summary>
        private string _customerCode;
        /// <summary>
        /// The customer and quote strings start as null and take values only when a single form is
        /// loaded. Selecting zero or several forms swaps the view but leaves these fields holding
        /// the last loaded form.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _customerCodeChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.CustomerCode);

        /// <summary>
        /// 得意先名が変更された際の通知データです。
        /// </summary>
        private string _customerName;
        private static System.ComponentModel.PropertyChangedEventArgs _customerNameChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.CustomerName);

        /// <summary>
        /// 担当者が変更された際の通知データです。
        /// </summary>
        private string _customerContactPerson;
        private static System.ComponentModel.PropertyChangedEventArgs _customerContactPersonChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.CustomerContactPerson);

        /// <summary>
        /// 営業担当者が変更された際の通知データです。
        /// </summary>
        private string _salesPerson;
        private static System.ComponentModel.PropertyChangedEventArgs _salesPersonChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.SalesPerson);

        /// <summary>
        /// 件名が変更された際の通知データです。
        /// </summary>
        private string _quoteSubject;
        /// <summary>
        /// The quote attributes are copied from every loaded form, not only from quotes, so for
        /// other kinds they hold whatever the FormBase carries.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _quoteSubjectChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteSubject);

        /// <summary>
        /// 納入期日が変更された際の通知データです。
        /// </summary>
        private string _quoteDeliveryDueDate;
        private static System.ComponentModel.PropertyChangedEventArgs _quoteDeliveryDueDateChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteDeliveryDueDate);

        /// <summary>
        /// 引渡場所が変更された際の通知データです。
        /// </summary>
        private string _quoteDeliveryPlace;
        private static System.ComponentModel.PropertyChangedEventArgs _quoteDeliveryPlaceChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteDeliveryPlace);

        /// <summary>
        /// 取引経過が変更された際の通知データです。
        /// </summary>
        private string _quoteDealProcess;
        private static System.ComponentModel.PropertyChangedEventArgs _quoteDealProcessChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteDealProcess);

        /// <summary>
        /// 有効期限が変更された際の通知データです。
        /// </summary>
        private string _quoteExpirationDate;
        /// <summary>
        /// The quote dates are plain strings copied as stored, unlike FormDate, DateCreated and
        /// DateUpdated, which are DateTime? values.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _quoteExpirationDateChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteExpirationDate);

        /// <summary>
        /// 作成日時が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _dateCreatedChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.DateCreated);

        /// <summary>
        /// 更新日時が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _dateUpdatedChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.DateUpdated);

        /// <summary>
        /// 総合計金額が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _totalChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.Total);

        /// <summary>
        /// 総合計金額（税抜き）が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _totalWithoutTaxChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.TotalWithoutTax);

        /// <summary>
        /// 消費税計金額が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _consumptionTaxChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.ConsumptionTax);

        /// <summary>
        /// 源泉税額合計が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _gensenZeigakuChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.GensenZeigaku);

        /// <summary>
        /// 金額計算方法が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _listTaxCountingChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.ListTaxCounting);

        /// <summary>
        /// 領収金額が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _recieptPriceChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.RecieptPrice);

        /// <summary>
        /// 内消費税額が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _recieptIncludedTaxChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.RecieptIncludedTax);

        /// <summary>
        /// 領収証かどうかが変更された際の通知データです。
        /// </summary>
        private bool _isReciept;
        /// <summary>
        /// SetDetailData sets this to false for billing forms and to true for every other form it
        /// loads, so it reflects the kind of the last single form shown.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isRecieptChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsReciept);

        /// <summary>
        /// 印刷ラジオボタンの状態が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _listPrintStateChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.ListPrintState);

        /// <summary>
        /// 印刷状態のドロップダウンリストの項目です。
        /// </summary>
        List<PrintStateItem> _printStateDropDownItemList = null;

        /// <summary>
        /// ドロップダウンで選択された印刷状態が変更された際の通知データです。
        /// </summary>
        private PrintStateItem _printStateSelectedItem = null;
        /// <summary>
        /// The setter compares items by reference, so only the cached instances from
        /// PrintStateDropDownItemList count as the current choice. A new PrintStateItem with the
        /// same state would count as a change.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _printStateSelectedItemChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.PrintStateSelectedItem);

        /// <summary>
        /// 入金チェックボックスの状態が変更された際の通知データです。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _listPaidStateChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.ListPaidState);

        /// <summary>
        /// 入金状態のドロップダウンリストの項目です。
        /// </summary>
        List<PaidStateItem> _paidStateDropDownItemList = null;

        /// <summary>
        /// ドロップダウンで選択された入金状態が変更された際の通知データです。
        /// </summary>
        private PaidStateItem _paidStateSelectedItem = null;
        /// <summary>
        /// Like the print selection, this holds one of the cached dropdown instances that
        /// SetSelectedPaidItem returns. The PaidStateSelectedItem setter relies on that for its
        /// reference check.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _paidStateSelectedItemChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.PaidStateSelectedItem);

        /// <summary>
        /// メモが変更された際の通知データです。
        /// </summary>
        private string _memo;
        private static System.ComponentModel.PropertyChangedEventArgs _memoChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.Memo);

        /// <summary>
        /// システムメモが変更された際の通知データです。
        /// </summary>
        private string _systemMemo;
        /// <summary>
        /// The system memo is loaded from the form and displayed, but it is never backed up,
        /// compared or written back by Save.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _systemMemoChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.SystemMemo);

        /// <summary>
        /// 編集モードにあるかどうかが変更された際の通知データです。
        /// </summary>
        private bool _isEditMode;
        /// <summary>
        /// Only ChangeEditCommandExecute turns this on. Loading a form, Cancel, Save and a failed
        /// load all turn it off.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isEditModeChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsEditMode);

        /// <summary>
        /// 編集のために選択された帳票の ID です。
        /// </summary>
        private Guid _currentFormId = System.Guid.Empty;

        /// <summary>
        /// 印刷ラジオボタンがクリックされた際の通知データです。
        /// キーボードの操作はここに来る。
        /// </summary>
        private bool _printStateFocus;
        /// <summary>
        /// The four focus flags sit at false between requests. Setting one to true sends a single
        /// focus request, as ChangeEditCommandExecute does for the field that was clicked.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _printStateFocusChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.PrintStateFocus);

        /// <summary>
        /// 入金状態ラジオボタンがクリックされた際の通知データです。
        /// </summary>
        private bool _paidStateFocus;
        private static System.ComponentModel.PropertyChangedEventArgs _paidStateFocusChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.PaidStateFocus);

        /// <summary>
        /// メモテキストボックスがクリックされた際の通知データです。
        /// </summary>
        private bool _memoFocus;
        private static System.ComponentModel.PropertyChangedEventArgs _memoFocusChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.MemoFocus);

        /// <summary>
        /// キャンセルボタンがクリックされた際の通知データです。
        /// </summary>
        private bool _cancelFocus;
        private static System.ComponentModel.PropertyChangedEventArgs _cancelFocusChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.CancelFocus);


        /// <summary>
        /// 印刷状態の初期値です。
        /// </summary>
        PrintState _printStateBackup = PrintState.NONPRINT;

        /// <summary>
        /// 入金状態の初期値です。
        /// </summary>
        PaidState _paidStateBackup = PaidState.NotPaid;

        /// <summary>
        /// 詳細ペインに消費税内訳を表示するかを判定するプロパティです。
        /// </summary>
        private static bool _isDetailTaxCountingShow = false;
        /// <summary>
        /// Starts false and is first set by SetDetailData when a single form loads. The
        /// multi-selection path never changes it.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isDetailTaxCountingShowChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsDetailTaxCountingShow);

        /// <summary>
        /// 帳票グループを展開表示するかが変更されたときに通知するイベント引数です。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isExpandedChohyoChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExpandedChohyo);

        /// <summary>
        /// 金額グループを展開表示するかが変更されたときに通知するイベント引数です。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isExpandedPriceChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExpandedPrice);

        /// <summary>
        /// 備考グループを展開表示するかが変更されたときに通知するイベント引数です。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isExpandedNoteChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExpandedNote);

        /// <summary>
        /// 明細グループを展開表示するかが変更されたときに通知するイベント引数です。
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isExpandedMeisaiChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExpandedMeisai);

        /// <summary>
        /// 見積書が存在しているかどうかのプロパティです。
        /// </summary>
        private bool _isExistQuote = false;
        /// <summary>
        /// The four IsExist flags are recomputed on every multi-selection update. Each title is
        /// rewritten only when forms of its kind are present, so a title keeps its old text while
        /// its flag is false.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isExistQuoteChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExistQuote);

        /// <summary>
        /// 見積書のタイトルです。
        /// </summary>
        private string _quoteTitle = string.Empty;
        private static System.ComponentModel.PropertyChangedEventArgs _quoteTitleChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.QuoteTitle);

        /// <summary>
        /// 納品書・請求書が存在しているかどうかのプロパティです。
        /// </summary>
        private bool _isExistDelivery = false;
        private static System.ComponentModel.PropertyChangedEventArgs _isExistDeliveryChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExistDelivery);

        /// <summary>
        /// 納品書・請求書のタイトルです。
        /// </summary>
        private string _deliveryTitle = string.Empty;
        private static System.ComponentModel.PropertyChangedEventArgs _deliveryTitleChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.DeliveryTitle);

        /// <summary>
        /// 請求明細書が存在しているかどうかのプロパティです。
        /// </summary>
        private bool _isExistDetailed = false;
        private static System.ComponentModel.PropertyChangedEventArgs _isExistDetailedChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExistDetailed);

        /// <summary>
        /// 請求明細書のタイトルです。
        /// </summary>
        private string _detailedTitle = string.Empty;
        /// <summary>
        /// DetailedTitle is formatted inline in SetDetailData, because the switch in
        /// CreateSumDataForQuoteDeliveryInvoice handles only the quote and delivery title formats.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _detailedTitleChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.DetailedTitle);

        /// <summary>
        /// 領収証が存在しているかどうかのプロパティです。
        /// </summary>
        private bool _isExistReciept = false;
        private static System.ComponentModel.PropertyChangedEventArgs _isExistRecieptChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.IsExistReciept);

        /// <summary>
        /// 領収証のタイトルです。
        /// </summary>
        private string _recieptTitle = string.Empty;
        private static System.ComponentModel.PropertyChangedEventArgs _recieptTitleChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.RecieptTitle);

        /// <summary>
        /// 選択グループ（詳細リストペインで選択された項目数を保持）が変更された際の通知データです。
        /// </summary>
        private int _selectedCount;
        private static System.ComponentModel.PropertyChangedEventArgs _displayTextChangedEventArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.DisplayText);

        /// <summary>
        /// 文書グループ（左側ペインで表示された項目数を保持）の項目数です。
        /// </summary>
        private int _formCount = 0;

        /// <summary>
        /// 右下に表示される内容が変わった際の通知データです。
        /// </summary>
        private object _currentItem;
        /// <summary>
        /// Holds one of three view objects, and SetDetailData creates a new one on each update.
        /// Later steps cast it back to DetailPanelViewSelectOne or DetailPanelViewSelectTwo to
        /// reach their named list views, so each cast follows the assignment of that view type.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _currentItemChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.CurrentItem);

        /// <summary>
        /// 保存ボタンを押下した時の動作です。
        /// </summary>
        private SimpleCommand<object, object> _saveCommand = null;

        /// <summary>
        /// キャンセルボタンを押下した時の動作です。
        /// </summary>
        private SimpleCommand<object, object> _cancelCommand = null;

        /// <summary>
        /// 編集なしから編集モードに移行する動作です。
        /// </summary>
        private SimpleCommand<object, object> _changeEditCommand = null;

        /// <summary>
        /// 保存ボタンにフォーカスの機能を付けています.。
        /// </summary>
        private bool _setFocusSaveButton = false;
        /// <summary>
        /// Save sets this to true, and nothing in this class sets it back to false.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _setFocusSaveButtonChangedArgs = ObservableHelper.CreateArgs<DetailPanelViewModel>(x => x.SetFocusSaveButton);

        /// <summary>
        /// 保存前のメモの値を保持します。
        /// </summary>
        private string _memoBackup = string.Empty;

        /// <summary>
        /// 帳票の種類です。
        /// </summary>
        private FormType _listFormType = FormType.DeliveryInvoice;

        /// <summary>
        /// 番号です。
        /// </summary>
        private int? _formNo = 0;

        /// <summary>
        /// 日付です。
        /// </summary>
        private DateTime? _formDate = null;

        /// <summary>
        /// 作成日時です。
        /// </summary>
        private DateTime? _dateCreated = null;

        /// <summary>
        /// 更新日時です。
        /// </summary>
        private DateTime? _dateUpdated = null;

        /// <summary>
        /// 総合計金額です。
        /// </summary>
        private decimal? _total = null;

        /// <summary>
        /// 総合計金額（税抜き）です。
        /// </summary>
        private decimal? _totalWithoutTax = null;

        /// <summary>
        /// 消費税計金額です。
        /// </summary>
        private decimal? _consumptionTax = null;

        /// <summary>
        /// 源泉税額合計です。
        /// </summary>
        private decimal? _gensenZeigaku = null;

        /// <summary>
        /// 金額計算方法です。
        /// </summary>
        private TaxCounting _listTaxCounting = TaxCounting.NotApplicable;

        /// <summary>
        /// 領収金額です。
        /// </summary>
        private decimal? _recieptPrice = null;

        /// <summary>
        /// 内消費税額です。
        /// </summary>
        private decimal? _recieptIncludedTax = null;

        /// <summary>
        /// 印刷状態です。
        /// </summary>
        private PrintState _listPrintState = PrintState.NONPRINT;

        /// <summary>
        /// 入金状態です。
        /// </summary>
        private PaidState _listPaidState = PaidState.NotPaid;

        /// <summary>
        /// 帳票グループを展開表示するかのプロパティです。
        /// </summary>
        private bool _isExpandedChohyo = true;

        /// <summary>
        /// 金額グループを展開表示するかのプロパティです。
        /// </summary>
        private bool _isExpandedPrice = true;

        /// <summary>
        /// 備考グループを展開表示するかのプロパティです。
        /// </summary>
        private bool _isExpandedNote = true;

        /// <summary>
        /// 明細グループを展開表示するかのプロパティです。
        /// </summary>
        private bool _isExpandedMeisai = true;

        /// <summary>
        /// レジストリの読み込みを行っていることを示すフラグです。
        /// true：　フラグオン
        /// </summary>
        bool IsReadRegistryFlg = false;

        /// <summary>
        /// 初期化します。
        /// </summary>
        public DetailPanelViewModel()
        {
            // The counts are set before UpdateDetailPanel, so DisplayText is valid even when
            // Parent is still null and the update returns early.
            SelectedCount = 0;
            FormCount = 0;
            // Because the constructor runs this with the counts already at 0, DisplayText formats
            // a count of 0 even before the pane is filled.
            UpdateDetailPanel();
        }

        /// <summary>
        /// 帳票の種類です。
        /// </summary>
        public FormType ListFormType
        {
            get { return _listFormType; }
            set
            {
                // The simple properties in this class share one shape: the setter returns without
                // notifying when the value is unchanged. Reloading the same form therefore raises
                // no change events.
                if (_listFormType != value)
                {
                    _listFormType = value;
                    NotifyPropertyChanged(_listFormTypeChangedArgs);
                }
            }
        }

        /// <summary>
        /// 様式です。
        /// </summary>
        public string Layout
        {
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    _layout = value;
                    NotifyPropertyChanged(_layoutChangedArgs);
                }
            }
        }

        /// <summary>
        /// 番号です。
        /// </summary>
        public int? FormNo
        {
            get { return _formNo; }
            set
            {
                // int? equality treats two nulls as equal and null as unequal to 0. Moving from
                // the initial 0 to a form with no number therefore raises a change.
                if (FormNo == value)
                {
                    return;
                }
                _formNo = value;
                NotifyPropertyChanged(_formNoChangedArgs);
            }
        }

        /// <summary>
        /// 日付（作成日時）です。
        /// </summary>
        public DateTime? FormDate
        {
            get { return _formDate; }
            set
            {
                // DateTime equality compares ticks only, so a new value that differs only in Kind
                // raises no change.
                if (_formDate != value)
                {
                    _formDate = value;
                    NotifyPropertyChanged(_formDateChangedArgs);
                }
            }
        }

        /// <summary>
        /// 得意先ＣＤです。
        /// </summary>
        public string CustomerCode
        {
            get { return _customerCode; }
            set
            {
                if (_customerCode != value)
                {
                    _customerCode = value;
                    NotifyPropertyChanged(_customerCodeChangedArgs);
                }
            }
        }

        /// <summary>
        /// 得意先名です。
        /// </summary>
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                if (_customerName != value)
                {
                    _customerName = value;
                    NotifyPropertyChanged(_customerNameChangedArgs);
                }
            }
        }

        /// <summary>
        /// 担当者です。
        /// </summary>
        public string CustomerContactPerson
        {
            get { return _customerContactPerson; }
            set
            {
                if (_customerContactPerson != value)
                {
                    _customerContactPerson = value;
                    NotifyPropertyChanged(_customerContactPersonChangedArgs);
                }
            }
        }

        /// <summary>
        /// 営業担当者です。
        /// </summary>
        public string SalesPerson
        {
            get { return _salesPerson; }
            set
            {
                if (_salesPerson != value)
                {
                    _salesPerson = value;
                    NotifyPropertyChanged(_salesPersonChangedArgs);
                }
            }
        }

        /// <summary>
        /// 件名です。
        /// </summary>
        public string QuoteSubject
        {
            get { return _quoteSubject; }
            set
            {
                if (_quoteSubject != value)
                {
                    _quoteSubject = value;
                    NotifyPropertyChanged(_quoteSubjectChangedArgs);
                }
            }
        }

        /// <summary>
        /// 納入期日です。
        /// </summary>
        public string QuoteDeliveryDueDate
        {
            get { return _quoteDeliveryDueDate; }
            set
            {
                if (_quoteDeliveryDueDate != value)
                {
                    _quoteDeliveryDueDate = value;
                    NotifyPropertyChanged(_quoteDeliveryDueDateChangedArgs);
                }
            }
        }

        /// <summary>
        /// 引渡し場所です。
        /// </summary>
        public string QuoteDeliveryPlace
        {
            get { return _quoteDeliveryPlace; }
            set
            {
                if (_quoteDeliveryPlace != value)
                {
                    _quoteDeliveryPlace = value;
                    NotifyPropertyChanged(_quoteDeliveryPlaceChangedArgs);
                }
            }
        }

        /// <summary>
        /// 取引経過です。
        /// </summary>
        public string QuoteDealProcess
        {
            get { return _quoteDealProcess; }
            set
            {
                if (_quoteDealProcess != value)
                {
                    _quoteDealProcess = value;
                    NotifyPropertyChanged(_quoteDealProcessChangedArgs);
                }
            }
        }

        /// <summary>
        /// 有効期限です。
        /// </summary>
        public string QuoteExpirationDate
        {
            get { return _quoteExpirationDate; }
            set
            {
                if (_quoteExpirationDate != value)
                {
                    _quoteExpirationDate = value;
                    NotifyPropertyChanged(_quoteExpirationDateChangedArgs);
                }
            }
        }

        /// <summary>
        /// 作成日時です。
        /// </summary>
        public DateTime? DateCreated
        {
            get { return _dateCreated; }
            set
            {
                if (_dateCreated != value)
                {
                    _dateCreated = value;
                    NotifyPropertyChanged(_dateCreatedChangedArgs);
                }
            }
        }

        /// <summary>
        /// 更新日時です。
        /// </summary>
        public DateTime? DateUpdated
        {
            get { return _dateUpdated; }
            set
            {
                if (_dateUpdated != value)
                {
                    _dateUpdated = value;
                    NotifyPropertyChanged(_dateUpdatedChangedArgs);
                }
            }
        }

        /// <summary>
        /// 総合計金額です。
        /// </summary>
        public decimal? Total
        {
            get { return _total; }
            set
            {
                // decimal equality ignores scale, so replacing 100 with 100.00 raises no change
                // and the bound text keeps its earlier form.
                if (_total != value)
                {
                    _total = value;
                    NotifyPropertyChanged(_totalChangedArgs);
                }
            }
        }

        /// <summary>
        /// 総合計金額（税抜き）です。
        /// </summary>
        public decimal? TotalWithoutTax
        {
            get { return _totalWithoutTax; }
            set
            {
                if (_totalWithoutTax != value)
                {
                    _totalWithoutTax = value;
                    NotifyPropertyChanged(_totalWithoutTaxChangedArgs);
                }
            }
        }

        /// <summary>
        /// 消費税計金額です。
        /// </summary>
        public decimal? ConsumptionTax
        {
            get { return _consumptionTax; }
            set
            {
                if (_consumptionTax != value)
                {
                    _consumptionTax = value;
                    NotifyPropertyChanged(_consumptionTaxChangedArgs);
                }
            }
        }

        /// <summary>
        /// 源泉税額合計です。
        /// </summary>
        public decimal? GensenZeigaku
        {
            get { return _gensenZeigaku; }
            set
            {
                if (_gensenZeigaku != value)
                {
                    _gensenZeigaku = value;
                    NotifyPropertyChanged(_gensenZeigakuChangedArgs);
                }
            }
        }

        /// <summary>
        /// 金額計算方法です。
        /// </summary>
        public TaxCounting ListTaxCounting
        {
            get { return _listTaxCounting; }
            set
            {
                // An enum compare, so reloading a form with the same method raises nothing.
                if (_listTaxCounting != value)
                {
                    _listTaxCounting = value;
                    NotifyPropertyChanged(_listTaxCountingChangedArgs);
                }
            }
        }

        /// <summary>
        /// 領収金額です。
        /// </summary>
        public decimal? RecieptPrice
        {
            get { return _recieptPrice; }
            set
            {
                if (_recieptPrice != value)
                {
                    _recieptPrice = value;
                    NotifyPropertyChanged(_recieptPriceChangedArgs);
                }
            }
        }

        /// <summary>
        /// 内消費税額です。
        /// </summary>
        public decimal? RecieptIncludedTax
        {
            get { return _recieptIncludedTax; }
            set
            {
                if (_recieptIncludedTax != value)
                {
                    _recieptIncludedTax = value;
                    NotifyPropertyChanged(_recieptIncludedTaxChangedArgs);
                }
            }
        }

        /// <summary>
        /// 領収証かどうかです。
        /// </summary>
        public bool IsReciept
        {
            get { return _isReciept; }
            set
            {
                // Toggled twice for billing forms during one load, first to false in the reset and
                // again to false later, so a billing form raises at most one change here.
                if (_isReciept != value)
                {
                    _isReciept = value;
                    NotifyPropertyChanged(_isRecieptChangedArgs);
                }
            }
        }

        /// <summary>
        /// 印刷ラジオボタンの状態です。
        /// </summary>
        public PrintState ListPrintState
        {
            get { return _listPrintState; }
            set
            {
                // Setting this does not move PrintStateSelectedItem. Only the selected item pushes
                // into the state, so code that sets the state directly also selects the item, as
                // SetDetailData and RestoreEditableItems do.
                if (_listPrintState != value)
                {
                    _listPrintState = value;
                    NotifyPropertyChanged(_listPrintStateChangedArgs);
                }
            }
        }

        /// <summary>
        /// 印刷状態のドロップダウンリストの項目を取得します。
        /// </summary>
        /// <returns>
        /// 印刷状態のドロップダウンリストの項目です。
        /// </returns>
        public List<PrintStateItem> PrintStateDropDownItemList
        {
            get
            {
                // The list is built lazily on first use and then reused, so the item instances
                // stay the same.
                if (_printStateDropDownItemList != null)
                {
                    return _printStateDropDownItemList;
                }
                // Only the first read builds the list. After that the same list and item instances
                // are returned, which the reference check in PrintStateSelectedItem depends on.
                _printStateDropDownItemList = CreatePrintStateDropDownItemList();
                return _printStateDropDownItemList;
            }
        }

        /// <summary>
        /// ドロップダウンで選択された印刷状態を取得します。
        /// </summary>
        /// <returns>
        /// ドロップダウンで選択された印刷状態です。
        /// </returns>
        public PrintStateItem PrintStateSelectedItem
        {
            get
            {
                return _printStateSelectedItem;
            }
            set
            {
                if (ReferenceEquals(_printStateSelectedItem, value)) { return; }

                _printStateSelectedItem = value;
                // The selected item is announced before ListPrintState changes, so a handler for
                // this change still reads the previous ListPrintState.
                NotifyPropertyChanged(_printStateSelectedItemChangedArgs);

                if (_printStateSelectedItem != null)
                {
                    // Picking an item copies its state into ListPrintState. Setting it to null
                    // keeps the previous state.
                    ListPrintState = PrintStateSelectedItem.PrintType;
                }
            }
        }

        /// <summary>
        /// 入金チェックボックスの状態です。
        /// </summary>
        public PaidState ListPaidState
        {
            get { return _listPaidState; }
            set
            {
                if (_listPaidState != value)
                {
                    _listPaidState = value;
                    NotifyPropertyChanged(_listPaidStateChangedArgs);
                }
            }
        }

        /// <summary>
        /// 入金状態のドロップダウンリストの項目を取得します。
        /// </summary>
        /// <returns>
        /// 入金状態のドロップダウンリストの項目です。
        /// </returns>
        public List<PaidStateItem> PaidStateDropDownItemList
        {
            get
            {
                if (_paidStateDropDownItemList != null)
                {
                    return _paidStateDropDownItemList;
                }
                // Built lazily like the print list, and the same instances are returned afterwards
                // so that SetSelectedPaidItem hands back items the reference check recognizes.
                _paidStateDropDownItemList = CreatePaidStateDropDownItemList();
                return _paidStateDropDownItemList;
            }
        }

        /// <summary>
        /// ドロップダウンで選択された入金状態を取得します。
        /// </summary>
        /// <returns>
        /// ドロップダウンで選択された入金状態です。
        /// </returns>
        public PaidStateItem PaidStateSelectedItem
        {
            get
            {
                return _paidStateSelectedItem;
            }
            set
            {
                // 同じ参照先なら、このセッターから抜ける
                if (ReferenceEquals(_paidStateSelectedItem, value)) { return; }

                _paidStateSelectedItem = value;
                // As with the print dropdown, the item change is raised first and ListPaidState
                // follows, so listeners see the two changes in that order.
                NotifyPropertyChanged(_paidStateSelectedItemChangedArgs);

                if (_paidStateSelectedItem != null)
                {
                    // Picking an item copies its state into ListPaidState. Setting it to null
                    // keeps the previous state.
                    ListPaidState = _paidStateSelectedItem.PaidType;
                }
            }
        }

        /// <summary>
        /// メモです。
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                // A null memo and an empty one count as different here, so clearing a null memo to
                // empty raises a change. Save's compare also treats them as different.
                if (_memo != value)
                {
                    _memo = value;
                    NotifyPropertyChanged(_memoChangedArgs);
                }
            }
        }

        /// <summary>
        /// システムメモです。
        /// </summary>
        public string SystemMemo
        {
            get
            {
                return _systemMemo;
            }
            set
            {
                if (_systemMemo != value)
                {
                    _systemMemo = value;
                    NotifyPropertyChanged(_systemMemoChangedArgs);
                }
            }
        }

        /// <summary>
        /// 編集モードにあるかどうかです。
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    // Save raises this same notification a second time straight after setting the
                    // value.
                    NotifyPropertyChanged(_isEditModeChangedArgs);
                }
            }
        }

        /// <summary>
        /// 編集のために選択された帳票の ID です。
        /// </summary>
        /// <returns>
        /// 編集のために選択された帳票の ID です。
        /// </returns>
        public Guid CurrentFormId
        {
            get
            {
                return _currentFormId;
            }
            set
            {
                // Changing this raises no change notification. It only stores the ID used by Save.
                if (_currentFormId != value)
                {
                    // SetDetailData stores the ID before it loads the form. SaveCommandClick later
                    // reads it to find the row to update.
                    _currentFormId = value;
                }
            }
        }

        /// <summary>
        /// 印刷ラジオボタンボタンがクリックされたかどうかの値を取得・設定します。
        /// </summary>
        /// <returns>
        /// 印刷ラジオボタンがクリックされたかどうかです。
        /// </returns>
        public bool PrintStateFocus
        {
            get
            {
                return _printStateFocus;
            }
            set
            {
                // Each focus flag is a one-shot pulse. It raises a change with true, then quietly
                // drops back to false without raising a second change, so the next true counts as
                // a change again.
                if (PrintStateFocus == value) { return; }
                _printStateFocus = value;
                NotifyPropertyChanged(_printStateFocusChangedArgs);
                _printStateFocus = false;
            }
        }

        /// <summary>
        /// 入金状態ラジオボタンがクリックされたかどうかの値を取得・設定します。
        /// </summary>
        /// <returns>
        /// チェックボタンがクリックされたかどうかです。
        /// </returns>
        public bool PaidStateFocus
        {
            get
            {
                return _paidStateFocus;
            }
            set
            {
                if (PaidStateFocus == value) { return; }
                _paidStateFocus = value;
                // Listeners receive the change while the field is still true. Reading
                // PaidStateFocus after the handlers return gives false again.
                NotifyPropertyChanged(_paidStateFocusChangedArgs);
                _paidStateFocus = false;
            }
        }

        /// <summary>
        /// メモテキストボックスがクリックされたかどうかの値を取得・設定します。
        /// </summary>
        /// <returns>
        /// メモテキストボックスがクリックされたかどうかです。
        /// </returns>
        public bool MemoFocus
        {
            get
            {
                return _memoFocus;
            }
            set
            {
                if (MemoFocus == value) { return; }
                _memoFocus = value;
                // Same one-shot pulse as the other focus flags. ChangeEditCommandExecute fires it
                // when the edit was started from the memo box.
                NotifyPropertyChanged(_memoFocusChangedArgs);
                _memoFocus = false;
            }
        }

        /// <summary>
        /// キャンセルボタンがクリックされたかどうかの値を取得・設定します。
        /// </summary>
        /// <returns>
        /// キャンセルボタンがクリックされたかどうかです。
        /// </returns>
        public bool CancelFocus
        {
            get
            {
                return _cancelFocus;
            }
            set
            {
                if (CancelFocus == value) { return; }
                _cancelFocus = value;
                // Fired on every entry into edit mode, before the field-specific flag, so the
                // cancel button gets a request first.
                NotifyPropertyChanged(_cancelFocusChangedArgs);
                _cancelFocus = false;
            }
        }

        /// <summary>
        /// 詳細ペインに消費税内訳を表示するかのプロパティです。
        /// </summary>
        public bool IsDetailTaxCountingShow
        {
            get
            {
                return _isDetailTaxCountingShow;
            }
            set
            {
                if (_isDetailTaxCountingShow != value)
                {
                    // The backing field is static, so this value is shared by every instance of
                    // this view model.
                    _isDetailTaxCountingShow = value;
                    NotifyPropertyChanged(_isDetailTaxCountingShowChangedArgs);
                }
            }
        }

        /// <summary>
        /// 帳票グループを展開表示するかのプロパティです
        /// </summary>
        public bool IsExpandedChohyo
        {
            get { return _isExpandedChohyo; }
            set
            {
                if (_isExpandedChohyo != value)
                {
                    _isExpandedChohyo = value;
                    NotifyPropertyChanged(_isExpandedChohyoChangedArgs);

                    // Each real change is saved to the registry, except while the stored values
                    // are being loaded.
                    WriteExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedChohyo, value);
                }
            }
        }

        /// <summary>
        /// 金額グループを展開表示するかのプロパティです
        /// </summary>
        public bool IsExpandedPrice
        {
            get { return _isExpandedPrice; }
            set
            {
                if (_isExpandedPrice != value)
                {
                    _isExpandedPrice = value;
                    NotifyPropertyChanged(_isExpandedPriceChangedArgs);

                    // Each group has its own registry key. GetExpandedProperty reads the same key
                    // back when a single form is selected.
                    WriteExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedPrice, value);
                }
            }
        }

        /// <summary>
        /// 備考グループを展開表示するかのプロパティです
        /// </summary>
        public bool IsExpandedNote
        {
            get { return _isExpandedNote; }
            set
            {
                if (_isExpandedNote != value)
                {
                    _isExpandedNote = value;
                    NotifyPropertyChanged(_isExpandedNoteChangedArgs);

                    WriteExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedNote, value);
                }
            }
        }

        /// <summary>
        /// 明細グループを展開表示するかのプロパティです
        /// </summary>
        public bool IsExpandedMeisai
        {
            get { return _isExpandedMeisai; }
            set
            {
                if (_isExpandedMeisai != value)
                {
                    _isExpandedMeisai = value;
                    NotifyPropertyChanged(_isExpandedMeisaiChangedArgs);

                    WriteExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedMeisai, value);
                }
            }
        }

        /// <summary>
        /// 見積書が存在しているかどうかのプロパティです。
        /// </summary>
        public bool IsExistQuote
        {
            get { return _isExistQuote; }
            set
            {
                if (_isExistQuote != value)
                {
                    _isExistQuote = value;
                    NotifyPropertyChanged(_isExistQuoteChangedArgs);
                }
            }
        }

        /// <summary>
        /// 見積書のタイトルです。
        /// </summary>
        public string QuoteTitle
        {
            get { return _quoteTitle; }
            set
            {
                if (_quoteTitle != value)
                {
                    _quoteTitle = value;
                    // Set only by CreateSumDataForQuoteDeliveryInvoice, with the number of
                    // selected quotes in the format slot.
                    NotifyPropertyChanged(_quoteTitleChangedArgs);
                }
            }
        }

        /// <summary>
        /// 納品書・請求書が存在しているかどうかのプロパティです。
        /// </summary>
        public bool IsExistDelivery
        {
            get { return _isExistDelivery; }
            set
            {
                if (_isExistDelivery != value)
                {
                    _isExistDelivery = value;
                    NotifyPropertyChanged(_isExistDeliveryChangedArgs);
                }
            }
        }

        /// <summary>
        /// 納品書・請求書のタイトルです。
        /// </summary>
        public string DeliveryTitle
        {
            get { return _deliveryTitle; }
            set
            {
                if (_deliveryTitle != value)
                {
                    _deliveryTitle = value;
                    NotifyPropertyChanged(_deliveryTitleChangedArgs);
                }
            }
        }

        /// <summary>
        /// 請求明細書が存在しているかどうかのプロパティです。
        /// </summary>
        public bool IsExistDetailed
        {
            get { return _isExistDetailed; }
            set
            {
                if (_isExistDetailed != value)
                {
                    _isExistDetailed = value;
                    NotifyPropertyChanged(_isExistDetailedChangedArgs);
                }
            }
        }

        /// <summary>
        /// 請求明細書のタイトルです。
        /// </summary>
        public string DetailedTitle
        {
            get { return _detailedTitle; }
            set
            {
                if (_detailedTitle != value)
                {
                    _detailedTitle = value;
                    NotifyPropertyChanged(_detailedTitleChangedArgs);
                }
            }
        }

        /// <summary>
        /// 領収証が存在しているかどうかのプロパティです。
        /// </summary>
        public bool IsExistReciept
        {
            get { return _isExistReciept; }
            set
            {
                if (_isExistReciept != value)
                {
                    _isExistReciept = value;
                    NotifyPropertyChanged(_isExistRecieptChangedArgs);
                }
            }
        }

        /// <summary>
        /// 領収証のタイトルです。
        /// </summary>
        public string RecieptTitle
        {
            get { return _recieptTitle; }
            set
            {
                if (_recieptTitle != value)
                {
                    _recieptTitle = value;
                    NotifyPropertyChanged(_recieptTitleChangedArgs);
                }
            }
        }

        /// <summary>
        /// 選択グループ（詳細リストペインで選択された項目数を保持）です。
        /// </summary>
        public int SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                if (_selectedCount != value)
                {
                    _selectedCount = value;
                    // Raises DisplayText rather than SelectedCount, so anything bound to
                    // SelectedCount itself does not update.
                    NotifyPropertyChanged(_displayTextChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// 文書グループ（左側ペインで表示された項目数を保持）の文字列です。
        /// </summary>
        public string DisplayText
        {
            get
            {
                // Shows FormCount, the number of items in the list, not the selection count. For
                // example, 12 items shows "12個の項目".
                return string.Format(COUNT_TEXT, FormCount);
            }
        }

        /// <summary>
        /// 文書グループ（左側ペインで表示された項目数を保持）の個数です。
        /// </summary>
        public int FormCount
        {
            get { return _formCount; }
            // Setting this raises no change. DisplayText is refreshed only through the
            // SelectedCount change notification.
            set { _formCount = value; }
        }

        /// <summary>
        /// 右下に表示される内容です。
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return _currentItem;
            }
            set
            {
                if (_currentItem != value)
                {
                    // Inequality on object compares references, and SetDetailData always passes a
                    // new view. Every call therefore raises a change, even when the view kind
                    // stays the same.
                    _currentItem = value;
                    NotifyPropertyChanged(_currentItemChangedArgs);
                }
            }
        }

        /// <summary>
        /// 保存ボタンを押下した時の動作です。
        /// </summary>
        /// <returns>
        /// パラメータ引数
        /// </returns>
        public SimpleCommand<object, object> SaveCommand
        {
            get
            {
                // Created on first access and reused, so every binding that reads the property
                // gets the same command instance.
                return _saveCommand ?? (_saveCommand = new SimpleCommand<object, object>(SaveCommandClick));
            }
        }

        /// <summary>
        /// キャンセルボタンを押下した時の動作です。
        /// </summary>
        /// <returns>
        /// パラメータ引数
        /// </returns>
        public SimpleCommand<object, object> CancelCommand
        {
            get
            {
                // Lazily created and reused in the same way as SaveCommand.
                return _cancelCommand ?? (_cancelCommand = new SimpleCommand<object, object>(CancelCommandClick));
            }
        }

        /// <summary>
        /// 編集なしから編集モードに移行する動作です。
        /// </summary>
        /// <returns>
        /// パラメータ引数
        /// </returns>
        public SimpleCommand<object, object> ChangeEditCommand
        {
            get
            {
                // Lazily created and reused in the same way as SaveCommand. It is bound to the
                // edit entry points that send a field name as the parameter.
                return _changeEditCommand ?? (_changeEditCommand = new SimpleCommand<object, object>(ChangeEditCommandExecute));
            }
        }

        /// <summary>
        /// 保存ボタンにフォーカスの機能を付けています.。
        /// </summary>
        /// <returns>
        /// 保存ボタンにフォーカス
        /// </returns>
        public bool SetFocusSaveButton
        {
            get { return _setFocusSaveButton; }
            set
            {
                if (_setFocusSaveButton != value)
                {
                    _setFocusSaveButton = value;
                    NotifyPropertyChanged(_setFocusSaveButtonChangedArgs);
                }
            }
        }

        /// <summary>
        /// 詳細の表示を更新します。
        /// </summary>
        public void UpdateDetailPanel()
        {
            // this.Parentが設定されていないと何もできず終わる
            //        すなわち、ウインドウが開いたときに必ず呼び出して、親から自分宛ての参照を設定しないといけない
            if (this.Parent == null)
            {
                // UpdateDetailPanel is also called from the constructor, where this return leaves
                // the counts at 0 and CurrentItem unset.
                return;
            }

            // 親であるリストペインを取得してくる
            var parentVM = this.Parent as DetailListViewModel;

            // 文書グループのリストビューの項目数を取得
            this.FormCount = parentVM.ListItemCollection.Count;

            // 親であるリストペインで選択された項目を取得してくる
            var selectVMList = parentVM.SelectedItemCollection;

            // 選択グループの項目数を設定
            this.SelectedCount = selectVMList.Count;

            // 項目数によって右下のコンボボックスと UsrControl を適切に設定する
            SetDetailData(selectVMList);

            // 右下のExpanderの状態を設定する
            GetExpandedProperty(this.SelectedCount);
        }

        /// <summary>
        /// 自分自身が持っている右下に表示するコンボボックス・ UsrControl を適切に切り替えています。
        /// </summary>
        /// <param name="formVMList">
        /// 選択された帳票のビューモデルのリスト
        /// </param>
        public void SetDetailData(ObservableCollection<FormListItemViewModel> formVMList)
        {
            // SelectedCount has to be set before this call, because it picks the view even though
            // formVMList is also passed in.
            if (SelectedCount == 0)
            {
                // 選択数が 0 のとき
                CurrentItem = new DetailPanelViewSelectZero();
                // With nothing selected, the field properties keep the values of the last loaded
                // form. Only the view is swapped.
                return;
            }

            // A count of 2 or more goes to the else branch below.
            if (SelectedCount == 1)
            {
                // 選択項目数が 1 のとき

                // 編集のために選択された帳票の ID を保持
                var vm = formVMList.ElementAt(0);
                // The ID is stored before the lookup, so CurrentFormId points at this form even
                // when the load below fails and the pane is cleared.
                CurrentFormId = vm.Item.ID;

                // Only DataAccessException is caught here. Any other exception from the container
                // or the query reaches the caller.
                try
                {
                    //IDに対応する帳票データを読み出す
                    IDaoManager manager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    // Take(1) limits the query to one row before AsEnumerable moves evaluation to
                    // memory. FirstOrDefault gives null when no row matches, and the check below
                    // turns that into an exception.
                    FormBase form = manager.GetDao<IFormDao>().GetQuery()
                        .Where(f => f.ID == CurrentFormId)
                        .Take(1)
                        .AsEnumerable()
                        .FirstOrDefault();
                    // 例外処理
                    if (form == null)
                    {
                        // A form that cannot be found raises DataAccessException. The catch below
                        // leaves edit mode and clears the pane, so no earlier form stays shown.
                        throw new DataAccessException("対象の ID が見つかりませんでした。");
                    }

                    //消費税内訳をtrueで初期化
                    IsDetailTaxCountingShow = true;

                    // Tax breakdown is hidden for quotes, deliveries and invoices, and shown for
                    // detailed forms and receipts.
                    if (form is FormQuoteDeliveryInvoice)
                    {
                        IsDetailTaxCountingShow = false;
                    }

                    // 選択項目数が 1 の場合、それに対応した UsrControl をセットする
                    CurrentItem = new DetailPanelViewSelectOne();

                    // 帳票の種類
                    ListFormType = form.FormType;


                    // 様式
                    Layout = form.LayoutName;


                    // 番号・日付
                    FormNo = form.FormNo;
                    FormDate = form.FormDate;

                    // 得意先ＣＤ、得意先名、担　当、営業担当
                    CustomerCode = form.CustomerCode;
                    CustomerName = form.CustomerName;
                    CustomerContactPerson = form.CustomerContactPerson;
                    SalesPerson = form.SalesPerson;

                    // 見積書の属性
                    QuoteSubject = form.QuoteSubject;
                    QuoteDeliveryDueDate = form.QuoteDeliveryDueDate;
                    QuoteDeliveryPlace = form.QuoteDeliveryPlace;
                    QuoteDealProcess = form.QuoteDealProcess;
                    QuoteExpirationDate = form.QuoteExpirationDate;

                    // 作成日時、更新日時
                    DateCreated = form.DateCreated;
                    // The creation and update times are copied for every form kind.
                    DateUpdated = form.DateUpdated;

                    // 金額関係は使わないときには初期化しておく
                    Total = null;
                    // The reset is needed because the setters only notify on change. Without it, a
                    // receipt loaded after an invoice would still show the invoice's Total, since
                    // the receipt branch never touches Total.
                    TotalWithoutTax = null;
                    ConsumptionTax = null;
                    GensenZeigaku = null;
                    ListTaxCounting = TaxCounting.NotApplicable;
                    RecieptPrice = null;
                    RecieptIncludedTax = null;
                    IsReciept = false;

                    // FormBillingBase and FormRecipt take separate branches. A form that is
                    // neither keeps every amount at null and the method at NotApplicable.
                    if (form is FormBillingBase)
                    {
                        if (form is FormQuoteDeliveryInvoice)
                        {
                            IsDetailTaxCountingShow = false;
                        }
                        else if (form is FormDetailed)
                        {
                            IsDetailTaxCountingShow = true;
                        }

                        // 総合計金額、総合計金額（税抜き）、消費税計金額
                        var f1 = form as FormBillingBase;
                        if (f1 != null)
                        {
                            // These four values live on FormBillingBase, so they are filled both
                            // for quote/delivery/invoice forms and for detailed forms.
                            Total = f1.Total;
                            TotalWithoutTax = f1.TotalWithoutTax;
                            ConsumptionTax = f1.ConsumptionTax;
                            GensenZeigaku = f1.GensenZeigaku;
                        }

                        // 金額計算方法
                        // 見積書、納品書・請求書のみの属性
                        if (form is FormQuoteDeliveryInvoice)
                        {
                            var f2 = form as FormQuoteDeliveryInvoice;
                            if (f2 != null)
                            {
                                // Only quote, delivery and invoice forms supply a method. A
                                // detailed form keeps NotApplicable from the reset above.
                                ListTaxCounting = f2.TaxCounting;
                            }
                        }

                    }
                    else if (form is FormRecipt)
                    {
                        // 領収証のみの属性

                        // 領収金額、内消費税額
                        var f1 = form as FormRecipt;
                        if (f1 != null)
                        {
                            // These two stay null for every form that is not a FormRecipt.
                            RecieptPrice = f1.RecieptPrice;
                            RecieptIncludedTax = f1.RecieptIncludedTax;

                            // 領収証用の設定
                            IsReciept = true;
                        }

                        IsDetailTaxCountingShow = true;
                    }

                    // 印刷ラジオボタンの状態を設定
                    ListPrintState = (form.Printed) ? PrintState.PRINTED : PrintState.NONPRINT;
                    // The state is set first, and then the matching cached item is selected.
                    // Selecting the item assigns the same state again, which raises nothing.
                    PrintStateSelectedItem = SetSelectedPrintItem(ListPrintState);

                    // 入金チェックボックスの状態を設定
                    ListPaidState = PaidState.Unset;
                    // Non-billing forms such as receipts stay Unset. For billing forms, the
                    // nullable Paid maps null to Unset, false to NotPaid and true to Paid.
                    if (form is FormBillingBase)
                    {
                        var f1 = form as FormBillingBase;
                        if (f1 != null)
                        {
                            // Comparing a bool? with == false or == true is false when it is null,
                            // so exactly one of these three branches matches.
                            if (f1.Paid == null)
                            {
                                ListPaidState = PaidState.Unset;
                            }
                            else if (f1.Paid == false)
                            {
                                ListPaidState = PaidState.NotPaid;
                            }
                            else if (f1.Paid == true)
                            {
                                ListPaidState = PaidState.Paid;
                            }
                        }
                    }
                    // If the enum had no matching item, the result would be null. The selected
                    // item would then become null while ListPaidState kept the value set above.
                    PaidStateSelectedItem = SetSelectedPaidItem(ListPaidState);

                    // メモ、システムメモ
                    Memo = form.Memo;
                    // Memo comes straight from the form. The backup that Save compares against is
                    // taken only when edit mode starts.
                    SystemMemo = form.SystemMemo;

                    // Selecting a different form always leaves edit mode, which drops any unsaved
                    // edit without restoring the backups.
                    IsEditMode = false;

                    // 帳票の明細を明細リストにセット
                    if (form is FormBillingBase)
                    {
                        // IsReciept is set again here, overriding the earlier setting. Only forms
                        // that are not FormBillingBase end up as receipts.
                        IsReciept = false;
                        // Only the two billing kinds below give the item list a DataContext. A
                        // billing form of any other kind leaves the new view's list unbound here.
                        if (form is FormQuoteDeliveryInvoice)
                        {
                            // 見積書、納品書・請求書
                            var formItems = (form as FormQuoteDeliveryInvoice).Items;
                            // A new collection is built for each load, so the list shows only this
                            // form's lines. Detailed forms, by contrast, bind their Items
                            // collection directly.
                            ObservableCollection<FormDetailedItem> formDetailedItems = new ObservableCollection<FormDetailedItem>();
                            foreach (var formItem in formItems)
                            {
                                var formDetailedItem = new FormDetailedItem();
                                // Quote and delivery items are copied into FormDetailedItem so one
                                // list view can show both item kinds. The date and number are left
                                // empty, and the tax method is fixed to EachEach.
                                formDetailedItem.FormDate = null;
                                formDetailedItem.FormNo = null;
                                formDetailedItem.ProductCode = formItem.ProductCode;
                                formDetailedItem.ProductName = formItem.ProductName;
                                formDetailedItem.Unit = formItem.Unit;
                                formDetailedItem.Each = formItem.Each;
                                formDetailedItem.Quantity = formItem.Quantity;
                                formDetailedItem.Price = formItem.Price;
                                formDetailedItem.Note = formItem.Note;
                                formDetailedItem.TaxRateTypeID = formItem.TaxRateTypeID;
                                formDetailedItem.TaxCounting = TaxCounting.NotApplicable;
                                formDetailedItem.ItemType = formItem.ItemType;
                                // Items are added in the order of form.Items, so the list keeps
                                // the form's own line order.
                                formDetailedItems.Add(formDetailedItem);
                            }
                            // XAMLに明細リストを設定
                            (CurrentItem as DetailPanelViewSelectOne).MeisaiListView.DataContext = formDetailedItems;
                        }
                        else if (form is FormDetailed)
                        {
                            // 請求明細書
                            var formDetailedItems = (form as FormDetailed).Items;
                            (CurrentItem as DetailPanelViewSelectOne).MeisaiListView.DataContext = formDetailedItems;
                        }
                    }
                    else
                    {
                        // Receipts have no item list here, so the item list view in the
                        // single-form view gets no data.
                        IsReciept = true;
                    }
                }
                catch (DataAccessException)
                {
                    IsEditMode = false;
                    CurrentItem = new DetailPanelViewSelectZero();
                    // This return only leaves SetDetailData. UpdateDetailPanel still goes on to
                    // load the expander states, because SelectedCount is still 1.
                    return;
                }
            }
            else
            {
                // 選択項目数が 2 以上の場合

                // それに対応した UsrControl をセットする
                CurrentItem = new DetailPanelViewSelectTwo();

                // 2次元リストを作成
                ObservableCollection<FormInfo> formList = new ObservableCollection<FormInfo>();

                // 2次元リストにパラメータのIDから取得した値を格納
                foreach (var vm in formVMList)
                {
                    //IDに対応する帳票データを読み出す
                    IDaoManager manager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    // A form that fails to load is skipped. The totals then cover only the forms
                    // that did load, while SelectedCount still counts every selected form.
                    try
                    {
                        // The multi-selection path reads FormInfo rows through IFormInfoDao, one
                        // query for each selected form, instead of full FormBase objects.
                        FormInfo form = manager.GetDao<IFormInfoDao>().GetQuery()
                            .Where(f => f.ID == vm.Item.ID)
                            .Take(1)
                            .AsEnumerable()
                            .FirstOrDefault();
                        // 例外処理
                        if (form != null)
                        {
                            // A missing row is skipped without error, just like a failed query.
                            formList.Add(form);
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }

                // 見積書・納品書・明細書・領収証の処理

                // 見積書の処理
                var quoteList = formList.Where(p => p.FormType == FormType.Quote);
                // The dummy sum bindings are set even when no form of this kind is selected, so
                // they show an empty FormsSumData rather than old totals.
                IsExistQuote = quoteList.Count() > 0 ? true : false;

                // FormInfoクラスの集計変数を作成
                var quoteSum = new FormsSumData();
                (CurrentItem as DetailPanelViewSelectTwo).QuoteDummyTotalSum.DataContext = quoteSum;
                (CurrentItem as DetailPanelViewSelectTwo).QuoteDummyTotalWithoutTaxSum.DataContext = quoteSum;
                (CurrentItem as DetailPanelViewSelectTwo).QuoteDummyConsumptionTaxSum.DataContext = quoteSum;
                (CurrentItem as DetailPanelViewSelectTwo).QuoteDummyGensenZeigakuSum.DataContext = quoteSum;


                // The sum object was bound above and is filled inside the call, so the bound
                // controls read these totals through the same instance.
                if (IsExistQuote)
                {
                    // 見積書の処理
                    var data = CreateSumDataForQuoteDeliveryInvoice(QUOTE_TITLE, quoteList, quoteSum);
                    (CurrentItem as DetailPanelViewSelectTwo).QuoteListView.DataContext = data;
                }

                // 納品書・請求書の処理
                var deliveryList = formList.Where(p => p.FormType == FormType.DeliveryInvoice);
                // deliveryList is a deferred query over formList. Count enumerates it here, and
                // each later use enumerates it again.
                IsExistDelivery = deliveryList.Count() > 0 ? true : false;

                // FormInfoクラスの集計変数を作成
                var deliverySum = new FormsSumData();
                (CurrentItem as DetailPanelViewSelectTwo).DeliveryDummyTotalSum.DataContext = deliverySum;
                (CurrentItem as DetailPanelViewSelectTwo).DeliveryDummyTotalWithoutTaxSum.DataContext = deliverySum;
                (CurrentItem as DetailPanelViewSelectTwo).DeliveryDummyConsumptionTaxSum.DataContext = deliverySum;
                (CurrentItem as DetailPanelViewSelectTwo).DeliveryDummyGensenZeigakuSum.DataContext = deliverySum;

                if (IsExistDelivery)
                {
                    // 納品書・請求書の処理
                    var data = CreateSumDataForQuoteDeliveryInvoice(DELIVERY_TITLE, deliveryList, deliverySum);
                    (CurrentItem as DetailPanelViewSelectTwo).DeliveryListView.DataContext = data;
                }

                // 請求明細書の処理
                var detailedList = formList.Where(p => p.FormType == FormType.Detailed);
                // Detailed forms are summed inline rather than through
                // CreateSumDataForQuoteDeliveryInvoice, whose switch returns an empty list for any
                // title other than the quote and delivery formats.
                IsExistDetailed = detailedList.Count() > 0 ? true : false;

                // FormInfoクラスの集計変数を作成
                var detailedSum = new FormsSumData();
                (CurrentItem as DetailPanelViewSelectTwo).DetailedDummyTotalSum.DataContext = detailedSum;
                (CurrentItem as DetailPanelViewSelectTwo).DetailedDummyTotalWithoutTaxSum.DataContext = detailedSum;
                (CurrentItem as DetailPanelViewSelectTwo).DetailedDummyConsumptionTaxSum.DataContext = detailedSum;
                (CurrentItem as DetailPanelViewSelectTwo).DetailedDummyGensenZeigakuSum.DataContext = detailedSum;

                if (IsExistDetailed)
                {
                    // 請求明細書の処理
                    DetailedTitle = string.Format(DETAILED_TITLE, detailedList.Count());

                    // Sum over decimal? skips null values. If every value is null, the result is
                    // 0, not null.
                    detailedSum.TotalSum = detailedList.Sum(p => p.Total);
                    detailedSum.TotalWithoutTaxSum = detailedList.Sum(p => p.TotalWithoutTax);
                    detailedSum.ConsumptionTaxSum = detailedList.Sum(p => p.ConsumptionTax);
                    detailedSum.GensenZeigakuSum = detailedList.Sum(p => p.GensenZeigaku);


                    // 顧客名の異なる場合は、異なる行となるようにする

                    // 請求金額を合算していく一時リスト
                    var detailedListTemp = new List<FormBase>();

                    // 各項目の合計値でグループ化する
                    var source = detailedList.OrderBy(p => p.CustomerName);
                    // The run lengths counted below are positions in this sorted order, so i
                    // indexes the sorted source, not the summary rows.
                    var sCount = source.Count();
                    var i = 0;
                    // Groups by walking the list sorted by customer name: each pass takes the run
                    // of equal names starting at index i, adds one summary row for that run, then
                    // skips i past it. Example: names A, A, B give rows A (two forms summed) and
                    // B. The loop ends because each run holds at least the element at i, so i
                    // always grows.
                    while (i < sCount)
                    {
                        // 雛形を生成する（便利データ用）
                        FormBase form = new FormDetailed();
                        // form.CustomerName is captured by the TakeWhile lambda below, so each run
                        // is matched against this pass's name only.
                        form.CustomerName = source.ElementAt(i).CustomerName;

                        // 同一件名のリストを請求書、請求明細書、領収証用に抽出する
                        var sumItems = source.Skip(i).TakeWhile(p => p.CustomerName == form.CustomerName);
                        (form as FormDetailed).Total = sumItems.Sum(p => p.Total);
                        (form as FormDetailed).TotalWithoutTax = sumItems.Sum(p => p.TotalWithoutTax);
                        (form as FormDetailed).ConsumptionTax = sumItems.Sum(p => p.ConsumptionTax);
                        (form as FormDetailed).GensenZeigaku = sumItems.Sum(p => p.GensenZeigaku);

                        // 請求金額を合算していくのに使用したリストを一時リストに格納する
                        detailedListTemp.Add(form);

                        // 同一件名の総件数を求める
                        var cnt = sumItems.Count();

                        // 同一件名の総件数分だけ見ない
                        i += cnt;
                    }

                    (CurrentItem as DetailPanelViewSelectTwo).DetailedListView.DataContext = detailedListTemp;
                }

                // 領収証の処理
                var recieptList = formList.Where(p => p.FormType == FormType.Receipt);
                // Receipts use the FormInfo Total and ConsumptionTax columns as their received
                // amount and included tax.
                IsExistReciept = recieptList.Count() > 0 ? true : false;

                // FormInfoクラスの集計変数を作成
                var recieptSum = new FormsSumData();
                (CurrentItem as DetailPanelViewSelectTwo).RecieptDummyTotalSum.DataContext = recieptSum;
                (CurrentItem as DetailPanelViewSelectTwo).RecieptDummyConsumptionTaxSum.DataContext = recieptSum;

                if (IsExistReciept)
                {
                    // 領収証の明細行リストボックスの値を設定する処理
                    RecieptTitle = string.Format(RECIEPT_TITLE, recieptList.Count());
                    // The receipt total holds the received amounts, and the tax sum holds the
                    // included tax.
                    recieptSum.TotalSum = recieptList.Sum(p => p.Total);
                    // Only two dummy sum bindings exist for receipts, so TotalWithoutTaxSum and
                    // GensenZeigakuSum stay unset on recieptSum.
                    recieptSum.ConsumptionTaxSum = recieptList.Sum(p => p.ConsumptionTax);

                    // 顧客名の異なる場合は、異なる行となるようにする

                    // 領収金額のみ・内消費税額のみの値でそれぞれ合算していく一時リスト
                    var detailedListTemp = new List<FormBase>();

                    // 各項目の合計値でグループ化する
                    var source = recieptList.OrderBy(p => p.CustomerName);
                    // Ordering by name puts null names first, so forms without a customer name
                    // become the first summary row.
                    var sCount = source.Count();
                    var i = 0;
                    while (i < sCount)
                    {
                        // 雛形を生成する（便利データ用）
                        FormBase form = new FormRecipt();
                        // Summary rows are FormRecipt objects, so each row carries RecieptPrice
                        // and RecieptIncludedTax, filled from the run's Total and ConsumptionTax
                        // sums.
                        form.CustomerName = source.ElementAt(i).CustomerName;

                        // 同一件名のリストを請求書、請求明細書、領収証用に抽出する
                        var sumItems = source.Skip(i).TakeWhile(p => p.CustomerName == form.CustomerName);
                        (form as FormRecipt).RecieptPrice = sumItems.Sum(p => p.Total);
                        (form as FormRecipt).RecieptIncludedTax = sumItems.Sum(p => p.ConsumptionTax);

                        // 請求金額を合算していくのに使用したリストを一時リストに格納する
                        detailedListTemp.Add(form);

                        // 同一件名の総件数を求める
                        var cnt = sumItems.Count();

                        // 同一件名の総件数分だけ見ない
                        i += cnt;
                    }

                    (CurrentItem as DetailPanelViewSelectTwo).RecieptListView.DataContext = detailedListTemp;
                }
                // Ends the timing only for the multi-selection path.
                PerformanceLogger.EndTime("選択行変更");
            }
        }

        /// <summary>
        /// 見積書・納品書・請求書の集計を出すメソッドです。
        /// </summary>
        /// <param name="title">帳票タイトル</param>
        /// <param name="formList">帳票データ</param>
        /// <param name="fsd">集計データ</param>
        /// <returns>帳票のリスト</returns>
        private List<FormInfo> CreateSumDataForQuoteDeliveryInvoice(string title, IEnumerable<FormInfo> formList, FormsSumData fsd)
        {
            // 帳票タイトルの設定
            switch (title)
            {
                // 見積書の処理
                case QUOTE_TITLE:
                    // title is matched against the format constants by value, so callers pass
                    // QUOTE_TITLE or DELIVERY_TITLE itself. The form count fills the {0} slot:
                    // three quotes put 3 in the parentheses.
                    QuoteTitle = string.Format(title, formList.Count());
                    break;
                // 納品書の処理
                case DELIVERY_TITLE:
                    DeliveryTitle = string.Format(title, formList.Count());
                    break;
                // 例外処理
                default:
                    // Any other title returns an empty list and leaves fsd untouched, so its bound
                    // sums stay at their defaults.
                    return new List<FormInfo>();
            }
            // These totals cover every form of the kind, before the grouping by customer below.
            // Sum over decimal? skips nulls: totals of 100, null and 50 give 150.
            fsd.TotalSum = formList.Sum(p => p.Total);
            fsd.TotalWithoutTaxSum = formList.Sum(p => p.TotalWithoutTax);
            fsd.ConsumptionTaxSum = formList.Sum(p => p.ConsumptionTax);
            fsd.GensenZeigakuSum = formList.Sum(p => p.GensenZeigaku);
            // 内訳請求の場合は消費税と源泉税は表示しない
            if (formList.OfType<FormQuoteDeliveryInvoice>().Any(f => f.TaxCounting == TaxCounting.DontAlwaysFractionCalculate))
            {
                // If even one form in the set uses DontAlwaysFractionCalculate, the overall tax
                // and withholding sums are blanked, while Total and TotalWithoutTax stay.
                fsd.ConsumptionTaxSum = null;
                fsd.GensenZeigakuSum = null;
            }

            // The same forms are grouped per customer, and the blanking is checked again for each
            // group, so a customer row is blanked only when one of its own forms uses that method.
            return SumupByCustomerName(formList);
        }

        /// <summary>
        /// 印刷状態のドロップダウンリストの項目を作成します。
        /// </summary>
        /// <returns>
        /// 印刷状態のドロップダウンリストの項目です。
        /// </returns>
        private List<PrintStateItem> CreatePrintStateDropDownItemList()
        {
            // One item per enum value in declaration order, so the dropdown follows the enum's
            // order. PrintStateHelper supplies the display text.
            var list = new List<PrintStateItem>();
            // ドロップダウンの項目を取得
            foreach (PrintState state in Enum.GetValues(typeof(PrintState)))
            {
                // ドロップダウンリストに表示したいテキストとデータで、表示用の項目インスタンスを生成して項目リストに追加
                // この段階では、まだドロップダウンリストは生成されていない
                // つまり、このクラスはドロップダウンリストの項目の元データとなるテーブルの一部である
                list.Add(new PrintStateItem(PrintStateHelper.ToDisplayString(state), state));
            }
            return list;
        }

        /// <summary>
        /// 指定した印刷状態のドロップダウン項目を取得します。
        /// </summary>
        /// <param name="printState">印刷状態</param>
        /// <returns>印刷状態アイテム</returns>
        private PrintStateItem SetSelectedPrintItem(PrintState printState)
        {
            // ドロップダウンの項目を取得
            foreach (var item in PrintStateDropDownItemList)
            {
                // Returns the cached instance rather than a new item, which lets
                // PrintStateSelectedItem treat the result as the current choice.
                if (item.PrintType == printState)
                {
                    // 項目が印刷状態と一致した
                    return item;
                }
            }
            // ありえないはずだが Warning 回避
            return null;
        }

        /// <summary>
        /// 入金状態のドロップダウンリストの項目を作成します。
        /// </summary>
        /// <returns>
        /// 入金状態のドロップダウンリストの項目です。
        /// </returns>
        private List<PaidStateItem> CreatePaidStateDropDownItemList()
        {
            // One item per PaidState value in declaration order, including Unset, so a billing
            // form with no paid flag can still show a matching item.
            var list = new List<PaidStateItem>();
            // ドロップダウンの項目を取得
            foreach (PaidState state in Enum.GetValues(typeof(PaidState)))
            {
                // ドロップダウンリストに表示したいテキストとデータで、表示用の項目インスタンスを生成して項目リストに追加
                // この段階では、まだドロップダウンリストは生成されていない
                // つまり、このクラスはドロップダウンリストの項目の元データとなるテーブルの一部である
                list.Add(new PaidStateItem(PaidStateHelper.ToDisplayString(state), state));
            }
            return list;
        }

        /// <summary>
        /// 指定した入金状態のドロップダウン項目を取得します。
        /// </summary>
        /// <param name="paidState">入金状態</param>
        /// <returns>入金状態アイテム</returns>
        private PaidStateItem SetSelectedPaidItem(PaidState paidState)
        {
            // ドロップダウンの項目を取得
            foreach (var item in PaidStateDropDownItemList)
            {
                // Linear search over the cached list, returning the shared instance for the
                // reference check in PaidStateSelectedItem.
                if (item.PaidType == paidState)
                {
                    // 項目が入金状態と一致した
                    return item;
                }
            }
            // ありえないはずだが Warning 回避
            return null;
        }

        /// <summary>
        /// 編集可能な項目を旧値としてバックアップします。
        /// </summary>
        private void BackupEditableItems()
        {
            // The backup is taken at the moment edit mode starts. Save and Cancel both compare
            // against, or restore, these values.
            _printStateBackup = ListPrintState;
            // The backed-up values are the enum states, not the dropdown items. Restore looks up
            // the items again.
            _paidStateBackup = ListPaidState;
            _memoBackup = Memo;
        }

        /// <summary>
        /// 編集可能な項目を旧値に戻します。
        /// </summary>
        private void RestoreEditableItems()
        {
            // Each value goes back through its setter, so a restored value raises a change only
            // where it differs from the edited one.
            ListPrintState = _printStateBackup;
            // The selected item is set again after the state, so the dropdown and the state stay
            // in step.
            PrintStateSelectedItem = SetSelectedPrintItem(ListPrintState);
            ListPaidState = _paidStateBackup;
            PaidStateSelectedItem = SetSelectedPaidItem(ListPaidState);
            // Memo is restored last. SystemMemo has no backup and is never changed by editing.
            Memo = _memoBackup;
        }

        /// <summary>
        /// Formの納品書・見積書・明細書を顧客名でグループ化して返します
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private List<FormInfo> SumupByCustomerName(IEnumerable<FormInfo> source)
        {
            // source：各項目の合計値でグループ化する
            var orderdSources = source.OrderBy(p => p.CustomerName);
            // orderdSources is a deferred query, so each use below sorts source again. source must
            // give the same items each time it is enumerated.
            var sourceLength = orderdSources.Count();
            var resultSource = new List<FormInfo>();

            // FormBaseの明細に含まれる合計値を処理し、文書グループの顧客名の項目に表示するための処理
            var i = 0;
            // Same run-by-run grouping as for detailed forms and receipts. The source must be
            // ordered by customer name first, or one customer would give one row per separate run.
            // A null customer name only matches other null names here, so those forms form one run
            // of their own.
            while (i < sourceLength)
            {
                // 雛形を生成する（便利データ用）
                FormInfo form = new FormInfo();
                // The default string comparer orders null before any text, so forms with no
                // customer name form the first group.
                form.CustomerName = orderdSources.ElementAt(i).CustomerName;

                // 同一顧客名のリストを見積書、納品書・請求書用に抽出する
                var sumItems = orderdSources.Skip(i).TakeWhile(p => p.CustomerName == form.CustomerName);
                // Each total is summed only over this run, skipping nulls. A customer with totals
                // 100 and 200 gets one row with 300.
                form.Total = sumItems.Sum(p => p.Total);
                form.TotalWithoutTax = sumItems.Sum(p => p.TotalWithoutTax);
                form.ConsumptionTax = sumItems.Sum(p => p.ConsumptionTax);
                form.GensenZeigaku = sumItems.Sum(p => p.GensenZeigaku);

                // 内訳請求の場合は消費税と源泉税は表示しない
                if (sumItems.OfType<FormQuoteDeliveryInvoice>().Any(f => f.TaxCounting == TaxCounting.DontAlwaysFractionCalculate))
                {
                    form.ConsumptionTax = null;
                    form.GensenZeigaku = null;
                }

                // One row is added per distinct customer name, in sorted order.
                resultSource.Add(form);

                // 同一顧客名の総件数を求める
                var cnt = sumItems.Count();

                // 同一顧客名の総件数分だけレコードを読み飛ばす
                i += cnt;
            }

            return resultSource;
        }

        /// <summary>
        ///  指定したレジストリキーにおける帳票グループのExpanded状態を取得し、プロパティを設定します
        /// </summary>
        private void GetExpandedProperty(int nSelectedCount)
        {
            // Expander states are loaded only for a single selection, because only the single-item
            // view shows these groups.
            if (nSelectedCount != 1)
            {
                // 一行選択時以外はスルーする
                return;
            }

            // While this flag is set, the IsExpanded setters skip writing to the registry, so
            // loading the stored values does not write them straight back.
            IsReadRegistryFlg = true;
            // The setters still raise their change events while loading. Only the registry write
            // inside them is skipped.
            IsExpandedChohyo = ReadExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedChohyo);
            IsExpandedPrice = ReadExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedPrice);
            IsExpandedNote = ReadExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedNote);
            IsExpandedMeisai = ReadExpandedRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedMeisai);
            // Cleared once all four groups have been loaded, so later user toggles are saved
            // again.
            IsReadRegistryFlg = false;
        }

        /// <summary>
        /// レジストリキーからbool値を読み込みます
        /// </summary>
        /// <param name="key">レジストリキー</param>
        /// <returns></returns>
        private bool ReadExpandedRegistry(RegistoryKey key)
        {
            bool value = true;
            // The registry service is resolved from the Unity container on each call.
            IRegistoryService service = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

            // When the value cannot be read, the error is logged and the group falls back to
            // expanded (true).
            if (!service.TryReadBool(key, out value))
            {
                // A failed read is logged with the key's name appended to the resource message.
                Logger.Error(global::Obtato.Seikyu.Presentation.Properties.Resources.Log_RegReadError + "<key:{0}>", key.Name.ToString());
                // The out value is not used after a failed read. The expanded default is assigned
                // explicitly instead.
                value = true;
            }

            return value;
        }

        /// <summary>
        /// レジストリキーにbool値を書き込みます
        /// </summary>
        /// <param name="key">レジストリキー</param>
        /// <param name="value">書き込むbool値</param>
        private void WriteExpandedRegistry(RegistoryKey key, bool value)
        {
            // Writes made while the stored values are being read are skipped. Outside of that,
            // every real change is saved at once.
            if (IsReadRegistryFlg)
            {
                // レジストリ読み込み中はスルー
                return;
            }

            // Resolved on each write, just as in ReadExpandedRegistry.
            IRegistoryService service = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

            // A failed write is only logged. The property keeps its new value, so the pane and the
            // stored setting can differ until the next successful write.
            if (!service.TryWriteBool(key, value))
            {
                Logger.Error(global::Obtato.Seikyu.Presentation.Properties.Resources.Log_RegWriteError + "<key:{0}>", key.Name.ToString());
            }
        }

        /// <summary>
        /// 編集なしから編集モードに変更する処理です。
        /// </summary>
        /// <param name="param">パラメーター引数</param>
        protected virtual void ChangeEditCommandExecute(object param)
        {
            // A second click while editing returns before the backup, so the backup keeps the
            // values from the start of the current edit.
            if (IsEditMode)
            {
                // 編集モードなら戻る
                return;
            }

            // 編集に移行前の各値をバックアップ
            IsEditMode = true;

            // IsEditMode is raised before the backup is taken. The values saved are the ones shown
            // when editing began.
            BackupEditableItems();

            // セッターから戻ったら、編集するボタンを押したことでフォーカスを指定の場所に飛ばす
            // ボタンの所で送信した単一名称（EditButton_MouseDown のところ）を受け取ります
            string args = (param as EventToCommandArgs).CommandParameter as string;

            // フォーカスを動かす
            CancelFocus = true;                 // キャンセルボタンにフォーカスがあたると fales になるから、それ防止で一応真を代入。
            if (IsEditMode == true)
            {
                // The parameter is matched by exact, case-sensitive text. Any other value,
                // including null, moves no focus beyond the cancel request.
                switch (args)
                {
                    // パラメーターに応じてブール値を使いフォーカスを設定
                    case ("PrintState"):
                        // Because the focus properties fall back to false, setting one to true
                        // again on the next edit raises the request again.
                        PrintStateFocus = true;
                        break;
                    case ("PaidState"):
                        PaidStateFocus = true;
                        break;
                    case ("Memo"):
                        MemoFocus = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// キャンセルボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">sender</param>
        protected void CancelCommandClick(object sender)
        {
            // 編集なしのモードに戻る
            IsEditMode = false;

            // Edit mode is left before the values are restored, so the restored values appear in
            // the read-only state.
            RestoreEditableItems();
        }

        /// <summary>
        /// 保存ボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">sender</param>
        protected void SaveCommandClick(object sender)
        {
            // 赤枠を隠す
            // キーボードでも隠すようにするためここで処理する
            SetFocusSaveButton = true;

            IsEditMode = false;
            // Raises the change a second time on purpose, even when IsEditMode was already false,
            // so that bound views refresh.
            NotifyPropertyChanged(_isEditModeChangedArgs);

            // 値が変更されたフラグ
            var isChangedMemo = Memo != _memoBackup;
            // Each value is compared with its state at edit start. For example, NONPRINT changed
            // to PRINTED and back to NONPRINT counts as unchanged and writes nothing.
            var isChangedPrintState = ListPrintState != _printStateBackup;
            var isChangedPaidState = ListPaidState != _paidStateBackup;

            // いずれの値も変更されていなかったら保存しない
            if (!(isChangedMemo || isChangedPrintState || isChangedPaidState))
            {
                // When nothing differs, there is no database access and no change message is sent.
                return;
            }

            // 変更したテーブルの ID
            List<Guid> changedTableIds = null;

            try
            {
                // T_Form
                Logger.Info("詳細保存");
                // IDに対応する帳票データを読み出す
                IDaoManager manager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                // The form is read again from the database rather than reusing the object loaded
                // for display, so only the edited fields change on the current row.
                IFormDao dao = manager.GetDao<IFormDao>();
                // First throws InvalidOperationException when no row has CurrentFormId. That
                // exception reaches the general catch below, not the DataAccessException one.
                FormBase form = dao.GetQuery()
                    .Where(f => f.ID == CurrentFormId)
                    .Take(1)
                    .AsEnumerable()
                    .First();

                // FormData へ格納
                // 値が変更されていたらユーザーが編集したメモをセットします

                if (isChangedMemo)
                {
                    // Only changed fields are written. A field left unedited keeps whatever the
                    // re-read row holds.
                    form.Memo = Memo;
                }

                // 印刷チェックの印刷状態を DB に保存
                if (isChangedPrintState)
                {
                    // PRINTED maps to true, and every other print state maps to false.
                    form.Printed = ListPrintState == PrintState.PRINTED;
                }

                // 入金チェックの結果を DB に保存
                if (isChangedPaidState && form is FormBillingBase)
                {
                    // Unset writes null, Paid writes true and NotPaid writes false, the reverse of
                    // the mapping used when loading. Forms that are not billing forms ignore a
                    // paid change.
                    if (ListPaidState == PaidState.Unset)
                    {
                        (form as FormBillingBase).Paid = null;
                    }
                    else
                    {
                        (form as FormBillingBase).Paid = ListPaidState == PaidState.Paid;
                    }
                }

                // The edited values are saved only through this Update call. When it fails, the
                // edit values go back to their backups.
                dao.Update(form);
                // 変更したテーブルを登録する
                changedTableIds = new List<Guid>();
                // The ID list is created only after Update returns, so a failed update leaves it
                // null and no change message is sent.
                changedTableIds.Add(form.ID);
            }
            catch (DataAccessException)
            {
                // キャンセルした時と同じ処理（各種値を保存前に戻す）
                RestoreEditableItems();
                // For DataAccessException the values are restored without a dialog or a log entry
                // in this method.
                return;
            }
            catch (Exception exc)
            {
                var ds = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // Any other failure shows a dialog through the dialog service before the error is
                // logged and the values are restored.
                ds.ShowG903("帳票", "");

                // The exception itself is passed to the logger, so its details go into the log
                // with the message.
                Logger.Error(exc, "ファイルが書き込めませんでした。");

                // キャンセルした時と同じ処理（各種値を保存前に戻す）
                RestoreEditableItems();
                // Returning here skips the change message, because the row was not updated.
                return;
            }

            // テーブルが変更されていたら大元の部分（MainWindowBaseViewModel）に
            // 帳票が変更されたことを伝える
            // NULL ではない時に通る
            if (changedTableIds != null)
            {
                // Sent only after a successful update, so the main window reloads the changed
                // form.
                Mediator.Instance.NotifyColleagues<object>("ChangeFormMessge", null);
            }
        }
    }
}
