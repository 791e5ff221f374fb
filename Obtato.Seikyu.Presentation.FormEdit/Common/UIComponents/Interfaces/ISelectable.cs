namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// レイアウトエディタで選択できる部品
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// 選択中か
        /// </summary>
        bool IsSelected { get; set; }
    }
}
