/*
 * Builds one detailed statement from a set of selected forms and reports the outcome to the user.
 * MakeFormDetailed first validates the selection, recording an error code and stopping on gensen
 * or rounding problems. It then has SelectInvoiceForm split the forms into three lists, turns each
 * list into a block of detail lines and joins the blocks in a fixed order. When per-tax-rate
 * printing is enabled and allowed, CalcConsumptionTaxByTaxRate, calcexcludedDetailedItem and
 * MakeTallyType add up price and consumption tax for each tax rate and reduction type. The
 * statement and the status update of the source forms are written in one Context.Transaction call,
 * and ShowMessage turns the collected ErrorCodes and counts into a single dialog.
 */
namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormList.Common;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.Presentation.Properties;
    using Obtato.Seikyu.Model.Helpers;

    public partial class DetailListViewModel : ChildViewModelBase
    {
        #region for Detailed
        /// <summary>
        /// Creates at most one detailed statement for customer from collection, and increments
        /// createFormCount only when both the statement insert and the source-form update report
        /// success. A validation failure adds to ErrorCodes and returns before anything is written.
        /// ErrorCodes is never cleared here, so codes from earlier calls stay visible to
        /// ShowMessage.
        /// </summary>
        private void MakeFormDetailed(List<FormBase> collection, FormBase customer, ref int createFormCount)
        {
            GensenType gensenType = this.CheckGensenType(collection);
            // The mask comparison is true only when every bit of GensenType.Auto_Direct is present
            // in what CheckGensenType returned; a result that carries only some of those bits
            // passes on.
            if (GensenType.Auto_Direct == (gensenType & GensenType.Auto_Direct))
            {
                this.ErrorCodes.Add(ErrorOnMakeingFormDetailed.GensenType);
                return;
            }

            // A CheckGensenItem hit stops the run in the same way, before any settings are read.
            if (this.CheckGensenItem(collection))
            {
                this.ErrorCodes.Add(ErrorOnMakeingFormDetailed.GensenItem);
                return;
            }

            // Only the first Setting row is read, and its FormOption flags drive every per-rate
            // branch below.
            Setting settings = Context.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).FirstOrDefault();

            // A detailed-check failure is only a warning: with per-rate printing on it shows M009
            // and carries on. It also disables the rounding check and the per-rate totals further
            // down.
            bool errorDetalied = CheckFormDetalied(collection);
            if (settings.FormOption.PrintByTaxRate_Detailed)
            {
                if (errorDetalied)
                {
                    DialogService.Show(Properties.Resources.Message003_M009, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // The rounding check is always evaluated, but it aborts the run only when per-rate
            // printing is on and the detailed check passed; otherwise its result is ignored.
            bool errorRounding = CheckRoudingSetting(collection);
            if (settings.FormOption.PrintByTaxRate_Detailed && !errorDetalied)
            {
                if (errorRounding)
                {
                    this.ErrorCodes.Add(ErrorOnMakeingFormDetailed.Rounding);
                    return;
                }
            }                       
                
            // SelectInvoiceForm fills these three lists from collection, and they become the
            // statement's blocks in this order: formQuoteDelivery, formInvoiceTaxBilling,
            // formInvoiceTax.
            List<FormQuoteDeliveryInvoice> formInvoiceTaxBilling = new List<FormQuoteDeliveryInvoice>();
            List<FormQuoteDeliveryInvoice> formInvoiceTax = new List<FormQuoteDeliveryInvoice>();
            List<FormBase> formQuoteDelivery = new List<FormBase>();
            bool hasExclusionTax = this.SelectInvoiceForm(collection, formInvoiceTaxBilling, formInvoiceTax, formQuoteDelivery);
            // Invoices with withholding lines prevent per-rate totals later on. The user is
            // warned here, and the statement is still created without totals.
            if (hasExclusionTax && settings.FormOption.PrintByTaxRate_Detailed && !errorDetalied)
            {
                DialogService.Show(Properties.Resources.Message003_M008, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // updateForms collects the ID of every form used by any block, so UpdateSelectedForm
            // can stamp all of them with the new statement number.
            List<Guid> updateForms = new List<Guid>();
            int createdFormNo = 0;
            bool createResult = true;
            // formdate, emp and include are passed by ref through each Add call within one block,
            // and they are reset before the next block starts. If include ends up true, a
            // billing-tax line is appended after that block.
            DateTime? formdate = null;
            int? emp = null;
            bool include = false;
            /* create itemdetail */
            List<FormDetailedItem> formItems = new List<FormDetailedItem>();
            foreach (FormBase form in formQuoteDelivery)
            {
                this.AddItemFromForm(formItems, form, ref formdate, ref emp, ref include);
                updateForms.Add(form.ID);
            }

            if (include)
            {
                // Each of the three blocks gets its billing-tax line with the same
                // TaxFractionHandling.
                this.AddItemTaxOnBilling(formItems, this.TaxFractionHandling);
            }

            List<FormDetailedItem> settingGensenFormItems;
            decimal exclusiveTaxTarget;
            IList<TallyTaxRate> taxRateGrouping;
            List<FormDetailedItem> settingExclusionFormItems2 = new List<FormDetailedItem>();
            // The spacer before the billing-invoice block is added only when that block and the
            // quote/delivery block both have content.
            if (formInvoiceTaxBilling.Any() && formItems.Any())
            {
                /* Space */
                this.AddSpace(settingExclusionFormItems2);
            }
            {
                decimal zeikomiBaseGensenZeiGaku = 0m, zeinukiBaseGensenZeiGaku = 0m;
                formdate = null;
                emp = null;
                include = false;
                // gensenAutoCalc becomes true only when formInvoiceTaxBilling has forms, and it is
                // passed to CreateNewFormDetailed.
                bool gensenAutoCalc = false;
                formdate = null;
                emp = null;
                include = false;
                foreach (FormQuoteDeliveryInvoice form in formInvoiceTaxBilling)
                {
                    this.AddItemInvoice(settingExclusionFormItems2, form, ref formdate, ref emp, ref include);
                    updateForms.Add(form.ID);

                }

                // Both out amounts are computed over formInvoiceTaxBilling only and are handed
                // unchanged to CreateNewFormDetailed inside the transaction.
                GetCalcGensenZeiGaku(formInvoiceTaxBilling, out zeikomiBaseGensenZeiGaku, out zeinukiBaseGensenZeiGaku);

                if (include)
                {
                    this.AddItemTaxOnBilling(settingExclusionFormItems2, this.TaxFractionHandling);
                }

                // This block ends with a line from the parameterless AddItemTaxGensen overload,
                // whereas the formInvoiceTax block below passes an explicit target amount.
                if (formInvoiceTaxBilling.Any())
                {
                    gensenAutoCalc = true;
                    this.AddItemTaxGensen(settingExclusionFormItems2);
                }

                settingGensenFormItems = new List<FormDetailedItem>();
                // The spacer test looks only at formItems, so without quote/delivery lines no
                // spacer is added before this block, even when the billing block has lines.
                if (formInvoiceTax.Any() && formItems.Any())
                {
                    /* Space */
                    this.AddSpace(settingGensenFormItems);
                }

                formdate = null;
                emp = null;
                include = false;
                foreach (FormQuoteDeliveryInvoice form in formInvoiceTax)
                {
                    this.AddItemInvoice(settingGensenFormItems, form, ref formdate, ref emp, ref include);
                    updateForms.Add(form.ID);
                }
                // exclusiveTaxTarget is read from formInvoiceTax before the billing-tax line is
                // added, and it feeds this block's gensen line.
                exclusiveTaxTarget = GetInputGensenZeiTaishoKingaku(formInvoiceTax);
                
                if (include)
                {
                    this.AddItemTaxOnBilling(settingGensenFormItems, this.TaxFractionHandling);
                }

                if (formInvoiceTax.Any())
                {

                    this.AddItemTaxGensen(settingGensenFormItems, exclusiveTaxTarget);
                }

                /* Merge */
                List<FormDetailedItem> formItemList = new List<FormDetailedItem>();
                // Merge order is fixed: quote/delivery lines, then the billing-invoice block, then
                // the formInvoiceTax block. Each source list is cleared once it has been copied.
                foreach (FormDetailedItem item in formItems)
                {
                    formItemList.Add(item);
                }

                formItems.Clear();

                foreach (FormDetailedItem item in settingExclusionFormItems2)
                {
                    formItemList.Add(item);
                }

                settingExclusionFormItems2.Clear();

                foreach (FormDetailedItem item in settingGensenFormItems)
                {
                    formItemList.Add(item);
                }

                settingGensenFormItems.Clear();
                
                /* create tally amount setting */               
                if(!hasExclusionTax && !errorDetalied && settings.FormOption.PrintByTaxRate_Detailed)
                {
                    // The per-rate tally is computed from the whole original collection, not from
                    // the merged lines, and is added to formItemList before that list is saved.
                    taxRateGrouping = this.CalcConsumptionTaxByTaxRate(collection, settings);
                    this.MakeTotalAmountAndTotalConsumptionTaxByTaxRate(formItemList, taxRateGrouping);
                }

                try
                {
                    bool success = false;
                    // Both writes use the same transaction factory. CreateNewFormDetailed sets
                    // createdFormNo, which UpdateSelectedForm then stamps, with the literal form
                    // label, on every ID in updateForms. An early return from the lambda leaves
                    // success false, so the count does not change.
                    Context.Transaction((factory) =>
                    {
                        createResult = this.CreateNewFormDetailed(customer, formItemList, ref createdFormNo, factory, gensenAutoCalc, zeikomiBaseGensenZeiGaku, zeinukiBaseGensenZeiGaku);
                        if (!createResult)
                        {
                            return;
                        }

                        if (!this.UpdateSelectedForm(updateForms, null, "請求明細書", createdFormNo, factory))
                        {
                            return;
                        }
                        success = true;
                    });

                    if (success)
                    {
                        createFormCount++;
                    }
                }
                catch (DataAccessException)
                {
                    // A data access failure ends the call quietly: no error code is recorded and
                    // createFormCount is unchanged, so ShowMessage only sees a lower created
                    // count.
                    return;
                }

                updateForms.Clear();
                formItemList.Clear();
            }
        }

        /// <summary>
        /// Shows one dialog that sums up a batch. A Rounding code overrides everything else and
        /// shows only M010. Otherwise the base text is chosen from the counts, and each of the
        /// GensenType, GensenItem and Overflow codes that is present adds its own paragraph after a
        /// blank line.
        /// </summary>
        private void ShowMessage(int createdCount, int expctedCount)
        {
            /* codnition : Rounding error */
            if (this.ErrorCodes.Contains(ErrorOnMakeingFormDetailed.Rounding))
            {
                DialogService.Show(Properties.Resources.Message003_M010, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            /* condition : Detailed */
            string message = null;
            MessageBoxImage icon = MessageBoxImage.Asterisk;
            // Example: 2 created of expctedCount 3 gives M004 with the Asterisk icon, while 0
            // created gives M003 with the Error icon.
            if (createdCount > 0)
            {
                message = string.Format(Properties.Resources.Message003_M004, createdCount, expctedCount, "請求明細書");
            }
            else
            {
                message = string.Format(Properties.Resources.Message003_M003, "請求明細書");
                icon = MessageBoxImage.Error;
            }

            if (this.ErrorCodes.Contains(ErrorOnMakeingFormDetailed.GensenType))
            {
                message += "\n\n";
                message += string.Format(Properties.Resources.Message003_M005);
            }

            if (this.ErrorCodes.Contains(ErrorOnMakeingFormDetailed.GensenItem))
            {
                message += "\n\n";
                message += string.Format(Properties.Resources.Message003_M006);
            }

            if (this.ErrorCodes.Contains(ErrorOnMakeingFormDetailed.Overflow))
            {
                message += "\n\n";
                message += string.Format(Properties.Resources.Message003_M007);
            }

            DialogService.Show(message, MessageBoxButton.OK, icon);
        }

        /// <summary>
        /// Returns one TallyTaxRate for each distinct tax rate and reduction type found on Product
        /// lines of the invoices in collection; forms that are not FormQuoteDeliveryInvoice are
        /// skipped. Tax is computed per invoice and per rate group with that invoice's own
        /// rounding, then summed into the shared tally, so rounding happens before the sums are
        /// added. Lines of DontAlwaysFractionCalculate invoices are instead collected and taxed
        /// together at the end.
        /// </summary>
        private IList<TallyTaxRate> CalcConsumptionTaxByTaxRate(List<FormBase> collection, Setting settings)
        {
            List<TallyTaxRate> talliedTaxRates = new List<TallyTaxRate>();
            List<FormDetailedItem> excludedFormItems = new List<FormDetailedItem>();

            /* collect TaxType items */
            foreach (var form in collection)
            {
                var invoice = form as FormQuoteDeliveryInvoice;

                if (invoice == null)
                {
                    continue;
                }
                
                 if (invoice.TaxCounting == TaxCounting.DontAlwaysFractionCalculate)
                 {
                     // These formdate and emp values are local and thrown away; only the converted
                     // items are kept.
                     DateTime? formdate = new DateTime();
                     int? emp = 0;
                     foreach (FormItem formItem in invoice.Items)
                     {
                         excludedFormItems.Add(ConvertItemFromInvoice_SetupDetailData(invoice, ref formdate, ref emp, formItem));
                     }

                     continue;
                 }

                 // Lines with an empty TaxRateTypeID get a null rate and are dropped by the Where,
                 // as are non-Product lines. The rest are grouped by rate and reduction type, with
                 // null prices counted as zero. Example: Product lines of 600 and 400 at rate 10
                 // with the same reduction type become one target with Price 1000.
                 var taxTargets = invoice.Items.Select(formItem => 
                        new
                        {
                            ItemType = formItem.ItemType,
                            TaxRateTypeID = formItem.TaxRateTypeID,
                            TaxRate = formItem.TaxRateTypeID != Guid.Empty ? TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(formItem.TaxRateTypeID) : (decimal?)null,
                            ReductionType = (int?)TaxRateTypeUtility.GetReductionTypeFromTaxRateType(formItem.TaxRateTypeID),
                            Price = formItem.Price
                        })
                        .OrderByDescending(formItem => formItem.TaxRate).ThenByDescending(formItem => formItem.ReductionType)
                        .Where(formItem => formItem.ItemType == ItemType.Product && formItem.TaxRate.HasValue)
                        .GroupBy(formItem => new { TaxRate = formItem.TaxRate, ReductionType = formItem.ReductionType })
                        .Select(groupedFormItem => 
                            new { TaxRate = groupedFormItem.Key.TaxRate.HasValue ? groupedFormItem.Key.TaxRate.Value : 0, ReductionType = groupedFormItem.Key.ReductionType.HasValue ?  groupedFormItem.Key.ReductionType.Value : 0, Price = groupedFormItem.Sum(x => x.Price.HasValue ? x.Price.Value : 0) });

                 foreach (var taxTarget in taxTargets)
                 {
                     decimal consumptionTax = 0;

                     switch (invoice.TaxCounting)
                     {
                         // For tax-included prices the tax is taken out of the price: 1100 at rate
                         // 10 gives 1100 - 1100 / 1.1 = 100 before rounding.
                         case TaxCounting.TaxIncluded:
                             consumptionTax = NumberHelper.Round((FractionHandling)invoice.Rounding, (taxTarget.Price - (taxTarget.Price / ((taxTarget.TaxRate / 100) + 1))));
                             break;

                         // Every other TaxCounting adds tax on top: 1000 at rate 10 gives 1000 *
                         // 10 / 100 = 100, rounded by the invoice's Rounding value.
                         default:
                             consumptionTax = NumberHelper.Round((FractionHandling)invoice.Rounding, (taxTarget.Price * taxTarget.TaxRate / 100));
                             break;
                     }

                     // A tally is added only when no match exists, here and in
                     // calcexcludedDetailedItem, so each rate and reduction pair appears at most
                     // once and Single never sees two.
                     if (talliedTaxRates.Where<TallyTaxRate>(m => m.TaxRate == taxTarget.TaxRate && m.ReductionType == taxTarget.ReductionType).Count() > 0)
                     {
                         var formTaxItem = talliedTaxRates.Where<TallyTaxRate>(m => m.TaxRate == taxTarget.TaxRate && m.ReductionType == taxTarget.ReductionType).Single();
                         this.MakeTallyType(settings, formTaxItem, consumptionTax, taxTarget.Price, invoice.TaxCounting);
                     }
                     else
                     {
                         // A new tally takes its ID from the first cached TaxRateType with the
                         // same rate and reduction type; First throws if the cache has no such
                         // entry.
                         var taxRateType = TaxRateTypeUtility.CachedTaxRateTypeList.Where(m => m.TaxRate == taxTarget.TaxRate && m.ReductionType == taxTarget.ReductionType).AsEnumerable().First<TaxRateType>();
                         var formTaxItem = new TallyTaxRate(taxRateType.ID, taxTarget.TaxRate, taxTarget.ReductionType, 0);
                         this.MakeTallyType(settings, formTaxItem, consumptionTax, taxTarget.Price, invoice.TaxCounting);
                         talliedTaxRates.Add(formTaxItem);
                     }
                 }
            }

            /* generate default taxrattype foms for Invoices and set taxrate formitem */
            if (excludedFormItems.Any())
            {
                calcexcludedDetailedItem(excludedFormItems, talliedTaxRates, settings);
            }
            
            return talliedTaxRates;
        }

        /// <summary>
        /// Taxes the deferred lines of DontAlwaysFractionCalculate invoices across all those
        /// invoices at once. Product lines that have a rate type are summed per TaxRateTypeID, and
        /// each sum is taxed with the exclusive formula and TaxFractionHandling instead of
        /// per-invoice rounding. Example: 333 and 334 at rate 10 from two invoices become one sum
        /// of 667, taxed as 66.7 and rounded once. Two type IDs with equal rate and reduction type
        /// are rounded separately but land in the same tally.
        /// </summary>
        private void calcexcludedDetailedItem(List<FormDetailedItem> excludedDetailedItems, List<TallyTaxRate> tallyTaxRates, Setting settings)
        {
            var excludeTaxTypeFormItems = excludedDetailedItems.Where(formItem => formItem.ItemType == ItemType.Product && formItem.TaxRateTypeID != Guid.Empty)
                        .GroupBy(formItem =>
                            new { TaxRateType = formItem.TaxRateTypeID, TaxRate = TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(formItem.TaxRateTypeID), ReductionType = TaxRateTypeUtility.GetReductionTypeFromTaxRateType(formItem.TaxRateTypeID) })
                        .Select(groupedFormItem => new { TaxRateType = groupedFormItem.Key.TaxRateType, TaxRate = groupedFormItem.Key.TaxRate, ReductionType = groupedFormItem.Key.ReductionType, Price = groupedFormItem.Sum(x => x.Price.HasValue ? x.Price.Value : 0) });
            
            foreach (var taxTarget in excludeTaxTypeFormItems)
            {
                decimal consumptionTax = NumberHelper.Round(this.TaxFractionHandling, (taxTarget.Price * taxTarget.TaxRate / 100));
                if (tallyTaxRates.Where<TallyTaxRate>(m => m.TaxRate == taxTarget.TaxRate && m.ReductionType == taxTarget.ReductionType).Count() > 0)
                {
                    var tallyTaxRate = tallyTaxRates.Where<TallyTaxRate>(m => m.TaxRate == taxTarget.TaxRate && m.ReductionType == taxTarget.ReductionType).Single();
                    this.MakeTallyType(settings, tallyTaxRate, consumptionTax, taxTarget.Price, TaxCounting.DontAlwaysFractionCalculate);
                }
                else
                {
                    // Unlike the cache lookup in CalcConsumptionTaxByTaxRate, a new tally here
                    // takes the line's own TaxRateTypeID.
                    var taxRate = new TallyTaxRate(taxTarget.TaxRateType, taxTarget.TaxRate, taxTarget.ReductionType, 0);
                    this.MakeTallyType(settings, taxRate, consumptionTax, taxTarget.Price, TaxCounting.DontAlwaysFractionCalculate);
                    tallyTaxRates.Add(taxRate);
                }
            }
        }

        /// <summary>
        /// Adds one group's price and tax to a tally. The price is converted to the basis chosen by
        /// PrintByTaxRate_DetailedTaxCounting, and the tax is always added unchanged. With the
        /// tax-included basis, an exclusive price of 1000 with tax 100 adds 1100; with any other
        /// basis, an included price of 1100 with tax 100 adds 1000. Prices already on the chosen
        /// basis are added as they are.
        /// </summary>
        private void MakeTallyType(Setting settings, TallyTaxRate tallyTaxRate, decimal consumptionTax, decimal price, TaxCounting taxCounting)
        {
            if (settings.FormOption.PrintByTaxRate_DetailedTaxCounting == TaxCounting.TaxIncluded)
            {
                if (taxCounting == TaxCounting.TaxIncluded)
                {
                    tallyTaxRate.Price += price;
                    tallyTaxRate.ConsumptionTax += consumptionTax;
                }
                else
                {
                    tallyTaxRate.Price += (price + consumptionTax);
                    tallyTaxRate.ConsumptionTax += consumptionTax;
                }
            }
            else
            {
                if (taxCounting == TaxCounting.TaxIncluded)
                {
                    tallyTaxRate.Price += (price - consumptionTax);
                    tallyTaxRate.ConsumptionTax += consumptionTax;
                }
                else
                {
                    tallyTaxRate.Price += price;
                    tallyTaxRate.ConsumptionTax += consumptionTax;
                }
            }
        }
        #endregion
    }
}
