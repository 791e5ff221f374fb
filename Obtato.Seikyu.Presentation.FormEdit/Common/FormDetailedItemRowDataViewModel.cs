/*
 * Extends an item-row view model with a tax category, a date and a form number, and copies them to
 * and from a FormDetailedItem model. Each setter ignores equal values, runs a hook and then raises
 * a change notification with a cached event-args object. The IsLoading flag from the base class is
 * raised while values are loaded, reset, cloned or adjusted internally, so the tax and item-type
 * hooks skip their side effects. When the item type changes, the row picks a default tax category
 * and asks a FormViewModel parent to refresh its format tab state.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using System;
    using System.ComponentModel;
    using Obtato.Seikyu.Presentation.FormEdit.DataEditor;

    /// <summary>
    /// 明細行入力モデルです。
    /// </summary>
    public class FormDetailedItemRowDataViewModel : FormItemRowDataViewModel
    {
        #region 変数
        /// <summary>
        /// 消費税区分です。
        /// </summary>
        TaxCounting _taxCounting;
        /// <summary>
        /// 日付です。
        /// </summary>
        DateTime? _formDate;
        /// <summary>
        /// 伝票番号です。
        /// </summary>
        string _formNo;
        #endregion

        #region 変数：PropertyChangedEventArgs
        /// <summary>
        /// 消費税区分のPropertyChanged通知項目名称の変更通知をするときに使用するオブジェクトです。
        /// 生成コストを下げるためstaticで保持しています。
        /// </summary>
        static PropertyChangedEventArgs _taxCountingChangeArgs = ObservableHelper.CreateArgs<FormDetailedItemRowDataViewModel>(x => x.TaxCounting);
        /// <summary>
        /// 日付のPropertyChanged通知項目名称の変更通知をするときに使用するオブジェクトです。
        /// 生成コストを下げるためstaticで保持しています。
        /// </summary>
        static PropertyChangedEventArgs _formDateChangeArgs = ObservableHelper.CreateArgs<FormDetailedItemRowDataViewModel>(x => x.FormDate);
        /// <summary>
        /// 伝票番号のPropertyChanged通知項目名称の変更通知をするときに使用するオブジェクトです。
        /// 生成コストを下げるためstaticで保持しています。
        /// </summary>
        static PropertyChangedEventArgs _formNoChangeArgs = ObservableHelper.CreateArgs<FormDetailedItemRowDataViewModel>(x => x.FormNo);
        #endregion

        #region プロパティ
        /// <summary>
        /// 消費税区分を取得・設定します。
        /// </summary>
        public TaxCounting TaxCounting
        {
            get { return _taxCounting; }
            set
            {
                if (_taxCounting != value)
                {
                    // A false result would cancel the change, but the override here returns true
                    // on every path; when it acts, it assigns _taxCounting itself before
                    // recalculating totals.
                    if (!OnTaxCountingChanging(_taxCounting, value)) return;
                    _taxCounting = value;
                    this.NotifyPropertyChanged(_taxCountingChangeArgs);
                }
            }
        }

        /// <summary>
        /// 日付を取得・設定します。
        /// </summary>
        public DateTime? FormDate
        {
            get { return _formDate; }
            set
            {
                if (_formDate != value)
                {
                    _formDate = value;
                    // The hook runs before listeners are notified, so UpdateItemType already sees
                    // the new date.
                    OnFormDateChanged();
                    this.NotifyPropertyChanged(_formDateChangeArgs);
                }
            }
        }

        /// <summary>
        /// 伝票番号を取得・設定します。
        /// </summary>
        public string FormNo
        {
            get { return _formNo; }
            set
            {
                if (_formNo != value)
                {
                    _formNo = value;
                    OnFormNoChanged();
                    this.NotifyPropertyChanged(_formNoChangeArgs);
                }
            }
        }
        #endregion

        #region メソッド
        #region FormItemRowDataViewModel
        /// <summary>
        /// 画面の情報をモデルに設定します。
        /// </summary>
        public override void SaveFormItemModel()
        {
            // Creating a FormDetailedItem when no model exists lets the base save the shared
            // fields into it and lets the cast below succeed.
            if (Model == null) _model = new FormDetailedItem();

            base.SaveFormItemModel();

            var item = Model as FormDetailedItem;

            // If Model is some other type, only the fields saved by the base are written.
            if (item == null) return;

            item.TaxCounting = TaxCounting;
            item.FormDate = FormDate;
            // Null or empty text becomes a null form number. Other text goes through int.Parse,
            // which throws for text such as "12a" or for values outside the int range.
            if (string.IsNullOrEmpty(FormNo))
            {
                item.FormNo = null;
            }
            else
            {
                item.FormNo = int.Parse(FormNo);
            }
        }

        /// <summary>
        /// モデル変更後処理
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            // While loading, OnTaxCountingChanging and OnItemTypeChanging return at once, so
            // loading a saved row does not recalculate totals or reset its tax category.
            IsLoading = true;

            LoadFormItemModel(Model as FormDetailedItem);

            IsLoading = false;
        }

        /// <summary>
        /// 品番改行区分を変更しようとする時に走るメソッド。
        /// </summary>
        /// <param name="oldValue">変更前の品番改行区分</param>
        /// <param name="newValue">変更後の品番改行区分</param>
        protected override bool OnItemTypeChanging(ItemType oldValue, ItemType newValue)
        {
            // During loading, reset or cloning, the new type is accepted as is and the stored tax
            // category is kept.
            if (IsLoading) return true;

            // IsLoading is set around this assignment so that OnTaxCountingChanging returns early.
            // For example, switching to Product gives TaxExcluded, and switching to 摘要 or any
            // other type gives NotApplicable.
            IsLoading = true;
            switch (newValue)
            {
                case ItemType.BillTax:
                case ItemType.Product:
                    TaxCounting = TaxCounting.TaxExcluded;
                    break;
                case ItemType.摘要:
                default:
                    TaxCounting = TaxCounting.NotApplicable;
                    break;
            }
            IsLoading = false;

            // The base result is ignored, and this override always allows the change.
            base.OnItemTypeChanging(oldValue, newValue);
            if (this.ParentContent as FormViewModel != null)
            {
                (ParentContent as FormViewModel).UpdateFormatTabState();
                this.Founder.SetFormatItemEnabled();
            }
            return true;
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// 消費税区分が変更される直前に呼ばれるイベントハンドラです。
        /// </summary>
        /// <param name="oldValue">変更前の消費税区分</param>
        /// <param name="newValue">変更後の消費税区分</param>
        protected virtual bool OnTaxCountingChanging(TaxCounting oldValue, TaxCounting newValue)
        {
            if (IsLoading) return true;
            // Only Product rows trigger a total recalculation when their tax category changes.
            if (ItemType != ItemType.Product) return true;

            FormViewModel parent = this.ParentContent as FormViewModel;

            if (parent == null) return true;
            if (!parent.IsNotifiedItemRowTypeChanged) return true;

            // The setter assigns the field only after this hook returns, so it is assigned here
            // first, letting the recalculation below run with the new value rather than the old
            // one.
            _taxCounting = newValue;

            parent.CalculateTotalPrice();
            parent.UpdateFormatTabState();
            this.Founder.SetFormatItemEnabled();
            return true;
        }

        /// <summary>
        /// 日付が変更された時に呼ばれるイベントハンドラです。
        /// </summary>
        protected virtual void OnFormDateChanged()
        {
            UpdateItemType();
        }

        /// <summary>
        /// 伝票番号が変更された時に呼ばれるイベントハンドラです。
        /// </summary>
        protected virtual void OnFormNoChanged()
        {
            UpdateItemType();
        }
        #endregion

        /// <summary>
        /// 消費税区分を取得します。
        /// </summary>
        protected override TaxCounting GetTaxCounting()
        {
            // Gives the base class the value of this row's TaxCounting property.
            return TaxCounting;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void ResetData(ItemType itemType) {
          base.ResetData(itemType);
          // The date and form number are cleared under IsLoading, on top of whatever the base
          // reset does.
          IsLoading = true;
          FormDate = null;
          FormNo = null;
          IsLoading = false;
        }

        /// <summary>
        /// フォーマットモデルを読み込みます。
        /// </summary>
        /// <param name="formItem">読み込む明細</param>
        void LoadFormItemModel(FormDetailedItem formItem)
        {
            if (formItem == null) return;

            TaxCounting = formItem.TaxCounting;
            FormDate = formItem.FormDate;
            // The nullable int is turned into text for editing, and null stays null;
            // SaveFormItemModel reverses this.
            FormNo = (formItem.FormNo == null) ? null : formItem.FormNo.ToString();
        }

        /// <summary>
        /// ディープコピーを行います。
        /// </summary>
        public override object Clone()
        {
            // The clone takes the same parent references, then copies its values with IsLoading
            // set, so hooks skip recalculation and the parent's tab is not refreshed.
            var ret = new FormDetailedItemRowDataViewModel();

            ret.Parent = Parent;
            ret.ParentContent = ParentContent;
            ret.Founder = Founder;

            ret.IsLoading = true;

            ret.ProductCode = ProductCode;
            ret.ProductName = ProductName;
            ret.Unit = Unit;
            ret.Each = Each;
            ret.Quantity = Quantity;
            ret.Price = Price;
            ret.Note = Note;
            // Entries are appended to the clone's own list, so the two rows do not share one list
            // object.
            TaxRateTypeList.ForEach(ret.TaxRateTypeList.Add);

            // ItemType is copied before TaxCounting while IsLoading is still set, so
            // OnItemTypeChanging assigns no default and the tax category copied next keeps the
            // source value.
            ret.ItemType = ItemType;
            ret.TaxCounting = TaxCounting;
            ret.FormDate = FormDate;
            ret.FormNo = FormNo;
            ret.IsLoading = false;
            ret.TaxRateTypeID = TaxRateTypeID;

            return ret;
        }
        #endregion
    }
}
