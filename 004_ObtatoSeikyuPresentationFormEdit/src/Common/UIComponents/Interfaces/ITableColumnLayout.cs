namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の列の構成を持つ部品
    /// </summary>
    public interface ITableColumnLayout
    {
    }
}
