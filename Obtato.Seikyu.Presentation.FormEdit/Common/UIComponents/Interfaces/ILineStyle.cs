namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 線の種類を持つ部品
    /// </summary>
    public interface ILineStyle
    {

        /// <summary>
        /// 線
        /// </summary>
        LineArgsViewModel LineArgs { get; }

        /// <summary>
        /// 線を使用するか
        /// </summary>
        bool IsUseLine { get; }
    }
}
