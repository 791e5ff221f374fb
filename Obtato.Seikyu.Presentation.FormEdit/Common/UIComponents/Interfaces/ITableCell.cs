namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表のセル
    /// </summary>
    public interface ITableCell
    {
    }
}
