/*
 * Backs a WPF panel that changes the unit prices of the selected products in bulk, in one of three
 * modes: move the tax rate, add a fixed amount, or apply a percentage. The mode flags and
 * price-target flags are kept consistent by their setters, and CanSave checks that the inputs in
 * the active mode are in range. Save picks a transform for the active mode and runs it over each
 * product from Selectable. It then hands the results to a confirmation dialog and hides the panel
 * only if that dialog returns true. Rounding always uses the chosen RoundType and RoundDigits
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Unity;
using Unity.Injection;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.Model.Helpers;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// View model for the bulk unit-price panel; the panel counts as open while IsVisible is true,
    /// and ClosePanel and UpdateStatus clear that flag.
    /// </summary>
    public class ProductUnitUpdateViewModel : ViewModelBaseEX
    {
        /// <summary>
        /// Container used to resolve the tax-rate utility, the confirmation view model and the
        /// dialog service; it is set once in the constructor.
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        /// Filled by Unity as a property injection when the object is built through the container;
        /// Save uses it to warn about prices that are too large.
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Source of the selected products; it must be set before Save or UpdateStatus runs,
        /// because both read SelectedViewModels without a null check.
        /// </summary>
        public IProductViewModelSelectable Selectable { get; set; }

        #region プロパティ

        #region IsVisible

        private bool _isVisible;
        /// <summary>
        /// Each property caches one static PropertyChangedEventArgs instance, so each notification
        /// reuses it instead of allocating new arguments.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isVisibleChangedEventArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsVisible);
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Setters in this class return early on an equal value, so bindings see no
                // notification unless something actually changed.
                if (_isVisible == value) return;

                _isVisible = value;
                this.NotifyPropertyChanged(_isVisibleChangedEventArgs);
            }
        }

        #endregion

        #region SelectedInfoText

        private string _selectedInfoText;
        private static System.ComponentModel.PropertyChangedEventArgs _selectedInfoTextChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.SelectedInfoText);
        public string SelectedInfoText
        {
            get
            {
                return _selectedInfoText;
            }
            set
            {
                if (_selectedInfoText == value) return;
                _selectedInfoText = value;
                this.NotifyPropertyChanged(_selectedInfoTextChangedArgs);
            }
        }

        #endregion

        #region TaxRadioButtonFocus

        private bool _taxRadioButtonFocus;
        private static System.ComponentModel.PropertyChangedEventArgs _taxRadioButtonFocusChangedArgs =
           Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.TaxRadioButtonFocus);
        public bool TaxRadioButtonFocus
        {
            get
            {
                return _taxRadioButtonFocus;
            }
            set
            {
                if (_taxRadioButtonFocus == value) return;
                _taxRadioButtonFocus = value;
                this.NotifyPropertyChanged(_taxRadioButtonFocusChangedArgs);

                // The field drops back to false right after the notification, so the next
                // assignment of true passes the equality check and notifies again; the view
                // therefore gets a focus request each time true is assigned.
                _taxRadioButtonFocus = false;
            }
        }

        #endregion

        #region IsChangeTax

        bool _isChangeTax;
        private static System.ComponentModel.PropertyChangedEventArgs _isChangeTaxChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsChangeTax);
        public bool IsChangeTax
        {
            get
            {
                return _isChangeTax;
            }
            set
            {
                if (_isChangeTax == value) return;

                // The three mode flags are kept mutually exclusive: turning one on clears the
                // other two. Turning one off sets no other flag, so all three can be false, and
                // GetTransformFunction then throws NotSupportedException.
                if (value)
                {
                    IsChangeAmount = false;
                    IsChangeRate = false;
                }
                _isChangeTax = value;
                this.NotifyPropertyChanged(_isChangeTaxChangedArgs);

                // Tax mode always recomputes the tax-included price from the tax-excluded base, so
                // the target flags are forced to with-tax only.
                if (value)
                {
                    IsChangeEachWithoutTax = false;
                    IsChangeEachWithTax = true;
                }
            }
        }

        #endregion

        #region IsChangeAmount

        bool _isChangeAmount;
        private static System.ComponentModel.PropertyChangedEventArgs _isChangeAmountChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsChangeAmount);
        public bool IsChangeAmount
        {
            get
            {
                return _isChangeAmount;
            }
            set
            {
                if (_isChangeAmount == value) return;

                if (value)
                {
                    IsChangeTax = false;
                    IsChangeRate = false;
                }
                _isChangeAmount = value;
                this.NotifyPropertyChanged(_isChangeAmountChangedArgs);
            }
        }

        #endregion

        #region IsChangeRate

        bool _isChangeRate;
        private static System.ComponentModel.PropertyChangedEventArgs _isChangeRateChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsChangeRate);
        public bool IsChangeRate
        {
            get
            {
                return _isChangeRate;
            }
            set
            {
                if (_isChangeRate == value) return;

                if (value)
                {
                    IsChangeTax = false;
                    IsChangeAmount = false;
                }
                _isChangeRate = value;
                this.NotifyPropertyChanged(_isChangeRateChangedArgs);
            }
        }

        #endregion

        #region BeforeTaxRate

        /// <summary>
        /// Current tax rate in percent (for example 8); TransformByTax uses it to strip tax when a
        /// product has no tax-excluded price.
        /// </summary>
        decimal? _beforeTaxRate;
        private static System.ComponentModel.PropertyChangedEventArgs _beforeTaxRateChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.BeforeTaxRate);
        public decimal? BeforeTaxRate
        {
            get
            {
                return _beforeTaxRate;
            }
            set
            {
                if (_beforeTaxRate == value) return;

                _beforeTaxRate = value;
                this.NotifyPropertyChanged(_beforeTaxRateChangedArgs);
            }
        }

        #endregion

        #region AfterTaxRate

        /// <summary>
        /// New tax rate in percent (for example 10) that TransformByTax applies to the tax-excluded
        /// base.
        /// </summary>
        decimal? _afterTaxRate;
        private static System.ComponentModel.PropertyChangedEventArgs _afterTaxRateChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.AfterTaxRate);
        public decimal? AfterTaxRate
        {
            get
            {
                return _afterTaxRate;
            }
            set
            {
                if (_afterTaxRate == value) return;

                _afterTaxRate = value;
                this.NotifyPropertyChanged(_afterTaxRateChangedArgs);
            }
        }

        #endregion

        #region AmountOfChange

        /// <summary>
        /// Amount added to each targeted price in amount mode; it may be negative. CanSave limits
        /// it to four decimals and to the range from -99999999.9999 up to, but not including,
        /// 100000000.
        /// </summary>
        decimal? _amountOfChange;
        private static System.ComponentModel.PropertyChangedEventArgs _amountOfChangeChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.AmountOfChange);
        public decimal? AmountOfChange
        {
            get
            {
                return _amountOfChange;
            }
            set
            {
                if (_amountOfChange == value) return;

                _amountOfChange = value;
                this.NotifyPropertyChanged(_amountOfChangeChangedArgs);
            }
        }

        #endregion

        #region RateOfChange

        /// <summary>
        /// Percentage added to 100 in rate mode, so 10 scales prices by 1.1 and -10 by 0.9. CanSave
        /// limits it to two decimals and to the range from -999.99 up to, but not including, 1000.
        /// </summary>
        decimal? _rateOfChange;
        private static System.ComponentModel.PropertyChangedEventArgs _rateOfChangeChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.RateOfChange);
        public decimal? RateOfChange
        {
            get
            {
                return _rateOfChange;
            }
            set
            {
                if (_rateOfChange == value) return;

                _rateOfChange = value;
                this.NotifyPropertyChanged(_rateOfChangeChangedArgs);
            }
        }

        #endregion

        #region RoundDigits

        /// <summary>
        /// Holds one of the _roundDigitsList instances. The class shown defines no equality, so the
        /// setter's == compares references.
        /// </summary>
        ProductUnitUpdateViewModelRoundDigit _roundDigits;
        private static System.ComponentModel.PropertyChangedEventArgs _roundDigitsChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.RoundDigits);
        public ProductUnitUpdateViewModelRoundDigit RoundDigits
        {
            get
            {
                return _roundDigits;
            }
            set
            {
                if (_roundDigits == value) return;

                _roundDigits = value;
                this.NotifyPropertyChanged(_roundDigitsChangedArgs);
            }
        }

        /// <summary>
        /// Digit counts passed to RoundType.Round, in order from 4 down to -3. Each decimal label
        /// pairs with a count one less than the place it names, and the yen entries use negative
        /// counts.
        /// </summary>
        private readonly ProductUnitUpdateViewModelRoundDigit[] _roundDigitsList = new ProductUnitUpdateViewModelRoundDigit[]
        {
            new ProductUnitUpdateViewModelRoundDigit("小数第5位", 4),
            new ProductUnitUpdateViewModelRoundDigit("小数第4位", 3),
            new ProductUnitUpdateViewModelRoundDigit("小数第3位", 2),
            new ProductUnitUpdateViewModelRoundDigit("小数第2位", 1),
            new ProductUnitUpdateViewModelRoundDigit("小数第1位", 0),
            new ProductUnitUpdateViewModelRoundDigit("10円未満", -1),
            new ProductUnitUpdateViewModelRoundDigit("100円未満", -2),
            new ProductUnitUpdateViewModelRoundDigit("1000円未満", -3),
        };

        public IEnumerable<ProductUnitUpdateViewModelRoundDigit> RoundDigitsList { get { return _roundDigitsList; } }

        #endregion

        #region RoundType

        ProductUnitUpdateViewModelRoundType _roundType;
        private static System.ComponentModel.PropertyChangedEventArgs _roundTypeChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.RoundType);
        public ProductUnitUpdateViewModelRoundType RoundType
        {
            get
            {
                return _roundType;
            }
            set
            {
                if (_roundType == value) return;

                _roundType = value;
                this.NotifyPropertyChanged(_roundTypeChangedArgs);
            }
        }

        /// <summary>
        /// The three fraction-handling choices; the constructor selects the first entry,
        /// truncation, as the default.
        /// </summary>
        private readonly ProductUnitUpdateViewModelRoundType[] _roundTypeList = new ProductUnitUpdateViewModelRoundType[]
        {
            new ProductUnitUpdateViewModelRoundType("切り捨て", FractionHandling.Truncate),
            new ProductUnitUpdateViewModelRoundType("切り上げ", FractionHandling.Ceiling),
            new ProductUnitUpdateViewModelRoundType("四捨五入", FractionHandling.Round),
        };

        public IEnumerable<ProductUnitUpdateViewModelRoundType> RoundTypeList { get { return _roundTypeList; } }

        #endregion

        #region IsChangeEachWithoutTax

        /// <summary>
        /// When true, amount and rate modes recompute the tax-excluded price; when false, that
        /// price passes through unchanged.
        /// </summary>
        bool _isChangeEachWithoutTax;
        private static System.ComponentModel.PropertyChangedEventArgs _isChangeEachWithoutTaxChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsChangeEachWithoutTax);
        public bool IsChangeEachWithoutTax
        {
            get
            {
                return _isChangeEachWithoutTax;
            }
            set
            {
                if (_isChangeEachWithoutTax == value) return;

                _isChangeEachWithoutTax = value;
                this.NotifyPropertyChanged(_isChangeEachWithoutTaxChangedArgs);
            }
        }

        #endregion

        #region IsChangeEachWithTax

        /// <summary>
        /// When true, amount and rate modes recompute the tax-included price. Tax mode forces this
        /// flag on.
        /// </summary>
        bool _isChangeEachWithTax;
        private static System.ComponentModel.PropertyChangedEventArgs _isChangeEachWithTaxChangedArgs =
            Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<ProductUnitUpdateViewModel>(x => x.IsChangeEachWithTax);
        public bool IsChangeEachWithTax
        {
            get
            {
                return _isChangeEachWithTax;
            }
            set
            {
                if (_isChangeEachWithTax == value) return;

                _isChangeEachWithTax = value;
                this.NotifyPropertyChanged(_isChangeEachWithTaxChangedArgs);
            }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        #endregion

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Parameterless path used outside the container; it takes the container from
        /// UnitySingleton and defers to the injection constructor.
        /// </summary>
        public ProductUnitUpdateViewModel()
            : this(UnitySingleton.Instance.Container)
        { }

        /// <summary>
        /// The attribute makes Unity choose this overload when it builds the view model.
        /// </summary>
        [InjectionConstructor]
        public ProductUnitUpdateViewModel(
            IUnityContainer container)
        {
            this._container = container;
            // Setting IsChangeTax first also sets the price-target flags through its setter; the
            // explicit assignments below repeat those values.
            this.IsChangeTax = true;
            this.IsChangeAmount = false;
            this.IsChangeRate = false;
            var taxRateTypeUtility = container.Resolve<ITaxRateTypeUtility>();
            // Element 0 becomes the before rate and element 1 the after rate. If the utility
            // returns null, both rates stay null and CanSave rejects tax mode until the user
            // enters them.
            var taxRateTypes = taxRateTypeUtility.GetRecentAndPreviousTaxRateType(DateTime.Today, false);
            if (taxRateTypes != null)
            {
                this.BeforeTaxRate = taxRateTypes[0].TaxRate;
                this.AfterTaxRate = taxRateTypes[1].TaxRate;
            }
            this.AmountOfChange = null;
            this.RateOfChange = null;
            this.IsChangeEachWithoutTax = false;
            this.IsChangeEachWithTax = true;

            // First throws if no entry has RoundDigits 0; the list above contains exactly one such
            // entry.
            this.RoundDigits = _roundDigitsList.Where(o => o.RoundDigits == 0).First(); // 標準：小数第1位
            this.RoundType = _roundTypeList.First(); // 標準：切り捨て

            // CanSave is the predicate and Save the action; the command class decides when the
            // predicate is evaluated.
            this.SaveCommand = new SimpleCommand<object, object>(
                 CanSave,
                 this.Save);

            this.CancelCommand = new SimpleCommand<object, object>(this.ClosePanel);
        }

        /// <summary>
        /// Decides whether Save may run. At least one price target must be chosen, and the active
        /// mode's inputs must be present and in range.
        /// </summary>
        private bool CanSave(object paramter)
        {
            // 変更対象チェック。
            if (this.IsChangeEachWithoutTax == false && this.IsChangeEachWithTax == false)
                return false;

            if (this.IsChangeTax)
            {
                if (this.BeforeTaxRate == null || this.AfterTaxRate == null)
                    return false;
            }
            else if (this.IsChangeAmount)
            {
                // A null amount becomes 0 here only so the comparisons compile. The null test in
                // the next check still rejects it, and ToString of a null nullable yields an empty
                // string.
                decimal changeAmount = this.AmountOfChange ?? 0M;
                // Rejects input with more than four decimal places in its text form, for example
                // 1.23456.
                if (AmountOfChange.ToString().NumberDecimalPlaces() > 4)
                    return false;
                if (AmountOfChange == null || changeAmount >= 100000000M || changeAmount < -99999999.9999M)
                    return false;
            }
            else if (this.IsChangeRate)
            {
                // Same pattern as amount mode, but only two decimal places are allowed: 12.5
                // passes and 12.345 fails.
                decimal changeRate = this.RateOfChange ?? 0M;
                if (RateOfChange.ToString().NumberDecimalPlaces() > 2)
                    return false;
                if (RateOfChange == null || changeRate >= 1000M || changeRate < -999.99M)
                    return false;
            }

            // Also reached when no mode flag is set; Save would then fail in GetTransformFunction.
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one confirmation row per selected product and checks each converted price. The
        /// first price over 99999999.9999 shows a warning and aborts before any dialog opens, so
        /// nothing is kept. Otherwise the rows go to the confirmation view model.
        /// </summary>
        private void Save(object parameter)
        {
            Logger.Info("単価一括変更内容確認");
            // 変換クロージャを作成。
            var transformFunc = this.GetTransformFunction();

            // 作成済の変換クロージャで品目Modelから文言Modelを作成し、それをリストに突っ込むリストを作成。
            List<ProductUnitUpdateReconfirmViewProductItem> reConfirmProductList = new List<ProductUnitUpdateReconfirmViewProductItem>();

            // Sequence number given to each row, starting at 1 and counting in the order the
            // selected products are enumerated.
            var count = 1;
            foreach (var selectedProduct in this.Selectable.SelectedViewModels)
            {
                // The transform chosen above is applied to each product, so all rows use the same
                // mode and rounding.
                var reConfirmProduct = transformFunc(selectedProduct.Model, count++);

                // 単価チェック。
                if (reConfirmProduct.AfterProductEachWithoutTax > 99999999.9999M && reConfirmProduct.AfterProductEachWithoutTax != null)
                {
                    // The message names the product and which price overflowed, using the literal
                    // price labels.
                    DialogService.Show(
                       string.Format(Properties.Resources.Message005_M002, reConfirmProduct.ProductName, "税抜単価"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Null prices skip both checks, because comparing a null nullable decimal with a
                // number is false.
                if (reConfirmProduct.AfterProductEachWithTax > 99999999.9999M && reConfirmProduct.AfterProductEachWithTax != null)
                {
                    DialogService.Show(
                       string.Format(Properties.Resources.Message005_M002, reConfirmProduct.ProductName, "税込単価"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                reConfirmProductList.Add(reConfirmProduct);
            }

            // リストを確認画面用viewModelに突っ込んで、
            var reconfirmViewModel = this._container.Resolve<ProductUnitUpdateReconfirmViewModel>();
            // Hands the finished rows to the confirmation view model before it is shown.
            reconfirmViewModel.ProductItems = reConfirmProductList.AsEnumerable();

            // 諸々。
            var uiVisualizerService = this._container.Resolve<IUIVisualizerService>();
            
            // The modal-state message is raised before the dialog and cleared in finally, so the
            // flag resets even if ShowDialog throws.
            try
            {
                // 複数起動防止。
                Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);

                // 表示.
                var shouldSave = uiVisualizerService.ShowDialog("ProductUnitUpdateReconfirmView", reconfirmViewModel) ?? false;

                // 確認画面にて保存が押された場合はパネルを閉じる。
                if (shouldSave)
                    this.ClosePanel(null);
            }
            finally
            {
                // 複数起動防止。解除
                Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            }
        }

        /// <summary>
        /// Signature matches the command delegate so that CancelCommand and Save can both call it;
        /// the parameter is ignored.
        /// </summary>
        private void ClosePanel(object parameter)
        {
            this.IsVisible = false;
        }

        /// <summary>
        /// Chooses the conversion for the active mode. Because the mode setters keep at most one
        /// flag true, the order of the tests does not change the result.
        /// </summary>
        private Func<Obtato.Seikyu.Model.Product, int, ProductUnitUpdateReconfirmViewProductItem> GetTransformFunction()
        {
            if (this.IsChangeTax)
                return this.TransformByTax;
            else if (this.IsChangeAmount)
                return this.TransformByAmount;
            else if (this.IsChangeRate)
                return this.TransformByRate;
            else
                throw new NotSupportedException();
        }

        /// <summary>
        /// Recomputes only the tax-included price from the tax-excluded base and passes the
        /// tax-excluded price through unchanged. For example, tax-included 108 with no tax-excluded
        /// price, before 8 and after 10: base = 108*100/108 = 100, result = Round(110) = 110.
        /// </summary>
        private ProductUnitUpdateReconfirmViewProductItem TransformByTax(Obtato.Seikyu.Model.Product p, int count)
        {
            // Stays null when the product has no tax-included price, so such products appear with
            // an empty new value.
            decimal? date = null;
            if (p.EachWithTax != null)
            {
                // Reading .Value throws on a null rate; CanSave rejects tax mode while either rate
                // is null.
                var pureEach = p.EachWithoutTax ?? (p.EachWithTax.Value * 100 / (100 + this.BeforeTaxRate.Value));
                date = this.Round(pureEach * (100 + this.AfterTaxRate.Value) / 100);
            }
            return new ProductUnitUpdateReconfirmViewProductItem(p, p.EachWithoutTax, date, count);
        }

        /// <summary>
        /// Adds AmountOfChange to each targeted price. The second constructor argument carries the
        /// tax-excluded result and the third the tax-included result, matching the positions used
        /// by TransformByTax.
        /// </summary>
        private ProductUnitUpdateReconfirmViewProductItem TransformByAmount(Obtato.Seikyu.Model.Product p, int count)
        {
            // Rounding happens before TakeCareExcludeCase clamps the value: 30 with an amount of
            // -50 rounds to -20 and is then raised to 0.
            Func<decimal, decimal> convert = (dec) => this.Round(dec + this.AmountOfChange.Value);
            var converteEachWithTax = TakeCareExcludeCase(this.IsChangeEachWithoutTax, p.EachWithoutTax, convert);
            var converteEachWithoutTax = TakeCareExcludeCase(this.IsChangeEachWithTax, p.EachWithTax, convert);
            return new ProductUnitUpdateReconfirmViewProductItem(p, converteEachWithTax, converteEachWithoutTax, count);
        }

        private ProductUnitUpdateReconfirmViewProductItem TransformByRate(Obtato.Seikyu.Model.Product p, int count)
        {
            // Scales by (100 + rate) / 100 and then rounds. With a rate of 10, 1000 becomes 1100;
            // with -10 it becomes 900.
            Func<decimal, decimal> convert = (dec) => this.Round(dec * (100 + this.RateOfChange.Value) / 100);
            var converteEachWithTax = TakeCareExcludeCase(this.IsChangeEachWithoutTax, p.EachWithoutTax, convert);
            var converteEachWithoutTax = TakeCareExcludeCase(this.IsChangeEachWithTax, p.EachWithTax, convert);
            return new ProductUnitUpdateReconfirmViewProductItem(p, converteEachWithTax, converteEachWithoutTax, count);
        }

        /// <summary>
        /// All three transforms round through this method, so the RoundType and RoundDigits chosen
        /// in the view apply to every converted price.
        /// </summary>
        private decimal Round(decimal target)
        {
            return this.RoundType.Round(target, this.RoundDigits.RoundDigits);
        }


        /// <summary>
        /// Returns the price unchanged when that price is not targeted, and keeps null as null. A
        /// converted value below zero is clamped to 0.
        /// </summary>
        private static decimal? TakeCareExcludeCase(bool isChange, decimal? target, Func<decimal, decimal> convert)
        {
            if (isChange == false) return target;

            if (target != null)
            {
                var converted = convert(target.Value);
                if (converted < 0) converted = 0;
                return converted;
            }
            return null;
        }

        /// <summary>
        ///  Selectableのステータスを更新します。
        /// </summary>
        public void UpdateStatus()
        {
            // Runs only while the panel is shown. It refreshes the selection-count text and hides
            // the panel once the selection becomes empty; the panel never reopens here.
            if (this.IsVisible == true)
            {
                var selectedViewModelCount = this.Selectable.SelectedViewModels.Count();
                this.SelectedInfoText = string.Format("{0}個の項目を選択", selectedViewModelCount);
                this.IsVisible = selectedViewModelCount >= 1;
            }
        }

        #endregion
    }

    /// <summary>
    /// Immutable pair of a display label and the digit count passed to the rounding call;
    /// RoundDigitsList exposes instances of it to the view.
    /// </summary>
    public class ProductUnitUpdateViewModelRoundDigit
    {
        public string Text { get; private set; }
        public int RoundDigits { get; private set; }

        public ProductUnitUpdateViewModelRoundDigit(string text, int roundDigits)
        {
            this.Text = text;
            this.RoundDigits = roundDigits;
        }
    }

}
