namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 固定の文字列を表示する部品
    /// </summary>
    public interface IStaticText
    {
    }
}
