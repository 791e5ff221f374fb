/*
 * Describes a form layout as serializable data. A LayoutBase, or a SectionLayout with separate
 * first and later pages, owns collections of LayoutControlBase elements. Each element is placed by
 * X, Y and Z and carries its own size, ruled lines, corner lines, background and font settings.
 * The small interfaces group these settings by capability, so editing code can handle any element
 * that has, for example, a size or four ruled lines without knowing its concrete type. No class
 * here has behavior or a constructor, so every reference property, including each
 * ObservableCollection, starts out null and must be assigned by whoever builds or loads the
 * layout.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu18.Model
{
    /// <summary>
    /// 色情報(ARGB)
    /// </summary>
    [Serializable]
    public class ColorInfo
    {
        /// <summary>
        /// Each channel is a byte, so every value runs from 0 to 255.
        /// </summary>
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>
    /// 罫線の情報
    /// </summary>
    [Serializable]
    public class Line
    {
        /// <summary>
        /// Color is an explicit color stored beside the UseLineTheme flag; the layout-wide
        /// LineTheme color sits on LayoutBase, and nothing here decides which of the two is used.
        /// </summary>
        public ColorInfo Color { get; set; }
        public LineType LineType { get; set; }
        public bool UseLineTheme { get; set; }
    }

    /// <summary>
    /// テキストボックスに表示するデータと書式
    /// </summary>
    [Serializable]
    public class BoxData
    {
        /// <summary>
        /// Data is kept as a plain string whatever DataType says; the number options (comma,
        /// negative format, prefix, suffix) and the string prefix and suffix sit side by side, and
        /// nothing here checks which set matches DataType.
        /// </summary>
        public string Data { get; set; }
        public BoxDataType DataType { get; set; }
        public BoxFormatType FormatType { get; set; }
        public string FormatString { get; set; }
        public bool NumberDisplayComma { get; set; }
        public NegateFormat NumberNegate { get; set; }
        public NumberPrefix NumberPrefix { get; set; }
        public NumberSuffix NumberSuffix { get; set; }
        public string StringPrefix { get; set; }
        public string StringSuffix { get; set; }
    }

    /// <summary>
    /// IWideEditable covers elements that have only a width, such as RuledLine; ISizeEditable adds
    /// Height for everything that has a box.
    /// </summary>
    public interface IWideEditable
    {
        double Width { get; set; }
    }

    public interface ISizeEditable : IWideEditable
    {
        double Height { get; set; }
    }

    /// <summary>
    /// These are the four outer edge lines of a box; IStackCellRuledLineEditable adds one
    /// VerticalLine, and among these classes only SalesPersonSealLayout implements it.
    /// </summary>
    public interface IRuledLineEditable
    {
        Line TopLine { get; set; }
        Line BottomLine { get; set; }
        Line RightLine { get; set; }
        Line LeftLine { get; set; }
    }

    public interface IStackCellRuledLineEditable : IRuledLineEditable
    {
        Line VerticalLine { get; set; }
    }

    /// <summary>
    /// Corner arc lines are kept apart from the edge lines, so each corner can be styled
    /// differently from the sides.
    /// </summary>
    public interface IRoundCornerEditable
    {
        Line LeftTopArcLine { get; set; }
        Line LeftBottomArcLine { get; set; }
        Line RightTopArcLine { get; set; }
        Line RightBottomArcLine { get; set; }
    }

    /// <summary>
    /// Background and UseBackgroundTheme form a pair like Line.Color and UseLineTheme;
    /// IFontEditable below has the same kind of pair as Color and UseFontTheme.
    /// </summary>
    public interface IBackgroundEditable
    {
        ColorInfo Background { get; set; }
        bool UseBackgroundTheme { get; set; }
    }

    public interface IFontEditable
    {
        string FontName { get; set; }
        double FontSize { get; set; }
        bool IsBold { get; set; }
        bool IsItalic { get; set; }
        bool IsUnderline { get; set; }
        ColorInfo Color { get; set; }
        bool UseFontTheme { get; set; }
        VerticalAlignment VerticalAlignment { get; set; }
        HorizontalAlignment HorizontalAlignment { get; set; }
    }

    public interface ILineEditable
    {
        Line Line { get; set; }
    }

    /// <summary>
    /// Table ruled lines are named by band instead of by side: header top and bottom, the
    /// horizontal item line, footer top and bottom, and the left, inner vertical and right lines.
    /// TablePanel implements this interface and not IRuledLineEditable, so code that looks for
    /// IRuledLineEditable skips tables even though they also have LeftLine and RightLine.
    /// </summary>
    public interface ITableRuledLine
    {
        Line HeaderTopLine { get; set; }
        Line HeaderBottomLine { get; set; }
        Line ItemHorizontalLine { get; set; }
        Line FooterTopLine { get; set; }
        Line FooterBottomLine { get; set; }
        Line LeftLine { get; set; }
        Line VerticalLine { get; set; }
        Line RightLine { get; set; }
    }

    /// <summary>
    /// レイアウト部品の基底クラス
    /// </summary>
    [Serializable]
    public abstract class LayoutControlBase
    {
        /// <summary>
        /// X and Y are doubles while Z is an int; IsSupplyForm, ShowOnlyFirstPage and
        /// ShowOnlyLastPage are independent flags, and nothing here stops both page flags from
        /// being true at once.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public int Z { get; set; }
        public bool IsSupplyForm { get; set; }
        public bool ShowOnlyFirstPage { get; set; }
        public bool ShowOnlyLastPage { get; set; }
    }

    /// <summary>
    /// テキストボックス・ラベルの基底クラス
    /// </summary>
    [Serializable]
    public abstract class TextBoxBase : LayoutControlBase, ISizeEditable, IRoundCornerEditable, IRuledLineEditable, IBackgroundEditable, IFontEditable
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Line TopLine { get; set; }
        public Line BottomLine { get; set; }
        public Line RightLine { get; set; }
        public Line LeftLine { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
        public ColorInfo Background { get; set; }
        public bool UseBackgroundTheme { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public ColorInfo Color { get; set; }
        public bool UseFontTheme { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        /// <summary>
        /// Data and HideIfGensenEmpty are the only members beyond the interfaces, and ItemBox and
        /// the whole FormTextBoxBase family share them.
        /// </summary>
        public BoxData Data { get; set; }
        public bool HideIfGensenEmpty { get; set; }
    }

    /// <summary>明細表のセルに置くボックス</summary>
    [Serializable]
    public class ItemBox : TextBoxBase
    {
    }

    /// <summary>帳票に直接置くボックス・ラベルの基底クラス</summary>
    [Serializable]
    public abstract class FormTextBoxBase : TextBoxBase
    {
    }

    /// <summary>
    /// TextBox, Label, PageLabel and CountingLabel add no members, so any difference in how they
    /// are handled must come from code that checks the concrete type.
    /// </summary>
    [Serializable]
    public class TextBox : FormTextBoxBase
    {
    }

    [Serializable]
    public class Label : FormTextBoxBase
    {
    }

    [Serializable]
    public class PageLabel : FormTextBoxBase
    {
    }

    [Serializable]
    public class CountingLabel : FormTextBoxBase
    {
    }

    /// <summary>左詰めパネル</summary>
    [Serializable]
    public class LeftAlignPanel : LayoutControlBase, ISizeEditable, IRuledLineEditable, IRoundCornerEditable, IFontEditable, IBackgroundEditable
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Line TopLine { get; set; }
        public Line BottomLine { get; set; }
        public Line RightLine { get; set; }
        public Line LeftLine { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public ColorInfo Color { get; set; }
        public bool UseFontTheme { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public ColorInfo Background { get; set; }
        public bool UseBackgroundTheme { get; set; }
        public bool HideIfGensenEmpty { get; set; }
        /// <summary>
        /// Only FormTextBoxBase children are allowed, so an ItemBox, which derives directly from
        /// TextBoxBase, cannot be placed in this panel.
        /// </summary>
        public ObservableCollection<FormTextBoxBase> Controls { get; set; }
    }

    /// <summary>画像</summary>
    [Serializable]
    public class ImagePanel : LayoutControlBase, ISizeEditable, IRuledLineEditable, IRoundCornerEditable
    {
        /// <summary>
        /// ID is a Guid held by each image panel; LayoutBase.ImageID is a separate nullable Guid,
        /// so a layout may have none.
        /// </summary>
        public Guid ID { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Line TopLine { get; set; }
        public Line BottomLine { get; set; }
        public Line RightLine { get; set; }
        public Line LeftLine { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
    }

    /// <summary>罫線</summary>
    [Serializable]
    public class RuledLine : LayoutControlBase, IWideEditable, ILineEditable
    {
        /// <summary>
        /// A ruled line has only a width and one Line, with no height.
        /// </summary>
        public double Width { get; set; }
        public Line Line { get; set; }
    }

    /// <summary>四角形</summary>
    [Serializable]
    public class Square : LayoutControlBase, ISizeEditable, IRoundCornerEditable, IRuledLineEditable, IBackgroundEditable
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Line TopLine { get; set; }
        public Line BottomLine { get; set; }
        public Line RightLine { get; set; }
        public Line LeftLine { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
        public ColorInfo Background { get; set; }
        public bool UseBackgroundTheme { get; set; }
    }

    /// <summary>担当者印欄</summary>
    [Serializable]
    public class SalesPersonSealLayout : LayoutControlBase, ISizeEditable, IRoundCornerEditable, IStackCellRuledLineEditable, IBackgroundEditable
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Line TopLine { get; set; }
        public Line BottomLine { get; set; }
        public Line RightLine { get; set; }
        public Line LeftLine { get; set; }
        public Line VerticalLine { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
        public ColorInfo Background { get; set; }
        public bool UseBackgroundTheme { get; set; }
        /// <summary>
        /// Count and StringOrientation have no validation here; the VerticalLine above comes from
        /// IStackCellRuledLineEditable.
        /// </summary>
        public int Count { get; set; }
        public StringOrientation StringOrientation { get; set; }
    }

    public interface ITableColumnInfo
    {
        double ColumnWidth { get; set; }
    }

    public interface ITableRowInfo
    {
        int SectionCount { get; set; }
        double RowHeight { get; set; }
        ObservableCollection<TableCellInfo> Cells { get; set; }
    }

    /// <summary>明細表の列</summary>
    [Serializable]
    public class TableColumnInfo : ITableColumnInfo
    {
        public double ColumnWidth { get; set; }
    }

    /// <summary>明細表のフッター列</summary>
    [Serializable]
    public class TableFooterColumnInfo : ITableColumnInfo
    {
        public double ColumnWidth { get; set; }
        public bool ColumnHideIfGensenEmpty { get; set; }
    }

    /// <summary>明細表のセル</summary>
    [Serializable]
    public class TableCellInfo
    {
        /// <summary>
        /// SectionIndex and ColumnIndex place the cell among the row's SectionCount sections and
        /// the table's columns; nothing here checks that they are in range.
        /// </summary>
        public int SectionIndex { get; set; }
        public int ColumnIndex { get; set; }
        /// <summary>
        /// Control is typed as TextBoxBase, so a cell may hold an ItemBox or any form box.
        /// </summary>
        public TextBoxBase Control { get; set; }
    }

    /// <summary>明細表のヘッダー行・フッター行</summary>
    [Serializable]
    public class TableHeaderFooterRowInfo : ITableRowInfo
    {
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
        public ObservableCollection<TableCellInfo> Cells { get; set; }
    }

    /// <summary>明細表の明細行</summary>
    [Serializable]
    public class TableItemRowInfo : ITableRowInfo
    {
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
        public ObservableCollection<TableCellInfo> Cells { get; set; }
        /// <summary>
        /// Only the item row has stripe and background settings; header, footer and item footer
        /// rows have none.
        /// </summary>
        public bool UseStripe { get; set; }
        public ColorInfo StripeBackground { get; set; }
        public ColorInfo Background { get; set; }
        public bool UseBackgroundTheme { get; set; }
    }

    /// <summary>明細表の明細フッター行(消費税、源泉税など)</summary>
    [Serializable]
    public class TableItemFooterRowInfo : ITableRowInfo
    {
        public int SectionCount { get; set; }
        public double RowHeight { get; set; }
        public ObservableCollection<TableCellInfo> Cells { get; set; }
        public string Text { get; set; }
        public ItemFooterType ItemFooterType { get; set; }
    }

    /// <summary>明細表</summary>
    [Serializable]
    public class TablePanel : LayoutControlBase, ISizeEditable, IRoundCornerEditable, ITableRuledLine
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Line LeftTopArcLine { get; set; }
        public Line LeftBottomArcLine { get; set; }
        public Line RightTopArcLine { get; set; }
        public Line RightBottomArcLine { get; set; }
        public Line HeaderTopLine { get; set; }
        public Line HeaderBottomLine { get; set; }
        public Line ItemHorizontalLine { get; set; }
        public Line FooterTopLine { get; set; }
        public Line FooterBottomLine { get; set; }
        public Line LeftLine { get; set; }
        public Line VerticalLine { get; set; }
        public Line RightLine { get; set; }
        /// <summary>
        /// The table keeps a single ItemRow and an ItemCount int rather than a collection of item
        /// rows.
        /// </summary>
        public int ItemCount { get; set; }
        public bool HasFooter { get; set; }
        /// <summary>
        /// Columns and FooterColumns are separate lists, so the footer can have its own widths and
        /// a per-column hide flag; HasFooter is a separate bool, independent of whether FooterRow
        /// or FooterColumns are set.
        /// </summary>
        public ObservableCollection<TableColumnInfo> Columns { get; set; }
        public ObservableCollection<TableFooterColumnInfo> FooterColumns { get; set; }
        public TableHeaderFooterRowInfo HeaderRow { get; set; }
        public TableHeaderFooterRowInfo FooterRow { get; set; }
        public TableItemRowInfo ItemRow { get; set; }
        public ObservableCollection<TableItemFooterRowInfo> ItemFooterRows { get; set; }
    }

    /// <summary>
    /// レイアウト(帳票の書式)
    /// </summary>
    [Serializable]
    public class LayoutBase
    {
        public Guid ID { get; set; }
        public string LayoutName { get; set; }
        public bool CanChange { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Controls holds every element only as LayoutControlBase, so code must test for the
        /// concrete type or a capability interface to reach sizes, lines or fonts.
        /// </summary>
        public ObservableCollection<LayoutControlBase> Controls { get; set; }
        public FormType FormType { get; set; }
        public bool UsuallyUse { get; set; }
        public bool Visibility { get; set; }
        public Guid? ImageID { get; set; }
        public DateTime LayoutModifiedDate { get; set; }
        /// <summary>
        /// PageHeight and PageWidth are stored alongside the PageSize enum, and nothing here keeps
        /// them in step.
        /// </summary>
        public double PageHeight { get; set; }
        public double PageWidth { get; set; }
        /// <summary>
        /// These are layout-wide colors; elements carry their own colors next to Use…Theme flags.
        /// </summary>
        public ColorInfo LineTheme { get; set; }
        public ColorInfo BackgroundTheme { get; set; }
        public ColorInfo FontTheme { get; set; }
        public PageSize PageSize { get; set; }
    }

    /// <summary>
    /// 1ページ目と2ページ目以降を持つレイアウト
    /// </summary>
    [Serializable]
    public class SectionLayout : LayoutBase
    {
        /// <summary>
        /// FirstPage and RestPage each have their own IsEnable flag and Controls, in addition to
        /// the Controls inherited from LayoutBase.
        /// </summary>
        public SectionPage FirstPage { get; set; }
        public SectionPage RestPage { get; set; }
    }

    /// <summary>
    /// SectionLayout の1ページ分
    /// </summary>
    [Serializable]
    public class SectionPage
    {
        public bool IsEnable { get; set; }
        public ObservableCollection<LayoutControlBase> Controls { get; set; }
    }
}
