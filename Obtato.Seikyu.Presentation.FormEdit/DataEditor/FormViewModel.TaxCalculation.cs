/*
 * Works out the tax figures and visibility flags a quote, delivery note or invoice form needs when
 * it is printed. The consumption tax comes from the Product rows in FormItems, grouped by tax rate
 * and reduction type, unless the tax mode returns zero or uses the rows' own BillTax prices.
 * Separate helpers sum Product rows and BillTax detail rows, the latter split by each row's own
 * TaxCounting. Three visibility checks scan the table footer and the labels on the first two pages
 * to decide whether a tax, pre-tax total or withholding figure will actually print.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormList.Common;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 見積書・納品書・請求書用出力用の消費税額を計算する。
        /// </summary>
        /// <returns></returns>
        private decimal CalcConsumptionTaxForFormQuoteDeliveryInvoice()
        {
            // 税計算方法による消費税計算を行う。

            // 非課税
            if (TaxCounting.Value == Obtato.Seikyu.Model.TaxCounting.DontAlwaysFractionCalculate)
            {
                // The DontAlwaysFractionCalculate mode never computes tax, whatever the rows hold.
                return 0;
            }
            // 外税計算
            else if (TaxCounting.Value == Obtato.Seikyu.Model.TaxCounting.TaxExcluded)
            {
                // 併計の時は計算しない。
                if (FormItems.Any(x => x.ItemType == ItemType.BillTax))
                {
                    // In TaxExcluded mode, any BillTax row means the tax was entered by hand, so
                    // those prices are summed (null as 0) instead of being computed from the
                    // Product rows. With no BillTax rows, control falls through to the per-rate
                    // calculation.
                    return FormItems.Where(x => x.ItemType == ItemType.BillTax).Sum(x => x.Price ?? 0);
                }
            }

            // 消費税を集約する。
            var tallyTaxRates = CalcConsumptionTaxByTaxRate();

            // 帳票に埋め込まれた項目群をもとに消費税を算出する。
            return tallyTaxRates.Sum(t => t.ConsumptionTax);
        }

        /// <summary>
        ///  帳票に埋め込まれた項目群をもとに消費税額を算出する。
        ///  その際、税率が同じ行は集を行う。
        ///  これは、請求書で消費税を印字する際に、同じ税率同士で集計された値を印字するためである。
        /// </summary>
        /// <returns>集計された消費税リスト。</returns>
        public System.Collections.Generic.IEnumerable<TallyTaxRate> CalcConsumptionTaxByTaxRate()
        {
            // Each TallyTaxRate holds one rate and reduction-type group with its summed price and
            // its rounded tax; the list is empty when no Product row has a tax rate.
            var tallyTaxRates = new System.Collections.Generic.List<TallyTaxRate>();
            // A null or empty TaxRateTypeID leaves TaxRate and ReductionType null, which keeps
            // that row out of the tax groups below.
            var formItemValuesWithTaxRateData = this.FormItems.Select(x => new
            {
                ItemType = x.ItemType,
                TaxRateTypeID = x.TaxRateTypeID,
                TaxRate = x.TaxRateTypeID != null && x.TaxRateTypeID != Guid.Empty ? TaxRateTypeUtility.GetTaxRateFromTaxRateTypeID(x.TaxRateTypeID.Value) : (decimal?)null,
                ReductionType = x.TaxRateTypeID != null && x.TaxRateTypeID != Guid.Empty ? TaxRateTypeUtility.GetReductionTypeFromTaxRateType(x.TaxRateTypeID.Value) : (int?)null,
                Price = x.Price,
            });
            // Only Product rows with a rate are taxed. Sorting before GroupBy makes the groups
            // come out by ascending rate, then reduction type, because GroupBy keeps the order in
            // which keys first appear. A null reduction type becomes 0 and null prices count as 0.
            // This query is deferred, so the rate lookups in it only run when the loop below
            // enumerates it.
            var taxTargets = formItemValuesWithTaxRateData.OrderBy(formItem => formItem.TaxRate).ThenBy(formItem => formItem.ReductionType).Where(formItem => formItem.ItemType == ItemType.Product && formItem.TaxRate != null).GroupBy(formItem => new { formItem.TaxRate, formItem.ReductionType }).Select(groupedFormItem => new { TaxRate = groupedFormItem.Key.TaxRate ?? 0, ReductionType = groupedFormItem.Key.ReductionType ?? 0, Price = groupedFormItem.Sum(x => x.Price ?? 0) });

            try
            {
                foreach (var taxTarget in taxTargets)
                {
                    // The group's rate and reduction type must match an entry in the cached tax
                    // rate type list; First throws when none does, and the catch below passes that
                    // exception on.
                    var tallyTaxRate = new TallyTaxRate(TaxRateTypeUtility.CachedTaxRateTypeList.AsEnumerable().First(trt => trt.TaxRate == taxTarget.TaxRate && trt.ReductionType == taxTarget.ReductionType).ID, taxTarget.TaxRate, taxTarget.ReductionType, taxTarget.Price);

                    // 請求書の場合は端数処理を行う。
                    tallyTaxRate.ConsumptionTax = TaxCounting.Value == Obtato.Seikyu.Model.TaxCounting.TaxExcluded ?
                        NumberHelper.Round(Rounding.Value, taxTarget.Price * taxTarget.TaxRate / 100) :
                        NumberHelper.Round(Rounding.Value, taxTarget.Price - taxTarget.Price / (1m + (taxTarget.TaxRate / 100)));
                    tallyTaxRates.Add(tallyTaxRate);
                }
            }
            catch
            {
                throw;
            }

            return tallyTaxRates;
        }

        /// <summary>
        /// 内税でない内訳項目の合計を算出する。
        /// </summary>
        /// <returns></returns>
        private decimal CalculeteDetailedItemTaxExcluded()
        {
            // BillTax rows that are detailed-item rows and not marked TaxIncluded. BillTax rows of
            // any other type are counted by neither this sum nor the included one below.
            return FormItems.Where(x => x.ItemType == ItemType.BillTax
                && x is FormDetailedItemRowDataViewModel
                && (x as FormDetailedItemRowDataViewModel).TaxCounting != Obtato.Seikyu.Model.TaxCounting.TaxIncluded)
                .Sum(x => x.Price ?? 0);
        }

        /// <summary>
        /// 内税の内訳項目の合計を算出する。
        /// </summary>
        /// <returns></returns>
        private decimal CalculateDetailedItemTaxIncluded()
        {
            // The counterpart of the sum above; the two together cover every detailed-item BillTax
            // row exactly once.
            return FormItems.Where(x => x.ItemType == ItemType.BillTax
                && x is FormDetailedItemRowDataViewModel
                && (x as FormDetailedItemRowDataViewModel).TaxCounting == Obtato.Seikyu.Model.TaxCounting.TaxIncluded)
                .Sum(x => x.Price ?? 0);
        }

        /// <summary>
        /// 通常項目の合計を算出する。
        /// </summary>
        /// <returns></returns>
        private decimal CalculateNormalItemPriceSum()
        {
            // Product rows only, with null prices counted as 0; BillTax rows are left out.
            return FormItems.Where(x => x.ItemType == ItemType.Product).Sum(x => x.Price ?? 0);
        }

        /// <summary>
        /// Decides whether the consumption tax will print. Checks run in order: the visibility
        /// flag, then the layout type, then the table footer, then the first-page labels, then the
        /// second-page labels.
        /// </summary>
        private bool IsConsumptionTaxControlVisible()
        {
            // 可視プロパティがfalseならば何も処理しない。
            if (!this.IsConsumptionTaxVisible)
            {
                return false;
            }

            var layout = this.Layout as SectionLayout;

            if (layout == null)
            {
                // Layouts that are not section layouts have no page-split rules to check, so the
                // flag alone decides.
                return true;
            }

            // When the rest-page option is on, the form is split across pages and the page flags
            // of each label matter.
            var isSepareteRestPage = layout.RestPage.IsEnable;

            // 請求書
            var table = this.GetChildControls().OfType<TableViewModel>().AsEnumerable().FirstOrDefault();
            // 明細項目が存在して、フッターの列に「外税」がある場合は、常に有効にする。
            if (table != null)
            {
                // A ConsumptionTax footer row in the first table prints the tax whatever the
                // labels say.
                if (table.TableItemFooterRows.Any(r => r.ItemFooterType == ItemFooterType.ConsumptionTax))
                {
                    return true;
                }
            }

            // 表示用の消費税額入力コントロールが請求書が出力された際に表示されるかを判定。
            foreach (var c in this.Pages[0].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.ConsumptionTax))
            {
                // 改ページがある請求書は改ページ前には印字されないように。
                if (isSepareteRestPage)
                {
                    // A label inside a LeftAlignPanel takes the panel's last-page-only flag
                    // instead of its own.
                    bool isLastPageOnly = c.IsLastPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isLastPageOnly = (c.Parent as LeftAlignPanelViewModel).IsLastPageOnly;
                    }

                    // A last-page-only label on page one prints there only when the form has
                    // exactly one page, so on longer forms it is skipped.
                    if (isLastPageOnly && this.PageCount != 1)
                    {
                        continue;
                    }
                }

                // The first label that survives the page checks is enough.
                return true;
            }
            // 改ページがある場合2ページ目に消費税額が出ていたら出力対象と判断。
            if (isSepareteRestPage && this.PageCount > 1)
            {
                // On the second page, any tax label not limited to the first page counts as
                // printed.
                foreach (var c in this.Pages[1].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.ConsumptionTax))
                {
                    bool isFirstPageOnly = c.IsFirstPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isFirstPageOnly = (c.Parent as LeftAlignPanelViewModel).IsFirstPageOnly;
                    }

                    if (!isFirstPageOnly)
                    {
                        return true;
                    }
                }
            }

            // No footer row or label will show the tax.
            return false;
        }

        /// <summary>
        /// Same sequence as the consumption tax check, for the pre-tax total: TotalWdTax footer
        /// rows and AfterTaxFee labels.
        /// </summary>
        private bool IsTotalWithoutTaxControlVisible()
        {
            // 可視プロパティがfalseならば何も処理しない。
            if (!this.IsTotalWithoutTaxVisible)
            {
                return false;
            }

            var layout = this.Layout as SectionLayout;

            if (layout == null)
            {
                return true;
            }

            var isSepareteRestPage = layout.RestPage.IsEnable;

            // 請求書
            var table = this.GetChildControls().OfType<TableViewModel>().AsEnumerable().FirstOrDefault();
            // 明細項目が存在して、フッターの列に「税抜合計」がある場合は、常に有効にする。
            if (table != null)
            {
                if (table.TableItemFooterRows.Any(r => r.ItemFooterType == ItemFooterType.TotalWdTax))
                {
                    return true;
                }
            }

            // 表示用の税抜合計額コントロールが請求書が出力された際に表示されるかを判定。
            foreach (var c in this.Pages[0].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.AfterTaxFee))
            {
                // 改ページがある請求書は改ページ前には印字されないように。
                if (isSepareteRestPage)
                {
                    bool isLastPageOnly = c.IsLastPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isLastPageOnly = (c.Parent as LeftAlignPanelViewModel).IsLastPageOnly;
                    }

                    if (isLastPageOnly && this.PageCount != 1)
                    {
                        continue;
                    }
                }

                return true;
            }
            // 改ページがある場合2ページ目に税抜合計額が出ていたら出力対象と判断。
            if (isSepareteRestPage && this.PageCount > 1)
            {
                foreach (var c in this.Pages[1].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.AfterTaxFee))
                {
                    bool isFirstPageOnly = c.IsFirstPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isFirstPageOnly = (c.Parent as LeftAlignPanelViewModel).IsFirstPageOnly;
                    }

                    if (!isFirstPageOnly)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same page rules for the withholding tax, but with no visibility flag. A layout that is
        /// not a section layout does not return true early; it is checked as if the rest-page
        /// option were off.
        /// </summary>
        public bool IsGensenzeiControlVisible()
        {
            var layout = this.Layout as SectionLayout;
            var isSepareteRestPage = layout != null ? layout.RestPage.IsEnable : false;

            var table = this.GetChildControls().OfType<TableViewModel>().AsEnumerable().FirstOrDefault();
            // 明細項目が存在して、フッターの列に「源泉税額」がある場合は、常に有効にする。
            if (table != null)
            {
                if (table.TableItemFooterRows.Any(r => r.ItemFooterType == ItemFooterType.TotalTax))
                {
                    return true;
                }
            }

            // 表示用の源泉税額入力コントロールが請求書が出力された際に表示されるかを判定。
            foreach (var c in this.Pages[0].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.WithholdingTax))
            {
                // 改ページがある請求書は改ページ前には印字されないように。
                if (isSepareteRestPage)
                {
                    bool isLastPageOnly = c.IsLastPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isLastPageOnly = (c.Parent as LeftAlignPanelViewModel).IsLastPageOnly;
                    }

                    if (isLastPageOnly && this.PageCount != 1)
                    {
                        continue;
                    }
                }

                return true;
            }
            // 改ページがある場合2ページ目に源泉税額が出ていたら出力対象と判断。
            if (isSepareteRestPage && this.PageCount > 1)
            {
                foreach (var c in this.Pages[1].GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>().Where(c => c.LayoutControlType == LayoutControlType.WithholdingTax))
                {
                    bool isFirstPageOnly = c.IsFirstPageOnly;
                    if (c.Parent is LeftAlignPanelViewModel)
                    {
                        isFirstPageOnly = (c.Parent as LeftAlignPanelViewModel).IsFirstPageOnly;
                    }

                    if (!isFirstPageOnly)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SetCarryOverAndThisTotal()
        {
            // Null amounts count as 0. Example: previous total 50000 minus paid 30000 gives a
            // carry-over of 20000.
            this.CarryOver.Value = this.PrevTotal.Value.GetValueOrDefault() - this.PaidMoney.Value.GetValueOrDefault();
            // Must run after the line above, since it reads the new carry-over. Continuing the
            // example: 20000 + 11000 this purchase - 1021 withholding = 29979.
            this.ThisTotal.Value = this.CarryOver.Value.GetValueOrDefault() + this.ThisBuy.Value.GetValueOrDefault() - this.GensenZeigaku.Value.GetValueOrDefault();
        }

        private string GetNewTemplateName()
        {
            // A name already held in _newTemplateName is returned without asking the user.
            if (this._newTemplateName != null)
            {
                return this._newTemplateName;
            }

            var templateName = default(string);
            // Resolves the dialog service from the Unity container and asks the user for a
            // template name.
            var result = UnitySingleton.Instance.Container.Resolve<IDialogService>().ShowG909("帳票テンプレート名", out templateName);

            // Any result other than OK returns null.
            return result == System.Windows.MessageBoxResult.OK ? templateName : null;
        }
    }
}
