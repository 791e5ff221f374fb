/*
 * Shows one Product in the detail panel, lets the user edit it, and writes the edits back on save.
 * SetDetailData copies a Product into bindable properties and rebuilds the tax-type drop-down from
 * the default and logically deleted lists. The TaxTypeId setter then refreshes the tax text and
 * enables or clears the tax-inclusive price. On save, GetInputData copies the properties into
 * SelectedModel and SaveEvent hands the model to its subscribers; a backup taken just before lets
 * Restore roll the model back if a subscriber throws. The Focus properties act as one-shot signals
 * to the view, and the edit and key commands use them to move focus.
 */
namespace Obtato.Seikyu.Presentation.List.ProductList
{
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.PresentationCore.Commands;

    /// <summary>
    /// 商品リストの詳細画面のViewModel
    /// </summary>
    public class ProductDetailViewModel : ListDetailViewModelBase<Product>
    {
        /// <summary>
        /// Rating control state. SetDetailData replaces the whole object, and OnIsEditModeChanged
        /// keeps it in step with edit mode.
        /// </summary>
        private ListDetailPartsRatingProperty _productRating;
        /// <summary>
        /// Set only when SetDetailData received a null model. Save and SaveCommandClick then pass a
        /// null view model and true in the event arguments, and CancelCommandClick clears the flag.
        /// </summary>
        private bool _isNewMode;

        private string _productCode;
        /// <summary>
        /// Each property caches its PropertyChangedEventArgs in a static field, so one instance per
        /// property is built for the type and reused on every notification.
        /// </summary>
        private static PropertyChangedEventArgs _productCodeChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductCode);
        /// <summary>
        /// 品番。
        /// </summary>
        public string ProductCode
        {
            get { return _productCode; }
            set
            {
                // An unchanged value returns early, so assigning the same text raises no
                // notification; the other value setters follow the same rule.
                if (ProductCode == value) return;
                _productCode = value;
                NotifyPropertyChanged(_productCodeChangedArgs);
            }
        }

        private string _productName;
        private static PropertyChangedEventArgs _productNameChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductName);
        /// <summary>
        /// 商品名。
        /// </summary>
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (ProductName == value) return;
                _productName = value;
                NotifyPropertyChanged(_productNameChangedArgs);
            }
        }

        private string _productNameKana;
        private static PropertyChangedEventArgs _productNameKanaChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductNameKana);
        /// <summary>
        /// 商品名(カタカナ)。
        /// </summary>
        public string ProductNameKana
        {
            get { return _productNameKana; }
            set
            {
                if (ProductNameKana == value) return;
                _productNameKana = value;
                NotifyPropertyChanged(_productNameKanaChangedArgs);
            }
        }

        private string _productUnit;
        private static PropertyChangedEventArgs _productUnitChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductUnit);
        /// <summary>
        /// 単位。
        /// </summary>
        public string ProductUnit
        {
            get { return _productUnit; }
            set
            {
                if (ProductUnit == value) return;
                _productUnit = value;
                NotifyPropertyChanged(_productUnitChangedArgs);
            }
        }

        private decimal? _productEach;
        private static PropertyChangedEventArgs _productEachChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductEach);
        /// <summary>
        /// 単価(税抜)。
        /// </summary>
        public decimal? ProductEach
        {
            get { return _productEach; }
            set
            {
                // Null means no price was entered; two nulls compare equal, so the notification is
                // skipped.
                if (ProductEach == value) return;
                _productEach = value;
                NotifyPropertyChanged(_productEachChangedArgs);
            }
        }

        private decimal? _productEachWithTax;
        private static PropertyChangedEventArgs _productEachWithTaxChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductEachWithTax);
        /// <summary>
        /// 単価(税込)。
        /// </summary>
        public decimal? ProductEachWithTax
        {
            get { return _productEachWithTax; }
            set
            {
                if (ProductEachWithTax == value) return;
                _productEachWithTax = value;
                NotifyPropertyChanged(_productEachWithTaxChangedArgs);
            }
        }

        private static PropertyChangedEventArgs _productRatingChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductRating);
        /// <summary>
        /// 商品評価
        /// </summary>
        public ListDetailPartsRatingProperty ProductRating
        {
            get { return _productRating; }
            set
            {
                // There is no equality check here, so every assignment raises a notification, even
                // of the same instance.
                _productRating = value;
                NotifyPropertyChanged(_productRatingChangedArgs);
            }
        }

        private string _productTaxTypeText;
        private static PropertyChangedEventArgs _productTaxTypeTextChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductTaxTypeText);
        /// <summary>
        /// 課税区分の選択状態を表示するテキストを表す値を取得します。
        /// </summary>
        public string ProductTaxTypeText
        {
            get
            {
                return _productTaxTypeText;
            }
            // Private: only the TaxTypeId setter writes this, using the DisplayName of the
            // selected drop-down item.
            private set
            {
                if (ProductTaxTypeText == value) return;
                _productTaxTypeText = value;
                NotifyPropertyChanged(_productTaxTypeTextChangedArgs);
            }
        }

        /// <summary>
        /// Readonly so that bindings keep one collection object; SetDetailData clears and refills
        /// it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<TaxTypeItem> _taxTypeDropDownItemList = new ObservableCollection<TaxTypeItem>();
        /// <summary>
        /// 課税タイプ
        /// </summary>
        public ObservableCollection<TaxTypeItem> TaxTypeDropDownItemList
        {
            get { return _taxTypeDropDownItemList; }
        }

        private Guid _taxTypeId;
        private static PropertyChangedEventArgs _taxTypeIdChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.TaxTypeId);
        /// <summary>
        /// 課税区分IDを取得または設定します。
        /// </summary>
        public Guid TaxTypeId
        {
            get { return _taxTypeId; }

            set
            {
                if (_taxTypeId == value) return;
                // The old ID is kept so that a placeholder item for it can be dropped once the new
                // type is in place.
                var oldTaxTypeId = _taxTypeId;
                _taxTypeId = value;
                NotifyPropertyChanged(_taxTypeIdChangedArgs);
                // First throws if no drop-down item has this ID, so the list must be rebuilt for
                // the product before TaxTypeId is assigned, which SetDetailData does.
                ProductTaxTypeText = TaxTypeDropDownItemList.First(x => x.TaxTypeId == _taxTypeId).DisplayName;

                // Runs after the text update so the tax-inclusive field is enabled, or cleared and
                // disabled, for the new type.
                OnProductTaxTypeSelectedItemChanged(_taxTypeId);

                // Example: CreateDropDownList puts a placeholder at the top for a product whose
                // tax type is in neither list. If the old item has an empty DisplayName and a
                // deleted model, choosing another type removes it, so it cannot be picked again.
                var logicalDeleteTaxType = TaxTypeDropDownItemList.AsEnumerable().FirstOrDefault(x => x.TaxTypeId == oldTaxTypeId);
                //以前選択されていた表示名のない削除済み課税区分はリストから取り除く
                if (logicalDeleteTaxType != null &&
                    string.IsNullOrEmpty(logicalDeleteTaxType.DisplayName) &&
                    logicalDeleteTaxType.Model.Deleted)
                {
                    TaxTypeDropDownItemList.Remove(logicalDeleteTaxType);
                }
            }
        }

        /// <summary>
        /// 商品情報の選択されているViewModelプロパティの値に対するPropertyChanged
        /// </summary>
        /// <param name="sender">イベントを発火させたモデル</param>
        /// <param name="e">イベント引数</param>
        private void SelectedModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While editing, outside changes to the model are not pushed into the rating the user
            // is changing.
            if (IsEditMode) return;
            if (e.PropertyName == "Rating" || e.PropertyName == "UserDefined")
            {
                // Only Rating and UserDefined changes refresh the display; the second argument is
                // the auto-rating flag, the inverse of UserDefined.
                this.ProductRating.UpdateRatingDisplay(SelectedModel.Rating, !SelectedModel.UserDefined);
            }
        }

        private string _productMemo;
        private static PropertyChangedEventArgs _productMemoChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductMemo);
        /// <summary>
        /// 備考。
        /// </summary>
        public string ProductMemo
        {
            get
            {
                return _productMemo;
            }
            set
            {
                if (ProductMemo == value) return;
                _productMemo = value;
                NotifyPropertyChanged(_productMemoChangedArgs);
            }
        }

        private string _productUpdateDate;
        private static PropertyChangedEventArgs _productUpdateDateChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductUpdateDate);
        /// <summary>
        /// 更新日時
        /// </summary>
        public string ProductUpdateDate
        {
            get { return _productUpdateDate; }
            set
            {
                if (ProductUpdateDate == value) return;
                _productUpdateDate = value;
                NotifyPropertyChanged(_productUpdateDateChangedArgs);
            }
        }

        private string _productCreateDate;
        private static PropertyChangedEventArgs _productCreateDateChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductCreateDate);
        /// <summary>
        /// 作成日時。
        /// </summary>
        public string ProductCreateDate
        {
            get { return _productCreateDate; }

            set
            {
                if (ProductCreateDate == value) return;
                _productCreateDate = value;
                NotifyPropertyChanged(_productCreateDateChangedArgs);
            }
        }

        private bool _productCodeFocus;
        private static PropertyChangedEventArgs _productCodeFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductCodeFocus);
        /// <summary>
        /// 品番がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductCodeFocus
        {
            get
            {
                return _productCodeFocus;
            }

            set
            {
                if (ProductCodeFocus == value) return;
                _productCodeFocus = value;
                NotifyPropertyChanged(_productCodeFocusChangedArgs);
                // Reset right after notifying. The view reads true during the notification, and
                // the field then goes back to false. The next assignment of true therefore
                // notifies again, while assigning false does nothing. Every other Focus property
                // here works the same way.
                _productCodeFocus = false;
            }
        }

        private bool _productNameFocus;
        private static PropertyChangedEventArgs _productNameFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductNameFocus);
        /// <summary>
        /// 商品名がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductNameFocus
        {
            get
            {
                return _productNameFocus;
            }

            set
            {
                if (ProductNameFocus == value) return;
                _productNameFocus = value;
                NotifyPropertyChanged(_productNameFocusChangedArgs);
                _productNameFocus = false;
            }
        }

        private bool _productNameKanaFocus;
        private static PropertyChangedEventArgs _productNameKanaFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductNameKanaFocus);
        /// <summary>
        /// 商品名(カタカナ)がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductNameKanaFocus
        {
            get
            {
                return _productNameKanaFocus;
            }

            set
            {
                if (ProductNameKanaFocus == value) return;
                _productNameKanaFocus = value;
                NotifyPropertyChanged(_productNameKanaFocusChangedArgs);
                _productNameKanaFocus = false;
            }
        }

        private bool _productUnitFocus;
        private static PropertyChangedEventArgs _productUnitFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductUnitFocus);
        /// <summary>
        /// 単位がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductUnitFocus
        {
            get
            {
                return _productUnitFocus;
            }

            set
            {
                if (ProductUnitFocus == value) return;
                _productUnitFocus = value;
                NotifyPropertyChanged(_productUnitFocusChangedArgs);
                _productUnitFocus = false;
            }
        }

        private bool _productEachFocus;
        private static PropertyChangedEventArgs _productEachFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductEachFocus);
        /// <summary>
        /// 単価(税抜)がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductEachFocus
        {
            get
            {
                return _productEachFocus;
            }

            set
            {
                if (ProductEachFocus == value) return;
                _productEachFocus = value;
                NotifyPropertyChanged(_productEachFocusChangedArgs);
                _productEachFocus = false;
            }
        }

        private bool _productEachWithTaxFocus;
        private static PropertyChangedEventArgs _productEachWithTaxFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductEachWithTaxFocus);
        /// <summary>
        /// 単価(税込)がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductEachWithTaxFocus
        {
            get
            {
                return _productEachWithTaxFocus;
            }

            set
            {
                if (ProductEachWithTaxFocus == value) return;
                _productEachWithTaxFocus = value;
                NotifyPropertyChanged(_productEachWithTaxFocusChangedArgs);
                _productEachWithTaxFocus = false;
            }
        }

        private bool _productTaxTypeTextFocus;
        private static PropertyChangedEventArgs _productTaxTypeTextFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductTaxTypeTextFocus);
        /// <summary>
        /// 課税区分の選択状態を表示するテキストがフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductTaxTypeTextFocus
        {
            get
            {
                return _productTaxTypeTextFocus;
            }

            set
            {
                if (ProductTaxTypeTextFocus == value) return;
                _productTaxTypeTextFocus = value;
                NotifyPropertyChanged(_productTaxTypeTextFocusChangedArgs);
                _productTaxTypeTextFocus = false;
            }
        }

        private bool _productMemoFocus;
        private static PropertyChangedEventArgs _productMemoFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductMemoFocus);
        /// <summary>
        /// 備考がフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool ProductMemoFocus
        {
            get
            {
                return _productMemoFocus;
            }

            set
            {
                if (ProductMemoFocus == value) return;
                _productMemoFocus = value;
                NotifyPropertyChanged(_productMemoFocusChangedArgs);
                _productMemoFocus = false;
            }
        }

        private bool _cancelFocus;
        private static PropertyChangedEventArgs _cancelFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.CancelFocus);
        /// <summary>
        /// キャンセルボタンがフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool CancelFocus
        {
            get
            {
                return _cancelFocus;
            }

            set
            {
                if (CancelFocus == value) return;
                _cancelFocus = value;
                NotifyPropertyChanged(_cancelFocusChangedArgs);
                _cancelFocus = false;
            }
        }

        private bool _productEachWithTaxEnabled;
        private static PropertyChangedEventArgs _productEachWithTaxEnabledChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.ProductEachWithTaxEnabled);
        /// <summary>
        /// 単価(税込)が入力できるかを取得または設定する。
        /// ViewとViewModel 間の通知のみに使用される。
        /// </summary>
        public bool ProductEachWithTaxEnabled
        {
            get
            {
                return _productEachWithTaxEnabled;
            }

            set
            {
                if (ProductEachWithTaxEnabled == value) return;
                _productEachWithTaxEnabled = value;
                // Unlike the Focus properties, this keeps its value;
                // OnProductTaxTypeSelectedItemChanged sets it.
                NotifyPropertyChanged(_productEachWithTaxEnabledChangedArgs);
            }
        }

        private bool _saveFocus;
        private static PropertyChangedEventArgs _saveFocusChangedArgs = ObservableHelper.CreateArgs<ProductDetailViewModel>(x => x.SaveFocus);
        /// <summary>
        /// 保存ボタンがフォーカスされた場合真が設定されます。
        /// ViewとViewModel間の通知のみに使用される。
        /// </summary>
        public bool SaveFocus
        {
            get
            {
                return _saveFocus;
            }

            set
            {
                if (SaveFocus == value) return;
                _saveFocus = value;
                NotifyPropertyChanged(_saveFocusChangedArgs);
                _saveFocus = false;
            }
        }

        private SimpleCommand<object, EventToCommandArgs> _keyDownCommand;
        /// <summary>
        /// キーが押下された時に実行されるコマンドを取得する
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> KeyDownCommand
        {
            get
            {
                // The command is built on first read and reused afterwards, so bindings always get
                // the same instance.
                if (_keyDownCommand != null)
                {
                    return _keyDownCommand;
                }
                _keyDownCommand = new SimpleCommand<object, EventToCommandArgs>(OnKeyDown);
                return _keyDownCommand;
            }
        }

        private ProductViewModel _selectedViewModel;
        /// <summary>
        /// 詳細を表示する商品が格納されたViewModelを取得または設定します
        /// </summary>
        public ProductViewModel SelectedViewModel
        {
            get { return _selectedViewModel; }
            set
            {
                // Detach from the previous model first, so that only the current model's changes
                // reach SelectedModel_PropertyChanged.
                if (SelectedModel != null)
                {
                    // 以前ハンドルしていたイベントをアンハンドル
                    SelectedModel.PropertyChanged -= SelectedModel_PropertyChanged;
                }

                _selectedViewModel = value;
                // SelectedModel follows the view model's Model, and the new model is subscribed
                // right after.
                SelectedModel = _selectedViewModel.Model;

                // 新しいイベントをハンドル
                SelectedModel.PropertyChanged += SelectedModel_PropertyChanged;
            }
        }

        /// <summary>
        /// 初期課税区分のドロップダウンリストを取得する
        /// </summary>
        public List<TaxTypeItem> DefaultTaxTypeDropDownItemList { get; private set; }
        
        /// <summary>
        /// 論理削除タイプのドロップダウンリストを取得する
        /// </summary>
        public List<TaxTypeItem> LogicalDeleteTaxTypeDropDownItemList { get; private set; }

        /// <summary>
        /// 保存時に発生するイベント
        /// </summary>
        public event EventHandler<DetailPanelEditEventArgs<ProductViewModel>> SaveEvent;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="product">商品情報。</param>
        /// <param name="isEdit">編集モード</param>
        /// <param name="defaultTaxTypeDropDownItemList">初期課税区分リスト</param>
        /// <param name="logicalDeleteTaxTypeDropDownItemList">論理削除済課税区分リスト</param>
        public ProductDetailViewModel(Product product, bool isEdit, IEnumerable<TaxTypeItem> defaultTaxTypeDropDownItemList, IEnumerable<TaxTypeItem> logicalDeleteTaxTypeDropDownItemList)
        {
            // Both lists are required. The defaults supply the initial tax type and the drop-down
            // base; the deleted list supplies items for products that still use a retired type.
            if (defaultTaxTypeDropDownItemList == null) throw new ArgumentNullException("defaultTaxTypeDropDownItemList");
            if (logicalDeleteTaxTypeDropDownItemList == null) throw new ArgumentNullException("logicalDeleteTaxTypeDropDownItemList");

            // ToList copies each sequence into a new list, so the view model holds its own list
            // objects.
            DefaultTaxTypeDropDownItemList = defaultTaxTypeDropDownItemList.ToList();
            LogicalDeleteTaxTypeDropDownItemList = logicalDeleteTaxTypeDropDownItemList.ToList();

            // 商品情報がNullの場合、空のインスタンスを作成する。
            // デフォルトの課税区分は一番上に定義されているものを使用する。
            if (product == null)
            {
                product = new Product();
                product.EachWithoutTax = null;
                product.EachWithTax = null;
                // ElementAt(0) throws on an empty default list, so at least one default tax type
                // is needed when no product is given.
                product.TaxTypeID = DefaultTaxTypeDropDownItemList.ElementAt(0).TaxTypeId;

                TaxTypeDropDownItemList.Clear();
                DefaultTaxTypeDropDownItemList.ForEach(TaxTypeDropDownItemList.Add);
            }

            // Initialize comes from the base class. SetDetailData then takes SelectedModel and
            // IsEditMode from the base rather than from the constructor arguments.
            Initialize(product, isEdit);
            SetDetailData(this.SelectedModel, this.IsEditMode);
        }

        /// <summary>
        /// 商品情報
        /// </summary>
        public override void SetDetailData(Product model, bool isEdit)
        {
            // A null model means a new product: a blank Product with the first default tax type is
            // shown and _isNewMode is set.
            Product inputModel = model;
            _isNewMode = false;
            if (inputModel == null)
            {
                inputModel = new Product();
                inputModel.TaxTypeID = DefaultTaxTypeDropDownItemList.First().TaxTypeId;
                _isNewMode = true;
            }

            // With a running WPF application, the collection is rebuilt through the UI dispatcher,
            // since a bound ObservableCollection must be changed on that thread. Without one, the
            // else branch rebuilds it directly.
            if (Application.Current != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                dispatcher.Invoke(() =>
                {
                    TaxTypeDropDownItemList.Clear();
                    CreateDropDownList(inputModel.TaxTypeID).ForEach(TaxTypeDropDownItemList.Add);
                });
            }
            else //単体テスト用の救済
            {
                TaxTypeDropDownItemList.Clear();
                CreateDropDownList(inputModel.TaxTypeID).ForEach(TaxTypeDropDownItemList.Add);
            }

            // The drop-down is already rebuilt at this point, which the TaxTypeId assignment below
            // relies on.
            ProductCode = inputModel.ProductCode;
            ProductName = inputModel.ProductName;
            ProductNameKana = inputModel.ProductKana;
            ProductUnit = inputModel.Unit;
            ProductEach = inputModel.EachWithoutTax;
            ProductEachWithTax = inputModel.EachWithTax;
            TaxTypeId = inputModel.TaxTypeID;
            // A new rating object is created each time. Auto rating is the inverse of UserDefined,
            // and the frecency score is passed along.
            ProductRating = new ListDetailPartsRatingProperty(inputModel.Rating, isEdit, !inputModel.UserDefined, inputModel.FrecencyScore);
            ProductMemo = inputModel.Memo;
            // Dates are shown as year/month/day plus a 24-hour time with no leading zero on the
            // hour, using the invariant culture.
            ProductUpdateDate = inputModel.DateUpdated.ToString("yyyy/MM/dd H:mm", CultureInfo.InvariantCulture);
            ProductCreateDate = inputModel.DateCreated.ToString("yyyy/MM/dd H:mm", CultureInfo.InvariantCulture);

            // Raised explicitly because the TaxTypeId setter returns early when the ID is
            // unchanged, and the view must still re-read it after the drop-down was refilled.
            NotifyPropertyChanged(_taxTypeIdChangedArgs);

            // A product without a name shows no creation or update time.
            if (string.IsNullOrEmpty(inputModel.ProductName))
            {
                ProductUpdateDate = string.Empty;
                ProductCreateDate = string.Empty;
            }

            // Initialize runs again with the model actually shown, and IsEditMode is set last.
            Initialize(inputModel, isEdit);
            IsEditMode = isEdit;
        }

        /// <summary>
        /// 課税区分リストのボックスリストを作成する。
        /// 論理削除された課税区分は対象者だけに存在するように調整する
        /// </summary>
        /// <param name="productTaxTypeId">商品の課税区分ID。</param>
        /// <returns>調整済作成課税区分リスト。</returns>
        private List<TaxTypeItem> CreateDropDownList(Guid productTaxTypeId)
        {
            // Starts from a copy of the defaults so the stored default list is never changed.
            var newList = DefaultTaxTypeDropDownItemList.ToList();
            // Example: with defaults [A, B] and deleted [D], ID D gives [D, A, B], ID A gives [A,
            // B], and an ID X found in neither list gives [placeholder X, A, B].
            if (LogicalDeleteTaxTypeDropDownItemList.Any(x => x.TaxTypeId == productTaxTypeId))
            {
                // 論理削除対象が存在する場合は、表示上位置が分からなくなるので表示順を固定して一番上に設定する
                newList.Insert(0, LogicalDeleteTaxTypeDropDownItemList.First(x => x.TaxTypeId == productTaxTypeId));
            }
            //もし現リストになくて、論理削除対象にもない場合は、DXN同期削除対象として表示する
            if (!DefaultTaxTypeDropDownItemList.Any(x => x.TaxTypeId == productTaxTypeId) &&
                !LogicalDeleteTaxTypeDropDownItemList.Any(x => x.TaxTypeId == productTaxTypeId))
            {
                // The placeholder carries the product's ID, so First in the TaxTypeId setter finds
                // it; it has OrderNo -1, an empty Name and Deleted set.
                newList.Insert(0, new TaxTypeItem(
                    new TaxType()
                    {
                        OrderNo = -1,
                        Deleted = true,
                        Name = string.Empty,
                        CanChange = true,
                        ID = productTaxTypeId
                    }));
            }

            return newList;
        }

        /// <summary>
        /// 入力された値が全て正しいかどうか。
        /// </summary>
        /// <returns>入力された値が全て正しい場合 true 、それ以外は false 。</returns>
        public override bool IsRequiredDataValid()
        {
            // Trim makes a whitespace-only name count as empty: "  " becomes "" and the check
            // fails.
            return !string.IsNullOrEmpty(ProductName.Trim());
        }

        /// <summary>
        /// 入力された値で商品情報を更新します。
        /// </summary>
        /// <returns>保存処理が成功した場合真を。失敗した場合は偽を返します。</returns>
        public override bool Save()
        {
            // The backup is taken from the model before GetInputData overwrites it, so Restore can
            // put back the values from before the edit.
            CreateBackup();
            GetInputData();
            // With no subscribers, the edits stay only in the model and the method still returns
            // true.
            if (this.SaveEvent != null)
            {
                // For a new product the view model slot is null and the flag is true; otherwise
                // the current view model is passed.
                DetailPanelEditEventArgs<ProductViewModel> eventArgs =
                    new DetailPanelEditEventArgs<ProductViewModel>(_isNewMode ? null : this.SelectedViewModel, _isNewMode);
                try
                {
                    // The sender is the model itself, which already holds the edited values.
                    this.SaveEvent(this.SelectedModel, eventArgs);
                }
                catch
                {
                    // Any exception from a subscriber is caught, the model is rolled back, and
                    // false is returned.
                    Restore();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 保存ボタンを押しようとしたときの処理
        /// </summary>
        /// <param name="sender">コマンドのパラメータ</param>
        protected override void SaveCommandClick(object sender)
        {
            // Checks run in order: product name first, then tax type text. The first failure shows
            // the G906 dialog with that field's label and moves focus to the field.
            if (!this.IsRequiredDataValid())
            {
                this.DialogService.ShowG906("商品名");
                ProductNameFocus = true;
                return;
            }

            if (string.IsNullOrEmpty(ProductTaxTypeText))
            {
                this.DialogService.ShowG906("課税区分");
                ProductTaxTypeTextFocus = true;
                return;
            }

            // SaveFocus moves focus to the save button before the save runs.
            SaveFocus = true;
            Logger.Info("詳細保存");

            CreateBackup();
            // Unlike Save, the event arguments are built before GetInputData, but from the same
            // _isNewMode and SelectedViewModel values.
            DetailPanelEditEventArgs<ProductViewModel> eventArgs =
                new DetailPanelEditEventArgs<ProductViewModel>(_isNewMode ? null : this.SelectedViewModel, _isNewMode);

            GetInputData();

            var isSucceeded = false;
            // isSucceeded stays false when nobody subscribes to SaveEvent, so the panel then stays
            // in edit mode.
            if (this.SaveEvent != null)
            {
                try
                {
                    this.SaveEvent(this.SelectedModel, eventArgs);
                    isSucceeded = true;
                }
                catch
                {
                    isSucceeded = false;
                    // On failure the model is rolled back and edit mode is kept.
                    Restore();
                }
            }

            if (isSucceeded)
            {
                IsEditMode = false;
            }
        }

        /// <summary>
        /// キャンセルボタンを押しようとしたときの処理
        /// </summary>
        /// <param name="sender">コマンドのパラメータ</param>
        protected override void CancelCommandClick(object sender)
        {
            // The base cancel runs first, then the new-product flag is cleared.
            base.CancelCommandClick(sender);
            _isNewMode = false;
            // 新規商品入力を途中でキャンセルされた場合、カウント画面に遷移する
            if (string.IsNullOrEmpty(this.SelectedModel.ProductName))
            {
                // The check above reads the model's ProductName, not the ProductName property
                // being edited.
                this.IsCountView = true;
                this.IsAllCount = true;
            }
        }

        /// <summary>
        /// 保存コマンドが実行可能かどうかを検証する。
        /// </summary>
        /// <param name="sender">コマンドのパラメータ</param>
        /// <returns>実行可能な場合は true 、それ以外は false を返す</returns>
        protected override bool IsEnableExecuteSave(object sender)
        {
            // ret is true only when every text field is empty after trimming, the rating is
            // automatic and both prices are null, and save is then disabled. Example: entering
            // only a memo makes ret false, so save is enabled. The tax type plays no part in this
            // check.
            var ret = string.IsNullOrEmpty(ProductCode.Trim()) &&
                   string.IsNullOrEmpty(ProductName.Trim()) &&
                   string.IsNullOrEmpty(ProductNameKana.Trim()) &&
                   string.IsNullOrEmpty(ProductUnit.Trim()) &&
                   ProductRating.IsAutoRating &&
                   !ProductEach.HasValue &&
                   !ProductEachWithTax.HasValue &&
                   string.IsNullOrEmpty(ProductMemo.Trim());
            return !ret;
        }

        /// <summary>
        /// 入力された値で編集対象商品を更新します。
        /// </summary>
        protected override void GetInputData()
        {
            // Copies each editable property into SelectedModel; the date fields are not written
            // here.
            SelectedModel.ProductCode = ProductCode;
            SelectedModel.ProductName = ProductName;
            SelectedModel.ProductKana = ProductNameKana;
            SelectedModel.Unit = ProductUnit;
            SelectedModel.EachWithoutTax = ProductEach;
            SelectedModel.EachWithTax = ProductEachWithTax;
            SelectedModel.TaxTypeID = TaxTypeId;
            SelectedModel.Rating = ProductRating.Value;
            // UserDefined is stored as the inverse of the rating's auto flag, which matches how
            // SetDetailData and SelectedModel_PropertyChanged read it.
            SelectedModel.UserDefined = !ProductRating.IsAutoRating;
            SelectedModel.Memo = ProductMemo;
        }

        /// <summary>
        /// 編集モードが変更された際に行われる処理。
        /// </summary>
        /// <param name="newValue">新しい編集モードを示す。</param>
        protected override void OnIsEditModeChanged(bool newValue)
        {
            // Keeps the rating control's own edit state in step with the panel.
            ProductRating.IsEditMode = newValue;
        }

        /// <summary>
        /// 編集モードに変更するコマンドが実行されたときの処理。
        /// </summary>
        /// <param name="param">コマンドのパラメータ</param>
        protected override void ChangeEditCommandExecute(object param)
        {
            if (IsEditMode) return;//編集モードであった場合は編集対象のフォーカスは行わない

            // The base command runs before any focus change.
            base.ChangeEditCommandExecute(param);

            //クリックされたパーツをフォーカスする。

            string targetDock = (param as EventToCommandArgs).CommandParameter as string;
            // Focus goes to the cancel button first, then moves below to the clicked field if the
            // panel is in edit mode.
            CancelFocus = true;

            // 編集モードであることの確認。キャンセルボタンを押して、編集モードから脱出した場合にIsEditModeがfalseになり
            // そのままFocus処理を行うと編集モードでないのにTextboxがアクティブになった状態になってしまう。
            if (!IsEditMode) return;

            // The command parameter names the clicked area. The rating area focuses the product
            // code, and an unknown name leaves focus on the cancel button.
            switch (targetDock)
            {
                case "ProductCode":
                case "ProductRating":
                    ProductCodeFocus = true;
                    break;
                case "ProductName":
                    ProductNameFocus = true;
                    break;
                case "ProductNameKana":
                    ProductNameKanaFocus = true;
                    break;
                case "ProductUnit":
                    ProductUnitFocus = true;
                    break;
                case "ProductEach":
                    ProductEachFocus = true;
                    break;
                case "ProductEachWithTax":
                    ProductEachWithTaxFocus = true;
                    break;
                case "ProductTaxTypeText":
                    ProductTaxTypeTextFocus = true;
                    break;
                case "ProductMemo":
                    ProductMemoFocus = true;
                    break;
            }
        }

        /// <summary>
        /// 課税区分が変えられたとき、 税抜き・税込の値を見直す
        /// </summary>
        /// <param name="taxTypeId">課税区分のID</param>
        private void OnProductTaxTypeSelectedItemChanged(Guid taxTypeId)
        {
            // Resolved from the Unity container on every call, not cached.
            var taxTypeUtil = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.DataSourceUtlities.ITaxTypeUtility>();

            // Example: switching to the tax-exemption type clears the tax-inclusive price and
            // disables its field, while any other type re-enables the field and leaves the price
            // as it is. The tax-exclusive price is never changed here.
            if (taxTypeId == taxTypeUtil.GetTaxExemptionTaxType().ID)
            {
                ProductEachWithTax = null;
                ProductEachWithTaxEnabled = false;
            }
            else
            {
                ProductEachWithTaxEnabled = true;
            }
        }

        #region 復帰必要なデータのバックアップと復元処理

        // 各要素のバックアップ
        private string _backupProductCode = string.Empty;
        /// <summary>
        /// Snapshot of the model, written by CreateBackup and read only by Restore.
        /// </summary>
        private string _backupProductName = string.Empty;
        private string _backupProductKana = string.Empty;
        private string _backupUnit = string.Empty;
        private decimal? _backupEachWithTax;
        private decimal? _backupEachWithoutTax;
        private Guid _backupTaxTypeId;
        private string _backupMemo = string.Empty;
        private int _backupRating;
        private bool _backupUserDefined;
        /// <summary>
        /// GetInputData never sets DateUpdated; backing it up lets Restore undo any change made to
        /// it during a failed save.
        /// </summary>
        private DateTime _backupDateUpdated;

        /// <summary>
        /// 保存できなかった時に元に戻す必要がある要素をバックアップする。
        /// </summary>
        private void CreateBackup()
        {
            // Reads from the model, not from the view model's properties, so it captures the state
            // before the edit is applied.
            _backupProductCode = this.SelectedModel.ProductCode;
            _backupProductName = this.SelectedModel.ProductName;
            _backupProductKana = this.SelectedModel.ProductKana;
            _backupUnit = this.SelectedModel.Unit;
            _backupEachWithTax = this.SelectedModel.EachWithTax;
            _backupEachWithoutTax = this.SelectedModel.EachWithoutTax;
            _backupTaxTypeId = this.SelectedModel.TaxTypeID;
            _backupMemo = this.SelectedModel.Memo;
            _backupRating = this.SelectedModel.Rating;
            _backupUserDefined = this.SelectedModel.UserDefined;
            _backupDateUpdated = this.SelectedModel.DateUpdated;
        }

        /// <summary>
        /// 保存できなかったデータをもとに戻す。
        /// </summary>
        private void Restore()
        {
            // Writes each backed-up field back to the same model; DateCreated is not part of the
            // backup.
            this.SelectedModel.ProductCode = _backupProductCode;
            this.SelectedModel.ProductName = _backupProductName;
            this.SelectedModel.ProductKana = _backupProductKana;
            this.SelectedModel.Unit = _backupUnit;
            this.SelectedModel.EachWithTax = _backupEachWithTax;
            this.SelectedModel.EachWithoutTax = _backupEachWithoutTax;
            this.SelectedModel.TaxTypeID = _backupTaxTypeId;
            this.SelectedModel.Memo = _backupMemo;
            this.SelectedModel.Rating = _backupRating;
            this.SelectedModel.UserDefined = _backupUserDefined;
            this.SelectedModel.DateUpdated = _backupDateUpdated;
        }
        #endregion

        /// <summary>
        /// キー入力イベント発生時に動作するメソッド
        /// </summary>
        /// <param name="args">イベントから渡される引数</param>
        private void OnKeyDown(EventToCommandArgs args)
        {
            // Null arguments, missing event data or a missing control name end the handler with no
            // action.
            if (args == null) return;
            if (args.EventArgs == null) return;
            var controlName = args.CommandParameter as string;
            if (string.IsNullOrEmpty(controlName)) return;
            KeyEventArgs keyEventArgs = args.EventArgs as KeyEventArgs;
            // Shift must be the only modifier, so Ctrl+Shift+Tab and other combinations are left
            // to normal navigation.
            if (Keyboard.Modifiers == ModifierKeys.Shift && keyEventArgs.Key == Key.Tab)
            {
                //単価(税抜き)で Shift + Tabが押されると、単価(税込み)を飛ばして単位に移る
                if (controlName == "ProductEach")
                {
                    ProductUnitFocus = true;
                    // Handled stops the default tab navigation, so the manual focus move takes
                    // effect.
                    keyEventArgs.Handled = true;
                }
                //単価(税込み)で Shift + Tabが押されると、単価(税抜き)に移る
                else if (controlName == "ProductEachWithTax")
                {
                    // The same Handled step applies here.
                    ProductEachFocus = true;
                    keyEventArgs.Handled = true;
                }
            }
        }
    }
}
