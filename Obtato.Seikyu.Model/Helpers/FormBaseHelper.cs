/*
 * Decides whether the consumption-tax field or the tax-exclusive total field appears anywhere on a
 * form, given its format and layout. Both public checks first apply the format's show flag, then
 * hand off to IsVisibleControl. That method looks at table item footer rows first, then at the
 * first page's controls. It looks at the rest-page controls only when the rest page is enabled and
 * the items overflow the first page's item table. Text boxes and left-align panels are matched by
 * data name against the LayoutControlType name and filtered by their first-page-only and
 * last-page-only flags, while table cells are matched by name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class FormBaseHelper
    {
        /// <summary>
        /// 消費税欄が帳票のどこかに表示されるかどうか。帳票かレイアウトがない、または書式で非表示なら false。
        /// 請求明細書に消費税の明細行があればレイアウトによらず true。
        /// </summary>
        public static bool IsConsumptionTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null || formBase.Layout == null)
            {
                return false;
            }
            if (!formBase.Format.ShowConsumptionTax)
            {
                return false;
            }
            var formDetailed = formBase as FormDetailed;
            // A detailed statement that has a BillTax item row shows tax in its item list, so it
            // counts as visible without looking at the layout. This check comes after the format
            // flag, so a format that hides consumption tax still returns false.
            if (formDetailed != null && formDetailed.Items.Any(x => x.ItemType == ItemType.BillTax))
            {
                return true;
            }
            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.ConsumptionTax);
        }

        /// <summary>
        /// 税抜き合計欄が帳票のどこかに表示されるかどうか。帳票かレイアウトがない、または書式で非表示なら false。
        /// </summary>
        public static bool IsTotalWithoutTaxControlVisible(this FormBase formBase)
        {
            if (formBase == null || formBase.Layout == null)
            {
                return false;
            }
            if (!formBase.Format.ShowTotalWithoutTax)
            {
                return false;
            }
            return IsVisibleControl(formBase, formBase.Layout, LayoutControlType.AfterTaxFee);
        }

        /// <summary>
        /// 表の明細フッタにあるか、1 ページ目にあるか、明細が 1 ページに収まらず 2 ページ目以降が有効でそこにあれば表示される。
        /// </summary>
        private static bool IsVisibleControl(FormBase formBase, LayoutBase layoutBase, LayoutControlType controlType)
        {
            // Item footer rows are checked before any page rule, so a matching footer row on the
            // first-page table, or on an enabled rest page, makes the field visible even when all
            // items fit on the first page.
            if (IsVisibleTableItemFooter(layoutBase, controlType))
            {
                return true;
            }

            // isRestPageEnable can only be true for a SectionLayout, so a TileLayout never gets
            // past the first-page check below.
            var isFirstPageOnly = IsFirstPageOnly(formBase, layoutBase);
            var sectionLayout = layoutBase as SectionLayout;
            var isRestPageEnable = sectionLayout != null && sectionLayout.RestPage != null && sectionLayout.RestPage.IsEnable;

            if (ContainsLayoutControlType(GetFirstPageControls(layoutBase), controlType, true, isFirstPageOnly, isRestPageEnable))
            {
                return true;
            }
            // Without an enabled rest page, or when all items fit on the first page, no rest page
            // is printed. Returning here also guarantees that sectionLayout is non-null on the
            // next line.
            if (!isRestPageEnable || isFirstPageOnly)
            {
                return false;
            }
            return ContainsLayoutControlType(sectionLayout.RestPage.Controls, controlType, false, isFirstPageOnly, isRestPageEnable);
        }

        /// <summary>
        /// 源泉徴収税額・税抜き合計・消費税だけが明細フッタ行になる。
        /// </summary>
        private static bool IsVisibleTableItemFooter(LayoutBase layoutBase, LayoutControlType layoutControlType)
        {
            // Only these three control types have a matching footer row type; any other type is
            // decided by the page controls alone.
            ItemFooterType footerType;
            switch (layoutControlType)
            {
                case LayoutControlType.WithholdingTax:
                    footerType = ItemFooterType.TotalTax;
                    break;
                case LayoutControlType.AfterTaxFee:
                    footerType = ItemFooterType.TotalWdTax;
                    break;
                case LayoutControlType.ConsumptionTax:
                    footerType = ItemFooterType.ConsumptionTax;
                    break;
                default:
                    return false;
            }

            if (GetFirstPageControls(layoutBase).OfType<TablePanel>().Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType)))
            {
                return true;
            }

            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout != null && sectionLayout.RestPage != null && sectionLayout.RestPage.IsEnable)
            {
                // Unlike page controls, rest-page footer rows count whenever the rest page is
                // enabled, whether or not the items overflow the first page.
                return sectionLayout.RestPage.Controls.OfType<TablePanel>().Any(x => x.ItemFooterRows.Any(f => f.ItemFooterType == footerType));
            }
            return false;
        }

        /// <summary>
        /// テキストボックス、左詰めパネル、表の順に探す。
        /// </summary>
        private static bool ContainsLayoutControlType(IEnumerable<LayoutControlBase> controls, LayoutControlType layoutControlType, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            if (!IsVisibleLayout(isFirstPageLayout, isFirstPageOnly, useRestPage))
            {
                return false;
            }
            // The data name stored on a box is compared with the enum member's name, so renaming a
            // LayoutControlType member stops existing layouts from matching.
            var name = layoutControlType.ToString();
            return ContainsInTextBoxes(controls.OfType<TextBoxBase>(), name, isFirstPageLayout, isFirstPageOnly, useRestPage)
                || ContainsInLeftAlignPanels(controls.OfType<LeftAlignPanel>(), name, isFirstPageLayout, isFirstPageOnly, useRestPage)
                || ContainsInTables(controls.OfType<TablePanel>(), name);
        }

        private static bool HasData(TextBoxBase textBox, string name)
        {
            return textBox.Data != null && textBox.Data.Data == name;
        }

        /// <summary>
        /// 該当するボックスのどれか一つでもこのページで非表示なら false。
        /// </summary>
        private static bool ContainsInTextBoxes(IEnumerable<TextBoxBase> controls, string name, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            var matches = controls.Where(x => HasData(x, name)).ToList();
            if (matches.Count == 0)
            {
                return false;
            }
            // A single matching box that is hidden on this page makes the whole check false, even
            // if another matching box would show. For example, on the first page of a multi-page
            // form, one ShowOnlyLastPage box hides the field despite a second, always-shown box
            // with the same data. Left-align panels below skip hidden panels instead.
            foreach (var textBox in matches)
            {
                // 複数ページの 1 ページ目では、最終ページだけに出るボックスは表示されない。
                if (isFirstPageLayout && useRestPage && !isFirstPageOnly && textBox.ShowOnlyLastPage)
                {
                    return false;
                }
                // 2 ページ目以降では、1 ページ目だけに出るボックスは表示されない。
                if (!isFirstPageLayout && useRestPage && textBox.ShowOnlyFirstPage)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// このページで非表示のパネルは飛ばして次のパネルを見る。
        /// </summary>
        private static bool ContainsInLeftAlignPanels(IEnumerable<LeftAlignPanel> controls, string name, bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            // Panels whose Controls is null are skipped and never match.
            foreach (var leftAlign in controls.Where(x => x.Controls != null))
            {
                if (!leftAlign.Controls.Any(x => HasData(x, name)))
                {
                    continue;
                }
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
            return false;
        }

        /// <summary>
        /// 表はヘッダ・フッタ・明細行のセルをデータ名だけで見る。
        /// </summary>
        private static bool ContainsInTables(IEnumerable<TablePanel> controls, string name)
        {
            foreach (var table in controls)
            {
                // Missing rows come out as null and are filtered out, and cells without a control
                // are ignored.
                var rows = new[] { table.HeaderRow?.Cells, table.FooterRow?.Cells, table.ItemRow?.Cells };
                if (rows.Where(cells => cells != null).SelectMany(cells => cells).Any(cell => cell.Control != null && HasData(cell.Control, name)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 2 ページ目以降の部品は、帳票が複数ページにわたり 2 ページ目以降が有効なときだけ数える。
        /// </summary>
        private static bool IsVisibleLayout(bool isFirstPageLayout, bool isFirstPageOnly, bool useRestPage)
        {
            // The first-page layout always counts. The rest-page layout counts only when the items
            // overflow the first page and the rest page is enabled.
            if (!isFirstPageLayout && (isFirstPageOnly || !useRestPage))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 明細がすべて 1 ページ目の明細表に収まるか。書式で非表示のフッタ行の分は明細に使える。
        /// </summary>
        private static bool IsFirstPageOnly(FormBase formBase, LayoutBase layoutBase)
        {
            var form = formBase as FormQuoteDeliveryInvoice;
            var detailed = formBase as FormDetailed;
            // Only quote/delivery-invoice forms and detailed statements have items to count here;
            // any other form counts as fitting on one page.
            if (form == null && detailed == null)
            {
                return true;
            }

            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout == null || sectionLayout.FirstPage == null)
            {
                return true;
            }

            // Only the first TablePanel on the first page is taken as the item table.
            var itemTable = sectionLayout.FirstPage.Controls.OfType<TablePanel>().FirstOrDefault();
            if (itemTable == null)
            {
                return true;
            }

            var itemCount = form != null ? form.Items.Count : detailed.Items.Count;
            var footerRowCount = itemTable.ItemFooterRows.Count;
            // Each footer row whose field is hidden by the format frees one row for items.
            int removeCount = 0;
            if (!formBase.Format.ShowTotalWithoutTax && itemTable.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.TotalWdTax))
            {
                removeCount++;
            }
            if (!formBase.Format.ShowConsumptionTax && itemTable.ItemFooterRows.Any(x => x.ItemFooterType == ItemFooterType.ConsumptionTax))
            {
                removeCount++;
            }
            // Example: with ItemCount 20, 3 footer rows, and the tax-exclusive total hidden while
            // a TotalWdTax footer row exists, capacity is 20 - 3 + 1 = 18. So 18 items fit on the
            // first page and 19 do not.
            return itemTable.ItemCount - footerRowCount + removeCount >= itemCount;
        }

        /// <summary>
        /// A SectionLayout yields its FirstPage controls and a TileLayout its own control list.
        /// Anything else, or a missing list, yields an empty sequence, so callers enumerate without
        /// null checks.
        /// </summary>
        private static IEnumerable<LayoutControlBase> GetFirstPageControls(LayoutBase layoutBase)
        {
            var sectionLayout = layoutBase as SectionLayout;
            if (sectionLayout != null)
            {
                return sectionLayout.FirstPage != null ? sectionLayout.FirstPage.Controls : Enumerable.Empty<LayoutControlBase>();
            }
            var tileLayout = layoutBase as TileLayout;
            if (tileLayout != null && tileLayout.Controls != null)
            {
                return tileLayout.Controls;
            }
            return Enumerable.Empty<LayoutControlBase>();
        }
    }
}
