namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の罫線を持つ部品
    /// </summary>
    public interface ITableBorder
    {
        /// <summary>
        /// 表の罫線
        /// </summary>
        TableBorderArgsViewModel TableBorder { get; }
    }
}
