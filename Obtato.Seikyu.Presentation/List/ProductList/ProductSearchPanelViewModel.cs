/*
 * Holds the filter criteria of a product search panel and turns them into a LINQ filter over
 * ProductViewModel rows. Each criterion property stores its value and calls NotifyPropertyChanged
 * only when the value really changes. A handler attached in the constructor sets _notifyExecuted
 * on every PropertyChanged event, and ClearSearchCondition uses that flag to decide whether to
 * raise CriteriaChanged once after resetting everything. RaiseCriteriaChanged does nothing while
 * _suppressIssueCriteriaChangedEvent is set, which ClearSearchCondition and
 * RefreshTaxTypeSearchList do during bulk updates. BuildSearchQuery adds one Where clause per
 * active criterion and uses static helper predicates for string, number and date ranges.
 * RefreshTaxTypeSearchList rebuilds the tax-type choices from the loaded products on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls.SearchPanel;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
	/// <summary>
	/// 商品絞込パネルのビューモデル
	/// </summary>
	public class ProductSearchPanelViewModel : ViewModelBaseEX
	{
		//// 絞込条件変更通知用フラグ
		private bool _notifyExecuted;

		//// 絞込条件チェック用フラグ
		private bool _suppressIssueCriteriaChangedEvent;

		#region プロパティ IsEnableClear（ クリアボタン配置）
		/// <summary>
		/// Starts as true, so the clear command is enabled from construction on.
		/// </summary>
		private bool _isEnableClear = true;
		/// <summary>
		/// Built once per property in a static field and shared by every instance, so raising a
		/// change does not build new event args each time.
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs _isEnableClearChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.IsEnableClear);
		/// <summary>
		/// クリアボタン配置を取得、設定します
		/// </summary>
		public bool IsEnableClear
		{
			get { return _isEnableClear; }
			// Has no equality check, so every assignment raises CanExecuteChanged on the clear
			// command and a property change, even when the value is unchanged.
			set
			{
				_isEnableClear = value;
				((SimpleCommand<object, object>)this.ClearSearchConditionCommand).RaiseCanExecuteChanged();
				NotifyPropertyChanged(_isEnableClearChangedEventArgs);
			}
		}
		#endregion


		#region プロパティ ClearButtonFocus（クリアボタンフォーカス切り替え用 初期起動フォーカス制御用）
		/// <summary>
		/// クリアボタンフォーカス切り替え用フラグ
		/// </summary>
		private bool _clearButtonFocus;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _clearButtonFocusChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.ClearButtonFocus);
		/// <summary>
		/// クリアボタンフォーカス切り替え用フラグを取得、設定します
		/// </summary>
		public bool ClearButtonFocus
		{
			get { return _clearButtonFocus; }
			// Acts as a one-shot trigger: setting true stores true, notifies, then drops back to
			// false. Handlers running during the notification read true, and any later read sees
			// false. Because the field is false again, the next assignment of true notifies again,
			// and assigning false never notifies.
			set
			{
				if (_clearButtonFocus != value)
				{
					_clearButtonFocus = value;
					NotifyPropertyChanged(_clearButtonFocusChangedEventArgs);
					//フォーカスをクリアボタンへ移動を完了させたので戻す
					_clearButtonFocus = false;
				}
			}
		}
		#endregion



		#region プロパティ CriteriaStringProductCode（商品コード絞込条件）
		private string _criteriaStringProductCode = string.Empty;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaStringProductCodeChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaStringProductCode);
		
		/// <summary>
		/// 商品コード検索条件を取得、設定します
		/// </summary>
		public string CriteriaStringProductCode
		{
			get { return _criteriaStringProductCode; }
			set
			{
				// String comparison by value; assigning the same text twice raises no change and
				// does not set _notifyExecuted.
				if (_criteriaStringProductCode != value)
				{
					_criteriaStringProductCode = value;
					NotifyPropertyChanged(_criteriaStringProductCodeChangedEventArgs);
				}
			}
		}
		#endregion




		#region プロパティ CriteriaStringProductName（商品名絞込条件）
		private string _criteriaStringProductName = string.Empty;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaStringProductNameChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaStringProductName);

		/// <summary>
		/// 商品名検索条件を取得、設定します
		/// </summary>
		public string CriteriaStringProductName
		{
			get { return _criteriaStringProductName; }
			set
			{
				if (_criteriaStringProductName != value)
				{
					_criteriaStringProductName = value;
					NotifyPropertyChanged(_criteriaStringProductNameChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaStringProductNameKana（商品名（カナ）絞込条件）
		private string _criteriaStringProductNameKana = string.Empty;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaStringProductNameKanaChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaStringProductNameKana);

		/// <summary>
		/// 商品名（カナ）検索条件を取得、設定します
		/// </summary>
		public string CriteriaStringProductNameKana
		{
			get { return _criteriaStringProductNameKana; }
			set
			{
				if (_criteriaStringProductNameKana != value)
				{
					_criteriaStringProductNameKana = value;
					NotifyPropertyChanged(_criteriaStringProductNameKanaChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaStringProductUnit（単位絞込条件）
		private string _criteriaStringProductUnit = string.Empty;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaStringProductUnitChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaStringProductUnit);

		/// <summary>
		/// 単位検索条件を取得、設定します
		/// </summary>
		public string CriteriaStringProductUnit
		{
			get { return _criteriaStringProductUnit; }
			set
			{
				if (_criteriaStringProductUnit != value)
				{
					_criteriaStringProductUnit = value;
					NotifyPropertyChanged(_criteriaStringProductUnitChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaRatingSearchType（評価検索条件）
		private SearchRatingPanelType _criteriaRatingSearchType;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaRatingSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaRatingSearchType);

		/// <summary>
		/// 評価検索条件を取得、設定します
		/// </summary>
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
		#endregion

		#region プロパティ CriteriaRatingFrom（評価指定開始 検索条件）
		/// <summary>
		/// Default lower bound of the rating range; ClearSearchCondition resets it to the same
		/// value of 1.
		/// </summary>
		private int _criteriaRatingFromPoint = 1;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaRatingFromPointChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaRatingFromPoint);
		/// <summary>
		/// 評価指定開始検索条件を取得、設定します
		/// </summary>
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
		#endregion

		#region プロパティ CriteriaRatingTo（評価指定終了 検索条件）
		/// <summary>
		/// Default upper bound of the rating range; ClearSearchCondition resets it to the same
		/// value of 5, so the default range is 1 through 5.
		/// </summary>
		private int _criteriaRatingToPoint = 5;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaRatingToPointChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaRatingToPoint);
		/// <summary>
		/// 評価指定終了検索条件を取得、設定します
		/// </summary>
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

		#region プロパティ CriteriaStringProductMemo（備考絞込み用）
		//// 備考絞込み用　入力値
		private string _criteriaStringProductMemo = string.Empty;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaStringProductMemoChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaStringProductMemo);
		/// <summary>
		/// 商品メモ検索条件を取得、設定します
		/// </summary>
		public string CriteriaStringProductMemo
		{
			get { return _criteriaStringProductMemo; }
			set
			{
				if (_criteriaStringProductMemo != value)
				{
					_criteriaStringProductMemo = value;
					NotifyPropertyChanged(_criteriaStringProductMemoChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateUpdatedSearchType（更新日検索条件）
		private SearchDatePanelType _criteriaDateUpdatedSearchType;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateUpdatedSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateUpdatedSearchType);

		/// <summary>
		/// 更新日検索条件を取得、設定します
		/// </summary>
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
		#endregion

		#region プロパティ CriteriaDateUpdatedRangeFromDate（更新日指定開始年月日 検索条件）
		private DateTime? _criteriaDateUpdatedRangeFromDate = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateUpdatedRangeFromDateChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateUpdatedRangeFromDate);
		/// <summary>
		/// 更新日指定開始年月日検索条件を取得、設定します
		/// </summary>
		public DateTime? CriteriaDateUpdatedRangeFromDate
		{
			get { return _criteriaDateUpdatedRangeFromDate; }
			set
			{
				// Treats null to null as unchanged. Otherwise it reports a change when exactly one
				// side is null, or when both have values that differ. The second test is evaluated
				// only when the field has a value, and by then value also has one.
				if ((_criteriaDateUpdatedRangeFromDate.HasValue != value.HasValue)
					|| (_criteriaDateUpdatedRangeFromDate.HasValue && _criteriaDateUpdatedRangeFromDate.GetValueOrDefault() != value.GetValueOrDefault()))
				{
					_criteriaDateUpdatedRangeFromDate = value;
					NotifyPropertyChanged(_criteriaDateUpdatedRangeFromDateChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateUpdatedRangeToDate（更新日指定終了年月日 検索条件）
		private DateTime? _criteriaDateUpdatedRangeToDate = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateUpdatedRangeToDateChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateUpdatedRangeToDate);
		/// <summary>
		/// 更新日指定終了年月日検索条件を取得、設定します
		/// </summary>
		public DateTime? CriteriaDateUpdatedRangeToDate
		{
			get { return _criteriaDateUpdatedRangeToDate; }
			set
			{
				if ((_criteriaDateUpdatedRangeToDate.HasValue != value.HasValue)
					|| (_criteriaDateUpdatedRangeToDate.HasValue && _criteriaDateUpdatedRangeToDate.GetValueOrDefault() != value.GetValueOrDefault()))
				{
					_criteriaDateUpdatedRangeToDate = value;
					NotifyPropertyChanged(_criteriaDateUpdatedRangeToDateChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateUpdatedRelativeNumber（更新日指定本日／指定日から 検索条件）
		private int? _criteriaDateUpdatedRelativeNumber = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateUpdatedRelativeNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateUpdatedRelativeNumber);
		/// <summary>
		/// 更新日指定本日／指定日から検索条件を取得、設定します
		/// </summary>
		public int? CriteriaDateUpdatedRelativeNumber
		{
			get { return _criteriaDateUpdatedRelativeNumber; }
			set
			{
				// The HasValue test is needed alongside the defaults: null and 0 both default to
				// 0, so changing from null to 0 is caught only by the HasValue mismatch.
				if (_criteriaDateUpdatedRelativeNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| _criteriaDateUpdatedRelativeNumber.HasValue != value.HasValue)
				{
					_criteriaDateUpdatedRelativeNumber = value;
					NotifyPropertyChanged(_criteriaDateUpdatedRelativeNumberChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateUpdatedRelativeUnit（更新日指定本日／指定日から単位 検索条件）
		private SearchDatePanelRelativeUnit _criteriaDateUpdatedRelativeUnit;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateUpdatedRelativeUnitChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateUpdatedRelativeUnit);
		/// <summary>
		/// 更新日指定本日／指定日から単位検索条件を取得、設定します
		/// </summary>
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

		#region プロパティ CriteriaDateCreatedSearchType（登録日検索条件）
		private SearchDatePanelType _criteriaDateCreatedSearchType;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateCreatedSearchTypeChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateCreatedSearchType);

		/// <summary>
		/// 登録日検索条件を取得、設定します
		/// </summary>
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
		#endregion

		#region プロパティ CriteriaDateCreatedRangeFromDate（登録日指定開始年月日 検索条件）
		private DateTime? _criteriaDateCreatedRangeFromDate = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateCreatedRangeFromDateChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateCreatedRangeFromDate);
		/// <summary>
		/// 登録日指定開始年月日検索条件を取得、設定します
		/// </summary>
		public DateTime? CriteriaDateCreatedRangeFromDate
		{
			get { return _criteriaDateCreatedRangeFromDate; }
			set
			{
				if ((_criteriaDateCreatedRangeFromDate.HasValue != value.HasValue)
					|| (_criteriaDateCreatedRangeFromDate.HasValue && _criteriaDateCreatedRangeFromDate.GetValueOrDefault() != value.GetValueOrDefault()))
				{
					_criteriaDateCreatedRangeFromDate = value;
					NotifyPropertyChanged(_criteriaDateCreatedRangeFromDateChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateCreatedRangeToDate（登録日指定終了年月日 検索条件）
		private DateTime? _criteriaDateCreatedRangeToDate = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateCreatedRangeToDateChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateCreatedRangeToDate);
		/// <summary>
		/// 登録日指定終了年月日検索条件を取得、設定します
		/// </summary>
		public DateTime? CriteriaDateCreatedRangeToDate
		{
			get { return _criteriaDateCreatedRangeToDate; }
			set
			{
				if ((_criteriaDateCreatedRangeToDate.HasValue != value.HasValue)
					|| (_criteriaDateCreatedRangeToDate.HasValue && _criteriaDateCreatedRangeToDate.GetValueOrDefault() != value.GetValueOrDefault()))
				{
					_criteriaDateCreatedRangeToDate = value;
					NotifyPropertyChanged(_criteriaDateCreatedRangeToDateChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateCreatedRelativeNumber（登録日指定本日／指定日から 検索条件）
		private int? _criteriaDateCreatedRelativeNumber = null;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateCreatedRelativeNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateCreatedRelativeNumber);
		/// <summary>
		/// 登録日指定本日／指定日から検索条件を取得、設定します
		/// </summary>
		public int? CriteriaDateCreatedRelativeNumber
		{
			get { return _criteriaDateCreatedRelativeNumber; }
			set
			{
				if (_criteriaDateCreatedRelativeNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| _criteriaDateCreatedRelativeNumber.HasValue != value.HasValue)
				{
					_criteriaDateCreatedRelativeNumber = value;
					NotifyPropertyChanged(_criteriaDateCreatedRelativeNumberChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaDateCreatedRelativeUnit（登録日指定本日／指定日から単位 検索条件）
		private SearchDatePanelRelativeUnit _criteriaDateCreatedRelativeUnit;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaDateCreatedRelativeUnitChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaDateCreatedRelativeUnit);
		/// <summary>
		/// 登録日指定本日／指定日から単位検索条件を取得、設定します
		/// </summary>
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



		#region プロパティ TaxTypeSearchList（SearchComboBoxの選択肢一覧）
		/// <summary>
		/// Compared by reference in the setter, so assigning a new list with the same entries still
		/// notifies; RefreshTaxTypeSearchList does its own content check before assigning.
		/// </summary>
		private List<TaxType> _taxTypeSearchList;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _taxTypeSearchListChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.TaxTypeSearchList);
		/// <summary>
		/// TaxTypeEditDialogのSearchComboBoxの選択肢一覧を取得、設定します
		/// </summary>
		public List<TaxType> TaxTypeSearchList
		{
			get { return _taxTypeSearchList; }
			set
			{
				if (_taxTypeSearchList != value)
				{
					_taxTypeSearchList = value;
					NotifyPropertyChanged(_taxTypeSearchListChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaSelectedTaxType（検索条件 選択されている課税区分）
		/// <summary>
		/// Typed as object and compared by tax ID. Any value that is not a TaxType is cast to null
		/// for the comparison. For example, when the field is null, assigning a non-TaxType value
		/// compares null with null, so nothing is stored.
		/// </summary>
		private object _criteriaSelectedTaxType;

		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaSelectedTaxTypeChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaSelectedTaxType);
		/// <summary>
		/// 検索条件の選択されている課税区分を取得、設定します
		/// </summary>
		public object CriteriaSelectedTaxType
		{
			get { return _criteriaSelectedTaxType; }
			set
			{
				// Equality is by ID only, so picking another TaxType instance with the same ID
				// neither stores it nor notifies.
				if (!new TaxTypeComparer().Equals(_criteriaSelectedTaxType as TaxType, value as TaxType))
				{
					_criteriaSelectedTaxType = value;
					NotifyPropertyChanged(_criteriaSelectedTaxTypeChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaEachWithoutTaxFromNumber（絞込条件 単価（税抜）0以上）
		private decimal? _criteriaEachWithoutTaxFromNumber = null;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaEachWithoutTaxFromNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaEachWithoutTaxFromNumber);
		/// <summary>
		/// 絞込条件 単価（税抜）0以上を取得、設定します
		/// </summary>
		public decimal? CriteriaEachWithoutTaxFromNumber
		{
			get { return _criteriaEachWithoutTaxFromNumber; }
			set
			{
				// Same null-aware test as the date setters: e.g. null to 0 is a change through the
				// HasValue mismatch, and 5 to 5 is not.
				if (_criteriaEachWithoutTaxFromNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| !(_criteriaEachWithoutTaxFromNumber.HasValue == value.HasValue))
				{
					_criteriaEachWithoutTaxFromNumber = value;
					NotifyPropertyChanged(_criteriaEachWithoutTaxFromNumberChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaEachWithoutTaxToNumber（絞込条件 単価（税抜）0以上）
		private decimal? _criteriaEachWithoutTaxToNumber = null;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaEachWithoutTaxToNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaEachWithoutTaxToNumber);
		/// <summary>
		/// 絞込条件 単価（税抜）に以下を取得、設定します
		/// </summary>
		public decimal? CriteriaEachWithoutTaxToNumber
		{
			get { return _criteriaEachWithoutTaxToNumber; }
			set
			{
				if (_criteriaEachWithoutTaxToNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| !(_criteriaEachWithoutTaxToNumber.HasValue == value.HasValue))
				{
					_criteriaEachWithoutTaxToNumber = value;
					NotifyPropertyChanged(_criteriaEachWithoutTaxToNumberChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaEachWithTaxFromNumber（絞込条件 単価（税込）0以上）
		private decimal? _criteriaEachWithTaxFromNumber = null;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaEachWithTaxFromNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaEachWithTaxFromNumber);
		/// <summary>
		/// 絞込条件 単価（税込）0以上を取得、設定します
		/// </summary>
		public decimal? CriteriaEachWithTaxFromNumber
		{
			get { return _criteriaEachWithTaxFromNumber; }
			set
			{
				if (_criteriaEachWithTaxFromNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| !(_criteriaEachWithTaxFromNumber.HasValue == value.HasValue))
				{
					_criteriaEachWithTaxFromNumber = value;
					NotifyPropertyChanged(_criteriaEachWithTaxFromNumberChangedEventArgs);
				}
			}
		}
		#endregion

		#region プロパティ CriteriaEachWithTaxToNumber（絞込条件 単価（税込）0以上）
		private decimal? _criteriaEachWithTaxToNumber = null;
		private static readonly System.ComponentModel.PropertyChangedEventArgs _criteriaEachWithTaxToNumberChangedEventArgs = ObservableHelper.CreateArgs<ProductSearchPanelViewModel>(x => x.CriteriaEachWithTaxToNumber);
		/// <summary>
		/// 絞込条件 単価（税込）に以下を取得、設定します
		/// </summary>
		public decimal? CriteriaEachWithTaxToNumber
		{
			get { return _criteriaEachWithTaxToNumber; }
			set
			{
				if (_criteriaEachWithTaxToNumber.GetValueOrDefault() != value.GetValueOrDefault()
					|| !(_criteriaEachWithTaxToNumber.HasValue == value.HasValue))
				{
					_criteriaEachWithTaxToNumber = value;
					NotifyPropertyChanged(_criteriaEachWithTaxToNumberChangedEventArgs);
				}
			}
		}
		#endregion



		#region プロパティ ClearSearchConditionCommand（SearhConditionのクリアアクション）
		/// <summary>
		/// SearhConditionのクリアアクションを取得します
		/// </summary>
		public ICommand ClearSearchConditionCommand { get; private set; }
		#endregion


		/// <summary>
		/// 商品絞込パネルのビューモデルを初期化します
		/// </summary>
		public ProductSearchPanelViewModel()
		{
			// The first delegate returns IsEnableClear, and the second runs ClearSearchCondition;
			// IsEnableClear's setter raises CanExecuteChanged so the view can refresh the button
			// state.
			this.ClearSearchConditionCommand = new SimpleCommand<object, object>(x => IsEnableClear, ClearSearchCondition);

			//// 絞込条件チェック 変更イベント
			this.PropertyChanged += (x, y) =>
			{
				// Records that some property changed since the flag was last reset. It fires for
				// every property, including IsEnableClear and TaxTypeSearchList, not only the
				// criteria.
				this._notifyExecuted = true;
			};
		}

		#region イベント CriteriaChanged
		/// <summary>
		/// 検索条件が変更された場合に発生するイベント
		/// </summary>
		public event EventHandler<EventArgs> CriteriaChanged;

		/// <summary>
		/// 検索条件が変更されたことを外部へ通知します。
		/// </summary>
		public void RaiseCriteriaChanged()
		{
			// Skipped when no handler is attached or while a bulk update holds the suppression
			// flag. A call made during suppression is dropped, not queued.
			if (this.CriteriaChanged != null && !this._suppressIssueCriteriaChangedEvent)
			{
				this.CriteriaChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// 指定した製品サマリクエリに対し、アクティブな検索条件を適用した、新たな SearchResult クエリを作成します
		/// </summary>
		/// <param name="query">検索条件の適用前の製品サマリを表す IQueryable オブジェクト</param>
		/// <returns>検索条件の適用後の製品サマリを表す IQueryable オブジェクト</returns>
		public IQueryable<ProductViewModel> BuildSearchQuery(IQueryable<ProductViewModel> query)
		{
			//商品コード
			if (!string.IsNullOrEmpty(CriteriaStringProductCode))
			{
				// The lambda reads the property through this when the query is enumerated, not
				// when it is built, so criteria changed after BuildSearchQuery returns affect
				// later enumerations. The if test itself runs only once, at build time.
				query = query.Where(m => InRangeString(m.ProductCode, CriteriaStringProductCode));
			}

			//商品名
			if (!string.IsNullOrEmpty(CriteriaStringProductName))
			{
				query = query.Where(m => InRangeString(m.ProductName, CriteriaStringProductName));
			}

			//商品名カナ
			if (!string.IsNullOrEmpty(CriteriaStringProductNameKana))
			{
				query = query.Where(m => InRangeString(m.ProductKana, CriteriaStringProductNameKana));
			}

			//商品単位
			if (!string.IsNullOrEmpty(CriteriaStringProductUnit))
			{
				query = query.Where(m => InRangeString(m.Unit, CriteriaStringProductUnit));
			}

			//単価（税抜）
			if (this.CriteriaEachWithoutTaxFromNumber != null || this.CriteriaEachWithoutTaxToNumber != null)
			{
				// Runs when at least one bound is set; a missing bound is open-ended. Rows whose
				// price is null are excluded once this filter is active (see InRangeNumber).
				query = query.Where(m => InRangeNumber(m.EachWithoutTax, CriteriaEachWithoutTaxFromNumber, CriteriaEachWithoutTaxToNumber));
			}

			//単価（税込）
			if (this.CriteriaEachWithTaxFromNumber != null || this.CriteriaEachWithTaxToNumber != null)
			{
				query = query.Where(m => InRangeNumber(m.EachWithTax, CriteriaEachWithTaxFromNumber, CriteriaEachWithTaxToNumber));
			}

			//課税区分
			var taxTypeObject = this.CriteriaSelectedTaxType as TaxType;
			// The Guid.Empty entry is the blank first choice inserted by RefreshTaxTypeSearchList
			// and means no tax filter. Rows without a TaxClassListItem are excluded whenever a
			// real tax type is selected.
			if (taxTypeObject != null && taxTypeObject.ID != Guid.Empty)
			{
				query = query.Where(m => m.TaxClassListItem != null && m.TaxClassListItem.TaxTypeId == taxTypeObject.ID);
			}

			//評価
			if (this.CriteriaRatingSearchType != SearchRatingPanelType.All)
			{
				// Both bounds are inclusive. With the defaults 1 and 5, a rating value of 1 or 5
				// is kept, while 0 or 6 is dropped.
				query = query.Where(m => m.ProductRating.Value >= this.CriteriaRatingFromPoint && m.ProductRating.Value <= this.CriteriaRatingToPoint);
			}

			//備考
			if (!string.IsNullOrEmpty(CriteriaStringProductMemo))
			{
				query = query.Where(m => InRangeString(m.Memo, CriteriaStringProductMemo));
			}

			//更新日
			if (this.CriteriaDateUpdatedSearchType != SearchDatePanelType.All)
			{
				// Only Range and Relative add a filter; any other search type besides All leaves
				// the query unfiltered by update date.
				if (this.CriteriaDateUpdatedSearchType == SearchDatePanelType.Range)
				{
					query = query.Where(m => InRangeDate(m.Model.DateUpdated, this.CriteriaDateUpdatedRangeFromDate, this.CriteriaDateUpdatedRangeToDate));
				}
				else if (this.CriteriaDateUpdatedSearchType == SearchDatePanelType.Relative)
				{
					// A null relative number makes InRangeDateRelative return true for every row,
					// so choosing Relative without entering a number filters nothing.
					query = query.Where(m => InRangeDateRelative(m.Model.DateUpdated, this.CriteriaDateUpdatedRelativeNumber, this.CriteriaDateUpdatedRelativeUnit));
				}
			}

			//登録日
			if (this.CriteriaDateCreatedSearchType != SearchDatePanelType.All)
			{
				if (this.CriteriaDateCreatedSearchType == SearchDatePanelType.Range)
				{
					query = query.Where(m => InRangeDate(m.Model.DateCreated, this.CriteriaDateCreatedRangeFromDate, this.CriteriaDateCreatedRangeToDate));
				}
				else if (this.CriteriaDateCreatedSearchType == SearchDatePanelType.Relative)
				{
					query = query.Where(m => InRangeDateRelative(m.Model.DateCreated, this.CriteriaDateCreatedRelativeNumber, this.CriteriaDateCreatedRelativeUnit));
				}
			}

			// Returns the composed query, or the query passed in unchanged when no criterion is
			// active.
			return query;
		}

		/// <summary>
		/// 課税区分検索リストを更新します
		/// </summary>
		/// <param name="products">商品一覧</param>
		public void RefreshTaxTypeSearchList(IEnumerable<ProductViewModel> products)
		{
			// The product enumeration and all property assignments happen inside this delegate, so
			// they run on the UI thread even when the caller is on another thread.
			this.EnsureInvokeInUIThread(() =>
			{
				// Suppresses CriteriaChanged while the list and selection are replaced. These
				// assignments still raise PropertyChanged, which sets _notifyExecuted.
				_suppressIssueCriteriaChangedEvent = true;
				try
				{
					// Takes one TaxType per product that has a tax item, sorted by OrderNo.
					// Products with no tax item contribute nothing to the list.
					var tmp = from p in products
							  where p.TaxClassListItem != null
							  orderby p.TaxClassListItem.OrderNo
							  select new TaxType { OrderNo = p.TaxClassListItem.OrderNo, Name = p.TaxClassListItem.TaxTypeName, ID = p.TaxClassListItem.TaxTypeId };

					// Removes duplicates by ID. For example, products taxed A (order 2), B (order
					// 1), A give B, A after sorting; with the blank entry added below, the list
					// becomes blank, B, A.
					var newTaxTypeSearchList = tmp.Distinct(new TaxTypeComparer()).ToList();
					// The blank entry with Guid.Empty and OrderNo -1 is always at index 0.
					// BuildSearchQuery treats it as no filter, and ClearSearchCondition selects it
					// as the first entry.
					newTaxTypeSearchList.Insert(0, new TaxType { ID = Guid.Empty, Name = string.Empty, OrderNo = -1 });

					// The first load sets the list and selects the blank entry.
					if (this.TaxTypeSearchList == null)
					{
						this.TaxTypeSearchList = newTaxTypeSearchList.ToList();
						this.CriteriaSelectedTaxType = this.TaxTypeSearchList.First();
					}
					else if (!this.TaxTypeSearchList.SequenceEqual(newTaxTypeSearchList, new TaxTypeComparer()))
					{
						// Remembers the current choice by ID before the list is replaced. A null
						// choice falls back to the old list's first entry.
						var selected = this.CriteriaSelectedTaxType as TaxType ?? this.TaxTypeSearchList.First();
						this.TaxTypeSearchList = newTaxTypeSearchList.ToList();
						// Keeps the same tax type selected when its ID is still present. Otherwise
						// it falls back to the blank entry, and the setter notifies only if the
						// resulting ID differs.
						this.CriteriaSelectedTaxType = this.TaxTypeSearchList
							.Find(x => x.ID == selected.ID)
							?? this.TaxTypeSearchList.First();
					}
				}
				finally
				{
					// Released in finally so an exception while building the list cannot leave
					// CriteriaChanged suppressed for good.
					_suppressIssueCriteriaChangedEvent = false;
				}
			});
		}


		//======================================================
		/// <summary>
		/// メインUIスレッドから処理を実行しているかを確認します。
		/// 異なるスレッドから実行されている場合、Dispatcher経由でメインUIスレッドから処理を実行します。
		/// </summary>
		/// <param name="action">実行する処理</param>
		private void EnsureInvokeInUIThread(System.Action action)
		{
			// When there is no WPF Application or dispatcher, the action runs directly on the
			// calling thread; otherwise the dispatcher's InvokeIfRequired decides how to run it.
			if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
			{
				System.Windows.Application.Current.Dispatcher.InvokeIfRequired(action);
			}
			else
			{
				action.Invoke();
			}
		}

		/// <summary>
		/// 検索条件をクリアします。
		/// </summary>
		/// <param name="parameter">実行パラメータ</param>
		private void ClearSearchCondition(object parameter)
		{
			// Prevents per-property CriteriaChanged events so that resetting many fields produces
			// at most one notification, raised at the end.
			this._suppressIssueCriteriaChangedEvent = true;

			//// 初期化中は絞込条件チェック用フラグをfalseとする。
			this._notifyExecuted = false;

			try
			{
				// Each setter notifies only on a real change, so _notifyExecuted becomes true only
				// if at least one property actually differed from its reset value.
				this.CriteriaStringProductCode = string.Empty;
				this.CriteriaStringProductName = string.Empty;
				this.CriteriaStringProductNameKana = string.Empty;
				this.CriteriaStringProductUnit = string.Empty;
				this.CriteriaEachWithoutTaxFromNumber = null;
				this.CriteriaEachWithoutTaxToNumber = null;
				this.CriteriaEachWithTaxFromNumber = null;
				this.CriteriaEachWithTaxToNumber = null;
				// Selects the first entry of the tax list, which after RefreshTaxTypeSearchList is
				// the blank no-filter entry.
				this.CriteriaSelectedTaxType = this.TaxTypeSearchList.AsEnumerable().FirstOrDefault();
				this.CriteriaRatingSearchType = SearchRatingPanelType.All;
				this.CriteriaRatingFromPoint = 1;
				this.CriteriaRatingToPoint = 5;
				this.CriteriaStringProductMemo = string.Empty;
				this.CriteriaDateUpdatedSearchType = SearchDatePanelType.All;
				this.CriteriaDateUpdatedRangeFromDate = null;
				this.CriteriaDateUpdatedRangeToDate = null;
				this.CriteriaDateUpdatedRelativeNumber = null;
				// The relative unit is reset to Day, not to the field's initial enum default.
				this.CriteriaDateUpdatedRelativeUnit = SearchDatePanelRelativeUnit.Day;
				this.CriteriaDateCreatedSearchType = SearchDatePanelType.All;
				this.CriteriaDateCreatedRangeFromDate = null;
				this.CriteriaDateCreatedRangeToDate = null;
				this.CriteriaDateCreatedRelativeNumber = null;
				this.CriteriaDateCreatedRelativeUnit = SearchDatePanelRelativeUnit.Day;
			}
			finally
			{
				//// 絞込条件チェック用フラグをfalseとする。
				this._suppressIssueCriteriaChangedEvent = false;
			}

			// Raised after the suppression flag is cleared, since RaiseCriteriaChanged would
			// otherwise drop it. For example, if only a product code was set, clearing changes one
			// property and raises a single event; if everything was already at its reset value, no
			// event is raised.
			if (this._notifyExecuted)
			{
				//// 外部へ変更通知
				this.RaiseCriteriaChanged();
			}
		}

		/// <summary>
		/// ターゲットの文字列とクライテリアを比較し、ターゲットの文字列に対し、クライテリアが条件を満たすかを判定します。
		/// </summary>
		/// <param name="target">ターゲットの文字列</param>
		/// <param name="criteria">クライテリアの文字列</param>
		/// <returns>判定結果</returns>
		private static bool InRangeString(string target, string criteria)
		{
			// A null field on the row is matched as an empty string; the matching rule itself
			// belongs to ProductHelper.IsMatchString.
			return ProductHelper.IsMatchString(target ?? string.Empty, criteria);
		}

		/// <summary>
		/// ターゲットの日付とクライテリアを比較し、ターゲットの日付に対し、クライテリアが条件を満たすかを判定します。
		/// </summary>
		/// <param name="target">ターゲットの日付</param>
		/// <param name="from">クライテリアの日付（From以上）</param>
		/// <param name="to">クライテリアの日付（To以下）</param>
		/// <returns>判定結果</returns>
		private static bool InRangeDate(DateTime target, DateTime? from, DateTime? to)
		{
			// Only the target loses its time of day; from and to are compared as given. A record
			// stamped in the afternoon of the To day therefore still passes when To is that day at
			// midnight.
			target = target.Date;
			// Both bounds are inclusive, and a null bound is open-ended, so with both null every
			// date passes.
			return (from == null || target >= from)
				&& (to == null || to >= target);
		}

		/// <summary>
		/// ターゲットの日付とクライテリアを比較し、ターゲットの日付に対し、クライテリアが条件を満たすかを判定します。
		/// </summary>
		/// <param name="target">ターゲットの日付</param>
		/// <param name="number">クライテリアの数</param>
		/// <param name="unit">クライテリアの単位</param>
		/// <returns>判定結果</returns>
		private static bool InRangeDateRelative(DateTime target, int? number, SearchDatePanelRelativeUnit unit)
		{
			// No number entered means no restriction.
			if (!number.HasValue)
			{
				return true;
			}

			// The time of day is dropped so that a whole calendar day is compared.
			target = target.Date;

			try
			{
				if (unit == SearchDatePanelRelativeUnit.Day)
				{
					// The window runs from n units before today's midnight up to, but not
					// including, tomorrow's midnight. With n = 3 and Day, it covers today and the
					// three days before it, four calendar days in all. A negative n puts the lower
					// bound after today, so no date matches.
					return DateTime.Today.AddDays(-number.Value) <= target && DateTime.Today.AddDays(1) > target;
				}
				else if (unit == SearchDatePanelRelativeUnit.Month)
				{
					// AddMonths counts calendar months back from today; the upper bound is still
					// the end of today, so the window includes all of today.
					return DateTime.Today.AddMonths(-number.Value) <= target && DateTime.Today.AddDays(1) > target;
				}
				else if (unit == SearchDatePanelRelativeUnit.Year)
				{
					return DateTime.Today.AddYears(-number.Value) <= target && DateTime.Today.AddDays(1) > target;
				}
				else
				{
					// An unknown unit throws NotSupportedException; it is not caught below, so it
					// propagates out of the query enumeration.
					throw new NotSupportedException();
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				// AddDays, AddMonths or AddYears throws when the result falls outside DateTime's
				// range, for example when n is tens of thousands of years. Such rows are then
				// treated as not matching rather than ending the query with an error.
				return false;
			}
		}

		/// <summary>
		/// ターゲットの数値とクライテリアを比較し、ターゲットの数値に対し、クライテリアが条件を満たすかを判定します。
		/// </summary>
		/// <param name="target">ターゲットの数値</param>
		/// <param name="from">クライテリアの数値（From以上）</param>
		/// <param name="to">クライテリアの数値（To以下）</param>
		/// <returns>判定結果</returns>
		private static bool InRangeNumber(decimal? target, decimal? from, decimal? to)
		{
			//参照先が空は対象外
			if (!target.HasValue)
			{
				// Only reached when BuildSearchQuery applies a number filter, so a row with no
				// price never survives a price filter.
				return false;
			}

			// Inclusive bounds: with from 100 and to null, 100 is kept and 99.99 is dropped.
			if (from.HasValue && target.Value < from.Value)
			{
				return false;
			}
			if (to.HasValue && target.Value > to.Value)
			{
				return false;
			}
			return true;
		}
		//======================================================


		/// <summary>
		/// 課税区分に使用する同値判定クラス
		/// </summary>
		private class TaxTypeComparer : IEqualityComparer<TaxType>
		{
			public bool Equals(TaxType x, TaxType y)
			{
				// Lifting the IDs into Guid? makes the comparison null-safe. Two null entries are
				// equal, while a null entry and any TaxType, even one with Guid.Empty, are not.
				var xNullable = x != null ? (Guid?)x.ID : null;
				var yNullable = y != null ? (Guid?)y.ID : null;
				return object.Equals(xNullable, yNullable);
			}
			public int GetHashCode(TaxType obj)
			{
				// Hashes the ID to match Equals. It dereferences obj, so it relies on callers
				// passing non-null items; Distinct here only receives entries built with new.
				return obj.ID.GetHashCode();
			}
		}
	}
}
