using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 印刷設定を保持する
    /// </summary>
    public class PrintSettingDTO
    {
        /// <summary>
        /// プレビュー表示のページ数(片面/両面)
        /// </summary>
        public PrintPreviewPageCount PrintPreviewPageCount { get; set; }
    }
}
