/*
 * Models one row in a list that asks the user to reconfirm unit price updates for products. Each
 * row holds the original product and proposed tax-exclusive and tax-inclusive unit prices, and
 * shows both the old and the new values. The price setters skip notification when the value is the
 * same. Otherwise they set the base flag _isPropertyChanged while in edit mode and raise change
 * events using static args cached once. BeginEdit snapshots the proposed prices, CancelEdit puts
 * them back and EndEdit keeps them. IDataErrorInfo returns a message wherever a proposed price
 * differs from the original, and CreateUpdatedProduct builds a copy that carries the new prices.
 */
using System;
using System.Collections.Generic;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using System.Linq.Expressions;
using System.ComponentModel;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 商品単価更新ダイアログの商品リスト内のアイテムのViewModelです。
    /// </summary>       
    public class ProductUnitUpdateReconfirmViewProductItem : ListItemViewModelBase<Obtato.Seikyu.Model.Product>, IDataErrorInfo
    {
        /// <summary>
        /// もとの商品マスタです。
        /// </summary>     
        private Obtato.Seikyu.Model.Product _originalProduct = null;
        /// <summary>
        /// ビューから設定された税抜単価の更新後の値です。
        /// </summary>     
        private decimal? _afterEachWithoutTax = null;
        /// <summary>
        /// ビューから設定された税込単価の更新後の値です。
        /// </summary>  
        private decimal? _afterEachWithTax = null;
        /// <summary>
        /// 編集モードです。
        /// </summary>     
        private bool _isEditMode = false;

        /// <summary>
        /// 編集に入る前の値を保持しておき、キャンセル時に戻すのに使用する値を保持しておきます。
        /// </summary>
        decimal? beforeCorrectAfterEachWithoutTax = null;
        /// <summary>
        /// These are cleared to null by CancelEdit and EndEdit, so they hold meaningful values only
        /// between BeginEdit and the end of that edit.
        /// </summary>
        decimal? beforeCorrectAfterEachWithTax = null;

        /// <summary>
        /// AfterEachWithoutTaxが変更があった際に、投げるプロパティ変更通知イベントのイベント引数です。
        /// </summary>     
        private static PropertyChangedEventArgs _afterEachWithoutTaxChangeArgs;
        /// <summary>
        /// AfterEachWithTaxが変更があった際に、投げるプロパティ変更通知イベントのイベント引数です。
        /// </summary>      
        private static PropertyChangedEventArgs _afterEachWithTaxChangeArgs;

        /// <summary>
        /// AfterEachWithoutTaxのプロパティ名です。
        /// </summary>    
        private static string _afterEachWithoutTaxPropertyName;
        /// <summary>
        /// AfterEachWithTaxのプロパティ名です。
        /// </summary>        
        private static string _afterEachWithTaxPropertyName;

        /// <summary>
        /// 商品アイテムのNOです。
        /// </summary>          
        public int No { get; private set; }
        /// <summary>
        /// 対象の商品マスタコードです。
        /// </summary>
        public string ProductCode
        {
            // The constructor does not check originalProduct for null, so this getter and the
            // other read-only getters would throw NullReferenceException on a null product.
            get { return _originalProduct.ProductCode; }
        }
        /// <summary>
        /// 対象の商品マスタ名です。
        /// </summary>
        public string ProductName
        {
            get { return _originalProduct.ProductName; }
        }
        /// <summary>
        /// 対象の商品の変更前の税抜単価です。
        /// </summary>        

        public decimal? BeforeProductEachWithoutTax
        {
            // The "before" prices are read straight from the original product, which this item
            // never modifies, so they stay fixed while the proposed prices are edited.
            get { return _originalProduct.EachWithoutTax; }
        }

        /// <summary>
        /// 対象の商品の変更前の税込単価です。
        /// </summary>       

        public decimal? BeforeProductEachWithTax
        {
            get { return _originalProduct.EachWithTax; }
        }

        /// <summary>
        /// 対象の商品の変更後の税抜単価です。
        /// Valueがnull商品マスタ化は値を更新しません。
        /// </summary>        

        public decimal? AfterProductEachWithoutTax
        {
            get { return _afterEachWithoutTax; }
            set
            {
                // Lifted decimal? equality treats two nulls as equal and null against a number as
                // different; scale is ignored, so 100m and 100.00m count as the same and raise no
                // event.
                decimal? before = _afterEachWithoutTax;
                decimal? after = value;
                //変更前、変更後の値が同じなら、プロパティ変更通知を行わない。
                if (before == after) return;

                _afterEachWithoutTax = value;
                // The edit flag is set before subscribers hear of the change.
                OnPropertyChanged();
                //プロパティ変更通知イベントを投げる。
                NotifyPropertyChanged(_afterEachWithoutTaxChangeArgs);
            }
        }
        /// <summary>
        /// 対象の商品の変更後の税込単価です。
        /// Valueがnull商品マスタ化は値を更新しません。
        /// </summary> 
        public decimal? AfterProductEachWithTax
        {
            // The setter below follows the same steps as the tax-exclusive one, with its own
            // cached event args.
            get { return _afterEachWithTax; }
            set
            {
                decimal? before = _afterEachWithTax;
                decimal? after = value;
                //変更前、変更後の値が同じなら、プロパティ変更通知を行わない。
                if (before == after) return;

                _afterEachWithTax = value;
                OnPropertyChanged();
                //プロパティ変更通知イベントを投げる。
                NotifyPropertyChanged(_afterEachWithTaxChangeArgs);
            }
        }
        /// <summary>
        /// ProductUnitUpdateReconfirmViewProductItemのコンストラクタです。
        /// </summary>
        /// <param name="originalProduct">もとの商品マスタです。</param>
        /// <param name="afterProductEachWithoutTax">変更後の単価(税抜)の値です。</param>
        /// <param name="afterProductEachWithTax">変更後の単価(税込)の値です。</param>
        /// <param name="no">商品アイテムのNOです。</param>

        public ProductUnitUpdateReconfirmViewProductItem(Obtato.Seikyu.Model.Product originalProduct, decimal? afterProductEachWithoutTax, decimal? afterProductEachWithTax, int no)
        {
            // The prices go through the setters: both fields start as null, so a null argument
            // changes nothing, while a number raises a change event. _isEditMode is still false
            // here, so the edit flag is not set.
            this.No = no;
            _originalProduct = originalProduct;
            this.AfterProductEachWithoutTax = afterProductEachWithoutTax;
            this.AfterProductEachWithTax = afterProductEachWithTax;
        }

        /// <summary>
        /// 単価の変更が行われた商品マスタインスタンスを生成して返します。
        /// 単価の変更がない場合でも、変更日は更新することに注意。
        /// </summary>
        /// <returns></returns>
        public Product CreateUpdatedProduct()
        {
            // Working on a deep copy leaves _originalProduct untouched, so HasChange and the
            // "before" properties keep comparing against the original values.
            Obtato.Seikyu.Model.Product updatedProduct = DeepCopyHelper.DeepCopy(_originalProduct);

            updatedProduct.EachWithoutTax = this.AfterProductEachWithoutTax;
            updatedProduct.EachWithTax = this.AfterProductEachWithTax;
            // The timestamp is set even when neither price differs from the original.
            updatedProduct.DateUpdated = DateTime.Now;

            return updatedProduct;
        }


        /// <summary>
        /// 商品の入力情報に変更があるかどうか。
        /// </summary>
        /// <returns></returns>
        public bool HasChange()
        {
            // True if either price differs. For example, an original of 1000 with a proposed 1000
            // gives false, while a proposed null against an original of 1000 gives true.
            return HasChangeAtWithoutTax() || HasChangeAtWithTax();
        }

        private bool HasChangeAtWithoutTax()
        {
            bool isSameDecimalWithoutTax = this.AfterProductEachWithoutTax == _originalProduct.EachWithoutTax;
            return !isSameDecimalWithoutTax;
        }

        private bool HasChangeAtWithTax()
        {
            bool isSameDecimalWithTaxU = this.AfterProductEachWithTax == _originalProduct.EachWithTax;
            return !isSameDecimalWithTaxU;
        }


        #region IDataErrorInfo メンバ

        /// <summary>
        /// エラー情報の文字列を取得します。
        /// 　Implements the Error member of the IDataErrorInfo interface.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.Error
        {
            // A non-empty Error string is what IDataErrorInfo consumers treat as an error, so any
            // row with a pending price change is reported here.
            get
            {
                //エラー情報を戻す。
                //単価の内容に変更があった場合は、更新されるということ。
                if (this.HasChange())
                    return "更新対象の単価が存在します。";

                return string.Empty;
            }
        }

        /// <summary>
        /// データ列の情報を格納しているControlCustomGridの紐づけ情報。
        /// 　Implements the this indexer member of the IDataErrorInfo interface.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Column names are compared with the property names cached in the static
                // constructor, so any other column, or a null name, falls through to the empty
                // string.
                if (columnName == _afterEachWithoutTaxPropertyName)
                    if (this.HasChangeAtWithoutTax())
                        return "税抜単価は更新されます。";

                if (columnName == _afterEachWithTaxPropertyName)
                    if (this.HasChangeAtWithTax())
                        return "税込単価は更新されます。";

                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// プロパティ変更通知が呼ばれた際の処理です。
        /// 編集モードならフラグを立てます。
        /// </summary>        
        private void OnPropertyChanged()
        {
            //プロパティが変更された時に、編集モードならフラグを変更します。
            if (_isEditMode)
                _isPropertyChanged = true;
        }

        /// <summary>
        /// 更新開始イベントです。
        /// </summary>
        public override void BeginEdit()
        {
            // The base is called before the guard, so it sees every BeginEdit call, including
            // nested ones that are ignored below.
            base.BeginEdit();

            if (_isEditMode) return;

            _isEditMode = true;

            // Snapshots the values at the start of the edit so CancelEdit can put them back; a
            // second BeginEdit before the edit ends keeps this snapshot.
            beforeCorrectAfterEachWithoutTax = this.AfterProductEachWithoutTax;
            beforeCorrectAfterEachWithTax = this.AfterProductEachWithTax;

        }

        /// <summary>
        /// 更新キャンセルイベントです。
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();

            // Without a matching BeginEdit there is no snapshot to restore, so only the base
            // handles the call.
            if (!_isEditMode) return;

            // Edit mode is cleared before the restore, so the restoring setters do not set
            // _isPropertyChanged through OnPropertyChanged.
            _isEditMode = false;

            this.AfterProductEachWithoutTax = beforeCorrectAfterEachWithoutTax;
            this.AfterProductEachWithTax = beforeCorrectAfterEachWithTax;

            beforeCorrectAfterEachWithoutTax = null;
            beforeCorrectAfterEachWithTax = null;

        }

        /// <summary>
        /// 更新終了イベントです。
        /// </summary>
        public override void EndEdit()
        {
            base.EndEdit();

            // Edit mode is cleared unconditionally and the proposed prices are kept; only the
            // snapshot is dropped.
            _isEditMode = false;

            beforeCorrectAfterEachWithoutTax = null;
            beforeCorrectAfterEachWithTax = null;
        }

        #region 未使用のオーバーライド

        protected override void SetBindingProperty(Model.Product product)
        {
        }

        protected override void SetBindingProperty(Model.Product model, string propertyName)
        {
        }

        /// <summary>
        /// This returns true for every item, so any step the base gates on this method always runs.
        /// </summary>
        protected override bool IsRequiredCheckData()
        {
            return true;
        }

        /// <summary>
        /// The backup for cancelling comes from the beforeCorrect fields in BeginEdit and
        /// CancelEdit rather than from this hook and Restore, which are left empty.
        /// </summary>
        protected override void CreateBackup()
        {
        }

        protected override void Restore()
        {
        }

        protected override void GetBindingProperty()
        {
        }

        #endregion        

        /// <summary>
        /// 初期化処理のstaticです。
        /// </summary>
        static ProductUnitUpdateReconfirmViewProductItem()
        {
            //AfterEachWithoutTaxが変更があった際に、投げるプロパティ変更通知イベントのイベント引数を生成します。        	
            _afterEachWithoutTaxChangeArgs = ObservableHelper.CreateArgs<ProductUnitUpdateReconfirmViewProductItem>(x => x.AfterProductEachWithoutTax);

            //AfterEachWithTaxが変更があった際に、投げるプロパティ変更通知イベントのイベント引数を生成します。
            _afterEachWithTaxChangeArgs = ObservableHelper.CreateArgs<ProductUnitUpdateReconfirmViewProductItem>(x => x.AfterProductEachWithTax);

            //AfterEachWithoutTaxのプロパティ名を取得します。
            _afterEachWithoutTaxPropertyName = ObservableHelper.GetPropertyName<ProductUnitUpdateReconfirmViewProductItem>(x => x.AfterProductEachWithoutTax);

            //AfterEachWithTaxのプロパティ名を取得します。
            _afterEachWithTaxPropertyName = ObservableHelper.GetPropertyName<ProductUnitUpdateReconfirmViewProductItem>(x => x.AfterProductEachWithTax);

        }
    }
}
