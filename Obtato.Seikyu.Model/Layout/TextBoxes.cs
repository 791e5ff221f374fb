/*
 * Holds the serializable layout settings for boxes that show text. Size, background, four side
 * lines, four corner arc lines, font, alignment, text color and display flags all live in the
 * abstract base. The derived classes add no members, so the box kinds differ only by their type.
 * Each box gets its own BoxData from the base constructor.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 文字を表示するボックスの基底クラス
    /// </summary>
    [Serializable]
    public abstract class TextBoxBase : LayoutControlBase
    {
        /// <summary>
        /// Because this constructor is protected, it runs for every derived box, so a newly built
        /// box never starts with a null Data; the public setter can still replace it later, null
        /// included.
        /// </summary>
        protected TextBoxBase()
        {
            Data = new BoxData();
        }

        public double Height { get; set; }
        public double Width { get; set; }
        public ColorInfo Background { get; set; }
        public LineInfo LeftLine { get; set; }
        public LineInfo TopLine { get; set; }
        public LineInfo RightLine { get; set; }
        public LineInfo BottomLine { get; set; }
        /// <summary>
        /// The four arc lines are kept apart from the four side lines, one per corner, in clockwise
        /// order from the left-top corner.
        /// </summary>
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
        public bool HideIfGensenEmpty { get; set; }
        public bool UseBackgroundTheme { get; set; }
        public bool UseFontTheme { get; set; }
        public BoxData Data { get; set; }
    }

    /// <summary>
    /// 明細行のボックス
    /// </summary>
    [Serializable]
    public class ItemBox : TextBoxBase
    {
    }

    /// <summary>
    /// 帳票に置くボックスの基底クラス
    /// </summary>
    [Serializable]
    public abstract class FormTextBoxBase : TextBoxBase
    {
    }

    /// <summary>
    /// テキストボックス
    /// </summary>
    [Serializable]
    public class TextBox : FormTextBoxBase
    {
    }

    /// <summary>
    /// ラベル
    /// </summary>
    [Serializable]
    public class Label : FormTextBoxBase
    {
    }

    /// <summary>
    /// ページ番号ラベル
    /// </summary>
    [Serializable]
    public class PageLabel : FormTextBoxBase
    {
    }

    /// <summary>
    /// 集計ラベル
    /// </summary>
    [Serializable]
    public class CountingLabel : FormTextBoxBase
    {
    }
}
