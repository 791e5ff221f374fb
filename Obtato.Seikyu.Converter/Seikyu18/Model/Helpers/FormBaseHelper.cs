/*
 * Decides whether a form's consumption-tax field and tax-exclusive total field will appear, from
 * the form's format flags, its items and its layout. Each public check returns false for a null
 * form or layout or a cleared format flag, then IsVisibleControl searches the layout: item footer
 * rows in any table first, then text boxes, left-align panels and table cells bound to the field
 * on the first page, then on the rest page. The rest page counts only when a SectionLayout enables
 * it and IsFisrtPageOnly finds that the items overflow the first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Model;

namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
    public static class FormBaseHelper
    {
        /// <summary>
        /// 消費税欄が表示されるかどうかを返却する
        /// </summary>
        public static bool IsConsumptionTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null) return false;
            if (formBase.Layout == null) return false;
            if (!formBase.Format.ShowConsumptionTax) return false;

            // A detailed form with any item of type Tax shows the tax field whatever the layout
            // holds; every other case falls through to the layout search.
            var formDetailed = formBase as Obtato.Seikyu.Converter.Seikyu18.Model.FormDetailed;
            if (formDetailed != null)
            {
                if (formDetailed.Items.Any(x => x.ItemType == ItemType.Tax))
                    return true;
            }

            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.ConsumptionTax);
        }

        /// <summary>
        /// 消費税抜き合計欄が表示されるかどうかを返却する
        /// </summary>
        public static bool IsTotalWithoutTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null) return false;
            if (formBase.Layout == null) return false;
            if (!formBase.Format.ShowTotalWithoutTax) return false;

            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.TotalWithoutTax);
        }


        /// <summary>
        /// Returns at the first hit, in this order: footer rows, first-page controls, rest-page
        /// controls. The guard before the rest-page search skips a rest page that never prints, and
        /// it keeps GetSecondPageControls, which throws without an enabled rest page, from being
        /// called.
        /// </summary>
        private static bool IsVisibleControl(FormBase formBase, LayoutBase layoutBase, LayoutControlType controlType)
        {
            if (formBase == null) throw new ArgumentNullException("formBase");
            if (layoutBase == null) throw new ArgumentNullException("layoutBase");

            // Footer rows are checked before the first-page-only estimate, so a matching footer
            // row on an enabled rest page counts even when every item fits on the first page.
            if (IsVisibleTableItemFooter(layoutBase, controlType))
                return true;

            var isFirstPageOnly = IsFisrtPageOnly(formBase, layoutBase);

            // 第1ページの検査
            var sectionLayout = layoutBase as SectionLayout;
            // Passed on as useRestPage: with a rest page and overflowing items, the last page is a
            // rest page, so first-page controls marked ShowOnlyLastPage do not count.
            var isRestPageEnable = sectionLayout != null && sectionLayout.RestPage != null && sectionLayout.RestPage.IsEnable;
            if (ContainsLayoutControlType(GetFirstPageControls(layoutBase), controlType, true, isFirstPageOnly, isRestPageEnable))
                return true;
            
            // 第2ページが無い場合
            if (sectionLayout == null || sectionLayout.RestPage == null || sectionLayout.RestPage.IsEnable == false || isFirstPageOnly)
                return false;

            // 第2ページの検査
            if (ContainsLayoutControlType(GetSecondPageControls(sectionLayout), controlType, false, isFirstPageOnly, isRestPageEnable))
                return true;

            return false;
        }

        /// <summary>
        /// Only GensenZeigaku, TotalWithoutTax and ConsumptionTax map to a footer type; any other
        /// control type gives false at once. Tables on an enabled rest page are searched whether or
        /// not the items fit on the first page.
        /// </summary>
        private static bool IsVisibleTableItemFooter(LayoutBase layoutBase, LayoutControlType layoutControlType)
        {
            ItemFooterType footerType;
            switch (layoutControlType)
            {
                case LayoutControlType.GensenZeigaku: // 源泉税額
                    footerType = ItemFooterType.Gensenzei;
                    break;
                case LayoutControlType.TotalWithoutTax: // 消費税抜き合計
                    footerType = ItemFooterType.TotalWithoutTax;
                    break;
                case LayoutControlType.ConsumptionTax: // 消費税
                    footerType = ItemFooterType.ConsumptionTax;
                    break;
                default:
                    return false;
            }

            var tables = GetFirstPageControls(layoutBase).OfType<TablePanel>();
            if (tables.Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType)))
                return true;

            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout != null && sectionLayout.RestPage != null && sectionLayout.RestPage.IsEnable)
            {
                var tables2 = GetSecondPageControls(layoutBase).OfType<TablePanel>();
                if (tables2.Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType)))
                    return true;
            }
            
            return false;
        }


        /// <summary>
        /// Each OfType call yields a typed sequence, so overload resolution picks the specialised
        /// overload below instead of recursing into this one.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<LayoutControlBase> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if(ContainsLayoutControlType(controls.OfType<TextBoxBase>(), layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage))
                return true;
            if (ContainsLayoutControlType(controls.OfType<LeftAlignPanel>(), layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage))
                return true;
            if (ContainsLayoutControlType(controls.OfType<TablePanel>(), layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage))
                return true;

            return false;
        }

        /// <summary>
        /// On the first page, a matching text box marked ShowOnlyLastPage makes the result false
        /// when a rest page is used and the items overflow; on the rest page, a matching one marked
        /// ShowOnlyFirstPage does. Unlike the panel overload, one such text box decides the result
        /// even if another matching text box carries no flag.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<TextBoxBase> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
                return false;

            // Controls match when Data.Data equals the enum name, for example "ConsumptionTax"; a
            // text box with no Data never matches.
            if (!controls.Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()))
                return false;
            
            foreach (var control in controls.Where(x=>x.Data != null && x.Data.Data == layoutControlType.ToString()))
            {
                if (isFirstPageLayout)
                {
                    if (useRestPage && isFirstPageOnly == false && control.ShowOnlyLastPage == true)
                        return false;
                }
                else
                {
                    if (useRestPage && control.ShowOnlyFirstPage == true)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true for the first panel that holds a matching child and is not held to another
        /// page by its own ShowOnlyLastPage or ShowOnlyFirstPage flag; held panels are skipped and
        /// the search goes on.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<LeftAlignPanel> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
                return false;

            if (!controls.Any(x => 
                        x.Controls != null
                        && x.Controls.Any(con => 
                                    con.Data != null 
                                    && con.Data.Data == layoutControlType.ToString())))
                return false;

            foreach (var panel in controls.Where(x => x.Controls != null))
            {
                var panelControls = panel.Controls;
                if (panelControls.Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()))
                {
                    if (isFirstPageLayout)
                    {
                        if (useRestPage && isFirstPageOnly == false && panel.ShowOnlyLastPage == true)
                            continue;
                    }
                    else
                    {
                        if (useRestPage && panel.ShowOnlyFirstPage == true)
                            continue;
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a bound text box in the cells of each table's header, footer and item rows,
        /// skipping cells without a control and tables lacking a row or its cells. Page flags play
        /// no part here beyond the IsVisibleLayout gate.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<TablePanel> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
                return false;

            var tableHeaderControls = controls.Where(x=>x.HeaderRow != null &&  x.HeaderRow.Cells != null)
                .SelectMany(table=>
                    {
                        var cellItems = table.HeaderRow.Cells.Where(x=>x.Control != null);
                        return cellItems;
                    }
                , (table, cells) => cells.Control);

            var tableFooterControls = controls.Where(x => x.FooterRow != null && x.FooterRow.Cells != null)
                .SelectMany(table =>
                {
                    var cellItems = table.FooterRow.Cells.Where(x => x.Control != null);
                    return cellItems;
                }
                , (table, cells) => cells.Control);

            var tableColumnControls = controls.Where(x => x.ItemRow != null && x.ItemRow.Cells != null)
                .SelectMany(table =>
                {
                    var cellItems = table.ItemRow.Cells.Where(x => x.Control != null);
                    return cellItems;
                }
                , (table, cells) => cells.Control);

            return tableHeaderControls.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()) ||
                tableFooterControls.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()) ||
                tableColumnControls.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString());
        }

        /// <summary>
        /// The first page always passes; the rest page passes only when a rest page is used and the
        /// items do not all fit on the first page.
        /// </summary>
        private static bool IsVisibleLayout(bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (isFirstPageLayout == false)
            {
                if (isFirstPageOnly == true)
                    return false;
            }

            if (isFirstPageLayout == false && useRestPage == false)
                return false;
            
            return true;
        }

        /// <summary>
        /// Estimates whether all items fit on the first page. Forms other than
        /// FormQuoteDeliveryInvoice and FormDetailed, non-section layouts and first pages without a
        /// table count as first-page only; otherwise only the first TablePanel's capacity is used.
        /// </summary>
        private static bool IsFisrtPageOnly(FormBase formBase, LayoutBase layoutBase)
        {
            var item = formBase as FormQuoteDeliveryInvoice;
            var formDetailed = formBase as FormDetailed;
            if (item == null && formDetailed == null)
                return true;

            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout == null)
                return true;

            var table = sectionLayout.FirstPage.Controls.OfType<TablePanel>().FirstOrDefault();
            if (table == null)
                return true;
            
            var formItemCount = item != null ? item.Items.Count : formDetailed.Items.Count;
            var footerRowCount = table.ItemFooterRows.Count;
            var firstPageItemRowCount = table.ItemCount;
            var emptyRow = 0;   // 非表示の領域を算出

            if (table.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.TotalWithoutTax) && formBase.Format.ShowTotalWithoutTax == false)
                emptyRow += 1;      // 消費税抜き合計の行を消去する
            if (table.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.ConsumptionTax) && formBase.Format.ShowConsumptionTax == false)
                emptyRow += 1;      // 消費税の行を消去する

            // Capacity is ItemCount minus footer rows, plus footer rows hidden by the format
            // flags. Example: ItemCount 20, 3 footer rows, TotalWithoutTax row hidden gives 20 - 3
            // + 1 = 18, so 18 items fit and 19 do not.
            return firstPageItemRowCount - footerRowCount + emptyRow >= formItemCount;
        }

        private static IEnumerable<LayoutControlBase> GetFirstPageControls(LayoutBase layoutBase)
        {
            var sectionLayout = layoutBase as SectionLayout;

            // 第1ページの検査
            if (sectionLayout == null)
                return layoutBase.Controls;

            return sectionLayout.FirstPage.Controls;
        }

        /// <summary>
        /// Throws ArgumentException for a non-section layout or a disabled rest page; both callers
        /// test for an enabled rest page before calling.
        /// </summary>
        private static IEnumerable<LayoutControlBase> GetSecondPageControls(LayoutBase layoutBase)
        {
            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout == null || sectionLayout.RestPage.IsEnable == false)
                throw new ArgumentException();

            return sectionLayout.RestPage.Controls;
        }
    }
}
