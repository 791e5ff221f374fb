namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System;

    /// <summary>
    /// 画像を表示する部品
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// 画像のID
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// 画像の大きさを元に戻します。
        /// </summary>
        void RestoreImageSize();
    }
}
