/*
 * Decides whether the consumption-tax or total-without-tax amount will show on a form's layout. A
 * public check first applies the form's format flag, then IsVisibleControl searches the layout. It
 * looks at item-table footer rows, then at bound text boxes, left-align panels and table cells on
 * the first page. It looks at the rest page only when the layout is a SectionLayout with an
 * enabled rest page and the items overflow the first page. A control's first-page-only or
 * last-page-only flag counts only when a rest page is in use.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class FormBaseHelper
    {
        /// <summary>
        /// Returns false on a null form, a null layout or a cleared ShowConsumptionTax flag, before
        /// any layout search.
        /// </summary>
        public static bool IsConsumptionTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null)
            {
                return false;
            }
            if (formBase.Layout == null)
            {
                return false;
            }
            if (!formBase.Format.ShowConsumptionTax)
            {
                // 非表示になるような設定がされていたら
                return false;
            }
            // A detailed form that holds a tax-type item counts as visible without looking at the
            // layout; any other form, or one without tax items, falls through to the layout
            // search.
            var formDetailed = formBase as FormDetailed;
            if (formDetailed != null)
            {
                var taxItemExists = formDetailed.Items.Any(x => x.ItemType == ItemType.Tax);

                if (taxItemExists)
                {
                    return true;
                }
            }
            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.ConsumptionTax);
        }

        /// <summary>
        /// Works like IsConsumptionTaxControlVisible, but has no item shortcut: only the
        /// ShowTotalWithoutTax flag and the layout decide.
        /// </summary>
        public static bool IsTotalWithoutTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null)
            {
                return false;
            }
            if (formBase.Layout == null)
            {
                return false;
            }
            if (!formBase.Format.ShowTotalWithoutTax)
            {
                // 非表示になるような設定がされていたら
                return false;
            }
            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.TotalWithoutTax);
        }

        /// <summary>
        /// Throws on null arguments. Callers in this class check both for null first, so the throw
        /// is only reached by direct misuse.
        /// </summary>
        private static bool IsVisibleControl(FormBase formBase, LayoutBase layoutBase, LayoutControlType controlType)
        {
            if (formBase == null)
            {
                throw new ArgumentNullException("formBase");
            }
            if (layoutBase == null)
            {
                throw new ArgumentNullException("layoutBase");
            }
            // An item-table footer row of the matching type makes the control visible at once,
            // with no page-only checks.
            if (IsVisibleTableItemFooter(layoutBase, controlType))
            {
                return true;
            }

            // True when all items fit on the first page, or the form has a single page. In that
            // case the rest page is never searched.
            var isFirstPageOnly = IsFisrtPageOnly(formBase, layoutBase);
            var lb = layoutBase as SectionLayout;
            // True only for a SectionLayout whose rest page exists and is enabled. It is passed on
            // as useRestPage.
            var isFisrtPageEnable = lb != null && lb.RestPage != null && lb.RestPage.IsEnable;

            // First-page search. For the first page IsVisibleLayout always passes, so only the
            // controls themselves decide.
            if (ContainsLayoutControlType(GetFirstPageControls(layoutBase), controlType, true, isFirstPageOnly, isFisrtPageEnable))
            {
                return true;
            }

            // The rest page is searched only when it is enabled and the items spill past the first
            // page.
            if (lb == null || lb.RestPage == null || !lb.RestPage.IsEnable || isFirstPageOnly)
            {
                return false;
            }
            else
            {
                return ContainsLayoutControlType(GetSecondPageControls(lb), controlType, false, isFirstPageOnly, isFisrtPageEnable);
            }
        }

        /// <summary>
        /// Only GensenZeigaku, TotalWithoutTax and ConsumptionTax have a matching footer row type.
        /// Any other control type returns false here and is left to the control search.
        /// </summary>
        private static bool IsVisibleTableItemFooter(LayoutBase layoutBase, LayoutControlType layoutControlType)
        {
            ItemFooterType footerType;
            var type = layoutControlType;
            switch (type)
            {
                case LayoutControlType.GensenZeigaku:
                    footerType = ItemFooterType.Gensenzei;
                    break;

                case LayoutControlType.TotalWithoutTax:
                    footerType = ItemFooterType.TotalWithoutTax;
                    break;

                case LayoutControlType.ConsumptionTax:
                    footerType = ItemFooterType.ConsumptionTax;
                    break;

                default:
                    return false;
            }

            var firstLayoutPanelableControls = GetFirstPageControls(layoutBase).OfType<TablePanel>();
            if (firstLayoutPanelableControls.Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType)))
            {
                return true;
            }

            // Searches TablePanel footer rows on the rest page as well, so a tax footer that
            // appears only on later pages still counts.
            var sectionLayout = layoutBase as SectionLayout;
            // The rest page is read only when the section layout has one and it is enabled.
            if (sectionLayout != null && sectionLayout.RestPage != null && sectionLayout.RestPage.IsEnable)
            {
                var restPageControls = GetSecondPageControls(layoutBase).OfType<TablePanel>();
                if (restPageControls.Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries text boxes, then left-align panels, then table panels, and stops at the first kind
        /// that matches. For example, a matching text box on the first page returns true without
        /// scanning the panels.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<LayoutControlBase> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            var textBox = controls.OfType<TextBoxBase>();
            var result = ContainsLayoutControlType(textBox, layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage);

            if (result)
            {
                return result;
            }
            var leftAlign = controls.OfType<LeftAlignPanel>();
            result = ContainsLayoutControlType(leftAlign, layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage);

            if (result)
            {
                return result;
            }

            var layoutTablePanel = controls.OfType<TablePanel>();
            result = ContainsLayoutControlType(layoutTablePanel, layoutControlType, isFirstPageLayout, isFirstPageOnly, useRestPage);
            return result;
        }

        /// <summary>
        /// A control matches when its Data.Data equals the enum name, e.g. "ConsumptionTax". If no
        /// text box matches, the result is false.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<TextBoxBase> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
            {
                return false;
            }
            if (!controls.Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()))
            {
                return false;
            }
            foreach (var textBox in controls.Where(x => x.Data != null && x.Data.Data == layoutControlType.ToString()))
            {
                // On the first page, with a rest page in use and items overflowing, one matching
                // box limited to the last page makes the whole text-box result false, even if
                // another matching box has no such limit.
                if (isFirstPageLayout && useRestPage && !isFirstPageOnly && textBox.ShowOnlyLastPage)
                {
                    return false;
                }
                // On the rest page, one matching box limited to the first page makes the text-box
                // result false.
                if (!isFirstPageLayout && useRestPage && textBox.ShowOnlyFirstPage)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the text-box check, a panel limited to another page is skipped rather than
        /// deciding the result. Any one usable panel that holds a matching child returns true.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<LeftAlignPanel> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
            {
                return false;
            }
            // Returns false early when no panel has a child bound to the control type. Panels with
            // a null Controls list are ignored.
            if (!controls.Any(x => x.Controls != null && x.Controls.Any(con => con.Data != null && con.Data.Data == layoutControlType.ToString())))
            {
                return false;
            }
            foreach (var leftAlign in controls.Where(x => x.Controls != null))
            {
                var leftAlignControls = leftAlign.Controls;
                if (leftAlignControls.Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()))
                {
                    if (isFirstPageLayout && useRestPage && !isFirstPageOnly && leftAlign.ShowOnlyLastPage)
                    {
                        continue;
                    }
                    if (!isFirstPageLayout && useRestPage && leftAlign.ShowOnlyFirstPage)
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at header, footer and item-row cells of every table. Page-only flags are not
        /// checked here, and cells without a control, or rows with null cells, are skipped.
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<TablePanel> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
            {
                return false;
            }
            // Flattens the cells of each table's header row into their controls. The footer and
            // item rows below are flattened the same way.
            var headers = controls.Where(x => x.HeaderRow != null && x.HeaderRow.Cells != null).SelectMany(table => table.HeaderRow.Cells.Where(x => x.Control != null), (table, cells) => cells.Control);
            var footers = controls.Where(x => x.FooterRow != null && x.FooterRow.Cells != null).SelectMany(table => table.FooterRow.Cells.Where(x => x.Control != null), (table, cells) => cells.Control);
            var items = controls.Where(x => x.ItemRow != null && x.ItemRow.Cells != null).SelectMany(table => table.ItemRow.Cells.Where(x => x.Control != null), (table, cells) => cells.Control);

            return headers.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()) || footers.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString()) || items.OfType<TextBoxBase>().Any(x => x.Data != null && x.Data.Data == layoutControlType.ToString());
        }

        /// <summary>
        /// The first page is always searchable. The rest page is searchable only when it is in use
        /// and the items do not all fit on the first page.
        /// </summary>
        private static bool IsVisibleLayout(bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!isFirstPageLayout && isFirstPageOnly)
            {
                return false;
            }
            if (!isFirstPageLayout && !useRestPage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the first page's item-table capacity with the item count. Forms that are
        /// neither FormQuoteDeliveryInvoice nor FormDetailed, layouts that are not sections, and
        /// first pages without a TablePanel all count as fitting.
        /// </summary>
        private static bool IsFisrtPageOnly(FormBase formBase, LayoutBase layoutBase)
        {
            var form = formBase as FormQuoteDeliveryInvoice;
            var detailed = formBase as FormDetailed;

            // 1ページだけのフォームは明細部テーブルが最終ページだから問題ない
            if (form == null && detailed == null)
            {
                return true;
            }

            // フォームは1ページに収まる
            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout == null)
            {
                return true;
            }

            // 明細部テーブルがないはFormは1ページに収まる
            var itemTable = sectionLayout.FirstPage.Controls.OfType<TablePanel>().FirstOrDefault();
            if (itemTable == null)
            {
                return true;
            }
            
            // table.ItemFooterRows は消費税などの固定フッタを含む。明細数の計算時にこれは先に数えているため、テーブルのそのアイテムの
            // 個数を先に引いておく。

            var itemCount = form != null ? form.Items.Count : detailed.Items.Count;

            var footerRowCount = itemTable.ItemFooterRows.Count;
            var itemsRow = itemTable.ItemCount;

            // Footer rows hidden by the format flags are added back to the capacity.
            int removeCount = 0;

            if (itemTable.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.TotalWithoutTax))
            {
                if (!formBase.Format.ShowTotalWithoutTax)
                {
                    removeCount++;
                }
            }
            if (itemTable.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.ConsumptionTax))
            {
                if (!formBase.Format.ShowConsumptionTax)
                {
                    removeCount++;
                }
            }

            // Example: ItemCount 20 with TotalWithoutTax and ConsumptionTax footers and
            // ShowConsumptionTax off gives 20 − 2 + 1 = 19. So 19 items fit, and 20 items do not.
            return itemsRow - footerRowCount + removeCount >= itemCount;
        }

        /// <summary>
        /// For a plain layout the whole control list counts as the first page.
        /// </summary>
        private static IEnumerable<LayoutControlBase> GetFirstPageControls(LayoutBase layoutBase)
        {
            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout == null)
            {
                return layoutBase.Controls;
            }
            else
            {
                return sectionLayout.FirstPage.Controls;
            }
        }

        /// <summary>
        /// Callers reach this only after checking that the rest page exists and is enabled. Any
        /// other layout throws ArgumentException.
        /// </summary>
        private static IEnumerable<LayoutControlBase> GetSecondPageControls(LayoutBase layoutBase)
        {
            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout != null && sectionLayout.RestPage.IsEnable)
            {
                return sectionLayout.RestPage.Controls;
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
