namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の構成を持つ部品
    /// </summary>
    public interface ITableLayout
    {
    }
}
