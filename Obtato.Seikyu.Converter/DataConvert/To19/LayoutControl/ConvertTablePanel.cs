/*
 * Builds a new-model TablePanel from an old-model one, field by field. ConvertTablePanelModel
 * first runs the base-class copiers for layout, size and rounded corners, then this file's
 * ruled-line copier. It then rebuilds each column, footer column, header, footer, item-footer and
 * item row through the private converters. The row converters share ConvertITableRowInfo for
 * section count, height and cells, and every cell's control goes through ConvertTextBoxLabel.
 * Collections on the new panel are always freshly created, and a null source collection becomes an
 * empty one, while a null row or a null element inside a collection raises ArgumentNullException.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    internal class ConvertTablePanel : ConvertLayoutControlBase
    {
        internal TablePanel ConvertTablePanelModel(Seikyu18.Model.TablePanel tablePanel18)
        {
            if (tablePanel18 == null)
                throw new ArgumentNullException("tablePanel18");

            // Each Convert* helper takes the source and the target and returns the target typed as
            // an interface; the result is cast back to TablePanel and reassigned so the next
            // helper writes onto it.
            var tablePanel19 = new TablePanel();
            tablePanel19 = (TablePanel)ConvertILayoutControl(tablePanel18, tablePanel19);
            tablePanel19 = (TablePanel)ConvertISizeEditable(tablePanel18, tablePanel19);
            tablePanel19 = (TablePanel)ConvertIRoundCornerEditable(tablePanel18, tablePanel19);
            tablePanel19 = (TablePanel)ConvertITableRuledLine(tablePanel18, tablePanel19);
            tablePanel19.ItemCount = tablePanel18.ItemCount;
            // Columns is replaced with a new collection even when the source has none, so a null
            // source list gives an empty list; for three source columns, three converted columns
            // are added in the same order.
            tablePanel19.Columns = new System.Collections.ObjectModel.ObservableCollection<TableColumnInfo>();
            if (tablePanel18.Columns != null)
            {
                foreach (var column in tablePanel18.Columns)
                    tablePanel19.Columns.Add(ConvertTableColumnInfo(column));
            }
            tablePanel19.FooterColumns = new System.Collections.ObjectModel.ObservableCollection<TableFooterColumnInfo>();
            if (tablePanel18.FooterColumns != null)
            {
                foreach (var footerColumn in tablePanel18.FooterColumns)
                    tablePanel19.FooterColumns.Add(ConvertTableFooterColumnInfo(footerColumn));
            }
            // Header and footer rows are required: a null HeaderRow or FooterRow makes
            // ConvertTableHeaderFooterRowInfo throw ArgumentNullException, which aborts the whole
            // panel.
            tablePanel19.HeaderRow = ConvertTableHeaderFooterRowInfo(tablePanel18.HeaderRow);
            tablePanel19.FooterRow = ConvertTableHeaderFooterRowInfo(tablePanel18.FooterRow);
            tablePanel19.ItemFooterRows = new System.Collections.ObjectModel.ObservableCollection<TableItemFooterRowInfo>();
            if (tablePanel18.ItemFooterRows != null)
            {
                foreach (var itemFooterRow in tablePanel18.ItemFooterRows)
                    tablePanel19.ItemFooterRows.Add(ConvertTableItemFooterRowInfo(itemFooterRow));
            }
            // ItemRow is likewise required; a null value throws from ConvertTableItemRowInfo.
            tablePanel19.ItemRow = ConvertTableItemRowInfo(tablePanel18.ItemRow);
            tablePanel19.HasFooter = tablePanel18.HasFooter;
            // HasReduceFooter is not read from the source; every converted panel starts with it
            // set to false.
            tablePanel19.HasReduceFooter = false;

            return tablePanel19;
        }

        /// <summary>
        /// Copies the eight ruled lines, five horizontal and three vertical, by running each
        /// through ConvertLine.ConvertLineModel. It returns the same target it was given so the
        /// caller can cast it back.
        /// </summary>
        private ITableRuledLine ConvertITableRuledLine(Seikyu18.Model.ITableRuledLine tableRuledLine18, Seikyu20.Model.ITableRuledLine tableRuledLine19)
        {
            if (tableRuledLine18 == null)
                throw new ArgumentNullException("tableRuledLine18");
            if (tableRuledLine19 == null)
                throw new ArgumentNullException("tableRuledLine19");

            var convert = new ConvertLine();

            tableRuledLine19.HeaderTopLine = convert.ConvertLineModel(tableRuledLine18.HeaderTopLine);
            tableRuledLine19.HeaderBottomLine = convert.ConvertLineModel(tableRuledLine18.HeaderBottomLine);
            tableRuledLine19.ItemHorizontalLine = convert.ConvertLineModel(tableRuledLine18.ItemHorizontalLine);
            tableRuledLine19.FooterTopLine = convert.ConvertLineModel(tableRuledLine18.FooterTopLine);
            tableRuledLine19.FooterBottomLine = convert.ConvertLineModel(tableRuledLine18.FooterBottomLine);

            tableRuledLine19.LeftLine = convert.ConvertLineModel(tableRuledLine18.LeftLine);
            tableRuledLine19.VerticalLine = convert.ConvertLineModel(tableRuledLine18.VerticalLine);
            tableRuledLine19.RightLine = convert.ConvertLineModel(tableRuledLine18.RightLine);

            return tableRuledLine19;
        }

        /// <summary>
        /// A footer column carries the shared column width plus ColumnHideIfGensenEmpty; a null
        /// element in the source FooterColumns list throws here.
        /// </summary>
        private TableFooterColumnInfo ConvertTableFooterColumnInfo(Seikyu18.Model.TableFooterColumnInfo tableFooterColumnInfo18)
        {
            if (tableFooterColumnInfo18 == null)
                throw new ArgumentNullException("tableFooterColumnInfo18");

            var tableFooterColumnInfo19 = new TableFooterColumnInfo();
            tableFooterColumnInfo19 = (TableFooterColumnInfo)ConvertITableColumnInfo(tableFooterColumnInfo18, tableFooterColumnInfo19);
            tableFooterColumnInfo19.ColumnHideIfGensenEmpty = tableFooterColumnInfo18.ColumnHideIfGensenEmpty;

            return tableFooterColumnInfo19;
        }

        /// <summary>
        /// A plain column copies only ColumnWidth through ConvertITableColumnInfo.
        /// </summary>
        private TableColumnInfo ConvertTableColumnInfo(Seikyu18.Model.TableColumnInfo tableColumnInfo18)
        {
            if (tableColumnInfo18 == null)
                throw new ArgumentNullException("tableColumnInfo18");

            var tableColumnInfo19 = new TableColumnInfo();
            tableColumnInfo19 = (TableColumnInfo)ConvertITableColumnInfo(tableColumnInfo18, tableColumnInfo19);

            return tableColumnInfo19;
        }

        /// <summary>
        /// Copies only the shared row data (section count, height, cells) onto a new
        /// TableHeaderFooterRowInfo; the same converter serves both HeaderRow and FooterRow.
        /// </summary>
        private TableHeaderFooterRowInfo ConvertTableHeaderFooterRowInfo(Seikyu18.Model.TableHeaderFooterRowInfo tableHeaderFooterRowInfo18)
        {
            if (tableHeaderFooterRowInfo18 == null)
                throw new ArgumentNullException("tableHeaderFooterRowInfo18");

            var tableHeaderFooterRowInfo19 = new TableHeaderFooterRowInfo();
            tableHeaderFooterRowInfo19 = (TableHeaderFooterRowInfo)ConvertITableRowInfo(tableHeaderFooterRowInfo18, tableHeaderFooterRowInfo19);

            return tableHeaderFooterRowInfo19;
        }

        /// <summary>
        /// After the shared row data, copies the row text and maps ItemFooterType; an unmapped
        /// footer type throws ConverterException and stops the panel conversion.
        /// </summary>
        private TableItemFooterRowInfo ConvertTableItemFooterRowInfo(Seikyu18.Model.TableItemFooterRowInfo tableItemFooterRowInfo18)
        {
            if (tableItemFooterRowInfo18 == null)
                throw new ArgumentNullException("tableItemFooterRowInfo18");

            var tableItemFooterRowInfo19 = new TableItemFooterRowInfo();
            tableItemFooterRowInfo19 = (TableItemFooterRowInfo)ConvertITableRowInfo(tableItemFooterRowInfo18, tableItemFooterRowInfo19);
            tableItemFooterRowInfo19.Text = tableItemFooterRowInfo18.Text;
            tableItemFooterRowInfo19.ItemFooterType = this.ConvertItemFooterType(tableItemFooterRowInfo18.ItemFooterType);

            return tableItemFooterRowInfo19;
        }

        /// <summary>
        /// Adds the stripe flag, both background colours through the base ConvertColorInfo, and the
        /// theme flag to the shared row data.
        /// </summary>
        private TableItemRowInfo ConvertTableItemRowInfo(Seikyu18.Model.TableItemRowInfo tableItemRowInfo18)
        {
            if (tableItemRowInfo18 == null)
                throw new ArgumentNullException("tableItemRowInfo18");

            var tableItemRowInfo19 = new TableItemRowInfo();
            tableItemRowInfo19 = (TableItemRowInfo)ConvertITableRowInfo(tableItemRowInfo18, tableItemRowInfo19);
            tableItemRowInfo19.UseStripe = tableItemRowInfo18.UseStripe;
            tableItemRowInfo19.StripeBackground = ConvertColorInfo(tableItemRowInfo18.StripeBackground);
            tableItemRowInfo19.Background = ConvertColorInfo(tableItemRowInfo18.Background);
            tableItemRowInfo19.UseBackgroundTheme = tableItemRowInfo18.UseBackgroundTheme;

            return tableItemRowInfo19;
        }

        /// <summary>
        /// Builds a cell with the same section and column indexes and a control converted by a
        /// fresh ConvertTextBoxLabel. A null Control does not throw: ConvertITextBox matches
        /// neither branch and yields null, so the cell keeps a null control.
        /// </summary>
        private TableCellInfo ConvertTableCellInfo(Seikyu18.Model.TableCellInfo tableCellInfo18)
        {
            if (tableCellInfo18 == null)
                throw new ArgumentNullException("tableCellInfo18");

            var convert = new ConvertTextBoxLabel();

            TableCellInfo tableCellInfo19 = new TableCellInfo()
            {
                SectionIndex = tableCellInfo18.SectionIndex,
                ColumnIndex = tableCellInfo18.ColumnIndex,
                Control = convert.ConvertITextBox(tableCellInfo18.Control)
            };

            return tableCellInfo19;
        }

        /// <summary>
        /// Shared by both column kinds; after rejecting a null on either side, it copies
        /// ColumnWidth onto the given target and returns it.
        /// </summary>
        private ITableColumnInfo ConvertITableColumnInfo(Seikyu18.Model.ITableColumnInfo tableColumnInfo18, Seikyu20.Model.ITableColumnInfo tableColumnInfo19)
        {
            if (tableColumnInfo18 == null)
                throw new ArgumentNullException("tableColumnInfo18");
            if (tableColumnInfo19 == null)
                throw new ArgumentNullException("tableColumnInfo19");

            tableColumnInfo19.ColumnWidth = tableColumnInfo18.ColumnWidth;

            return tableColumnInfo19;
        }

        /// <summary>
        /// Shared by every row kind: copies SectionCount and RowHeight, then rebuilds Cells as a
        /// new collection, converting each source cell in order. A null or empty source list gives
        /// an empty collection; a null element throws from ConvertTableCellInfo.
        /// </summary>
        private ITableRowInfo ConvertITableRowInfo(Seikyu18.Model.ITableRowInfo tableRowInfo18, Seikyu20.Model.ITableRowInfo tableRowInfo19)
        {
            if (tableRowInfo18 == null)
                throw new ArgumentNullException("tableRowInfo18");
            if (tableRowInfo19 == null)
                throw new ArgumentNullException("tableRowInfo19");

            tableRowInfo19.SectionCount = tableRowInfo18.SectionCount;
            tableRowInfo19.RowHeight = tableRowInfo18.RowHeight;

            tableRowInfo19.Cells = new System.Collections.ObjectModel.ObservableCollection<TableCellInfo>();
            if (tableRowInfo18.Cells != null && tableRowInfo18.Cells.Any())
            {
                foreach (var cell in tableRowInfo18.Cells)
                    tableRowInfo19.Cells.Add(ConvertTableCellInfo(cell));
            }

            return tableRowInfo19;
        }

        /// <summary>
        /// Maps the four footer types by name; any other value, such as an undefined number cast
        /// into the enum, throws a ConverterException without a message.
        /// </summary>
        private ItemFooterType ConvertItemFooterType(Seikyu18.Model.ItemFooterType itemFooterType18)
        {
            switch (itemFooterType18)
            {
                case Obtato.Seikyu.Converter.Seikyu18.Model.ItemFooterType.TotalWithoutTax:
                    return ItemFooterType.TotalWithoutTax;
                case Obtato.Seikyu.Converter.Seikyu18.Model.ItemFooterType.Empty:
                    return ItemFooterType.Empty;
                case Obtato.Seikyu.Converter.Seikyu18.Model.ItemFooterType.Gensenzei:
                    return ItemFooterType.Gensenzei;
                case Obtato.Seikyu.Converter.Seikyu18.Model.ItemFooterType.ConsumptionTax:
                    return ItemFooterType.ConsumptionTax;
                default:
                    throw new ConverterException();
            }
        }
    }
}
