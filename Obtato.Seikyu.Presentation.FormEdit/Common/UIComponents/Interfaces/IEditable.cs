namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 編集できる部品
    /// </summary>
    public interface IEditable
    {
    }
}
