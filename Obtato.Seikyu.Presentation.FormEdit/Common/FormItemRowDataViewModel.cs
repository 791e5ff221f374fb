/*
 * Holds one editable row of a form's item table: code, name, unit, unit price (Each), quantity,
 * amount (Price), note, tax rate type and row kind, kept consistent with each other and with the
 * parent FormViewModel. Setters store empty strings as null and pass changes through virtual
 * On...Changed and On...Changing hooks. Those hooks recompute the amount, turn an Unspecified row
 * into a Product row with a default tax rate, and ask the parent to recompute totals. IsLoading is
 * shared state: while it is true the hooks return early, so bulk loads, resets and nested
 * assignments do not start recalculations, dialogs or data resets again. A row is filled from a
 * FormItemBase through Model, written back by SaveFormItemModel, and filled from a picked product
 * through SetProduct.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using Obtato.Seikyu.BizLogic.DI;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.BizLogic.Undo;


namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// TaxBaseDateTime and OfficialTaxRateType check for the FormDetailedItemRowDataViewModel
    /// subclass by type, and most hooks are virtual so subclasses can change how a row reacts.
    /// </summary>
    public class FormItemRowDataViewModel : FormChildViewModel, ICloneable
    {
        #region 静的フィールド

        /// <summary>
        /// Upper bound for a unit price taken from a picked product; OnProductInputSupportedChanged
        /// leaves Each empty when the computed price is above it.
        /// </summary>
        private static readonly decimal ProductMaxUnitPrice = new decimal( 99999999.9999 );
        /// <summary>
        /// Used by ConvertTaxRateToTaxTypeString: a fixed marker for the exemption rate, plus
        /// formats that receive the padded rate, e.g. a reduced 8 percent rate gives "軽 8.0%".
        /// </summary>
        private static readonly string TaxTypeString_Hikazei = "非";
        private static readonly string TaxTypeStringFormat_Kazei = "課{0}%";
        private static readonly string TaxTypeStringFormat_Keigen = "軽{0}%";

        #endregion

        #region フィールド

        /// <summary>
        /// Autocomplete candidate models for the code and name columns, created by
        /// SetAutoCompletePanelList from the constructor.
        /// </summary>
        ProductCandidateViewModel _productCodeCandidate;
        ProductCandidateViewModel _productNameCandidate;

        private bool _isCandidate;
        private static PropertyChangedEventArgs _isCandidateChangeArgs =
           ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.IsCandidate);

        /// <summary>
        /// Suppression flag read by the change hooks: while it is true, OnEachChanging,
        /// OnQuantityChanging, OnPriceChanging, OnItemTypeChanging, OnTaxRateChanging and
        /// UpdateItemType return without recalculating. Code that sets several properties in a row
        /// therefore wraps them in IsLoading = true and IsLoading = false.
        /// </summary>
        private bool _isLoading;
        private static PropertyChangedEventArgs _isLoadingChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.IsLoading);

        /// <summary>
        /// Persisted item that this row mirrors; assigning it through Model loads it, and
        /// SaveFormItemModel writes the row back into it.
        /// </summary>
        protected FormItemBase _model;
        private static PropertyChangedEventArgs _modelChangeArgs =
                    ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Model);



        private string _productCode;
        private static PropertyChangedEventArgs _productCodeChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.ProductCode);
        private string _productName;
        private static PropertyChangedEventArgs _productNameChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.ProductName);
        private string _unit;
        private static PropertyChangedEventArgs _unitChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Unit);
        private decimal? _each;
        private static PropertyChangedEventArgs _eachChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Each);
        private decimal? _quantity;
        private static PropertyChangedEventArgs _quantityChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Quantity);
        private decimal? _price;
        private static PropertyChangedEventArgs _priceChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Price);
        private string _note;
        private static PropertyChangedEventArgs _noteChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Note);
        private Guid? _taxRateTypeID;
        private static PropertyChangedEventArgs _taxRateTypeIdChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.TaxRateTypeID);
        private ItemType _itemType;
        private static PropertyChangedEventArgs _itemTypeChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.ItemType);
        private string _taxTypeString;
        private static PropertyChangedEventArgs _taxTypeStringChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.TaxTypeString);

        private int _dataIndex;
        private static PropertyChangedEventArgs _dataIndexChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.DataIndex);
        private bool _isCopying;
        private static PropertyChangedEventArgs _isCopyingChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.IsCopying);
        private bool _isCutting;
        private static PropertyChangedEventArgs _isCuttingChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.IsCutting);
        private int _rowIndex;
        private static PropertyChangedEventArgs _rowIndexChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.RowIndex);
        private Product _productInputSupported;
        private static PropertyChangedEventArgs _productInputSupportedChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.ProductInputSupported);

        /// <summary>
        /// Set when the row's tax rate type differs from _officialTaxRateType.
        /// </summary>
        private bool _isTaxWarning;
        private static PropertyChangedEventArgs _isTaxWarningChangeArgs =
            ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.IsTaxWarning);
        /// <summary>
        /// Default tax rate type that matches the row's rate, filled by ChangeReductionType or the
        /// OfficialTaxRateType setter, and compared with _taxRateTypeID to decide IsTaxWarning.
        /// </summary>
        private Guid? _officialTaxRateType;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Resolves its dependencies from the shared container, so the container must be configured
        /// before any row, including a clone, is created.
        /// </summary>
        public FormItemRowDataViewModel()
        {
            var daoMgr = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            this.SetAutoCompletePanelList(daoMgr);

            this.TaxRateTypeUtility = UnitySingleton.Instance.Container.Resolve<BizLogic.Data.DataSourceUtlities.ITaxRateTypeUtility>();
        }

        #endregion

        #region 公開プロパティ

        public bool IsCandidate
        {
            get
            {
                return _isCandidate;
            }
            set
            {
                if ( _isCandidate != value )
                {
                    _isCandidate = value;
                    NotifyPropertyChanged( _isCandidateChangeArgs );
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if ( _isLoading != value )
                {
                    _isLoading = value;
                    NotifyPropertyChanged( _isLoadingChangeArgs );
                }
            }
        }

        /// <summary>
        /// Tax rate types the row can choose from. ReloadTaxRateTypeList rebuilds it when the
        /// default type is missing, and Clone copies its entries by reference.
        /// </summary>
        private readonly ObservableCollection<TaxRateWithNameViewModel> _taxRateTypeList =
            new ObservableCollection<TaxRateWithNameViewModel>();
        public ObservableCollection<TaxRateWithNameViewModel> TaxRateTypeList
        {
            get
            {
                return _taxRateTypeList;
            }
        }

        public FormItemBase Model
        {
            get
            {
                return _model;
            }
            // A different model is loaded into the row before the Model notification is raised;
            // assigning the same instance again does nothing.
            set
            {
                if ( _model != value )
                {
                    _model = value;

                    OnModelChanged();

                    NotifyPropertyChanged( _modelChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public string ProductCode
        {
            get
            {
                return _productCode;
            }
            set
            {
                // Empty text is stored as null, so "" and null count as the same value, and
                // clearing with string.Empty, as ResetData does, raises no change when the field
                // is already null.
                value = value == string.Empty ? null : value;
                if ( _productCode != value )
                {
                    _productCode = value;

                    // The hook runs before the notification, so listeners see the row after any
                    // item type update the hook made.
                    this.OnProductCodeChanged();

                    NotifyPropertyChanged( _productCodeChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {

                value = value == string.Empty ? null : value;
                if ( _productName != value )
                {
                    _productName = value;

                    this.OnProductNameChanged();

                    NotifyPropertyChanged( _productNameChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {

                value = value == string.Empty ? null : value;
                if ( _unit != value )
                {
                    _unit = value;

                    this.OnUnitChanged();

                    NotifyPropertyChanged( _unitChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public decimal? Each
        {
            get
            {
                return _each;
            }
            set
            {
                // The hook is asked only on a real change, and a false result keeps the old value,
                // e.g. when quantity × new unit price overflows. An unchanged value skips the hook
                // but is still stored and notified.
                if ( _each != value
                    && !this.OnEachChanging( _each, value ) )
                    return;

                _each = value;

                NotifyPropertyChanged( _eachChangeArgs );
            }
        }


        [Hierarchy( StatusType = TargetType.Status )]
        public decimal? Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // Same rule as Each: a rejected change leaves the old quantity in place.
                if ( _quantity != value
                    && !this.OnQuantityChanging( _quantity, value ) )
                    return;

                _quantity = value;

                NotifyPropertyChanged( _quantityChangeArgs );
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public decimal? Price
        {
            get
            {
                return _price;
            }
            set
            {
                // The hook assigns Price itself under IsLoading, so the inner call stores and
                // notifies first; this outer block then stores the same value and notifies again.
                if ( _price != value
                    && this.OnPriceChanging( _price, value ) )
                {
                    _price = value;

                    NotifyPropertyChanged( _priceChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                value = value == string.Empty ? null : value;
                if ( _note != value )
                {
                    _note = value;

                    this.OnNoteChanged();

                    NotifyPropertyChanged( _noteChangeArgs );
                }

            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public Guid? TaxRateTypeID
        {
            get
            {
                return _taxRateTypeID;
            }
            set
            {
                //商品項目の場合はnullの設定禁止
                if ( !( ItemType == ItemType.Product && ( !value.HasValue || value == Guid.Empty ) ) )
                {
                    // Change test: exactly one side is null, or both have values that differ; e.g.
                    // null → X and X → Y pass, X → X does not.
                    if ( ( _taxRateTypeID != value && _taxRateTypeID.HasValue != value.HasValue )
                        || ( _taxRateTypeID.HasValue && value.HasValue && _taxRateTypeID.Value != value.Value ) )
                    {

                        var oldTaxRateTypeId = _taxRateTypeID;

                        _taxRateTypeID = value;

                        // The label is rebuilt first, so it shows the new rate before the hooks
                        // below run.
                        this.TaxTypeString = ConvertTaxRateToTaxTypeString();

                        // Its result is ignored because the new rate is already stored; the hook
                        // only adjusts Each for tax-included pricing and recomputes totals.
                        this.OnTaxRateChanging( oldTaxRateTypeId, value );

                        // ChangeReductionType runs only when the stored ID differs from the one
                        // held before this assignment.
                        if ( oldTaxRateTypeId != _taxRateTypeID )
                        {
                            this.ChangeReductionType();
                        }

                        // Must come after ChangeReductionType, because CheckIsWarning compares
                        // against the official rate type stored there.
                        this.CheckIsWarning();

                        NotifyPropertyChanged( _taxRateTypeIdChangeArgs );
                    }
                }
            }
        }

        [Hierarchy( StatusType = TargetType.Status )]
        public ItemType ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                // A false hook result, such as the user declining the switch to BillTax, leaves
                // the old type. The hook also writes _itemType itself before this line.
                if ( _itemType != value
                    && this.OnItemTypeChanging( _itemType, value ) )
                {
                    _itemType = value;

                    NotifyPropertyChanged( _itemTypeChangeArgs );
                }
            }
        }
        [Hierarchy( StatusType = TargetType.Status )]
        public string TaxTypeString
        {
            get
            {
                return _taxTypeString;
            }
            set
            {
                value = value == string.Empty ? null : value;
                if ( _taxTypeString != value )
                {
                    _taxTypeString = value;

                    this.OnTaxTypeStringChanged();

                    NotifyPropertyChanged( _taxTypeStringChangeArgs );
                }
            }
        }

        public int DataIndex
        {
            get
            {
                return _dataIndex;
            }
            // Always notifies, even when the index is unchanged.
            set
            {
                _dataIndex = value;
                NotifyPropertyChanged( _dataIndexChangeArgs );
            }
        }
        public bool IsCopying
        {
            get
            {
                return _isCopying;
            }
            set
            {
                if ( _isCopying != value )
                {
                    _isCopying = value;
                    NotifyPropertyChanged( _isCopyingChangeArgs );
                }
            }
        }
        public bool IsCutting
        {
            get
            {
                return _isCutting;
            }
            set
            {
                if ( _isCutting != value )
                {
                    _isCutting = value;
                    NotifyPropertyChanged( _isCuttingChangeArgs );
                }
            }
        }
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
            set
            {
                if ( _rowIndex != value )
                {
                    _rowIndex = value;
                    NotifyPropertyChanged( _rowIndexChangeArgs );
                }
            }
        }
        public Product ProductInputSupported
        {
            get
            {
                return _productInputSupported;
            }
            // The product-fill hook runs on every assignment, even with the same product;
            // SetProduct assigns through here.
            set
            {
                _productInputSupported = value;
                this.OnProductInputSupportedChanged();
                NotifyPropertyChanged( _productInputSupportedChangeArgs );
            }
        }


        /// <summary>
        /// Tax rate lookups used throughout the row; resolved in the constructor and replaceable
        /// through this setter.
        /// </summary>
        public BizLogic.Data.DataSourceUtlities.ITaxRateTypeUtility TaxRateTypeUtility { get; set; }
        /// <summary>
        /// Date used to pick default tax rates. It is the current time when there is no
        /// FormViewModel parent, otherwise the parent's TaxBaseDate, except that a detailed row
        /// uses its own FormDate when it has one.
        /// </summary>
        public DateTime TaxBaseDateTime
        {
            get
            {
                var parentViewModel = this.ParentContent as FormViewModel;
                if ( parentViewModel == null )
                    return DateTime.Now;

                var detailedItemThis = this as FormDetailedItemRowDataViewModel;
                if ( detailedItemThis != null )
                    return detailedItemThis.FormDate ?? parentViewModel.TaxBaseDate;

                return parentViewModel.TaxBaseDate;
            }
        }

        public bool IsTaxWarning
        {
            get
            {
                return this._isTaxWarning;
            }
            set
            {
                if ( this._isTaxWarning == value )
                    return;

                this._isTaxWarning = value;
                NotifyPropertyChanged( _isTaxWarningChangeArgs );
            }
        }
        public Guid? OfficialTaxRateType
        {
            get
            {
                return this._officialTaxRateType;
            }
            set
            {
                // Stores the value first, then recomputes IsTaxWarning only for non-detailed
                // Product rows whose rate is not the exemption rate; in every other case the flag
                // keeps its current value.
                this._officialTaxRateType = value;
                if ( this.ItemType != ItemType.Product )
                    return;

                // 明細行の場合は判定しない
                if ( this is FormDetailedItemRowDataViewModel )
                    return;

                // Equals on a Guid? is compared with the exemption ID here, so a null rate does
                // not count as exempt.
                if ( this.TaxRateTypeID.Equals( this.TaxRateTypeUtility.GetTaxExemptionTaxRateType( false ).ID ) )
                    // 非課税なら無視
                    return;

                // Warns when the IDs differ, including when only one of them is null; e.g. row
                // rate X with official rate Y sets the warning, and X with X clears it.
                this.IsTaxWarning =
                    this._taxRateTypeID != this._officialTaxRateType
                    || ( this._taxRateTypeID.HasValue && this._officialTaxRateType.HasValue
                         && this._taxRateTypeID.Value != this._officialTaxRateType.Value );
            }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// Copies the row's edited values into Model, creating a FormItem when no model was set; a
        /// null tax rate ID is written as Guid.Empty.
        /// </summary>
        public virtual void SaveFormItemModel()
        {
            if ( this.Model == null )
                _model = new FormItem();

            this.Model.ProductCode = this.ProductCode;
            this.Model.ProductName = this.ProductName;
            this.Model.Unit = this.Unit;
            this.Model.Each = this.Each;
            this.Model.Quantity = this.Quantity;
            this.Model.Price = this.Price;
            this.Model.Note = this.Note;
            this.Model.TaxRateTypeID = this.TaxRateTypeID == null ? Guid.Empty : this.TaxRateTypeID.Value;
            this.Model.ItemType = this.ItemType;
        }

        #endregion

        #region 非公開メソッド

        protected virtual void OnModelChanged()
        {
            // Loading under IsLoading keeps each property assignment from starting price
            // recalculation, overflow dialogs or item type resets.
            this.IsLoading = true;
            LoadFormItemModel( this.Model );
            this.IsLoading = false;
        }
        protected virtual void OnProductCodeChanged()
        {
            // IsCandidate is true only while the item type update runs.
            this.IsCandidate = true; ;
            this.UpdateItemType();
            this.IsCandidate = false;
        }
        /// <summary>
        /// For Product rows the default tax rate is looked up from the name. It replaces the
        /// current rate when the lookup reports it as incompatible or when no rate is set yet. This
        /// hook does not check IsLoading, so it also runs during loads and product fills, where a
        /// later TaxRateTypeID assignment overrides its result.
        /// </summary>
        protected virtual void OnProductNameChanged()
        {

            this.UpdateItemType();

            var parent = this.ParentContent as FormViewModel;
            if ( parent == null )
                return;

            try
            {
                if ( this.ItemType == ItemType.Product )
                {
                    bool incompatible;
                    var defaultTaxRateType = this.TaxRateTypeUtility.GetDefaultTaxRateType( this.TaxBaseDateTime, this.ProductName, out incompatible );

                    if ( incompatible || this.TaxRateTypeID == null )
                        this.TaxRateTypeID = defaultTaxRateType.ID;
                }
            }
            catch ( DataAccessException )
            {
                // もろもろのエラーが発生したとき
                // 既定値が取れなかったのならそのまま。
                // 取れたがそれが万が一にも業務的に間違ってるとき
                // BizLogic.TaxRateTypeBizLogicで例外が出るので間違っていると判断できる。
            }
        }
        protected virtual void OnUnitChanged()
        {
            this.UpdateItemType();
        }
        /// <summary>
        /// Checks and applies a unit price change before it is stored. Only Product and Unspecified
        /// rows inside a FormViewModel are affected; for any other row the change is accepted
        /// without recalculation.
        /// </summary>
        protected virtual bool OnEachChanging( decimal? oldValue, decimal? newValue )
        {
            if ( IsLoading )
                return true;

            if ( this.ItemType != ItemType.Product && this.ItemType != ItemType.Unspecified )
                return true;

            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return true;

            // Uses the new unit price with the current quantity; e.g. quantity 20,000 × unit price
            // 60,000 gives 1,200,000,000, which is out of range, so the dialog shows and the edit
            // is rejected.
            if ( !this.CanPriceChange( this.CalculatePrice( this.Quantity, newValue ) ) )
            {
                this.ShowPriceOverflowDialog();

                return false;
            }

            // Nested setters below run with IsLoading set. Price is stored without re-entering
            // this logic, and the switch to Product does not trigger ResetData, which would clear
            // the values being edited.
            IsLoading = true;

            var baseItemType = this.ItemType;
            if ( baseItemType == ItemType.Unspecified )
            {
                this.ItemType = ItemType.Product;
                this.UpdateTaxRateToDefault();
            }

            // Computed from newValue because _each still holds the old unit price until this hook
            // returns.
            this.Price = CalculatePrice( this.Quantity, newValue );

            formParentViewModel.CalculateTotalPrice();

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            if ( baseItemType == ItemType.Unspecified )
                formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );

            IsLoading = false;
            return true;
        }
        /// <summary>
        /// Same as OnEachChanging, but for quantity: the new quantity is combined with the current
        /// Each.
        /// </summary>
        protected virtual bool OnQuantityChanging( decimal? oldValue, decimal? newValue )
        {
            if ( IsLoading )
                return true;

            if ( this.ItemType != ItemType.Product && this.ItemType != ItemType.Unspecified )
                return true;

            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return true;

            if ( !this.CanPriceChange( this.CalculatePrice( newValue, this.Each ) ) )
            {
                this.ShowPriceOverflowDialog();

                return false;
            }

            IsLoading = true;

            var baseItemType = this.ItemType;
            if ( baseItemType == ItemType.Unspecified )
            {
                this.ItemType = ItemType.Product;
                this.UpdateTaxRateToDefault();
            }

            this.Price = CalculatePrice( newValue, this.Each );

            formParentViewModel.CalculateTotalPrice();

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            if ( baseItemType == ItemType.Unspecified )
                formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );

            IsLoading = false;
            return true;
        }
        /// <summary>
        /// Accepts any amount without a range check. For rows inside a FormViewModel it turns an
        /// Unspecified row into Product and recomputes totals.
        /// </summary>
        protected virtual bool OnPriceChanging( decimal? oldValue, decimal? newValue )
        {
            if ( IsLoading )
                return true;

            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return true;

            IsLoading = true;

            var baseItemType = this.ItemType;
            if ( baseItemType == ItemType.Unspecified )
            {
                this.ItemType = ItemType.Product;
                this.UpdateTaxRateToDefault();
            }

            // Re-enters the setter under IsLoading, so the value is stored before
            // CalculateTotalPrice runs.
            Price = newValue;

            formParentViewModel.CalculateTotalPrice();

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            if ( baseItemType == ItemType.Unspecified )
                formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );

            IsLoading = false;
            return true;
        }
        protected virtual void OnNoteChanged()
        {
            this.UpdateItemType();
        }
        /// <summary>
        /// Accepts type changes at once while loading, outside a FormViewModel, or while the
        /// parent's IsNotifiedItemRowTypeChanged is false. Otherwise it may ask for confirmation,
        /// then resets the row's values for the new type.
        /// </summary>
        protected virtual bool OnItemTypeChanging( ItemType oldValue, ItemType newValue )
        {
            if ( IsLoading )
                return true;

            var formParentViewModel = this.ParentContent as FormViewModel;

            if ( formParentViewModel == null )
                return true;


            if ( !formParentViewModel.IsNotifiedItemRowTypeChanged )
                return true;

            // Switching a non-detailed form's row to BillTax while tax counting is TaxIncluded or
            // DontAlwaysFractionCalculate needs confirmation; on yes the form is switched to
            // TaxExcluded.
            if ( newValue == ItemType.BillTax
                && this.Founder.FormType != FormType.Detailed )
            {
                if ( formParentViewModel.TaxCounting.Value == TaxCounting.TaxIncluded
                    || formParentViewModel.TaxCounting.Value == TaxCounting.DontAlwaysFractionCalculate )
                {
                    var inst = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    if ( inst.Show(
                        Resources.Message004_M006,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question ) == MessageBoxResult.No )
                    {
                        // Declining reverts after the current binding update has finished. The
                        // field is first set to the rejected value, so assigning oldValue counts
                        // as a change and raises a notification that makes bound controls show the
                        // old type again. IsLoading keeps this hook out of the revert.
                        Dispatcher dis = Application.Current.Dispatcher;
                        dis.BeginInvoke( ( Action ) ( () => {
                            this.IsLoading = true;

                            this._itemType = newValue;
                            this.ItemType = oldValue;
                            this.IsLoading = false;
                        } ), new Object[0] );

                        return false;
                    }

                    formParentViewModel.TaxCounting.Value = TaxCounting.TaxExcluded;
                }
            }

            // Values are cleared for the new type first. The field is then written directly, so
            // CalculateTotalPrice already sees the new type before the setter stores it again and
            // notifies.
            this.ResetData( newValue );
            this._itemType = newValue;

            formParentViewModel.CalculateTotalPrice();

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            if ( oldValue == ItemType.Unspecified )
                formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );

            return true;
        }
        /// <summary>
        /// Runs after the new rate is stored. When one rate replaces another (neither null) and the
        /// unit price is non-zero, Each is recomputed from the old rate; totals are recomputed
        /// whenever the early-return checks pass.
        /// </summary>
        protected virtual bool OnTaxRateChanging( Guid? oldValue, Guid? newValue )
        {
            if ( IsLoading )
                return true;

            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return true;

            if ( !formParentViewModel.IsNotifiedItemRowTypeChanged )
                return true;

            if ( oldValue != null && newValue != null )
            {
                if ( Each != null && ( Each != 0 || Each == null ) )
                {
                    // Passes the old rate as a percentage read from the old ID; CalculateUnitPrice
                    // reads the new rate from _taxRateTypeID.
                    this.CalculateUnitPrice( this.TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID( oldValue.Value ), formParentViewModel );
                }
            }

            // 商品行で税率変更時は常に
            // 全体の金額を計算しなおす。
            formParentViewModel.CalculateTotalPrice();

            return true;
        }

        protected virtual void OnTaxTypeStringChanged()
        {
        }

        /// <summary>
        /// Turns an Unspecified row into a Product row with the default tax rate the first time
        /// text is entered. Rows of any other type, rows without a FormViewModel parent and rows
        /// being loaded are left alone.
        /// </summary>
        protected void UpdateItemType()
        {
            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return;

            if ( this.IsLoading )
                return;

            //未指定の項目以外には影響しない
            if ( this.ItemType != ItemType.Unspecified )
                return;

            // IsLoading keeps OnItemTypeChanging from calling ResetData, which would erase the
            // text that was just typed.
            this.IsLoading = true;

            this.ItemType = ItemType.Product;
            this.UpdateTaxRateToDefault();

            this.IsLoading = false;

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );
        }
        /// <summary>
        /// Fills the row from the picked product. The default tax rate type is looked up first from
        /// the product's tax type, and if that fails the row stays untouched.
        /// </summary>
        protected virtual void OnProductInputSupportedChanged()
        {
            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return;

            this.IsLoading = true;

            TaxRateType defaultTaxRate;
            try
            {
                defaultTaxRate = this.TaxRateTypeUtility.GetDefaultTaxRateType( this.TaxBaseDateTime, this.ProductInputSupported.TaxTypeID, false );
            }
            catch ( DataAccessException )
            {
                // If the default tax type cannot be read, the row is left unchanged.
                this.IsLoading = false;
                return;
            }
            this.ProductCode = this.ProductInputSupported.ProductCode;
            this.ProductName = this.ProductInputSupported.ProductName;
            this.Unit = this.ProductInputSupported.Unit;
            // When the form sets no rounding, the founder's consumption tax fraction handling
            // rounds the display price; otherwise the form's rounding is used. The price depends
            // on the current tax counting and on the default rate.
            var each = formParentViewModel.Rounding.Value == FractionHandling.None ?
                             ProductHelper.CalucDisplayPrice( this.ProductInputSupported, this.GetTaxCounting(), this.Founder.ConsumptionTaxFractionHandling,  defaultTaxRate.TaxRate ) :
                             ProductHelper.CalucDisplayPrice( this.ProductInputSupported, this.GetTaxCounting(), formParentViewModel.Rounding.Value, defaultTaxRate.TaxRate );
            // A price above ProductMaxUnitPrice leaves Each empty; e.g. 100,000,000 is dropped and
            // 99,999,999.9999 is kept.
            this.Each = each <= ProductMaxUnitPrice ? each : null;
            this.TaxRateTypeID = defaultTaxRate.ID;
            // Each was set under IsLoading, so the amount is computed here explicitly; when it is
            // out of range a warning is shown and the amount is cleared.
            this.Price = this.CalculatePrice( this.Quantity, this.Each );
            if ( !this.CanPriceChange( this.Price ) )
            {
                this.ShowPriceOverflowDialog();

                this.Price = null;
            }

            var baseItemType = this.ItemType;
            // An Unspecified row becomes Product and other types are kept. IsLoading stops
            // ResetData from clearing the values just filled in.
            this.ItemType = baseItemType == ItemType.Unspecified ? ItemType.Product : baseItemType;
            formParentViewModel.CalculateTotalPrice();

            //課税区分の状態が合計金額反映に影響する場合があるので再計算する。
            if ( baseItemType == ItemType.Unspecified )
                formParentViewModel.NotifiedItemRowTypeChangedCommand.Execute( this );

            this.IsLoading = false;
        }

        /// <summary>
        /// Casts without a null check, so it must only be called when the row has a FormViewModel
        /// parent.
        /// </summary>
        protected virtual TaxCounting GetTaxCounting()
        {
            var formParentViewModel = this.ParentContent as FormViewModel;
            return formParentViewModel.TaxCounting.Value;
        }

        // フォームアイテムを読み込む
        private void LoadFormItemModel( FormItemBase formItem )
        {
            // Assigns through the setters, so empty strings become null and the tax type label is
            // rebuilt. TaxRateTypeID is set before ItemType, so the Product null guard is checked
            // against the type the row had before loading.
            this.ProductCode = formItem.ProductCode;
            this.ProductName = formItem.ProductName;
            this.Unit = formItem.Unit;
            this.Each = formItem.Each;
            this.Quantity = formItem.Quantity;
            this.Price = formItem.Price;
            this.Note = formItem.Note;
            this.TaxRateTypeID = formItem.TaxRateTypeID;
            this.ItemType = formItem.ItemType;
        }
        // 与えられた数量、単価から金額を算出する
        private decimal? CalculatePrice( decimal? quantity, decimal? each )
        {
            // Amount = quantity × unit price, rounded with the founder's BasicFractionHandling,
            // e.g. 3 × 1.5 = 4.5 before rounding. Returns null when either input is null or there
            // is no FormViewModel parent.
            var formParentViewModel = this.ParentContent as FormViewModel;
            if ( formParentViewModel == null )
                return null;
            if ( quantity == null || each == null )
                return null;
            return NumberHelper.Round( formParentViewModel.Founder.BasicFractionHandling, quantity.Value * each.Value );
        }
        // アイテム行の種類を変更したときにデータをリセットする
        protected virtual void ResetData( ItemType itemType )
        {
            // Clears under IsLoading so the nested setters start no recalculation; values go
            // through the setters, so string.Empty becomes null.
            this.IsLoading = true;

            switch ( itemType )
            {
                case ItemType.Product:
                    TaxRateType defaultTaxRateType;
                    try
                    {
                        // If a lookup fails, the reset is abandoned and the row keeps its previous
                        // values.
                        defaultTaxRateType = GetDefaultTaxRateType();
                        ReloadTaxRateTypeList( defaultTaxRateType );
                    }
                    catch ( DataAccessException )
                    {
                        // もろもろのエラーが発生したとき
                        // 既定値が取れなかったのならそのまま。
                        // 取れたがそれが万が一にも業務的に間違ってるとき
                        // BizLogic.TaxRateTypeBizLogicで例外が出るので間違っていると判断できる。
                        this.IsLoading = false;
                        return;
                    }

                    this.ProductCode = string.Empty;
                    this.ProductName = string.Empty;
                    this.Unit = string.Empty;
                    this.Each = null;
                    this.Quantity = null;
                    this.Price = null;
                    this.Note = string.Empty;
                    // An empty default ID is stored as null.
                    this.TaxRateTypeID = ( defaultTaxRateType.ID == Guid.Empty ) ? null : ( Guid? ) defaultTaxRateType.ID;
                    break;
                case ItemType.BillTax:
                    this.ProductCode = string.Empty;
                    // BillTax rows get a fixed product name and a zero amount.
                    this.ProductName = "消費税";
                    this.Unit = string.Empty;
                    this.Each = null;
                    this.Quantity = null;
                    this.Price = 0;
                    this.Note = string.Empty;
                    this.TaxRateTypeID = null;
                    break;
                // These row kinds also start with a zero amount; any other type gets an empty
                // amount.
                case ItemType.小計:
                case ItemType.BillGensen:
                    this.ProductCode = string.Empty;
                    this.ProductName = string.Empty;
                    this.Unit = string.Empty;
                    this.Each = null;
                    this.Quantity = null;
                    this.Price = 0;
                    this.Note = string.Empty;
                    this.TaxRateTypeID = null;
                    break;
                default:
                    this.ProductCode = string.Empty;
                    this.ProductName = string.Empty;
                    this.Unit = string.Empty;
                    this.Each = null;
                    this.Quantity = null;
                    this.Price = null;
                    this.Note = string.Empty;
                    this.TaxRateTypeID = null;
                    break;
            }

            this.IsLoading = false;
        }

        protected virtual TaxRateType GetDefaultTaxRateType()
        {
            return this.TaxRateTypeUtility.GetDefaultTaxRateType( this.TaxBaseDateTime );
        }

        private void ReloadTaxRateTypeList( TaxRateType taxRateType )
        {
            // Keeps the list when the default type is already in it. Otherwise the whole list is
            // replaced by the distinct types, each wrapped in a new TaxRateWithNameViewModel.
            if ( TaxRateTypeList.Any( x => x.TaxRateTypeID == taxRateType.ID ) )
                return;
            TaxRateTypeList.Clear();
            this.TaxRateTypeUtility.GetDistinctTaxRateTypeList( false )
                .ForEach( x => TaxRateTypeList.Add( new TaxRateWithNameViewModel() { TaxRateTypeID = x.ID } ) );
        }

        // 金額が範囲内かチェックする
        private bool CanPriceChange( decimal? price )
        {
            // A null amount is accepted. Otherwise the range is open at both ends, so 999,999,999
            // passes and both 1,000,000,000 and -1,000,000,000 fail.
            if ( price != null )
            {
                if ( price < 1000000000 && price > -1000000000 )
                    return true;
                else
                    return false;
            }
            else
                return true;

        }

        // 金額の範囲限界を表すダイアログを表示する
        private void ShowPriceOverflowDialog()
        {
            var inst = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            inst.Show(
                Resources.Message004_M012,
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk );
            // Besides showing the message, the founder's save is cancelled and its table display
            // refreshed.
            this.Founder.CancelSave = true;
            this.Founder.RefreshTableDisplay();
        }

        /// <summary>
        /// 適合しない課税区分が選ばれていたらWarningフラグをたてる
        /// </summary>
        private void CheckIsWarning()
        {
            // Only recomputes a warning that is already set. The exemption rate clears it;
            // otherwise it stays set only when an official type is known and differs from the
            // row's rate. The OfficialTaxRateType setter is what raises a warning on a row that
            // has none.
            if ( !this.IsTaxWarning )
                return;

            if ( this.TaxRateTypeID != null && this.TaxRateTypeID == this.TaxRateTypeUtility.GetTaxExemptionTaxRateType( false ).ID )
                this.IsTaxWarning = false;
            else
                this.IsTaxWarning = this.OfficialTaxRateType != null
                    && ( this._taxRateTypeID != this._officialTaxRateType
                        || ( this._taxRateTypeID.HasValue && this._officialTaxRateType.HasValue
                            && this._taxRateTypeID.Value != this._officialTaxRateType.Value ) );

            // The parent is told about the rate change whenever a warning was set on entry.
            var parent = this.ParentContent as FormViewModel;
            if ( parent != null )
                parent.OnChangeItemsTaxRate();
        }

        /// <summary>
        /// 「商品金額」を変更後の課税区分の税率で計算し直す。
        /// </summary>
        private void CalculateUnitPrice( decimal? oldValue, FormViewModel dataEditorForm )
        {
            // Applies only to tax-included forms whose founder enables CalcUnitPriceByTaxClass:
            // the old rate is removed from Each and the new one applied, e.g. 1,080 at 8 becomes
            // 1,000, then 1,100 at 10.
            if ( this.GetTaxCounting() == TaxCounting.TaxIncluded &&
                this.Founder.CalcUnitPriceByTaxClass )
            {
                var taxExcludedPriceBeforeTaxCalculation = this.Each.Value * 100 / ( 100 + oldValue.Value );
                // Rounding keeps as many decimal places as the current unit price has, measured on
                // its G29 text.
                var eachDigits = NumberHelper.NumberDecimalPlaces( this.Each.Value.ToString( "G29" ) );

                // Detailed forms, and forms without their own rounding, use the founder's
                // consumption tax fraction handling.
                if ( dataEditorForm.Rounding.Value == FractionHandling.None || dataEditorForm.Founder.FormType == FormType.Detailed )
                    this.Each = NumberHelper.Round(
                        dataEditorForm.Founder.ConsumptionTaxFractionHandling,
                        taxExcludedPriceBeforeTaxCalculation * ( 100 + this.TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID( this._taxRateTypeID.Value ) ) / 100,
                        eachDigits );
                else
                    this.Each = NumberHelper.Round(
                        dataEditorForm.Rounding.Value,
                        taxExcludedPriceBeforeTaxCalculation * ( 100 + this.TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID( this._taxRateTypeID.Value ) ) / 100,
                        eachDigits );

                // A result of 100,000,000 or more clears Each. Each is assigned through its
                // setter, so OnEachChanging recomputes the amount and may reject a value whose
                // amount overflows.
                if ( this.Each >= 100000000 )
                    this.Each = null;
            }
        }

        /// <summary>
        /// IClonableインターフェイス実装。
        /// データ行の入力結果のコピーを作る。
        /// </summary>
        /// <returns>コピーされたデータ行。</returns>
        public virtual object Clone()
        {
            // Creates the base row type with the same parent links, and copies values under
            // IsLoading so no recalculation, dialog or reset runs.
            var result = new FormItemRowDataViewModel();
            result.Parent = base.Parent;
            result.ParentContent = base.ParentContent;
            result.Founder = base.Founder;
            result.IsLoading = true;
            result.ProductCode = this.ProductCode;
            result.ProductName = this.ProductName;
            result.Unit = this.Unit;
            result.Each = this.Each;
            result.Quantity = this.Quantity;
            result.Price = this.Price;
            result.Note = this.Note;
            result.TaxRateTypeID = this.TaxRateTypeID;
            result.ItemType = this.ItemType;
            // OfficialTaxRateType is copied before IsTaxWarning because its setter can recompute
            // the warning; the explicit copy that follows keeps the source row's flag.
            result.OfficialTaxRateType = this.OfficialTaxRateType;
            result.IsTaxWarning = this.IsTaxWarning;
            result.IsLoading = false;

            // Adds the same TaxRateWithNameViewModel instances, so both rows share those entries.
            this.TaxRateTypeList.ForEach( result.TaxRateTypeList.Add );

            return result;
        }

        private void Candidate_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
        }

        #endregion

        #region ProductSetter

        /// <summary>
        /// Assigning ProductInputSupported fills the row through OnProductInputSupportedChanged.
        /// </summary>
        internal void SetProduct( Product product )
        {
            this.ProductInputSupported = product;
        }
        #endregion

        #region AutoComplete

        /// <summary>
        /// Returns the text used to search candidates for the code or name column; any other layout
        /// control gets an empty string.
        /// </summary>
        internal string GetSearchText( LayoutControlType lct )
        {
            switch ( lct )
            {
                case LayoutControlType.ProductCode:
                    return this.ProductCode;
                case LayoutControlType.ProductName:
                    return this.ProductName;
                default:
                    return "";
            }
        }


        internal void SetAutoCompletePanelList( IDaoManager daoMgr )
        {
            // Both candidate models are wired to the same property changed handler.
            this._productCodeCandidate = new ProductCandidateViewModel( LayoutControlType.ProductCode );
            this._productCodeCandidate.PropertyChanged += new PropertyChangedEventHandler( this.Candidate_PropertyChanged );
            this._productNameCandidate = new ProductCandidateViewModel( LayoutControlType.ProductName );
            this._productNameCandidate.PropertyChanged += new PropertyChangedEventHandler( this.Candidate_PropertyChanged );
        }
        /// <summary>
        /// Only Product rows change, and if the default cannot be read the current rate is kept.
        /// The hooks that turn an Unspecified row into Product call this under IsLoading.
        /// </summary>
        internal void UpdateTaxRateToDefault()
        {
            try
            {
                if ( ItemType == ItemType.Product )
                    this.TaxRateTypeID = GetDefaultTaxRateType().ID;
            }
            catch ( DataAccessException )
            {
                // もろもろのエラーが発生したとき
                // 既定値が取れなかったのならそのまま。
                // 取れたがそれが万が一にも業務的に間違ってるとき
                // BizLogic.TaxRateTypeBizLogicで例外が出るので間違っていると判断できる。
            }
        }

        /// <summary>
        /// 税率から課税区分を表す文字列に変換する
        /// </summary>
        /// <returns>課税区分を表す文字列型</returns>
        private string ConvertTaxRateToTaxTypeString()
        {
            // Returns an empty string when there is no rate, which the TaxTypeString setter stores
            // as null.
            var result = "";
            if ( this.TaxRateTypeID == null || this.TaxRateTypeID == Guid.Empty )
                return result;

            // 「非」
            if ( this.TaxRateTypeID == this.TaxRateTypeUtility.GetExemptionTaxRateTypeId() )
                result = TaxTypeString_Hikazei;
            else
            {
                // Rates below 10 get a leading space so one- and two-digit rates line up; e.g. 8
                // gives " 8.0", 10 gives "10.0" and 8.25 gives " 8.25".
                var taxRate = this.TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID( this.TaxRateTypeID.Value );
                // 桁数を揃えるための用意
                var gap = taxRate < 10 ? " " : "";
                var fitTaxRateString = gap + taxRate.ToString( "#0.0##" );

                if ( this.TaxRateTypeUtility.IsReductionType( this.TaxRateTypeID.Value ) )
                    result = string.Format( TaxTypeStringFormat_Keigen, fitTaxRateString );
                else
                    result = string.Format( TaxTypeStringFormat_Kazei, fitTaxRateString );
            }

            return result;
        }

        /// <summary>
        /// Looks up the default tax rate type for the parent's TaxBaseDate, using the value
        /// GetTaxRateTypeID returns for the row's rate. Its ID is stored in the field directly,
        /// bypassing the OfficialTaxRateType setter and its warning logic. Rows without a parent or
        /// without a rate keep the old official type.
        /// </summary>
        private void ChangeReductionType()
        {
            var parentViewModel = this.ParentContent as FormViewModel;
            if ( parentViewModel != null && this._taxRateTypeID.HasValue )
            {
                var taxRate = this.TaxRateTypeUtility.GetTaxRateTypeID( this._taxRateTypeID.Value );
                var defaultTaxRateType = this.TaxRateTypeUtility.GetDefaultTaxRateType(
                    parentViewModel.TaxBaseDate, taxRate, false );
                this._officialTaxRateType = defaultTaxRateType.ID;
            }
        }
        #endregion
    }
}
