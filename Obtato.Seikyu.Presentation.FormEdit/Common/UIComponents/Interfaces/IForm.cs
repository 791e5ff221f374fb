namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 帳票の1ページ
    /// </summary>
    public interface IForm
    {
    }
}
