using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 線
    /// </summary>
    [Serializable]
    public class RuledLine : LayoutControlBase
    {
        public double Width { get; set; }
        public LineInfo Line { get; set; }
    }

    /// <summary>
    /// 四角
    /// </summary>
    [Serializable]
    public class Square : LayoutControlBase
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public ColorInfo Background { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo TopLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo BottomLine { get; set; }
        public LineInfo LeftTopArcLine { get; set; }
        public LineInfo RightTopArcLine { get; set; }
        public LineInfo RightBottomArcLine { get; set; }
        public LineInfo LeftBottomArcLine { get; set; }
        public bool UseBackgroundTheme { get; set; }
    }

    /// <summary>
    /// 画像(ID で Image を参照する)
    /// </summary>
    [Serializable]
    public class ImagePanel : LayoutControlBase
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Guid ID { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo TopLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo BottomLine { get; set; }
        public LineInfo LeftTopArcLine { get; set; }
        public LineInfo RightTopArcLine { get; set; }
        public LineInfo RightBottomArcLine { get; set; }
        public LineInfo LeftBottomArcLine { get; set; }

        /// <summary>画像が選ばれていなければ true</summary>
        public bool IsImageNotSet()
        {
            return ID == Guid.Empty;
        }
    }

    /// <summary>
    /// 担当者印の枠
    /// </summary>
    [Serializable]
    public class SalesPersonSealLayout : LayoutControlBase
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public int Count { get; set; }
        public StringOrientation StringOrientation { get; set; }
        public ColorInfo Background { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo TopLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo BottomLine { get; set; }
        public LineInfo VerticalLine { get; set; }
        public LineInfo LeftTopArcLine { get; set; }
        public LineInfo RightTopArcLine { get; set; }
        public LineInfo RightBottomArcLine { get; set; }
        public LineInfo LeftBottomArcLine { get; set; }
    }

    /// <summary>
    /// 左詰めパネル。印刷時に中のボックスを左に詰めて並べる。
    /// </summary>
    [Serializable]
    public class LeftAlignPanel : LayoutControlBase
    {
        public LeftAlignPanel()
        {
            Controls = new ObservableCollection<FormTextBoxBase>();
        }

        public ObservableCollection<FormTextBoxBase> Controls { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public ColorInfo Background { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo TopLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo BottomLine { get; set; }
        public LineInfo LeftTopArcLine { get; set; }
        public LineInfo RightTopArcLine { get; set; }
        public LineInfo RightBottomArcLine { get; set; }
        public LineInfo LeftBottomArcLine { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public ColorInfo Color { get; set; }
        public bool UseBackgroundTheme { get; set; }
        public bool UseFontTheme { get; set; }
        public bool HideIfGensenEmpty { get; set; }
    }
}
