namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System.Windows.Media;

    /// <summary>
    /// 背景を持つ部品
    /// </summary>
    public interface IBackground
    {

        /// <summary>
        /// 背景色
        /// </summary>
        Brush Background { get; set; }

        /// <summary>
        /// 背景テーマを使うか
        /// </summary>
        bool IsUseBackgroundTheme { get; set; }

        /// <summary>
        /// 背景を使用するか
        /// </summary>
        bool IsUseBackground { get; }
    }
}
