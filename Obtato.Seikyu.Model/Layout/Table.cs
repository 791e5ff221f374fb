using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 表を組み立てる部品（行・列・セル）
    /// </summary>
    public interface ITableComponent
    {
    }

    /// <summary>
    /// 表の行の共通部分
    /// </summary>
    public interface ITableRowInfo : ITableComponent
    {
        ObservableCollection<TableCellInfo> Cells { get; set; }
        int SectionCount { get; set; }
        double RowHeight { get; set; }
    }

    /// <summary>
    /// 表の列の共通部分
    /// </summary>
    public interface ITableColumnInfo : ITableComponent
    {
        double ColumnWidth { get; set; }
    }

    /// <summary>
    /// 表のセル。SectionIndex は行の中の段、ColumnIndex は列の位置。
    /// </summary>
    [Serializable]
    public class TableCellInfo : ITableComponent
    {
        public int SectionIndex { get; set; }
        public int ColumnIndex { get; set; }
        public TextBoxBase Control { get; set; }
    }

    /// <summary>
    /// 表の列
    /// </summary>
    [Serializable]
    public class TableColumnInfo : ITableColumnInfo
    {
        public double ColumnWidth { get; set; }
    }

    /// <summary>
    /// 表のフッタの列
    /// </summary>
    [Serializable]
    public class TableFooterColumnInfo : ITableColumnInfo
    {
        public double ColumnWidth { get; set; }
        public bool ColumnHideIfGensenEmpty { get; set; }
    }

    /// <summary>
    /// 表のヘッダ行とフッタ行
    /// </summary>
    [Serializable]
    public class TableHeaderFooterRowInfo : ITableRowInfo
    {
        public TableHeaderFooterRowInfo()
        {
            Cells = new ObservableCollection<TableCellInfo>();
        }

        public ObservableCollection<TableCellInfo> Cells { get; set; }
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
    }

    /// <summary>
    /// 表の明細行。UseStripe のとき一行おきに StripeBackground で塗る。
    /// </summary>
    [Serializable]
    public class TableItemRowInfo : ITableRowInfo
    {
        public TableItemRowInfo()
        {
            Cells = new ObservableCollection<TableCellInfo>();
        }

        public ObservableCollection<TableCellInfo> Cells { get; set; }
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
        public ColorInfo Background { get; set; }
        public ColorInfo StripeBackground { get; set; }
        public bool UseStripe { get; set; }
        public bool UseBackgroundTheme { get; set; }
    }

    /// <summary>
    /// 明細の後に続くフッタ明細行(小計、消費税など)
    /// </summary>
    [Serializable]
    public class TableItemFooterRowInfo : ITableRowInfo
    {
        public TableItemFooterRowInfo()
        {
            Cells = new ObservableCollection<TableCellInfo>();
        }

        public ObservableCollection<TableCellInfo> Cells { get; set; }
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
        public ItemFooterType ItemFooterType { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// 表。ItemCount は明細の行数で、フッタ明細行もこの中に数える。
    /// </summary>
    [Serializable]
    public class TablePanel : LayoutControlBase
    {
        public TablePanel()
        {
            Columns = new ObservableCollection<TableColumnInfo>();
            FooterColumns = new ObservableCollection<TableFooterColumnInfo>();
            ItemFooterRows = new ObservableCollection<TableItemFooterRowInfo>();
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public int ItemCount { get; set; }
        public bool HasFooter { get; set; }
        public ObservableCollection<TableColumnInfo> Columns { get; set; }
        public ObservableCollection<TableFooterColumnInfo> FooterColumns { get; set; }
        public TableHeaderFooterRowInfo HeaderRow { get; set; }
        public TableHeaderFooterRowInfo FooterRow { get; set; }
        public ObservableCollection<TableItemFooterRowInfo> ItemFooterRows { get; set; }
        public TableItemRowInfo ItemRow { get; set; }
        public LineInfo LeftTopArcLine { get; set; }
        public LineInfo RightTopArcLine { get; set; }
        public LineInfo LeftBottomArcLine { get; set; }
        public LineInfo RightBottomArcLine { get; set; }
        public LineInfo HeaderTopLine { get; set; }
        public LineInfo HeaderBottomLine { get; set; }
        public LineInfo FooterTopLine { get; set; }
        public LineInfo FooterBottomLine { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo ItemHorizontalLine { get; set; }
        public LineInfo VerticalLine { get; set; }
    }
}
