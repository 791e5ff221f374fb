/*
 * Turns a loaded form into editable rows and pages. LoadFormItems wraps each model item in a row
 * view model and keeps its saved tax rate selectable. LoadFormPages reuses pages cached per layout
 * ID, except when the layout editor flag is set; it builds one tile page for tile layouts and
 * repaginates section layouts. Before repaginating, LoadTableRowCount records the item capacity of
 * the first and later pages, plus a deferred footer-row counter. That counter reads form items and
 * tax visibility only when it is called, not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Infragistics.Windows.DataPresenter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

using System.Collections.ObjectModel;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// Rebuilds FormItems from scratch in the source order; detailed items get the detailed row
        /// type, all others the plain row type, and data indexes are renumbered once after every
        /// row is added.
        /// </summary>
        private void LoadFormItems<T>(ObservableCollection<T> items) where T : FormItemBase
        {
            FormItems.Clear();
            foreach (var item in items)
            {
                FormItemRowDataViewModel newItem;

                if (item is FormDetailedItem)
                {
                    newItem = new FormDetailedItemRowDataViewModel();

                }
                else
                {
                    newItem = new FormItemRowDataViewModel();

                }

                this.InitializeChild(newItem);

                // Each row starts with the shared tax rate choices added to its own list, which
                // the code below may extend for this row.
                TaxRateTypeList.ForEach(newItem.TaxRateTypeList.Add);

                newItem.Model = item;

                var taxRates = TaxRateTypeUtility.GetDistinctTaxRateTypeList(false);
                // An empty ID means the item records no tax rate, so the row keeps its default
                // selection and list.
                if (item.TaxRateTypeID != Guid.Empty/*テンプレート自体が壊れている時に対策*/)
                {
                    newItem.TaxRateTypeID = item.TaxRateTypeID;
                    // If the saved rate is not among the choices, a bare entry holding only its ID
                    // is put first so the selection still has a matching item.
                    if (newItem.TaxRateTypeList.Any(x => x.TaxRateTypeID == item.TaxRateTypeID) == false)
                    {
                        newItem.TaxRateTypeList.Insert(0, new TaxRateWithNameViewModel() { TaxRateTypeID = newItem.TaxRateTypeID.Value });
                    }
                }

                FormItems.Add(newItem);
            }

            UpdateDataIndex();
        }


        private void LoadFormPages(LayoutBase layout)
        {
            var pages = new ObservableCollection<PageViewModel>();
            // Outside the layout editor a cached page list is tried first; in the layout editor
            // this lookup is skipped, so pages are always rebuilt. A failed lookup leaves pages
            // null, which the next check treats like an empty list.
            if ((Founder.ViewScreen & ViewScreen.LayoutEditor) != ViewScreen.LayoutEditor)
            {
                PagesDictionary.TryGetValue(layout.ID, out pages);
            }

            if (pages == null || pages.Count == 0)
            {
                pages = new ObservableCollection<PageViewModel>();

                // The old entry is removed first so Add never meets an existing key for this
                // layout.
                if (PagesDictionary.Keys.Contains(layout.ID))
                {
                    PagesDictionary.Remove(layout.ID);
                }
                PagesDictionary.Add(layout.ID, pages);

                // Only tile layouts get a page here; a section layout's new list stays empty until
                // pagination below.
                if (layout is TileLayout)
                {
                    PageCount = 1;

                    var tilePage = (TilesViewModel)CreatePage(layout.FormType);
                    tilePage.PageIndex = 0;
                    tilePage.LoadLayout(Layout);

                    SyncModelData(tilePage);

                    tilePage.CreateViewTiles(new List<TilesViewModel> { tilePage });
                    pages.Add(tilePage);
                }

            }

            // Also applies when cached tile pages are reused, since the block above is then
            // skipped.
            if (layout is TileLayout)
            {
                PageCount = 1;
            }
            Pages = pages;

            if (layout is SectionLayout)
            {
                // Update pagination

                LoadTableRowCount(layout as SectionLayout);

                UpdateFormPages(false);

                if (Founder.PrintByTaxRate_DeliveryInvoice)
                {
                    UpdateFormPages(false);
                }
            }

            // At least one page must exist by now; an empty list throws here.
            CurrentPage = pages[0];
        }

        private void LoadTableRowCount(SectionLayout layout)
        {
            // Cleared first so a stale count from an earlier layout cannot survive.
            this.TableRowCount = null;

            int firstPageItemCount = 0;
            int remainPageItemCount = 0;

            TablePanel table = null;
            // Without any table the footer count stays 0.
            Func<int> remainPageFooterCount = () => 0;

            // With a rest page, later pages take their capacity and footer rows from the rest
            // page's first table; for example, tables of 10 and 25 items give (10, 25). Without
            // one, the first page's table is used and later capacity stays 0, giving (10, 0).
            if (layout.RestPage.IsEnable)
            {
                var firstPageTable = layout.FirstPage.Controls.OfType<TablePanel>().AsEnumerable().FirstOrDefault();
                firstPageItemCount = firstPageTable == null ? 0 : firstPageTable.ItemCount;

                var restPageTable = layout.RestPage.Controls.OfType<TablePanel>().AsEnumerable().FirstOrDefault();
                remainPageItemCount = restPageTable == null ? 0 : restPageTable.ItemCount;

                table = restPageTable;
            }
            else
            {
                var firstPageTable = layout.FirstPage.Controls.OfType<TablePanel>().AsEnumerable().FirstOrDefault();
                firstPageItemCount = firstPageTable == null ? 0 : firstPageTable.ItemCount;

                table = firstPageTable;
            }

            if (table != null)
            {
                // Built as a function, so footer rows are counted from form item and visibility
                // state at the time pagination calls it.
                remainPageFooterCount = () =>
                {
                    // For quotes the withholding row counts only when GensenZeigakuType is
                    // nonzero. Consumption tax and total-without-tax rows are dropped whenever any
                    // item is BillTax or 小計, and otherwise follow their visibility flags; all
                    // other footer types count.
                    if (Layout.FormType == FormType.Quote)
                    {
                        var footerCount = table.ItemFooterRows.Count(r =>
                        {
                            switch (r.ItemFooterType)
                            {
                                case ItemFooterType.TotalTax:
                                    return GensenZeigakuType.Value != 0;

                                case ItemFooterType.ConsumptionTax:
                                    if (this.FormItems.Where(f => f.ItemType == ItemType.BillTax || f.ItemType == ItemType.小計).Count() != 0)
                                    {
                                        return false;
                                    }
                                    return IsConsumptionTaxVisible;

                                case ItemFooterType.TotalWdTax:
                                    if (this.FormItems.Where(f => f.ItemType == ItemType.BillTax || f.ItemType == ItemType.小計).Count() != 0)
                                    {
                                        return false;
                                    }
                                    return IsTotalWithoutTaxVisible;

                                default:
                                    return true;
                            }
                        });
                        return footerCount;

                    }
                    else if (Layout.FormType != FormType.DeliveryInvoice ||
                        !(Layout.FormType == FormType.DeliveryInvoice && Founder.PrintByTaxRate_DeliveryInvoice))
                    {
                        // Covers every case except a delivery invoice printed by tax rate; same
                        // rules as quotes but without the item-type check.
                        var footerCount = table.ItemFooterRows.Count(r =>
                             {
                                 switch (r.ItemFooterType)
                                 {
                                     case ItemFooterType.TotalTax:
                                         return GensenZeigakuType.Value != 0;

                                     case ItemFooterType.ConsumptionTax:
                                         return IsConsumptionTaxVisible;

                                     case ItemFooterType.TotalWdTax:
                                         return IsTotalWithoutTaxVisible;

                                     default:
                                         return true;
                                 }
                             });
                        return footerCount;

                    }
                    else
                    {
                        // A delivery invoice printed by tax rate counts only this table's
                        // withholding row, plus the first child TableViewModel's footer count if
                        // one exists. For example, one counted TotalTax row and a total table
                        // reporting 3 give 4.
                        var footerCount = table.ItemFooterRows.Count(x => x.ItemFooterType == ItemFooterType.TotalTax && GensenZeigakuType.Value != 0);
                        var totalTable = this.GetChildControls().OfType<TableViewModel>().AsEnumerable().FirstOrDefault();
                        if (totalTable == null)
                        {
                            return footerCount;
                        }

                        return totalTable.GetFooterCount()
                            + footerCount;
                    }
                };
            }

            this.TableRowCount = new TableRowCountArgs(firstPageItemCount, remainPageItemCount, remainPageFooterCount);
        }
    }
}
