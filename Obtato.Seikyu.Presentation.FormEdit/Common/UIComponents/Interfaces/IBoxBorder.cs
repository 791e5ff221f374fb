namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 枠線を持つ部品
    /// </summary>
    public interface IBoxBorder
    {
        /// <summary>
        /// 枠線
        /// </summary>
        BoxBorderArgsViewModel BoxBorder { get; }
    }
}
