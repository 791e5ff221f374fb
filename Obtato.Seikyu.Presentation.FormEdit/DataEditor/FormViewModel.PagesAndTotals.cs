/*
 * Keeps the form editor's pages, detail rows and totals consistent. The Sync methods bind each
 * page's controls, ordered top to bottom and then left to right, to lists held on the view model,
 * so the n-th control of a kind on every page shares one value; this happens only for tile and
 * section layouts. UpdateFormPages first tops up FormItems and recomputes PageCount, then trims or
 * adds pages to match, picks a valid current page and refreshes that page's tables.
 * UpdateSumDataRow writes a subtotal into each 小計 row from the rows before it. The Calculate
 * methods combine sums from other parts of the class into total, tax and pre-tax amounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// フォーム編集画面のViewModelです。
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 必要に応じて帳票定義を同期します。枚数増減等の影響を受けない同期可能なものが対象。
        /// </summary>
        /// <param name="page">同期された帳票定義のページインデックス番号を含んだページの情報のViewModelを設定します。</param>
        private void SyncSalesPersonSeals(PageViewModel page)
        {
            // Sorting by Y then X gives each control a position-based index, so the i-th seal
            // control on every page binds to SealList[i].
            var currentList = page.Controls.OfType<SalesPersonSealsViewModel>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();

            Action update = () =>
            {
                // 同じ個数を保証します
                while (SealList.Count < currentList.Count) SealList.Add(new System.Collections.ObjectModel.ObservableCollection<SalesPersonSealViewModel>());
                // Each control gets the same collection instance as its counterparts on other
                // pages, which is what makes their contents shared. SealList is only grown here,
                // so entries beyond the current control count stay in place.
                for (var i = 0; i < currentList.Count; i++) currentList[i].Seals = SealList[i];
            };

            // For any other layout nothing is bound, and the controls keep whatever Seals they
            // already had.
            if (this.Layout is TileLayout || this.Layout is SectionLayout) update();
        }

        /// <summary>
        /// 必要に応じて帳票定義を同期します。枚数増減等の影響を受けない同期可能なものが対象。
        /// </summary>
        /// <param name="page">同期された帳票定義のページインデックス番号を含んだページの情報のViewModelを設定します。</param>
        private void SyncOptionalStrings(PageViewModel page)
        {
            // Uses the same Y-then-X ordering as SyncSalesPersonSeals, applied to string text
            // boxes and OptionalStrings.
            var currentList = page.Controls.OfType<StringTextBoxViewModel>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();

            Action update = () =>
            {
                // 同じ個数を保証します
                while (OptionalStrings.Count < currentList.Count) OptionalStrings.Add(new ValueWrapper<string>());
                // Controls get the wrapper object itself rather than its value, so an edit on one
                // page shows up on the others.
                for (var i = 0; i < currentList.Count; i++) currentList[i].Data = OptionalStrings[i];
            };

            if (this.Layout is TileLayout || this.Layout is SectionLayout) update();
        }

        /// <summary>
        /// 必要に応じて帳票定義を同期します。枚数増減等の影響を受けない同期可能なものが対象。
        /// </summary>
        /// <param name="page">同期された帳票定義のページインデックス番号を含んだページの情報のViewModelを設定します。</param>
        private void SyncOptionalNumbers(PageViewModel page)
        {
            // Uses the same scheme for numeric boxes and OptionalNumbers.
            var currentList = page.Controls.OfType<NumTextBoxViewModel>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();

            Action update = () =>
            {
                // 同じ個数を保証します
                while (OptionalNumbers.Count < currentList.Count) OptionalNumbers.Add(new ValueWrapper<decimal?>());
                for (var i = 0; i < currentList.Count; i++) currentList[i].Data = OptionalNumbers[i];
            };

            if (this.Layout is TileLayout || this.Layout is SectionLayout) update();
        }

        /// <summary>
        /// 必要に応じて帳票定義を同期します。枚数増減等の影響を受けない同期可能なものが対象。
        /// </summary>
        /// <param name="page">同期された帳票定義のページインデックス番号を含んだページの情報のViewModelを設定します。</param>
        private void SyncOptionalDates(PageViewModel page)
        {
            // Uses the same scheme for date boxes and OptionalDates.
            var currentList = page.Controls.OfType<DateTextBoxViewModel>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();

            Action update = () =>
            {
                // 同じ個数を保証します
                while (OptionalDates.Count < currentList.Count) OptionalDates.Add(new ValueWrapper<DateTime?>());
                for (var i = 0; i < currentList.Count; i++) currentList[i].Data = OptionalDates[i];
            };

            if (this.Layout is TileLayout || this.Layout is SectionLayout) update();
        }

        /// <summary>
        /// 帳票の明細テーブルの行数を取得・設定するプロパティの値が変更された時に呼び出されます。
        /// </summary>
        /// <param name="isCallDelayLoadIfPageAdded">なにかのページが追加された時に非同期で読み込みを開始させるようWindowへ通知させたい場合はtrueを渡してください。
        /// 通常はfalseを渡してください。</param>
        private void UpdateFormPages(bool isCallDelayLoadIfPageAdded)
        {
            bool isAnyPageAdded = false;

            // Without row-count settings there is no basis for paging, so pages stay as they are
            // and no delay-load notice is raised.
            if (TableRowCount == null) return;

            // Rows must be topped up before SetPageSize counts the typed rows.
            UpdateFormItems();
            SetPageSize();

            // If PageCount is 2 and either per-page row count is nonzero, three pages are kept,
            // the extra one being the blank page for new rows. If both counts are zero, exactly
            // PageCount pages are kept.
            var newPageCount = (TableRowCount.FirstFormItemRowCount == 0 && TableRowCount.RestFormItemRowCount == 0) ? PageCount : PageCount + 1;
            // Surplus pages are removed from the end, so the earlier pages keep their indexes.
            while (Pages.Count > newPageCount)
            {
                Pages.RemoveAt(Pages.Count - 1);
            }
            while (Pages.Count < newPageCount)
            {
                var page = (FormSectionsViewModel)CreatePage(this.Layout.FormType);
                // PageIndex is set before Add, so it equals the position the page will take in
                // Pages.
                page.PageIndex = Pages.Count;
                page.LoadLayout(this.Layout);
                // The page is bound to the model data before it appears in Pages.
                SyncModelData(page);

                Pages.Add(page);


                isAnyPageAdded = true;
            }

            // Falls back to the first page when no page is current, and to the last page when the
            // current one was removed by the trimming above.
            if (CurrentPage == null) CurrentPage = Pages[0];
            if (!Pages.Contains(CurrentPage)) CurrentPage = Pages[Pages.Count - 1];

            ((FormSectionsViewModel)CurrentPage).UpdateTables(); // テーブルの更新
            // The notice fires at most once per call, however many pages were added.
            if (isCallDelayLoadIfPageAdded)
            {
                if (isAnyPageAdded)
                {
                    // ページが追加されていたら、非同期でファイルを読み込むのを開始させるのをWindowへ通知させる
                    Founder.OnReadyForDelayLoading();
                }
            }
        }

        /// <summary>
        /// フォーム明細を更新します。
        /// </summary>
        private void UpdateFormItems()
        {
            var currentPageCount = PageCount + 1; // 新規ページを考慮してページ数はプラス１して取得
            // FormItems grows to this count but is not trimmed when it is already larger.
            var useRowCount = TableRowCount.GetUseRowCount(currentPageCount); // 使用出来るフォーム明細の個数を取得します

            // 使用できる明細数に達するまで FormItem を追加する。
            while (FormItems.Count < useRowCount)
            {
                FormItemRowDataViewModel data;

                // Detailed forms get the row type that carries TaxCounting, which UpdateSumDataRow
                // reads after casting.
                if (this.Layout.FormType == FormType.Detailed)
                {
                    data = new FormDetailedItemRowDataViewModel() { };
                }
                else
                {
                    data = new FormItemRowDataViewModel() { };
                }

                // Each new row gets its own entries copied from the view model's tax-rate list.
                TaxRateTypeList.ForEach(data.TaxRateTypeList.Add);
                this.InitializeChild(data);
                data.ParentContent = this;

                FormItems.Add(data);
            }

            // 通し番号を更新する
            UpdateDataIndex();
        }

        /// <summary>
        /// フォーム明細データリスト内の各行へ先頭からのインデックスを割り振ります
        /// </summary>
        private void UpdateDataIndex()
        {
            // Indexes are zero-based and contiguous and are reassigned for every row, so they stay
            // valid after rows are added.
            var idx = 0;
            foreach (var item in FormItems)
                item.DataIndex = idx++;
        }

        /// <summary>
        /// ページサイズを更新する
        /// </summary>
        private void SetPageSize()
        {
            // Only rows whose type is not Unspecified count, so blank rows never add pages.
            PageCount = TableRowCount.GetUsePageCount(FormItems.Count(f => f.ItemType != ItemType.Unspecified));
        }

        /// <summary>
        /// 郵便番号から住所を辞書検索します。
        /// </summary>
        /// <param name="zip">郵便番号を指定します。</param>
        /// <param name="oldAddress">現在の住所の値を指定します。</param>
        /// <returns>新しい住所を返します。対応した住所が見つからなかった場合はnullを返します。</returns>
        private string GetNewAddressFromZip(string zip, string oldAddress)
        {
            Logger.Info("郵便番号辞書検索");

            // The service is resolved and initialized again on every lookup.
            var service = UnitySingleton.Instance.Container.Resolve<IZipService>();

            service.Initialize();
            string address;
            // Null signals that the postal code was not found.
            if (!service.TryGetAddress(zip, out address))
                return null;

            // A non-empty current address that does not begin with the found address triggers a
            // prompt. If it already begins with the found address, the found address is returned
            // without asking.
            if (!string.IsNullOrEmpty(oldAddress) && !oldAddress.StartsWith(address))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                if (dialogService.ShowG913("住所1") == MessageBoxResult.No)
                    return string.Empty;
            }

            return address;
        }

        /// <summary>
        /// LeftAlignPanelViewModel配下のコントロールの表示文字列を更新する
        /// </summary>
        private void UpdateDisplayStringOfControlsWithinLeftAlignedPanel()
        {
            // Only controls directly in each panel's Controls that implement IDisplayString are
            // refreshed.
            var panels = GetChildControls().OfType<LeftAlignPanelViewModel>();

            foreach (var panel in panels)
            {
                foreach (var toDisplayStringUpdate in panel.Controls.OfType<IDisplayString>())
                {
                    toDisplayStringUpdate.UpdateDisplayString();
                }
            }
        }

        /// <summary>
        /// TableViewModel配下のコントロールの表示文字列を更新する
        /// </summary>
        private void UpdateTableItems()
        {
            var tableViewModels = GetChildControls().OfType<TableViewModel>();

            foreach (var tableViewModel in tableViewModels)
            {
                tableViewModel.UpdateFormItems();
            }

            // Tables may change their rows' types, so the page count is recomputed afterwards.
            this.SetPageSize();
        }

        /// <summary>
        /// 合計行を更新します。
        /// </summary>
        private void UpdateSumDataRow()
        {
            // Each 小計 row gets the section since the previous 小計: Product and BillTax add, Deposit
            // and BillGensen subtract, and null prices count as 0. For example, Product 1000,
            // BillTax 100 and Deposit 300 give 800. Rows after the last 小計 are not totalled.
            if (Layout.FormType != FormType.Detailed)
            {
                var list = new List<FormItemRowDataViewModel>();
                foreach (var item in FormItems)
                {
                    if (item.ItemType == ItemType.小計)
                    {
                        var price = list.ToArray().Where(x => x.ItemType == ItemType.Product || x.ItemType == ItemType.BillTax).Sum(x => x.Price ?? 0);
                        var discountPrice = list.ToArray().Where(x => x.ItemType == ItemType.Deposit || x.ItemType == ItemType.BillGensen).Sum(x => x.Price ?? 0);
                        item.Price = price - discountPrice;
                        list.Clear();
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
            }
            else
            {
                var list = new List<FormDetailedItemRowDataViewModel>();
                foreach (var item in FormItems)
                {
                    if (item.ItemType == ItemType.小計)
                    {
                        // In detailed forms a BillTax row counts toward the subtotal only when it
                        // is marked TaxExcluded.
                        var price = list.ToArray().Where(x => (x.ItemType == ItemType.Product) || (x.ItemType == ItemType.BillTax && x.TaxCounting == Obtato.Seikyu.Model.TaxCounting.TaxExcluded)).Sum(x => x.Price ?? 0);
                        var discountPrice = list.ToArray().Where(x => x.ItemType == ItemType.Deposit || x.ItemType == ItemType.BillGensen).Sum(x => x.Price ?? 0);
                        item.Price = price - discountPrice;
                        list.Clear();
                    }
                    else
                    {
                        // For detailed forms, UpdateFormItems creates rows of this type.
                        list.Add(item as FormDetailedItemRowDataViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// 源泉徴収額を計算して取得します。
        /// </summary>
        /// <returns>源泉徴収額を返します。</returns>
        private decimal? GetGensenZeigaku(decimal? price)
        {
            // In Calc mode the first 1,000,000 is taxed at 10.21% and the rest at 20.42% when
            // FukkotokubetsuShotokuZei is set, otherwise at 10% and 20%. For example, 1,500,000
            // gives 102,100 + 102,100 = 204,200. The price must have a value in this mode.
            if (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Calc)
            {
                decimal taxBase = 1000000;
                decimal taxBaseOver = Math.Min(price.Value, taxBase);
                decimal taxBaseUnder = Math.Max(price.Value - taxBase, 0);
                if (FukkotokubetsuShotokuZei.Value)
                {
                    var price2 = NumberHelper.Round(FractionHandling.Round, taxBaseOver * 0.1021M + taxBaseUnder * 0.2042M);
                    // The result of NumberHelper.Round is truncated, so the returned amount has no
                    // fractional part.
                    return Math.Truncate(price2);
                }
                else
                {
                    var price3 = NumberHelper.Round(FractionHandling.Round, taxBaseOver * 0.10M + taxBaseUnder * 0.20M);
                    return Math.Truncate(price3);
                }
            }
            // Input mode returns the user-entered amount, and any other mode yields 0.
            if (this.GensenZeigakuType.Value == Obtato.Seikyu.Model.GensenZeigakuType.Input)
            {
                return this.GensenZeigaku.Value;
            }

            return 0;
        }

        /// <summary>
        /// 明細が税込み（商品単位）の税抜き合計金額を計算します。
        /// </summary>
        /// <param name="total">合計値を取得します。</param>
        /// <param name="consumptionTax">消費税を取得します。</param>
        /// <param name="totalWithoutTax">税抜き合計を取得します。</param>
        private void CalculateTaxExcludedDetailedTotalPrice(out decimal? total, out decimal? consumptionTax, out decimal? totalWithoutTax)
        {
            // Here the tax is reported as zero and the pre-tax total equals the whole item sum.
            consumptionTax = 0m;
            total = CalculateNormalItemPriceSum();
            totalWithoutTax = total;
        }

        /// <summary>
        /// 明細が税抜きの場合の請求書・納品書・見積書の税抜き・消費税・合計金額の値を計算します。
        /// </summary>
        /// <param name="total">合計値を取得します。</param>
        /// <param name="consumptionTax">消費税を取得します。</param>
        /// <param name="totalWithoutTax">税抜き合計を取得します。</param>
        private void CalculateTaxExcludedTotalPrice(out decimal? total, out decimal? consumptionTax, out decimal? totalWithoutTax)
        {
            consumptionTax = CalcConsumptionTaxForFormQuoteDeliveryInvoice();
            totalWithoutTax = CalculateNormalItemPriceSum();
            // This uses lifted decimal addition, so a null tax or null sum makes the total null.
            total = consumptionTax + totalWithoutTax;
        }

        /// <summary>
        /// 明細が税込みの場合の請求書・納品書・見積書の税抜き・消費税・合計金額の値を計算します。
        /// </summary>
        /// <param name="total">合計値を取得します。</param>
        /// <param name="consumptionTax">消費税を取得します。</param>
        /// <param name="totalWithoutTax">税抜き合計を取得します。</param>
        private void CalculateTaxIncludedTotalPrice(out decimal? total, out decimal? consumptionTax, out decimal? totalWithoutTax)
        {
            total = CalculateNormalItemPriceSum();
            consumptionTax = CalcConsumptionTaxForFormQuoteDeliveryInvoice();
            // The pre-tax amount is derived by subtraction, for example 1100 total − 100 tax =
            // 1000.
            totalWithoutTax = total - consumptionTax;
        }

        /// <summary>
        /// 明細タイプが「商品単位」の場合において、帳票種類が請求書の場合の税抜き・消費税・合計金額の値を計算します。
        /// </summary>
        /// <param name="total">合計値を取得します。</param>
        /// <param name="consumptionTax">消費税を取得します。</param>
        /// <param name="totalWithoutTax">税抜き合計を取得します。</param>
        /// <param name="gensenZeigaku">源泉徴収額を取得します。</param>
        /// <param name="thisBuy">今回お買上げ金額を取得します。</param>
        private void CalculateDetailedFormTotalPrice(out decimal? total, out decimal? consumptionTax, out decimal? totalWithoutTax, out decimal? gensenZeigaku, out decimal? thisBuy)
        {
            var normalPriceSum = CalculateNormalItemPriceSum();
            var taxExcludedPriceSum = CalculeteDetailedItemTaxExcluded();
            var taxIncludedPriceSum = CalculateDetailedItemTaxIncluded();

            // All is true on an empty sequence, so the tax is null rather than 0 both when there
            // are no BillTax rows and when every BillTax price is empty.
            if (this.FormItems.Where(x => x.ItemType == ItemType.BillTax).All(x => x.Price == null))
            {
                consumptionTax = null;
            }
            else
            {
                consumptionTax = taxExcludedPriceSum + taxIncludedPriceSum;
            }

            if (this.FormItems.Where(x => x.ItemType == ItemType.BillGensen).All(x => x.Price == null))
            {
                gensenZeigaku = null;
            }
            else
            {
                // Empty BillGensen prices count as 0 once at least one has a value.
                gensenZeigaku = this.FormItems.Where(x => x.ItemType == ItemType.BillGensen).Sum(x => x.Price ?? 0);
            }

            // For example, a normal sum of 11000, included tax of 1000, excluded tax of 0 and a
            // withholding of 1021 give a pre-tax amount of 10000, thisBuy of 11000 and a total of
            // 9979.
            totalWithoutTax = normalPriceSum - taxIncludedPriceSum;
            thisBuy = normalPriceSum + taxExcludedPriceSum;
            // A null withholding is treated as 0 here, while gensenZeigaku itself stays null.
            total = thisBuy - (gensenZeigaku ?? 0);
        }
    }
}
