namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 区切り（セクション）のある帳票
    /// </summary>
    public interface IFormSection
    {
        /// <summary>
        /// 区切り数
        /// </summary>
        int SectionCount { get; set; }
    }
}
