namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.Model;

    /// <summary>
    /// 印影欄（担当者印）を持つ部品
    /// </summary>
    public interface ISeal
    {
        /// <summary>
        /// 印鑑箇所の数
        /// </summary>
        int SealCount { get; set; }

        /// <summary>
        /// 文字の向き
        /// </summary>
        StringOrientation StringOrientation { get; set; }
    }
}
