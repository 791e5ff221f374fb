namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// タイル（複数面付け）の帳票
    /// </summary>
    public interface ITile
    {
    }
}
