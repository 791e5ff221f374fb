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
    }
}
