using System.Collections.Generic;
using System.Linq;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class LayoutHelper
    {
        /// <summary>
        /// レイアウト上のすべての部品を返す。セクションレイアウトは 1 ページ目と 2 ページ目以降の両方、
        /// 左詰めパネルはその中のボックス、表はヘッダ・明細・フッタ明細・フッタの各セルの部品も含める。
        /// </summary>
        public static IEnumerable<LayoutControlBase> GetControlsAllWithRecursive(LayoutBase layout)
        {
            if (layout == null)
            {
                return Enumerable.Empty<LayoutControlBase>();
            }

            var result = new List<LayoutControlBase>();
            var section = layout as SectionLayout;
            if (section != null)
            {
                if (section.FirstPage != null)
                {
                    AddRecursive(result, section.FirstPage.Controls);
                }
                if (section.RestPage != null)
                {
                    AddRecursive(result, section.RestPage.Controls);
                }
            }

            var tile = layout as TileLayout;
            if (tile != null)
            {
                AddRecursive(result, tile.Controls);
            }

            return result;
        }

        private static void AddRecursive(List<LayoutControlBase> result, IEnumerable<LayoutControlBase> controls)
        {
            if (controls == null)
            {
                return;
            }

            foreach (var control in controls.Where(c => c != null))
            {
                result.Add(control);

                var panel = control as LeftAlignPanel;
                if (panel != null && panel.Controls != null)
                {
                    AddRecursive(result, panel.Controls);
                }

                var table = control as TablePanel;
                if (table != null)
                {
                    AddRecursive(result, GetCellControls(table.HeaderRow));
                    AddRecursive(result, GetCellControls(table.ItemRow));
                    if (table.ItemFooterRows != null)
                    {
                        foreach (var row in table.ItemFooterRows)
                        {
                            AddRecursive(result, GetCellControls(row));
                        }
                    }
                    AddRecursive(result, GetCellControls(table.FooterRow));
                }
            }
        }

        private static IEnumerable<LayoutControlBase> GetCellControls(ITableRowInfo row)
        {
            if (row == null || row.Cells == null)
            {
                return Enumerable.Empty<LayoutControlBase>();
            }
            return row.Cells.Where(c => c != null && c.Control != null).Select(c => (LayoutControlBase)c.Control);
        }
    }
}
