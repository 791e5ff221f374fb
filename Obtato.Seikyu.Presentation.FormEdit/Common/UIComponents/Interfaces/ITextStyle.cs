namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System.Windows.Media;

    /// <summary>
    /// 文字の書式を持つ部品
    /// </summary>
    public interface ITextStyle
    {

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
        /// フォントテーマを使うか
        /// </summary>
        bool IsUseFontTheme { get; set; }

        /// <summary>
        /// 文字の書式を使用するか
        /// </summary>
        bool IsUseTextStyle { get; }
    }
}
