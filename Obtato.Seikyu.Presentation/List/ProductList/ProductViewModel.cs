/*
 * Binds one Product to change-notifying properties for a list row and writes them back to the
 * model. The full SetBindingProperty copies the whole model in, the two-argument overload copies
 * one field by name, and GetBindingProperty copies the properties back out. CreateBackup and
 * Restore take a snapshot of the model's fields and roll them back. Setters ignore equal values,
 * and they flag the row as changed only between BeginEdit and the next EndEdit or CancelEdit. When
 * a tax type is picked in the TaxTypeListItem, the row backs up the model, writes the new type and
 * saves at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 商品マスタデータのビューモデル。
    /// </summary>
    public class ProductViewModel : ListItemViewModelBase<Product>
    {
        public ProductViewModel()
        {
        }

        /// <summary>
        /// Starts as an empty string so the getter returns non-null text until SetBindingProperty
        /// copies the model value in.
        /// </summary>
        private string _productCode = string.Empty;
        /// <summary>
        /// Static, so one args object is built per type and reused for every change notification of
        /// this property.
        /// </summary>
        private static PropertyChangedEventArgs _productCodeChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.ProductCode);
        /// <summary>
        /// 商品コード
        /// </summary>
        public string ProductCode
        {
            get { return _productCode; }
            set
            {
                // An equal value returns early, so rebinding identical model data neither flags
                // the row as edited nor raises a notification.
                if (_productCode == value)
                {
                    return;
                }
                _productCode = value;
                // Marks the row as changed only while in edit mode; see OnPropertyChanged.
                OnPropertyChanged();
                NotifyPropertyChanged(_productCodeChangeArgs);
            }
        }

        private string _productKana = string.Empty;
        private static PropertyChangedEventArgs _productKanaChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.ProductKana);
        /// <summary>
        /// かな名称
        /// </summary>
        public string ProductKana
        {
            get { return _productKana; }
            set
            {
                if (_productKana == value)
                {
                    return;
                }
                _productKana = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_productKanaChangeArgs);
            }
        }

        private string _productName = string.Empty;
        private static PropertyChangedEventArgs _productNameChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.ProductName);
        /// <summary>
        /// 名称
        /// </summary>
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (_productName == value)
                {
                    return;
                }
                _productName = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_productNameChangeArgs);
            }
        }

        private string _unit = string.Empty;
        private static PropertyChangedEventArgs _unitChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.Unit);
        /// <summary>
        /// 単位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                if (_unit == value)
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_unitChangeArgs);
            }
        }

        /// <summary>
        /// Null means no tax-inclusive price; OnTaxTypeChanged sets it to null when the tax-exempt
        /// type is chosen.
        /// </summary>
        private decimal? _eachWithTax;
        private static PropertyChangedEventArgs _eachWithTaxChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.EachWithTax);
        /// <summary>
        /// 単価(税込)
        /// </summary>
        public decimal? EachWithTax
        {
            get { return _eachWithTax; }
            set
            {
                if (_eachWithTax == value)
                {
                    return;
                }
                _eachWithTax = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_eachWithTaxChangeArgs);
            }
        }

        private decimal? _eachWithoutTax;
        private static PropertyChangedEventArgs _eachWithoutTaxChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.EachWithoutTax);
        /// <summary>
        /// 単価(抜き)
        /// </summary>
        public decimal? EachWithoutTax
        {
            get { return _eachWithoutTax; }
            set
            {
                if (_eachWithoutTax == value)
                {
                    return;
                }
                _eachWithoutTax = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_eachWithoutTaxChangeArgs);
            }
        }

        private string _memo = string.Empty;
        private static PropertyChangedEventArgs _memoChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.Memo);
        /// <summary>
        /// 備考
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                if (_memo == value)
                {
                    return;
                }
                _memo = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_memoChangeArgs);
            }
        }

        private ListDetailPartsRatingProperty _productRating;
        private static PropertyChangedEventArgs _productRatingChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.ProductRating);
        /// <summary>
        /// 商品評価
        /// </summary>
        public ListDetailPartsRatingProperty ProductRating 
        {
            get { return _productRating; }
            set
            {
                if (_productRating == value)
                {
                    return;
                }
                _productRating = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_productRatingChangeArgs);
            }
        }

        /// <summary>
        /// Snapshot filled from the model by CreateBackup and written back by Restore; it also
        /// covers the tax type, user-defined flag and update time, which have no bound property of
        /// their own here.
        /// </summary>
        private string _backupProductCode;
        private string _backupProductName;
        private string _backupProductKana;
        private string _backupUnit;
        private decimal? _backupEachWithTax;
        private decimal? _backupEachWithoutTax;
        private Guid _backupTaxTypeId;
        private string _backupMemo;
        private int _backupRating;
        private bool _backupUserDefined;
        private DateTime _backupDateTimeUpdate;

        /// <summary>
        /// データ編集モードかどうか
        /// </summary>
        private bool _isEditMode;

        /// <summary>
        /// True only while Restore runs, so OnTaxTypeChanged ignores tax type events raised during
        /// that rebinding.
        /// </summary>
        private bool _isRestore;

        /// <summary>
        /// 編集開始
        /// </summary>
        public override void BeginEdit()
        {
            base.BeginEdit();
            // From here until EndEdit or CancelEdit, every setter that changes a value sets the
            // changed flag.
            _isEditMode = true;
        }


        /// <summary>
        /// キャンセル
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            // After leaving edit mode, setter changes such as those from a model rebind no longer
            // set the changed flag.
            _isEditMode = false;
        }

        /// <summary>
        /// 編集終了
        /// </summary>
        public override void EndEdit()
        {
            base.EndEdit();
            _isEditMode = false;
        }


        private TaxTypeListItem _taxClassListItem;
        private static PropertyChangedEventArgs _taxClassListItemChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.TaxClassListItem);
        /// <summary>
        /// 税区分情報
        /// </summary>
        public TaxTypeListItem TaxClassListItem
        {
            get { return _taxClassListItem; }
            set
            {
                if (_taxClassListItem == value)
                {
                    return;
                }
                _taxClassListItem = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_taxClassListItemChangeArgs);
            }
        }


        private List<TaxTypeItem> _taxTypeItemList;
        private static PropertyChangedEventArgs _taxTypeItemListChangeArgs = ObservableHelper.CreateArgs<ProductViewModel>(x => x.TaxTypeItemList);
        /// <summary>
        /// 税区分リスト
        /// </summary>
        public List<TaxTypeItem> TaxTypeItemList
        {
            get { return _taxTypeItemList; }
            set
            {
                // There is no equality check, so assigning the same list again still raises a
                // notification.
                _taxTypeItemList = value;
                NotifyPropertyChanged(_taxTypeItemListChangeArgs);
            }
        }

        /// <summary>
        /// Full rebind from the model. TaxTypeItemList must already hold an item whose TaxTypeId
        /// equals product.TaxTypeID, otherwise First throws InvalidOperationException.
        /// </summary>
        protected override void SetBindingProperty(Product product)
        {
            ProductCode = product.ProductCode;
            ProductKana = product.ProductKana;
            ProductName = product.ProductName;
            Unit = product.Unit;
            EachWithTax = product.EachWithTax;
            EachWithoutTax = product.EachWithoutTax;
            Memo = product.Memo;
            // A new rating object is built on every full rebind. UserDefined is inverted into the
            // auto-rating flag, the inverse of what GetBindingProperty writes back.
            ProductRating = new ListDetailPartsRatingProperty(product.Rating, true, !product.UserDefined, product.FrecencyScore);
            // The handler is attached through EventHandlerUtils.MakeWeak, which is also given a
            // lambda that removes the handler from this rating object.
            ProductRating.RatingChanged += EventHandlerUtils.MakeWeak<EventArgs>(OnRatingChanged, eh => ProductRating.RatingChanged -= eh);
            TaxTypeItem selectedTaxType = TaxTypeItemList.First(x => x.TaxTypeId == product.TaxTypeID);
            // The initializer sets TaxTypeId last, and its setter may overwrite TaxTypeName and
            // OrderNo with values from ITaxTypeUtility. TaxList is still empty at that point, so
            // removing the old item finds nothing. No handler is attached yet, so OnTaxTypeChanged
            // does not run.
            TaxClassListItem = new TaxTypeListItem()
            {
                OrderNo = selectedTaxType.Model.OrderNo,
                TaxTypeName = selectedTaxType.DisplayName,
                TaxTypeId = selectedTaxType.TaxTypeId
            };
            // Every item of TaxTypeItemList becomes a choice in the new list item, and this
            // happens after the selection is already set.
            TaxTypeItemList.ForEach(TaxClassListItem.TaxList.Add);
            // The handler is attached last, so only tax type changes made after the rebind reach
            // OnTaxTypeChanged.
            TaxClassListItem.TaxTypeChanged += EventHandlerUtils.MakeWeak<EventArgs>(OnTaxTypeChanged, eh => TaxClassListItem.TaxTypeChanged -= eh);
        }

        /// <summary>
        /// Updates a single field, chosen by the model property name; names not listed here are
        /// ignored.
        /// </summary>
        protected override void SetBindingProperty(Product model, string propertyName)
        {
            switch (propertyName)
            {
                case "ProductCode":
                    ProductCode = model.ProductCode;
                    break;

                case "ProductKana":
                    ProductKana = model.ProductKana;
                    break;

                case "ProductName":
                    ProductName = model.ProductName;
                    break;

                case "Unit":
                    Unit = model.Unit;
                    break;

                case "EachWithTax":
                    EachWithTax = model.EachWithTax;
                    break;

                case "EachWithoutTax":
                    EachWithoutTax = model.EachWithoutTax;
                    break;

                case "Memo":
                    Memo = model.Memo;
                    break;

                case "Rating":
                    // Value is changed on the existing rating object, so the ProductRating setter
                    // never runs and the notification has to be raised by hand.
                    ProductRating.Value = model.Rating;
                    NotifyPropertyChanged(_productRatingChangeArgs);
                    break;

                case "UserDefined":
                    // Changed in place like Value above. The flag is the inverse of UserDefined,
                    // matching the full rebind.
                    ProductRating.IsAutoRating = !model.UserDefined;
                    NotifyPropertyChanged(_productRatingChangeArgs);
                    break;

                case "FrecencyScore":
                    // Updated in place without any notification for ProductRating.
                    ProductRating.FrecencyScore = model.FrecencyScore;
                    break;
                
                case "TaxTypeID":
                    // Passing false suppresses TaxTypeChanged, so a change coming from the model
                    // does not reach OnTaxTypeChanged and start another backup and save.
                    TaxClassListItem.SetTaxType(model.TaxTypeID, false);
                    break;
            }
        }

        /// <summary>
        /// Only ProductName is required. For example, if the user clears the name, the property is
        /// reset to the model's stored name and the method returns false.
        /// </summary>
        protected override bool IsRequiredCheckData()
        {
            bool isState = !string.IsNullOrEmpty(ProductName);
            if (!isState)
            {
                ProductName = this.Model.ProductName;
            }
            return isState;
        }

        protected override void CreateBackup()
        {
            // Copies from the model, not from the bound properties, so the snapshot holds the last
            // state written to the model.
            _backupProductCode = this.Model.ProductCode;
            _backupProductName = this.Model.ProductName;
            _backupProductKana = this.Model.ProductKana;
            _backupUnit = this.Model.Unit;
            _backupEachWithTax = this.Model.EachWithTax;
            _backupEachWithoutTax = this.Model.EachWithoutTax;
            _backupTaxTypeId = this.Model.TaxTypeID;
            _backupMemo = this.Model.Memo;
            _backupRating = this.Model.Rating;
            _backupUserDefined = this.Model.UserDefined;
            _backupDateTimeUpdate = this.Model.DateUpdated;
        }

        protected override void Restore()
        {
            // Set before the model is touched and cleared only after the rebind finishes.
            _isRestore = true;
            this.Model.ProductCode = _backupProductCode;
            this.Model.ProductName = _backupProductName;
            this.Model.ProductKana = _backupProductKana;
            this.Model.Unit = _backupUnit;
            this.Model.EachWithTax = _backupEachWithTax;
            this.Model.EachWithoutTax = _backupEachWithoutTax;
            this.Model.TaxTypeID = _backupTaxTypeId;
            this.Model.Memo = _backupMemo;
            this.Model.Rating = _backupRating;
            this.Model.UserDefined = _backupUserDefined;
            this.Model.DateUpdated = _backupDateTimeUpdate;
            // Rebuilds every bound property from the restored model, including new rating and tax
            // type objects with fresh subscriptions.
            SetBindingProperty(this.Model);
            _isRestore = false;
        }

        /// <summary>
        /// Inverse of SetBindingProperty, writing the bound values into the model. FrecencyScore
        /// and DateUpdated are not written here.
        /// </summary>
        protected override void GetBindingProperty()
        {
            this.Model.ProductCode = ProductCode;
            this.Model.ProductName = ProductName;
            this.Model.ProductKana = ProductKana;
            this.Model.Unit = Unit;
            this.Model.EachWithoutTax = EachWithoutTax;
            this.Model.EachWithTax = EachWithTax;
            this.Model.TaxTypeID = TaxClassListItem.TaxTypeId;
            this.Model.Memo = Memo;
            this.Model.Rating = ProductRating.Value;
            // Stored inverted, so an automatic rating means the product is not user defined.
            this.Model.UserDefined = !ProductRating.IsAutoRating;
        }

        private void OnTaxTypeChanged(object sender, EventArgs e)
        {
            // Tax type changes caused by Restore are ignored, so they neither back up nor save the
            // values being restored.
            if (_isRestore)
            {
                return;
            }
            // The snapshot is taken before the model's tax type is overwritten, so Restore can
            // return to the previous type.
            CreateBackup();
            ITaxTypeUtility taxTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>();
            this.Model.TaxTypeID = TaxClassListItem.TaxTypeId;
            // Choosing the tax-exempt type clears the tax-inclusive price in both the view and the
            // model before saving. The TaxTypeListItem also marks that price as not editable.
            if (TaxClassListItem.TaxTypeId == taxTypeUtility.GetTaxExemptionTaxType().ID)
            {
                EachWithTax = null;
                this.Model.EachWithTax = null;
            }
            // Saves right away, without waiting for EndEdit.
            ExecuteSaveCommand();
        }

        /// <summary>
        /// Sets the base class's changed flag only in edit mode, so changes made by rebinding
        /// outside edit mode are not flagged.
        /// </summary>
        private void OnPropertyChanged()
        {
            if (_isEditMode)
            {
                _isPropertyChanged = true;
            }
        }
    }
}
