namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System.Windows.Media;

    /// <summary>
    /// 入力欄になる部品
    /// </summary>
    public interface IInputtable
    {
        /// <summary>
        /// 表示文字列
        /// </summary>
        string DisplayString { get; set; }

        /// <summary>
        /// フォント
        /// </summary>
        FontFamily FontFamily { get; set; }

        /// <summary>
        /// フォントサイズ
        /// </summary>
        double FontSize { get; set; }

        /// <summary>
        /// 太字
        /// </summary>
        bool IsBold { get; set; }

        /// <summary>
        /// 斜体
        /// </summary>
        bool IsItalic { get; set; }

        /// <summary>
        /// 下線
        /// </summary>
        bool IsUnderline { get; set; }

        /// <summary>
        /// 縦配置
        /// </summary>
        Obtato.Seikyu.Model.VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// 横配置
        /// </summary>
        Obtato.Seikyu.Model.HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// 文字色
        /// </summary>
        Brush Foreground { get; set; }

        /// <summary>
        /// 表などの入れ物の中にあるか
        /// </summary>
        bool IsInContainer { get; set; }
    }
}
