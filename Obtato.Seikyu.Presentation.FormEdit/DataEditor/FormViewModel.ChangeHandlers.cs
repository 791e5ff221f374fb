/*
 * Connects the form's value wrappers to recalculation and display updates, and fills those
 * wrappers from a form model. The amount, tax-counting, rounding and previous-total handlers
 * return early while IsLoading is set. Otherwise they set IsLoading for the length of their
 * recalculation, so wrapper changes raised meanwhile hit that same guard in the other handlers.
 * The visibility overrides call the base first, then refresh the left-aligned panel text unless a
 * load is under way. LoadFormModel copies a FormBase into the wrappers, branching on its runtime
 * subtype. SetPropertyChangedEvents attaches weak handlers, and ZipChangeCheck briefly detaches
 * the two zip handlers while it moves focus.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;


namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// プレビュー画面Xaml のViewModel
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 源泉徴収額の変更処理
        /// </summary>
        protected virtual void OnGensenZeigakuChanged(object sender, ValueChangedEventArgs<decimal?> e)
        {
            // Any change raised while another handler or a load holds IsLoading is ignored, so a
            // recalculation cannot re-enter these handlers through the values it writes.
            if (IsLoading)
            {
                return;
            };
            // Nothing here resets the flag if CalculateTotalPrice throws, so after an exception
            // IsLoading stays true and every guarded handler keeps returning early.
            IsLoading = true;

            // 合計金額の再計算
            this.CalculateTotalPrice();

            // Cleared only after the recalculation has finished writing its results.
            IsLoading = false;
        }


        /// <summary>
        /// 計算区分の変更処理
        /// </summary>
        protected virtual void OnTaxCountingChanged(object sender, ValueChangedEventArgs<TaxCounting> e)
        {
            // Same guard pattern as the withholding handler, but a tax-counting change has a wider
            // effect than a plain amount change.
            if (IsLoading)
            {
                return;
            };
            // The four steps run in order: totals, then table rows, then format tab button state,
            // then format item enablement through Founder, all while IsLoading suppresses the
            // handlers they may trigger.
            IsLoading = true;

            // 合計金額の再計算
            this.CalculateTotalPrice();

            // テーブル件数の表示更新
            this.UpdateTableItems();

            // ボタンの状態を更新
            this.UpdateFormatTabState();

            // フォーマット項目の活性を更新
            this.Founder.SetFormatItemEnabled();

            // Released only after all four updates, so none of them sees a half-updated state
            // through another handler.
            IsLoading = false;
        }


        /// <summary>
        /// 端数処理の変更処理
        /// </summary>
        protected virtual void OnRoundingChanged(object sender, ValueChangedEventArgs<FractionHandling> e)
        {
            // A rounding change only affects totals, so the recalculation is the single step.
            if (IsLoading)
            {
                return;
            };
            // Held across CalculateTotalPrice so the rounded totals it writes do not trigger
            // further handlers.
            IsLoading = true;

            // 合計金額の再計算
            this.CalculateTotalPrice();

            IsLoading = false;
        }


        /// <summary>
        /// 前回請求額の変更処理
        /// </summary>
        private void OnPrevTotalChanged(object sender, ValueChangedEventArgs<decimal?> e)
        {
            // Handled separately from the totals because a previous-billing change only moves the
            // carry-over chain, not the item totals.
            if (IsLoading)
            {
                return;
            };
            // SetCarryOverAndThisTotal writes the carry-over and this-billing values; the flag
            // keeps those writes from re-entering this or other guarded handlers.
            IsLoading = true;

            // 繰越額・本日ご請求額・本日請求計の計算
            this.SetCarryOverAndThisTotal();

            // Cleared once all three derived amounts are written.
            IsLoading = false;
        }


        /// <summary>
        /// 顧客欄の値を設定
        /// </summary>
        protected virtual void OnCustomerInputSupportedChanged()
        {
            // Set without checking the current value first, so handlers that test IsLoading ignore
            // the eleven customer field writes below.
            IsLoading = true;

            // Each customer field is copied straight from CustomerInputSupported, which must not
            // be null here or the first access throws.
            CustomerCode.Value = this.CustomerInputSupported.CustomerCode;
            CustomerName.Value = this.CustomerInputSupported.CustomerName;
            CustomerZip.Value = this.CustomerInputSupported.Zip;
            CustomerAddress1.Value = this.CustomerInputSupported.Address1;
            CustomerAddress2.Value = this.CustomerInputSupported.Address2;
            CustomerTel.Value = this.CustomerInputSupported.Tel;
            CustomerFax.Value = this.CustomerInputSupported.Fax;
            CustomerDepartment.Value = this.CustomerInputSupported.Department;
            CustomerPosition.Value = this.CustomerInputSupported.Position;
            CustomerContactPerson.Value = this.CustomerInputSupported.ContactPerson;
            CustomerTitle.Value = this.CustomerInputSupported.Title;

            // Always set to false, even when IsLoading was already true on entry, which ends any
            // load that was in progress.
            IsLoading = false;
        }


        /// <summary>
        /// 郵便番号が変更された時住所がマスタと連動して変更されたか
        /// </summary>
        private bool ZipChangeCheck(ZipDelegate focus)
        {
            // Snapshots of both zip and address values are taken before focus runs, so the
            // comparisons after it can tell what moving focus committed.
            var ownZip = OwnZip.Value;
            var ownAddress1 = OwnAddress1.Value;
            var customerZip = CustomerZip.Value;
            var customerAddress1 = CustomerAddress1.Value;

            // Detached so a zip committed by focus does not run the normal zip handlers; the two
            // checks below do the address lookup themselves.
            OwnZip.ValueChanged -= this.OnOwnZipChangedEventHandler;
            CustomerZip.ValueChanged -= this.OnCustomerZipChangedEventHandler;

            // Reset before the delegate runs, so any value the delegate itself sets on CancelSave
            // is what remains afterwards.
            this.Founder.CancelSave = false;
            // The caller-supplied delegate may commit a pending edit into OwnZip or CustomerZip.
            focus();

            // The finally block reattaches both handlers on every exit, including the early
            // returns and any exception from the checks.
            try
            {
                // The own-company side is checked first, and only when its zip actually changed.
                if (ownZip != OwnZip.Value)
                {
                    // Returning true here skips the customer check, so at most one side is looked
                    // up per call.
                    if (OwnZipChangeCheck(ownAddress1))
                        return true;
                }

                // Reached only when the own side reported no address change.
                if (customerZip != CustomerZip.Value)
                {
                    if (CustomerZipChangeCheck(customerAddress1))
                        return true;
                }

                // Neither zip changed, or neither lookup replaced a non-empty previous address
                // with a different one.
                return false;
            }
            finally
            {
                // The same stored delegate instances are re-added, which is why they are kept in
                // fields rather than created inline.
                OwnZip.ValueChanged += this.OnOwnZipChangedEventHandler;
                CustomerZip.ValueChanged += this.OnCustomerZipChangedEventHandler;
            }
        }


        /// <summary>
        /// 当社の郵便番号が変更された時住所がマスタと連動して変更されたか
        /// </summary>
        private bool OwnZipChangeCheck(string oldAddress1)
        {
            // Looks up the address for the new zip; the current Address1 is passed along with it.
            string newAddress1 = GetNewAddressFromZip(OwnZip.Value, OwnAddress1.Value);

            // An empty or null lookup result leaves the address untouched.
            if (!string.IsNullOrEmpty(newAddress1))
            {
                // A current address that already starts with the lookup result keeps any detail
                // typed after it; e.g. lookup "東京都新宿区" keeps "東京都新宿区西新宿1-1", but "大阪府北区" is
                // replaced. A null current address would throw here.
                if (!OwnAddress1.Value.StartsWith(newAddress1))
                {
                    OwnAddress1.Value = newAddress1;
                }
            }

            if (newAddress1 != null && !string.IsNullOrEmpty(oldAddress1) && oldAddress1 != newAddress1)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// お客様の郵便番号が変更された時住所がマスタと連動して変更されたか
        /// </summary>
        private bool CustomerZipChangeCheck(string oldAddress1)
        {
            // Same lookup as the own-company side, applied to the customer zip and address.
            string newAddress1 = GetNewAddressFromZip(CustomerZip.Value, CustomerAddress1.Value);

            if (!string.IsNullOrEmpty(newAddress1))
            {
                // Keeps a customer address that already begins with the looked-up prefix;
                // otherwise overwrites it. CustomerAddress1.Value must be non-null when the lookup
                // returns text.
                if (!CustomerAddress1.Value.StartsWith(newAddress1))
                {
                    CustomerAddress1.Value = newAddress1;
                }
            }

            // True only when a lookup result exists, the pre-focus address was non-empty and
            // differs from that result.
            if (newAddress1 != null && !string.IsNullOrEmpty(oldAddress1) && oldAddress1 != newAddress1)
            {
                return true;
            }

            return false;
        }


        // === 項目の表示／非表示処理 関連 ===
        #region 項目の表示／非表示処理 関連

        protected override void OnIsCustomerCodeVisibleChanged()
        {
            // The base override runs even during a load; only the panel text refresh is skipped.
            base.OnIsCustomerCodeVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsCustomerDepartmentVisibleChanged()
        {
            base.OnIsCustomerDepartmentVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsCustomerPositionVisibleChanged()
        {
            base.OnIsCustomerPositionVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsCustomerTitleVisibleChanged()
        {
            base.OnIsCustomerTitleVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsCustomerTelVisibleChanged()
        {
            base.OnIsCustomerTelVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsCustomerFaxVisibleChanged()
        {
            base.OnIsCustomerFaxVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        /// <summary>
        /// Product code, tax type and page index visibility call only the base, without a panel
        /// refresh.
        /// </summary>
        protected override void OnIsProductCodeVisibleChanged()
        {
            base.OnIsProductCodeVisibleChanged();
        }

        protected override void OnIsTaxTypeStringVisibleChanged()
        {
            base.OnIsTaxTypeStringVisibleChanged();
        }

        protected override void OnIsPageIndexVisibleChanged()
        {
            base.OnIsPageIndexVisibleChanged();
        }

        protected override void OnIsMailingHouseVisibleChanged()
        {
            base.OnIsMailingHouseVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }

        protected override void OnIsConsumptionTaxVisibleChanged()
        {
            base.OnIsConsumptionTaxVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            // Consumption tax visibility also changes the table rows, not just the panel text.
            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();

            //テーブル部表示
            UpdateTableItems();

            // Only a section layout rebuilds its pages after the table change.
            if (this.Layout is SectionLayout)
            {
                this.UpdateFormPages(true);
            }
        }

        protected override void OnIsTotalWithoutTaxVisibleChanged()
        {
            base.OnIsTotalWithoutTaxVisibleChanged();

            if(IsLoading)
            {
                return;
            }

            // Same three-step update as the consumption tax override: panel text, table rows, then
            // pages for a section layout.
            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
            //テーブル部表示
            UpdateTableItems();

            if (this.Layout is SectionLayout)
            {
                this.UpdateFormPages(true);
            }
        }

        protected override void OnIsRecieptIncludedTaxVisibleChanged()
        {
            base.OnIsRecieptIncludedTaxVisibleChanged();

            if (IsLoading)
            {
                return;
            }

            // The receipt tax visibility affects only the panel text.
            this.UpdateDisplayStringOfControlsWithinLeftAlignedPanel();
        }



        #endregion


        // === 項目のモデル／ビュー連携処理 関連 ===
        #region 項目のモデル／ビュー連携処理 関連

        /// <summary>
        /// フォームモデルのデータをビューの各コントロールに設定する
        /// </summary>
        private void LoadFormModel(FormBase form)
        {
            // 各コントロールに図形情報を読み込み
            FormNo.Value = this.Founder.IsNewForm && !form.FormNo.HasValue
                ? this.Founder.FormSerialNo.ToString()
                : form.FormNo.HasValue ? form.FormNo.ToString() : string.Empty;
            // Like FormNo above, which for a new form without a number uses FormSerialNo and
            // otherwise the number as text or an empty string, a new form without a date takes
            // DefaultFormDate; an existing form keeps its date even when it is null.
            FormDate.Value = this.Founder.IsNewForm && !form.FormDate.HasValue
                ? this.Founder.DefaultFormDate
                : form.FormDate;
            Abstract.Value = form.Abstract;
            BusinessName.Value = form.BusinessName;
            OwnZip.Value = form.OwnZip;
            OwnAddress1.Value = form.OwnAddress1;
            OwnAddress2.Value = form.OwnAddress2;
            OwnTel.Value = form.OwnTel;
            OwnFax.Value = form.OwnFax;
            SalesPerson.Value = form.SalesPerson;
            BankName.Value = form.BankName;
            BankKana.Value = form.BankKana;
            BankCode.Value = form.BankCode;
            BranchName.Value = form.BranchName;
            BranchKana.Value = form.BranchKana;
            BranchCode.Value = form.BranchCode;
            AccountType.Value = form.AccountType;
            AccountNumber.Value = form.AccountNumber;
            AccountName.Value = form.AccountName;
            AccountKana.Value = form.AccountKana;
            CustomerCode.Value = form.CustomerCode;
            CustomerName.Value = form.CustomerName;
            CustomerZip.Value = form.CustomerZip;
            CustomerAddress1.Value = form.CustomerAddress1;
            CustomerAddress2.Value = form.CustomerAddress2;
            CustomerTel.Value = form.CustomerTel;
            CustomerFax.Value = form.CustomerFax;
            CustomerPosition.Value = form.CustomerPosition;
            CustomerDepartment.Value = form.CustomerDepartment;
            CustomerContactPerson.Value = form.CustomerContactPerson;
            CustomerTitle.Value = form.CustomerTitle;
            QuoteSubject.Value = form.QuoteSubject;
            QuoteDeliveryDueDate.Value = form.QuoteDeliveryDueDate;
            QuoteDealProcess.Value = form.QuoteDealProcess;
            QuoteDeliveryPlace.Value = form.QuoteDeliveryPlace;
            QuoteExpirationDate.Value = form.QuoteExpirationDate;
            
            // The title string is filled only together with a business number, so an empty number
            // leaves both blank.
            if (string.IsNullOrEmpty(form.BusinessNumber))
            {
                BusinessNumber.Value = string.Empty;
                BusinessNumberTitle.Value = string.Empty;
            }
            else
            {
                BusinessNumber.Value = form.BusinessNumber;
                BusinessNumberTitle.Value = LayoutControlTypeHelper.ToDisplayString(LayoutControlType.CorpInvoiceNumberVal);
            }


            // Each optional value is wrapped in a new ValueWrapper and appended to whatever the
            // collection already holds.
            foreach (var optionalString in form.OptionalStrings)
            {
                var vw = new ValueWrapper<string>();
                vw.Value = optionalString;
                OptionalStrings.Add(vw);
            }

            foreach (var optionalNumber in form.OptionalNumbers)
            {
                var vw = new ValueWrapper<decimal?>();
                vw.Value = optionalNumber;
                OptionalNumbers.Add(vw);
            }

            foreach (var optionalDate in form.OptionalDates)
            {
                var vw = new ValueWrapper<DateTime?>();
                vw.Value = optionalDate;
                OptionalDates.Add(vw);
            }

            // SealList is a list of lists; each inner list becomes an ObservableCollection of seal
            // view models.
            foreach (var list in form.SealList)
            {
                var list2 = new ObservableCollection<SalesPersonSealViewModel>();

                foreach (var item in list)
                {
                    var vm = new SalesPersonSealViewModel();
                    // The child is initialised before its Model is assigned.
                    this.InitializeChild(vm);

                    vm.Model = item;

                    list2.Add(vm);
                }

                SealList.Add(list2);
            }

            if (form is FormBillingBase billing) //見積書以外
            {
                // A missing total is shown as 0.
                Total.Value = billing.Total ?? 0;

                // Quote and DeliveryInvoice turn null tax and withholding into 0, Detailed and 集計表
                // keep null, and any other form type leaves these two wrappers as they were.
                switch (this.Founder.FormType)
                {
                    case FormType.Quote:
                    case FormType.DeliveryInvoice:
                        ConsumptionTax.Value = billing.ConsumptionTax ?? 0;
                        GensenZeigaku.Value = billing.GensenZeigaku ?? 0;
                        break;

                    case FormType.Detailed:
                    case FormType.集計表:
                        ConsumptionTax.Value = billing.ConsumptionTax;
                        GensenZeigaku.Value = billing.GensenZeigaku;
                        break;
                }

                TotalWithoutTax.Value = billing.TotalWithoutTax ?? 0;
                // The previous total keeps null, unlike the other amounts in this block, which
                // fall back to 0.
                PrevTotal.Value = billing.PrevTotal;
                PaidMoney.Value = billing.PaidMoney ?? 0;
                CarryOver.Value = billing.CarryOver ?? 0;
                ThisBuy.Value = billing.ThisBuy ?? 0;
                ThisTotal.Value = billing.ThisTotal ?? 0;
            }

            if (form is FormRecipt receipt)
            {
                RecieptPrice.Value = receipt.RecieptPrice; ;
                RecieptIncludedTax.Value = receipt.RecieptIncludedTax;
            }

            // FormDetailed instances are excluded here and handled by the last block instead.
            if (form is FormQuoteDeliveryInvoice invoice && !(form is FormDetailed))
            {
                //通常のアプリケーションでは新規時印刷書式マスタで指定した計算区分
                //但し印刷書式登録(V22.2以降、印刷書式マスタ＝>フォーム管理サーバー)では新規時FormModel.TaxCountingの値
                TaxCounting.Value = this.Founder.OriginalDataSourceType == null
                                    && (this.Founder.ViewScreen & ViewScreen.DataEditor) == ViewScreen.DataEditor
                                    ? this.Founder.DefaultTaxCounting
                                    : invoice.TaxCounting;

                // TaxCounting above uses Founder.DefaultTaxCounting only when there is no
                // OriginalDataSourceType and the DataEditor flag is set in ViewScreen; otherwise
                // it uses the invoice's own value.
                GensenZeigakuType.Value = invoice.GensenZeigakuType;

                //新規時は印刷書式マスタから「端数処理」のデフォルト値を取得
                if (this.Founder.IsNewForm && this.Founder.OriginalDataSourceType == null)
                {
                    // New form with no data source: always the default from Founder.
                    Rounding.Value = this.Founder.ConsumptionTaxFractionHandling;
                }
                else if (this.Founder.IsNewForm || this.Founder.OriginalDataSourceType == DataSourceType.帳票)
                {
                    // New form with a data source, or data from 帳票: the stored rounding, falling
                    // back to the default when null.
                    Rounding.Value = invoice.Rounding ?? this.Founder.ConsumptionTaxFractionHandling;
                }
                else
                {
                    // Any other existing form: a missing rounding becomes None, not the default.
                    Rounding.Value = invoice.Rounding ?? FractionHandling.None;
                }
                              

                FukkotokubetsuShotokuZei.Value = invoice.FukkoZeiSetting;

                // 復興特別所得税の設定チェックがオンかつ源泉徴収区分が「源泉徴収あり」の場合、確認メッセージを表示する。
                if (this.Founder.IsNewForm && (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Calc))
                {
                    // The prompt is shown only for new forms whose withholding type is Calc, and
                    // gets the loaded form date and surtax setting.
                    this.PopupFukkoTokubetsuShotokuZei(FormDate.Value, FukkotokubetsuShotokuZei.Value);
                }

                // 税適用日
                if (invoice.TaxBaseDate.HasValue) {
                    // A stored tax base date turns the tax date option on with that date.
                    UseTaxDate.Value = true;
                    TaxDate.Value = new DateTime?(invoice.TaxBaseDate.Value);
                }
                else {
                    // Without one the option is off, and TaxDate still holds today's local date.
                    UseTaxDate.Value = false;
                    TaxDate.Value = new DateTime?(DateTime.Now.Date);
                }


                // Items are loaded after the tax settings above, and the tax rate check for new or
                // history forms runs after them.
                LoadFormItems<FormItem>(invoice.Items);

                // 新規作成時または履歴から開いた時、各明細行の消費税率を逆算
                if (this.Founder.IsNewForm || this.Founder.IsHistory)
                {
                    //税率逆算
                    this.CheckTaxRate();
                }

            }

            if (form is FormDetailed)
            {
                var detailed = form as FormDetailed;

                // Withholding type is fixed to Detailed for this form type, whatever the model
                // holds.
                GensenZeigakuType.Value = Obtato.Seikyu.Model.GensenZeigakuType.Detailed; //明細書は源泉徴収区分「明細書」固定

                LoadFormItems<FormDetailedItem>(detailed.Items);
            }
        }


        /// <summary>
        /// コントロールとプロパティを紐付け
        /// </summary>
        private void SetPropertyChangedEvents()
        {
            // The zip handlers are kept in fields so ZipChangeCheck can remove and re-add the same
            // delegates; the second argument of MakeWeak is a callback that removes the handler
            // from its event.
            OnOwnZipChangedEventHandler = EventHandlerUtils.MakeWeak<ValueChangedEventArgs<string>>(this.OnOwnZipChanged, eh => OwnZip.ValueChanged -= eh);
            OnCustomerZipChangedEventHandler = EventHandlerUtils.MakeWeak<ValueChangedEventArgs<string>>(this.OnCustomerZipChanged, eh => CustomerZip.ValueChanged -= eh);
            
            // No
            FormNo.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<string>>(this.OnFormNoChanged, eh => FormNo.ValueChanged -= eh);
            FormNo.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<string>>(this.OnFormNoChanged, eh => FormNo.ValueChanged -= eh);


            // 郵便番号
            OwnZip.ValueChanged += this.OnOwnZipChangedEventHandler;
            // Attached through the stored fields instead of a fresh MakeWeak call, so the -= in
            // ZipChangeCheck matches them.
            CustomerZip.ValueChanged += this.OnCustomerZipChangedEventHandler;

            // 源泉徴収区分
            GensenZeigakuType.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<GensenZeigakuType>>(this.OnGensenZeigakuTypeChanged, eh => GensenZeigakuType.ValueChanged -= eh);
            // 源泉徴収額
            GensenZeigaku.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<decimal?>>(this.OnGensenZeigakuChanged, eh => GensenZeigaku.ValueChanged -= eh);

            // 計算区分
            TaxCounting.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<TaxCounting>>(this.OnTaxCountingChanged, eh => TaxCounting.ValueChanged -= eh);
            // 端数処理
            Rounding.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<FractionHandling>>(this.OnRoundingChanged, eh => Rounding.ValueChanged -= eh);

            // 前回請求額
            PrevTotal.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<decimal?>>(this.OnPrevTotalChanged, eh => PrevTotal.ValueChanged -= eh);

            // 復興特別所得税
            FukkotokubetsuShotokuZei.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<bool>>(this.OnFukkotokubetsuShotokuZeiChanged, eh => FukkotokubetsuShotokuZei.ValueChanged -= eh);

            // 税適用日
            FormDate.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<DateTime?>>(this.OnFormDateChanged, eh => FormDate.ValueChanged -= eh);
            // A change to the form date, the tax date switch or the tax date each reaches its own
            // tax date handler.
            UseTaxDate.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<bool>>(this.OnUseTaxDateChanged, eh => UseTaxDate.ValueChanged -= eh);
            TaxDate.ValueChanged += EventHandlerUtils.MakeWeak<ValueChangedEventArgs<DateTime?>>(this.OnTaxDateChanged, eh => TaxDate.ValueChanged -= eh);
        }
        #endregion
    }
}
