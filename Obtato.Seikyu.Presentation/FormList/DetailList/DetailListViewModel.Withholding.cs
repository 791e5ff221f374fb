/*
 * Adds summary and spacer lines to form detail lists, records paid state on selected forms, and
 * works out withholding tax for selected invoices. The detail-line helpers append FormDetailedItem
 * rows to a list the caller owns. AddItemTaxOnBilling also totals qualifying product lines by rate
 * and then switches those lines from DontAlwaysFractionCalculate to TaxExcluded. For withholding,
 * SelectInvoiceForm sorts invoices into calc, input and other lists. Input invoices contribute
 * their typed amount. Calc invoices are summed into tax-inclusive and tax-exclusive bases, kept
 * apart by FukkoZeiSetting, and then put through CalcGensen.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unity;
using Obtato.CommonApp.Navi;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.ViewModels;

#endregion

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// 帳票一覧画面ViewModel
    /// </summary>
    public partial class DetailListViewModel : ChildViewModelBase
    {
        /// <summary>
        /// 請求時消費税を足す
        /// </summary>
        /// <param name="formItems">帳票明細</param>
        /// <param name="totalConsumptionTax">合計消費税</param>
        private void AddItemTotalConsumptionTax(List<FormDetailedItem> formItems, decimal totalConsumptionTax)
        {
            // The line is appended after whatever is already in the list, so the caller sets its
            // position by when it calls this. Its ItemType is not Product, which keeps it out of
            // the per-rate totals in AddItemTaxOnBilling.
            FormDetailedItem item = new FormDetailedItem
            {
                ProductName = MakeTotalTaxText(),
                Price = totalConsumptionTax,
                ItemType = ItemType.税抜き消費税額,
                TaxCounting = TaxCounting.NotApplicable,
                TaxRateTypeID = Guid.Empty
            };
            formItems.Add(item);
        }

        /// <summary>
        /// スペースを足す
        /// </summary>
        /// <param name="formItems">帳票明細</param>
        private void AddSpace(List<FormDetailedItem> formItems)
        {
            // This is a blank separator row. Name and Price are not set, so both keep their
            // defaults, and its Unspecified ItemType keeps it out of every Product-only filter in
            // this class.
            FormDetailedItem item = new FormDetailedItem
            {
                ItemType = ItemType.Unspecified,
                TaxCounting = TaxCounting.NotApplicable,
                TaxRateTypeID = Guid.Empty
            };
            formItems.Add(item);
        }

        /// <summary>
        /// 外税時専用の行末に請求時消費税を足す
        /// </summary>
        /// <param name="formItems">帳票明細</param>
        private void AddItemTaxOnBilling(List<FormDetailedItem> formItems, FractionHandling handling)
        {
            // 非課税の税率区分IDを取得します。
            var exemptionTaxRateTypeId = TaxRateTypeUtility.GetExemptionTaxRateTypeId();

            // 軽減判定と消費税率毎の請求時消費税小計を計算します。
            var quentyResult = from formItem in formItems
                               where formItem.ItemType == ItemType.Product
                                    && formItem.TaxCounting == TaxCounting.DontAlwaysFractionCalculate
                                    && formItem.TaxRateTypeID != exemptionTaxRateTypeId
                               group formItem by new { ReductionType = TaxRateTypeUtility.GetReductionTypeFromTaxRateType(formItem.TaxRateTypeID), TaxRate = TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(formItem.TaxRateTypeID) } into groupedFormItem
                               select new
                               {
                                   // Lines with the same rate but a different reduction type form
                                   // separate groups, so each gets its own tax line. A line with
                                   // no Price adds 0 to its group.
                                   groupedFormItem.Key.ReductionType,
                                   groupedFormItem.Key.TaxRate,
                                   Price = groupedFormItem.Sum(x => x.Price ?? 0)
                               };

            // 軽減判定・消費税率（小さい順）で整列します。
            foreach (var v in
                quentyResult.OrderBy(x => x.ReductionType).OrderBy(x => x.TaxRate))
            {
                // 課税対象額 * 消費税率の端数を指定の端数処理で丸めます。
                string productName = (v.ReductionType == 0) ? "請求時消費税 <{0:#0.0##}%>" : "請求時消費税 <{0:#0.0##}%> (軽)";
                // OrderBy buffers the whole query before yielding, which is what lets this loop
                // add to formItems without an enumeration error. The second OrderBy sorts by rate,
                // and because it is stable, a plain line stays ahead of a reduced one at the same
                // rate. The format shows a rate of 10 as "10.0". A subtotal of 1,234 at rate 10
                // gives 123.4 before it is rounded with handling.
                FormDetailedItem item = new FormDetailedItem
                {
                    ProductName = string.Format(productName, v.TaxRate),
                    Price = NumberHelper.Round(handling, v.Price * v.TaxRate / 100),
                    ItemType = ItemType.BillTax,
                    TaxCounting = TaxCounting.TaxExcluded,
                    TaxRateTypeID = Guid.Empty
                };
                formItems.Add(item);
            }

            // This runs after the tax lines are added, and it only matches Product lines, so the
            // new Total lines are never touched. Lines whose rate is 0 keep TaxOnBilling.
            foreach (var formItem in formItems.Where(
                x =>
                    x.ItemType == ItemType.Product
                    && x.TaxCounting == TaxCounting.DontAlwaysFractionCalculate
                    && TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(x.TaxRateTypeID) != 0))
            {
                // 明細行の「外税専用」を「外税」に戻します。
                formItem.TaxCounting = TaxCounting.TaxExcluded;
            }
        }

        /// <summary>
        /// Marks each listed form as paid or unpaid and stamps it with the same time and system
        /// memo. Ids with no form info are skipped, and the method returns true whenever it
        /// finishes without an exception.
        /// </summary>
        private bool UpdateSelectedForm(List<Guid> guid, bool? paid, string form, int no, IDaoFactory factory)
        {
            Logger.Info("入金チェック変更");
            // Each id is handled on its own, with a lookup and then an update. Forms earlier in
            // the list can already be updated when a later id stops the method.
            foreach (var id in guid)
            {
                // 帳票情報を取得します。
                var formInfo = factory.GetDao<IFormInfoDao>().GetQuery()
                    .Where(o => o.ID == id)
                    .AsEnumerable()
                    .Take(1)
                    .FirstOrDefault();
                if (formInfo == null)
                {
                    continue;
                }
                // The time is read once per form, so DateUpdated and the memo date agree on that
                // form, while a later form can get a later time. With no = 42, the memo shows the
                // number as 00000042.
                var dateTime = DateTime.Now;

                // システム備考
                var sysMemo = string.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}に{1}(帳票番号：{2:D8})を作成しました。", dateTime, form, no);

                // 帳票を取得します。
                var selectedForm = factory.GetDao<IFormDao>().GetQuery()
                    .Where(f => f.ID == id)
                    .AsEnumerable()
                    .Take(1)
                    .First();
                // A form that is neither a billing form nor a receipt matches neither cast and is
                // left unchanged.
                FormBillingBase formInvoice = selectedForm as FormBillingBase;
                // The form is read with First, so an id that has form info but no form ends the
                // whole method with an exception instead of being skipped.
                FormRecipt formPayment = selectedForm as FormRecipt;

                // 請求書は、入金チェック済みであるか
                if (formInvoice != null)
                {
                    // 入金チェック済みフラグを更新(更新日時、システム備考)
                    formInvoice.Paid = paid;
                    // The paid value is stored as given, including null.
                    formInvoice.DateUpdated = dateTime;
                    formInvoice.SystemMemo = sysMemo;
                    // A form that is a FormBillingBase takes this branch even if it is also a
                    // FormRecipt, because the receipt case is only reached in the else.
                    factory.GetDao<IFormDao>().Update(formInvoice);
                }
                else
                {
                    // 領収書は、常に入金済みであるか
                    if (formPayment != null)
                    {
                        // 更新日時、システム備考を更新
                        formPayment.DateUpdated = dateTime;
                        formPayment.SystemMemo = sysMemo;
                        // Receipts get only the new time and memo. The paid argument is never
                        // applied to them.
                        factory.GetDao<IFormDao>().Update(formPayment);
                    }
                }
            }
            // The result is true even when every id was skipped or the list was empty.
            return true;
        }

        #region 源泉処理

        /// <summary>
        /// Returns the types of every selected invoice combined as flags. For example, one Calc
        /// invoice and one Input invoice give Auto | Direct. If there are no such invoices, the
        /// result stays Non.
        /// </summary>
        private GensenType CheckGensenType(List<FormBase> forms)
        {
            GensenType roudingType = GensenType.Non;
            GensenZeigakuType gensenZeigakuType = GensenZeigakuType.Non;
            foreach (var form in forms)
            {
                var tmpForm = form as FormQuoteDeliveryInvoice;
                if (tmpForm == null)
                {
                    continue;
                }

                gensenZeigakuType = tmpForm.GensenZeigakuType;
                switch (gensenZeigakuType)
                {
                    case GensenZeigakuType.Non:
                        // Non sets the NoUse bit. An invoice without withholding therefore still
                        // shows up in the result, unlike a list with no invoices at all.
                        roudingType |= GensenType.NoUse;
                        break;
                    case GensenZeigakuType.Calc:
                        roudingType |= GensenType.Auto;
                        break;
                    case GensenZeigakuType.Input:
                        roudingType |= GensenType.Direct;
                        break;
                }
            }
            return roudingType;
        }

        /// <summary>
        /// 明細項目に源泉項目があるかどうかのチェック
        /// </summary>
        private bool CheckGensenItem(List<FormBase> forms)
        {
            foreach (var form in forms)
            {
                var tmpForm = form as FormDetailed;
                if (tmpForm == null)
                {
                    continue;
                }
                // Returns true when any detailed form has at least one Gensen line.
                var gensenItems = tmpForm.Items.Where(x => x.ItemType == ItemType.BillGensen);
                if (gensenItems != null && gensenItems.Count() > 0)
                {
                    //  源泉明細項目があるなら
                    return true;
                }
            }
            // An empty list, or one with no FormDetailed forms, gives false.
            return false;
        }

        /// <summary>
        /// 明細型の帳票があるかのチェック
        /// </summary>
        private bool CheckFormDetalied(List<FormBase> forms)
        {
            foreach (var form in forms)
            {
                var tmpForm = form as FormDetailed;
                if (tmpForm == null)
                {
                    continue;
                }

                // The first FormDetailed form decides the answer, and no further forms are
                // examined.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 明細の税端数設定のチェックを行う
        /// </summary>
        private bool CheckRoudingSetting(List<FormBase> forms)
        {
            foreach (var form in forms)
            {
                var tmpForm = form as FormQuoteDeliveryInvoice;
                if (tmpForm == null)
                {
                    continue;
                }
                // A null Rounding counts the same as None. The method returns true for the first
                // invoice with no explicit fraction handling, and false only when every invoice
                // sets one or there are no invoices.
                if (tmpForm.Rounding != null)
                {
                    if (tmpForm.Rounding.Value != FractionHandling.None)
                    {
                        //  端数処理を指定している場合は対象外
                        continue;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 請求書一覧から源泉税を計算する請求書と、請求書に入力された源泉の請求書とを
        /// 振り分ける
        /// </summary>
        /// <param name="collection">請求書一覧</param>
        /// <param name="calcForm">源泉計算する請求書</param>
        /// <param name="inputForm">入力された源泉額の請求書</param>
        /// <param name="otherForm">その他の請求書</param>
        /// <returns>中身が源泉含む明細型か</returns>
        private bool SelectInvoiceForm(List<FormBase> collection, List<FormQuoteDeliveryInvoice> calcForm, List<FormQuoteDeliveryInvoice> inputForm, List<FormBase> otherForm)
        {
            int gensenItemCount = 0;


            // The three lists come from the caller and are only appended to, so anything already
            // in them is kept.
            foreach (var item in collection)
            {
                var tmpInvoiceForm = item as FormQuoteDeliveryInvoice;
                if (tmpInvoiceForm == null)
                {
                    otherForm.Add(item);
                    continue;
                }

                // Only withholding lines are counted here.
                gensenItemCount += tmpInvoiceForm.Items.Where(r => r.ItemType == ItemType.BillGensen).Count();

                // Lines are counted on every invoice, including Non ones, before the invoice is
                // placed in one list by its type. A type outside these three cases goes to no
                // list.
                switch (tmpInvoiceForm.GensenZeigakuType)
                {
                    case GensenZeigakuType.Non:
                        otherForm.Add(item);
                        break;
                    case GensenZeigakuType.Calc:
                        calcForm.Add(tmpInvoiceForm);
                        break;
                    case GensenZeigakuType.Input:
                        inputForm.Add(tmpInvoiceForm);
                        break;
                }
            }
            return gensenItemCount > 0;
        }


        /// <summary>
        /// The value summed is GensenZeigaku, the amount typed on each invoice, with no rate
        /// applied. An empty sequence gives 0.
        /// </summary>
        private decimal GetInputGensenZeiTaishoKingaku(IEnumerable<FormQuoteDeliveryInvoice> inputForms)
        {
            // Only Input invoices contribute to this sum, and a missing amount counts as 0.
            return inputForms.Where(formQuoteDeliveryInvoice => formQuoteDeliveryInvoice.GensenZeigakuType == GensenZeigakuType.Input).Sum(
                     formQuoteDeliveryInvoice => formQuoteDeliveryInvoice.GensenZeigaku ?? 0);
        }


        /// <summary>
        /// The tax-inclusive and tax-exclusive bases are each put through the full calculation, so
        /// the caller gets both results.
        /// </summary>
        private void GetCalcGensenZeiGaku(IEnumerable<FormQuoteDeliveryInvoice> calcForms, out decimal zeikomiBaseGensenZeiGaku, out decimal zeinukiBaseGensenZeiGaku)
        {
            decimal zeikomiGensenZeiTaishoKingaku;
            decimal zeikomiFukkoTokubetsuGensenZeiTaishoKingaku;
            decimal zeinukiGensenZeiTaishoKingaku;
            decimal zeinukiFukkoTokubetsuGensenZeiTaishoKingaku;

            //ここで源泉税対象金額区分に「計算」を設定している請求書の源泉税対象金額を求める
            GetCalcGensenZeiTaishoKingaku(calcForms, out zeikomiGensenZeiTaishoKingaku, out zeikomiFukkoTokubetsuGensenZeiTaishoKingaku, out zeinukiGensenZeiTaishoKingaku, out zeinukiFukkoTokubetsuGensenZeiTaishoKingaku);

            // For example, one Calc invoice with TotalWithoutTax 1,000,000 and ConsumptionTax
            // 100,000, no surtax setting and no detailed tax gives bases of 1,100,000 and
            // 1,000,000. CalcGensen then returns 120,000 and 100,000.
            zeikomiBaseGensenZeiGaku = CalcGensen(zeikomiGensenZeiTaishoKingaku, zeikomiFukkoTokubetsuGensenZeiTaishoKingaku);
            zeinukiBaseGensenZeiGaku = CalcGensen(zeinukiGensenZeiTaishoKingaku, zeinukiFukkoTokubetsuGensenZeiTaishoKingaku);
        }

        /// <summary>
        /// 源泉計算の対象金額を求める
        /// ここでは導いた金額を1,000,000や95,000,000などで分けることは行わない
        /// </summary>
        private void GetCalcGensenZeiTaishoKingaku(IEnumerable<FormQuoteDeliveryInvoice> calcForms, out decimal zeikomiGensenTaishoGaku, out decimal zeikomiFukkoTokubetsuGensenTaishoGaku, out decimal zeinukiGensenTaishoGaku, out decimal zeinukiFukkoTokubetsuGensenTaishoGaku)
        {
            //初期化
            zeikomiGensenTaishoGaku = 0;
            zeikomiFukkoTokubetsuGensenTaishoGaku = 0;
            zeinukiGensenTaishoGaku = 0;
            zeinukiFukkoTokubetsuGensenTaishoGaku = 0;

            // The detailed tax is computed once over the whole set, and it is added only after the
            // loop has summed the invoice totals.
            decimal excludedDetailedTax = 0;
            decimal excludedDetailedTaxWithFukko = 0;
            //外税の明細を計算する
            CalcExcludedDetailedTax(calcForms, out excludedDetailedTax, out excludedDetailedTaxWithFukko);

            // Each Calc invoice feeds one pair of bases, chosen by FukkoZeiSetting. Other types
            // are skipped even when the caller passes them in.
            foreach (FormQuoteDeliveryInvoice calcForm in calcForms)
            {
                if (calcForm.GensenZeigakuType != GensenZeigakuType.Calc)
                {
                    continue;
                }

                // For example, TotalWithoutTax 200,000 with ConsumptionTax 20,000 adds 220,000 to
                // the tax-inclusive base and 200,000 to the tax-exclusive one. A missing amount
                // counts as 0.
                if (calcForm.FukkoZeiSetting)
                {
                    //復興特別所得税対象の税込額・税抜額を加算
                    zeikomiFukkoTokubetsuGensenTaishoGaku += (calcForm.TotalWithoutTax ?? 0) + (calcForm.ConsumptionTax ?? 0);
                    zeinukiFukkoTokubetsuGensenTaishoGaku += calcForm.TotalWithoutTax ?? 0;
                }
                else
                {
                    //通常の税込額・税抜額を加算
                    zeikomiGensenTaishoGaku += (calcForm.TotalWithoutTax ?? 0) + (calcForm.ConsumptionTax ?? 0);
                    zeinukiGensenTaishoGaku += calcForm.TotalWithoutTax ?? 0;
                }
            }
            // Only the tax-inclusive bases get the billing-time tax. The tax-exclusive bases stay
            // pre-tax.
            zeikomiGensenTaishoGaku = zeikomiGensenTaishoGaku + excludedDetailedTax;
            zeikomiFukkoTokubetsuGensenTaishoGaku = zeikomiFukkoTokubetsuGensenTaishoGaku + excludedDetailedTaxWithFukko;
        }

        /// <summary>
        /// Both out values are set even when no invoice qualifies. Only Calc invoices with
        /// DontAlwaysFractionCalculate contribute items, and they are split by FukkoZeiSetting the
        /// same way as the bases.
        /// </summary>
        private void CalcExcludedDetailedTax(IEnumerable<FormQuoteDeliveryInvoice> calcForms, out decimal excludedDetailedTax, out decimal excludedDetailedTaxWithFukko)
        {
            List<FormItem> fukkoItemList = new List<FormItem>();
            List<FormItem> normalItemList = new List<FormItem>();

            foreach (var calcForm in calcForms)
            {
                // Items are pooled across invoices and taxed as one list, so rounding is applied
                // to the combined list, not to each invoice separately.
                if (calcForm.GensenZeigakuType == GensenZeigakuType.Calc && calcForm.TaxCounting == TaxCounting.DontAlwaysFractionCalculate)
                {
                    // ToArray copies the item references at this point, so later changes to an
                    // invoice's Items collection do not change these lists.
                    if (calcForm.FukkoZeiSetting)
                    {
                        //復興対象
                        fukkoItemList.AddRange(calcForm.Items.ToArray());
                    }
                    else
                    {
                        //通常
                        normalItemList.AddRange(calcForm.Items.ToArray());
                    }
                }
            }

            //外税の計算を行う・明細で計算をする
            excludedDetailedTax = IFormBillingHelper.CalcConsumptionTax(normalItemList, TaxFractionHandling, TaxCounting.TaxExcluded,
                                                                       id => TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(id), TaxRateTypeUtility.GetExemptionTaxRateTypeId());
            // Both lists are taxed as TaxExcluded with this view model's TaxFractionHandling and
            // the same exemption id. Each invoice's own Rounding value is not used here.
            excludedDetailedTaxWithFukko = IFormBillingHelper.CalcConsumptionTax(fukkoItemList, TaxFractionHandling, TaxCounting.TaxExcluded,
                                                                       id => TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(id), TaxRateTypeUtility.GetExemptionTaxRateTypeId());
        }

        /// <summary>
        /// 源泉税計算
        /// </summary>
        private decimal CalcGensen(decimal gensenTaishoGaku, decimal fukkoTokubetsuShotokuzeiGensenTaishoGaku)
        {
            // For the plain base, 1,500,000 gives 500,000 × 0.2 + 100,000 = 200,000, and 800,000
            // gives 80,000. Both branches give 100,000 at exactly 1,000,000.
            decimal res;
            //通常
            if (gensenTaishoGaku > 1000000)
            {
                res = (gensenTaishoGaku - 1000000) * 0.2m + 100000;
            }
            else
            {
                res = gensenTaishoGaku * 0.1m;
            }
            // Each part is rounded up separately before the two are added.
            res = NumberHelper.Round(FractionHandling.Ceiling, res); //切り上げを使う

            //復興対象
            decimal fukkoRes;
            // These rates include the surtax. For example, 1,500,000 gives 500,000 × 0.2042 +
            // 102,100 = 204,200, and 500,000 gives 51,050. Both branches meet at 102,100.
            if (fukkoTokubetsuShotokuzeiGensenTaishoGaku > 1000000)
            {
                fukkoRes = (fukkoTokubetsuShotokuzeiGensenTaishoGaku - 1000000) * 0.2042m + 102100;
            }
            else
            {
                fukkoRes = fukkoTokubetsuShotokuzeiGensenTaishoGaku * 0.1021m;
            }
            fukkoRes = NumberHelper.Round(FractionHandling.Ceiling, fukkoRes); //切り上げを使う

            // A zero base in either part adds 0, so a call with one base at 0 returns only the
            // other part's amount.
            return res + fukkoRes;
        }

        #endregion
    }
}
