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
        FontFamily FontFamily { get; }

        /// <summary>
        /// フォントサイズ
        /// </summary>
        double FontSize { get; }

        /// <summary>
        /// 太字
        /// </summary>
        bool IsBold { get; }

        /// <summary>
        /// 斜体
        /// </summary>
        bool IsItalic { get; }

        /// <summary>
        /// 下線
        /// </summary>
        bool IsUnderline { get; }

        /// <summary>
        /// 縦配置
        /// </summary>
        Obtato.Seikyu.Model.VerticalAlignment VerticalAlignment { get; }

        /// <summary>
        /// 横配置
        /// </summary>
        Obtato.Seikyu.Model.HorizontalAlignment HorizontalAlignment { get; }

        /// <summary>
        /// 文字色
        /// </summary>
        Brush Foreground { get; set; }

        /// <summary>
        /// フォントテーマを使うか
        /// </summary>
        bool IsUseFontTheme { get; set; }
    }
}
