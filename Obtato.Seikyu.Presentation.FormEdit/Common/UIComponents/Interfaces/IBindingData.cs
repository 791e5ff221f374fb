namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 帳票の項目と結び付いたデータを表示する部品
    /// </summary>
    public interface IBindingData
    {
    }
}
