/*
 * Holds the invoice form view model's bindable fields and the handlers that keep them consistent.
 * The amount, customer, quote, tax and optional-value wrappers exposed here are filled when a
 * FormBase model is assigned, and their change events feed back into recalculation.
 * CalculateTotalPrice picks a calculation path from the layout type and the tax counting mode,
 * subtracts the GensenZeigaku withholding, then writes the totals, deposits, carry-over and
 * per-rate summaries. The date handlers keep the FukkotokubetsuShotokuZei flag and the tax-rate
 * checks aligned with TaxBaseDate, and the zip handlers fill address lines after the current input
 * event. IsLoading is the shared guard: handlers return early while it is set, so loading and
 * recalculation do not re-enter them.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Unity;

    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;
    using Obtato.Seikyu.Presentation.FormEdit.Common;
    using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

    /// <summary>
    /// 個別伝票情報
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        #region Properties

        /// <summary>
        /// FAX
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> CustomerFax
        {
            // Each wrapper getter in this file returns its backing field unchanged, so bindings
            // and handlers share one ValueWrapper instance per field and read or write its Value;
            // none of these wrapper properties has a setter.
            get
            {
                return _customerFax;
            }
        }

        /// <summary>
        /// 役職
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> CustomerPosition
        {
            get
            {
                return _customerPosition;
            }
        }

        /// <summary>
        /// 所属
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> CustomerDepartment
        {
            get
            {
                return _customerDepartment;
            }
        }

        /// <summary>
        /// ご担当者
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> CustomerContactPerson
        {
            get
            {
                return _customerContactPerson;
            }
        }

        /// <summary>
        /// 敬称
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> CustomerTitle
        {
            get
            {
                return _customerTitle;
            }
        }

        /// <summary>
        /// 請求金額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> Total
        {
            // CalculateTotalPrice writes this after GensenZeigaku has been subtracted, except in
            // DontAlwaysFractionCalculate mode, where the calculated total is kept as is.
            get
            {
                return _total;
            }
        }

        /// <summary>
        /// 消費税
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> ConsumptionTax
        {
            get
            {
                return _consumptionTax;
            }
        }

        /// <summary>
        /// 源泉徴収額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> GensenZeigaku
        {
            // After a recalculation for a layout that is neither Detailed nor 集計表, this is never
            // null, because a missing withholding amount is stored as 0; those two layout types
            // store whatever their own calculation returns.
            get
            {
                return _gensenZeigaku;
            }
        }

        /// <summary>
        /// 消費税抜金額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> TotalWithoutTax
        {
            get
            {
                return _totalWithoutTax;
            }
        }

        /// <summary>
        /// 消費税抜金額（10%対象）
        /// </summary>
        public ValueWrapper<decimal?> TaxRate10Amount
        {
            get
            {
                return _taxRate10Amount;
            }
        }

        /// <summary>
        /// 消費税抜金額（8%対象）
        /// </summary>
        public ValueWrapper<decimal?> TaxRate8Amount
        {
            get
            {
                return _taxRate8Amount;
            }
        }

        /// <summary>
        /// 消費税抜金額（5%対象）
        /// </summary>
        public ValueWrapper<decimal?> TaxRate5Amount
        {
            get
            {
                return _taxRate5Amount;
            }
        }

        /// <summary>
        /// 消費税抜金額（0%対象）
        /// </summary>
        public ValueWrapper<decimal?> TaxRate0Amount
        {
            get
            {
                return _taxRate0Amount;
            }
        }

        /// <summary>
        /// 消費税抜金額（軽減税率8%対象）
        /// </summary>
        public ValueWrapper<decimal?> ReduceTaxRate8Amount
        {
            get
            {
                return _reduceTaxRate8Amount;
            }
        }

        /// <summary>
        /// 消費税（10%対象）
        /// </summary>
        public ValueWrapper<decimal?> ConsumptionTaxRate10Amount
        {
            get
            {
                return _consumptionTaxRate10Amount;
            }
        }

        /// <summary>
        /// 消費税（8%対象）
        /// </summary>
        public ValueWrapper<decimal?> ConsumptionTaxRate8Amount
        {
            get
            {
                return _consumptionTaxRate8Amount;
            }
        }

        /// <summary>
        /// 消費税（5%対象）
        /// </summary>
        public ValueWrapper<decimal?> ConsumptionTaxRate5Amount
        {
            get
            {
                return _consumptionTaxRate5Amount;
            }
        }

        /// <summary>
        /// 消費税（軽減税率8%対象）
        /// </summary>
        public ValueWrapper<decimal?> ConsumptionReduceTaxRate8Amount
        {
            get
            {
                return _consumptionReduceTaxRate8Amount;
            }
        }

        /// <summary>
        /// 領収金額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> RecieptPrice
        {
            get
            {
                return _recieptPrice;
            }
        }

        /// <summary>
        /// 領収金額内消費税等
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> RecieptIncludedTax
        {
            get
            {
                return _recieptIncludedTax;
            }
        }

        /// <summary>
        /// 前回請求額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> PrevTotal
        {
            get
            {
                return _prevTotal;
            }
        }

        /// <summary>
        /// 入金額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> PaidMoney
        {
            // CalculateTotalPrice recomputes this as the sum of Price over Deposit rows, so a
            // value written here directly lasts only until the next recalculation.
            get
            {
                return _paidMoney;
            }
        }

        /// <summary>
        /// 繰越額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> CarryOver
        {
            get
            {
                return _carryOver;
            }
        }

        /// <summary>
        /// 今回お買上額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> ThisBuy
        {
            get
            {
                return _thisBuy;
            }
        }

        /// <summary>
        /// 今回請求額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<decimal?> ThisTotal
        {
            get
            {
                return _thisTotal;
            }
        }

        /// <summary>
        /// 見積件名
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> QuoteSubject
        {
            get
            {
                return _quoteSubject;
            }
        }

        /// <summary>
        /// 受渡期日
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> QuoteDeliveryDueDate
        {
            get
            {
                return _quoteDeliveryDueDate;
            }
        }

        /// <summary>
        /// 取引方法
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> QuoteDealProcess
        {
            get
            {
                return _quoteDealProcess;
            }
        }

        /// <summary>
        /// 受渡場所
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> QuoteDeliveryPlace
        {
            get
            {
                return _quoteDeliveryPlace;
            }
        }

        /// <summary>
        /// 有効期限
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<string> QuoteExpirationDate
        {
            get
            {
                return _quoteExpirationDate;
            }
        }

        /// <summary>
        /// 消費税
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<TaxCounting> TaxCounting
        {
            // For layouts that are neither Detailed nor 集計表, CalculateTotalPrice accepts only
            // TaxIncluded, TaxExcluded and DontAlwaysFractionCalculate; any other value makes it
            // throw NotSupportedException.
            get
            {
                return _taxCounting;
            }
        }

        /// <summary>
        /// 端数処理
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<FractionHandling> Rounding
        {
            // If this is still FractionHandling.None when a total is calculated outside the
            // Detailed and 集計表 layouts, it is replaced with
            // Founder.ConsumptionTaxFractionHandling, so the first recalculation can change this
            // value.
            get
            {
                return _rounding;
            }
        }

        /// <summary>
        /// 源泉徴収対象額
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<GensenZeigakuType> GensenZeigakuType
        {
            get
            {
                return _gensenZeigakuType;
            }
        }

        /// <summary>
        /// 復興特別所得税の有無
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<bool> FukkotokubetsuShotokuZei
        {
            get
            {
                return _fukkotokubetsuShotokuZei;
            }
        }


        /// <summary>
        /// 印鑑リスト
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ObservableCollection<ObservableCollection<SalesPersonSealViewModel>> SealList
        {
            get
            {
                return _sealList;
            }
        }

        /// <summary>
        /// 任意文字列
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ObservableCollection<ValueWrapper<string>> OptionalStrings
        {
            // Optional values are held as collections of wrappers, so each slot is bound through
            // its own wrapper rather than through the collection.
            get
            {
                return _optionalStrings;
            }
        }

        /// <summary>
        /// 任意数値
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ObservableCollection<ValueWrapper<decimal?>> OptionalNumbers
        {
            get
            {
                return _optionalNumbers;
            }
        }

        /// <summary>
        /// 任意日付
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ObservableCollection<ValueWrapper<DateTime?>> OptionalDates
        {
            get
            {
                return _optionalDates;
            }
        }

        /// <summary>
        /// 取引先支援情報
        /// </summary>
        public Customer CustomerInputSupported
        {
            get
            {
                return _customerInputSupported;
            }

            // Runs OnCustomerInputSupportedChanged and raises the notification on every
            // assignment, even when the same customer is set again; the hook runs first, so
            // listeners already see its effects.
            set
            {
                _customerInputSupported = value;
                OnCustomerInputSupportedChanged();
                NotifyPropertyChanged(_customerInputSupportedChangeArgs);
            }
        }

        /// <summary>
        /// PrintMode
        /// </summary>
        public bool IsPrintMode
        {
            get
            {
                return _isPrintMode;
            }

            // Only a real change raises the notification, so assigning the current value is
            // silent.
            set
            {
                if (_isPrintMode != value)
                {
                    _isPrintMode = value;
                    NotifyPropertyChanged(_isPrintModeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 帳票を保存フォーカス
        /// </summary>
        public bool IsSaveFormButtonFocus
        {
            get
            {
                return _isSaveFormButtonFocus;
            }
            // Setting the value it already has raises nothing, so a caller that wants to move
            // focus to the button again must set false before setting true. Close relies on this
            // notification to give handlers a chance to set Founder.CancelSave.
            set
            {
                if (IsSaveFormButtonFocus == value)
                {
                    return;
                }
                _isSaveFormButtonFocus = value;
                NotifyPropertyChanged(_isSaveFormButtonFocusChangeArgs);
            }
        }

        /// <summary>
        /// 印刷プレビューボタンフォーカス
        /// </summary>
        public bool IsPrintViewButtonFocus
        {
            get
            {
                return _isPrintViewButtonFocus;
            }
            set
            {
                if (IsPrintViewButtonFocus == value)
                {
                    return;
                }
                _isPrintViewButtonFocus = value;
                NotifyPropertyChanged(_isPrintViewButtonFocusChangeArgs);
            }
        }


        /// <summary>
        /// 次ページへフォーカス
        /// </summary>
        public bool IsNextPageButtonFocus
        {
            get
            {
                return _isNextPageButtonFocus;
            }
            // Uses the same change-only notification as the save button focus flag.
            set
            {
                if (IsNextPageButtonFocus == value)
                {
                    return;
                }
                _isNextPageButtonFocus = value;
                NotifyPropertyChanged(_isNextPageButtonFocusChangeArgs);
            }
        }

        /// <summary>
        /// 前ページへフォーカス
        /// </summary>
        public bool IsPreviousPageButtonFocus
        {
            get
            {
                return _isPreviousPageButtonFocus;
            }
            set
            {
                if (IsPreviousPageButtonFocus == value)
                {
                    return;
                }
                _isPreviousPageButtonFocus = value;
                NotifyPropertyChanged(_isPreviousPageButtonFocusChangeArgs);
            }
        }


        /// <summary>
        /// 課税日
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<DateTime?> TaxDate
        {
            // Consulted only while UseTaxDate is true; the date handlers check UseTaxDate and skip
            // their work when the other date is in effect.
            get
            {
                return _taxDate;
            }
        }

        /// <summary>
        /// 課税日を使用
        /// </summary>
        [Hierarchy(StatusType = TargetType.VirtualStatus)]
        public ValueWrapper<bool> UseTaxDate
        {
            get
            {
                return _useTaxDate;
            }
        }


        /// <summary>
        /// 税率リストを設定
        /// </summary>
        public List<TaxRateWithNameViewModel> TaxRateTypeList
        {
            // Built on first access and cached in _taxRateTypeList; once it holds any entry, later
            // reads return it without querying again.
            get
            {
                if (_taxRateTypeList.Any())
                {
                    return _taxRateTypeList;
                }
                try
                {
                    // The utility is resolved from the Unity container only if nothing has been
                    // assigned to TaxRateTypeUtility yet, so a value set beforehand is kept.
                    if (TaxRateTypeUtility == null)
                    {
                        TaxRateTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxRateTypeUtility>();
                    }
                    // GetDistinctTaxRateTypeList(false) supplies the rate types, and only each
                    // type's ID is copied into a new TaxRateWithNameViewModel.
                    foreach (var taxRateType in TaxRateTypeUtility.GetDistinctTaxRateTypeList(false))
                    {
                        _taxRateTypeList.Add(new TaxRateWithNameViewModel { TaxRateTypeID = taxRateType.ID });
                    }
                }
                catch (DataAccessException)
                {

                }
                // After a DataAccessException, the list is returned as filled so far; if it is
                // still empty, the next read queries again.
                return _taxRateTypeList;
            }
        }

        /// <summary>
        /// 請求書の作成日
        /// </summary>
        public DateTime TaxBaseDate
        {
            // Example: a FormQuoteDeliveryInvoice with UseTaxDate on and TaxDate empty falls back
            // to FormDate, and to today's date if FormDate is empty too. Any other form type
            // ignores TaxDate and uses FormDate or today, with the time of day dropped.
            get
            {
                //（23-S-02-034）FR-0186 受注請求書では、課税日が未入力時は常に今日の日付

                //受注請求書とそれ以外で処理を分ける。
                if (this.Model is FormQuoteDeliveryInvoice && UseTaxDate.Value)
                {
                    return TaxDate.Value ?? FormDate.Value ?? DateTime.Now.Date;
                }
                return FormDate.Value ?? DateTime.Now.Date;

            }
        }

        #endregion

        #region Method

        /// <summary>
        /// CommandManagerを開始します。
        /// </summary>
        public void BeginCommandManager()
        {
            // Begin is called only when IManager is not already begun, so repeated calls begin it
            // once.
            if (!this.IManager.IsBegin)
            {
                this.IManager.Begin();
            }
        }

        /// <summary>
        /// 画面を閉じる
        /// </summary>
        public override bool Close()
        {
            // 未コミットの変更をコミットし、最新の編集状態で保存するか聞く
            this.IManager.End();

            // CanUndo is read after End, so it covers the edits that End committed; when there is
            // nothing to undo, the screen closes without asking.
            if (this.IManager.CanUndo)
            {
                // The flag is reset before focus moves because setting IsSaveFormButtonFocus
                // raises a change notification whose handlers can set CancelSave, and the flag is
                // read right after. If the focus flag was already true, no notification is raised
                // and CancelSave stays false.
                Founder.CancelSave = false;
                this.IsSaveFormButtonFocus = true;
                if (Founder.CancelSave)
                {
                    IManager.Begin();
                    return false;
                }

                // ShowG907 asks whether to save: Yes saves, Cancel keeps the screen open, and any
                // other answer closes without saving.
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                var result = dialogService.ShowG907("帳票");
                if (result == MessageBoxResult.Yes)
                {
                    if (Founder.DataSourceType == DataSourceType.Template)
                    {
                        // 新規保存時はテンプレート名を確認する
                        if (Founder.IsNewForm)
                        {
                            // A null result from GetNewTemplateName keeps the form open; otherwise
                            // the chosen name is stored in _newTemplateName for the save that
                            // follows.
                            string newName = null;
                            if ((newName = GetNewTemplateName()) != null)
                            {
                                _newTemplateName = newName;
                            }
                            else
                            {
                                // キャンセル
                                IManager.Begin();
                                return false;
                            }
                        }
                    }

                    // 保存に失敗した場合は
                    // BeginしたIManagerを再びBeginしてキャンセルする
                    if (!SaveFormData(true))
                    {
                        this.IManager.Begin();
                        return false;
                    }
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    // IManagerを再びBeginしてキャンセルする
                    this.IManager.Begin();
                    return false;
                }
            }
            // This is reached when nothing can be undone, when the user declined to save, or after
            // a successful save; in these cases IManager stays ended.
            return true;
        }

        /// <summary>
        /// 請求金額、消費税額、源泉徴収後請求金額を算出する
        /// 関連するプロパティが不正だったら例外を送出する
        /// </summary>
        public bool CalculateTotalPrice()
        {
            // Every result starts as null. Outside the Detailed and 集計表 layouts, thisBuy is never
            // assigned, so ThisBuy is cleared to null there.
            decimal? total = null;
            decimal? consumptionTax = null;
            decimal? totalWithoutTax = null;
            decimal? gensenZeigaku = null;
            decimal? thisBuy = null;

            if (this.Layout == null)
            {
                return true;
            }

            //（23-s-04-004）FR-0197 改良要望事項(Ver.23-S-01-050)の改修
            if (this.Layout.FormType == FormType.集計表 || this.Layout.FormType == FormType.Detailed)
            {
                // Detailed and 集計表 layouts get all five values, including thisBuy and the
                // withholding, from their own calculation and skip the rounding default and the
                // withholding subtraction below.
                this.CalculateDetailedFormTotalPrice(out total, out consumptionTax, out totalWithoutTax, out gensenZeigaku, out thisBuy);
            }
            else
            {
                // v22 SP-0011 領収証用消費税端数処理も用いてしまったので領収証対応が不可能となったのを修正
                if (this.Rounding.Value == FractionHandling.None)
                {
                    this.Rounding.Value = Founder.ConsumptionTaxFractionHandling;
                }

                //（22-t-01-004）FR-0002 税率未登録時のエラー制御追加対応のため修正
                //（22-t-01-007）FR-ero055対応
                switch (this.TaxCounting.Value)
                {
                    case Obtato.Seikyu.Model.TaxCounting.TaxIncluded:
                        this.CalculateTaxIncludedTotalPrice(out total, out consumptionTax, out totalWithoutTax);
                        break;

                    case Obtato.Seikyu.Model.TaxCounting.TaxExcluded:
                        this.CalculateTaxExcludedTotalPrice(out total, out consumptionTax, out totalWithoutTax);
                        break;
                    //（22-t-02-003）FR-0138:エラー制御追加のため税抜・明細ごとに切り上げの場合の処理追加
                    case Obtato.Seikyu.Model.TaxCounting.DontAlwaysFractionCalculate:
                        this.CalculateTaxExcludedDetailedTotalPrice(out total, out consumptionTax, out totalWithoutTax);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                //（22-T-01-012）FR-0222 税率残存問題修正　不用意に復興特別所得税がセットされてしまうのを避ける。
                if (this.IsTotalWithoutTaxControlVisible() && this.IsConsumptionTaxControlVisible())
                {
                    // When both the without-tax and the consumption-tax controls are visible, the
                    // withholding is based on the amount before tax; otherwise it is based on the
                    // total. Example: with totalWithoutTax 10000 and total 11000, the base is
                    // 10000 in the first case and 11000 in the second.
                    gensenZeigaku = this.GetGensenZeigaku(totalWithoutTax);
                }
                else
                {
                    gensenZeigaku = this.GetGensenZeigaku(total);
                }
                // A null result from GetGensenZeigaku becomes 0, so the subtraction below keeps
                // total unchanged unless total itself is null.
                gensenZeigaku = gensenZeigaku ?? 0;

                //（22-S-05-002）FR-0142 ver.22-t-01-046のFR-0180の件がおかしいので修正。
                if (this.TaxCounting.Value == Obtato.Seikyu.Model.TaxCounting.DontAlwaysFractionCalculate)
                {
                    // In DontAlwaysFractionCalculate mode, the withholding is stored but not
                    // deducted from total.
                    total = total;
                }
                else
                {
                    // Example: total 11000 with withholding 1021 gives 9979; a null total stays
                    // null.
                    total = total - gensenZeigaku;
                }
            }
            
            // The results are written only after the branch above has finished, so a thrown
            // NotSupportedException leaves the previous values in place.
            this.ThisBuy.Value = thisBuy;
            this.Total.Value = total;
            this.ConsumptionTax.Value = consumptionTax;
            this.TotalWithoutTax.Value = totalWithoutTax;
            this.GensenZeigaku.Value = gensenZeigaku;

            // UpdateSumDataRow runs after the new totals are stored and before the deposit sum,
            // carry-over and per-rate summaries are refreshed.
            this.UpdateSumDataRow();
            // Deposit rows are summed separately from the totals above; with no deposit rows, the
            // sum is 0.
            PaidMoney.Value = this.FormItems
                .Where(r => r.ItemType == ItemType.Deposit)
                .Sum(r => r.Price);

            this.SetCarryOverAndThisTotal();

            this.SetSummaryPerTaxRate();

            // Every path that does not throw returns true.
            return true;
        }

        /// <summary>
        /// Modelプロパティ変更時に呼び出されるメソッド
        /// </summary>
        protected override void OnModelChanged()
        {
            // A model that is not a FormBase leaves every field as it was after the base handling.
            base.OnModelChanged();
            var form = this.Model as FormBase;
            if (form == null)
            {
                return;
            }

            // IsLoading stays set while the model is read, so value-change handlers fired by
            // loading return early.
            this.IsLoading = true;

            this.LoadFormModel(form);

            // Change handlers are subscribed after LoadFormModel has filled the wrappers. The
            // layout and the left-aligned display strings are applied after the format is loaded.
            this.SetPropertyChangedEvents();
            this.LoadLayoutFormat(form.Format);
            this.Layout = form.Layout;

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();

            this.IsLoading = false;
        }

        /// <summary>
        /// レイアウト情報が設定されたときに呼び出されるメソッド
        /// </summary>
        protected override void OnLayoutChanged()
        {
            base.OnLayoutChanged();
            // CurrentPage is cleared before the pages are rebuilt from Layout, so no page from the
            // previous layout stays selected.
            this.CurrentPage = null;

            this.LoadFormPages(this.Layout);

            var salesPersonSeals =
                GetChildControls().OfType<SalesPersonSealsViewModel>();
            // After the rebuild, each seal in every seal control gets that control as its Parent;
            // null controls and null Seals lists are skipped.
            foreach (var salesPersonSeal in salesPersonSeals.Where(s => s != null && s.Seals != null))
            {
                foreach (var seal in salesPersonSeal.Seals)
                {
                    seal.Parent = salesPersonSeal;
                }
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        /// <summary>
        /// 伝票番号を設定する処理
        /// </summary>
        /// <param name="sender"> 伝票番号属性 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnFormNoChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (this.IsLoading)
            {
                return;
            }
            int formNo;
            //（23-S-02-036）FR-0155 伝票-Noラベルの処理を改善
            //長さのチェックをEditFieldTextBox.csのTextChangedにて行う。

            if (int.TryParse(this.FormNo.Value, out formNo))
            {
                // Example: "0012" parses to 12, while empty text, non-digits or a number beyond
                // the int range set Founder.FormNo to null.
                Founder.FormNo = formNo;
            }
            else
            {
                Founder.FormNo = null;
            }

        }

        /// <summary>
        /// 請求日を更新した時の処理
        /// </summary>
        /// <param name="sender"> 請求日属性 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnFormDateChanged(object sender, ValueChangedEventArgs<DateTime?> e)
        {
            if (this.IsLoading)
            {
                return;
            }
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            // When UseTaxDate is on, this handler does nothing further after a form date change.
            if (this.UseTaxDate.Value)
            {
                return;
            }

            // The tax-rate check runs for FormQuoteDeliveryInvoice models only; other forms reach
            // only the withholding check below.
            if (this.Model is FormQuoteDeliveryInvoice)
            {
                this.CheckTaxRate();
            }

            //（22-t-02-003）FR-0337:エラー制御追加対応のため追加。
            if (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Calc && !this.UseTaxDate.Value)
            {
                // The old form date is compared with the new TaxBaseDate. The popup method is
                // called only when the change crosses into or out of the FukkoTokubetsuShotokuZei
                // period, and it receives the current flag unchanged.
                bool oldTerm = this.IsFukkoTokubetsuShotokuZeiTerm(e.OldValue);
                bool newTerm = this.IsFukkoTokubetsuShotokuZeiTerm(this.TaxBaseDate);

                if (oldTerm != newTerm)
                {
                    this.PopupFukkoTokubetsuShotokuZei(this.TaxBaseDate, this.FukkotokubetsuShotokuZei.Value);
                }
            }
        }

        /// <summary>
        /// 課税日使用フラグを更新した時の処理
        /// </summary>
        /// <param name="sender"> 課税日使用フラグ </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnUseTaxDateChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            if (this.IsLoading)
            {
                return;
            }
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            //（22-t-02-003）FR-0337:エラー制御追加対応のため追加。
            if (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Calc)
            {
                // Turning UseTaxDate on sets the flag from the period test on the new TaxBaseDate;
                // turning it off keeps the flag. The popup method is called in both cases.
                if (e.NewValue)
                {
                    this.FukkotokubetsuShotokuZei.Value = this.IsFukkoTokubetsuShotokuZeiTerm(this.TaxBaseDate);
                }

                this.PopupFukkoTokubetsuShotokuZei(this.TaxBaseDate, this.FukkotokubetsuShotokuZei.Value);
            }
            // CheckTaxRate runs on every real change, whatever the GensenZeigakuType.
            this.CheckTaxRate();
        }

        /// <summary>
        /// 課税日を更新した時の処理
        /// </summary>
        /// <param name="sender"> 課税日属性 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnTaxDateChanged(object sender, ValueChangedEventArgs<DateTime?> e)
        {
            if (this.IsLoading)
            {
                return;
            }
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            // TaxDate edits matter only while UseTaxDate is on; otherwise TaxBaseDate ignores
            // TaxDate.
            if (!this.UseTaxDate.Value)
            {
                return;
            }

            //（22-t-02-003）FR-0337:エラー制御追加対応のため追加。
            if (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Calc)
            {
                // Unlike the form-date handler, this one overwrites the flag from the period test
                // instead of only calling the popup method.
                this.FukkotokubetsuShotokuZei.Value = this.IsFukkoTokubetsuShotokuZeiTerm(this.TaxBaseDate);
            }

            this.CheckTaxRate();
        }

        /// <summary>
        /// 自社郵便番号の更新処理
        /// </summary>
        /// <param name="sender"> 自社郵便番号属性 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnOwnZipChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (this.IsLoading)
            {
                return;
            }

            // 印刷対象のページに自社郵便番号が存在しない場合、何もしない
            if (!this.CurrentPage.GetControlsAllWithRecursive().
                Any(c => c.LayoutControlType == LayoutControlType.OwnCorpPostCode))
            {
                return;
            }

            //（23-S-02-035）FR-0140　値が変わっていないなら何もしない
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            // The focused element is captured now and the lookup is queued on the dispatcher, so
            // the lookup runs after the current input handling; focus is then given back to that
            // element.
            System.Windows.IInputElement backElement = Keyboard.FocusedElement;
            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    //（23-S-02-024）FR-0036 郵便番号検索機能に対応
                    string newAddress = this.GetNewAddressFromZip(this.OwnZip.Value, this.OwnAddress1.Value);
                    // Address1 is replaced only when the lookup returned text that Address1 does
                    // not already start with. Example: if the lookup result is L and Address1 is L
                    // followed by a street number, the number is kept; any other Address1 is
                    // replaced by L.
                    if (!string.IsNullOrEmpty(newAddress) && !this.OwnAddress1.Value.StartsWith(newAddress))
                    {
                        this.OwnAddress1.Value = newAddress;
                    }

                    if (backElement != null)
                    {
                        backElement.Focus();
                    }
                }));
        }

        /// <summary>
        /// 得意先郵便番号の更新処理
        /// </summary>
        /// <param name="sender"> 得意先郵便番号 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnCustomerZipChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (this.IsLoading)
            {
                return;
            }

            // 印刷対象のページに得意先郵便番号が存在しない場合、何もしない
            if (!this.CurrentPage.GetControlsAllWithRecursive().
                Any(c => c.LayoutControlType == LayoutControlType.CustomerPostCode))
            {
                return;
            }

            //（23-S-02-035）FR-0140　値が変わっていないなら何もしない
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            System.Windows.IInputElement backElement = Keyboard.FocusedElement;
            // This is the same deferred lookup as the own zip handler, applied to CustomerZip and
            // CustomerAddress1.
            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    //（23-S-02-024）FR-0036 郵便番号検索機能に対応
                    string newAddress = this.GetNewAddressFromZip(this.CustomerZip.Value, this.CustomerAddress1.Value);
                    if (!string.IsNullOrEmpty(newAddress) && !this.CustomerAddress1.Value.StartsWith(newAddress))
                    {
                        this.CustomerAddress1.Value = newAddress;
                    }

                    if (backElement != null)
                    {
                        backElement.Focus();
                    }
                }));
        }

        /// <summary>
        /// 源泉徴収対象額変更時の処理
        /// </summary>
        /// <param name="sender"> 源泉徴収対象額 </param>
        /// <param name="e"> 値更新イベント </param>
        protected virtual void OnGensenZeigakuTypeChanged(object sender, ValueChangedEventArgs<GensenZeigakuType> e)
        {
            // Ignored while loading, so assigning the type during model load or recalculation does
            // not trigger another recalculation.
            if (this.IsLoading)
            {
                return;
            }

            //（23-s-04-004）FR-0197　源泉徴収対象額を変更した場合に明細表示・テキスト出力されないようにする。
            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            //（22-t-01-046）FR-0180 源泉徴収初期化処理追加
            this.InitializeFukkoTokubetsuShotokuZei(e.NewValue, this.TaxBaseDate);
        }

        /// <summary>
        /// 復興特別所得税の更新の処理
        /// </summary>
        /// <param name="sender"> 復興特別所得税属性 </param>
        /// <param name="valueChangedEventArgs"> 値更新イベント </param>
        protected virtual void OnFukkotokubetsuShotokuZeiChanged(object sender, ValueChangedEventArgs<bool> valueChangedEventArgs)
        {
            if (this.IsLoading)
            {
                return;
            }

            // IsLoading is set during the recalculation and the abstract text update so that their
            // writes do not re-enter value-change handlers.
            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.SetAbstractText(valueChangedEventArgs.NewValue);
            this.IsLoading = false;

            // Picks TaxDate or FormDate by UseTaxDate alone, without the form-type check and the
            // fallback to today that TaxBaseDate applies.
            DateTime? date = this.UseTaxDate.Value ? this.TaxDate.Value : this.FormDate.Value;
            // The FukkoTokubetuZei error popup closes when the new flag agrees with the period:
            // turned on for a date inside it, or turned off for a date outside it. Turning the
            // flag on for a date outside the period leaves the popup as it is.
            if ((!valueChangedEventArgs.OldValue && this.IsFukkoTokubetsuShotokuZeiTerm(date) && valueChangedEventArgs.NewValue)
                || (valueChangedEventArgs.OldValue && !this.IsFukkoTokubetsuShotokuZeiTerm(date) && !valueChangedEventArgs.NewValue))
            {
                this.CloseErrorPopup(PopupErrorType.FukkoTokubetuZei);
            }
        }

        #endregion
    }
}
