namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の行の構成を持つ部品
    /// </summary>
    public interface ITableRowLayout
    {
    }
}
